// Stand-in for the publisher SDK's services: crash reports and analytics (written to the log with
// their parameters), audience and locations, ads (a rewarded video reports watched and an
// interstitial reports done, a frame after the request, through the signals the game listens to)
// and billing (no store: every purchase answers unpaid unless a test switches purchases on, a
// restore finds nothing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RSG;
using strange.extensions.signal.impl;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale
{
    public interface ICrashTools
    {
        void AddBreadCrumb(string crumb);
    }

    public class CrashTools : ICrashTools
    {
        public void AddBreadCrumb(string crumb) { Debug.Log("Crash breadcrumb: " + crumb); }
    }

    public interface IAudience { }

    public class Audience : IAudience { }

    /// <summary>Plays the ads asked for by RequestRewardedAdsSignal and RequestInterstitialSignal; bind it
    /// as IRewardedAds and create it at start so it listens.</summary>
    public class AdsService : IRewardedAds
    {
        [Inject]
        public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
        [Inject]
        public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
        [Inject]
        public RequestInterstitialSignal requestInterstitialSignal { get; set; }
        [Inject]
        public InterstitialDoneSignal interstitialDoneSignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            requestRewardedAdsSignal.AddListener(reward => Later(() =>
            {
                Debug.Log("Ads: rewarded video watched, reward " + reward);
                rewardedAdResultSignal.Dispatch(true, reward);
            }));
            requestInterstitialSignal.AddListener(() => Later(() =>
            {
                Debug.Log("Ads: interstitial shown");
                interstitialDoneSignal.Dispatch(new LocationResult { location = "interstitial", success = true });
            }));
        }

        public bool IsAdReady() { return true; }

        /// <summary>Runs the action on the next frame, as an ad plays after its request returns.</summary>
        internal static void Later(Action action)
        {
            GameApplication.Instance.CoroutineFactory.StartCoroutine(After(action));
        }

        static IEnumerator After(Action action)
        {
            yield return null;
            action();
        }
    }

    public interface IBillingService
    {
        Signal<bool> purchasesRestoredSignal { get; }
        string GetLocalizedPriceString(string iapConfigId);
        IPromise<PurchaseIAPResult> PurchaseItem(string iapConfigId);
        void RestorePurchases();
    }

    /// <summary>Dispatched with every purchase answer (bind it to the commands that grant a purchase).</summary>
    public class PurchaseIAPResultSignal : Signal<PurchaseIAPResult> { }

    public class BillingService : IBillingService
    {
        /// <summary>Makes purchases succeed; for tests only, no store is reachable.</summary>
        public static bool TestPurchasesSucceed;

        [Inject]
        public IAPConfigModel iapConfigModel { get; set; }
        [Inject]
        public PurchaseIAPResultSignal purchaseIAPResultSignal { get; set; }

        public Signal<bool> purchasesRestoredSignal { get; } = new Signal<bool>();

        /// <summary>Without a store catalogue the price is the product's configured price.</summary>
        public string GetLocalizedPriceString(string iapConfigId)
        {
            var iap = iapConfigModel.GetConfig(iapConfigId);
            return iap != null ? iap.price : string.Empty;
        }

        public IPromise<PurchaseIAPResult> PurchaseItem(string iapConfigId)
        {
            var iap = iapConfigModel.GetConfig(iapConfigId);
            var result = new PurchaseIAPResult
            {
                purchasedItem = new PurchasedItemData { id = iap != null ? iap.iapId : iapConfigId },
                result = TestPurchasesSucceed ? PurchaseIAPResultCode.Success : PurchaseIAPResultCode.Failed
            };
            Debug.Log("Billing: purchase of " + result.purchasedItem.id + " answered " + result.result);
            var promise = new Promise<PurchaseIAPResult>();
            promise.Resolve(result);
            purchaseIAPResultSignal.Dispatch(result);
            return promise;
        }

        /// <summary>Finds nothing to restore and reports the restore done on the next frame.</summary>
        public void RestorePurchases()
        {
            Debug.Log("Billing: restore purchases, nothing to restore");
            AdsService.Later(() => purchasesRestoredSignal.Dispatch(true));
        }
    }
}

namespace TabTale.Publishing
{
    public interface ILocationManager { }

    public class LocationManager : ILocationManager { }

    /// <summary>The outcome of showing an ad location.</summary>
    public class LocationResult
    {
        public string location;
        public bool success;
    }

    public interface IRewardedAds
    {
        bool IsAdReady();
    }
}

namespace TabTale.Analytics
{
    [Flags]
    public enum AnalyticTypes : long { DELTA_DNA = 1 }

    public interface IAnalyticsService
    {
        /// <summary>The analytics back ends the events go to (AnalyticTypes flags).</summary>
        long Targets { get; set; }
        void LogEvent(string eventName, IDictionary<string, object> parameters, bool isSessionStart);
    }

    /// <summary>Writes each event to the log with its parameters.</summary>
    public class AnalyticsService : IAnalyticsService
    {
        public long Targets { get; set; }

        public void LogEvent(string eventName, IDictionary<string, object> parameters, bool isSessionStart)
        {
            Debug.Log("Analytics event " + eventName + " " + Format(parameters));
        }

        static string Format(object value)
        {
            if (value is IDictionary<string, object> map)
            {
                return "{" + string.Join(", ", map.Select(p => p.Key + ": " + Format(p.Value))) + "}";
            }
            if (value is IEnumerable list && !(value is string))
            {
                return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
            }
            return value == null ? "null" : value is string s ? "\"" + s + "\"" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
