namespace com.norriria.gameworks
{
    /// <summary>
    /// The publisher's tracking setup: the channel this build is distributed through, read from the
    /// ad config IDs ("tapdb.channel"); empty when the build names none.
    /// </summary>
    public class GameworksTrackerMgr : SingletonMono<GameworksTrackerMgr>
    {
        public string GetChannelID()
        {
            var config = GameworksAdMgr.GetConfig();
            string channel = config != null ? config.GetAdConfigureID(ScriptableGWADConfig.TAG_TAPDB + ScriptableGWADConfig.CHANNEL_SUFFIX) : null;
            return channel ?? string.Empty;
        }
    }
}
