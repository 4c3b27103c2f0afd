namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    /// <summary>
    /// Unknown is the first member, so default(Gender) is Unknown.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    /// <summary>
    /// CustomTemplate is the only member, so native loading covers custom templates alone.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Represents a <c>Native Ad</c> containing developer defined assets.
        /// </summary>
        CustomTemplate
    }
}
