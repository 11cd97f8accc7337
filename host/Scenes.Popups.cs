using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's own popups: settings (sound, music, Facebook, sign-in, leaderboard, achievements,
/// intro, daily reward, credits, privacy link, restore, close), the Facebook prompt, the credits
/// and daily-reward panels it opens, and the yearbook with its tile.
/// </summary>
public static partial class Scenes
{
    static partial void PopupPrefabs()
    {
        Prefab("Prefabs/Popup/Map/SettingsPopup", () =>
        {
            var go = HudPopup("SettingsPopup");
            var view = go.AddComponent<ModalPopupSettings>();
            view.soundButtonBg = PopupButton(go, "SettingsSound", view, "OnSoundToggleButton").image;
            view.musicButtonBg = PopupButton(go, "SettingsMusic", view, "OnMusicToggleButton").image;
            view.soundButtonIcon = PopupChild(view.soundButtonBg.gameObject, "Icon").AddComponent<Image>();
            view.musicButtonIcon = PopupChild(view.musicButtonBg.gameObject, "Icon").AddComponent<Image>();
            view.fbButton = PopupButton(go, "SettingsFacebook", view, "OnClickHandlerFb");
            view.FacebookImage = view.fbButton.image;
            view.fbCheckmark = PopupChild(view.fbButton.gameObject, "FacebookCheck");
            view.fbCheckmark.SetActive(false);
            var play = PopupButton(go, "SettingsSignIn", view, "OnClickHandlerGooglePlay");
            view.GooglePlayButton = play.gameObject;
            view.GameCenterBackgroundImage = play.image;
            view.gameCentarIcon = PopupChild(play.gameObject, "Icon").AddComponent<Image>();
            view.GooglePlayCheck = PopupChild(play.gameObject, "SignInCheck");
            view.GooglePlayCheck.SetActive(false);
            view.googlePlayPanel = PopupChild(go, "GooglePlayPanel");
            PopupButton(view.googlePlayPanel, "SettingsLeaderboard", view, "OnClickHandlerLeaderboard");
            PopupButton(view.googlePlayPanel, "SettingsAchievements", view, "OnClickHandlerAchievement");
            view.googlePlayPanel.SetActive(false);
            view.RestorePurchasesButton = PopupButton(go, "SettingsRestore", view, "OnClickHandlerRestorePurchase").gameObject;
            PopupButton(go, "SettingsReplayIntro", view, "OnClickReplayButton");
            PopupButton(go, "SettingsDailyReward", view, "OnClickHandlerDailyReward");
            PopupButton(go, "SettingsCredits", view, "OnCreditsButtonCliced");
            PopupButton(go, "SettingsPolicy", view, "onPolicyButtonClick");
            PopupButton(go, "SettingsClose", view, "OnClickHandlerClose");
            view.connectLabel = PopupChild(go, "ConnectLabel").AddComponent<Text>();
            view.versionLabel = PopupChild(go, "VersionLabel").AddComponent<Text>();
            return go;
        });
        Prefab("Prefabs/Popup/Map/PromptPopup", () =>
        {
            var go = HudPopup("PromptPopup");
            var view = go.AddComponent<ModalPromptPopup>();
            PopupButton(go, "PromptConnect", view, "OnClickConnect");
            PopupButton(go, "PromptClose", view, "OnClickClose");
            return go;
        });
        foreach (var name in new[] { "CreditsPanel", "DailyRewardPopUp" })
        {
            string popup = name;
            Prefab("Prefabs/Popup/Map/" + popup, () =>
            {
                var go = HudPopup(popup);
                PopupButton(go, popup + "Close", go.AddComponent<AppModalView>(), "Close");
                return go;
            });
        }

        Prefab("Prefabs/Popup/Map/AllCharactersPopUp", () =>
        {
            var go = HudPopup("AllCharactersPopUp");
            var view = go.AddComponent<ModalAllCharactersPopUp>();
            view.itemContainer = PopupChild(go, "SelectedCharacter");
            view.titleContainer = PopupChild(go, "CharacterTitle").AddComponent<Text>();
            view.desriptionContainer = PopupChild(go, "CharacterDescription").AddComponent<Text>();
            view.patronButton = PopupButton(go, "YearbookClientsTab", view, "OnClickTabStudents");
            view.watcherButton = PopupButton(go, "YearbookBossesTab", view, "OnClickTabTeachers");
            view.atributButton = PopupButton(go, "YearbookHairstylesTab", view, "OnClickTabAtributs");
            view.scrollView = PopupChild(go, "ScrollView");
            view.scrollView.AddComponent<ScrollRect>();
            view.scrollGridPanel = view.scrollView;
            view.listOfItemsObj = PopupChild(view.scrollView, "ListOfItems");
            view.itemTamplate = PopupChild(view.listOfItemsObj, "item");
            PopupButton(go, "YearbookClose", view, "OnClickClose");
            return go;
        });
        Prefab("Prefabs/Popup/Map/YearbookItem", () =>
        {
            var go = new GameObject("YearbookItem");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var tile = go.AddComponent<AllCharactersProperty>();
            tile.selectHighlight = PopupChild(go, "SelectHighlight").AddComponent<Image>();
            tile.IconImgHolder = PopupChild(go, "Icon").AddComponent<Image>();
            tile.UnlockImgHolder = PopupChild(go, "LockedIcon").AddComponent<Image>();
            // Loaded as its AllCharactersProperty, as Resources.Load(path, type) gives a prefab's component.
            return tile;
        });
    }

    static GameObject PopupChild(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A button whose click calls the method by name on the view, as its inspector entry does.</summary>
    static Button PopupButton(GameObject parent, string name, MonoBehaviour target, string method)
    {
        var go = PopupChild(parent, name);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        var click = go.AddComponent<PopupClick>();
        click.target = target;
        click.method = method;
        return b;
    }

    public class PopupClick : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        public string argument;

        void Awake() { GetComponent<Button>().onClick.AddListener(() => Engine.Call(target, method, argument == null ? new object[0] : new object[] { argument })); }
    }

    /// <summary>Gives a scene's or prefab's button the onClick entry its view expects: a method by name, with its string argument if any.</summary>
    static void OnClick(Component button, MonoBehaviour target, string method, string argument = null)
    {
        var click = button.gameObject.AddComponent<PopupClick>();
        click.target = target;
        click.method = method;
        click.argument = argument;
    }

    /// <summary>A popup's root: its Animator (triggers kept) and its animation events.</summary>
    static GameObject HudPopup(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Animator>();
        go.AddComponent<PopupAnimEvents>();
        return go;
    }
}
