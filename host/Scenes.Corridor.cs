/*
 * Builds the corridor's scene, its UI scene and its prefabs, and picks one of two corridor layouts
 * when the scene is built. CorridorScene first creates the parts both layouts share: the camera,
 * the taxi with its wheel, the paper trigger and the street sound sources. It then branches once
 * on CorridorView. One branch adds CorridorController with a room per entry of CorridorDoors. The
 * other adds DoorsController with the layers Layer makes. CorridorUIScene puts UIMap and
 * TutorialMapUI on one root, and CorridorPrefabs registers a factory per CorridorDoors name, so
 * the rooms and the door prefabs come from the same list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The corridor: "Corridor" holds the main camera with the corridor view, the parallax layers, the
/// taxi and the papers; "CorridorUI" holds the HUD (UIMap with its arrows, buttons and the
/// corridor tutorial). The doors view (DoorsController: door prefabs, without a lock as its code
/// shows none, and the unlock popup) is the default; CORRIDOR_VIEW=rooms lays out the rooms view
/// (CorridorController: five rooms along x with their locks, inertia scrolling, parallax layers,
/// papers) instead.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Read once, when the class's static fields are initialized. It is null when the variable is
    /// unset, and only the exact, case-sensitive value "rooms" takes the rooms branch, so every
    /// other value gives the doors view.
    /// </summary>
    public static string CorridorView = System.Environment.GetEnvironmentVariable("CORRIDOR_VIEW");

    /// <summary>
    /// Order matters in the rooms view: room i sits at x = i * 7, so Biology is at 0, Math at 21
    /// and Art at 28.
    /// </summary>
    static readonly string[] CorridorDoors = { "Biology", "History", "Chemistry", "Math", "Art" };

    static partial void CorridorScene()
    {
        var camera = new GameObject("MainCamera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        var cam = camera.AddComponent<Camera>();
        cam.orthographicSize = 5;
        new GameObject("SoundManagerPlayer");

        var background = new GameObject("Background");
        background.AddComponent<MeshRenderer>();
        var taxi = new GameObject("Taxi");
        taxi.transform.position = new Vector3(-10, -3, 1);
        var taxiView = taxi.AddComponent<TaxiController>();
        // The taxi starts at x = -10 with EndX 40, which lies past Art's room at x = 28.
        taxiView.EndX = 40;
        taxiView.TaxiAudioSource = taxi.AddComponent<AudioSource>();
        var wheel = Child(taxi, "Wheel", false);
        wheel.transform.localPosition = new Vector3(0, -0.5f, 0);
        wheel.AddComponent<BoxCollider>();
        // The papers on the floor: a tap (rooms view) or the taxi's wheel driving through blows them.
        var paper = new GameObject("Paper");
        paper.transform.position = new Vector3(3, -4, -1);
        var paperBox = paper.AddComponent<BoxCollider>();
        // The trigger spans y -4.5 to -3.5 and, being 4 deep, z -3 to 1. That reaches the taxi's z
        // of 1 and the wheel, which sits at world y -3.5.
        paperBox.size = new Vector3(1, 1, 4);
        paperBox.isTrigger = true;
        paper.AddComponent<Animator>();
        paper.AddComponent<PapersController>();
        // The street's cars and birds, whose sound the settings' sound toggle starts and stops.
        new GameObject("Cars").AddComponent<CarsController>();
        new GameObject("Birds").AddComponent<BirdsController>();

        // The rooms branch returns early, so DoorsController and the ParallaxController layers are
        // only built in the doors view, and CorridorController's rooms and layers only here.
        if (CorridorView == "rooms")
        {
            var rooms = camera.AddComponent<CorridorController>();
            rooms.Camera = cam;
            var roomsParent = new GameObject("Rooms");
            for (int i = 0; i < CorridorDoors.Length; i++)
            {
                var room = new GameObject("Room_" + CorridorDoors[i]);
                // Parenting without keeping the world position and then setting the world position
                // still gives x = i * 7, because the Rooms parent sits at the origin.
                room.transform.SetParent(roomsParent.transform, false);
                room.transform.position = new Vector3(i * 7, 0, 0);
                room.AddComponent<BoxCollider>().size = new Vector3(4, 6, 1);
                room.AddComponent<UnlockDoorController>();
                rooms.RoomPositions.Add(room.transform);
            }
            // The three layers get the speeds 0.8, 0.5 and 0.2, and each ParallaxLayer receives
            // the Camera itself.
            rooms.CloudsLayer = Layer<ParallaxLayer>("Clouds", 0.8f, cam);
            rooms.SecondLayer = Layer<ParallaxLayer>("SecondLayer", 0.5f, cam);
            rooms.ThirdLayer = Layer<ParallaxLayer>("ThirdLayer", 0.2f, cam);
            return;
        }

        var doors = camera.AddComponent<DoorsController>();
        doors.DoorsParent = new GameObject("Doors").transform;
        doors.Background = background.transform;
        // The doors view has only two layers, and each ParallaxController gets the camera's
        // transform as Target rather than the Camera.
        Layer<ParallaxController>("Clouds", 0.8f, cam);
        Layer<ParallaxController>("SecondLayer", 0.5f, cam);
    }

    /// <summary>
    /// Creates a named object at (0, 2, 5) and sets it up by its runtime type. A ParallaxLayer gets
    /// the speed and the camera, and a ParallaxController gets the speed and the camera's
    /// transform. Any other T is returned with no setup.
    /// </summary>
    static T Layer<T>(string name, float speed, Camera cam) where T : MonoBehaviour
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(0, 2, 5);
        var layer = go.AddComponent<T>();
        if (layer is ParallaxLayer l) { l.ParallaxSpeed = speed; l.Camera = cam; }
        if (layer is ParallaxController c) { c.ParallaxSpeed = speed; c.Target = cam.transform; }
        return layer;
    }

    static partial void CorridorUIScene()
    {
        var root = new GameObject("CorridorUI");
        root.AddComponent<RectTransform>();
        var ui = root.AddComponent<UIMap>();
        var tutorial = root.AddComponent<TutorialMapUI>();
        var hud = ui.UIRoot = Child(root, "UIRoot");

        ui.LeftCorridorArrowButton = UIButton(hud, "LeftArrow", ui, "OnClickHandlerLeftCorridorArrow");
        ui.RightCorridorArrowButton = UIButton(hud, "RightArrow", ui, "OnClickHandlerRightCorridorArrow");
        var shopHolder = Child(hud, "ShopHolder");
        var shop = UIButton(shopHolder, "ShopButton", ui, "OnClickHandlerShop");
        Child(shopHolder, "CallToActionMark").AddComponent<CallToActionMarkerController>();
        var meHolder = Child(hud, "MeHolder");
        var me = UIButton(meHolder, "MeButton", ui, "OnClickHandlerGarfield");
        Child(meHolder, "CallToActionMark");
        ui.meButtonIcone = me.image;
        ui.tom = Art("tom");
        ui.tammy = Art("tammy");
        var yearbook = UIButton(hud, "YearbookButton", ui, "OnClickHandlerYearBook");
        var messages = UIButton(hud, "MessageButton", ui, "OnClickHandlerMessage");
        var events = UIButton(hud, "EventsButton", ui, "OnClickHandlerEvents");
        UIButton(hud, "SettingsButton", ui, "OnClickHandlerSettings");
        UIButton(hud, "RestoreButton", ui, "RestorePurchase");
        // These two buttons, like settings and restore, get no entry in hudButtons.
        UIButton(hud, "MaxHeartsButton", ui, "OnClickHandlerDebugMaxHearts");
        UIButton(hud, "SpendHeartButton", ui, "OnClickHandlerDebugSpendHeart");
        // Shop and character selection are flagged hasParent because their buttons sit inside
        // holders next to a call-to-action mark; only the shop's mark carries a
        // CallToActionMarkerController.
        ui.hudButtons = new List<UIMap.UIMapButtonPair>
        {
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.SHOP, button = shop, hasParent = true },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.CHARACTER_SELECTION, button = me, hasParent = true },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.YEARBOOK, button = yearbook },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.MESSAGE, button = messages },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.EVENT, button = events },
        };

        // The corridor tutorial: its hand points at the first door, then at the next one.
        var tutorialGo = Child(hud, "TutorialMap");
        tutorial.tutorialHand = Child(tutorialGo, "TutorialHand");
        tutorial.allTutorialosArrows.Add(tutorial.tutorialHand.AddComponent<Pulsar>());
        tutorial.tutorialHand.SetActive(false); // its pulse shows it
        tutorial.tutorialDarkOverlay = Child(tutorialGo, "TutorialDarkOverlay");
        tutorial.tutorialDarkOverlay.SetActive(false); // shown with a tutorial message
        var first = Child(tutorialGo, "CorridorFirstTutorialPosHolder");
        // The holders sit at world x -200 and 200, and the list keeps them in that order: first
        // door, then next door.
        first.transform.position = new Vector3(-200, 0, 0);
        var next = Child(tutorialGo, "CorridorNextDoorPosHolder");
        next.transform.position = new Vector3(200, 0, 0);
        tutorial.tutorialPostionHolders = new List<Transform> { first.transform, next.transform };
    }

    static partial void CorridorPrefabs()
    {
        foreach (var name in CorridorDoors)
        {
            string door = name;
            // Each factory closes over its own door name, so the path and the object's name match.
            // For example, Prefabs/Corridor/Door_Math builds Door_Math with the same 4 x 6 x 1
            // collider the rooms view gives its rooms.
            Prefab("Prefabs/Corridor/Door_" + door, () =>
            {
                var go = new GameObject("Door_" + door);
                go.AddComponent<BoxCollider>().size = new Vector3(4, 6, 1);
                return go;
            });
        }
        Prefab("Prefabs/Popup/UnlockDoor", () =>
        {
            var go = PopupRoot("UnlockDoor");
            go.AddComponent<TabTale.AppModalView>();
            var view = go.AddComponent<ModalPopupUnlockDoor>();
            view.doorName = Child(go, "DoorName").AddComponent<Text>();
            view.capsCost = Child(go, "CapsCost").AddComponent<Text>();
            view.capsOwned = Child(go, "CapsOwned").AddComponent<Text>();
            view.price = Child(go, "Price").AddComponent<Text>();
            // Only the caps and buy buttons are kept on the view; the close button acts only
            // through its OnClickClose handler.
            view.capsButton = UIButton(go, "UnlockWithCapsButton", view, "OnClickUnlockWithCaps");
            view.buyButton = UIButton(go, "BuyDoorButton", view, "OnClickBuy");
            UIButton(go, "UnlockDoorClose", view, "OnClickClose");
            view.notEnoughCaps = Child(go, "NotEnoughCaps");
            Child(view.notEnoughCaps, "NotEnoughCapsText").AddComponent<Text>().text = "Not enough caps";
            // The notice and its fixed text start hidden under the popup root.
            view.notEnoughCaps.SetActive(false);
            return go;
        });
    }
}
