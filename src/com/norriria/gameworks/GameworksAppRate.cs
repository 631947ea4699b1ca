/*
 * Offers static entry points for an app-rating prompt, picking a path by runtime platform in Init.
 * Android and iOS devices reach the private Internal_ methods, whose init bodies are empty and
 * whose Android-only paths just log. Every other platform, including the editor, sets isPCEditor
 * so later calls only log. The component's pause and focus handlers track two flags and report
 * foreground and background changes through AppGoesToBackground. Init must run first, since
 * isPCEditor starts false.
 */
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// iOS评论功能
    /// </summary>
    public class GameworksAppRate : SingletonMono<GameworksAppRate>
    {
        /// <summary>
        /// Stays false until Init runs. Before that, calls go to the Internal_ methods, which log
        /// only on an Android device.
        /// </summary>
        public static bool isPCEditor = false;

        // AppleID
        public const string APPID = "YOUR_APPLE_APP_ID";
        /// <summary>
        /// These thresholds are passed, with APPID and DebugMode, only to Internal_InitiOS; Android
        /// init takes no arguments.
        /// </summary>
        public const int DaysUntilPrompt = 0;
        public const int UsesUntilPrompt = 4;
        public const int SignificantEventsUntilPrompt = 1;
        public const int TimeBeforeReminding = 1;
        public const bool DebugMode = false;

        private bool isPause = false;
        private bool isFocus = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            // App Configuration
            if (!Application.isEditor && Application.platform == RuntimePlatform.Android)
            {
                Internal_InitAndroid();
            }
            else if (!Application.isEditor && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Internal_InitiOS(APPID, DaysUntilPrompt, UsesUntilPrompt, SignificantEventsUntilPrompt, TimeBeforeReminding, DebugMode);
            }
            else
            {
                // The editor and every non-mobile platform land here, so later calls just log.
                isPCEditor = true;
            }
        }

        public static void AppGoesToBackground(bool isInBackground)
        {
            if (isPCEditor)
            {
                Debug.Log("AppGoesToBackground");
                return;
            }
            Internal_AppGoesToBackground(isInBackground);
        }

        /// <summary>
        /// 手动调用评论功能生成弹框
        /// </summary>
        public static void ShowRateApp()
        {
            if (isPCEditor)
            {
                Debug.Log("AppGoesToBackground");
                return;
            }
            Internal_ShowRateApp();
        }

        private static void Internal_InitiOS(string appId, int daysUntilPrompt, int usesUntilPrompt, int significantEventsUntilPrompt, int timeBeforeReminding, bool debug)
        {
        }

        private static void Internal_InitAndroid()
        {
        }

        private static void Internal_AppGoesToBackground(bool isInBackground)
        {
            if (!Application.isEditor && Application.platform == RuntimePlatform.Android)
            {
                Debug.Log("AppGoesToBackground");
            }
        }

        private static void Internal_ShowRateApp()
        {
            if (!Application.isEditor && Application.platform == RuntimePlatform.Android)
            {
                Debug.LogWarning("Show RateApp");
            }
        }

        private void OnApplicationPause(bool state)
        {
            // Worked sequence: pause(true) calls AppGoesToBackground(true); pause(false) sets
            // isFocus. Either way isPause ends true.
            isPause = state;
            Debug.LogWarning("OnApplicationPause  " + isPause + "  " + isFocus);
            if (isPause)
            {
                AppGoesToBackground(true);
            }
            else
            {
                isFocus = true;
            }
            isPause = true;
        }

        /// <summary>
        /// Trace: pause(true) sets isPause and reports background. focus(false) then leaves isFocus
        /// false, but isPause is true, so isFocus becomes true. focus(true) reports foreground and
        /// resets both flags, so the isPause check below does nothing.
        /// </summary>
        private void OnApplicationFocus(bool state)
        {
            isFocus = state;
            Debug.LogWarning("OnApplicationFocus  " + isPause + "  " + isFocus);
            if (isFocus)
            {
                AppGoesToBackground(false);
                isPause = false;
                isFocus = false;
            }
            if (isPause)
            {
                isFocus = true;
            }
        }
    }
}
