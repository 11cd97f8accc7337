/*
 * Builds the level's game scene and UI scene and registers the level's prefabs. GameScene places
 * the camera, the PolyNav area, five seats (two carrying pickups), the watcher with its beam and
 * the managers. It then creates Game last and assigns every one of them to it. GameUIScene looks
 * up that Game and binds the pause and summon buttons to it, so it depends on GameScene's objects
 * already existing. LevelPrefabs registers the two heroes, seven patron kinds, the emoticon state,
 * name-only prefabs and four level popups built from one pattern.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's scenes ("Game": seats, hero, patrons, watcher and the level core; "GameUI": the level
/// UI's animation events) and the level's prefabs.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Builds a touchable seat: a 2 x 2 BoxCollider2D on the TouchAreas layer, a sitting spot, a
    /// standup spot 1 unit below and one hot spot at (0.8, -0.8). All of these are children, so
    /// they move with the seat.
    /// </summary>
    static Seat LevelSeat(string name, Vector3 pos)
    {
        var go = new GameObject(name);
        go.transform.position = pos;
        go.layer = LayerMask.NameToLayer("TouchAreas");
        go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var seat = go.AddComponent<Seat>();
        seat.sittingSpot = Child<Transform>(go, "SittingSpot");
        seat.standupSpot = Child<Transform>(go, "StandupSpot");
        seat.standupSpot.localPosition = new Vector3(0, -1, 0);
        var hot = Child<Transform>(go, "HotSpot");
        hot.localPosition = new Vector3(0.8f, -0.8f, 0);
        seat.hotSpots.Add(hot);
        return seat;
    }

    static partial void GameScene()
    {
        {
            // The room lies above the floor line (a seat's depth grows with its height), the watcher at its front.
            var up = new Vector3(0, 7, 0);
            var cam = new GameObject("Main Camera", typeof(Camera));
            cam.tag = "MainCamera";
            cam.transform.position = up;
            var nav = new GameObject("PolyNav");
            nav.transform.position = up;
            nav.AddComponent<PolyNav2D>();
            // The 30 x 30 box is centred on up and spans x -15 to 15 and y -8 to 22, which
            // encloses every seat.
            nav.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
            // With up at (0, 7, 0) the seats land at StartSeat (0, 4), Seat1 (-3, 9), Seat2 (3,
            // 9), Seat3 (0, 10) and Seat4 (3, 6). The watcher's y of 12.5 is above all of them.
            var start = LevelSeat("StartSeat", up + new Vector3(0, -3, 0));
            LevelSeat("Seat1", up + new Vector3(-3, 2, 0));
            LevelSeat("Seat2", up + new Vector3(3, 2, 0));
            Child<Pickup>(LevelSeat("Seat3", up + new Vector3(0, 3, 0)).gameObject, "MysteryBox").pickupType = "mystery";
            Child<Pickup>(LevelSeat("Seat4", up + new Vector3(3, -1, 0)).gameObject, "Coin").pickupType = "currency";
            new GameObject("PatronEmoticonStateHolder");
            var watcher = new GameObject("Watcher").AddComponent<Watcher>();
            watcher.transform.position = new Vector3(0, 12.5f, 0);
            watcher.animator = Child<Animator>(Child(watcher.gameObject, "WatcherBody", false), "WatcherAnimator");
            var beam = new GameObject("WatcherBeam").AddComponent<WatcherBeam>();
            beam.watcher = watcher;
            // The watcher and its beam reference each other, and both links are set before Game
            // receives them.
            watcher.watcherBeam = beam;
            var pm = new GameObject("PowerupManager").AddComponent<PowerupManager>();
            var fb = new GameObject("FeedBar").AddComponent<FeedBar>();
            var lp = new GameObject("LevelProgress").AddComponent<LevelProgressController>();
            foreach (var cp in new[] { "FirstCheckpoint", "SecondCheckpoint", "ThirdCheckpoint" })
            {
                var rt = Child(lp.gameObject, cp);
                Child<Image>(rt, "Star");
                // Each checkpoint name must equal a public field of LevelProgressController.
                // GetField returns null for any other name, and SetValue then throws. The field
                // receives the child's transform, which holds a Star image.
                typeof(LevelProgressController).GetField(cp).SetValue(lp, rt.transform);
            }
            Child<Outline>(lp.gameObject, "Text").gameObject.AddComponent<Text>();
            // Find searches only lp's direct children, so it returns the Text child created just
            // above, where the Outline and the Text share one object.
            lp.LevelProgressText = lp.transform.Find("Text").GetComponent<Text>();
            lp.ProgresFactor = 0.8f;
            var tut = new GameObject("Tutorial").AddComponent<TutorialLevel>();
            tut.panel = Child<Animator>(tut.gameObject, "panel").gameObject;
            tut.stepText = Child<Text>(tut.panel, "stepText");
            tut.panel.SetActive(false); // shown by a tutorial step
            var dog = new GameObject("Dog").AddComponent<Dog>(); dog.runSpeed = 10f;
            var friend = new GameObject("DistractingFriend").AddComponent<DistractingFriend>(); friend.runSpeed = 10f;
            var g = new GameObject("Game").AddComponent<Game>();
            // polyNav is fetched from nav with GetComponent, giving the same PolyNav2D added at
            // the start of the scene.
            g.powerupManager = pm; g.watcherBeam = beam; g.watcher = watcher; g.feedBar = fb; g.polyNav = nav.GetComponent<PolyNav2D>();
            g.startSeat = start; g.levelProgress = lp; g.tutorial = tut;
            var objective = new GameObject("Objective");
            g.objectiveAnimator = objective.AddComponent<Animator>();
            g.objectiveText = Child<Text>(objective, "ObjectiveText");
        }
    }

    /// <summary>The level's UI scene: the animation events of its clips and popups, the pause and summon buttons.</summary>
    static partial void GameUIScene()
    {
        new GameObject("LevelUI").AddComponent<LevelUIAnimEvents>();
        // The level UI's buttons call the level core (Game) of the "Game" scene loaded before.
        var game = UnityEngine.Object.FindObjectOfType<Game>();
        // Pause and summon are bound by method name to the single Game instance the lookup found.
        OnClick(new GameObject("PauseButton").AddComponent<Button>(), game, "OnClickPause");
        OnClick(new GameObject("SummonFriendButton").AddComponent<Button>(), game, "OnClickSummonFriend");
    }

    static partial void LevelPrefabs()
    {
        // foreach gives each iteration its own hero variable, so each factory builds the object
        // its path names.
        foreach (var hero in new[] { "Hero_Male", "Hero_Female" })
            Prefab("Prefabs/" + hero, () =>
            {
                var go = new GameObject(hero) { layer = LayerMask.NameToLayer("Hero") };
                go.AddComponent<PolyNavAgent>();
                var h = go.AddComponent<Hero>();
                // The eating clip is a bare AnimationClip whose only setting is its length of 0.5.
                h.eatingAnimationClip = new AnimationClip { length = 0.5f };
                // The hero's states; sitting idle picks one of its variations (PickRandom on the Idle state), walking faces its way (CharacterMovement).
                h.visual = Child<Transform>(go, "visual");
                // The visual copies the root's layer, so both sit on the Hero layer.
                h.visual.gameObject.layer = go.layer;
                h.defaultHeroAnimator = Child<Animator>(h.visual.gameObject, "defaultHeroAnimator");
                h.defaultHeroAnimator.gameObject.AddComponent<CharacterMovement>();
                h.cuttingHeroAnimator = Child<Animator>(h.visual.gameObject, "cuttingHeroAnimator");
                h.cuttingHeroAnimator.gameObject.AddComponent<HeroAnimatorFXSoundDispatch>(); // the cutting clips' sound events
                // The default animator's controller maps the sit, walk, beg and stand keys to the
                // Idle, Walking, Cutting and Standing states. It tags Idle as "Idle" and gives
                // that state one PickRandom behaviour.
                h.defaultHeroAnimator.runtimeAnimatorController = new RuntimeAnimatorController { transitions = { ["sit"] = "Idle", ["walk"] = "Walking", ["beg"] = "Cutting", ["stand"] = "Standing" }, tags = { ["Idle"] = "Idle" },
                    behaviours = { ["Idle"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<PickRandom>() } } };
                ((PickRandom)h.defaultHeroAnimator.runtimeAnimatorController.behaviours["Idle"][0]).numberOfVariations = 3;
                // The assignments inside the initializer fill both hero fields and the costume's
                // fields, so the hero and its INVISIBILITY costume share the same two child
                // animators.
                h.costumes.Add(new Costume { PowerupType = PowerupConfigData.Type.INVISIBILITY, animator = h.PowerupInvisibilityDefaultAnimator = Child<Animator>(go, "PowerupInvisibilityDefaultAnimator"),
                    additionalAnimator = h.PowerupInvisibilityCuttingAnimator = Child<Animator>(go, "PowerupInvisibilityCuttingAnimator") });
                return go;
            });
        // All seven patron kinds share one layout; only the root's name differs.
        foreach (var p in new[] { "PatronStudent", "PatronNerd", "PatronJock", "PatronBaby", "PatronWizard", "PatronSleeper", "PatronAlien" })
            Prefab("Prefabs/" + p, () =>
            {
                var go = new GameObject(p);
                var patron = go.AddComponent<Patron>();
                patron.visual = Child<Transform>(go, "Visual");
                Child<Animator>(patron.visual.gameObject, "Body");
                var face = Child(go, "Face", false);
                // The face's controller defines only the Idle tag and no transitions.
                face.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { tags = { ["Idle"] = "Idle" } };
                patron.faceController = face.AddComponent<FaceController>();
                patron.dissapearFX = Child<ParticleSystem>(go, "DissapearFX").transform;
                (patron.teleportFX = Child<Transform>(go, "teleportFX")).gameObject.SetActive(false); // the alien's, shown as it beams away
                return go;
            });
        Prefab("Prefabs/Patron_Emoticon_State", () =>
        {
            var go = new GameObject("Patron_Emoticon_State");
            var s = go.AddComponent<PatronEmoticonState>();
            // The icon carries its own Animator, and the counter's Text shares its object with an
            // Outline.
            s.EmoticonIcon = Child<Image>(go, "Emoticon");
            s.EmoticonIcon.gameObject.AddComponent<Animator>();
            var t = Child<Outline>(go, "Counter");
            s.KissingProgressCounterText = t.gameObject.AddComponent<Text>();
            return go;
        });
        // Each of these paths builds an empty GameObject that carries only its name.
        foreach (var p in new[] { "DefaultHairStudent", "DefaultHairNerd", "DefaultHairJock", "DefaultHairSleeper", "DefaultHairBaby", "FinalMohawk", "FinalAfro", "FinalBob", "SleepModeDryer",
            "PowerupInvisibility", "PowerupOdie", "PowerupPookie", "PowerupTimefreeze", "PowerupLasagna" })
            Prefab("Prefabs/" + p, () => new GameObject(p));
        Prefab("Prefabs/Popup/Level/ReviveScreen", () =>
        {
            // The GameObject constructor adds Animator and AppModalView before the view component
            // is added, so the root holds all three. The pause, booster and end screens repeat
            // this pattern.
            var go = new GameObject("ReviveScreen", typeof(Animator), typeof(AppModalView));
            var view = go.AddComponent<ModalPopupRevive>();
            // Only the coin button is kept on the view; the video and decline buttons act only
            // through their handlers.
            view.coinButton = UIButton(go, "ReviveForCoinsButton", view, "OnClickReviveForCoins");
            UIButton(go, "ReviveForVideoButton", view, "OnClickReviveForVideo");
            UIButton(go, "DeclineButton", view, "OnClickDecline");
            return go;
        });
        Prefab("Prefabs/Popup/Level/PausePanel", () =>
        {
            var go = new GameObject("PausePanel", typeof(Animator), typeof(AppModalView));
            var view = go.AddComponent<ModalPopupPausePanel>();
            UIButton(go, "ResumeButton", view, "OnClickResume");
            UIButton(go, "QuitButton", view, "OnClickQuit");
            return go;
        });
        Prefab("Prefabs/Popup/Level/PrelevelBooster", () =>
        {
            var go = new GameObject("PrelevelBooster", typeof(Animator), typeof(AppModalView));
            var view = go.AddComponent<ModalPopupPrelevelBooster>();
            UIButton(go, "BoosterBackground", view, "OnClickBackground");
            // WatchVideo alone is stored; the background, buy and close buttons act only through
            // their handlers.
            view.WatchVideo = UIButton(go, "BoosterWatchButton", view, "OnClickHandlerWatch");
            UIButton(go, "BoosterBuyButton", view, "OnClickHandlerBuyForCoins");
            UIButton(go, "BoosterCloseButton", view, "OnClickClose");
            return go;
        });
        Prefab("Prefabs/Popup/Level/EndScreen", () =>
        {
            var go = new GameObject("EndScreen", typeof(Animator), typeof(AppModalView));
            var view = go.AddComponent<ModalPopupEndScreen>();
            // Stars are stored in order, so index 0 is Star1 and index 2 is Star3.
            view.stars = new[] { Child<Image>(go, "Star1"), Child<Image>(go, "Star2"), Child<Image>(go, "Star3") };
            UIButton(go, "ContinueButton", view, "OnClickContinue");
            return go;
        });
    }
}
