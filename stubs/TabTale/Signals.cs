// Stand-in for the publisher framework's signals (model sync, ads, social network, location,
// currency, game elements, energy, match) that any of its games would share.
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
    // Model sync
    public class ModelSyncStartSignal : Signal { }
    public class ModelSyncCompletedSignal : Signal { }

    // Ads and location
    public class RequestRewardedAdsSignal : Signal<GameElementData> { }
    public class RewardedAdResultSignal : Signal<bool, GameElementData> { }
    public class RequestInterstitialSignal : Signal { }
    public class InterstitialDoneSignal : Signal<Publishing.LocationResult> { }
    public class RequestAppShelfSignal : Signal { }
    public class LocationLoadedSignal : Signal { }

    // Social network
    public class SocialNetworkInitSignal : Signal { }
    public class SocialNetworkLoginCompletedSignal : Signal<bool, string> { }
    public class SocialNetworkUserNameReadySignal : Signal<string> { }
    public class SocialNetworkUserEmailReadySignal : Signal<string> { }
    public class SocialNetworkPhotoSignal : Signal<string, Texture> { }
    public class SocialNetworkAppRequestSignal : Signal<bool, string> { }

    // Models: currency, game elements, energy, match
    public class CurrencyStateChanged : Signal { }
    public class CollectGameElementsSignal : Signal<List<GameElementData>> { }
    public class EnergyChargeCompleteSignal : Signal { }
    public class MatchStartSignal : Signal<MatchStateData> { }
    public class MatchEndSignal : Signal { }
}
