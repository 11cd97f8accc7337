/*
 * Drives the settings popup with scripted commands passed to Run, such as sending a named message
 * to a named object, pressing keys and waiting. It then checks the views, services and saved
 * preferences it reaches through Get. Most tests start in the corridor and open the popup with
 * OpenSettings; map-side checks go on with EnterClass, so these two helpers set the order the
 * tests rely on. Popups leave only after their out-animation event is sent by hand, so each close
 * is followed by a second send that names the clone. Tests that restart call ToCorridor again and
 * check that mute, sign-in and reward state are still there.
 */
using System;
using System.Linq;
using Facebook.Unity;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The settings popup, Facebook and sign-in, the Facebook reward, restore, the yearbook.</summary>
public class SettingsTests : Play
{
    /// <summary>Opens the popup with the corridor HUD's settings button.</summary>
    ModalPopupSettings OpenSettings()
    {
        // The short wait lets the popup appear before the lookup. FindObjectOfType returns null
        // when no instance exists, so a failed open surfaces in the caller as a null reference.
        Run("send CorridorUI OnClickHandlerSettings", "wait 0.1");
        return UnityEngine.Object.FindObjectOfType<ModalPopupSettings>();
    }

    /// <summary>Into the first door's class, its first level won: the map and its HUD.</summary>
    void EnterClass()
    {
        // Level 1 is marked won and its pin animation finished before the press, giving the map
        // the state it has after a first win.
        Won(1, 2);
        Get<MapStateModel>().AddLevelWithFinishedPinAnimation(1);
        // The three-second wait covers the scene load, and the assertion after it fails the
        // calling test if the press did not reach the Map scene.
        Run("press 640 360", "release", "wait 3");
        Assert.Equal("Map", Application.loadedLevelName);
    }

    [Fact]
    public void SettingsShowsStateAndVersionAndClosesAfterItsOutAnimation()
    {
        ToCorridor();
        var view = OpenSettings();
        // The label is the application version prefixed with v: for example, version 1.2 reads
        // v1.2.
        Assert.Equal("v" + Application.version, view.versionLabel.text);
        Assert.True(view.fbButton.interactable);
        Assert.Equal("soundOn", view.soundButtonIcon.sprite.name);
        Assert.True(Logged("Analytics event options"));

        // Pressing close does not remove the modal at once; it stays present until the
        // out-animation event arrives, as the next two assertions show.
        Run("send SettingsClose Press");
        Assert.True(Get<IModalityManager>().IsModalPresent);
        Run("send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.1");
        Assert.False(Get<IModalityManager>().IsModalPresent);

        // The back button takes the same animated way out.
        OpenSettings();
        Run("key Escape");
        Assert.True(Get<IModalityManager>().IsModalPresent);
        Run("send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.1");
        Assert.False(Get<IModalityManager>().IsModalPresent);
        // Neither close path may leave anything in Engine.Errors.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SoundAndMusicTogglesMuteTheLayersAndSurviveARestart()
    {
        ToCorridor();
        var view = OpenSettings();
        // Each toggle is pressed once from its default on state, so both layers end muted and show
        // their off icons.
        Run("send SettingsSound Press", "send SettingsMusic Press");
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Main));
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));
        Assert.Equal("soundOff", view.soundButtonIcon.sprite.name);
        Assert.Equal("musicOff", view.musicButtonIcon.sprite.name);
        // Muting music also stops the cars' audio source, not only the layer flag.
        Assert.False(CarsController.Instance.audioSource.isPlaying);

        ToCorridor();   // restarted
        // Main stays muted across the restart, matching the saved flag checked at the end.
        Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Main));
        view = OpenSettings();
        Assert.Equal("musicOff", view.musicButtonIcon.sprite.name);
        Run("send SettingsMusic Press");
        Assert.False(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));
        // The saved flags use 0 for unmuted and 1 for muted. Music, pressed twice, reads 0, while
        // Main, pressed once, reads 1.
        Assert.Equal(0, PlayerPrefs.GetInt("soundMute/Music"));
        Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Main"));
    }

    [Fact]
    public void FacebookConnectsThroughThePromptAndTheMapGivesTheRewardOnce()
    {
        ToCorridor();
        var view = OpenSettings();
        var facebook = Get<ISocialNetworkService>();
        // answer stays null until the login-completed signal fires, so Assert.True(answer) fails
        // both when the login fails and when the signal never comes.
        bool? answer = null;
        Get<SocialNetworkLoginCompletedSignal>().AddListener((ok, id) => answer = ok);

        // Without the reward item the button opens the connect prompt; its connect button logs in.
        Run("send SettingsFacebook Press", "wait 0.1");
        Assert.True(Logged("Connect to Facebook"));
        Assert.False(facebook.IsLoggedIn);
        // The prompt is only removed once its out-animation event has been sent.
        Run("send PromptConnect Press", "send PromptPopup(Clone) AnimEventPromptAnimationOutFinished", "wait 0.1");
        Assert.True(answer);
        Assert.Null(Find("PromptPopup(Clone)"));
        // The service's profile must match the player values; the photo URL only needs to contain
        // the player id.
        Assert.Equal(FB.PlayerName, facebook.UserName);
        Assert.Equal(FB.PlayerEmail, facebook.Email);
        Assert.Contains(FB.PlayerId, facebook.PhotoUrl);
        Assert.True(view.fbCheckmark.activeSelf);
        Assert.Equal("FacebookImageBackgroundSelected", view.FacebookImage.sprite.name);

        // The connect's sync closes the settings and reloads the corridor. The map gives the "FbConnect" rewards on
        // entering and then shows the prompt.
        Run("send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 3");
        // The balance is read after the reload and before entering the map, so the reward is
        // measured against it.
        var coins = Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value;
        EnterClass();
        // Entering the map gives 50 soft coins and brings the SummonTom quantity to 2.
        Assert.Equal(coins + 50, Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value);
        Assert.Equal(2, Get<InventoryStateModel>().GetItem("SummonTom").quantity);
        Assert.NotNull(Find("PromptPopup(Clone)"));
        Run("send PromptClose Press", "send PromptPopup(Clone) AnimEventPromptAnimationOutFinished", "wait 0.1");
        Assert.Null(Find("PromptPopup(Clone)"));

        // Not again after a restart, still logged in.
        ToCorridor();
        EnterClass();
        // The balance is unchanged from coins + 50, so the reward was not given a second time.
        Assert.Equal(coins + 50, Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value);
        // On the map the popup opens from SettingsButton instead of the corridor's handler.
        Run("send SettingsButton Press", "wait 0.1");
        Assert.True(UnityEngine.Object.FindObjectOfType<ModalPopupSettings>().fbCheckmark.activeSelf);
        Run("send SettingsClose Press", "send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.1");

        // Logged out, the map's settings now log in at once (the reward item is held).
        facebook = Get<ISocialNetworkService>();
        facebook.Logout();
        Assert.False(facebook.IsLoggedIn);
        Run("send SettingsButton Press", "wait 0.1", "send SettingsFacebook Press");
        Assert.True(facebook.IsLoggedIn);
        // Logging in again from the map adds no further coins.
        Assert.Equal(coins + 50, Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithoutNetworkTheSocialButtonsAreOff()
    {
        ToCorridor();
        // Reachability is set before the popup opens, because the interactable states asserted
        // next are read on opening.
        Application.internetReachability = NetworkReachability.NotReachable;
        var view = OpenSettings();
        Assert.False(view.fbButton.interactable);
        Assert.False(view.GooglePlayButton.GetComponent<Button>().interactable);
        // Calling the handlers directly goes past the disabled buttons, and still neither service
        // logs in or authenticates.
        view.OnClickHandlerFb();
        view.OnClickHandlerGooglePlay();
        Assert.False(Get<ISocialNetworkService>().IsLoggedIn);
        Assert.False(Get<ISocialService>().IsAuthenticated);

        // Back online, regaining focus turns them on again.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The focus event with true is what the next assertion relies on to re-enable the button.
        Run("send SettingsPopup(Clone) OnApplicationFocus true");
        Assert.True(view.fbButton.interactable);
    }

    [Fact]
    public void WithoutConsentSocialLoginIsRefused()
    {
        // Consent comes from this environment variable and is set before ToCorridor boots the
        // game.
        Environment.SetEnvironmentVariable("SOCIAL_NETWORK_ALLOWED", "0");
        ToCorridor();
        var view = OpenSettings();
        Assert.Equal("You are not allowed to connect.", view.connectLabel.text);
        Assert.False(view.fbButton.interactable);
        Run("send SettingsFacebook Press");
        Assert.False(Logged("Connect to Facebook"));

        // Nor does the map give the Facebook reward to a session opened elsewhere.
        FB.LogInWithReadPermissions();
        Run("send SettingsClose Press", "send SettingsPopup(Clone) AnimEventSettingsPopupAnimationOutFinished", "wait 0.1");
        EnterClass();
        Assert.False(Get<InventoryStateModel>().HasItem("FbConnect"));
    }

    [Fact]
    public void SignInAuthenticatesTheLocalPlayerShowsLeaderboardAndAchievementsAndIsRemembered()
    {
        ToCorridor();
        var view = OpenSettings();
        // The leaderboard and achievements buttons are absent before sign-in and present after it.
        Assert.Null(Find("SettingsLeaderboard"));
        Run("send SettingsSignIn Press");
        Assert.True(Get<ISocialService>().IsAuthenticated);
        Assert.True(view.GooglePlayCheck.activeSelf);
        // Once signed in, the sign-in button is disabled and its check is shown.
        Assert.False(view.GooglePlayButton.GetComponent<Button>().interactable);
        Assert.NotNull(Find("SettingsLeaderboard"));
        Assert.NotNull(Find("SettingsAchievements"));

        // Still signed in after a restart.
        ToCorridor();
        Assert.True(Get<ISocialService>().IsAuthenticated);
        Assert.True(OpenSettings().GooglePlayCheck.activeSelf);
    }

    [Fact]
    public void OtherButtonsReplayTheIntroOpenTheirPopupsAndTheLink()
    {
        ToCorridor();
        OpenSettings();
        // Replay intro plays the intro movie, policy opens an https link, and credits opens a
        // panel that the next Run closes.
        Run("send SettingsReplayIntro Press", "send SettingsPolicy Press", "send SettingsCredits Press");
        Assert.True(Logged("PlayFullScreenMovie: IntroVideo/"));
        Assert.True(Logged("OpenURL: https://"));
        // After the credits close, the daily reward button must still open its popup.
        Run("send CreditsPanelClose Press", "send SettingsDailyReward Press");
        Assert.NotNull(Find("DailyRewardPopUp(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RestorePurchasesFindsNothingRefreshesTheDoorsAndClosesItsNotice()
    {
        ToCorridor();
        OpenSettings();
        Get<InventoryStateModel>().IncreaseQuantity("CorridorDoor_Chemistry", 1);   // bought before
        // The bought door is still locked; only the restore below unlocks it.
        Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
        Run("send SettingsRestore Press");
        // The notice is up right after the press and gone after the short wait, once nothing is
        // found.
        Assert.NotNull(Find("RestoringPurchasesPopup(Clone)"));
        Run("wait 0.1");
        Assert.True(Logged("nothing to restore"));
        Assert.Null(Find("RestoringPurchasesPopup(Clone)"));
        Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
        // The shop's static refresh flag and the PurchasesRestored preference of 1 record that a
        // restore ran even though nothing was restored.
        Assert.True(ModalPopupShop.refreshAfterPurchasesRestored);
        Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void YearbookListsSortedCharactersSwitchesTabsShowsDetailsAndCloses()
    {
        ToCorridor();
        Get<MapStateModel>().AddLevelWithFinishedPinAnimation(1); // the map's pin walked on to level 2: level 1 is won
        Run("send CorridorUI OnClickHandlerYearBook", "wait 1");
        var book = UnityEngine.Object.FindObjectOfType<ModalAllCharactersPopUp>();
        var list = book.listOfItemsObj.transform;
        // Expected list: visible patrons sorted by unlockAfterLevel parsed as an integer, so 10
        // sorts after 2. int.Parse throws on a non-numeric value.
        var patrons = Get<PatronConfigModel>().GetAllPatronConfigs()
            .Where(p => p.properties.Find(x => x.id == "visible").value == "true")
            .OrderBy(p => int.Parse(p.properties.Find(x => x.id == "unlockAfterLevel").value)).ToList();
        Assert.Equal(patrons.Count, list.childCount);
        Assert.True(Logged("Analytics event yearbook"));
        // Each list child holds its tile as its own first child.
        var first = list.GetChild(0).GetChild(0).GetComponent<AllCharactersProperty>();
        Assert.Equal(patrons[0].properties.Find(x => x.id == "yearbooknameunlocked").value, first.yearbooknameunlocked);
        // The first tile is selected and unlocked, so it hides the lock image, while the last one
        // is locked.
        Assert.True(first.selectHighlight.gameObject.activeSelf);
        Assert.False(first.UnlockImgHolder.gameObject.activeSelf);
        var last = list.GetChild(list.childCount - 1).GetChild(0).GetComponent<AllCharactersProperty>();
        Assert.Equal("yearbook_locked", last.UnlockImgHolder.sprite.name);
        Assert.True(last.UnlockImgHolder.gameObject.activeSelf);

        // A tile shows its character.
        last.GetComponent<Button>().Press();
        // Pressing a locked tile puts its locked name and lock description into the title and
        // description fields.
        Assert.Equal(last.yearbooknamelocked, book.titleContainer.text);
        Assert.Equal(last.lockDesription, book.desriptionContainer.text);

        Run("send YearbookBossesTab Press", "wait 0.2");
        Assert.Equal(Get<WatcherConfigModel>().GetAllWatcherConfigs().Count, list.childCount);
        // With level 1 won, the bosses read unlocked then locked; this also requires exactly two
        // watcher configs.
        Assert.Equal(new[] { false, true }, list.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<AllCharactersProperty>().UnlockImgHolder.gameObject.activeSelf));
        Assert.False(book.watcherButton.interactable);
        Run("send YearbookHairstylesTab Press", "wait 0.2");
        // Only visible hairstyle configs are listed, and the first one is unlocked.
        Assert.Equal(Get<HairstyleConfigModel>().GetAllHairstyleConfigs().Count(h => h.visible), list.childCount);
        Assert.False(list.GetChild(0).GetChild(0).GetComponent<AllCharactersProperty>().UnlockImgHolder.gameObject.activeSelf);

        // Close needs the yearbook's out-animation event before the modal is gone.
        Run("send YearbookClose Press", "wait 0.1", "send AllCharactersPopUp(Clone) AnimEventModalYearBookOutFinished", "wait 0.1");
        Assert.False(Get<IModalityManager>().IsModalPresent);
        Assert.Empty(Engine.Errors);
    }
}
