using System;
using System.Collections.Generic;

namespace com.norriria.gameworks
{
    /// <summary>
    /// The framework's event bus: a handler subscribes to one value of an event enum on one layer;
    /// Send calls each handler of that value and layer with the value's number and the arguments.
    /// </summary>
    public class GameEventMgr
    {
        public delegate void EventHandler(int key, params object[] paramList);

        private readonly Dictionary<string, EventHandler> handlers = new Dictionary<string, EventHandler>();

        private static string Key<T>(T evt, TEventLayer.LayerEnum layer) where T : struct, Enum
        {
            return layer + "/" + typeof(T).FullName + "/" + Convert.ToInt32(evt);
        }

        public void Subscribe<T>(T evt, EventHandler handler, TEventLayer.LayerEnum layer) where T : struct, Enum
        {
            string key = Key(evt, layer);
            EventHandler current;
            handlers.TryGetValue(key, out current);
            handlers[key] = current + handler;
        }

        public void Unsubscribe<T>(T evt, EventHandler handler, TEventLayer.LayerEnum layer) where T : struct, Enum
        {
            string key = Key(evt, layer);
            EventHandler current;
            if (handlers.TryGetValue(key, out current))
            {
                handlers[key] = current - handler;
            }
        }

        public void Send<T>(T evt, TEventLayer.LayerEnum layer, params object[] paramList) where T : struct, Enum
        {
            EventHandler handler;
            if (handlers.TryGetValue(Key(evt, layer), out handler) && handler != null)
            {
                handler(Convert.ToInt32(evt), paramList);
            }
        }
    }
}
