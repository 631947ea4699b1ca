namespace com.norriria.gameworks
{
    /// <summary>
    /// The layers of GameEventMgr: an event reaches only the handlers of the layer it is sent on.
    /// </summary>
    public static class TEventLayer
    {
        public enum LayerEnum
        {
            AUDIO_EVT,
            GAMEWORKS_INTERNAL,
        }
    }
}
