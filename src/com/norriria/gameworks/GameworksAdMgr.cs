using UnityEngine;

//广告框架入口类

namespace com.norriria.gameworks
{
    public class GameworksAdMgr : SingletonMono<GameworksAdMgr>
    {
        private static ScriptableGWADConfig mScriptableGWADConfig = null;

        public static ScriptableGWADConfig GetConfig()
        {
            if (mScriptableGWADConfig == null)
            {
                mScriptableGWADConfig = Resources.Load<ScriptableGWADConfig>("GWAdConfigData");
                if (mScriptableGWADConfig != null)
                {
                    mScriptableGWADConfig.LoadConfigureJson();
                }
            }
            return mScriptableGWADConfig;
        }

        private GameworksAdTemplate bannerAdTemplate;
        private GameworksAdTemplate instAdTemplate;
        private GameworksAdTemplate rewardAdTemplate;

        private bool isInit = false;

        public GameworksAdMgr()
        {
        }

        /// <summary>
        /// 初始化广告接口
        /// </summary>
        public void Init()
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            this.gameObject.name = "GameworksAdMgr";
            if (bannerAdTemplate == null)
            {
                bannerAdTemplate = GetBannerPlugin();
                bannerAdTemplate.Init();
            }
            else
            {
                bannerAdTemplate.Init();
            }
            if (instAdTemplate == null)
            {
                instAdTemplate = GetInstPlugin();
                instAdTemplate.Init();
            }
            else
            {
                instAdTemplate.Init();
            }
            if (rewardAdTemplate == null)
            {
                rewardAdTemplate = GetRewardPlugin();
                rewardAdTemplate.Init();
            }
            else
            {
                rewardAdTemplate.Init();
            }
#if !ENABLE_AD_TEST
            Debug.Log("[GameworksAdMgr]ENABLE_AD_TEST is disabled, if you wanner show ad TEST,add ENABLE_AD_TEST to Unity build options");
#endif

#if !ENABLE_AD_LOG
            Debug.Log("[GameworksAdMgr]ENABLE_AD_LOG is disabled, if you wanner show ad log,add ENABLE_AD_LOG to Unity build options");
#endif
        }

        /// <summary>
        /// 所有组件的添加
        /// </summary>
        private static T GetAdComponent<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        /**
		 * 获取广告中介
		 */
        public GameworksAdTemplate GetBannerPlugin()
        {
            if (Application.isEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer))
            {
                bannerAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
                return bannerAdTemplate;
            }

            mScriptableGWADConfig = GameworksAdMgr.GetConfig();
            if (mScriptableGWADConfig != null)
            {
                if (mScriptableGWADConfig.AndroidBannerPlatform == ScriptableGWADConfig.E_AndroidAdPlatform.GWADSDK)
                {
                    bannerAdTemplate = GetAdComponent<GameworksGWADSDKAndroid>(this.gameObject);
                }
                else if (mScriptableGWADConfig.AndroidBannerPlatform == ScriptableGWADConfig.E_AndroidAdPlatform.GOOGLE_ADMOB)
                {
                    bannerAdTemplate = GetAdComponent<GameworksAdmobAd>(this.gameObject);
                }
                else
                {
                    bannerAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
                }
            }
            else
            {
                Debug.LogWarning("Ad config ScriptableGWADConfig not found");
                bannerAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
            }
            return bannerAdTemplate;
        }

        /**
		 * 获取广告中介
		 */
        public GameworksAdTemplate GetInstPlugin()
        {
            if (Application.isEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer))
            {
                instAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
                return instAdTemplate;
            }

            mScriptableGWADConfig = GameworksAdMgr.GetConfig();
            if (mScriptableGWADConfig != null)
            {
                if (mScriptableGWADConfig.AndroidInstPlatform == ScriptableGWADConfig.E_AndroidAdPlatform.GWADSDK)
                {
                    instAdTemplate = GetAdComponent<GameworksGWADSDKAndroid>(this.gameObject);
                }
                else if (mScriptableGWADConfig.AndroidInstPlatform == ScriptableGWADConfig.E_AndroidAdPlatform.GOOGLE_ADMOB)
                {
                    instAdTemplate = GetAdComponent<GameworksAdmobAd>(this.gameObject);
                }
                else
                {
                    instAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
                }
            }
            else
            {
                Debug.LogWarning("Ad config ScriptableGWADConfig not found");
                instAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
            }
            return instAdTemplate;
        }

        /**
		 * 获取广告中介
		 */
        public GameworksAdTemplate GetRewardPlugin()
        {
            if (Application.isEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer))
            {
                rewardAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
                return rewardAdTemplate;
            }

            mScriptableGWADConfig = GameworksAdMgr.GetConfig();
            if (mScriptableGWADConfig != null)
            {
                if (mScriptableGWADConfig.AndroidVideoPlatform == ScriptableGWADConfig.E_AndroidAdPlatform.GWADSDK)
                {
                    rewardAdTemplate = GetAdComponent<GameworksGWADSDKAndroid>(this.gameObject);
                }
                else if (mScriptableGWADConfig.AndroidVideoPlatform == ScriptableGWADConfig.E_AndroidAdPlatform.GOOGLE_ADMOB)
                {
                    rewardAdTemplate = GetAdComponent<GameworksAdmobAd>(this.gameObject);
                }
                else
                {
                    rewardAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
                }
            }
            else
            {
                Debug.LogWarning("Ad config ScriptableGWADConfig not found");
                rewardAdTemplate = GetAdComponent<GameworksAdPCStub>(this.gameObject);
            }
            return rewardAdTemplate;
        }

        private static bool IsModernModels()
        {
            return false;
        }
    }
}
