/*
 * Lets Unity drive an Android-side ad bridge for interstitial, video and banner ads, and turns the
 * bridge's events back into C# delegates and a banner listener. One MonoBehaviour instance is kept
 * in a static field. It is created lazily by Instance, survives scene loads, and any duplicate
 * removes itself in Awake. Each command method gets the Java singleton from the class's static
 * GetInstance and calls a named method on it. ShowInterstitialAd and ShowVideoAd store their
 * delegates in shared fields that the event methods read later. A close event runs the success
 * delegate and a show failure runs the fail delegate.
 */
using UnityEngine;
using System;

/// <summary>
/// Gameworks AD SDK 类  
/// </summary>
[DisallowMultipleComponent]
public class GWADSDK : MonoBehaviour, IGWADSDKCallback
{
    /// <summary>
    /// Set by the first Awake, or by OnEnable when empty, and cleared only by that same instance's
    /// OnDestroy.
    /// </summary>
    private static GWADSDK s_instance = null;

    private bool m_bInitialized = false;
    private System.Action successAction;
    private System.Action failAction;
    private IGWADSDKBannerCallback bannerListener;

    /// <summary>
    /// Fully qualified Java class name used by every bridge call, so it must match the class
    /// packaged in the Android build.
    /// </summary>
    public const string MGR_CLASS_NAME = "com.norriria.gameworks_adsdk.gwadsdkunitybridge.UnityBridge";

    #region Public Static API  
    public static GWADSDK Instance
    {
        get
        {
            // AddComponent on a new active GameObject runs Awake immediately, which stores
            // s_instance, so the next access takes the else branch.
            if (s_instance == null)
            {
                var go = new GameObject("GWADUnityMgr");
                return go.AddComponent<GWADSDK>();
            }
            else
            {
                return s_instance;
            }
        }
    }

    public static bool Initialized
    {
        // Reading this creates the singleton if none exists, and Awake sets the flag, so it reads
        // true for the registered instance.
        get { return Instance.m_bInitialized;  }
    }
    #endregion

#region Unity-Editor functions  
    void Awake()
    {
        // A second copy, for example one placed in a later scene while the first is kept by
        // DontDestroyOnLoad, removes its whole GameObject and leaves s_instance untouched.
        if (s_instance != null)
        {
            // 场景中有多个实例，销毁自己  
            Destroy(gameObject);
            return;
        }

        // 自动添加一个GameObject用来绑定直接继承自脚本组件全局唯一的分享实例  
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = true;
    }

    void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (!m_bInitialized)
        {
            return;
        }
    }

    void OnDestroy() {
        // A duplicate being destroyed must not clear the registered singleton.
        if (s_instance != this)
        {
            return;
        }

        s_instance = null;
        if (!m_bInitialized)
        {
            return;
        }
    }

    
#endregion

    /// <summary>
    /// Every bridge method follows the same steps: build the Java object, call its static
    /// GetInstance, then invoke a Java method by name. The names are resolved at runtime, so a
    /// mismatch only surfaces when the call runs on Android.
    /// </summary>
    public void Initialize()
    {
        //实例化java类获取工具类对象
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("initialize");
    }

    /// <summary>
    /// 显示debug输出
    /// </summary>
    public void EnableDebugOutput()
    {
        //实例化java类获取工具类对象
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("enableDebugOutput");
    }

    public void ShowInterstitialAd(Action successCallback, Action failCallback)
    {
        // Overwrites delegates from any earlier Show call, and ShowVideoAd shares the same two
        // fields, so only the latest pair receives the result.
        successAction = successCallback;
        failAction = failCallback;
        //实例化java类获取工具类对象
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("showInterstitialAd");
    }

    public void ShowVideoAd(Action successCallback, Action failCallback)
    {
        successAction = successCallback;
        failAction = failCallback;
        //实例化java类获取工具类对象
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("showVideoAd");
    }

    public void ShowTestPanel()
    {
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("showTestPanel");
    }

    public enum GWADBannerGravity
    {
        TOP = 48,
        BOTTOM = 87
    }

    public void SetBannerListener(IGWADSDKBannerCallback listener)
    {
        bannerListener = listener;
    }

    public void SetBannerLayoutGravity(GWADBannerGravity gravity)
    {
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        // The enum's int value is passed unchanged to the Java method.
        manager.Call("setBannerLayoutGravity", (int)gravity);
    }

    public void ShowBannerAd()
    {
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("showBannerAd");
    }

    public void HideBannerAd()
    {
        AndroidJavaObject manager = new AndroidJavaObject(MGR_CLASS_NAME).CallStatic<AndroidJavaObject>("GetInstance");
        manager.Call("hideBannerAd");
    }

    public void onShowSuccessCallback(string pStr) {
    }

    /// <summary>
    /// Runs the fail delegate from the latest Show call. Delegates are never cleared, so a repeated
    /// failure event runs it again.
    /// </summary>
    public void onShowFailedCallback(string pStr) {
        Debug.Log("onShowFailedCallback");
        if (failAction != null)
        {
            failAction();
        }
        else
        {
            Debug.Log("onShowFailedCallback - failAction is null");
        }
    }

    public void onADCompleteCallback(string pStr) {
        Debug.Log("onADCompleteCallback");
    }

    public void onADClickCallback(string pStr) {
        Debug.Log("onADClickCallback");
    }

    /// <summary>
    /// Closing the ad counts as success for both interstitial and video. The success delegate runs
    /// here, not in onShowSuccessCallback or onADCompleteCallback.
    /// </summary>
    public void onADCloseCallback(string pStr) {
        Debug.Log("onADCloseCallback");
        if (successAction != null)
        {
            successAction();
        }
        else
        {
            Debug.Log("onADCloseCallback - failAction is null");
        }
    }

    public void onBannerLoadedCallback(string pStr) {
    }

    /// <summary>
    /// Banner events are forwarded with their string payload only after SetBannerListener has set a
    /// listener; otherwise they are dropped.
    /// </summary>
    public void onBannerShowCallback(string pStr) {
        if (bannerListener != null)
        {
            bannerListener.onBannerShow(pStr);
        }
    }

    public void onBannerCloseCallback(string pStr) {
        if (bannerListener != null)
        {
            bannerListener.onBannerClose(pStr);
        }
    }

    public void onBannerErrorCallback(string pStr) {
        if (bannerListener != null)
        {
            bannerListener.onBannerError(pStr);
        }
    }

}
