namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Plugin initialization contract. The caller supplies the application identifier.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initialize the Google Mobile Ads Unity plugin.
        /// </summary>
        void Initialize(string appId);
    }
}
