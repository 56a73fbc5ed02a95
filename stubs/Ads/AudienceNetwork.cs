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

    /// <summary>What both ad kinds share: registration, loading on a later frame, disposal.</summary>
    public abstract class Ad : IDisposable
    {
        readonly string placementId;
        GameObject owner;
        protected bool loaded;
        bool disposed;

        protected Ad(string placementId)
        {
            this.placementId = placementId;
        }

        public static implicit operator bool(Ad ad)
        {
            return !ReferenceEquals(ad, null) && !ad.disposed;
        }

        public void Register(GameObject gameObject)
        {
            owner = gameObject;
        }

        /// <summary>An ad registered with a game object stops calling back once that object is destroyed.</summary>
        protected bool Live()
        {
            return !disposed && (ReferenceEquals(owner, null) || owner);
        }

        protected void Load(Action didLoad, Action<string> didFail)
        {
            Engine.Later(0f, () =>
            {
                if (!Live())
                {
                    return;
                }
                if (string.IsNullOrEmpty(placementId))
                {
                    didFail?.Invoke("Invalid placement id");
                    return;
                }
                loaded = true;
                didLoad?.Invoke();
            });
        }

        public virtual void Dispose()
        {
            disposed = true;
            loaded = false;
            owner = null;
        }
    }

    public class AdView : Ad
    {
        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;
        public Action AdViewWillLogImpression;
        public Action AdViewDidClick;

        public AdView(string placementId, AdSize size) : base(placementId)
        {
        }

        internal bool IsVisible { get; private set; }

        public void LoadAd()
        {
            Load(() => AdViewDidLoad?.Invoke(), error => AdViewDidFailWithError?.Invoke(error));
        }

        /// <summary>
        /// Shows a loaded banner with its top edge at y; returns false if nothing is loaded.
        /// </summary>
        public bool Show(double y)
        {
            if (!Live() || !loaded)
            {
                return false;
            }
            IsVisible = true;
            return true;
        }

        public override void Dispose()
        {
            base.Dispose();
            IsVisible = false;
        }
    }

    public class InterstitialAd : Ad
    {
        const float ShowDuration = 0.5f;

        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdDidClick;
        public Action interstitialAdDidClose;

        public InterstitialAd(string placementId) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => InterstitialAdDidLoad?.Invoke(), error => InterstitialAdDidFailWithError?.Invoke(error));
        }

        /// <summary>
        /// Shows a loaded interstitial, which closes a moment later; returns false if nothing is
        /// loaded.
        /// </summary>
        public bool Show()
        {
            if (!Live() || !loaded)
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
