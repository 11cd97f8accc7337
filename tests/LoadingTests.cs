/*
 * Boots the app and follows its scene loads: tap to play, the intro video, level and map loads
 * with their interstitial, match start and end, unknown scene names, and resuming after time in
 * the background. The tests listen to the loader's signals and read the log and the list of loaded
 * scenes to see what happened. AwayFromAPausedLevel builds a paused level left in the background,
 * and its two callers differ only in whether the absence passes an hour.
 */
using TabTale;
using UnityEngine;
using Xunit;

public class LoadingTests : Play
{
    [Fact]
    public void TapToPlayLoadsTheCorridorThroughTheLoader()
    {
        // Each signal must fire exactly once for a single tap.
        int started = 0, last = 0;
        Boot();
        Get<StartScenesSequenceLoading>().AddListener(() => started++);
        Get<LastAdditiveSceneLoaded>().AddListener(() => last++);
        // Within 0.1 s of the tap the loading and tip panels are up; 3 s later both corridor
        // scenes are loaded and the loading panel is hidden again.
        Run("wait 1", "send TapToPlay Press", "wait 0.1");
        Assert.True(Any("LevelLoadingPanel").activeSelf);
        Assert.True(Any("TipPanel").activeSelf);
        Run("wait 3");
        Assert.True(Logged("Analytics event Play_Pressed"));
        Assert.Equal("Corridor", Application.loadedLevelName);
        Assert.Equal("Corridor,CorridorUI", LoadedScenes());
        Assert.Equal(1, started);
        Assert.Equal(1, last);
        Assert.False(Any("LevelLoadingPanel").activeSelf);
        Assert.Equal(672f, LevelLoader.Loader.loadingAmountImage.GetComponent<RectTransform>().sizeDelta.x);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void IntroVideoIsMarkedShownPlayedAndLeadsToTheCorridor()
    {
        Boot();
        // The video handler is sent instead of Press. After 4 s the intro is marked as shown in
        // the map state and is no longer playing, and its start and complete events are logged
        // before the corridor loads.
        Run("wait 1", "send TapToPlay OnClickHandlerPlayVideo", "wait 4");
        Assert.True(Get<MapStateModel>().IntroVideoIsDisplayed());
        Assert.False(LevelLoader.Loader.IntroVideoIsPlayed());
        Assert.True(Logged("PlayFullScreenMovie: IntroVideo/CT4_intro_video.mp4"));
        Assert.True(Logged("Analytics event introStart {"));
        Assert.True(Logged("Analytics event introComplete {gldVersion: \"0.0.1\", appVersion: \"1.0\", boosterBalance: 0, coinBalance: 0, skipIntro: False"));
        Assert.Equal("Corridor,CorridorUI", LoadedScenes());
        Assert.False(Any("LevelLoadingPanel").activeSelf);
    }

    [Fact]
    public void MapLoadsShowAnInterstitialAfterEnoughLevelLoads()
    {
        ToCorridor(false);
        // The loader's door is set directly rather than by opening a corridor door.
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetItem("CorridorDoor_Biology");
        Get<MatchStateModel>().StartMatchInLevel("1");
        // Three level loads, each waited out to completion, come before the map load that shows
        // the ad.
        for (var i = 0; i < 3; i++)
        {
            LevelLoader.LoadLevel();
            Run("wait 3");
            Assert.Equal("Game,GameUI", LoadedScenes());
        }
        // The next map load shows the interstitial exactly once.
        LevelLoader.LoadMap();
        Run("wait 3");
        Assert.Equal(1, Count("Ads: interstitial shown"));
        Assert.Equal("Map,MapUI", LoadedScenes());
        Assert.False(Any("LevelLoadingPanel").activeSelf);
        // A second map load straight after shows none, so the count stays at 1.
        LevelLoader.LoadMap();
        Run("wait 3");
        Assert.Equal(1, Count("Ads: interstitial shown"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMatchLoadsTheGameAndItsEndTheMap()
    {
        ToCorridor(false);
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetItem("CorridorDoor_Biology");
        var match = Get<MatchStateModel>();
        var tests = Get<CurrencyStateModel>();
        // Winning a match adds exactly one to the Tests currency.
        var before = tests.GetCurrencyAmount(Currency.Tests);
        // StartMatch with argument 1 starts the match and has Game loaded within 0.1 s.
        Run("send StartMatch StartMatch 1", "wait 0.1");
        Assert.Equal(MatchStatus.Playing, match.MatchStatus);
        Assert.Equal("Game", Application.loadedLevelName);
        LevelLoader.LoadLevel();
        Run("wait 3");
        Assert.Equal("Game,GameUI", LoadedScenes());
        Assert.False(Any("LevelLoadingPanel").activeSelf);
        // The win also returns to Map.
        Run("send GameController Win", "wait 0.1");
        Assert.Equal(MatchStatus.Won, match.MatchStatus);
        Assert.Equal(before + 1, tests.GetCurrencyAmount(Currency.Tests));
        Assert.Equal("Map", Application.loadedLevelName);
        Run("send StartMatch StartMatch 2", "send GameController Lose");
        Assert.Equal(MatchStatus.Lost, match.MatchStatus);
        Run("send ChangeScene LoadLevel Corridor", "wait 0.1");
        Assert.Equal("Corridor", Application.loadedLevelName);
        // An unknown scene name logs an error and lands on Restart.
        Run("send ChangeScene LoadLevel 2", "wait 0.1", "send ChangeScene LoadLevel Nowhere", "wait 0.1");
        Assert.Equal("Restart", Application.loadedLevelName);
        Assert.True(Logged("Error: Scene 'Nowhere' couldn't be loaded"));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A level paused with its button, then the app in the background for the seconds.</summary>
    void AwayFromAPausedLevel(float seconds)
    {
        StartLevel("2");
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 2.5", "send LevelUI AnimEventObjectiveMsgSlideOutFinished", "wait 0.1");
        // The level is paused before going away, so a short absence returns to it still paused.
        Run("send PauseButton Press", "wait 0.5", "away " + seconds, "wait 1");
    }

    [Fact]
    public void ResumingAfterAnHourEndsTheMatchAndRestarts()
    {
        // 3700 s passes an hour (3600 s): the match goes back to Ready and the app shows Restart,
        // whose tap returns to the corridor.
        AwayFromAPausedLevel(3700);
        Assert.Equal(MatchStatus.Ready, Get<MatchStateModel>().MatchStatus);
        Assert.Equal("Restart", Application.loadedLevelName);
        Run("send TapToRestart Press", "wait 3");
        Assert.Equal("Corridor,CorridorUI", LoadedScenes());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AShorterAbsenceKeepsThePausedLevelToResume()
    {
        // 3595 s is just under an hour: the focus changes and the absence's length are logged, and
        // the level stays paused, ready to resume.
        AwayFromAPausedLevel(3595);
        Assert.True(Logged("focus lost") && Logged("OnGameResume Time: 3595") && Logged("focus gained"));
        Assert.Equal(Game.State.PAUSED, G.state);
        Run("send ResumeButton Press", "send LevelUI AnimEventPausePanelAnimationOutFinished", "wait 1");
        Assert.Equal(Game.State.PLAYING, G.state);
        Assert.Equal("Game,GameUI", LoadedScenes());
    }
}
