/*
 * Plays levels in the Game and GameUI scenes with touches on seats, fixed waits and polling. The
 * facts check the watcher beam's phases, the revive paths, power-ups, the friend and Odie,
 * interventions and the tutorial level. Press turns a component's world position into a screen
 * touch, and Until polls in 0.1 s steps until a condition holds. Helpers such as CaughtCutting,
 * PickedUp, PlayingWithTheBooster and ToTheInterventionPoint bring a level to a known point before
 * a fact asserts. Signal listeners write into instance fields and locals; xUnit creates a new
 * instance per fact, so the counters start at zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

/// <summary>The watcher's beam and being caught, revive, power-ups, Odie, the friend,
/// intervention and the tutorial level, played through the real Game and GameUI scenes.</summary>
public class LevelEventsTests : Play
{
    /// <summary>
    /// Both shortcuts are read on every access, so they follow the beam and power-up manager of the
    /// level currently loaded.
    /// </summary>
    static WatcherBeam Beam { get { return G.watcherBeam; } }
    static PowerupManager Powers { get { return G.powerupManager; } }

    /// <summary>A touch on a seat (the camera maps 72 pixels to a unit around the screen's centre).</summary>
    static string Press(Component c)
    {
        // The offset from the camera in world units is scaled by 72 and added to the screen
        // centre. For example, a seat 2 units right of and 1 below the camera on a 1280×720 screen
        // gives press 784 288.
        var p = (c.transform.position - Camera.main.transform.position) * 72;
        // InvariantCulture makes the command text always use '.' as the decimal point, whatever
        // the machine's locale.
        return string.Format(CultureInfo.InvariantCulture, "press {0} {1}", Screen.width / 2f + p.x, Screen.height / 2f + p.y);
    }

    /// <summary>
    /// First throws if no seat has that name, so a misspelt seat fails the fact at once.
    /// </summary>
    static Seat Seat(string name) { return UnityEngine.Object.FindObjectsOfType<Seat>().First(s => s.name == name); }

    /// <summary>Plays on in tenths of a second until the condition holds (or fails after the time).</summary>
    void Until(Func<bool> done, float seconds = 20f)
    {
        // The condition is checked before each step, so one that already holds costs no time. At
        // most about seconds × 10 waits of 0.1 s are run.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Run("wait 0.1");
        }
        // The final check means that timing out fails the fact rather than returning quietly.
        Assert.True(done());
    }

    /// <summary>The player holds a client's seat: the hero walks there and cuts until the beam catches him.</summary>
    void CaughtCutting()
    {
        // On level 2, holding Seat1 sends the hero away to cut until the state becomes REVIVING,
        // and then the touch is released.
        Playing("2");
        Run(Press(Seat("Seat1")));
        Until(() => G.state == Game.State.REVIVING);
        Run("release");
    }

    [Fact]
    public void TheBeamWarnsWatchesAndCatchesTheHeroCuttingAwayFromHisSeatOnce()
    {
        Playing("2");
        int caught = 0;
        var reasons = new List<ModalPopupRevive.ReasonForRevive>();
        Get<Caught>().AddListener(() => caught++);
        Get<ReviveStart>().AddListener((reason, time, coins) => reasons.Add(reason));
        Animator watcher = G.watcher.animator;
        Until(() => Beam.phase == WatcherBeam.Phase.WARNING);
        // In the warning phase the watcher's parent sits at x -0.8 and the beam object is still
        // hidden.
        Assert.True(watcher.transform.parent.localPosition.x == -0.8f && !Beam.beam.activeSelf);
        Until(() => Beam.phase == WatcherBeam.Phase.WATCHING);
        Run("wait 1");
        // One second into WATCHING the beam is shown, and the hero, who has stayed on his seat,
        // has not been caught.
        Assert.True(Beam.beam.activeSelf);
        Assert.Equal(0, caught);
        Until(() => Beam.phase == WatcherBeam.Phase.IDLE);
        Assert.False(Beam.beam.activeSelf);
        // The hero is sent to cut only after the beam has gone IDLE, so the catch comes on a later
        // beam.
        Run(Press(Seat("Seat1")));
        Until(() => caught > 0);
        Run("wait 0.5");
        // Half a second after the catch the count is still 1, so a catch is reported once. It
        // comes with reason CAUGHT, the security as catcher, and time stopped at scale 0 under the
        // revive screen.
        Assert.Equal(1, caught);
        Assert.Equal(new[] { ModalPopupRevive.ReasonForRevive.CAUGHT }, reasons);
        Assert.Equal(Game.CaughtBy.SECURITY, G.coughtBy);
        Assert.Equal(Game.State.REVIVING, G.state);
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Find("ReviveScreen(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InANowhereToRunLevelTheBeamCatchesTheHeroOnHisStartSeat()
    {
        Playing("9");
        var reasons = new List<ModalPopupRevive.ReasonForRevive>();
        Get<ReviveStart>().AddListener((reason, time, coins) => reasons.Add(reason));
        Until(() => Beam.phase == WatcherBeam.Phase.WARNING);
        // On level 9 the hero never leaves his start seat, yet within 2 s of the warning the
        // revive starts with reason CAUGHT.
        Until(() => reasons.Count > 0, 2f);
        Assert.True(G.hero.isSafe());
        Assert.Equal(new[] { ModalPopupRevive.ReasonForRevive.CAUGHT }, reasons);
        Assert.Equal(Game.State.REVIVING, G.state);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnAngryClientAlertsTheWatcherAndTheBeamComesSooner()
    {
        Playing("5");
        // alertedAt starts at -1, so a positive value marks that the alert has arrived.
        float start = Time.time, alertedAt = -1f;
        Get<AlertWatcher>().AddListener(p => alertedAt = Time.time);
        Run(Press(Seat("Seat1")));
        Until(() => alertedAt > 0f);
        // When the alert comes, the beam's timer is at least its appear time minus
        // alertedAppearTime, so the warning follows about alertedAppearTime later. For example, an
        // appear time of 10 and alertedAppearTime of 3 put the timer at 7 or more.
        Assert.True(Beam.Timer >= Beam.BeamAppearTime - Beam.config.alertedAppearTime);
        // The alerting client is the first patron, and the beam records him as its last target.
        Assert.Same(G.patrons[0], Beam.lastTargetedPatron);
        Until(() => Beam.phase == WatcherBeam.Phase.WARNING);
        // The warning comes within 0.2 s of alertedAppearTime after the alert, and more than a
        // second before the normal appear time counted from the start.
        Assert.InRange(Time.time - alertedAt, Beam.config.alertedAppearTime - 0.2f, Beam.config.alertedAppearTime + 0.2f);
        Assert.True(Time.time - start < Beam.BeamAppearTime - 1f);
    }

    [Fact]
    public void ARevivePaidWithCoinsPutsTheHeroBackOnHisSeatAndPlayGoesOn()
    {
        CaughtCutting();
        int revived = 0;
        Get<ReviveSuccess>().AddListener(t => revived++);
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 150);
        // With 150 coins the revive is priced at 100, so paying leaves 50, and no Revive item is
        // used.
        Assert.Equal("100", Find("ReviveScreen(Clone)").GetComponent<ModalPopupRevive>().price.text);
        Run("send ReviveForCoinsButton Press", "send LevelUI AnimEventReviveAnimationOutFinished", "wait 0.5");
        Assert.Equal(1, revived);
        Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("Revive"));
        Assert.Equal(50, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.Null(Find("ReviveScreen(Clone)"));
        Assert.Equal(1, G.numberOfRevivesUsed);
        Assert.True(G.hero.isSafe());
        // After the revive the clock runs again: one second of play takes between 0.9 and 1.1 s
        // off the level time.
        float left = G.levelTimeLeft;
        Run("wait 1");
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.InRange(left - G.levelTimeLeft, 0.9f, 1.1f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARevivePaidWithAVideoIsTheLastTheNextCatchFailsTheLevel()
    {
        CaughtCutting();
        Game.LevelEndCause? failed = null;
        Get<LevelFailed>().AddListener(c => failed = c);
        bool feeding = false;
        Get<FeedingStarted>().AddListener(p => feeding = true);
        Get<FeedingEnded>().AddListener((p, done) => feeding = false);
        // After a video revive, the next catch fails the level with FAIL_CAUGHT instead of opening
        // the revive screen again.
        Run("send ReviveForVideoButton Press", "wait 0.2", "send LevelUI AnimEventReviveAnimationOutFinished");
        Assert.True(Logged("Ads: rewarded video watched"));
        Assert.True(G.RVWatchedForRevive && G.hero.isSafe());
        Run(Press(Seat("Seat1")));
        Until(() => failed != null);
        Assert.Equal(Game.LevelEndCause.FAIL_CAUGHT, failed);
        // The hero was cutting when caught: the level's end ends his feeding.
        Assert.False(feeding);
        Assert.Null(Find("ReviveScreen(Clone)"));
        // The level-end analytics record the video revive and a revive count of 1.
        Assert.True(Logged("rvRevive: \"True\", revive: 1"));
    }

    [Fact]
    public void ADeclinedReviveFailsTheLevelAsCaught()
    {
        CaughtCutting();
        ModalPopupRevive.ReasonForRevive? declined = null;
        Game.LevelEndCause? failed = null;
        Get<ReviveFailed>().AddListener(r => declined = r);
        Get<LevelFailed>().AddListener(c => failed = c);
        // Declining reports CAUGHT, fails the level with FAIL_CAUGHT and marks the hero FAILED;
        // the end screen is up 2.5 s later.
        Run("send DeclineButton Press", "wait 2.5");
        Assert.Equal(ModalPopupRevive.ReasonForRevive.CAUGHT, declined);
        Assert.Equal(Game.LevelEndCause.FAIL_CAUGHT, failed);
        Assert.Equal(HeroData.State.FAILED, G.hero.data.state);
        Assert.True(Logged("terminationReason: \"FAIL_CAUGHT\""));
        Assert.NotNull(Find("EndScreen(Clone)"));
    }

    [Fact]
    public void TheBackKeyLeavesTheLevelsPopupsOpenForTheirButtonsToLeadOn()
    {
        Playing("2");
        // The back key during a pause leaves the pause panel open; play resumes only through its
        // button.
        Run("send PauseButton Press", "key Escape", "wait 1");
        Assert.NotNull(Find("PausePanel(Clone)"));
        Run("send ResumeButton Press", "send LevelUI AnimEventPausePanelAnimationOutFinished", Press(Seat("Seat1")));
        Until(() => G.state == Game.State.REVIVING);
        // In the same way, the back key leaves the revive screen open.
        Run("release", "key Escape", "wait 1");
        Assert.NotNull(Find("ReviveScreen(Clone)"));
        // A second tap before the screen has slid out fails the level no second time.
        Run("send DeclineButton Press", "send DeclineButton Press", "send LevelUI AnimEventReviveAnimationOutFinished", "wait 2.5", "key Escape", "wait 1");
        // Only one missionFailed event is logged despite the two declines, and the back key leaves
        // the end screen open too.
        Assert.Equal(1, Count("Analytics event missionFailed"));
        Assert.NotNull(Find("EndScreen(Clone)"));
        Run("send ContinueButton Press", "send LevelUI AnimEventEndScreenAnimationOutFinished", "wait 3");
        // Continuing from the failed level loads Map and MapUI.
        Assert.Equal("Map,MapUI", LoadedScenes());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheReviveCountdownRunsInRealTimeAndDeclinesWhenItEnds()
    {
        CaughtCutting();
        Game.LevelEndCause? failed = null;
        Get<LevelFailed>().AddListener(c => failed = c);
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 99);
        // 99 coins are one short of the 100 price, so the press does nothing. The countdown still
        // runs although the time scale is 0: it reads 1 after 4 s and declines within 1.2 s more.
        Run("send ReviveForCoinsButton Press", "wait 4");
        Assert.Equal(99, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.Equal("1", Find("ReviveScreen(Clone)").GetComponent<ModalPopupRevive>().counter.text);
        Assert.Null(failed);
        Run("wait 1.2");
        Assert.Equal(Game.LevelEndCause.FAIL_CAUGHT, failed);
    }

    /// <summary>
    /// Shared by the power-up facts; RunsOut expects exactly one blink and one finish.
    /// </summary>
    int blinks, finished;

    /// <summary>Puts the power-up (with the upgrades bought) on a seat at play's start (the beam is seconds away); the player holds
    /// its seat until the hero picks it up, then lets go and the hero goes back to his seat.</summary>
    Powerup PickedUp(string level, string id, int upgrades = 0)
    {
        Playing(level);
        // Upgrades are inventory items named id_1 up to id_n, for example Lasagna_1 for one
        // upgrade. They are added before the spawn, so the spawned power-up runs at that level.
        for (int i = 1; i <= upgrades; i++) Get<InventoryStateModel>().IncreaseQuantity(id + "_" + i, 1);
        Get<PowerUpBlink>().AddListener(p => blinks++);
        Get<PowerUpFinished>().AddListener(p => finished++);
        Powerup power = Powers.Spawn(Get<PowerupConfigModel>().GetConfig(id));
        // Pressing the power-up's own seat sends the hero to collect it, and the helper expects it
        // to become active within 3 s.
        Run(Press(power.seat));
        Until(() => Powers.activePower == power, 3f);
        return power;
    }

    /// <summary>Plays until the active power-up has blinked once and run out.</summary>
    void RunsOut()
    {
        // Within 8 s the power-up finishes after exactly one blink and leaves no active power.
        Until(() => finished == 1, 8f);
        Assert.Equal(1, blinks);
        Assert.Null(Powers.activePower);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InvisibilityPickedUpOnASeatHidesTheHeroFromTheBeamUntilItRunsOut()
    {
        Playing("2");
        int caught = 0;
        Get<Caught>().AddListener(() => caught++);
        Get<PowerUpBlink>().AddListener(p => blinks++);
        Get<PowerUpFinished>().AddListener(p => finished++);
        // Waits up to 25 s for invisibilitySpawn to reach 2, then takes the only power-up on the
        // board.
        Until(() => G.invisibilitySpawn == 2, 25f);
        Powerup power = Powers.powers.Single();
        Run(Press(power.seat));
        Until(() => Powers.activePower == power, 2f);
        Assert.Equal(1, G.invisibilityUsed);
        // While invisibility is active its animator sits at z above -1000; when it ends the
        // animator is moved back below -1000.
        Assert.True(G.hero.PowerupInvisibilityDefaultAnimator.transform.position.z > -1000f);
        Until(() => Beam.phase == WatcherBeam.Phase.WATCHING);
        Run("wait 1");
        // The hero is away from his seat while the beam watches, yet he is not caught.
        Assert.False(G.hero.isSafe());
        Assert.Equal(0, caught);
        RunsOut();
        Assert.True(G.hero.PowerupInvisibilityDefaultAnimator.transform.position.z < -1000f);
    }

    [Fact]
    public void LasagnaDoublesTheCuttingSpeedUntilItRunsOut()
    {
        PickedUp("2", "Lasagna");
        Run("release");
        // The cutting speed factor is 2 with the super effect shown, and it goes back to 1, with
        // the effect hidden, once the power-up runs out.
        Assert.Equal(2f, G.hero.feedingSpeedupFactor());
        Assert.True(G.hero.superFX.gameObject.activeSelf);
        RunsOut();
        Assert.Equal(1f, G.hero.feedingSpeedupFactor());
        Assert.False(G.hero.superFX.gameObject.activeSelf);
    }

    [Fact]
    public void PookieKeepsAFedClientCalmUntilItRunsOut()
    {
        PickedUp("5", "Pookie");
        int alerts = 0;
        Get<AlertWatcher>().AddListener(p => alerts++);
        Run("release", Press(Seat("Seat1")));
        Patron jock = G.patrons[0];
        // Seat1 is held until the first patron has been fed twice in a row or is blocking. He
        // stays CALM, and no alert is sent for as long as the power-up lasts.
        Until(() => jock.data.succesiveFeedsCount >= 2 || jock.blocking, 5f);
        Assert.Equal(PatronConfigData.Mood.CALM, jock.data.mood);
        Assert.True(G.hero.cuteFX.gameObject.activeSelf);
        Run("release");
        RunsOut();
        Assert.Equal(0, alerts);
        Assert.False(G.hero.cuteFX.gameObject.activeSelf);
    }

    [Fact]
    public void TimeFreezeStopsTheClockUntilItRunsOut()
    {
        PickedUp("2", "Timefreeze");
        Run("release");
        float left = G.levelTimeLeft;
        Run("wait 2");
        // Two seconds pass with the level time unchanged. After the freeze ends, one second of
        // play takes 0.8 to 1.1 s off the clock.
        Assert.Equal(left, G.levelTimeLeft);
        RunsOut();
        Run("wait 1");
        Assert.InRange(left - G.levelTimeLeft, 0.8f, 1.1f);
    }

    [Fact]
    public void AnUpgradedPowerUpLastsItsLevelsTimeAndTheLevelsEndReportsTheLevel()
    {
        PickedUp("2", "Lasagna", 1);
        float start = Time.time;
        Run("release");
        RunsOut();
        // Lasagna at upgrade level 1 lasts about 7 s from release, between 6.9 and 7.1.
        Assert.InRange(Time.time - start, 6.9f, 7.1f);
        // Getting caught and declining ends the level, so its analytics report lasagna level 1
        // with one spawn and one use, and invisibility level 0.
        Run(Press(Seat("Seat1")));
        Until(() => G.state == Game.State.REVIVING);
        Run("release", "send DeclineButton Press", "wait 0.5");
        Assert.True(Logged("lasagnaLevel: 1, lasagnaSpawn: 1, lasagnaUsed: 1") && Logged("invisibilityLevel: 0,"));
    }

    [Fact]
    public void OdieRunsInAndDistractsTheWatcherUntilItRunsOut()
    {
        int arrived = 0;
        PickedUp("2", "Odie");
        Get<OdieArrived>().AddListener(() => arrived++);
        Run("release");
        Until(() => arrived == 1, 2f);
        Assert.True(Beam.distracted);
        float timer = Beam.Timer;
        Run("wait 2");
        // While the dog is distracting, the beam's timer stays the same for 2 s.
        Assert.Equal(timer, Beam.Timer);
        RunsOut();
        Assert.False(Beam.distracted);
        // The dog packs up for 0.53 s, then runs the 18 units out.
        Run("wait 2.5");
        // Once the distraction has ended, the timer moves again and the dog stops at x 20.
        Assert.True(Beam.Timer > timer);
        Assert.Equal(20f, UnityEngine.Object.FindObjectOfType<Dog>().transform.position.x);
    }

    [Fact]
    public void AMysteryBoxAndACoinOnSeatsArePickedUpAndCountedAndTheBoxOpensItsRewardWithPlayPaused()
    {
        Playing("2");
        Run(Press(Seat("Seat3")));
        // Seat3 holds a mystery box; its pickup field turning null marks the box as collected.
        Until(() => Seat("Seat3").pickup == null, 3f);
        Assert.Equal(1, G.mysteryBoxesCollectedInLevel);
        // The box opens at once: what it holds lands, the box is spent and play waits for the popup.
        Run("wait 0.1");
        // The rewards are listed one per line, 200 soft coins and one SummonTom. The box itself is
        // not kept, and the state stays PAUSED until the reward view's close and its out-animation
        // event.
        Assert.Equal("SOFT x200\nSummonTom x1", Find("Rewards").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("MysteryBox"));
        Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
        Assert.Equal(200, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT));
        Assert.Equal(Game.State.PAUSED, G.state);
        Run("send MysteryBoxClose Press", "send LevelUI AnimEventMysteryBoxRewardViewAnimationOutFinished", "wait 0.1");
        Assert.Null(Find("MysteryBoxRewardView(Clone)"));
        Assert.Equal(Game.State.PLAYING, G.state);
        Run(Press(Seat("Seat4")));
        Until(() => Seat("Seat4").pickup == null, 3f);
        // Seat4's coin counts as hard currency collected in the level and is no longer in the
        // scene.
        Assert.Equal(1, G.hardCurrencyCollectedInLevel);
        Assert.Null(Find("Coin"));
    }

    /// <summary>
    /// Counters for the friend's signals, filled by PlayingWithTheBooster's listeners and by the
    /// facts that add their own.
    /// </summary>
    int runs, dances, ended;

    /// <summary>A player who chose Tom (kept in the save) gets the booster offered at the level's start,
    /// watches a video for it and plays.</summary>
    void PlayingWithTheBooster()
    {
        StartLevelAsTom("5");
        Get<TomRunStarted>().AddListener(() => runs++);
        Get<TomDanceStarted>().AddListener(() => dances++);
        Get<TomDanceEnded>().AddListener(() => ended++);
        WatchForTheBooster();
    }

    /// <summary>The briefing offers the booster; a video is watched for it and play begins.</summary>
    void WatchForTheBooster()
    {
        // Runs in a fixed order, with a wait after each step: the slide-in, the watch press, the
        // booster's out-animation, then the objective's slide-out. Play is running at the end.
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 0.5", "send BoosterWatchButton Press", "wait 0.5",
            "send LevelUI AnimEventPreLevelBoosterAnimOutFinised", "wait 0.5", "send LevelUI AnimEventObjectiveMsgSlideOutFinished", "wait 1");
    }

    [Fact]
    public void ANewPlayersSummonTutorialLevelOffersTheBoosterAndTheTokenSummonsTammy()
    {
        var started = new List<TutorialLevel.TutorialStep>();
        StartLevel("3");
        Get<TutorialStepStarted>().AddListener(s => started.Add(s));
        Get<TomDanceStarted>().AddListener(() => dances++);
        WatchForTheBooster();
        // On level 3 a new player is offered the booster, and only SUMMON_TOM_STEP_1 has started
        // by the time play begins.
        Assert.Equal(new[] { TutorialLevel.TutorialStep.SUMMON_TOM_STEP_1 }, started);
        var friend = UnityEngine.Object.FindObjectOfType<DistractingFriend>();
        Assert.True(friend.tammyVisuals.gameObject.activeSelf && !friend.tomVisuals.gameObject.activeSelf);
        // Summoning through the Game object makes the friend, shown with Tammy's visuals, dance at
        // x 2.1 within 2 s. The beam is distracted, step 2 starts and the token count drops to 0.
        Run("send Game OnClickSummonFriend");
        Until(() => dances == 1, 2f);
        Assert.True(Beam.distracted && friend.transform.position.x == 2.1f);
        Assert.Equal(TutorialLevel.TutorialStep.SUMMON_TOM_STEP_2, started.Last());
        Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("SummonTom"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheFriendSummonedWithTheBoughtBoosterDancesToDistractTheWatcherThenLeaves()
    {
        PlayingWithTheBooster();
        Assert.Equal(Game.State.PLAYING, G.state);
        var friend = UnityEngine.Object.FindObjectOfType<DistractingFriend>();
        Assert.True(friend.tammyVisuals.gameObject.activeSelf && !friend.tomVisuals.gameObject.activeSelf);
        Run("send SummonFriendButton Press");
        // The button starts one run and spends the single SummonTom that the video granted.
        Assert.Equal(1, runs);
        Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("SummonTom"));
        Until(() => dances == 1, 2f);
        Assert.True(Beam.distracted && friend.transform.position.x == 2.1f);
        // A second summon during the dance starts no new run. The dance outlasts these 4 s, then
        // ends within 2 more and lifts the distraction, and two seconds later the friend is at x
        // 10.
        Run("send Game OnClickSummonFriend", "wait 4");
        Assert.Equal(1, runs);
        Assert.Equal(0, ended);
        Until(() => ended == 1, 2f);
        Assert.False(Beam.distracted);
        Run("wait 2");
        Assert.Equal(10f, friend.transform.position.x);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTutorialLevelShowsItsStepsAndHoldsPlayAtTheStepThatWaitsForATap()
    {
        var started = new List<TutorialLevel.TutorialStep>();
        var done = new List<TutorialLevel.TutorialStep>();
        StartLevel("1");
        Get<TutorialStepStarted>().AddListener(s => started.Add(s));
        Get<TutorialStepFinished>().AddListener(s => done.Add(s));
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 2.5", "send LevelUI AnimEventObjectiveMsgSlideOutFinished", "wait 0.1");
        TutorialLevel tutorial = G.tutorial;
        // The slide-in, 2.5 s and then the slide-out bring up the first step's text.
        Assert.Equal("Hold to cut!", tutorial.stepText.text);
        Run(Press(Seat("Seat1")));
        // Holding Seat1 runs steps 1 to 4. The first three finish, and step 4 waits for a tap with
        // its panel shown.
        Until(() => started.Count == 4, 10f);
        Assert.Equal(new[] { TutorialLevel.TutorialStep.MAIN_STEP_1, TutorialLevel.TutorialStep.MAIN_STEP_2, TutorialLevel.TutorialStep.MAIN_STEP_3, TutorialLevel.TutorialStep.MAIN_STEP_4 }, started);
        Assert.Equal(started.Take(3), done);
        Assert.Equal(GameDefinitions.tutorialLevelSteps[TutorialLevel.TutorialStep.MAIN_STEP_4], tutorial.stepText.text);
        Assert.True(tutorial.isWaiting && tutorial.panel.activeSelf);
        float left = G.levelTimeLeft, timer = Beam.Timer;
        Run("release", "wait 2", "send PauseButton Press", "wait 0.5", "send ResumeButton Press", "wait 1");
        // While the step waits, the level time and the beam timer stand still, through a pause and
        // a resume as well.
        Assert.Equal(left, G.levelTimeLeft);
        Assert.Equal(timer, Beam.Timer);
        // The continue click and the tutorial's out-animation event finish step 4. The clock then
        // runs again, and four step completions are logged.
        Run("send Tutorial OnClickContinue", "send LevelUI AnimEventTutorialLevelAnimOutFinised", "wait 1");
        Assert.Equal(started, done);
        Assert.False(tutorial.isWaiting || tutorial.panel.activeSelf);
        Assert.True(G.levelTimeLeft < left);
        Assert.Equal(4, Count("Analytics event tutorialStepCompleted"));
    }

    /// <summary>
    /// Sampled on each pass before the wait, so after the loop they hold the values from the frame
    /// before the intervention.
    /// </summary>
    float beamTimer, spawnInterval;

    /// <summary>Plays level 4 to its first intervention point (cutting at Seat2 while the beam is far, if asked),
    /// keeping the beam's timer and the power-up spawn interval of the frame before.</summary>
    void ToTheInterventionPoint(bool cutting)
    {
        Playing("4");
        // Stops once interventionOne leaves NONE, or, as a bound, when less than 25 s are left.
        while (G.interventionOne == "NONE" && G.levelTimeLeft > 25f)
        {
            beamTimer = Beam.Timer;
            spawnInterval = Powers.PowerupSpawnInterval;
            // When cutting, Seat2 is held only while the beam is idle and more than 2 s from
            // appearing; otherwise the touch is released.
            if (cutting) Run(Beam.phase == WatcherBeam.Phase.IDLE && Beam.Timer < Beam.BeamAppearTime - 2f ? Press(Seat("Seat2")) : "release");
            Run("wait 0.1");
        }
    }

    [Fact]
    public void AnInterventionPointHelpsAPlayerBehindTimeAndReachesTheAnalytics()
    {
        ToTheInterventionPoint(false);
        // The intervention point is 30 s into the level, checked to the whole second.
        Assert.Equal(30f, G.levelTotalTime - G.levelTimeLeft, 0);
        if (G.interventionOne == "HELP_WATCHER_WARNING_TIMER")
        {
            // Helping pulls the beam timer back by half its appear time, after the 0.1 s step. For
            // example, a timer of 6 with an appear time of 10 gives 6 + 0.1 - 5 = 1.1.
            Assert.Equal(beamTimer + 0.1f - 0.5f * Beam.BeamAppearTime, Beam.Timer, 1);
        }
        else
        {
            Assert.Equal("HELP_SPAWN_POWERUP_TIMER", G.interventionOne);
            // Otherwise the spawn interval drops by half the last spawn interval.
            Assert.Equal(spawnInterval - 0.5f * Powers.LastPowerupSpawnInterval, Powers.PowerupSpawnInterval, 1);
        }
        // Quitting from the pause menu ends the level, and the end's analytics include the chosen
        // intervention.
        Run("send PauseButton Press", "send QuitButton Press");
        Assert.True(Logged("interventionOne: \"" + G.interventionOne + "\""));
    }

    [Fact]
    public void OdieArrivingDuringTheFriendsDanceKeepsTheWatcherDistractedUntilBothEnd()
    {
        PlayingWithTheBooster();
        Get<PowerUpFinished>().AddListener(p => finished++);
        Run("send Game OnClickSummonFriend");
        Until(() => dances == 1, 2f);
        // Odie is spawned during the friend's dance; his distraction sound on the music layer is
        // the sign that he has arrived.
        Powerup odie = Powers.Spawn(Get<PowerupConfigModel>().GetConfig("Odie"));
        Run(Press(odie.seat));
        Until(() => Get<SoundManager>().IsClipPlaying(CustomSoundMapping.Map.PowerupOdieDistract, SoundLayer.Music), 3f);
        Run("release");
        // The friend's dance ends first, yet the beam stays distracted until Odie's power-up has
        // also finished.
        Until(() => ended == 1, 5f);
        Assert.True(Beam.distracted);
        Until(() => finished == 1, 5f);
        Assert.False(Beam.distracted);
    }

    [Fact]
    public void ADisruptingInterventionHurriesTheBeamOrDelaysPowerUpsForAPlayerAheadOfTime()
    {
        ToTheInterventionPoint(true);
        Assert.True(G.mealsEaten > 0);
        if (G.interventionOne == "DISRUPT_WATCHER_WARNING_TIMER")
        {
            // For a player ahead of time, the beam timer moves forward by 0.2 of its appear time,
            // allowing up to 0.15 s for the step; an appear time of 10 adds 2 s.
            Assert.InRange(Beam.Timer - beamTimer - 0.2f * Beam.BeamAppearTime, 0f, 0.15f);
        }
        else
        {
            Assert.Equal("DISRUPT_SPAWN_POWERUP_TIMER", G.interventionOne);
            // Otherwise the spawn interval grows by 0.2 of the last spawn interval.
            Assert.Equal(spawnInterval + 0.2f * Powers.LastPowerupSpawnInterval, Powers.PowerupSpawnInterval, 1);
        }
    }

    [Fact]
    public void RunningOutOfTimeOffersAReviveThatAddsTime()
    {
        Playing("2");
        ModalPopupRevive.ReasonForRevive? reason = null;
        Get<ReviveStart>().AddListener((r, t, coins) => reason = r);
        // With no touches, level 2 runs out of time within 75 s and opens the revive with
        // TIME_OUT. A video revive then resumes play with between 9.5 and 10 s left.
        Until(() => G.state == Game.State.REVIVING, 75f);
        Assert.Equal(ModalPopupRevive.ReasonForRevive.TIME_OUT, reason);
        Run("send ReviveForVideoButton Press", "wait 0.2");
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.InRange(G.levelTimeLeft, 9.5f, 10f);
    }
}
