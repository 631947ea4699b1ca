namespace com.norriria.gameworks
{
    /// <summary>
    /// An object that subscribes its handlers to GameEventMgr and takes them off again.
    /// </summary>
    public interface IGameEventReceiver
    {
        void RegisterEvents();

        void UnRegisterEvents();
    }
}
