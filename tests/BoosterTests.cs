/*
 * Drives the pre-level booster popup with scripted input and animation events. Offered starts
 * level 5 as Tom, adds soft currency and counts BriefingFinished signals, then fires the
 * objective's slide-in end so the popup appears. Each fact then presses a button, sends the back
 * key or waits, and checks the coins, the SummonTom quantity and the countdown text. Ended checks
 * that exactly one briefing finished and that the analytics lines were logged. It then sends the
 * closing animation events and expects the popup gone, the game playing and no engine errors.
 */
using TabTale;
using UnityEngine;
using Xunit;

/// <summary>The pre-level booster at a level's start, opened and closed by the level UI's animation events.</summary>
public class BoosterTests : Play
{
    /// <summary>
    /// Read from the currency model on every access, so an assertion sees the amount after the last
    /// Run.
    /// </summary>
    static int Coins { get { return Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT); } }

    /// <summary>
    /// The booster is granted as SummonTom items, so this count is 1 after any successful purchase
    /// or video.
    /// </summary>
    static int Boosters { get { return Get<InventoryStateModel>().GetQuantity("SummonTom"); } }

    /// <summary>
    /// xUnit creates a new instance for each fact, so this counter always starts at zero.
    /// </summary>
    int briefings;

    /// <summary>A player who chose Tom (kept in the save) with these coins starts the level; when the
    /// objective's slide-in ends the booster is offered.</summary>
    ModalPopupPrelevelBooster Offered(int coins)
    {
        StartLevelAsTom("5");
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, coins);
        // The listener is added before the slide-in event, so a briefing that ends while the popup
        // is open is counted; facts that keep the popup open expect 0.
        Get<BriefingFinished>().AddListener(() => briefings++);
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 0.5");
        // The wait comes before Find, so the clone spawned by the slide-in event is already in the
        // scene.
        return Find("PrelevelBooster(Clone)").GetComponent<ModalPopupPrelevelBooster>();
    }

    /// <summary>The screen ended: the analytics sent, the briefing over, and the out-animation's end closes it.</summary>
    void Ended(string received)
    {
        Assert.Equal(1, briefings);
        Assert.True(Logged("Analytics event boosterScreen") && Logged(received));
        // The events go in this order, booster out-animation end, a wait, then the objective's
        // slide-out end; only after all three is the clone gone and the state PLAYING.
        Run("send LevelUI AnimEventPreLevelBoosterAnimOutFinised", "wait 0.5", "send LevelUI AnimEventObjectiveMsgSlideOutFinished");
        Assert.Null(Find("PrelevelBooster(Clone)"));
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBoosterBoughtWithCoinsIsAddedAndTheLevelGoesOn()
    {
        var booster = Offered(500);
        // With 500 coins the popup shows that balance and a price of 150, and half a second after
        // opening the counter reads 6.
        Assert.Equal("500", booster.coinBoxAmount.text);
        Assert.Equal("150", booster.coinButtonPriceAmount.text);
        Assert.Equal("6", booster.Counter.text);
        Run("send BoosterBuyButton Press");
        // 500 minus the 150 price leaves 350.
        Assert.Equal(350, Coins);
        Assert.Equal(1, Boosters);
        Ended("boosterReceivedCoin: 1");
    }

    [Fact]
    public void WithoutEnoughCoinsTheStoreIsAskedForCoinsAndTheCountdownGoesOn()
    {
        var booster = Offered(100);
        Run("send BoosterBuyButton Press");
        // With 100 of the 150 coins, the buy press asks billing for the coins.stack product
        // instead; billing answers Failed, so coins, boosters and the briefing all stay unchanged.
        Assert.True(Logged("Billing: purchase of coins.stack answered Failed"));
        Assert.Equal(100, Coins);
        Assert.Equal(0, Boosters);
        Assert.Equal(0, briefings);
        // The countdown was not stopped by the failed purchase: 2.2 s later the counter reads 3.
        Run("wait 2.2");
        Assert.Equal("3", booster.Counter.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWatchedVideoAddsTheBooster()
    {
        Offered(0);
        Run("send BoosterWatchButton Press", "wait 0.2");
        Assert.Equal(1, Boosters);
        Assert.True(Logged("Analytics event rvWatched"));
        Ended("boosterReceivedRV: 1");
        // A rewarded-ad request for an unrelated item after the screen has ended must not finish
        // the briefing a second time, so the count stays 1.
        Get<RequestRewardedAdsSignal>().Dispatch(new GameElementData(GameElementType.Item, "Revive", 1));
        Run("wait 0.2");
        Assert.Equal(1, briefings);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBackKeyEndsTheScreenWithoutTheBooster()
    {
        Offered(500);
        Run("key Escape");
        Assert.Equal(0, Boosters);
        Ended("boosterReceived: 0");
    }

    [Fact]
    public void TheCountdownEndsTheScreenWithoutTheBoosterAndABackgroundTapShortensIt()
    {
        var booster = Offered(500);
        // After a background tap the counter reads 1 four seconds later, and one more second ends
        // the screen with the coins untouched.
        Run("send BoosterBackground Press", "wait 4");
        Assert.Equal(0, briefings);
        Assert.Equal("1", booster.Counter.text);
        Run("wait 1");
        Assert.Equal(0, Boosters);
        Assert.Equal(500, Coins);
        Ended("boosterReceived: 0");
    }

    [Fact]
    public void ABoughtCoinStackPaysForTheBooster()
    {
        var booster = Offered(100);
        // Billing now succeeds, so the stack's coins are added and then the 150 price is taken:
        // 100 + 500 - 150 = 450, which the popup's balance also shows.
        BillingService.TestPurchasesSucceed = true;
        Run("send BoosterBuyButton Press");
        Assert.Equal(450, Coins);
        Assert.Equal("450", booster.coinBoxAmount.text);
        Assert.Equal(1, Boosters);
        Ended("boosterReceivedCoin: 1");
    }

    [Fact]
    public void OfflineBuyAndWatchDoNothingAndCloseEndsTheScreenWithoutTheBooster()
    {
        var booster = Offered(500);
        // Both presses are refused offline and each shows the no-internet message, which is
        // therefore counted twice. Reachability is restored before the asserts, so the remaining
        // steps run online.
        Application.internetReachability = NetworkReachability.NotReachable;
        Run("send BoosterBuyButton Press", "send BoosterWatchButton Press", "wait 1.2");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal(2, Count("No internet connection"));
        // 1.7 s after opening the counter reads 4, so the refused presses did not stop it.
        Assert.Equal("4", booster.Counter.text);
        Run("send BoosterCloseButton Press");
        Assert.Equal(500, Coins);
        Assert.Equal(0, Boosters);
        Ended("boosterReceived: 0");
    }

    [Fact]
    public void ALevelBeforeTheSummonTutorialGetsNoBoosterAndTheBriefingEndsByItself()
    {
        // Level 2 comes before the summon tutorial, so no popup opens and the briefing finishes on
        // its own between 1 and 2.2 s after the slide-in.
        StartLevel("2");
        Get<BriefingFinished>().AddListener(() => briefings++);
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 1");
        Assert.Null(Find("PrelevelBooster(Clone)"));
        Assert.Equal(0, briefings);
        Run("wait 1.2");
        Assert.Equal(1, briefings);
    }
}
