using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

/// <summary>Issue 4: the corridor's doors, classes, unlocks, tutorials and HUD, through the host.</summary>
public class CorridorTests : Play
{
    static T Get<T>() { return GameContext.Context.injectionBinder.GetInstance<T>(); }
    static GameObject Find(string name) { return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
    static float CameraX { get { return Camera.main.transform.position.x; } }

    /// <summary>Into the corridor from the start screen, the first-door tutorial already done unless asked.</summary>
    void ToCorridor(bool firstDoorTutorialDone = true)
    {
        Boot();
        Run("wait 1");
        if (firstDoorTutorialDone) Get<MapStateModel>().SetTutorialClickOnFirstDoorInCorridorShown();
        Run("send TapToPlay OnClickHandlerLoadLevel Corridor", "wait 3");
    }

    [Fact]
    public void ArrowsAndDragsMoveTheCorridorOneDoorAtATime()
    {
        ToCorridor();
        Assert.Equal(0f, CameraX);
        Assert.False(Find("LeftArrow") != null);
        Run("send RightArrow Press", "wait 1");
        Assert.Equal(7f, CameraX, 3);
        Assert.NotNull(Find("LeftArrow"));
        Run("press 900 360", "press 850 360", "press 800 360", "release", "wait 1");
        Assert.Equal(14f, CameraX, 3);
        Assert.Null(Find("RightArrow"));
        Run("send LeftArrow Press", "wait 1");
        Assert.Equal(7f, CameraX, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TappingTheFirstDoorEntersItsClass()
    {
        ToCorridor(false);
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
        Run("send RightArrow Press", "wait 1", "press 640 360", "release", "wait 0.5");
        Assert.NotNull(Find("UnlockDoor(Clone)"));
        Assert.Null(Find("UIRoot"));
        Assert.Equal("3", Find("CapsCost").GetComponent<UnityEngine.UI.Text>().text);
        Run("send UnlockDoor(Clone) OnClickUnlockWithCaps");
        Assert.NotNull(Find("NotEnoughCaps"));
        Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
        Run("send UnlockDoor(Clone) OnClickClose", "send UnlockDoor(Clone) AnimEventUnlockDoorModalPopupAnimOutFinished", "wait 0.5");
        Assert.Null(Find("UnlockDoor(Clone)"));
        Assert.NotNull(Find("UIRoot"));

        Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 5);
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
        Run("send RightArrow Press", "wait 1", "send RightArrow Press", "wait 1", "press 640 360", "release", "wait 0.5");
        Assert.Equal("$0.99", Find("Price").GetComponent<UnityEngine.UI.Text>().text);
        Run("send UnlockDoor(Clone) OnClickBuy", "wait 1");
        Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
        Assert.Equal("Corridor", Application.loadedLevelName);
    }

    [Fact]
    public void HudButtonsOpenTheirPopupsAndComeBack()
    {
        ToCorridor();
        var energy = Get<EnergySystemService>();
        Run("send CorridorUI OnClickHandlerDebugSpendHeart");
        Run("send CorridorUI OnClickHandlerMessage", "wait 0.5");
        Assert.NotNull(Find("MessagePopup(Clone)"));
        Assert.Null(Find("UIRoot"));
        Run("send MessagePopup(Clone) Close", "wait 0.5");
        Assert.NotNull(Find("UIRoot"));
        Run("send CorridorUI OnClickHandlerDebugMaxHearts");
        Assert.Equal(energy.MaxEnergy, energy.Energy);
    }

    [Fact]
    public void TheFirstDoorTutorialPointsThenStaysFinishedAfterARestart()
    {
        ToCorridor(false);
        Assert.Equal(new Vector3(-200, 0, 0), Find("TutorialHand").transform.position);
        Assert.Null(Find("RightArrow"));
        Run("press 640 360", "release", "wait 3");
        Boot();
        Run("wait 1", "send TapToPlay OnClickHandlerLoadLevel Corridor", "wait 3");
        Assert.True(Get<MapStateModel>().IsTutorialClickOnFirstDoorInCorridorShown());
        Assert.NotNull(Find("RightArrow"));
    }
}
