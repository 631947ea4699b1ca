using System;
using System.Collections;
using UnityEngine;
using com.norriria.gameworks.webview;

namespace com.norriria.gameworks
{
    /// <summary>
    /// Fetches the publisher's remote ad settings (ADC) of an app and channel: a GET whose reply is a
    /// JSON WebAdInfo. Exactly one of the two callbacks runs.
    /// </summary>
    public class WelletecAdAdc : SingletonMono<WelletecAdAdc>
    {
        public const string ADC_URL = "https://www.welletec8.example/adc/info";

        public static void FetchWelletecAdcInfo(string bundleId, string channelId, Action<SimpleWebview.WebAdInfo> onSuccess, Action<string> onError)
        {
            string url = string.Format("{0}?bundleid={1}&channel={2}", ADC_URL, Uri.EscapeDataString(bundleId ?? ""), Uri.EscapeDataString(channelId ?? ""));
            Instance.StartCoroutine(Instance.Fetch(url, onSuccess, onError));
        }

        private IEnumerator Fetch(string url, Action<SimpleWebview.WebAdInfo> onSuccess, Action<string> onError)
        {
            var www = new WWW(url);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                onError(www.error);
                yield break;
            }

            SimpleWebview.WebAdInfo info;
            try
            {
                info = FrameworkUtils.JsonDeserialize<SimpleWebview.WebAdInfo>(www.text);
            }
            catch (Exception e)
            {
                onError(e.Message);
                yield break;
            }
            onSuccess(info);
        }
    }
}
