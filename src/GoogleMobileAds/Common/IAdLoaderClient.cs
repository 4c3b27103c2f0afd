using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// LoadAd returns nothing. Load results arrive only through the events below.
    /// </summary>
    public interface IAdLoaderClient
    {
        // AdLoader callbacks.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Native ad callbacks.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Requests an ad.
        void LoadAd(AdRequest request);
    }
}
