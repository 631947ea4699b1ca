/// <summary>
/// Told of the banner events that the Android ad SDK sends to GWADSDK.
/// </summary>
public interface IGWADSDKBannerCallback
{
    void onBannerShow(string pStr);

    void onBannerClose(string pStr);

    void onBannerError(string pStr);
}
