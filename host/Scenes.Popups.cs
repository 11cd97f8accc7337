/*
 * Builds the map's popup prefabs in code. Each Prefab call pairs a resource path with a factory
 * that creates a root, adds the popup's view component and fills the view's fields with named
 * children. Buttons are wired to view methods by name, so a handler that does not match its string
 * fails only when clicked. The factories build the settings popup, the connect prompt, two
 * close-only panels and the yearbook popup, plus the yearbook tile, which is returned as a
 * component rather than a GameObject.
 */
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
            var go = PopupRoot("SettingsPopup");
            var view = go.AddComponent<ModalPopupSettings>();
            // The sound and music buttons' own images become the toggle backgrounds, and each
            // button gets an Icon child whose Image the view holds separately.
            view.soundButtonBg = UIButton(go, "SettingsSound", view, "OnSoundToggleButton").image;
            view.musicButtonBg = UIButton(go, "SettingsMusic", view, "OnMusicToggleButton").image;
            view.soundButtonIcon = Child(view.soundButtonBg.gameObject, "Icon").AddComponent<Image>();
            view.musicButtonIcon = Child(view.musicButtonBg.gameObject, "Icon").AddComponent<Image>();
            view.fbButton = UIButton(go, "SettingsFacebook", view, "OnClickHandlerFb");
            view.FacebookImage = view.fbButton.image;
            // The social-network checkmark, the sign-in check and the leaderboard/achievements
            // panel all start hidden here, so nothing shows them unless the view does at run time.
            view.fbCheckmark = Child(view.fbButton.gameObject, "FacebookCheck");
            view.fbCheckmark.SetActive(false);
            // One sign-in button fills four fields: its GameObject, its background image, the
            // Image of an Icon child and a SignInCheck child.
            var play = UIButton(go, "SettingsSignIn", view, "OnClickHandlerGooglePlay");
            view.GooglePlayButton = play.gameObject;
            view.GameCenterBackgroundImage = play.image;
            view.gameCentarIcon = Child(play.gameObject, "Icon").AddComponent<Image>();
            view.GooglePlayCheck = Child(play.gameObject, "SignInCheck");
            view.GooglePlayCheck.SetActive(false);
            view.googlePlayPanel = Child(go, "GooglePlayPanel");
            // Leaderboard and achievements buttons sit under GooglePlayPanel, so hiding the panel
            // on the next lines hides both at once.
            UIButton(view.googlePlayPanel, "SettingsLeaderboard", view, "OnClickHandlerLeaderboard");
            UIButton(view.googlePlayPanel, "SettingsAchievements", view, "OnClickHandlerAchievement");
            view.googlePlayPanel.SetActive(false);
            view.RestorePurchasesButton = UIButton(go, "SettingsRestore", view, "OnClickHandlerRestorePurchase").gameObject;
            UIButton(go, "SettingsReplayIntro", view, "OnClickReplayButton");
            UIButton(go, "SettingsDailyReward", view, "OnClickHandlerDailyReward");
            UIButton(go, "SettingsCredits", view, "OnCreditsButtonCliced");
            UIButton(go, "SettingsPolicy", view, "onPolicyButtonClick");
            UIButton(go, "SettingsClose", view, "OnClickHandlerClose");
            view.connectLabel = Child(go, "ConnectLabel").AddComponent<Text>();
            view.versionLabel = Child(go, "VersionLabel").AddComponent<Text>();
            return go;
        });
        Prefab("Prefabs/Popup/Map/PromptPopup", () =>
        {
            var go = PopupRoot("PromptPopup");
            var view = go.AddComponent<ModalPromptPopup>();
            UIButton(go, "PromptConnect", view, "OnClickConnect");
            UIButton(go, "PromptClose", view, "OnClickClose");
            return go;
        });
        foreach (var name in new[] { "CreditsPanel", "DailyRewardPopUp" })
        {
            // The factory runs after the loop step, so the current name is held in popup for the
            // lambda. The close button is named after it, for example CreditsPanelClose.
            string popup = name;
            Prefab("Prefabs/Popup/Map/" + popup, () =>
            {
                var go = PopupRoot(popup);
                // These two panels have no view type of their own. A plain AppModalView is added,
                // and its Close method is the close button's target.
                UIButton(go, popup + "Close", go.AddComponent<AppModalView>(), "Close");
                return go;
            });
        }

        Prefab("Prefabs/Popup/Map/AllCharactersPopUp", () =>
        {
            var go = PopupRoot("AllCharactersPopUp");
            var view = go.AddComponent<ModalAllCharactersPopUp>();
            view.itemContainer = Child(go, "SelectedCharacter");
            view.titleContainer = Child(go, "CharacterTitle").AddComponent<Text>();
            view.desriptionContainer = Child(go, "CharacterDescription").AddComponent<Text>();
            view.patronButton = UIButton(go, "YearbookClientsTab", view, "OnClickTabStudents");
            view.watcherButton = UIButton(go, "YearbookBossesTab", view, "OnClickTabTeachers");
            view.atributButton = UIButton(go, "YearbookHairstylesTab", view, "OnClickTabAtributs");
            // ScrollView also serves as the grid panel. Its ListOfItems child holds the template
            // child named item.
            view.scrollView = Child(go, "ScrollView");
            view.scrollView.AddComponent<ScrollRect>();
            view.scrollGridPanel = view.scrollView;
            view.listOfItemsObj = Child(view.scrollView, "ListOfItems");
            view.itemTamplate = Child(view.listOfItemsObj, "item");
            UIButton(go, "YearbookClose", view, "OnClickClose");
            return go;
        });
        Prefab("Prefabs/Popup/Map/YearbookItem", () =>
        {
            // Unlike the popups, the tile starts from a bare GameObject and gets its
            // RectTransform, Image and Button added directly, without PopupRoot.
            var go = new GameObject("YearbookItem");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var tile = go.AddComponent<AllCharactersProperty>();
            // The highlight, icon and lock each live in their own Image child, all held by the
            // tile.
            tile.selectHighlight = Child(go, "SelectHighlight").AddComponent<Image>();
            tile.IconImgHolder = Child(go, "Icon").AddComponent<Image>();
            tile.UnlockImgHolder = Child(go, "LockedIcon").AddComponent<Image>();
            // Loaded as its AllCharactersProperty, as Resources.Load(path, type) gives a prefab's component.
            return tile;
        });
    }
}
