/*
 * Stores, as a ScriptableObject asset, which ad provider serves banner, interstitial and video ads
 * on Android and iOS, plus a key-to-ID table read from a JSON text resource. GameworksAdMgr loads
 * the asset by resource name and calls LoadConfigureJson once when it first loads the asset. It
 * then reads the Android fields to choose a backend component. GetAdConfigureID looks up IDs by
 * key, ignoring case, and returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// 便于联运平台灵活配置广告厂商使用
    /// </summary>
    public class ScriptableGWADConfig : ScriptableObject
    {
        // Banner广告支持的平台
        [HeaderAttribute("Banner广告Android")]
        [SerializeField]
        public E_AndroidAdPlatform AndroidBannerPlatform = E_AndroidAdPlatform.GWADSDK;
        [HeaderAttribute("Banner广告iOS")]
        [SerializeField]
        public E_IOSAdPlatform IOSBannerPlatform = E_IOSAdPlatform.GOOGLE_ADMOB;

        // 插屏广告支持的平台
        [HeaderAttribute("插屏广告Android")]
        [SerializeField]
        public E_AndroidAdPlatform AndroidInstPlatform = E_AndroidAdPlatform.GWADSDK;
        [HeaderAttribute("插屏广告iOS")]
        [SerializeField]
        public E_IOSAdPlatform IOSInstPlatform = E_IOSAdPlatform.GOOGLE_ADMOB;

        // 视频广告支持的平台
        [HeaderAttribute("视频广告Android")]
        [SerializeField]
        public E_AndroidAdPlatform AndroidVideoPlatform = E_AndroidAdPlatform.GWADSDK;
        [HeaderAttribute("视频广告iOS")]
        [SerializeField]
        public E_IOSAdPlatform IOSVideoAdPlatform = E_IOSAdPlatform.MOBGI;

        /// <summary>
        /// GameworksAdMgr maps GWADSDK and GOOGLE_ADMOB to backend components; NONE or any other
        /// value falls back to the PC stub. Unity saves enum fields by their int value, so
        /// renumbering changes what existing assets mean.
        /// </summary>
        public enum E_AndroidAdPlatform
        {
            NONE = 0,
            GWADSDK = 1,
            GOOGLE_ADMOB = 0x3
        };
        public enum E_IOSAdPlatform
        {
            NONE = 0,
            MOBGI = 2,
            GOOGLE_ADMOB = 3
        }

        public const string BANNER_SUFFIX = ".banner";
        public const string APPID_SUFFIX = ".appid";
        public const string INST_SUFFIX = ".inst";
        public const string VIDEO_SUFFIX = ".video";
        public const string VERSION_SUFFIX = ".version";
        public const string CHANNEL_SUFFIX = ".channel";
        public const string TAG_MOBGI = "mobgi";
        public const string TAG_INMOBI = "inmobi";
        public const string TAG_ADMOB = "admob";
        public const string TAG_TAPDB = "tapdb";
        public const string TAG_GWAD = "gwad";

        [Serializable]
        public class GameADIDItem
        {
            public string Key;
            public string Value;
        }

        /// <summary>
        /// Starts empty, so every lookup returns null if the resource is missing or fails to parse.
        /// </summary>
        private Dictionary<string, string> AdConfigureIDs = new Dictionary<string, string>();

        /// <summary>
        /// 加载本地的GwadConfigData
        /// </summary>
        public void LoadConfigureJson()
        {
             
            // The path is relative to a Resources folder and has no extension. A null result
            // leaves the table unchanged.
            var mTextAsset = Resources.Load<TextAsset>("AndroidConfig/GWADLocalData");
            if (mTextAsset != null)
            {
                try
                {
                    // Replaces the whole table, so the JSON must be a flat object of string
                    // values. On an exception, the previous contents stay and only the message is
                    // logged.
                    AdConfigureIDs = FrameworkUtils.JsonDeserialize<Dictionary<string, string>>(mTextAsset.text);
                }
                catch (Exception error)
                {
                    Debug.LogError(error.Message);
                }
            }
        }

        public string GetAdConfigureID(string key)
        {
            // Key matching ignores case. Example: stored key "Gwad.Banner" and query "gwad.banner"
            // pass this check; Find then returns the stored spelling, which the indexer needs. If
            // two stored keys differ only by case, Find returns the first one enumerated.
            if (AdConfigureIDs.Keys.Contains(key, StringComparer.OrdinalIgnoreCase))
            {
                string confKey = AdConfigureIDs.Keys.ToList().Find((tItem) =>
                {
                    return string.Equals(tItem, key, StringComparison.OrdinalIgnoreCase);
                });
                if (confKey != null)
                {
                    return AdConfigureIDs[confKey];
                }
            }
            // Reached when no key matches, including when the table is empty.
            return null;
        }
    }
}
