/*
 * Plays levels through the running Game and GameUI scenes with scripted commands (presses at seat
 * coordinates, waits, animation events sent by name), then checks the hero, the clients, the HUD,
 * the saved models and the log. Each test starts a level with StartLevel, which stops at the
 * briefing, or with Playing. It may then subscribe listeners to signals to count or capture what
 * they dispatch before driving play. Serve is a small autoplayer that the win, fail and
 * achievement tests use to play until a condition holds or the level ends. Most tests end by
 * asserting that the engine recorded no errors.
 */
using System;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing a level through the real Game and GameUI scenes. Seats on screen: Seat1 (424, 504),
/// Seat2 (856, 504), Seat3 (640, 576).</summary>
public class LevelTests : Play
{
    /// <summary>
    /// Returns the sprite's name so that star images can be compared in Select as a method group;
    /// an image with no sprite throws here rather than comparing unequal.
    /// </summary>
    static string Sprite(Image image) { return image.sprite.name; }

    /// <summary>Plays as a player would: holds the seat while the watcher is far, goes home before its beam.</summary>
    void Serve(string seat, Func<bool> done)
    {
        // Stops as soon as the level leaves PLAYING (won, failed or paused) or done turns true, so
        // a done that always returns false plays the level to its end.
        while (G.state == Game.State.PLAYING && !done())
        {
            // Each pass runs one command and 0.2 s of play. The seat is held only while the beam
            // is IDLE and its timer is more than a second short of BeamAppearTime. With a
            // BeamAppearTime of 5, a Timer of 3.9 presses and a Timer of 4.1 releases, which sends
            // the hero home before the beam shows.
            Run(G.watcherBeam.phase == WatcherBeam.Phase.IDLE && G.watcherBeam.Timer < G.watcherBeam.BeamAppearTime - 1f ? "press " + seat : "release", "wait 0.2");
        }
    }

    [Fact]
    public void TheLevelSetsUpItsClientsHeroObjectiveAndClock()
    {
        // StartLevel leaves the level in BRIEFING, so the setup can be checked before play begins.
        StartLevel("2");
        Assert.Equal(Game.State.BRIEFING, G.state);
        // Level 2 seats its two clients at Seat1 and Seat2 in that order, and each needs three
        // cuts, as the 0/3 counters show.
        Assert.Equal(new[] { "Seat1", "Seat2" }, G.patrons.Select(p => p.seat.name));
        Assert.Equal(new[] { "0/3", "0/3" }, G.patrons.Select(p => p.patronStateHUD.GetComponent<PatronEmoticonState>().KissingProgressCounterText.text));
        Assert.All(G.patrons, p => Assert.True(p.DefaultHairstyleHolder.Find("DefaultHairStudent(Clone)").gameObject.activeSelf));
        Assert.Equal(G.startSeat.sittingSpot.position, G.hero.transform.position);
        // The objective's 6 points is also the denominator of the progress text.
        Assert.Equal("Score 6 points!", G.objectiveText.text);
        Assert.Equal("0/6", G.levelProgress.LevelProgressText.text);
        // No panel is up during the briefing.
        Assert.Null(Find("panel"));
        // Play starts only after both objective-message animation events arrive; the waits let the
        // briefing run between and after them.
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 2.5", "send LevelUI AnimEventObjectiveMsgSlideOutFinished", "wait 1.5");
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.Equal(HeroData.State.SITTING, G.hero.data.state);
        Assert.Equal("1:09", G.timeText.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HoldingASeatWalksTheHeroThereAndReleasingSendsHimHome()
    {
        Playing("2");
        // 856 504 is Seat2; half a second in, the hero has left his start seat and is walking.
        Run("press 856 504", "wait 0.5");
        Assert.Equal(HeroData.State.WALKING, G.hero.data.state);
        Assert.Equal(Animator.StringToHash("Walking"), G.hero.defaultHeroAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);
        // Walking toward the seat raises his y above that of the start seat's sitting spot.
        Assert.True(G.hero.transform.position.y > G.startSeat.sittingSpot.position.y);
        Run("wait 1.5");
        // After two seconds of holding in all, he has reached Seat2 and started CUTTING.
        Assert.Equal(HeroData.State.CUTTING, G.hero.data.state);
        Assert.Equal("Seat2", G.hero.data.seat.name);
        // Releasing walks him back; 2 s later he sits exactly on the start spot, playing Idle.
        Run("release", "wait 2");
        Assert.Equal(HeroData.State.SITTING, G.hero.data.state);
        Assert.Equal(G.startSeat.sittingSpot.position, G.hero.transform.position);
        Assert.Equal(Animator.StringToHash("Idle"), G.hero.defaultHeroAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CuttingAdvancesTheHairstyleAndAFinishedHaircutScoresDropsCoinsHidesTheFeedBarAndBringsANewClient()
    {
        Playing("2");
        var patron = G.patrons[0];
        var counter = patron.patronStateHUD.GetComponent<PatronEmoticonState>().KissingProgressCounterText;
        // Holding Seat1 for 2.6 s gives one cut: mealsEaten 1, the first hairstyle phase and a 1/3
        // counter, with the feed bar shown while cutting.
        Run("press 424 504", "wait 2.6");
        Assert.Equal(1, G.mealsEaten);
        Assert.Equal("mohawk_phase1", patron.Hair.sprite.name);
        Assert.Equal("1/3", counter.text);
        Assert.True(G.feedBar.gameObject.activeSelf);
        // The animation event is sent by hand, and the cutting sound must already be playing on
        // the Main layer, with no wait in between.
        Run("send cuttingHeroAnimator CuttingHairHero");
        Assert.True(Get<TabTale.SoundManager>().IsClipPlaying(CustomSoundMapping.Map.HeroCuttingHair, TabTale.SoundLayer.Main));
        // Two more seconds bring mealsEaten to 3, the client's 3 of 3. That finishes the haircut:
        // one haircut done, 5 soft coins earned, the final style shown, progress at 3 of the
        // objective's 6, and the feed bar hidden.
        Run("wait 2");
        Assert.Equal(3, G.mealsEaten);
        Assert.Equal(1, G.finishedHaircuts);
        Assert.Equal(5, Get<MatchStateModel>().GetState().earned.Single(e => e.key == "SOFT").value);
        Assert.True(patron.DefaultHairstyleHolder.Find("FinalMohawk(Clone)").gameObject.activeSelf);
        Assert.Equal("3/6", G.levelProgress.LevelProgressText.text);
        Assert.False(G.feedBar.gameObject.activeSelf);
        // After release and 5 s the seat holds a new client: visible again, with the counter back
        // at 0/3 and the default hairstyle.
        Run("release", "wait 5");
        Assert.True(patron.visual.gameObject.activeSelf);
        Assert.Equal("0/3", counter.text);
        Assert.True(patron.DefaultHairstyleHolder.Find("DefaultHairStudent(Clone)").gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AServedClientGetsAnnoyedThenAngryAlertsTheWatcherBlocksAndCalmsDown()
    {
        // Level 4's second client, at Seat2, is the one served here.
        Playing("4");
        var jock = G.patrons[1];
        var moods = new System.Collections.Generic.List<PatronConfigData.Mood>();
        int angered = 0, alerts = 0, blocks = 0;
        // The listeners record each mood switch in order and count angers, watcher alerts and
        // ended blocks.
        Get<PatronSwitchMood>().AddListener((m, p) => moods.Add(m));
        Get<PatronAngered>().AddListener(p => angered++);
        Get<AlertWatcher>().AddListener(p => alerts++);
        Get<PatronBlockingEnded>().AddListener(p => blocks++);
        // Holding Seat2 for 4.2 s takes the client through ANNOYED and then ANGRY, each once, and
        // the anger alerts the watcher once.
        Run("press 856 504", "wait 4.2");
        Assert.Equal(new[] { PatronConfigData.Mood.ANNOYED, PatronConfigData.Mood.ANGRY }, moods);
        Assert.Equal(1, angered);
        Assert.Equal(1, alerts);
        // The alert brings the beam's timer to within 3 s of its appear time.
        Assert.True(G.watcherBeam.Timer >= G.watcherBeam.BeamAppearTime - 3f);
        Assert.Equal("emoticonRed", G.feedBar.emoticon.sprite.name);
        // A second later the angry client blocks: hidden, with the feed bar gone and the hero left
        // STANDING.
        Run("wait 1");
        Assert.True(jock.blocking);
        Assert.False(jock.visual.gameObject.activeSelf);
        Assert.False(G.feedBar.gameObject.activeSelf);
        Assert.Equal(HeroData.State.STANDING, G.hero.data.state);
        // After 3 s more the block ends, once, and the client is CALM and visible again.
        Run("wait 3");
        Assert.Equal(1, blocks);
        Assert.Equal(PatronConfigData.Mood.CALM, jock.data.mood);
        Assert.True(jock.visual.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AClientAnnouncingItsLeaveIsStoppedForABonusAndAnUnservedOneLeaves()
    {
        Playing("25");
        Patron left = null;
        Get<PatronLeft>().AddListener(p => left = p);
        // No client announces leaving at the start.
        Assert.DoesNotContain(G.patrons, p => p.isLeaving());
        Run("wait 2.4");
        // After 2.4 s, Single requires exactly one leaving client; zero or two would throw.
        var leaving = G.patrons.Single(p => p.isLeaving());
        // Only Seat1 and Seat2 are mapped to coordinates; any seat name other than Seat1 is
        // pressed as Seat2.
        Run(leaving.seat.name == "Seat1" ? "press 424 504" : "press 856 504", "wait 2.2");
        // Serving stops the leave, and 2.2 s of holding gives 2 meals.
        Assert.False(leaving.isLeaving());
        Assert.Equal(2, G.mealsEaten);
        // Two meals are not yet enough for the first checkpoint star.
        Assert.Equal("Star_Empty", Sprite(G.levelProgress.FirstCheckpoint.GetComponentInChildren<Image>()));
        Run("wait 4");
        // left holds the last client PatronLeft reported. It must be the other, unserved client,
        // now deactivated and with its seat cleared.
        Assert.NotSame(leaving, left);
        Assert.False(left.gameObject.activeSelf);
        Assert.Null(left.seat);
        // Losing one client still leaves the level PLAYING; the failing theory reaches
        // FAIL_ALL_PATRONS_LEFT on this level by serving no one.
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HaircutsUpToThreeStarsWinTheLevelSaveItsStarsAndTheMapShowsThemAndWalksThePin()
    {
        Playing("2");
        Won(1, 2);
        // The pin index is zero-based, so 1 stands the pin on level 2, and the map reached after
        // this win walks it to level 3.
        Get<MapStateModel>().AddLevelWithFinishedPinAnimation(1);
        Get<MapStateModel>().AddToUnlockedDoors("CorridorDoor_Biology");
        bool? massive = null;
        // massive stays null unless LevelWon fires, so the later assertion also proves that it
        // fired.
        Get<LevelWon>().AddListener(m => massive = m);
        // Serving until the level ends; here the end comes from reaching three stars, which makes
        // a massive win.
        Serve("424 504", () => false);
        Assert.True(massive);
        Assert.Equal(Game.LevelEndCause.WIN, G.endCause);
        Assert.True(Logged("Hero.MegaWin => WON"));
        // The three stars are saved under level "2" before the end screen shows.
        Assert.Equal(3, Get<LevelStateModel>().GetLevelProgress("2", Game.LevelProgress.LEVEL_STARS).value);
        // After 2.5 s the HUD stars are full, and the end screen shows its title and its third
        // star.
        Run("wait 2.5");
        Assert.Equal(new[] { "Star_Full", "Star_Full", "Star_Full" }, G.levelProgress.GetComponentsInChildren<Image>().Where(i => i.name == "Star").Select(Sprite));
        Assert.Equal("Level complete!", Find("title").GetComponent<Text>().text);
        Assert.Equal("starOn", Sprite(Find("Star3").GetComponent<Image>()));
        // The end screen leaves only after both the continue press and its out-animation event.
        Run("send ContinueButton Press", "send LevelUI AnimEventEndScreenAnimationOutFinished", "wait 3");
        Assert.Equal(MatchStatus.Won, Get<MatchStateModel>().GetState().status);
        Assert.Equal("Map,MapUI", LoadedScenes());
        Assert.Equal(20, Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value);
        Assert.Null(G);
        Assert.Equal("starOn", Sprite(Find("Level2").GetComponent<LevelStation>().star3));
        Run("wait 2");
        // After 2 s of walking, the pin's x must match level 3's to three decimal places.
        Assert.Equal(Find("Level3").transform.position.x, Find("MapPin").transform.position.x, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AServedAlienBeamsAwayAndAWizardBlocksEachReportingItsAchievement()
    {
        Playing("41");
        // Level 41 seats a Wizard first and an Alien second.
        Assert.Equal(new[] { "Wizard", "Alien" }, G.patrons.Select(p => p.config.id));
        Assert.False(G.patrons[1].teleportFX.gameObject.activeSelf);
        // Serving Seat2 until the hacker achievement is logged at 100 beams the alien away,
        // turning its teleport effect on, and leaves the wizard's achievement unreported.
        Serve("856 504", () => Logged("Social: achievement ach_hacker progress 100"));
        Assert.True(G.patrons[1].teleportFX.gameObject.activeSelf);
        Assert.False(Logged("ach_you_shall_not_pass"));
        // Serving Seat1 until the wizard blocks then reports the other achievement.
        Serve("424 504", () => G.patrons[0].blocking);
        Assert.True(Logged("Social: achievement ach_you_shall_not_pass progress 100"));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Each row gives a level, a seat to hold or null to hold none, the seconds to wait and the
    /// expected cause. Level 2, left idle for 2 + 77 s, outlasts its 1:09 clock. Level 25, idle for
    /// 10 s, loses every client. Levels 8 and 7 end unfulfilled with no one served. Level 6 holds
    /// Seat3.
    /// </summary>
    [Theory]
    [InlineData("2", null, 77, Game.LevelEndCause.FAIL_TIME_OUT)]
    [InlineData("25", null, 10, Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT)]
    [InlineData("8", null, 12, Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED)]
    [InlineData("7", null, 22, Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED)]
    [InlineData("6", "640 576", 5, Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED)]
    public void ALevelFailsByItsCauseAndTheMatchIsLost(string level, string seat, float seconds, Game.LevelEndCause cause)
    {
        Playing(level);
        Game.LevelEndCause? failed = null;
        // failed stays null if LevelFailed never fires, so the Equal also proves that it fired.
        Get<LevelFailed>().AddListener(c => failed = c);
        // Seat3's mystery box opens its popup and holds play until the popup's out-animation ends.
        Run(seat == null ? "release" : "press " + seat, "wait 2", "send LevelUI AnimEventMysteryBoxRewardViewAnimationOutFinished", "wait " + seconds);
        Assert.Equal(cause, failed);
        Assert.Equal(HeroData.State.FAILED, G.hero.data.state);
        Assert.True(Logged("Hero.Fail"));
        // The hold is released before the end screen is checked.
        Run("release", "wait 2.5");
        Assert.Equal("Level failed", Find("title").GetComponent<Text>().text);
        Run("send ContinueButton Press", "send LevelUI AnimEventEndScreenAnimationOutFinished", "wait 3");
        Assert.Equal(MatchStatus.Lost, Get<MatchStateModel>().GetState().status);
        // A failed level leaves no saved level entry.
        Assert.Null(Get<LevelStateModel>().GetLevel(level));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePausePanelStopsTheClockResumesItAndQuitsTheLevelLost()
    {
        Playing("2");
        // Pausing freezes the clock: over a further second the time left does not change at all.
        Run("send PauseButton Press", "wait 1");
        Assert.Equal(Game.State.PAUSED, G.state);
        float left = G.levelTimeLeft;
        Run("wait 1");
        Assert.Equal(left, G.levelTimeLeft);
        // Resuming needs both the button and the pause panel's out-animation event; only after
        // both does the clock run again.
        Run("send ResumeButton Press", "send LevelUI AnimEventPausePanelAnimationOutFinished", "wait 1");
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.True(G.levelTimeLeft < left);
        // Quitting from the pause panel ends the match as Lost.
        Run("send PauseButton Press", "send QuitButton Press", "wait 3");
        Assert.Equal(MatchStatus.Lost, Get<MatchStateModel>().GetState().status);
        Assert.Null(G);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AtTimeOutTheScoreGivesTheStarsOfASmallWin()
    {
        Playing("2");
        bool? massive = null;
        Get<LevelWon>().AddListener(m => massive = m);
        // Serving stops at 6 meals, the objective; releasing for 60 s lets the clock run out.
        Serve("424 504", () => G.mealsEaten >= 6);
        Run("release", "wait 60");
        // Reaching the objective and then timing out gives a small win: massive is false, and one
        // star is saved and logged as FebbleWin.
        Assert.False(massive);
        Assert.Equal(1, G.stars);
        Assert.True(Logged("Hero.FebbleWin => WON"));
        Assert.Equal(1, Get<LevelStateModel>().GetLevelProgress("2", Game.LevelProgress.LEVEL_STARS).value);
    }

    [Fact]
    public void AHaircutLevelIsWonAtItsHaircutsOnceItHasAStar()
    {
        Playing("4");
        // Level 4 ends as a WIN at 2 finished haircuts with one or two stars, without waiting for
        // three.
        Serve("424 504", () => false);
        Assert.Equal(Game.LevelEndCause.WIN, G.endCause);
        Assert.Equal(2, G.finishedHaircuts);
        Assert.InRange(G.stars, 1, 2);
    }

    [Fact]
    public void ARiotLevelWithTheScoreButTooFewAngryClientsFailsItsObjectiveAtTimeOut()
    {
        Playing("5");
        Game.LevelEndCause? failed = null;
        Get<LevelFailed>().AddListener(c => failed = c);
        // Level 5 is served to 9 meals and then left idle for 70 s to time out. The score is met,
        // but only one client got angry, so the objective fails.
        Serve("424 504", () => G.mealsEaten >= 9);
        Run("release", "wait 70");
        Assert.Equal(1, G.numberAngryPatrons);
        Assert.Equal(Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED, failed);
    }
}
