/*
 * Exercises the corridor scene end to end. ToCorridor loads the scene, optionally after seeding
 * the save through a callback. Each fact drives it with arrow presses, screen drags and taps at
 * the screen centre, then checks the camera's x, door unlocks, loaded scenes and HUD visibility.
 * Doors sit 7 units apart, so camera x values of 0, 7, 14, 21 and 28 face the first to fifth door.
 * One rule recurs across the facts: UIRoot is gone while any modal is open and returns only when
 * the last one closes.
 */
using TabTale;
using UnityEngine;
using Xunit;

/// <summary>The corridor's doors, classes, unlocks, tutorials and HUD, through the host.</summary>
public class CorridorTests : Play
{
    /// <summary>
    /// The main camera's world x, read on each access; it is the corridor's scroll position.
    /// </summary>
    static float CameraX { get { return Camera.main.transform.position.x; } }
    /// <summary>
    /// The locked overlay of a room's UnlockDoorController; its activeSelf tells whether that room
    /// shows as locked.
    /// </summary>
    static GameObject Lock(string room) { return Find(room).GetComponent<UnlockDoorController>().lockedVisual; }

    [Fact]
    public void ArrowsAndDragsMoveTheCorridorOneDoorAtATime()
    {
        ToCorridor();
        Assert.Equal(0f, CameraX);
        // At the first door there is no left arrow, and after ToCorridor() no tutorial hand or
        // overlay is shown.
        Assert.False(Find("LeftArrow") != null);
        Assert.Null(Find("TutorialHand") ?? Find("TutorialDarkOverlay"));
        Assert.False(Logged("Couldn't find shop action mark"));
        Run("send RightArrow Press", "wait 0.2");
        // 0.2 s into the pan the camera is between doors; after another 0.8 s it has settled at 7
        // to three decimals.
        Assert.InRange(CameraX, 0.5f, 6.5f);
        Run("wait 0.8");
        Assert.Equal(7f, CameraX, 3);
        Assert.NotNull(Find("LeftArrow"));
        // A leftward drag from 900 to 800 px advances one door, just as the right arrow does.
        Run("press 900 360", "press 850 360", "press 800 360", "release", "wait 1");
        Assert.Equal(14f, CameraX, 3);
        Run("send RightArrow Press", "wait 1", "send RightArrow Press", "wait 1");
        // Two more presses reach 28, the last door, where the right arrow is removed.
        Assert.Equal(28f, CameraX, 3);
        Assert.Null(Find("RightArrow"));
        Run("send LeftArrow Press", "wait 1");
        Assert.Equal(21f, CameraX, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TappingTheFirstDoorEntersItsClass()
    {
        ToCorridor(false);
        // A tap at the screen centre hits the door the camera faces. At x 0 that is Biology, whose
        // class loads the Game scene and records the first-door tutorial as shown.
        Run("press 640 360", "release", "wait 3");
        Assert.True(Logged("Analytics event classEntered {") && Logged("classID: \"CorridorDoor_Biology\""));
        Assert.Equal("CorridorDoor_Biology", LevelLoader.doorConfigData.id);
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.True(Get<MapStateModel>().IsTutorialClickOnFirstDoorInCorridorShown());
    }

    [Fact]
    public void ALockedDoorUnlocksWithEnoughCapsOnly()
    {
        ToCorridor();
        // At x 7 the centre door is History, which is locked; its popup replaces the HUD and asks
        // for 3 caps.
        Run("send RightArrow Press", "wait 1", "press 640 360", "release", "wait 0.5");
        Assert.NotNull(Find("UnlockDoor(Clone)"));
        Assert.Null(Find("UIRoot"));
        Assert.Equal("3", Find("CapsCost").GetComponent<UnityEngine.UI.Text>().text);
        // With no caps, unlocking opens the not-enough-caps view and the door stays locked.
        Run("send UnlockDoor(Clone) OnClickUnlockWithCaps");
        Assert.NotNull(Find("NotEnoughCaps"));
        Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
        // Closing is completed by the popup's out-animation event; after it the popup is gone and
        // the HUD is back.
        Run("send UnlockDoor(Clone) OnClickClose", "send UnlockDoor(Clone) AnimEventUnlockDoorModalPopupAnimOutFinished", "wait 0.5");
        Assert.Null(Find("UnlockDoor(Clone)"));
        Assert.NotNull(Find("UIRoot"));

        Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 5);
        // With 5 caps the same unlock succeeds and spends 3, leaving 5 - 3 = 2, then loads the Map
        // scene with History as the chosen door.
        Run("press 640 360", "release", "wait 0.5", "send UnlockDoor(Clone) OnClickUnlockWithCaps", "wait 3");
        Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
        Assert.Equal(2, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.HARD));
        Assert.Equal("Map", Application.loadedLevelName);
        Assert.Equal("CorridorDoor_History", LevelLoader.doorConfigData.id);
    }

    [Fact]
    public void BuyingADoorIsAnsweredUnpaid()
    {
        ToCorridor();
        // At x 14 the centre door is Chemistry, sold for real money at $0.99. Billing answers
        // Failed, so the door stays locked and the Corridor scene stays loaded.
        Run("send RightArrow Press", "wait 1", "send RightArrow Press", "wait 1", "press 640 360", "release", "wait 0.5");
        Assert.Equal("$0.99", Find("Price").GetComponent<UnityEngine.UI.Text>().text);
        Run("send UnlockDoor(Clone) OnClickBuy", "wait 1");
        Assert.True(Logged("Billing: purchase of door.chemistry answered Failed"));
        Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
        Assert.Equal("Corridor", Application.loadedLevelName);
    }

    [Fact]
    public void TheFirstDoorTutorialPointsThenStaysFinishedAfterARestart()
    {
        ToCorridor(false);
        // The first-door tutorial puts its hand at x -200 and hides the right arrow. After that
        // door is entered and the corridor is reloaded, the tutorial stays recorded as shown and
        // the arrow returns.
        Assert.Equal(new Vector3(-200, 0, 0), Find("TutorialHand").transform.position);
        Assert.Null(Find("RightArrow"));
        Run("press 640 360", "release", "wait 3");
        ToCorridor(false);
        Assert.True(Get<MapStateModel>().IsTutorialClickOnFirstDoorInCorridorShown());
        Assert.NotNull(Find("RightArrow"));
    }

    [Fact]
    public void TheNextDoorTutorialPansPointsAndEndsWithTheUnlock()
    {
        // The save is seeded with the go-to-corridor tutorial marked shown and exactly the 3 caps
        // History costs.
        ToCorridor(true, () =>
        {
            Get<MapStateModel>().SetTutorialGoToCorridorShown();
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 3);
        });
        Run("wait 1");
        // The corridor pans to History at 7 and points at it with the hand at x 200, hiding both
        // the right arrow and the restore button.
        Assert.Equal(7f, CameraX);
        Assert.Equal(new Vector3(200, 0, 0), Find("TutorialHand").transform.position);
        Assert.Null(Find("RightArrow"));
        Assert.Null(Find("RestoreButton"));
        // Unlocking History finishes this tutorial. On the next visit the camera starts at 0 and
        // the restore button is shown.
        Run("press 640 360", "release", "wait 0.5", "send UnlockDoor(Clone) OnClickUnlockWithCaps", "wait 3");
        Assert.Equal("Map", Application.loadedLevelName);
        ToCorridor(false);
        Assert.True(Get<MapStateModel>().IsTutorialCheckNextDoorInCorridorShown());
        Assert.Equal(0f, CameraX);
        Assert.NotNull(Find("RestoreButton"));
    }

    [Fact]
    public void HudButtonsReachTheirPopupsAndTheHudComesBack()
    {
        ToCorridor();
        var energy = Get<EnergySystemService>();
        // A heart is spent first, so the later max-hearts check proves that a refill happened.
        Run("send CorridorUI OnClickHandlerDebugSpendHeart");
        Run("send CorridorUI OnClickHandlerMessage", "wait 0.5");
        Assert.NotNull(Find("MessagePopup(Clone)"));
        Assert.Null(Find("UIRoot"));
        Run("send MessagePopup(Clone) Close", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));
        // Two popups stacked: the older one closes first, and the HUD waits for the other.
        Run("send CorridorUI OnClickHandlerMessage", "send CorridorUI OnClickHandlerYearBook", "wait 0.5");
        var book = Find("AllCharactersPopUp(Clone)").GetComponent<TabTale.AppModalView>();
        Run("send MessagePopup(Clone) Close", "wait 0.5");
        Assert.Null(Find("UIRoot"));
        // After the message popup closes, the yearbook is the only active modal.
        Assert.Equal(new[] { book }, LevelLoader.Loader.ActiveModals);
        // The yearbook closes only once its out-animation event follows the close press; then no
        // modal is left.
        Run("send YearbookClose Press", "wait 0.1", "send AllCharactersPopUp(Clone) AnimEventModalYearBookOutFinished", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));
        Assert.Empty(LevelLoader.Loader.ActiveModals);
        Run("send CorridorUI OnClickHandlerDebugMaxHearts");
        Assert.Equal(energy.MaxEnergy, energy.Energy);
        Get<QuitAppModalOpen>().Dispatch();
        // The quit signal is dispatched twice, yet only one quit popup may exist.
        Get<QuitAppModalOpen>().Dispatch();
        Run("wait 0.5");
        Assert.Single(Engine.Live(), g => g.name == "QuitAppPopup(Clone)");
        Run("send QuitAppPopupClose Press", "wait 0.5", "send CorridorUI OnClickHandlerSettings", "wait 0.5");
        Assert.Null(Find("UIRoot"));
        // Two presses leave the sound playing, as the cars' audio shows; a third press silences
        // it, as the birds' audio shows.
        Run("send SettingsSound Press", "send SettingsSound Press");
        Assert.True(Find("Cars").GetComponent<CarsController>().audioSource.isPlaying);
        Run("send SettingsSound Press");
        Assert.False(Find("Birds").GetComponent<BirdsController>().audioSource.isPlaying);
        Run("send SettingsClose Press", "send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));
        Run("send CorridorUI OnClickHandlerYearBook", "wait 0.5");
        Assert.NotNull(Find("AllCharactersPopUp(Clone)"));
        Assert.Null(Find("UIRoot"));
        Run("send YearbookClose Press", "wait 0.1", "send AllCharactersPopUp(Clone) AnimEventModalYearBookOutFinished", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));

        // The character screen hides both the HUD and the main camera. Picking Tammy and closing
        // brings both back and sets the me-button's sprite to tammy.
        Run("send CorridorUI OnClickHandlerGarfield", "wait 0.5");
        Assert.Null(Find("UIRoot"));
        Assert.Null(Camera.main);
        Run("send TammyButton Press", "send CharacterCloseButton Press", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));
        Assert.NotNull(Camera.main);
        Assert.Equal("tammy", UIMap.Map.meButtonIcone.sprite.name);
        // Here the message popup opens before the character screen. Closing the characters still
        // leaves the message popup, so the HUD waits for it.
        Run("send CorridorUI OnClickHandlerMessage", "send CorridorUI OnClickHandlerGarfield", "send CharacterCloseButton Press", "wait 0.5");
        Assert.Null(Find("UIRoot"));
        Run("send MessagePopup(Clone) Close", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));

        // Restore shows its popup at once, which is gone half a second later; the run also sets
        // PurchasesRestored to 1 in PlayerPrefs.
        Run("send CorridorUI RestorePurchase");
        Assert.NotNull(Find("RestoringPurchasesPopup(Clone)"));
        Run("wait 0.5");
        Assert.Null(Find("RestoringPurchasesPopup(Clone)"));
        Assert.True(Logged("UIMap RestorePurchaseComplete"));
        Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored", 0));

        // The shop records CORRIDOR as where it was opened from and, like the character screen,
        // hides the camera. After it closes, no modal is left.
        Run("send CorridorUI OnClickHandlerShop", "wait 0.5");
        Assert.NotNull(Find("Shop(Clone)"));
        Assert.Equal("CORRIDOR", ModalPopupShop.ShopOpenedFrom);
        Assert.Null(Camera.main);
        Assert.Null(Find("UIRoot"));
        Run("send Shop(Clone) OnClickHandlerClose", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));
        Assert.NotNull(Camera.main);
        Assert.False(Get<TabTale.IModalityManager>().IsModalPresent);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DoorsBoughtBeforeUnlockAgainFromInventoryAndAfterARestore()
    {
        // A Chemistry item placed in the inventory before load is enough for that door to count as
        // unlocked once the corridor is up.
        ToCorridor(true, () =>
        {
            Get<InventoryStateModel>().IncreaseQuantity("CorridorDoor_Chemistry", 1);
            Get<MapStateModel>().AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
            Get<MapStateModel>().SetTutorialFirstPowerupUpgradeShown();
        });
        Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
        ItemConfigData lastUnlocked = null;
        // Only the listener's second argument is kept: opening History's popup reports Chemistry
        // as the last door unlocked.
        Get<UnlockDoorModalPopupStarted>().AddListener((door, last) => lastUnlocked = last);
        Run("send ShopButton Press", "wait 0.5", "send CloseButton Press", "wait 0.5");
        Run("send RightArrow Press", "wait 1", "press 640 360", "release", "wait 0.5");
        Assert.Equal("CorridorDoor_Chemistry", lastUnlocked.id);
        Run("send UnlockDoorClose Press", "send UnlockDoor(Clone) AnimEventUnlockDoorModalPopupAnimOutFinished", "send LeftArrow Press", "wait 1");
        // An Art item added after load does not unlock Art on its own. The restore pass does, and
        // it also marks the next-door tutorial as shown.
        Get<InventoryStateModel>().IncreaseQuantity("CorridorDoor_Art", 1);
        Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Art"));
        Run("send CorridorUI RestorePurchase", "wait 0.5");
        Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Art"));
        Assert.True(Get<MapStateModel>().IsTutorialCheckNextDoorInCorridorShown());
        // Four presses go from 0 to 28, where Art's door faces the camera and its class leads to
        // the Map scene.
        Run("send RightArrow Press", "wait 1", "send RightArrow Press", "wait 1", "send RightArrow Press", "wait 1", "send RightArrow Press", "wait 1");
        Run("press 640 360", "release", "wait 3");
        Assert.Equal("CorridorDoor_Art", LevelLoader.doorConfigData.id);
        Assert.Equal("Map", Application.loadedLevelName);
    }

    [Fact]
    public void TheLayersTaxiAndPapersMoveWhileBrowsing()
    {
        ToCorridor();
        var taxi = Find("Taxi").transform;
        float x = taxi.position.x;
        Run("send RightArrow Press", "wait 1");
        // One door's pan of 7 moves the taxi 3 units and moves the clouds to 0.8 × 7 = 5.6.
        Assert.Equal(x + 3, taxi.position.x, 1);
        Assert.Equal(0.8f * 7, Find("Clouds").transform.position.x, 3);
        // 18 s later the taxi is no longer in the scene.
        Run("wait 18");
        Assert.Null(Find("Taxi"));
    }

    [Fact]
    public void TheRoomsViewSweepsToTheFirstDoorForItsTutorialThenBrowsesAndEnters()
    {
        // Selects the rooms view for the corridor.
        Scenes.CorridorView = "rooms";
        ToCorridor(false);
        Run("wait 5");
        // After 5 s the camera rests at 0 with the hand at x -200 over the first door.
        Assert.Equal(0f, CameraX);
        Assert.Equal(new Vector3(-200, 0, 0), Find("TutorialHand").transform.position);
        Run("press 640 360", "release", "wait 3");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.True(Get<MapStateModel>().IsTutorialClickOnFirstDoorInCorridorShown());

        ToCorridor(false);
        // A right press and then a rightward drag from 600 to 700 px bring the camera back to 0,
        // because in this view dragging right moves back one door.
        Run("send RightArrow Press", "wait 1", "press 600 360", "press 650 360", "press 700 360", "release", "wait 2");
        Assert.Equal(0f, CameraX, 3);
        Assert.Equal(0f, Find("ThirdLayer").transform.position.x, 3);
        Run("send RightArrow Press", "wait 1");
        Assert.Equal(7f, CameraX);
        // The third layer moves at 0.2 of the camera's x, so 0.2 × 7 = 1.4.
        Assert.Equal(0.2f * 7, Find("ThirdLayer").transform.position.x, 3);
        // Biology shows unlocked and History shows locked, yet tapping History here loads the Map
        // scene for it.
        Assert.False(Lock("Room_Biology").activeSelf);
        Assert.True(Lock("Room_History").activeSelf);
        Run("press 640 360", "release", "wait 3");
        Assert.Equal("Map", Application.loadedLevelName);
        Assert.Equal("CorridorDoor_History", LevelLoader.doorConfigData.id);
    }

    [Fact]
    public void WinningADoorsLastLevelReturnsToTheRoomsMovingOnToTheNextDoor()
    {
        Scenes.CorridorView = "rooms";
        Playing("20");
        Get<MapStateModel>().SetTutorialClickOnFirstDoorInCorridorShown();
        // After level 20 is won and continued, the rooms view loads with the camera already on the
        // next door at 7, and MoveToNextDoor is false again.
        Won(19, 2);
        G.Win();
        Run("wait 2.5", "send ContinueButton Press", "send LevelUI AnimEventEndScreenAnimationOutFinished", "wait 5");
        Assert.Equal("Corridor,CorridorUI", LoadedScenes());
        Assert.Equal(MatchStatus.Won, Get<MatchStateModel>().MatchStatus);
        Assert.Equal(7f, CameraX, 3);
        Assert.False(LevelLoader.MoveToNextDoor);
        Assert.Empty(Engine.Errors);
    }
}
