/// <summary>
/// The messages the Android ad SDK sends to its Unity object ("GWADUnityMgr").
/// </summary>
public interface IGWADSDKCallback
{
    void onShowSuccessCallback(string pStr);

    void onShowFailedCallback(string pStr);

    void onADCompleteCallback(string pStr);

    void onADClickCallback(string pStr);

    void onADCloseCallback(string pStr);

    void onBannerLoadedCallback(string pStr);

    void onBannerShowCallback(string pStr);

    void onBannerCloseCallback(string pStr);

    void onBannerErrorCallback(string pStr);
}
