/*
 * Builds the map scene, the map-model scene and every map prefab. MapScene gives MapUI a scroll
 * with its content, a list of ten hill prefabs loaded from the paths MapPrefabs registers, the
 * pin, a daily-reward manager and the HUD. It also builds a tutorial pointed at the HUD's holders
 * and buttons. MapUIScene then links a model copier to that MapUI's content rect. Each hill prefab
 * comes from MapHill, which stacks ten stations made by MapStation and, on odd hills, a gate. The
 * other prefabs are popups, each a PopupRoot plus a view whose buttons are bound by handler name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map: "Map" holds the camera and MapUI with its scroll of hills (two a door, ten stations a hill, a gate after level 10 of each door),
/// the pin, the HUD and the map tutorial; "MapUI" adds the map model that follows the scroll. Map popups: pre-level, gate, gift-box unlock, select hero,
/// character selection and the plain notices MapUI opens.
/// </summary>
public static partial class Scenes
{
    /// <summary>The whole map (MatchEndedCommand reloads "Map" alone): camera, MapUI with its scroll, pin, HUD and tutorial.</summary>
    static partial void MapScene()
    {
        var camera = new GameObject("MapCamera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().orthographicSize = 5;
        var root = new GameObject("MapUI");
        root.AddComponent<RectTransform>();
        var map = root.AddComponent<MapUI>();
        root.AddComponent<MapPrompts>();

        var scroll = Child(root, "MapScroll");
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(1536, 2048);
        map.scrollRect = scroll.AddComponent<ScrollRect>();
        var content = Child(scroll, "MapContent");
        map.mapRect = (RectTransform)content.transform;
        // The content is 4547 high, one door's two hills, against the scroll's 2048, so it can
        // scroll vertically by 4547 - 2048 = 2499.
        map.mapRect.sizeDelta = new Vector2(1536, 4547);
        map.scrollRect.content = map.mapRect;
        // The model parent is the content object itself, so anything placed under it moves with
        // the scroll.
        map.mapModelParent = content;

        map.mapPrefabs = new List<GameObject>();
        // The paths match the ones MapPrefabs registers, Hill1 to Hill10, and the list keeps that
        // order, so index 0 is hill 1.
        for (int i = 1; i <= 10; i++) map.mapPrefabs.Add((GameObject)Resources.Load("Prefabs/Map/Hill" + i));
        map.gateIndexes = new[] { 10 };
        map.gateRequirements = new[] { 25 };
        map.starsEffectMapPrefab = (GameObject)Resources.Load("Prefabs/Map/StarsEffect");

        map.mapPinPointer = Child(content, "MapPin");
        // Both character pins are children of MapPin, so moving the pin moves them.
        map.tomPinPointer = Child(map.mapPinPointer, "TomPin");
        map.tammyPinPointer = Child(map.mapPinPointer, "TammyPin");
        map.manager = new GameObject("MapManager");
        map.manager.AddComponent<TabTale.DailyRewardManager>();

        var images = new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>();
        images.shopImages = new List<Image>();
        images.returnPoint = Child(images.gameObject, "ReturnPoint");
        foreach (var name in new[] { "icon_summon_tom" }) // named as the items' images that ItemServices.SetImageOnItemHolder looks up
            Child(images.gameObject, name).AddComponent<Image>().sprite = Art(name);

        // The HUD: the buttons MapUI shows as they unlock, its debug buttons and the daily video.
        var hud = map.hud = Child(root, "Hud");
        var shopHolder = Child(hud, "ShopHolder");
        var shop = UIButton(shopHolder, "ShopButton", map, "OnClickHandlerShop");
        Child(shopHolder, "CallToActionMark").AddComponent<CallToActionMarkerController>();
        var meHolder = Child(hud, "MeHolder");
        var me = UIButton(meHolder, "MeButton", map, "OnClickHandlerGarfield");
        Child(meHolder, "CallToActionMark");
        map.meButtonIcone = me.image;
        var yearbook = UIButton(hud, "YearbookButton", map, "OnClickHandlerYearBook");
        var messages = UIButton(hud, "MessageButton", map, "OnClickHandlerMessage");
        var corridor = UIButton(hud, "CorridorButton", map, "OnClickHandlerBackOnCorridor");
        UIButton(hud, "SettingsButton", map, "OnClickHandlerSettings");
        map.getMoneyButton = UIButton(hud, "VideoButton", map, "OnClickHandlerWatchRewardVideo").gameObject;
        // As in the corridor HUD, shop and character selection are flagged hasParent because their
        // buttons sit in holders next to a call-to-action mark. The fifth entry here is the
        // corridor button.
        map.hudButtons = new List<UIMap.UIMapButtonPair>
        {
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.SHOP, button = shop, hasParent = true },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.CHARACTER_SELECTION, button = me, hasParent = true },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.YEARBOOK, button = yearbook },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.MESSAGE, button = messages },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.HOME_GO_TO_CORRIDOR, button = corridor },
        };
        // MapUI receives the shop and character-selection holders rather than their buttons, and
        // the yearbook button's object as CatalogButton.
        map.ShopButton = shopHolder;
        map.MeButton = meHolder;
        map.CatalogButton = yearbook.gameObject;
        var win = UIButton(hud, "WinDebugButton", map, "OnClickHandlerWinDebug");
        Child(win.gameObject, "Label").AddComponent<Text>().text = "Win";
        map.winDebugButtonImage = win.image;
        // This button calls the same handler as CorridorButton.
        map.backToCorridorDebugButton = UIButton(hud, "CorridorDebugButton", map, "OnClickHandlerBackOnCorridor").gameObject;
        map.spendHeartDebugButton = UIButton(hud, "SpendHeartButton", map, "OnClickHandlerDebugSpendHeart").gameObject;
        map.maxheartsDebugButton = UIButton(hud, "MaxHeartsButton", map, "OnClickHandlerDebugMaxHearts").gameObject;
        map.askForLifeDebugButton = UIButton(hud, "NextLevelDebugButton", map, "OnClickHandlerGoToNextLevel").gameObject;

        // The map tutorial: balloon, hand and arrows, pointed at the HUD buttons.
        var tutorialGo = Child(root, "TutorialMap");
        var tutorial = map.tutorialMap = tutorialGo.AddComponent<TutorialMapUI>();
        tutorialGo.AddComponent<PopupAnimEvents>();
        tutorial.ShopButton = shopHolder;
        tutorial.MeButton = meHolder;
        tutorial.GoToCorridorButton = corridor.gameObject;
        // Find searches only hud's direct children, so this needs the SettingsButton created above
        // and must stay after the HUD is built.
        tutorial.SettingsButton = hud.transform.Find("SettingsButton").gameObject;
        tutorial.MessageButton = messages.gameObject;
        tutorial.RemovePopupButton = UIButton(tutorialGo, "TutorialCloseButton", tutorial, "OnClickHandlerRemovePopup").gameObject;
        tutorial.tutorialDarkOverlay = Child(tutorialGo, "TutorialDarkOverlay");
        tutorial.RemovePopupButton.SetActive(false); // both shown with a tutorial message
        tutorial.tutorialDarkOverlay.SetActive(false);
        var balloon = Child(tutorialGo, "Baloon");
        tutorial.tutorialBaloon = balloon.AddComponent<TutorialBaloon>();
        // Both fields hold one Text component: tutorialBaloon.text and baloonText are the same
        // object.
        tutorial.baloonText = tutorial.tutorialBaloon.text = Child(balloon, "BaloonText").AddComponent<Text>();
        tutorial.tutorialHand = Child(tutorialGo, "TutorialHand");
        tutorial.tutorialArrowShop = Child(tutorialGo, "ArrowShop");
        tutorial.tutorialArrowEvents = Child(tutorialGo, "ArrowEvents");
        tutorial.tutorialArrowLifes = Child(tutorialGo, "ArrowLifes");
        // The hand and the three arrows are handled alike: each adds its Pulsar to
        // allTutorialosArrows.
        foreach (var pointer in new[] { tutorial.tutorialHand, tutorial.tutorialArrowShop, tutorial.tutorialArrowEvents, tutorial.tutorialArrowLifes })
        {
            tutorial.allTutorialosArrows.Add(pointer.AddComponent<Pulsar>());
            pointer.SetActive(false); // its pulse shows it
        }
        tutorial.shopTutorialPosHolder = Child(tutorialGo, "ShopTutorialPos");
        tutorial.characterSelTutorialPosHolder = Child(tutorialGo, "CharacterSelTutorialPos");
        tutorial.goToCorridorTutorialPosHolder = Child(tutorialGo, "GoToCorridorTutorialPos");
        // The list keeps the order shop, character selection, go to corridor.
        tutorial.tutorialPostionHolders = new List<Transform> { tutorial.shopTutorialPosHolder.transform, tutorial.characterSelTutorialPosHolder.transform, tutorial.goToCorridorTutorialPosHolder.transform };
    }

    /// <summary>The map model that follows the map's scroll.</summary>
    static partial void MapUIScene()
    {
        var copier = new GameObject("MapModel").AddComponent<MapModelScrollCopier>();
        // FindObjectOfType returns null when no MapUI exists. The copier is then left with
        // scrollMapRect unset, so the link only forms when MapScene's objects are present.
        var map = Object.FindObjectOfType<MapUI>();
        if (map != null) copier.scrollMapRect = map.mapRect;
    }

    /// <summary>A hill of ten stations, levels first..first+9 of the map; the first hill of a door ends with its gate.</summary>
    static GameObject MapHill(int hill)
    {
        var go = new GameObject("Hill" + hill);
        go.AddComponent<RectTransform>();
        var element = go.AddComponent<MapPrefabElement>();
        element.height = hill % 2 == 1 ? 2000 : 2547; // a door's two hills fill MapUI's map height of 4547
        element.levels = new List<LevelStation>();
        // For hill 3, first is 21, so the hill holds Level21 to Level30 at height 2000. Hill 4
        // holds Level31 to Level40 at height 2547.
        int first = (hill - 1) * 10 + 1;
        for (int s = 0; s < 10; s++)
            element.levels.Add(MapStation(go, "Level" + (first + s), s));
        if (hill % 2 == 1)
        {
            // The gate number uses integer division: hills 1, 3 and 5 give Gate1, Gate2 and Gate3,
            // each placed at step 10 after the ten levels.
            var gate = MapStation(go, "Gate" + (hill + 1) / 2, 10);
            gate.isGate = true;
            element.levels.Add(gate);
        }
        return go;
    }

    static LevelStation MapStation(GameObject hill, string name, int step)
    {
        var go = Child(hill, name);
        // Stations zigzag: even steps sit at x -300 and odd steps at 300, rising 210 per step from
        // y 100, so step 3 lands at (300, 730). offsetMin repeats that y, and its cast requires
        // the station's transform to be a RectTransform.
        go.transform.localPosition = new Vector3(step % 2 == 0 ? -300 : 300, 100 + step * 210, 0);
        ((RectTransform)go.transform).offsetMin = new Vector2(0, 100 + step * 210);
        var station = go.AddComponent<LevelStation>();
        station.unlockGiftGroupId = string.Empty; // a serialized string field loads as ""
        // The button is a child named after the station, such as Level21Button, and its click
        // calls the station's pre-level handler.
        station.button = UIButton(go, name + "Button", station, "OnClickHandlerShowPreLevelPopup");
        Child(go, "LevelButton");
        station.buttonText = Child(go, "Number").AddComponent<Text>();
        station.stars = Child(go, "Stars");
        // The three star images live under one Stars object, so that object groups all of them.
        station.star1 = Child(station.stars, "Star1").AddComponent<Image>();
        station.star2 = Child(station.stars, "Star2").AddComponent<Image>();
        station.star3 = Child(station.stars, "Star3").AddComponent<Image>();
        station.InnerImage = Child(go, "Inner").AddComponent<Image>();
        station.unlockGiftBoxSpawnPoint = Child(go, "GiftSpawn");
        return station;
    }

    static partial void MapPrefabs()
    {
        for (int i = 1; i <= 10; i++)
        {
            // The copy gives each factory its own hill number. A for-loop variable is shared
            // across iterations, so capturing i would make every factory see 11 when it runs after
            // the loop.
            int hill = i;
            Prefab("Prefabs/Map/Hill" + hill, () => MapHill(hill));
        }
        Prefab("Prefabs/Map/StarsEffect", () =>
        {
            var go = new GameObject("StarsEffect");
            // The effect holds three particle systems, Stars1 to Stars3.
            for (int i = 1; i <= 3; i++) Child(go, "Stars" + i, false).AddComponent<ParticleSystem>();
            return go;
        });
        Prefab("Prefabs/UnlockGiftBox", () =>
        {
            var go = new GameObject("UnlockGiftBox");
            go.AddComponent<Image>().sprite = Art("GiftBox");
            go.AddComponent<Button>();
            Child(go, "Glow");
            return go;
        });
        Prefab("Prefabs/GraduatingCapBox", () =>
        {
            var go = new GameObject("GraduatingCapBox");
            go.AddComponent<Image>().sprite = Art("GraduationCap");
            return go;
        });

        Prefab("Prefabs/Popup/Map/PreLevelPopup", () =>
        {
            var go = PopupRoot("PreLevelPopup");
            var view = go.AddComponent<ModalPopupPreLevel>();
            // view.animator is whatever Animator sits on the root, and GetComponent gives null
            // when there is none.
            view.animator = go.GetComponent<Animator>();
            var goal = Child(go, "GoalArea");
            view.goalScore = Child(goal, "GoalScore").AddComponent<Text>();
            view.title = Child(go, "Title").AddComponent<Text>();
            view.gradeText = Child(go, "Grade").AddComponent<Text>();
            view.objective1Text = Child(go, "Objective").AddComponent<Text>();
            view.star1 = Child(go, "Star1").AddComponent<Image>();
            view.star2 = Child(go, "Star2").AddComponent<Image>();
            view.star3 = Child(go, "Star3").AddComponent<Image>();
            view.Hard = Child(go, "Hard");
            view.Medium = Child(go, "Medium");
            view.Hard.SetActive(false); // one badge shows at a time
            view.startButton = UIButton(go, "StartButton", view, "OnClickHandlerStart");
            view.closeButton = UIButton(go, "CloseButton", view, "OnClickHandlerClosePreLevel");
            // Start and close begin non-interactable, so neither button responds until something
            // sets interactable again.
            view.startButton.interactable = view.closeButton.interactable = false;
            view.levelFriendsLeaderboardView = Child(go, "Leaderboard").AddComponent<LevelFriendsLeaderboardView>();
            view.notConnectedPart = Child(go, "NotConnected").AddComponent<NotConnectedPart>();
            // bottomPart is the leaderboard's own transform, and the cast requires it to be a
            // RectTransform.
            view.bottomPart = (RectTransform)view.levelFriendsLeaderboardView.transform;
            return go;
        });
        Prefab("Prefabs/Popup/Map/GatesListView", () =>
        {
            var go = PopupRoot("GatesListView");
            var view = go.AddComponent<ModalPopupGate>();
            view.stars = Child(go, "GateStars").AddComponent<Text>();
            view.price = Child(go, "GatePrice").AddComponent<Text>();
            view.buyButton = UIButton(go, "GateBuyButton", view, "OnClickUnlockWithCurrency");
            UIButton(go, "GateCloseButton", view, "OnClickClose");
            return go;
        });
        Prefab("Prefabs/Popup/Map/UnlockPopup", () =>
        {
            var go = PopupRoot("UnlockPopup");
            var view = go.AddComponent<ModalPopupUnlockGift>();
            view.itemName = Child(go, "UnlockItemName").AddComponent<Text>();
            UIButton(go, "UnlockCloseButton", view, "OnClickClose");
            return go;
        });
        Prefab("Prefabs/Popup/Map/SelectHeroPopup", () =>
        {
            var go = PopupRoot("SelectHeroPopup");
            var view = go.AddComponent<ModalPopupSelectHero>();
            UIButton(go, "SelectTomButton", view, "OnClickTom");
            UIButton(go, "SelectTammyButton", view, "OnClickTammy");
            return go;
        });
        Prefab("Prefabs/Popup/Map/CharacterSelectionPopup", () =>
        {
            var go = PopupRoot("CharacterSelectionPopup");
            var view = go.AddComponent<ModalPopupCharacterSelection>();
            UIButton(go, "TomButton", view, "OnClickTom");
            UIButton(go, "TammyButton", view, "OnClickTammy");
            UIButton(go, "CharacterCloseButton", view, "OnClickClose");
            return go;
        });
        Prefab("Prefabs/Popup/Map/RateUsPopUp", () =>
        {
            var go = PopupRoot("RateUsPopUp");
            var view = go.AddComponent<ModalPopupRateUs>();
            UIButton(go, "RateUsRate", view, "OnClickRate");
            UIButton(go, "RateUsLater", view, "OnClickLater");
            return go;
        });
        // Kept in the map's pool only (the shop itself is the "Shop" window).
        Prefab("Prefabs/Popup/Map/Shop", () => PopupRoot("Shop"));
        Prefab("Prefabs/Facebook/ModalFacebookPermissionPopup", () => PopupRoot("ModalFacebookPermissionPopup"));
        // Plain notices MapUI opens; their close is the modal's own, or the answer that ends them.
        foreach (var name in new[] { "MessagePopup", "RewardNotificationPopup", "NotificationMaxEnergyPopup", "RestoringPurchasesPopup", "QuitAppPopup", "Empty", "GetMoreLivesPopup" })
        {
            // The copy fixes this factory's name, which sets the prefab path, the root's name, the
            // close button's name (for example QuitAppPopupClose) and which extra closer, if any,
            // is added.
            string popup = name;
            Prefab("Prefabs/Popup/Map/" + popup, () =>
            {
                var go = PopupRoot(popup);
                var modal = go.AddComponent<TabTale.AppModalView>();
                // The close button calls Close on this popup's own AppModalView.
                UIButton(go, popup + "Close", modal, "Close");
                // Of the seven notices, only these two get an extra closer component.
                if (popup == "RestoringPurchasesPopup") go.AddComponent<RestoringPurchasesCloser>();
                if (popup == "Empty") go.AddComponent<EmptyModalCloser>();
                return go;
            });
        }
        // The GUI manager's "Level" window, which a station opens after the Z key (LevelStation): its number text.
        Prefab("Prefabs/Windows/Level", () => new GameObject("Level").AddComponent<LevelWindow>().gameObject);
    }
}
