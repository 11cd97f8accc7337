/*
 * Builds a sideways-scrolling corridor of doors and handles taps, drags and unlocks on them. Start
 * reads the "CorridorDoors" group, records the unlocked doors, spawns one prefab per door under
 * DoorsParent and stretches the background to fit. Arrow signals and drags tween this object's own
 * transform by one DoorsOffset per step, and each finished tween recomputes the door index and the
 * arrow states. A tap maps the hit transform to its door config through _doors, then either enters
 * the map or opens the unlock popup. Signals for unlocks, restored purchases and model sync update
 * the unlocked list and the map state model.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Plugins.GameSparks;
using Prime31;
using strange.extensions.context.api;

public class DoorsController : GameView
{
    #region injects
    [Inject]
    public ItemServices ItemServices { get; set; }

    [Inject]
    public ItemGroupConfigModel ItemGroupConfigModel { get; set; }

    [Inject]
    public LastAdditiveSceneLoaded lastAdditiveSceneLoaded { get; set; }

    [Inject]
    public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }

    [Inject]
    public ShopOpenedSignal shopOpenedSignal { get; set; }

    [Inject]
    public ShopClosedSignal shopClosedSignal { get; set; }
    
	[Inject]
	public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
	
	[Inject]
	public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }
    
    [Inject]
    public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public ProgressStateModel ProgressStateModel { get; set; }

    [Inject]
    public UnlockDoorModalPopupAnimOutFinished unlockDoorModalPopupAnimOutFinished { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }

    [Inject]
    public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick { get; set; }

    [Inject]
    public RightCorridorArrowButtonClick RightCorridorArrowButtonClick { get; set; }

    [Inject]
    public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged { get; set; }

    [Inject]
    public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged { get; set; }

    [Inject]
    public CheckNextDoorTutorialInCorridorStart CheckNextDoorTutorialInCorridorStart { get; set; }

    [Inject]
    public CheckNextDoorTutorialInCorridorFinished CheckNextDoorTutorialInCorridorFinished { get; set; }

    [Inject]
    public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public IBillingService billingService { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    #endregion

	/// <summary>
	/// Sent with corridorDoorUnlocked: GRADUATING_CAPS deducts the tapped door's HARD cost from
	/// caps and currency, and IAP adds the door to the local unlocked list.
	/// </summary>
	public enum UnlockingType
	{
		GRADUATING_CAPS = 0,
		IAP
	}

    /// <summary>
    /// World-space x gap between neighbouring doors and the length of one scroll step; it also sets
    /// _maxRightOffset.
    /// </summary>
    [Range(0, 10)]
    public float DoorsOffset = 7f;

    [Range(1, 5)]
    public float Speed = 2f;

    public float MaxSpeed = 1f;

    /// <summary>
    /// Background x scale per door, which StretchElement multiplies by the door count.
    /// </summary>
    public float WidthScaleFactorPerDoor = 7.5f;

    public Transform DoorsParent;
    public Button LeftButton;
    public Button RighButton;
    public Vector3 WatcherPosition = new Vector3(0.28f, -0.8f, -11f);
    public Vector3 WatcherScale = new Vector3(0.7f, 0.7f, 0.7f);

    public Transform Background;
    
     
    /// <summary>
    /// Largest x this object may reach, where x 0 is the first door: (door count - 1) *
    /// DoorsOffset, so 4 doors at 7 give 21.
    /// </summary>
    float _maxRightOffset;

    /// <summary>
    /// Scratch vector shared by StretchElement, LoadDoors and Move, so each one overwrites what the
    /// others left in it.
    /// </summary>
    Vector3 _moveVector = Vector3.zero;
    float _duration;
    float _swipeOffset;
    bool _swipeLeftEnabled = true;
    bool _swipeRightEnabled = true;
    /// <summary>
    /// False while a tween runs, and drags are ignored until OnComplete or EnableButtons sets it
    /// back.
    /// </summary>
    bool _movingFinished = true;

    bool _startCheckNextDoorCorridorTutorial = false;
    bool _startClickOnFirstDoorCorridorTutorial = false;

    GoTweenConfig _tweenConfig;
    GameObject _loadedAsset;
    GameObject _createdGameObject;
    RaycastHit _hit;
    Ray _ray;

    /// <summary>
    /// Door configs sorted in ascending order; LoadDoors removes the PackCost entries from this
    /// same list in place.
    /// </summary>
    List<ItemConfigData> _doorsConfigData = new List<ItemConfigData>();

    /// <summary>
    /// Maps each spawned door's root transform to its config, so a raycast hit can be resolved to a
    /// door.
    /// </summary>
    Dictionary<Transform, ItemConfigData> _doors;
    ItemConfigData _currentDoorConfigData;

    /// <summary>
    /// Doors the player may enter; the first Item-type door is always added, and ClickOnDoor reads
    /// the last entry.
    /// </summary>
    List<ItemConfigData> _unlockedDoorsConfigDatas = new List<ItemConfigData>();

    /// <summary>
    /// Loop counters used by LoadDoors.
    /// </summary>
    int i;
    int j;

    int _currentDoorIndex;
    float _currentDoorIndexf;

    float _currentSwipeSpeed = 1000f;
    float _maxSwipeSpeed = 5000f;
    /// <summary>
    /// Both start false and first become true in OnLastAdditiveSceneLoaded.
    /// </summary>
    bool _swipeEnabled;
    bool _tapEnabled;

    protected override void Start()
    {
        base.Start();
        generalServices.RefreshCorridorDoors();
        // Start clears both lists, so entries that OnEnable added earlier are rebuilt below.
        _unlockedDoorsConfigDatas.Clear();
        _doorsConfigData.Clear();

        _tweenConfig = new GoTweenConfig();
        _doors = new Dictionary<Transform, ItemConfigData>();
        
        var itemGroupConfigData = ItemGroupConfigModel.GetConfig("CorridorDoors");

        if (itemGroupConfigData != null)
        {
            _doorsConfigData = ItemServices.GetSortedListItem(itemGroupConfigData, ItemServices.SortOrder.ASC);
            // This runs before LoadDoors, so the PackCost entries are still in the list while
            // unlocked doors are collected.
            FillUnlockedDoorsList();
            LoadDoors(_doorsConfigData);            
            // Derived from the children actually created, so doors without a prefab path do not
            // count.
            _maxRightOffset = (DoorsParent.childCount - 1) * DoorsOffset;

            StretchElement(Background);
        }
        else
        {
            Debug.LogError("GLD error: can't found group item \"CorridorDoors\" with configs for all doors in Corridor scene!!");
            // Returning here means none of the listeners below get added.
            return;
        }

        // These listeners stay registered from Start until OnDestroy, so they still fire while the
        // object is inactive, which lets the closed signals show it again.
        shopOpenedSignal.AddListener(OnShopOpenedSignal);
        shopClosedSignal.AddListener(OnShopClosedSignal);
        characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
        unlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);
        LeftCorridorArrowButtonClick.AddListener(OnLeftCorridorArrowButtonClick);
        RightCorridorArrowButtonClick.AddListener(OnRightCorridorArrowButtonClick);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
        billingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);

        // Check-next-door tutorial: once the go-to-corridor step has been shown, the corridor
        // scrolls one door to the right over 2 seconds with swiping blocked, and OnComplete then
        // starts the tutorial.
        if (mapStateModel.IsTutorialGoToCorridorShown() && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            _startCheckNextDoorCorridorTutorial = true;
            _movingFinished = false;
            _swipeEnabled = false;
            Move(DoorsOffset, 2f);
            // With every door unlocked or "AllClassesUnlockCost" owned, the tutorial is marked as
            // shown at once, but the flag set above still lets this run's OnComplete dispatch it.
            if ((mapStateModel.NumOfUnlockedDoors() >= _doorsConfigData.Count) || inventoryStateModel.HasItem("AllClassesUnlockCost"))
            {
                mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            }
        }

        // Owning this item marks the tutorial done even if the go-to-corridor step was never
        // shown.
        if (!mapStateModel.IsTutorialCheckNextDoorInCorridorShown() && inventoryStateModel.HasItem("AllClassesUnlockCost"))
        {
            mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
        }

        if (!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            _startClickOnFirstDoorCorridorTutorial = true;
        }
    }

    /// <summary>
    /// Widens the element in proportion to the door count: with 4 doors and factor 7.5, the x scale
    /// becomes 30, x moves to 3 * 3.75 = 11.25, and the first material's texture repeats 4 times
    /// across.
    /// </summary>
    void StretchElement(Transform element)
    {
        if (element != null)
        {
            _moveVector = element.localScale;
            _moveVector.x = DoorsParent.childCount * WidthScaleFactorPerDoor;
            element.localScale = _moveVector;
            _moveVector = element.position;
            _moveVector.x = (DoorsParent.childCount - 1) * (WidthScaleFactorPerDoor / 2);
            element.position = _moveVector;
            element.GetComponent<MeshRenderer>().materials[0].mainTextureScale = new Vector2(DoorsParent.childCount, 1f);
        } 
    }
    
    /// <summary>
    /// Adds only Item-type entries, each door only once. The first door always counts as unlocked
    /// and is written to the model if missing.
    /// </summary>
    void FillUnlockedDoorsList()
    {
        for (int i = 0; i < _doorsConfigData.Count; i++)
        {
            if (_doorsConfigData[i].itemType.Equals(ItemType.Item))
            {
                // A door after the first one joins only if the map state model lists it as
                // unlocked.
                if (i > 0)
                {
                    if (mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id) && !_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]))
                    {
                        _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
                    }
                }
                else
                {
                    if (!_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]))
                    {
                        _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
                    }
                    // Writing the first door into the model keeps model and list in step, since
                    // ClickOnDoor checks both.
                    if (!mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id))
                    {
                        mapStateModel.AddToUnlockedDoors(_doorsConfigData[i].id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the PackCost entries, then spawns each remaining door's "prefabPath" asset from
    /// Resources under DoorsParent, with doors spaced DoorsOffset apart along x.
    /// </summary>
    void LoadDoors(List<ItemConfigData> doors)
    {
        string path = string.Empty;

        // Going backwards keeps RemoveAt from shifting entries not yet visited; because the caller
        // passes _doorsConfigData, the field itself loses these entries.
        for (i = doors.Count - 1; i >= 0; i--)
        {
            if (doors[i].itemType.Equals(ItemType.PackCost))
            {
                doors.RemoveAt(i);
            }
        }

        for (i = 0; i < doors.Count; i++)
        {
            for (j = 0; j < doors[i].assets.Count; j++)
            {
                // If several assets share this id, the last one wins.
                if (doors[i].assets[j].id == "prefabPath")
                {
                    path = doors[i].assets[j].value;
                }
            }

            if (path != string.Empty)
            {
                _loadedAsset = Resources.Load(path) as GameObject;
                // Only the first door uses its prefab's own position; later doors reuse
                // _moveVector shifted by DoorsOffset, so a first prefab at x 0 with offset 7 gives
                // doors at 0, 7 and 14.
                if (i == 0)
                {
                    _moveVector = _loadedAsset.transform.position;
                }
                _createdGameObject = Instantiate(_loadedAsset, _moveVector, _loadedAsset.transform.rotation);
                _createdGameObject.transform.parent = DoorsParent.transform;
                _createdGameObject.name = doors[i].name;
                // Keyed by the door's root transform; OnShortTap matches only a collider whose own
                // transform is this root.
                _doors.Add(_createdGameObject.transform, doors[i]);
                _moveVector.x += DoorsOffset;
            }
        }
     
 }

    /// <summary>
    /// Tweens this object along x by offset and calls OnComplete at the end; arrow states are sent
    /// from the pre-tween position with false as second argument, then again by EnableButtons with
    /// true.
    /// </summary>
    void Move(float offset, float duration = 0f)
    {
        LeftCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x > 0f, false);
        RightCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x < _maxRightOffset, false);
        _moveVector = gameObject.transform.position;
        // The target is measured from the current position, so each call moves exactly one offset
        // from where the object stands.
        _moveVector.x += offset;
        // A zero duration falls back to MaxSpeed / Speed, which is 0.5 with the default values.
        _duration = duration != 0 ? duration : (MaxSpeed / Speed);
        _tweenConfig.clearProperties();
        _tweenConfig.position(_moveVector, false).setEaseType(GoEaseType.QuartInOut).onComplete(OnComplete);
        Go.to(gameObject.transform, _duration, _tweenConfig);
    }

    public void OnLeftCorridorArrowButtonClick()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        _movingFinished = false;
        // Steps one door to the left with no edge check here; only drags check the edges.
        Move(-DoorsOffset);        
    }

    public void OnRightCorridorArrowButtonClick()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        _movingFinished = false;
        Move(DoorsOffset);        
    }

    /// <summary>
    /// Converts x into a door index: x 14 with offset 7 gives 2, and the cast truncates, so 13.9
    /// gives 1; at exactly x 0 the old index is kept.
    /// </summary>
    void CalculateCurrentDoorIndex()
    {
        Vector3 pos = gameObject.transform.position;
        
        if (pos.x != 0.0f) {
            _currentDoorIndexf = (gameObject.transform.position.x) / DoorsOffset;
            _currentDoorIndex = (int)_currentDoorIndexf;
        }
    }

    void OnComplete(AbstractGoTween tween)
    {
        CalculateCurrentDoorIndex();
        EnableButtons();

        // Sent after every finished move while the flag stays set; OnCorridorDoorUnlocked clears
        // it.
        if (_startCheckNextDoorCorridorTutorial)
        {
            CheckNextDoorTutorialInCorridorStart.Dispatch();
        }
    }

    /// <summary>
    /// Ends the moving state and allows only directions that stay within 0 to _maxRightOffset; at x
    /// 21 with a maximum of 21, only left is enabled.
    /// </summary>
    void EnableButtons()
    {
        _movingFinished = true;
        _swipeLeftEnabled = (gameObject.transform.position.x > 0f);
        _swipeRightEnabled = (gameObject.transform.position.x < _maxRightOffset);
        LeftCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x > 0f, true);
        RightCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x < _maxRightOffset, true);
    }

    /// <summary>
    /// Hands the chosen door to LevelLoader and loads the map, except for the door with index 1
    /// when LoadMapAfterFirstLevel is false, which starts the first level directly; with no door
    /// chosen, only LoadMapAfterFirstLevel decides.
    /// </summary>
    void GoToMap()
    {
        LevelLoader.doorConfigData = _currentDoorConfigData;

        if ((_currentDoorConfigData != null && _currentDoorConfigData.index != 1) || LevelLoader.Loader.LoadMapAfterFirstLevel())
        {
            LevelLoader.LoadMap();
        }
		else {
			LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
			LevelLoader.LoadLevel ();
		}
    }

	/// <summary>
	/// Uses _currentDoorConfigData set by OnShortTap; a door is entered only if both the local list
	/// and the model list it, otherwise swiping and tapping stay off until the popup's out
	/// animation ends.
	/// </summary>
	public void ClickOnDoor()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (_startClickOnFirstDoorCorridorTutorial)
        {
            // The first door click ends the click-first-door tutorial and gives back the swiping
            // that OnLastAdditiveSceneLoaded held off.
            _swipeEnabled = true;
            mapStateModel.SetTutorialClickOnFirstDoorInCorridorShown();
            _startClickOnFirstDoorCorridorTutorial = false;
        }

        if (_unlockedDoorsConfigDatas.Contains(_currentDoorConfigData) && mapStateModel.DoorIsUnlocked(_currentDoorConfigData.id))
        {
            analytics.ClassEnteredEvent(_currentDoorConfigData.id);
            GoToMap();
        }
        else
        {
            _swipeEnabled = false;
            _tapEnabled = false;

            modalityManager.Add(new AppModalHandle("Prefabs/Popup/UnlockDoor", IModalMaskType.Masked), true, false);

	        // The popup receives the tapped door and the most recently added unlocked door.
	        unlockDoorModalPopupStarted.Dispatch(_currentDoorConfigData, _unlockedDoorsConfigDatas[_unlockedDoorsConfigDatas.Count - 1]);
	   }
    }

  /// <summary>
  /// Deactivating also runs OnDisable, which drops the gesture and unlock listeners until the
  /// object is active again.
  /// </summary>
  void SetVisibilityForCamera(bool visibility)
  {
    gameObject.SetActive(visibility);
  }

    protected override void OnEnable()
    {
        base.OnEnable();
        IT_Gesture.onDraggingEndE += OnDraggingEndE;        
        IT_Gesture.onShortTapE += OnShortTap;
        lastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);
        startScenesSequenceLoading.AddListener(OnStartScenesSequenceLoading);
        corridorDoorUnlocked.AddListener(OnCorridorDoorUnlocked);

        // Unity calls OnEnable before Start, so on the first enable the door list is still empty
        // and nothing is added; later enables pick up doors unlocked in between.
        FillUnlockedDoorsList();
    }

	protected override void OnDisable()
	{
		base.OnDisable();
        IT_Gesture.onShortTapE -= OnShortTap;
        IT_Gesture.onDraggingEndE -= OnDraggingEndE;        
        lastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);
        startScenesSequenceLoading.RemoveListener(OnStartScenesSequenceLoading);
        corridorDoorUnlocked.RemoveListener(OnCorridorDoorUnlocked);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
        shopClosedSignal.RemoveListener(OnShopClosedSignal);
        characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
        unlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
        LeftCorridorArrowButtonClick.RemoveListener(OnLeftCorridorArrowButtonClick);
        RightCorridorArrowButtonClick.RemoveListener(OnRightCorridorArrowButtonClick);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
        billingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
    }
    #region tapGestureCallbacks
    void OnShortTap(Vector2 pos)
    {
        // Taps are ignored while any modal is open, and also before OnLastAdditiveSceneLoaded
        // turns tapping on.
        if (modalityManager.IsModalPresent)
        {
            return;
        }

        if (!_tapEnabled)
        {
            return;
        }
        _ray = Camera.main.ScreenPointToRay(pos);

        // Only the nearest hit is tested, so another collider in front of a door blocks the tap.
        if (Physics.Raycast(_ray, out _hit, Mathf.Infinity))
        {
            if (_doors.ContainsKey(_hit.collider.transform))
            {
                _doors.TryGetValue(_hit.collider.transform, out _currentDoorConfigData);
                ClickOnDoor();
            }
        }
    }
    #endregion
    #region drag gesture
    /// <summary>
    /// A drag that ends with a negative x delta (finger moved left) moves one door to the right; a
    /// positive or zero delta moves one door to the left.
    /// </summary>
    void OnDraggingEndE(DragInfo dragInfo)
    {
        if (modalityManager.IsModalPresent)
        {
            return;
        }

        if (!_swipeEnabled)
        {
            return;
        }

        // Drags that end while a tween is still running are dropped.
        if (_movingFinished)
        {
            _movingFinished = false;
            _swipeOffset = (dragInfo.delta.x < 0f ? DoorsOffset : -DoorsOffset);
            _duration = 0.5f;
            if ((_swipeOffset < 0f && _swipeLeftEnabled) || (_swipeOffset > 0f && _swipeRightEnabled))
            {
                Move(_swipeOffset, _duration);
            }
            else
            {
                // No tween runs at an edge, so EnableButtons is called here to set _movingFinished
                // back to true.
                EnableButtons();
            }
        }
    }
    #endregion
    #region signals
    /// <summary>
    /// Runs once the corridor scenes are loaded: turns input on and sends start-position arrow
    /// states (left off, right on), then EnableButtons recomputes them from the real x.
    /// </summary>
    void OnLastAdditiveSceneLoaded()
    {
        _swipeEnabled = true;
        _tapEnabled = true;
        LeftCorridorArrowButtonChanged.Dispatch(false, true);
        RightCorridorArrowButtonChanged.Dispatch(true, true);
        // While the click-first-door tutorial is pending, only tapping is allowed.
        if (_startClickOnFirstDoorCorridorTutorial)
        {
            _swipeEnabled = false;
            TutorialClickOnFirstDoorInCorridorStart.Dispatch();
        }
        EnableButtons();
    }

    void OnStartScenesSequenceLoading()
    {
      
    }

    void OnShopOpenedSignal()
    {
      SetVisibilityForCamera(false);
    }

    void OnShopClosedSignal()
    {
      SetVisibilityForCamera(true);
    }

	void OnCharacterSelectionOpenedSignal()
	{
	  SetVisibilityForCamera (false);
	}

	void OnCharacterSelectionClosedSignal()
	{
	  SetVisibilityForCamera (true);
	}

    void OnUnlockDoorModalPopupAnimOutFinished()
    {
        // Restores the input that ClickOnDoor turned off when it opened the unlock popup.
        _swipeEnabled = true;
        _tapEnabled = true;
    }

    /// <summary>
    /// After a model sync, enters the map if the last tapped door is now unlocked; otherwise
    /// reloads the corridor.
    /// </summary>
    void OnModelSyncCompletedSignal()
    {
        if (_currentDoorConfigData != null && mapStateModel.DoorIsUnlocked(_currentDoorConfigData.id))
        {
            GoToMap();
        }
        else
        {
            LevelLoader.LoadCorridor();
        }
    }

    /// <summary>
    /// Charges or records the unlock, adds the door to the model, ends the check-next-door tutorial
    /// and enters the map; the cap cost and the analytics event use the last tapped door, not
    /// unlockData.
    /// </summary>
    void OnCorridorDoorUnlocked(ItemConfigData unlockData, UnlockingType type)
	{
        switch (type)
        {
            case UnlockingType.GRADUATING_CAPS:
                int caps = 0;
                // Takes the value of the last cost whose type is HARD and whose key is "HARD"; if
                // there is none, caps stays 0 and both deductions are made with 0.
                for (int i = 0; i < _currentDoorConfigData.costs.Count; i++)
                {
                    if (_currentDoorConfigData.costs[i].type == ItemCostType.HARD && _currentDoorConfigData.costs[i].key == "HARD")
                    {
                        caps = _currentDoorConfigData.costs[i].value;
                    }
                }
                mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
                inventoryStateModel.DecreaseQuantity("GraduationCap", caps);
                currencyStateModel.DecreaseCurrency(Currency.HARD, caps);
                break;
            case UnlockingType.IAP:
				_unlockedDoorsConfigDatas.Add(unlockData);
				FillUnlockedDoorsList();
                break;
            default:
                break;
        }

        ModalPopupShop.reloadShop = true;

        if (!mapStateModel.DoorIsUnlocked(unlockData.id))
        {
            mapStateModel.AddToUnlockedDoors(unlockData.id);
        }

        if (_startCheckNextDoorCorridorTutorial)
        {
            _startCheckNextDoorCorridorTutorial = false;
            mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            CalculateCurrentDoorIndex();
        }

        analytics.ClassEnteredEvent(_currentDoorConfigData.id);
        GoToMap();
    }

    void OnPurchasesRestoredSignal(bool done)
    {
        ModalPopupShop.refreshAfterPurchasesRestored = true;
        CheckAllDoors();
    }

    /// <summary>
    /// Refreshes the doors through the service and rebuilds the unlocked list from scratch; with
    /// more than one unlocked door and the tutorial not yet shown, both corridor tutorials are
    /// marked shown and swiping is turned on.
    /// </summary>
    void CheckAllDoors()
    {
        generalServices.RefreshCorridorDoors();

        if ((mapStateModel.NumOfUnlockedDoors() > 1) && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            mapStateModel.SetTutorialGoToCorridorShown();
            mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            _swipeEnabled = true;
        }

        _unlockedDoorsConfigDatas.Clear();
        FillUnlockedDoorsList();
    }
    #endregion
}
