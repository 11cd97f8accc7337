/*
 * Drives the map scenes and their popups: stations, gates, gift boxes, tutorials, prompts, energy
 * and achievements. Played fakes a player's progress (levels won with stars, the first door open,
 * the pin's level) and then loads the map. EnterMap opens any door's map with no progress, and
 * Reload loads both map scenes again. Tests find popups by their clone names, listen to signals
 * such as PreLevelPopupModalStarted to learn which level's popup opened, and check sprites, texts
 * and saved models. Level popups count from zero: the level 2 popup reports index 1.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The map and the pre-level popup, through the real Map/MapUI scenes.</summary>
public class MapTests : Play
{
    /// <summary>Boots, picks the first door and loads the map's scenes.</summary>
    void EnterMap(int door = 1)
    {
        // The door is chosen by category and index; First throws if no door has that index.
        Boot();
        Run("wait 1");
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetAllConfigs().First(i => i.category == "CorridorDoors" && i.index == door);
        // Three seconds let the map settle before a test looks at it.
        Reload(3);
    }

    /// <summary>Loads the map's scenes again and runs them for the seconds.</summary>
    void Reload(float seconds)
    {
        Engine.LoadScene("Map", false);
        Engine.LoadScene("MapUI", true);
        // Each reload builds fresh map objects, so references taken before it point at the old
        // ones.
        Run("wait " + seconds);
    }

    /// <summary>A player who passed the first levels with the door open and the pin on the current level (or, back
    /// from a win, still on pinAt).</summary>
    void Played(int upTo, int stars = 2, int pinAt = -1)
    {
        Boot();
        Run("wait 1");
        Get<MapStateModel>().AddToUnlockedDoors("CorridorDoor_Biology");
        Won(upTo, stars);
        // The pin index is zero-based, like the popup index. By default it is upTo, the level
        // after the last one won, so Played(3) sets index 3, which is level 4. A pinAt of upTo - 1
        // stands the pin on the level just won, so the map walks it on; Played(10, 2, 9) walks
        // from level 10 to 11.
        Get<MapStateModel>().AddLevelWithFinishedPinAnimation(pinAt < 0 ? upTo : pinAt);
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetAllConfigs().First(i => i.category == "CorridorDoors" && i.index == 1);
        Reload(3);
    }

    /// <summary>A station's button, shown or not (hills off screen are turned off).</summary>
    static Button Station(int level) { return Any("Level" + level + "Button").GetComponent<Button>(); }

    [Fact]
    public void TheMapShowsStarsLocksTheCurrentLevelGatesGiftBoxesAndCaps()
    {
        // Two levels at three stars each: level 1 is vanquished, level 2's third star is on, level
        // 3 is current and tappable, and level 4 is locked.
        Played(2, 3);
        Assert.Equal("vanquishedLevelSprite", Station(1).image.sprite.name);
        Assert.Equal("starOn", Find("Level2").GetComponent<LevelStation>().star3.sprite.name);
        Assert.Equal("currentLevelSprite", Station(3).image.sprite.name);
        Assert.True(Station(3).interactable);
        Assert.False(Station(4).interactable);
        Assert.Equal("11", Any("Level11").GetComponent<LevelStation>().buttonText.text);
        Assert.Equal(145, Any("Level11").transform.FindChild("LevelButton").GetComponent<RectTransform>().rect.width);
        // The gate counts the stars collected: 2 levels × 3 stars gives 6 of its 25.
        Assert.Equal("6/25", Any("Gate1").GetComponent<LevelStation>().buttonText.text);
        Assert.True(Find("UnlockGiftBox(Clone)").GetComponent<Button>().interactable);
        Assert.NotNull(Any("GraduatingCapBox(Clone)"));
        Assert.Equal("graduationLevelSprite", Station(19).image.sprite.name);
        Assert.False(Logged("no prefab"));
        // At this progress no map tutorial is shown; the upgrade hint appears from four levels
        // won, as a later test shows.
        Assert.Null(Find("TutorialCloseButton") ?? Find("TutorialDarkOverlay") ?? Find("TutorialHand"));
        // Scrolled to the top, the door's first hill turns off; back down it turns on.
        var map = Object.FindObjectOfType<MapUI>();
        map.mapRect.localPosition = new Vector3(0, -2450, 0);
        Run("wait 0.1");
        Assert.False(Any("Hill1(Clone)").activeSelf);
        map.mapRect.localPosition = Vector3.zero;
        Run("wait 0.1");
        Assert.True(Any("Hill1(Clone)").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TappingAStationOpensItsPreLevelPopupAndLockedOnesDont()
    {
        // With three levels won, level 4 is current, so level 6 is locked and opens nothing, while
        // level 2 reports popup index 1.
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
        // An unplayed level shows the first grade text and an empty first star.
        Assert.Equal(GameDefinitions.votes[0], popup.gradeText.text);
        Assert.Equal("starOff", popup.star1.sprite.name);
        var config = Get<LevelConfigModel>().GetLevelConfigById("4");
        // The objective line is the game mode's template filled in with the level's minimum number
        // of haircuts.
        Assert.Equal(string.Format(GameDefinitions.objectives[config.gameMode], config.minFinishedHaircuts), popup.objective1Text.text);
        // Start stays disabled until the popup's in-animation event arrives.
        Assert.False(popup.startButton.interactable);
        Assert.Equal("icon_summon_tom", popup.notConnectedPart.rewardTokenImgHolder.GetComponentInChildren<Image>(true).name);
        // Exactly one difficulty badge shows.
        Assert.True(popup.Medium.activeSelf ^ popup.Hard.activeSelf);
        Run("send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationInFinished");
        Assert.True(popup.startButton.interactable);

        // Closing needs the out-animation event before the popup goes, and the map stays loaded.
        Run("send CloseButton Press", "send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationOutFinished", "wait 1");
        Assert.Null(Find("PreLevelPopup(Clone)"));
        Assert.Equal("Map", Application.loadedLevelName);

        // Starting level 2 logs PLAY_LEVEL and loads Game.
        Run("send Level2Button Press", "wait 0.5", "send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationInFinished",
            "send StartButton Press", "send PreLevelPopup(Clone) AnimEventPreLevelPopupAnimationOutFinished", "wait 4");
        Assert.True(Logged("PLAY_LEVEL"));
        Assert.Equal("Game", Application.loadedLevelName);

        // A costume in the Facebook connect reward shows its title on the not-connected part.
        Get<RewardItemConfigModel>().GetItemById("FbConnect").rewards.Add(new GameElementData(GameElementType.Item, "TomGhost", 1));
        // The map is reloaded so that the popup reads the changed reward.
        Reload(3);
        Run("send Level2Button Press", "wait 0.5");
        Assert.Equal("Ghost Tom", Find("PreLevelPopup(Clone)").GetComponent<ModalPopupPreLevel>().notConnectedPart.rewardUnlockItemText.text);
    }

    [Fact]
    public void AGiftBoxOpensTheUnlockPopupAndALockedGateStopsThePlayerUntilBoughtWithCoins()
    {
        Played(2);
        Engine.LoadScene("Map", false); // the map entered again: the box is a fresh copy of its prefab
        Engine.LoadScene("MapUI", true);
        // Pressing the box opens exactly one unlock popup, which closes on its out-animation
        // event.
        Run("wait 3", "send UnlockGiftBox(Clone) Press", "wait 0.5");
        Assert.Single(Engine.Live(), g => g.name == "UnlockPopup(Clone)");
        Run("send UnlockPopup(Clone) AnimEventUnlockPopupAnimationOutFinished", "wait 0.5");
        Assert.Null(Find("UnlockPopup(Clone)"));

        // Back from winning level 10 with the gate locked: the pin's walk opens no level popup, level 11 stays shut.
        Played(10, 2, 9);
        int opened = -1;
        Get<PreLevelPopupModalStarted>().AddListener(i => opened = i);
        // The prompt shown on this return is closed first so that the pin can walk.
        Run("wait 1", "send PromptClose Press", "send PromptPopup(Clone) AnimEventPromptAnimationOutFinished", "wait 2", "send Level11Button Press", "wait 0.5");
        // The pin reaches level 11, but the locked gate keeps its popup shut and its button
        // disabled.
        Assert.Equal(Any("Level11").transform.position.x, Any("MapPin").transform.position.x, 3);
        Assert.Equal(-1, opened);
        Assert.Null(Find("PreLevelPopup(Clone)"));
        Assert.False(Station(11).interactable);
        var coins = Get<CurrencyStateModel>();
        coins.IncreaseCurrency(Currency.SOFT, 500);
        int before = coins.GetCurrencyAmount(Currency.SOFT);
        Run("send Gate1Button Press", "wait 0.5");
        // 10 levels × 2 stars gives the gate's 20 of 25.
        Assert.Equal("20/25", Find("GateStars").GetComponent<Text>().text);
        // Buying the gate costs 100 coins, closes the gates list and makes level 11 current.
        Run("send GateBuyButton Press", "wait 1.5");
        Assert.Null(Find("GatesListView(Clone)"));
        Assert.Equal(before - 100, coins.GetCurrencyAmount(Currency.SOFT));
        Assert.True(Station(11).interactable);
        Assert.Equal("currentLevelSprite", Station(11).image.sprite.name);
        // Scrolled near the gate (0 is the map's bottom, as MapUI counts), the next hill's stations show.
        Assert.True(Station(11).gameObject.activeInHierarchy && Station(20).gameObject.activeInHierarchy);
        Assert.Equal("gateSpriteUnlocked", Any("Gate1Button").GetComponent<Image>().sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AfterTheZKeyAStationOpensTheLevelWindowAndSpaceSwapsThePreLevelBadges()
    {
        Played(3);
        // After Z, a station opens the level window showing its number instead of the pre-level
        // popup; a second Z brings the popup back.
        Run("key Z", "send Level3Button Press", "wait 0.1");
        Assert.Equal("3", Find("Level(Clone)").GetComponent<LevelWindow>().LevelNumber.text);
        Assert.Null(Find("PreLevelPopup(Clone)"));
        Run("key Z", "send Level2Button Press", "wait 0.5");
        var popup = Find("PreLevelPopup(Clone)").GetComponent<ModalPopupPreLevel>();
        bool hard = popup.Hard.activeSelf;
        // Space swaps the two difficulty badges.
        Run("key Space");
        Assert.Equal(!hard, popup.Hard.activeSelf);
        Assert.Equal(hard, popup.Medium.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBackKeyOnTheMapOpensTheQuitPopupThatItsButtonOrTheKeyCloses()
    {
        Played(2);
        // Escape toggles the quit popup: it opens the popup, and when the popup is open it closes
        // it, as the popup's own close button does.
        Run("key Escape", "wait 0.5");
        Assert.NotNull(Find("QuitAppPopup(Clone)"));
        Run("send QuitAppPopupClose Press", "wait 0.5");
        Assert.Null(Find("QuitAppPopup(Clone)"));
        Run("key Escape", "wait 0.5");
        Assert.NotNull(Find("QuitAppPopup(Clone)"));
        Run("key Escape", "wait 0.5");
        Assert.Null(Find("QuitAppPopup(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheDebugWinButtonMarksLevelsUpToTheTappedOneWon()
    {
        Played(1);
        // With only level 1 won, the debug button followed by a tap on level 5 marks level 5 won
        // with 2 stars.
        Run("send WinDebugButton Press", "send Level5Button Press", "wait 3");
        Assert.Equal(2, Get<LevelStateModel>().GetLevelProgress("5", Game.LevelProgress.LEVEL_STARS).value);
        // The won match reloads the map (MatchEndedCommand), which now shows level 6 as current.
        Assert.Equal("currentLevelSprite", Station(6).image.sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackFromAWinTheStarsPopTheGiftBoxFliesInAndThePinWalksToTheNextLevelsPopup()
    {
        // Level 2 just won (the pin stood on it); level 3 holds the "Odie" gift box.
        Played(2, 3, 1);
        int opened = -1;
        Get<PreLevelPopupModalStarted>().AddListener(i => opened = i);
        Run("wait 1");
        // One second in, the stars effect plays, level 2's third star shows and the pin stands on
        // level 3. Meanwhile the unlock popup shows Odie, already unlocked, and holds the level
        // popup back.
        Assert.NotNull(Find("StarsEffect(Clone)"));
        Assert.True(Find("Level2").GetComponent<LevelStation>().star3.gameObject.activeSelf);
        var pin = Find("MapPin").transform.position;
        Assert.Equal(Find("Level3").transform.position.x, pin.x, 3);
        Assert.Equal("Odie", Find("UnlockItemName").GetComponent<Text>().text);
        Assert.True(Get<MapStateModel>().ItemIsUnlocked("Odie"));
        Assert.Equal(-1, opened);
        // Closing it lets the pin's popup open for level 3 (index 2), records that pin walk as
        // finished, and moves the gift box on to level 11's station.
        Run("send UnlockCloseButton Press", "send UnlockPopup(Clone) AnimEventUnlockPopupAnimationOutFinished", "wait 2");
        Assert.Null(Find("UnlockPopup(Clone)"));
        Assert.Equal("Level11", Find("UnlockGiftBox(Clone)").transform.parent.parent.name);
        Assert.Equal(2, opened);
        Assert.True(Get<MapStateModel>().IsFinishedPinAnimation(2));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheDailyVideoGivesOneSummonTomOnceADayWithTheMusicMutedForTheAd()
    {
        Played(3);
        var sound = Get<SoundManager>();
        int before = Get<InventoryStateModel>().GetQuantity("SummonTom");
        // The music is muted as soon as the video starts and is unmuted half a second later.
        Run("send VideoButton Press");
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        Run("wait 0.5");
        Assert.False(sound.IsLayerMuted(SoundLayer.Music));
        // One SummonTom is added and a reward notification shows.
        Assert.Equal(before + 1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
        Assert.NotNull(Find("RewardNotificationPopup(Clone)"));
        // The button is gone, and a reload does not bring it back.
        Assert.Null(Find("VideoButton"));
        Assert.True(Logged("Analytics event rvWatched") && Logged("Analytics event rewardCollected"));
        Reload(1);
        Assert.Null(Find("VideoButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HudButtonsUnlockAsLevelsArePassedAndTheShopMarksWhatCoinsCanBuy()
    {
        Played(2);
        // With two levels won the shop is hidden, and its handler only explains how to unlock it.
        Assert.Null(Find("ShopHolder"));
        Assert.NotNull(Find("CorridorButton"));
        Run("send MapUI OnClickHandlerShop");
        Assert.Equal("Complete level 3 to unlock!", Find("BaloonText").GetComponent<Text>().text);

        // With four levels won the yearbook shows, but the character button does not yet.
        Played(4);
        Assert.NotNull(Find("YearbookButton"));
        Assert.Null(Find("MeHolder"));
        var mark = Find("ShopHolder").transform.Find("CallToActionMark").gameObject;
        Assert.False(mark.activeSelf);
        // The shop's call-to-action mark follows the coin balance at once, with no wait.
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 5000);
        Assert.True(mark.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MapTutorialsPointAtTheirButtonsAndCloseByTheirButtonOrTheStepThatEndsThem()
    {
        Played(4);
        // Four levels won show the upgrade hint with its overlay and hand.
        Assert.Equal("Don’t forget to UPGRADE your powerups!", Find("BaloonText").GetComponent<Text>().text);
        var close = Find("TutorialCloseButton").GetComponent<Button>();
        // Its close button stays disabled until the tutorial's in-animation event.
        Assert.False(close.interactable);
        Assert.NotNull(Find("TutorialDarkOverlay"));
        Assert.NotNull(Find("TutorialHand"));
        Run("send TutorialMap AnimEventTutorialMapAnimInFinised", "send TutorialCloseButton Press");
        Assert.Null(Find("TutorialCloseButton") ?? Find("TutorialDarkOverlay") ?? Find("TutorialHand"));

        // At seven levels won the character button shows with a coins hint, and opening the
        // selection popup ends that hint.
        Played(7);
        Assert.NotNull(Find("MeHolder"));
        Assert.StartsWith("You have enough coins", Find("BaloonText").GetComponent<Text>().text);
        Run("send MeButton Press", "wait 0.5");
        Assert.NotNull(Find("CharacterSelectionPopup(Clone)"));
        Assert.Null(Find("TutorialCloseButton"));
        Assert.Empty(Engine.Errors);

        // Level 10 just won, past the gate: the gift popup of level 11, once closed, leads to the corridor; going there ends the hint for good.
        Played(10, 3, 9);
        // Back from level 10 past the gate, the prompt is closed first, and then level 11's gift
        // popup shows Time Freeze.
        Run("send PromptClose Press", "send PromptPopup(Clone) AnimEventPromptAnimationOutFinished", "wait 4");
        Assert.Equal("Time Freeze", Find("UnlockItemName").GetComponent<Text>().text);
        Run("send UnlockCloseButton Press", "send UnlockPopup(Clone) AnimEventUnlockPopupAnimationOutFinished");
        // Closing the gift popup brings up the corridor hint, and pressing the corridor button
        // saves that hint as shown.
        Assert.Equal("Let’s check out the history class!", Find("BaloonText").GetComponent<Text>().text);
        Run("send CorridorButton Press");
        Assert.True(Get<MapStateModel>().IsTutorialGoToCorridorShown());
    }

    [Fact]
    public void TheFirstUpgradeBoughtInTheShopEndsTheMapsUpgradeHint()
    {
        Played(4);
        Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 500);
        int sent = 0;
        // The listener counts how often the first-upgrade signal fires.
        Get<PowerupUpgradedFirstTimeInShop>().AddListener(() => sent++);
        Assert.Equal("Don’t forget to UPGRADE your powerups!", Find("BaloonText").GetComponent<Text>().text);
        // With 500 coins the first upgrade is bought in the shop: the signal fires once,
        // Invisibility_1 is owned, and the hint's overlay and close button go.
        Run("send ShopButton Press", "wait 0.5", "send UI_Item_Upgrade(Clone) OnPurchaseButtonClicked", "wait 0.5");
        Assert.Equal(1, sent);
        Assert.True(Get<InventoryStateModel>().HasItem("Invisibility_1"));
        Assert.False(Object.FindObjectOfType<TutorialMapUI>().tutorialDarkOverlay.activeSelf);
        Assert.Null(Find("TutorialCloseButton"));
        // Later upgrades are not the first.
        Run("send Shop(Clone) OnClickHandlerClose", "wait 0.5", "send ShopButton Press", "wait 0.5", "send UI_Item_Upgrade(Clone) OnPurchaseButtonClicked", "wait 0.5");
        // The second purchase gives Invisibility_2 but leaves the count at 1.
        Assert.Equal(1, sent);
        Assert.True(Get<InventoryStateModel>().HasItem("Invisibility_2"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AHundredStarsOnTheMapCompleteSoShinyReportedOnceAndSavedAtMatchEnd()
    {
        // Twenty stations of five stars: the map adds its stations' stars.
        Played(20, 5, 19);
        // 20 levels × 5 stars makes 100, which reports So Shiny once and not the next achievement.
        Assert.Equal(1, Count("Social: achievement ach_so_shiny progress 100"));
        Assert.False(Logged("ach_shining_bright"));
        // A reload does not report it again.
        Reload(2);
        Assert.Equal(1, Count("Social: achievement ach_so_shiny progress 100"));
        // Ending the match saves the tracker, and a fresh Boot still finds it done.
        Get<MatchEndSignal>().Dispatch();
        Run("wait 1");
        Boot();
        Assert.True(Get<AchievementStateModel>().GetAchievementTrackerData("So_Shiny").isDone);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheFacebookPromptAndRateUsOpenOnceAtTheirSpawnLevelsAndThePinWaitsForThem()
    {
        // Level 3 was just won with the pin on it (index 2): the prompt popup opens first, without
        // rate-us, and holds the pin.
        Played(3, 2, 2);
        int opened = -1;
        Get<PreLevelPopupModalStarted>().AddListener(i => opened = i);
        Assert.NotNull(Find("PromptPopup(Clone)"));
        Assert.Null(Find("RateUsPopUp(Clone)"));
        Assert.Equal(-1, opened);
        // Once the prompt closes, the pin walks on and opens level 4's popup (index 3).
        Run("send PromptClose Press", "send PromptPopup(Clone) AnimEventPromptAnimationOutFinished", "wait 2");
        Assert.Null(Find("PromptPopup(Clone)"));
        Assert.Equal(3, opened);
        // The prompt opens only once; a reload does not bring it back.
        Reload(2);
        Assert.Null(Find("PromptPopup(Clone)"));
        // A day later the daily reward holds the pin, already on its level; once it closes, the map scrolls again.
        Run("away 86400", "wait 1");
        Reload(2);
        Run("send DailyRewardPopUp(Clone) AnimEventDailyRewardAnimationOutFinished", "wait 2");
        Assert.True(Object.FindObjectOfType<MapUI>().scrollRect.vertical);

        // Fifteen levels won bring rate-us; rating saves neverShowRateUs as 1.
        Played(15);
        Assert.NotNull(Find("RateUsPopUp(Clone)"));
        Run("send RateUsRate Press", "send RateUsPopUp(Clone) AnimEventRateUsAnimationOutFinished");
        Assert.Null(Find("RateUsPopUp(Clone)"));
        Assert.Equal(1, LevelLoader.Loader.neverShowRateUs);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackInFocusWithFullEnergyTheMapSaysSoAndARechargePulsesTheHud()
    {
        Played(3);
        var energy = Get<EnergySystemService>();
        // Losing and regaining focus with full energy shows no max-energy notice.
        Run("send MapUI OnApplicationFocus False", "send MapUI OnApplicationFocus True", "wait 0.5");
        Assert.Null(Find("NotificationMaxEnergyPopup(Clone)"));
        int charged = 0;
        Get<EnergyChargeCompleteSignal>().AddListener(() => charged++);
        // Away for a recharge: the clock gives the heart back, and the map hears of it to pulse its energy.
        Run("send SpendHeartButton Press", "away " + energy.RechargeSeconds, "wait 0.5");
        Assert.True(energy.IsEnergyFull);
        Assert.NotNull(Find("NotificationMaxEnergyPopup(Clone)"));
        Assert.Equal(1, charged);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DebugHeartsSpendAndFillEnergyAndSkipStartsTheNextLevel()
    {
        Played(3);
        var energy = Get<EnergySystemService>();
        // Two spends leave MaxEnergy - 2, and the max button fills the energy again.
        Run("send SpendHeartButton Press", "send SpendHeartButton Press");
        Assert.Equal(energy.MaxEnergy - 2, energy.Energy);
        Run("send MaxHeartsButton Press");
        Assert.True(energy.IsEnergyFull);
        // The next-level debug button starts a match and loads Game.
        Run("send NextLevelDebugButton Press", "wait 0.5");
        Assert.Equal(MatchStatus.Playing, Get<MatchStateModel>().MatchStatus);
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void TheSelectHeroPopupOpensOnceAtItsLevelAndThePinWalksWhenItCloses()
    {
        // Level 5 was just won (pin index 4), which brings the select-hero popup and holds the
        // pin.
        Played(5, 2, 4);
        int opened = -1;
        Get<PreLevelPopupModalStarted>().AddListener(i => opened = i);
        Assert.NotNull(Find("SelectHeroPopup(Clone)"));
        // Choosing Tammy selects that cheater and swaps the pin's figure; after the popup's
        // out-animation the pin walks on and opens level 6 (index 5).
        Run("send SelectTammyButton Press", "send SelectHeroPopup(Clone) AnimEventModalSelectHeroPopupAnimationOutFinished", "wait 2");
        Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
        Assert.NotNull(Find("TammyPin"));
        Assert.Null(Find("TomPin"));
        Assert.Equal(5, opened);
        // The popup is saved as shown, so it opens only once.
        Assert.True(Get<MapStateModel>().IsSelectHeroPopupShown());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HudButtonsOpenTheirPopupsAndALockedDoorAsksToBeUnlocked()
    {
        Played(4);
        bool shop = false;
        Get<ShopModalStarted>().AddListener((tab, currency) => shop = true);
        // Each HUD button opens its own view: the shop through its signal, the others as popups.
        Run("send ShopButton Press", "send YearbookButton Press", "send SettingsButton Press", "send MapUI OnClickHandlerMessage", "wait 0.5");
        Assert.True(shop);
        foreach (var popup in new[] { "AllCharactersPopUp(Clone)", "SettingsPopup(Clone)", "MessagePopup(Clone)" })
            Assert.NotNull(Find(popup));
        // The corridor button leaves the map.
        Run("send CorridorButton Press", "wait 3");
        Assert.Equal("Corridor", Application.loadedLevelName);

        // Every locked class shows its twenty stations and asks to be unlocked.
        for (int door = 2; door <= 5; door++)
        {
            // Door n holds levels 20n - 19 to 20n, so door 3 lists levels 41 to 60. The stations
            // in live order, gates left out, must match that range exactly.
            EnterMap(door);
            int first = door * 20 - 19;
            Assert.Equal(Enumerable.Range(first, 20).Select(n => n.ToString()), Engine.Live().Select(g => g.GetComponent<LevelStation>()).Where(s => s != null && !s.isGate).Select(s => s.buttonText.text));
            // A locked door shows its unlock popup and hides the shop, and its first station opens
            // nothing.
            Assert.NotNull(Find("UnlockDoor(Clone)"));
            Assert.Null(Find("ShopHolder"));
            Run("send Level" + first + "Button Press", "wait 0.5");
            Assert.Null(Find("PreLevelPopup(Clone)"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void AFinishedModelSyncReloadsTheMapOrStartsTheFirstLevel()
    {
        // With no progress, a finished model sync starts the first level's match and loads Game.
        EnterMap();
        Get<ModelSyncCompletedSignal>().Dispatch();
        Run("wait 3");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(MatchStatus.Playing, Get<MatchStateModel>().MatchStatus);

        // With progress, the sync reloads the map instead, which builds a new MapUI.
        Played(3);
        var map = Find("MapUI");
        Get<ModelSyncCompletedSignal>().Dispatch();
        Run("wait 3");
        Assert.NotSame(map, Find("MapUI"));
        Assert.Equal("Map", Application.loadedLevelName);
    }
}
