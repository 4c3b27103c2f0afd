/*
 * Serves ads through one instance made on first use of Instance, whose constructor starts loading
 * both kinds. The interstitial lives in a field that every load replaces with a fresh
 * InterstitialAd, while the reward video goes through the shared RewardBasedVideoAd.Instance. A
 * Show call made before loading has finished shows nothing but still starts a new load.
 */
using GoogleMobileAds.Api;

/// <summary>
/// Shows the interstitial and the reward video. Each is shown when one is loaded, and the next is
/// loaded at once.
/// </summary>
public class AdManager
{
    private const string INTERSTITIAL_AD_UNIT_ID = "ca-app-pub-3940256099942544/1033173712";
    private const string REWARD_AD_UNIT_ID = "ca-app-pub-3940256099942544/5224354917";

    private static AdManager instance;
    private InterstitialAd interstitial;

    private AdManager()
    {
        this.LoadInterstitial();
        this.LoadRewardMovie();
    }

    public static AdManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AdManager();
            }

            return instance;
        }
    }

    public void ShowInterstitial()
    {
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }

        this.LoadInterstitial();
    }

    public void ShowRewardMoview()
    {
        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.Show();
        }

        this.LoadRewardMovie();
    }

    private void LoadInterstitial()
    {
        this.interstitial = new InterstitialAd(INTERSTITIAL_AD_UNIT_ID);
        this.interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    private void LoadRewardMovie()
    {
        // The ad unit ID goes with each load request rather than with the shared instance.
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), REWARD_AD_UNIT_ID);
    }
}
