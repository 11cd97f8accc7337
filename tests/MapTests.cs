using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 5 (the map) and issue 6's pre-level popup, through the real Map/MapUI scenes.</summary>
public class MapTests : Play
{
    static GameObject Find(string name) { return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }

    static T Get<T>() { return GameContext.Context.injectionBinder.GetInstance<T>(); }

    /// <summary>Boots, picks the first door and loads the map's scenes.</summary>
    void EnterMap(int door = 1)
    {
        Boot();
        Run("wait 1");
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetAllConfigs().First(i => i.category == "CorridorDoors" && i.index == door);
        Engine.LoadScene("Map", false);
        Engine.LoadScene("MapUI", true);
        Run("wait 3");
    }

    static void Stars(int upTo, int stars)
    {
        for (int i = 1; i <= upTo; i++)
        {
            var level = new LevelStateData { id = i.ToString(), score = 100, status = MatchStatus.Won };
            level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), stars));
            Get<LevelStateModel>().SetLevel(level);
        }
    }

    /// <summary>A player who passed the first levels with the door open and the pin already on the current level.</summary>
    void Played(int upTo, int stars = 2)
    {
        Boot();
        Run("wait 1");
        Get<MapStateModel>().AddToUnlockedDoors("CorridorDoor_Biology");
        Stars(upTo, stars);
        Get<MapStateModel>().AddLevelWithFinishedPinAnimation(upTo);
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetAllConfigs().First(i => i.category == "CorridorDoors" && i.index == 1);
        Engine.LoadScene("Map", false);
        Engine.LoadScene("MapUI", true);
        Run("wait 3");
    }

    /// <summary>A station's button, shown or not (hills off screen are turned off).</summary>
    static Button Station(int level) { return Any("Level" + level + "Button").GetComponent<Button>(); }

    static GameObject Any(string name) { return Engine.Live().First(g => g.name == name); }

    static string Sprite(string name) { return Find(name).GetComponent<Image>().sprite.name; }

    [Fact]
    public void TheMapShowsStarsLocksTheCurrentLevelGatesGiftBoxesAndCaps()
    {
        Played(2, 3);
        Assert.Equal("vanquishedLevelSprite", Station(1).image.sprite.name);
        Assert.Equal("starOn", Find("Level2").GetComponent<LevelStation>().star3.sprite.name);
        Assert.Equal("currentLevelSprite", Station(3).image.sprite.name);
        Assert.True(Station(3).interactable);
        Assert.False(Station(4).interactable);
        Assert.Equal("11", Any("Level11").GetComponent<LevelStation>().buttonText.text);
        Assert.Equal("6/25", Any("Gate1").GetComponent<LevelStation>().buttonText.text);
        Assert.True(Find("UnlockGiftBox(Clone)").GetComponent<Button>().interactable);
        Assert.NotNull(Any("GraduatingCapBox(Clone)"));
        Assert.Equal("graduationLevelSprite", Station(19).image.sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TappingAStationOpensItsPreLevelPopupAndLockedOnesDont()
    {
        Played(3);
        int opened = -1;
        Get<PreLevelPopupModalStarted>().AddListener(i => opened = i);
        Run("send Level6Button Press", "wait 0.5");
        Assert.Equal(-1, opened);
        Assert.Null(Find("PreLevelPopup(Clone)"));
        Run("send Level2Button Press", "wait 0.5");
        Assert.Equal(1, opened);
        Assert.Equal("Level 2", Find("Title").GetComponent<Text>().text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThePreLevelPopupShowsGradeStarsAndObjectiveCloseLeavesTheMapAndStartLoadsTheLevel()
    {
        Played(3);
        Run("send Level4Button Press", "wait 0.5");
        var popup = Find("PreLevelPopup(Clone)").GetComponent<ModalPopupPreLevel>();
        Assert.Equal("Level 4", popup.title.text);
        Assert.Equal(GameDefinitions.votes[0], popup.gradeText.text);
        Assert.Equal("starOff", popup.star1.sprite.name);
        var config = Get<LevelConfigModel>().GetLevelConfigById("4");
        Assert.Equal(string.Format(GameDefinitions.objectives[config.gameMode], config.minFinishedHaircuts), popup.objective1Text.text);
        Assert.False(popup.startButton.interactable);
        Run("send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationInFinished");
        Assert.True(popup.startButton.interactable);

        Run("send CloseButton Press", "send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationOutFinished", "wait 1");
        Assert.Null(Find("PreLevelPopup(Clone)"));
        Assert.Equal("Map", Application.loadedLevelName);

        Run("send Level2Button Press", "wait 0.5", "send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationInFinished",
            "send StartButton Press", "send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationOutFinished", "wait 4");
        Assert.True(Logged("PLAY_LEVEL"));
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void AGiftBoxOpensTheUnlockPopupAndAGateBoughtWithCoinsLetsThePlayerOn()
    {
        Played(2);
        Run("send UnlockGiftBox(Clone) Press", "wait 0.5");
        Assert.NotNull(Find("UnlockPopup(Clone)"));
        Run("send UnlockPopup(Clone) AnimEventUnlockPopupAnimationOutFinished", "wait 0.5");
        Assert.Null(Find("UnlockPopup(Clone)"));

        Played(10);
        Assert.False(Station(11).interactable);
        var coins = Get<CurrencyStateModel>();
        coins.IncreaseCurrency(Currency.SOFT, 500);
        int before = coins.GetCurrencyAmount(Currency.SOFT);
        Run("send Gate1Button Press", "wait 0.5");
        Assert.Equal("20/25", Find("GateStars").GetComponent<Text>().text);
        Run("send GateBuyButton Press", "wait 1.5");
        Assert.Null(Find("GatesListView(Clone)"));
        Assert.Equal(before - 100, coins.GetCurrencyAmount(Currency.SOFT));
        Assert.True(Station(11).interactable);
        Assert.Equal("currentLevelSprite", Station(11).image.sprite.name);
        Assert.Equal("gateSpriteUnlocked", Any("Gate1Button").GetComponent<Image>().sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheDebugWinButtonMarksLevelsUpToTheTappedOneWon()
    {
        Played(1);
        Run("send WinDebugButton Press", "send Level5Button Press", "wait 3");
        Assert.Equal(2, Get<LevelStateModel>().GetLevelProgress("5", Game.LevelProgress.LEVEL_STARS).value);
        // The won match reloads the map (MatchEndedCommand), which now shows level 6 as current.
        Assert.Equal("currentLevelSprite", Station(6).image.sprite.name);
    }
}
