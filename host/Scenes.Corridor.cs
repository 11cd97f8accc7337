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
    public static string CorridorView = System.Environment.GetEnvironmentVariable("CORRIDOR_VIEW");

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
        taxiView.EndX = 40;
        taxiView.TaxiAudioSource = taxi.AddComponent<AudioSource>();
        var wheel = new GameObject("Wheel");
        wheel.transform.SetParent(taxi.transform, false);
        wheel.transform.localPosition = new Vector3(0, -0.5f, 0);
        wheel.AddComponent<BoxCollider>();
        // The papers on the floor: a tap (rooms view) or the taxi's wheel driving through blows them.
        var paper = new GameObject("Paper");
        paper.transform.position = new Vector3(3, -4, -1);
        var paperBox = paper.AddComponent<BoxCollider>();
        paperBox.size = new Vector3(1, 1, 4);
        paperBox.isTrigger = true;
        paper.AddComponent<Animator>();
        paper.AddComponent<PapersController>();
        // The street's cars and birds, whose sound the settings' sound toggle starts and stops.
        new GameObject("Cars").AddComponent<CarsController>();
        new GameObject("Birds").AddComponent<BirdsController>();

        if (CorridorView == "rooms")
        {
            var rooms = camera.AddComponent<CorridorController>();
            rooms.Camera = cam;
            var roomsParent = new GameObject("Rooms");
            for (int i = 0; i < CorridorDoors.Length; i++)
            {
                var room = new GameObject("Room_" + CorridorDoors[i]);
                room.transform.SetParent(roomsParent.transform, false);
                room.transform.position = new Vector3(i * 7, 0, 0);
                room.AddComponent<BoxCollider>().size = new Vector3(4, 6, 1);
                room.AddComponent<UnlockDoorController>();
                rooms.RoomPositions.Add(room.transform);
            }
            rooms.CloudsLayer = Layer<ParallaxLayer>("Clouds", 0.8f, cam);
            rooms.SecondLayer = Layer<ParallaxLayer>("SecondLayer", 0.5f, cam);
            rooms.ThirdLayer = Layer<ParallaxLayer>("ThirdLayer", 0.2f, cam);
            return;
        }

        var doors = camera.AddComponent<DoorsController>();
        doors.MaxSpeed = 2.5f; // an arrow moves a door in MaxSpeed - Speed = 0.5 s, as a swipe does
        doors.DoorsParent = new GameObject("Doors").transform;
        doors.Background = background.transform;
        Layer<ParallaxController>("Clouds", 0.8f, cam);
        Layer<ParallaxController>("SecondLayer", 0.5f, cam);
    }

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
        var hud = ui.UIRoot = CorridorChild(root, "UIRoot");

        ui.LeftCorridorArrowButton = CorridorButton(hud, "LeftArrow", ui, "OnClickHandlerLeftCorridorArrow");
        ui.RightCorridorArrowButton = CorridorButton(hud, "RightArrow", ui, "OnClickHandlerRightCorridorArrow");
        var shopHolder = CorridorChild(hud, "ShopHolder");
        var shop = CorridorButton(shopHolder, "ShopButton", ui, "OnClickHandlerShop");
        CorridorChild(shopHolder, "CallToActionMark").AddComponent<CallToActionMarkerController>();
        var meHolder = CorridorChild(hud, "MeHolder");
        var me = CorridorButton(meHolder, "MeButton", ui, "OnClickHandlerGarfield");
        CorridorChild(meHolder, "CallToActionMark");
        ui.meButtonIcone = me.image;
        ui.tom = CorridorArt("tom");
        ui.tammy = CorridorArt("tammy");
        var yearbook = CorridorButton(hud, "YearbookButton", ui, "OnClickHandlerYearBook");
        var messages = CorridorButton(hud, "MessageButton", ui, "OnClickHandlerMessage");
        var events = CorridorButton(hud, "EventsButton", ui, "OnClickHandlerEvents");
        CorridorButton(hud, "SettingsButton", ui, "OnClickHandlerSettings");
        CorridorButton(hud, "RestoreButton", ui, "RestorePurchase");
        CorridorButton(hud, "MaxHeartsButton", ui, "OnClickHandlerDebugMaxHearts");
        CorridorButton(hud, "SpendHeartButton", ui, "OnClickHandlerDebugSpendHeart");
        ui.hudButtons = new List<UIMap.UIMapButtonPair>
        {
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.SHOP, button = shop, hasParent = true },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.CHARACTER_SELECTION, button = me, hasParent = true },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.YEARBOOK, button = yearbook },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.MESSAGE, button = messages },
            new UIMap.UIMapButtonPair { enumValue = UIMap.UIMapButtons.EVENT, button = events },
        };

        // The corridor tutorial: its hand points at the first door, then at the next one.
        var tutorialGo = CorridorChild(hud, "TutorialMap");
        tutorial.tutorialHand = CorridorChild(tutorialGo, "TutorialHand");
        tutorial.allTutorialosArrows.Add(tutorial.tutorialHand.AddComponent<Pulsar>());
        tutorial.tutorialHand.SetActive(false); // its pulse shows it
        tutorial.tutorialDarkOverlay = CorridorChild(tutorialGo, "TutorialDarkOverlay");
        tutorial.tutorialDarkOverlay.SetActive(false); // shown with a tutorial message
        var first = CorridorChild(tutorialGo, "CorridorFirstTutorialPosHolder");
        first.transform.position = new Vector3(-200, 0, 0);
        var next = CorridorChild(tutorialGo, "CorridorNextDoorPosHolder");
        next.transform.position = new Vector3(200, 0, 0);
        tutorial.tutorialPostionHolders = new List<Transform> { first.transform, next.transform };
    }

    static partial void CorridorPrefabs()
    {
        foreach (var name in CorridorDoors)
        {
            string door = name;
            Prefab("Prefabs/Corridor/Door_" + door, () =>
            {
                var go = new GameObject("Door_" + door);
                go.AddComponent<BoxCollider>().size = new Vector3(4, 6, 1);
                return go;
            });
        }
        Prefab("Prefabs/Popup/UnlockDoor", () =>
        {
            var go = CorridorPopup("UnlockDoor");
            go.AddComponent<TabTale.AppModalView>();
            var view = go.AddComponent<ModalPopupUnlockDoor>();
            view.doorName = CorridorChild(go, "DoorName").AddComponent<Text>();
            view.capsCost = CorridorChild(go, "CapsCost").AddComponent<Text>();
            view.capsOwned = CorridorChild(go, "CapsOwned").AddComponent<Text>();
            view.price = CorridorChild(go, "Price").AddComponent<Text>();
            view.capsButton = CorridorButton(go, "UnlockWithCapsButton", view, "OnClickUnlockWithCaps");
            view.buyButton = CorridorButton(go, "BuyDoorButton", view, "OnClickBuy");
            CorridorButton(go, "UnlockDoorClose", view, "OnClickClose");
            view.notEnoughCaps = CorridorChild(go, "NotEnoughCaps");
            CorridorChild(view.notEnoughCaps, "NotEnoughCapsText").AddComponent<Text>().text = "Not enough caps";
            view.notEnoughCaps.SetActive(false);
            return go;
        });
    }

    static GameObject CorridorChild(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A button whose click calls the method by name on the view, as its inspector entry does.</summary>
    static Button CorridorButton(GameObject parent, string name, MonoBehaviour target, string method)
    {
        var go = CorridorChild(parent, name);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        var click = go.AddComponent<CorridorClick>();
        click.target = target;
        click.method = method;
        return b;
    }

    /// <summary>A button's persistent onClick entry: a method by name on a component.</summary>
    public class CorridorClick : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;

        void Awake() { GetComponent<Button>().onClick.AddListener(() => Engine.Call(target, method, new object[0])); }
    }

    static Sprite CorridorArt(string name) { return new Sprite { name = name }; }

    static GameObject CorridorPopup(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Animator>();
        go.AddComponent<PopupAnimEvents>();
        return go;
    }
}
