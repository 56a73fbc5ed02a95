// Stand-in for the Facebook Audience Network SDK (FAN): banner view and interstitial with no
// network; loads succeed on a later frame (a load with an empty placement id fails on a later
// frame). Callbacks are skipped once the ad is disposed or the object it was registered with is
// destroyed.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50,
    }

    public class AdView : IDisposable
    {
        readonly string placementId;
        GameObject owner;
        bool loaded;
        bool disposed;

        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;
        public Action AdViewWillLogImpression;
        public Action AdViewDidClick;

        public AdView(string placementId, AdSize size)
        {
            this.placementId = placementId;
        }

        internal bool IsVisible { get; private set; }

        internal double PositionY { get; private set; }

        public static implicit operator bool(AdView adView)
        {
            return !ReferenceEquals(adView, null) && !adView.disposed;
        }

        public void Register(GameObject gameObject)
        {
            owner = gameObject;
        }

        bool Live()
        {
            // An ad registered with a game object stops calling back once that object is destroyed.
            return !disposed && (ReferenceEquals(owner, null) || owner);
        }

        public void LoadAd()
        {
            Engine.Later(0f, () =>
            {
                if (!Live())
                {
                    return;
                }
                if (string.IsNullOrEmpty(placementId))
                {
                    AdViewDidFailWithError?.Invoke("Invalid placement id");
                    return;
                }
                loaded = true;
                AdViewDidLoad?.Invoke();
            });
        }

        /// <summary>
        /// Shows a loaded banner with its top edge at y; returns false if nothing is loaded.
        /// </summary>
        public bool Show(double y)
        {
            if (disposed || !loaded)
            {
                return false;
            }
            bool wasVisible = IsVisible;
            IsVisible = true;
            PositionY = y;
            if (!wasVisible)
            {
                Engine.Later(0f, () =>
                {
                    if (Live() && IsVisible)
                    {
                        AdViewWillLogImpression?.Invoke();
                    }
                });
            }
            return true;
        }

        public void Dispose()
        {
            disposed = true;
            loaded = false;
            IsVisible = false;
            owner = null;
        }
    }

    public class InterstitialAd : IDisposable
    {
        const float ShowDuration = 0.5f;

        readonly string placementId;
        GameObject owner;
        bool loaded;
        bool disposed;

        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdDidClick;
        public Action interstitialAdDidClose;

        public InterstitialAd(string placementId)
        {
            this.placementId = placementId;
        }

        public static implicit operator bool(InterstitialAd ad)
        {
            return !ReferenceEquals(ad, null) && !ad.disposed;
        }

        public void Register(GameObject gameObject)
        {
            owner = gameObject;
        }

        bool Live()
        {
            // An ad registered with a game object stops calling back once that object is destroyed.
            return !disposed && (ReferenceEquals(owner, null) || owner);
        }

        public void LoadAd()
        {
            Engine.Later(0f, () =>
            {
                if (!Live())
                {
                    return;
                }
                if (string.IsNullOrEmpty(placementId))
                {
                    InterstitialAdDidFailWithError?.Invoke("Invalid placement id");
                    return;
                }
                loaded = true;
                InterstitialAdDidLoad?.Invoke();
            });
        }

        /// <summary>
        /// Shows a loaded interstitial, which closes a moment later; returns false if nothing is
        /// loaded.
        /// </summary>
        public bool Show()
        {
            if (disposed || !loaded)
            {
                return false;
            }
            loaded = false;
            Engine.Later(ShowDuration, () =>
            {
                if (Live())
                {
                    interstitialAdDidClose?.Invoke();
                }
            });
            return true;
        }

        public void Dispose()
        {
            disposed = true;
            loaded = false;
            owner = null;
        }
    }
}

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        /// <summary>
        /// Screen height, the coordinate space of AdView.Show.
        /// </summary>
        public static double height()
        {
            return Screen.height;
        }
    }
}
