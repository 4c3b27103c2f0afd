// Stand-ins for the game's plug-ins: iTween (MoveTo over time, linear), SocialConnector (prints
// what would be shared), the Google Mobile Ads types that the game uses (ads that load at once and
// print when shown), and the Easings and SimpleJSON namespaces that PlayCtrl imports and does not
// use. Only what the scripts call; not the plug-ins' code.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    private Vector3 from;
    private Vector3 to;
    private float time;
    private float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>
    /// Moves to x, y in the parent's space over time, linearly; a new move replaces the one under
    /// way. There is no world space here, so islocal changes nothing.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        tween.from = target.transform.localPosition;
        tween.to = new Vector3(Convert.ToSingle(args["x"]), Convert.ToSingle(args["y"]), tween.from.z);
        tween.time = Convert.ToSingle(args["time"]);
        tween.elapsed = 0;
    }

    private void Update()
    {
        if (elapsed < time)
        {
            elapsed += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(from, to, elapsed / time);
        }
    }
}

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, string textureUrl)
        {
            Player.Print("share", string.Format("\"{0}\" {1} {2}", text, url, textureUrl));
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// An ad that loads at once and shows only once loaded.
    /// </summary>
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                Player.Print("ad", "interstitial " + adUnitId + " shown");
            }
        }
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        private string adUnitId;

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public bool IsLoaded()
        {
            return adUnitId != null;
        }

        public void Show()
        {
            if (IsLoaded())
            {
                Player.Print("ad", "reward video " + adUnitId + " shown");
                adUnitId = null;
            }
        }
    }
}

namespace Easings
{
    // PlayCtrl imports this namespace and uses nothing from it.
    internal class Unused
    {
    }
}

namespace SimpleJSON
{
    // PlayCtrl imports this namespace and uses nothing from it.
    internal class Unused
    {
    }
}
