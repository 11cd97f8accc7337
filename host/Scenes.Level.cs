using System;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's scenes ("Game": seats, hero, patrons, watcher and the level core; "GameUI": the level
/// UI's animation events) and the level's prefabs.
/// </summary>
public static partial class Scenes
{
    static GameObject LevelGo(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T LevelAdd<T>(string name, Transform parent = null) where T : Component { return LevelGo(name, parent).AddComponent<T>(); }

    static Seat LevelSeat(string name, Vector3 pos)
    {
        var go = LevelGo(name);
        go.transform.position = pos;
        go.layer = LayerMask.NameToLayer("TouchAreas");
        go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var seat = go.AddComponent<Seat>();
        seat.sittingSpot = LevelGo("SittingSpot", go.transform).transform;
        seat.standupSpot = LevelGo("StandupSpot", go.transform).transform;
        seat.standupSpot.localPosition = new Vector3(0, -1, 0);
        var hot = LevelGo("HotSpot", go.transform).transform;
        hot.localPosition = new Vector3(0.8f, -0.8f, 0);
        seat.hotSpots.Add(hot);
        return seat;
    }

    static void LevelPrefab(string path, Func<GameObject> make) { Engine.Prefabs[path] = () => make(); }

    static partial void GameScene()
    {
        {
            // The room lies above the floor line (a seat's depth grows with its height), the watcher at its front.
            var up = new Vector3(0, 7, 0);
            var cam = LevelGo("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            cam.transform.position = up;
            var nav = LevelGo("PolyNav");
            nav.transform.position = up;
            nav.AddComponent<PolyNav2D>();
            nav.AddComponent<BoxCollider2D>().size = new Vector2(30, 30);
            var start = LevelSeat("StartSeat", up + new Vector3(0, -3, 0));
            LevelSeat("Seat1", up + new Vector3(-3, 2, 0));
            LevelSeat("Seat2", up + new Vector3(3, 2, 0));
            LevelAdd<Pickup>("MysteryBox", LevelSeat("Seat3", up + new Vector3(0, 3, 0)).transform).pickupType = "mystery";
            LevelAdd<Pickup>("Coin", LevelSeat("Seat4", up + new Vector3(3, -1, 0)).transform).pickupType = "currency";
            LevelGo("PatronEmoticonStateHolder");
            var watcher = LevelAdd<Watcher>("Watcher");
            watcher.transform.position = new Vector3(0, 12.5f, 0);
            watcher.animator = LevelAdd<Animator>("WatcherAnimator", LevelGo("WatcherBody", watcher.transform).transform);
            var beam = LevelAdd<WatcherBeam>("WatcherBeam");
            beam.watcher = watcher;
            watcher.watcherBeam = beam;
            var pm = LevelAdd<PowerupManager>("PowerupManager");
            var fb = LevelAdd<FeedBar>("FeedBar");
            var lp = LevelAdd<LevelProgressController>("LevelProgress");
            foreach (var cp in new[] { "FirstCheckpoint", "SecondCheckpoint", "ThirdCheckpoint" })
            {
                var rt = LevelGo(cp, lp.transform).AddComponent<RectTransform>();
                LevelAdd<Image>("Star", rt);
                typeof(LevelProgressController).GetField(cp).SetValue(lp, rt);
            }
            LevelAdd<Outline>("Text", lp.transform).gameObject.AddComponent<Text>();
            lp.LevelProgressText = lp.transform.Find("Text").GetComponent<Text>();
            lp.ProgresFactor = 0.8f;
            var tut = LevelAdd<TutorialLevel>("Tutorial");
            tut.panel = LevelGo("panel", tut.transform, typeof(Animator));
            tut.stepText = LevelAdd<Text>("stepText", tut.panel.transform);
            tut.panel.SetActive(false); // shown by a tutorial step
            var dog = LevelAdd<Dog>("Dog"); dog.runSpeed = 10f;
            var friend = LevelAdd<DistractingFriend>("DistractingFriend"); friend.runSpeed = 10f;
            var g = LevelAdd<Game>("Game");
            g.powerupManager = pm; g.watcherBeam = beam; g.watcher = watcher; g.feedBar = fb; g.polyNav = nav.GetComponent<PolyNav2D>();
            g.startSeat = start; g.levelProgress = lp; g.tutorial = tut;
            var objective = LevelGo("Objective");
            g.objectiveAnimator = objective.AddComponent<Animator>();
            g.objectiveText = LevelAdd<Text>("ObjectiveText", objective.transform);
        }
    }

    /// <summary>The level's UI scene: the animation events of its clips and popups, the pause and summon buttons.</summary>
    static partial void GameUIScene()
    {
        LevelGo("LevelUI").AddComponent<LevelUIAnimEvents>();
        // The level UI's buttons call the level core (Game) of the "Game" scene loaded before.
        var game = UnityEngine.Object.FindObjectOfType<Game>();
        OnClick(LevelAdd<Button>("PauseButton"), game, "OnClickPause");
        OnClick(LevelAdd<Button>("SummonFriendButton"), game, "OnClickSummonFriend");
    }

    static partial void LevelPrefabs()
    {

        foreach (var hero in new[] { "Hero_Male", "Hero_Female" })
            LevelPrefab("Prefabs/" + hero, () => { var go = LevelGo(hero); go.layer = LayerMask.NameToLayer("Hero"); go.AddComponent<PolyNavAgent>(); var h = go.AddComponent<Hero>(); h.eatingAnimationClip = new AnimationClip { length = 0.5f };
                // The hero's states; sitting idle picks one of its variations (PickRandom on the Idle state), walking faces its way (CharacterMovement).
                h.visual = LevelGo("visual", go.transform).transform;
                h.visual.gameObject.layer = go.layer;
                h.defaultHeroAnimator = LevelAdd<Animator>("defaultHeroAnimator", h.visual);
                h.defaultHeroAnimator.gameObject.AddComponent<CharacterMovement>();
                h.cuttingHeroAnimator = LevelAdd<Animator>("cuttingHeroAnimator", h.visual);
                h.cuttingHeroAnimator.gameObject.AddComponent<HeroAnimatorFXSoundDispatch>(); // the cutting clips' sound events
                h.defaultHeroAnimator.runtimeAnimatorController = new RuntimeAnimatorController { transitions = { ["sit"] = "Idle", ["walk"] = "Walking", ["beg"] = "Cutting", ["stand"] = "Standing" }, tags = { ["Idle"] = "Idle" },
                    behaviours = { ["Idle"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<PickRandom>() } } };
                ((PickRandom)h.defaultHeroAnimator.runtimeAnimatorController.behaviours["Idle"][0]).numberOfVariations = 3;
                h.costumes.Add(new Costume { PowerupType = PowerupConfigData.Type.INVISIBILITY, animator = h.PowerupInvisibilityDefaultAnimator = LevelAdd<Animator>("PowerupInvisibilityDefaultAnimator", go.transform),
                    additionalAnimator = h.PowerupInvisibilityCuttingAnimator = LevelAdd<Animator>("PowerupInvisibilityCuttingAnimator", go.transform) }); return go; });
        foreach (var p in new[] { "PatronStudent", "PatronNerd", "PatronJock", "PatronBaby", "PatronWizard", "PatronSleeper", "PatronAlien" })
            LevelPrefab("Prefabs/" + p, () =>
            {
                var go = LevelGo(p);
                var patron = go.AddComponent<Patron>();
                patron.visual = LevelGo("Visual", go.transform).transform;
                LevelGo("Body", patron.visual, typeof(Animator));
                var face = LevelGo("Face", go.transform);
                face.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { tags = { ["Idle"] = "Idle" } };
                patron.faceController = face.AddComponent<FaceController>();
                patron.dissapearFX = LevelGo("DissapearFX", go.transform, typeof(ParticleSystem)).transform;
                (patron.teleportFX = LevelGo("teleportFX", go.transform).transform).gameObject.SetActive(false); // the alien's, shown as it beams away
                return go;
            });
        LevelPrefab("Prefabs/Patron_Emoticon_State", () =>
        {
            var go = LevelGo("Patron_Emoticon_State");
            var s = go.AddComponent<PatronEmoticonState>();
            s.EmoticonIcon = LevelAdd<Image>("Emoticon", go.transform);
            s.EmoticonIcon.gameObject.AddComponent<Animator>();
            var t = LevelGo("Counter", go.transform);
            t.AddComponent<Outline>();
            s.KissingProgressCounterText = t.AddComponent<Text>();
            return go;
        });
        foreach (var p in new[] { "DefaultHairStudent", "DefaultHairNerd", "DefaultHairJock", "DefaultHairSleeper", "DefaultHairBaby", "FinalMohawk", "FinalAfro", "FinalBob", "SleepModeDryer",
            "PowerupInvisibility", "PowerupOdie", "PowerupPookie", "PowerupTimefreeze", "PowerupLasagna" })
            LevelPrefab("Prefabs/" + p, () => LevelGo(p));
        LevelPrefab("Prefabs/Popup/Level/ReviveScreen", () => { var go = LevelGo("ReviveScreen", null, typeof(Animator)); go.AddComponent<AppModalView>(); go.AddComponent<ModalPopupRevive>(); return go; });
        LevelPrefab("Prefabs/Popup/Level/PausePanel", () => { var go = LevelGo("PausePanel", null, typeof(Animator)); go.AddComponent<AppModalView>(); go.AddComponent<ModalPopupPausePanel>(); return go; });
        LevelPrefab("Prefabs/Popup/Level/PrelevelBooster", () => { var go = LevelGo("PrelevelBooster"); go.AddComponent<Animator>(); go.AddComponent<AppModalView>(); go.AddComponent<ModalPopupPrelevelBooster>(); return go; });
        LevelPrefab("Prefabs/Popup/Level/EndScreen", () =>
        {
            var go = LevelGo("EndScreen", null, typeof(Animator));
            go.AddComponent<AppModalView>();
            go.AddComponent<ModalPopupEndScreen>().stars = new[] { LevelAdd<Image>("Star1", go.transform), LevelAdd<Image>("Star2", go.transform), LevelAdd<Image>("Star3", go.transform) };
            return go;
        });
    }
}
