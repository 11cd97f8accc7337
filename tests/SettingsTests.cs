using System;
using System.Linq;
using Facebook.Unity;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 10: the settings popup, Facebook and sign-in, the Facebook reward, restore, the yearbook.</summary>
public class SettingsTests : Play, IDisposable
{
    public SettingsTests() { FB.LogOut(); }

    void IDisposable.Dispose()
    {
        // The SDK's session and the device's state are process-wide: leave them as found.
        FB.LogOut();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Environment.SetEnvironmentVariable("SOCIAL_NETWORK_ALLOWED", null);
        Dispose();
    }

    static T Get<T>() { return GameContext.Context.injectionBinder.GetInstance<T>(); }

    /// <summary>Opens the popup as the HUD does: the modality manager, then its started signal.</summary>
    ModalPopupSettings OpenSettings()
    {
        // The corridor's ambient sounds, which the sound toggle starts and stops.
        new GameObject("Cars").AddComponent<CarsController>().audioSource = new GameObject("CarsSound").AddComponent<AudioSource>();
        new GameObject("Birds").AddComponent<BirdsController>().audioSource = new GameObject("BirdsSound").AddComponent<AudioSource>();
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked));
        Get<SettingsPopupModalStarted>().Dispatch();
        Run("wait 0.1");
        return UnityEngine.Object.FindObjectOfType<ModalPopupSettings>();
    }

    ModalAllCharactersPopUp OpenYearbook()
    {
        Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/AllCharactersPopUp", IModalMaskType.Masked));
        Get<ModalYearBookStarted>().Dispatch();
        Run("wait 1");
        return UnityEngine.Object.FindObjectOfType<ModalAllCharactersPopUp>();
    }

    [Fact]
    public void SettingsShowsStateAndVersionAndClosesAfterItsOutAnimation()
    {
        Boot();
        Run("wait 1");
        var view = OpenSettings();
        Assert.Equal("v" + Application.version, view.versionLabel.text);
        Assert.True(view.fbButton.interactable);
        Assert.Equal("soundOn", view.soundButtonIcon.sprite.name);
        Assert.True(Logged("Analytics event options"));

        Run("send SettingsClose Press");
        Assert.True(Get<IModalityManager>().IsModalPresent);
        Run("send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.1");
        Assert.False(Get<IModalityManager>().IsModalPresent);

        // The back button takes the same animated way out.
        OpenSettings();
        Assert.True(((ModalityManager)Get<IModalityManager>()).HandleBackButton());
        Run("send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.1");
        Assert.False(Get<IModalityManager>().IsModalPresent);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SoundAndMusicTogglesMuteTheLayersAndSurviveARestart()
    {
        Boot();
        Run("wait 1");
        var view = OpenSettings();
        Run("send SettingsSound Press", "send SettingsMusic Press");
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Main));
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));
        Assert.Equal("soundOff", view.soundButtonIcon.sprite.name);
        Assert.Equal("musicOff", view.musicButtonIcon.sprite.name);
        Assert.False(CarsController.Instance.audioSource.isPlaying);

        Boot();
        Run("wait 1");
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Main));
        view = OpenSettings();
        Assert.Equal("musicOff", view.musicButtonIcon.sprite.name);
        Run("send SettingsMusic Press");
        Assert.False(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));
        Assert.Equal(0, PlayerPrefs.GetInt("soundMute/Music"));
        Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Main"));
    }

    [Fact]
    public void FacebookConnectReadsTheProfileAndTheRewardComesOnce()
    {
        Boot();
        Run("wait 1");
        var facebook = Get<ISocialNetworkService>();
        facebook.Init();
        var view = OpenSettings();

        // Without the reward item the button opens the connect prompt first.
        Run("send SettingsFacebook Press");
        Assert.True(Logged("Connect to Facebook"));
        Assert.False(facebook.IsLoggedIn);

        bool? answer = null;
        Get<SocialNetworkLoginCompletedSignal>().AddListener((ok, id) => answer = ok);
        facebook.Login();   // the prompt's connect button
        Assert.True(answer);
        Assert.Equal(FB.PlayerName, facebook.UserName);
        Assert.Equal(FB.PlayerEmail, facebook.Email);
        Assert.True(view.fbCheckmark.activeSelf);
        Assert.Equal("FacebookImageBackgroundSelected", view.FacebookImage.sprite.name);

        var coins = Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value;
        var services = Get<GeneralServices>();
        services.GiveTheFbRewardsToPlayer();
        services.GiveTheFbRewardsToPlayer();
        Assert.Equal(coins + 50, Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value);
        Assert.Equal(2, Get<InventoryStateModel>().GetItem("SummonTom").quantity);
        Assert.True(Get<InventoryStateModel>().HasItem("FbConnect"));

        // Logged out, the button now logs in at once (the reward item is held).
        facebook.Logout();
        Assert.False(answer);
        Run("send SettingsPopup(Clone) OnApplicationFocus true", "send SettingsFacebook Press");
        Assert.True(facebook.IsLoggedIn);
        Assert.Equal(coins + 50, Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value);
    }

    [Fact]
    public void WithoutNetworkTheSocialButtonsAreOff()
    {
        Boot();
        Run("wait 1");
        Get<ISocialNetworkService>().Init();
        Application.internetReachability = NetworkReachability.NotReachable;
        var view = OpenSettings();
        Assert.False(view.fbButton.interactable);
        Assert.False(view.GooglePlayButton.GetComponent<Button>().interactable);
        view.OnClickHandlerFb();
        view.OnClickHandlerGooglePlay();
        Assert.False(Get<ISocialNetworkService>().IsLoggedIn);
        Assert.False(Get<ISocialService>().IsAuthenticated);
    }

    [Fact]
    public void WithoutConsentSocialLoginIsRefused()
    {
        Environment.SetEnvironmentVariable("SOCIAL_NETWORK_ALLOWED", "0");
        Boot();
        Run("wait 1");
        var view = OpenSettings();
        Assert.Equal("You are not allowed to connect.", view.connectLabel.text);
        Assert.False(view.fbButton.interactable);
        Run("send SettingsFacebook Press");
        Assert.False(Logged("Connect to Facebook"));
    }

    [Fact]
    public void SignInAuthenticatesTheLocalPlayerAndOpensLeaderboardAndAchievements()
    {
        Boot();
        Run("wait 1");
        var view = OpenSettings();
        Run("send SettingsSignIn Press");
        Assert.True(Get<ISocialService>().IsAuthenticated);
        Assert.True(view.GooglePlayCheck.activeSelf);
        Assert.False(view.GooglePlayButton.GetComponent<Button>().interactable);
        Run("send SettingsLeaderboard Press", "send SettingsAchievements Press");
        Assert.True(Logged("Social: leaderboard"));
        Assert.True(Logged("Social: achievements"));
    }

    [Fact]
    public void OtherButtonsReplayTheIntroOpenTheirPopupsAndTheLink()
    {
        Boot();
        Run("wait 1");
        OpenSettings();
        Run("send SettingsReplayIntro Press", "send SettingsPolicy Press", "send SettingsCredits Press");
        Assert.True(Logged("PlayFullScreenMovie: IntroVideo/"));
        Assert.True(Logged("OpenURL: https://"));
        Run("send CreditsPanelClose Press", "send SettingsDailyReward Press");
        Assert.NotNull(GameObject.Find("DailyRewardPopUp(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RestorePurchasesFindsNothingAndRefreshesTheDoors()
    {
        Boot();
        Run("wait 1");
        OpenSettings();
        bool clicked = false;
        Get<RestorePurchaseClicked>().AddListener(() => clicked = true);
        Get<InventoryStateModel>().IncreaseQuantity("CorridorDoor_Biology", 1);
        Run("send SettingsRestore Press");
        Assert.True(clicked);
        Get<IBillingService>().RestorePurchases();   // what the HUD asks on that click
        Run("wait 0.1");
        Assert.True(Logged("nothing to restore"));
        Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Biology"));
    }

    [Fact]
    public void YearbookListsSortedCharactersSwitchesTabsShowsDetailsAndCloses()
    {
        Boot();
        Run("wait 1");
        var book = OpenYearbook();
        var list = book.listOfItemsObj.transform;
        var patrons = Get<PatronConfigModel>().GetAllPatronConfigs()
            .Where(p => p.properties.Find(x => x.id == "visible").value == "true")
            .OrderBy(p => int.Parse(p.properties.Find(x => x.id == "unlockAfterLevel").value)).ToList();
        Assert.Equal(patrons.Count, list.childCount);
        Assert.True(Logged("Analytics event yearbook"));
        var first = list.GetChild(0).GetChild(0).GetComponent<AllCharactersProperty>();
        Assert.Equal(patrons[0].properties.Find(x => x.id == "yearbooknameunlocked").value, first.yearbooknameunlocked);
        Assert.True(first.selectHighlight.gameObject.activeSelf);
        var last = list.GetChild(list.childCount - 1).GetChild(0).GetComponent<AllCharactersProperty>();
        Assert.Equal("yearbook_locked", last.UnlockImgHolder.sprite.name);
        Assert.True(last.UnlockImgHolder.gameObject.activeSelf);

        // A tile shows its character.
        last.GetComponent<Button>().Press();
        Assert.Equal(last.yearbooknamelocked, book.titleContainer.text);
        Assert.Equal(last.lockDesription, book.desriptionContainer.text);

        Run("send YearbookBossesTab Press", "wait 0.2");
        Assert.Equal(Get<WatcherConfigModel>().GetAllWatcherConfigs().Count, list.childCount);
        Assert.False(book.watcherButton.interactable);
        Run("send YearbookHairstylesTab Press", "wait 0.2");
        Assert.Equal(Get<HairstyleConfigModel>().GetAllHairstyleConfigs().Count(h => h.visible), list.childCount);

        Run("send YearbookClose Press", "wait 0.1", "send AllCharactersPopUp(Clone) AnimEventModalYearBookOutFinished", "wait 0.1");
        Assert.False(Get<IModalityManager>().IsModalPresent);
        Assert.Empty(Engine.Errors);
    }
}
