/*
 * Keeps one scene loader alive across scene changes and uses it to move the game between the
 * corridor, map and level scene groups behind a loading screen with animated scissors, a random
 * tip and a progress bar. A static entry point picks a configured scene list: its first entry
 * becomes the main scene and the rest are queued as additive scenes. The scissors animation then
 * plays, and when it ends the intermediate "Load" scene is loaded. If "Load" is listed in
 * MaskedScenes, the main scene follows, then each additive scene in list order. Update polls
 * progress every frame through the swappable updater delegate, and the bar is split into equal
 * slices, one per load step. The same class also tracks the rate-us preference, the level index
 * range of the current map and intro video playback.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Common.Schema;
using BasicSerializer;
using Stores;
using System.Linq;

public class LevelLoader : TabTale.GameView {
    public static bool MoveToNextDoor = false;
    /// <summary>
    /// Door whose index selects which block of LevelsPerMap levels the map range covers; when it is
    /// null the first block, indices 0 to 19, is used.
    /// </summary>
    public static ItemConfigData doorConfigData;
    /// <summary>
    /// Static copy of the injected crash tools, assigned in Awake.
    /// </summary>
    private static TabTale.ICrashTools _crashTools;

    [InjectAttribute]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }
    [Inject]
    public InterstitialChecker interstitialChecker { get; set; }
    [Inject]
    public TabTale.Publishing.ILocationManager iLocManager { get; set; }
    [Inject]
    public LocationLoadedSignal locationLoadedSignal { get; set; }
    [Inject]
    public MapConfigModel mapConfigModel { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public LevelStateModel levelStateModel { get; set; }
    [Inject]
    public MatchStateModel matchStateModel { get; set; }
    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }
    [Inject]
    public ISocialService socialService { get; set; }
    [Inject]
    public LastAdditiveSceneLoaded lastAdditiveSceneLoaded { get; set; }
    [Inject]
    public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public IAudience audience { get; set; }
    [Inject]
    public ServerTime serverTime { get; set; }

    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    [Inject]
    public ICrashTools crashTools { get; set; }

    /// <summary>
    /// Selects which inspector scene list StartLoading uses as the working list.
    /// </summary>
    private enum SceneForLoad {
        CORRIDOR,
        MAP,
        GAME,
    }

    [HideInInspector]
    public List<AppModalView> ActiveModals;
    public string onScreenPanelName = string.Empty;
    [HideInInspector]
    public AppModalView LastOpenedModal;
    public Transform loadingPanel;
    public RectTransform tipPanel;

    public Text progress;
    public Text tip;
    public Text loadingLabel;

    public GameObject loadingBar;
    public Image loadingAmountImage;
    public Transform LevelLoadingPanel;
    public Text LevelLoadingTipsText;

    [HideInInspector]
    public bool isClickedOnCloseButtonOnEndScreen;
    public float offset;
    private bool _isMainScene;
    /// <summary>
    /// Name of the scene currently being loaded; the completion checks compare it with MaskedScenes
    /// and the additive queue to decide the next step.
    /// </summary>
    public string toLoad;
    delegate void Updater();
    /// <summary>
    /// Per-frame callback run by Update; it is Empty while idle and gains
    /// CheckAsyncOperationProgress while an async load is running.
    /// </summary>
    Updater updater;
    /// <summary>
    /// Tips picked at random for both the loader tip text and the level loading panel text.
    /// </summary>
    public static string[] Tips = {
            "Grab the power-ups before they disappear!",
            "Don't forget - You can always call a friend to distract your boss",
            "Watch out for the timer!",
            "Pay attention to the number of steps each hairstyle requires",
            "Upgrading your power-ups will help you win!",
            "Each boss behaves differently - stay clear of their gaze",
            "Use costumes to beat hard levels",
            "Discover all 25 hairstyles!"
        };
    /// <summary>
    /// Scenes treated as an intermediate step: when one finishes loading, the main scene is loaded
    /// next instead of the loading screen closing.
    /// </summary>
    public List<string> MaskedScenes = new List<string>();
    /// <summary>
    /// In each of these three lists the first entry is the main scene and the rest are loaded
    /// additively after it, in order.
    /// </summary>
    public List<string> CorridorScenes = new List<string>();
    public List<string> MapScenes = new List<string>();
    public List<string> LevelScenes = new List<string>();
    /// <summary>
    /// Queue of additive scenes still to load; the head is loaded next and removed only when its
    /// load completes.
    /// </summary>
    private List<string> _additiveScenes = new List<string>();
    private TabTale.IModalHandle _handler;
    private AsyncOperation asyncOperation;

    public string firstLevelName;

    private MapConfigData mapData;
    private GameElementData gameData;
    private RectTransform fillAmountRectTransform;
    /// <summary>
    /// Bar width in RectTransform units reached when progress equals 1.
    /// </summary>
    private float maxFillAmount = 672f;
    private int _startingLevelIndex = 0;
    private int _lastLevelIndex = 20;
    /// <summary>
    /// Share of the bar given to each load step, set in StartLoading.
    /// </summary>
    private float _divider = 0.5f;
    private float _progrssBarAmount;
    private bool _isAdditiveUiScene;
    private string _currentMainScene = String.Empty;

    public static LevelLoader Loader = null;
    public static string levelName = string.Empty;
    public static int LevelsPerMap = 20;

    private List<string> _workingSceneList = new List<string>();

    private GoTweenConfig _scissorsTweenConfig;
    private GoTween _scissorsLeftTween;
    private GoTween _scissorsRightTween;

    public Transform ScissorsLeft;
    public Transform ScissorsRight;

    /// <summary>
    /// Keeps the first instance as Loader, and any later instance destroys its own game object. The
    /// kept instance survives scene changes so it can keep polling loads across them.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        if (Loader == null)
            Loader = this;

        if (Loader != this)
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);

        // Start idle; Update invokes this delegate every frame, so it must never be null.
        updater = Empty;
        LoadTips();

        _crashTools = crashTools;
    }

    protected override void Start() {
        base.Start();
        RunSocialService();
        _videoAllowed = true;
        fillAmountRectTransform = loadingAmountImage.gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Maps progress from 0 to 1 onto bar width; for example 0.5 gives 336.
    /// </summary>
    private float CalculateFillWidth(float loadingCounter) {
        return (maxFillAmount) * loadingCounter;
    }

    private void Empty() {
    }

    private void LoadTips() {
        RateUsServiceFix();
    }


    /// <summary>
    /// The play session count is reset only when an interstitial is actually requested.
    /// </summary>
    private void ShowAd() {
        if (interstitialChecker.ShouldDisplayInterstitial()) {
            crashTools.AddBreadCrumb("Should dispalyInterstitial:true");
            interstitialChecker.ResetPlaySessionCount();
            requestInterstitialSignal.Dispatch();
        } else {
            crashTools.AddBreadCrumb("Should not dispaly Interstitial:false");
        }
    }

    /// <summary>
    /// Unsubscribes itself only on a successful result, then loads the Map scene directly, without
    /// setting up the additive queue.
    /// </summary>
    private void InterstitialFinishLoadMap(TabTale.Publishing.LocationResult location) {
        if (location.success) {
            interstitialDoneSignal.RemoveListener(InterstitialFinishLoadMap);
            LoadCustomScene("Map");
        }
    }

    public void RunSocialService() {
        socialService.Init();
    }

    /// <summary>
    /// Example: a door with index 2 gives start (2 - 1) * 20 = 20 and last 20 + 19 = 39. The map
    /// config is fetched once and then cached.
    /// </summary>
    private void CalculateFirstAndLastIndexOnMap() {
        if (mapData == null)
            mapData = mapConfigModel.GetMapConfigById("Default");

        _startingLevelIndex = 0;
        _lastLevelIndex = 19;
        if (doorConfigData != null) {
            _startingLevelIndex = (doorConfigData.index - 1) * LevelsPerMap;
            _lastLevelIndex = _startingLevelIndex + (LevelsPerMap - 1);
        }
    }

    /// <summary>
    /// True only when levelName is the last level of the map range and the level just before it has
    /// at least one star; any other level returns false without reading progress.
    /// </summary>
    public bool LoadCorridorAfterWinOnLevel() {
        CalculateFirstAndLastIndexOnMap();
        if (levelName != mapData.levelNames[_lastLevelIndex]) {
            return false;
        }
        gameData = levelStateModel.GetLevelProgress(mapData.levelNames[_lastLevelIndex - 1], Game.LevelProgress.LEVEL_STARS);
        return gameData.value >= 1;
    }

    /// <summary>
    /// Also stores the first level's name in firstLevelName as a side effect.
    /// </summary>
    public bool LoadMapAfterFirstLevel() {
        CalculateFirstAndLastIndexOnMap();
        firstLevelName = mapData.levelNames[_startingLevelIndex];
        gameData = levelStateModel.GetLevelProgress(firstLevelName, Game.LevelProgress.LEVEL_STARS);

        return gameData.value >= 1;
    }

    /// <summary>
    /// Recalculated on each call, so the result follows the current doorConfigData.
    /// </summary>
    public int GetStartingLevelIndex() {
        CalculateFirstAndLastIndexOnMap();
        return _startingLevelIndex;
    }

    public int GetLastLevelIndex() {
        CalculateFirstAndLastIndexOnMap();
        return _lastLevelIndex;
    }

    public int neverShowRateUs;
    /// <summary>
    /// Creates the preference with 0 on first run, so later reads always find the key.
    /// </summary>
    private void RateUsServiceFix() {
        if (PlayerPrefs.HasKey("neverShowRateUs"))
        {
            neverShowRateUs = PlayerPrefs.GetInt("neverShowRateUs");
        }
        else
        {
            PlayerPrefs.SetInt("neverShowRateUs", 0);
            neverShowRateUs = 0;
        }
    }

    /// <summary>
    /// Writes both the preference and the cached field so they stay in sync.
    /// </summary>
    public void SetRateUsInt(int value)
    {
        PlayerPrefs.SetInt("neverShowRateUs", value);
        neverShowRateUs = value;
    }

    void Update() {

        updater();
    }

    /// <summary>
    /// Hides every loading UI element, resets the scissors to their rest rotation and destroys any
    /// running tweens, so the next load starts from the rest pose.
    /// </summary>
    void RemoveLoadingPanel() {
        loadingPanel.gameObject.SetActive(false);
        tipPanel.gameObject.SetActive(false);
        loadingBar.SetActive(false);
        LevelLoadingPanel.gameObject.SetActive(false);

        ScissorsLeft.transform.localRotation = Quaternion.identity;
        ScissorsRight.transform.localRotation = Quaternion.identity;

        if (_scissorsLeftTween != null) {
            _scissorsLeftTween.destroy();
        }
        if (_scissorsRightTween != null) {
            _scissorsRightTween.destroy();
        }

    }

    /// <summary>
    /// Unity callback after a non-additive scene load. The panel closes only when the loaded scene
    /// is not masked and no additive scenes are queued. When additive scenes are queued and the
    /// current target is not masked, the head of the queue starts loading.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        if (!MaskedScenes.Contains(Application.loadedLevelName) && _additiveScenes.Count == 0) {
            RemoveLoadingPanel();
        } else if (_additiveScenes.Count > 0 && !MaskedScenes.Contains(toLoad)) {
            LoadAdditiveScene();
        }
    }

    /// <summary>
    /// Instantiates the prefab from Resources only when no instance exists; the new object's Awake
    /// then sets Loader.
    /// </summary>
    private static void CreateLoader() {
        if (Loader == null) {
            GameObject LevelLoaderPrefab = Resources.Load("Prefabs/LevelLoader") as GameObject;
            GameObject.Instantiate((LevelLoaderPrefab));
        }
    }

    /// <summary>
    /// Asks for an interstitial before the map loads.
    /// </summary>
    public static void LoadMap() {
        Loader.ShowAd();
        StartLoading(SceneForLoad.MAP);
    }

    /// <summary>
    /// Counts a play session for the interstitial checker before a level loads.
    /// </summary>
    public static void LoadLevel() {
        Loader.InterstitialIncreaseSession();
        StartLoading(SceneForLoad.GAME);
    }

    public static void LoadCorridor() {
        Debug.Log("RESTART LoadCorridor static void");
        StartLoading(SceneForLoad.CORRIDOR);
    }

    /// <summary>
    /// Index 0 becomes the main scene and the other entries are appended to the additive queue.
    /// Divider example: a list of three scenes gives two additive scenes and 1 / (2 + 2) = 0.25.
    /// The Load step then fills 0 to 0.25, the main scene 0.25 to 0.5, and each additive scene the
    /// next quarter.
    /// </summary>
    private static void StartLoading(SceneForLoad forLoad) {
        switch (forLoad) {
            case SceneForLoad.CORRIDOR:
                Debug.Log("RESTART StartLoading static void");
                // Refers to the inspector list itself, not a copy of it.
                Loader._workingSceneList = Loader.CorridorScenes;
                break;
            case SceneForLoad.MAP:
                Loader._workingSceneList = Loader.MapScenes;
                break;
            case SceneForLoad.GAME:
                Loader._workingSceneList = Loader.LevelScenes;
                break;
            default:
                Debug.LogError("Error in loading process! LevelLoader!");
                break;
        }

        if (Loader._workingSceneList.Count > 0) {

            for (int i = 0; i < Loader._workingSceneList.Count; i++) {
                if (i != 0) {
                    Loader._additiveScenes.Add(Loader._workingSceneList[i]);
                } else {
                    Loader._currentMainScene = Loader._workingSceneList[i];
                }
            }
            Loader._divider = 1f / (2 + Loader._additiveScenes.Count);

            // Signals listeners before the first load starts.
            Loader.startScenesSequenceLoading.Dispatch();
            LoadCustomScene(Loader._currentMainScene);
        } else {
            Debug.LogError("Please fill list of " + forLoad + " scenes in LevelLoader. First it's always main, rest of them it's Additive, usually for UI !");
        }
    }

    

    public void InterstitialIncreaseSession() {
        interstitialChecker.IncreasePlaySessionCount();
    }

    /// <summary>
    /// Stores the target in toLoad before the scissors animation runs; OnComplete later overwrites
    /// it with Load.
    /// </summary>
    public static void LoadCustomScene(string sceneName) {
        Debug.Log("RESTART LoadCustomScene static void");
        Loader.RefreshTip();
        Loader.toLoad = sceneName;
        Resources.UnloadUnusedAssets();
        Loader.LoadLoaderScene(sceneName);
    }

    /// <summary>
    /// One config object is reused: after the left tween is created, its properties are cleared and
    /// set to the right scissor's angle. Each tween swings through 5 ping-pong iterations of 0.15
    /// s, and only the right tween's completion continues the load.
    /// </summary>
    void LoadLoaderScene(string sceneName) {
        Debug.Log("RESTART LoadLoaderScene void");
        LevelLoadingTipsText.text = Tips[UnityEngine.Random.Range(0, Tips.Length)];
        LevelLoadingPanel.gameObject.SetActive(true);
        _scissorsTweenConfig = new GoTweenConfig()
            .setEaseType(GoEaseType.ExpoInOut)
            .setIterations(5, GoLoopType.PingPong)
            .localRotation(new Vector3(0, 0, 33), false);

        soundManager.PlaySound(CustomSoundMapping.Map.ScissorsLoadingSound, TabTale.SoundLayer.Main, true);
        _scissorsLeftTween = Go.to(ScissorsLeft.transform, 0.15f, _scissorsTweenConfig);
        _scissorsTweenConfig.clearProperties().localRotation(new Vector3(0, 0, 330), false);
        _scissorsRightTween = Go.to(ScissorsRight.transform, 0.15f, _scissorsTweenConfig);
        _scissorsRightTween.setOnCompleteHandler(OnComplete);

        Debug.Log("RESTART _scissors = " + ScissorsLeft);
        Debug.Log("RESTART _scissors = " + _scissorsTweenConfig);
        Debug.Log("RESTART _scissors = " + _scissorsRightTween);
        Debug.Log("RESTART time = " + Time.timeScale);
        
    }

    /// <summary>
    /// Runs when the scissors animation ends. It stops the sound, empties the bar and starts the
    /// async load of the intermediate Load scene with offset 0, so that step fills the first slice.
    /// </summary>
    private void OnComplete(AbstractGoTween abstractGoTween) {
        Debug.Log("RESTART OnComplete");
        soundManager.StopSound(CustomSoundMapping.Map.ScissorsLoadingSound, TabTale.SoundLayer.Main);
        TabTale.RectTransformExtensions.SetWidth(loadingAmountImage.gameObject.GetComponent<RectTransform>(), 0);
        offset = 0f;
        _isMainScene = false;
        toLoad = "Load";
        asyncOperation = Application.LoadLevelAsync(toLoad);
        // Removing before adding keeps exactly one subscription, so the check never runs twice in
        // a frame.
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    /// <summary>
    /// Main scene step: its offset of one divider makes it fill the second slice.
    /// </summary>
    void LoadMainScene() {
        offset = _divider;
        toLoad = _currentMainScene;
        asyncOperation = Application.LoadLevelAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    /// <summary>
    /// Each additive load moves the offset one slice further along the bar.
    /// </summary>
    void LoadAdditiveScene() {
        offset += _divider;
        toLoad = _additiveScenes[0];
        asyncOperation = Application.LoadLevelAdditiveAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    void RefreshTip() {
        tip.text = Tips[UnityEngine.Random.Range(0, Tips.Length)];
        tipPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Bar value is this step's progress scaled to one slice, plus the slices already done. For
    /// example, with divider 0.25, offset 0.5 and progress 0.6 the value is 0.65 and the width is
    /// 436.8.
    /// </summary>
    void CheckAsyncOperationProgress() {
        _progrssBarAmount = asyncOperation.progress * (_divider) + (offset);

        TabTale.RectTransformExtensions.SetWidth(loadingAmountImage.gameObject.GetComponent<RectTransform>(), CalculateFillWidth(_progrssBarAmount));


        // On completion the delegate is reset to Empty before the next step is chosen, because
        // each next step adds the check again itself.
        if (asyncOperation.isDone) {

            asyncOperation = null;

            GC.Collect();
            Resources.UnloadUnusedAssets();


            updater = Empty;

            // A finished additive scene leaves the queue; the last one raises
            // lastAdditiveSceneLoaded and closes the loading UI.
            if (_additiveScenes.Contains(toLoad)) {
                _additiveScenes.Remove(toLoad);
                if (_additiveScenes.Count == 0) {
                    lastAdditiveSceneLoaded.Dispatch();
                    RemoveLoadingPanel();
                } else {
                    LoadAdditiveScene();
                }
            }

            // A finished masked scene is followed by the main scene.
            if (MaskedScenes.Contains(toLoad)) {
                LoadMainScene();
            }
        }
    }

    /// <summary>
    /// Blocks a second start of the intro video while one is in progress.
    /// </summary>
    private bool _videoAllowed = true;
    /// <summary>
    /// Returns true while the map state reports that the intro video has not been displayed yet.
    /// </summary>
    public bool IntroVideoIsPlayed() {
        return !mapStateModel.IntroVideoIsDisplayed();
    }

    /// <summary>
    /// Marks the video as shown in the map state before playback begins.
    /// </summary>
    public void PlayIntroVideo() {
        if (!_videoAllowed)
            return;

        _videoAllowed = false;
        mapStateModel.SetIntroVideoIsShowed(true);
        StartCoroutine(PlayVideoAfterDelay());
    }
    /// <summary>
    /// After the playback call and a one second wait, the guard is lifted, completion is reported
    /// with false and the corridor load begins.
    /// </summary>
    IEnumerator PlayVideoAfterDelay() {
        analytics.IntroVideoStartEvent();
        Handheld.PlayFullScreenMovie("IntroVideo/CT4_intro_video.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        yield return new WaitForSeconds(1);
        _videoAllowed = true;
        analytics.IntroVideoCompleteEvent(false);
        LevelLoader.LoadCorridor();
    }

}
