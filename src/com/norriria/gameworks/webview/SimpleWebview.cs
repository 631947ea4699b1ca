namespace com.norriria.gameworks.webview
{
    /// <summary>
    /// The publisher's web ad view; only its ad settings record is used here.
    /// </summary>
    public static class SimpleWebview
    {
        /// <summary>
        /// Remote ad settings of an app and channel, as the ADC server answers them.
        /// </summary>
        public class WebAdInfo
        {
            /// <summary>
            /// How often an interstitial is shown, a whole number as text.
            /// </summary>
            public string cfg_show_rate;
        }
    }
}
