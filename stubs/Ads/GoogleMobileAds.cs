// Stand-in for the Google Mobile Ads SDK (Admob): banner, interstitial and rewarded video with no
// network; loads succeed on a later frame (a load with an empty ad unit id fails on a later frame).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        AdSize()
        {
        }
    }

    public enum AdPosition
    {
        Bottom,
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>What the three ad kinds share: loading on a later frame and being destroyed.</summary>
    public abstract class Ad
    {
        protected string adUnitId;
        protected bool loaded;
        protected bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected void Load()
        {
            Engine.Later(0f, () =>
            {
                if (destroyed)
                {
                    return;
                }
                if (string.IsNullOrEmpty(adUnitId))
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" });
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    public class BannerView : Ad
    {
#pragma warning disable CS0067 // Raised only when the user taps the banner; nobody taps here.
        public event EventHandler<EventArgs> OnAdOpening;
#pragma warning restore CS0067

        /// <summary>
        /// Size and position are ignored in this stub, and IsVisible is all it tracks; the real
        /// banner is laid out at that size and screen position.
        /// </summary>
        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        internal bool IsVisible { get; private set; }

        /// <summary>
        /// The request is ignored here; the real SDK sends it with the load.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            if (!destroyed)
            {
                IsVisible = true;
            }
        }

        public void Hide()
        {
            IsVisible = false;
        }

        public override void Destroy()
        {
            base.Destroy();
            IsVisible = false;
        }
    }

    public class InterstitialAd : Ad
    {
        const float ShowDuration = 0.5f;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            if (destroyed || !loaded)
            {
                return;
            }
            loaded = false;
            Engine.Later(0f, () =>
            {
                if (destroyed)
                {
                    return;
                }
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                Engine.Later(ShowDuration, () =>
                {
                    if (!destroyed)
                    {
                        OnAdClosed?.Invoke(this, EventArgs.Empty);
                    }
                });
            });
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        const float ShowDuration = 0.5f;

        static RewardBasedVideoAd instance;

        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            // A reset starts a fresh launch: no loaded video and no handlers from old scripts.
            Engine.OnReset += () =>
            {
                instance = null;
            };
        }

        RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load();
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Debug.Log("Admob: showing rewarded video " + adUnitId);
            Engine.Later(ShowDuration, () =>
            {
                // Only OnAdRewarded is raised, with a fixed reward of 1 named reward. The real SDK
                // passes the reward set up for the ad unit. It also raises opening, started and
                // closed events, which this stub does not declare.
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            });
        }
    }
}
