/*
 * SDK contract: start with a config, track events, toggle enabled and offline modes, forward pause
 * and resume, and set the device token and referrer.
 */
namespace com.adjust.sdk
{
    public interface IAdjust
    {
        bool isEnabled();
        void onPause();
        void onResume();
        void setEnabled(bool enabled);
        void setOfflineMode(bool enabled);
        void start(AdjustConfig adjustConfig);
        void trackEvent(AdjustEvent adjustEvent);
        void setDeviceToken(string deviceToken);
        void setReferrer(string referrer);
    }
}
