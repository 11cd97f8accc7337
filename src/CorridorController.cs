/*
 * Drives a side-scrolling corridor of rooms, each paired with a door config. The camera pans under
 * drag, keeps coasting after release with stepped deceleration, and snaps onto the next room,
 * while the arrow buttons tween it one room at a time. Start collects the room x positions, pairs
 * them with the sorted door configs and places the camera, optionally starting one of two
 * tutorials that lock input and tween the camera themselves. A short tap raycasts into the scene
 * to open the tapped door's map or level, or to animate a paper prop. The swipe and tap flags gate
 * every input handler and are switched off during the tutorial and next-door tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UniRx;

public class CorridorController : GameView
{
    public Camera Camera;
    /// <summary>
    /// Room anchors whose x positions become the camera stops; list them left to right, because the
    /// neighbour lookups treat the x list as ascending.
    /// </summary>
    public List<Transform> RoomPositions = new List<Transform>();

    /// <summary>
    /// Last horizontal drag delta, reused as fling velocity; a negative value moves the camera
    /// right.
    /// </summary>
    private float _speed;
    /// <summary>
    /// Deceleration for the fling, picked each frame from a speed tier; below 15 in either
    /// direction the previous tier stays in effect.
    /// </summary>
    private float _decreasingSpeed = 100f;
    /// <summary>
    /// +1 when the camera travels right (speed negative), -1 when it travels left; it decides which
    /// way deceleration pushes speed and which neighbour room is the snap target.
    /// </summary>
    private int _direction;

    private Camera _hudCamera;
    private Vector3 _newPosition;
    /// <summary>
    /// True while a post-drag fling moves the camera in LateUpdate.
    /// </summary>
    private bool _updateCamPosition;
    private bool _updateSpeed;
    /// <summary>
    /// Smallest and largest room x; drags cannot cross them and flings clamp to them.
    /// </summary>
    private float _leftLimit;
    private float _rightLimit;
    /// <summary>
    /// Current arrow or snap tween, kept so that a new drag or tween can cancel it.
    /// </summary>
    private GoTween _camTween;
    /// <summary>
    /// Room x positions in RoomPositions order, filled once in Start.
    /// </summary>
    private List<float> _positionsX = new List<float>();
    /// <summary>
    /// Door picked by the latest tap; read by ClickOnDoor and handed to LevelLoader.
    /// </summary>
    private ItemConfigData _currentDoorConfigData;
    private Ray _ray;
    private RaycastHit _hit;
    private RaycastHit _hudHit;

    /// <summary>
    /// Door configs shown as unlocked, in sorted order, each listed once.
    /// </summary>
    private List<ItemConfigData> _unlockedDoorsConfigDatas = new List<ItemConfigData>();
    private List<ItemConfigData> _doorsConfigData = new List<ItemConfigData>();
    /// <summary>
    /// Maps each room transform to its door config; a tapped collider counts as a door only if it
    /// is one of these exact transforms.
    /// </summary>
    private Dictionary<Transform, ItemConfigData> _doors = new Dictionary<Transform, ItemConfigData>();

    private bool _startClickOnFirstDoorCorridorTutorial = false;

    /// <summary>
    /// Input gates: swipe covers drags and the arrow buttons, tap covers raycast taps.
    /// </summary>
    private bool _swipeEnabled;
    private bool _tapEnabled;

    public ParallaxLayer CloudsLayer;
    public ParallaxLayer SecondLayer;
    public ParallaxLayer ThirdLayer;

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

    [Inject]
    public OnDoorUnlocked onDoorUnlocked {get;set;}

    private void OnEnable()
    {
        IT_Gesture.onDraggingStartE += OnDragStart;
        IT_Gesture.onDraggingEndE += OnDragEnd;
        IT_Gesture.onDraggingE += OnDragging;
        IT_Gesture.onShortTapE += OnShortTap;

        lastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);

        // Stopped before playing so the corridor music starts over each time the view is enabled.
        soundManager.StopSound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main);
        soundManager.PlaySound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main, false);
    }

    private void OnDisable()
    {
        IT_Gesture.onDraggingStartE -= OnDragStart;
        IT_Gesture.onDraggingEndE -= OnDragEnd;
        IT_Gesture.onDraggingE -= OnDragging;
        IT_Gesture.onShortTapE -= OnShortTap;

        lastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);

        soundManager.StopSound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.BirdsSound, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.TaxiSound, TabTale.SoundLayer.Main);

        ResetSoundManagerPosition();

        // Pending camera tweens are destroyed so they stop moving the camera of a disabled view.
        if (_moveToNextDoorTween != null) 
        {
            _moveToNextDoorTween.destroy();
        }
        if (_camTween != null)
        {
            _camTween.destroy();
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();

        // Door state is scanned again on every unlock signal so newly unlocked doors get their
        // visual.
        onDoorUnlocked.AddListener(OnDoorsUnlocked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        onDoorUnlocked.RemoveListener(OnDoorsUnlocked);
    }

    private void OnDoorsUnlocked()
    {
        FillUnlockedDoorsList();
    }

    private void OnLastAdditiveSceneLoaded()
    {
        // First-door tutorial: with input locked, the camera is placed on the fifth room, so at
        // least five rooms are needed. After one second it glides for four seconds to the first
        // room, then announces the tutorial and re-enables taps only, leaving swipes off.
        if (!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            _swipeEnabled = false;
            _tapEnabled = false;

            Camera.transform.position = new Vector3(_positionsX[4], 0, Camera.transform.position.z);

            Observable.Timer(new TimeSpan(0, 0, 1)).Subscribe(_ =>
            {
                Go.to(Camera.transform, 4f, new GoTweenConfig()
                        .position(new Vector3(_positionsX[0], 0, Camera.transform.position.z), false)
                        .setEaseType(GoEaseType.SineOut))
                        .setOnCompleteHandler((c) =>
                        {
                            TutorialClickOnFirstDoorInCorridorStart.Dispatch();

                            _tapEnabled = true;
                        });
            });
        }
    }

    protected override void Start()
    {
        base.Start();

        _swipeEnabled = true;
        _tapEnabled = true;

        // Optional object; when found it is kept at this view's position each frame and reset to
        // the origin on disable.
        var soundManagerPlayer = GameObject.Find("SoundManagerPlayer");
        if (soundManagerPlayer != null)
        {
            _soundManagerTransform = soundManagerPlayer.transform;
        }

        foreach (var room in RoomPositions)
        {
            _positionsX.Add(room.transform.position.x);
        }

        // The limits come from the positions themselves, so they hold whatever the list order.
        _leftLimit = _positionsX.Min();
        _rightLimit = _positionsX.Max();

        var corridorDoorGroup = ItemGroupConfigModel.GetConfig("CorridorDoors");
        _doorsConfigData = ItemServices.GetSortedListItem(corridorDoorGroup, ItemServices.SortOrder.ASC);

        // Rooms and sorted configs are paired by index, so there must be at least as many configs
        // as rooms; a repeated room transform would throw on Add.
        for (int i = 0; i < RoomPositions.Count; i++)
        {
            _doors.Add(RoomPositions[i], _doorsConfigData[i]);
        }

        // The next-door tutorial runs only after the go-to-corridor tutorial, only if it has not
        // yet been shown, and only when the AllClassesUnlockCost item is not owned.
        if (mapStateModel.IsTutorialGoToCorridorShown() && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown() && !inventoryStateModel.HasItem("AllClassesUnlockCost"))
        {
            _swipeEnabled = false;

            NextDoorTutorial();
        }
        else if (mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            _swipeEnabled = true;
        }

        // Runs after the pairing, since it finds each door's transform through _doors.
        FillUnlockedDoorsList();

        // Owning that item skips the next-door tutorial by marking it shown.
        if (!mapStateModel.IsTutorialCheckNextDoorInCorridorShown() && inventoryStateModel.HasItem("AllClassesUnlockCost"))
        {
            mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
        }

        if (!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            _startClickOnFirstDoorCorridorTutorial = true;
        }

        LeftCorridorArrowButtonClick.AddListener(OnLeftCorridorArrowButtonClick);
        RightCorridorArrowButtonClick.AddListener(OnRightCorridorArrowButtonClick);

        // Returning from a door: the config index is 1-based, so the camera jumps to that door's
        // own room and then tweens to the next. For example, index 3 jumps to _positionsX[2] and
        // glides to _positionsX[3].
        if (LevelLoader.MoveToNextDoor)
        {
            GoToDoor(LevelLoader.doorConfigData.index - 1);
            TweenToDoor(LevelLoader.doorConfigData.index);
            LevelLoader.MoveToNextDoor = false;
        }
        else
        {
            // Otherwise the camera starts at the last entry in the unlocked list, which is the
            // highest-sorted unlocked door.
            ItemConfigData lastUnlockedDoorConfigData = null;

            foreach (var door in _unlockedDoorsConfigDatas)
            {
                if (mapStateModel.DoorIsUnlocked(door.id))
                {
                    lastUnlockedDoorConfigData = door;
                }
            }

            if (lastUnlockedDoorConfigData != null)
            {
                // A ComingSoon door is passed over in favour of the room just before it.
                if (lastUnlockedDoorConfigData.id.Contains("ComingSoon"))
                {
                    GoToDoor(lastUnlockedDoorConfigData.index - 2);
                }
                else
                {
                    GoToDoor(lastUnlockedDoorConfigData.index - 1);
                }
            }
        }
    }

    /// <summary>
    /// Starting a drag cancels any fling or camera tween so the finger takes over.
    /// </summary>
    private void OnDragStart(DragInfo info)
    {
        if (!_swipeEnabled)
        {
            return;
        }

        _speed = info.delta.x;

        if (_speed < 0)
        {
            _direction = 1;
        }
        else
        {
            _direction = -1;
        }

        if (_camTween != null)
            _camTween.destroy();

        _updateCamPosition = false;
    }

    private void OnDragging(DragInfo info)
    {
        if (!_swipeEnabled)
        {
            return;
        }

        _speed = info.delta.x;

        if (_speed < 0)
        {
            _direction = 1;
        }
        else
        {
            _direction = -1;
        }

        // The drag delta is scaled by 1/100, so a delta of -50 moves the camera 0.5 to the right.
        _newPosition.x = Camera.transform.position.x - (_speed / 100f);
        _newPosition.y = Camera.transform.position.y;
        _newPosition.z = Camera.transform.position.z;

        // A step that would reach or pass an end room is dropped, not clamped, so the camera stays
        // where it was.
        if (_newPosition.x <= _leftLimit)
        {
            return;
        }
        if (_newPosition.x >= _rightLimit)
        {
            return;
        }

        Camera.transform.position = _newPosition;
    }

    private void OnDragEnd(DragInfo info)
    {
        if (!_swipeEnabled)
        {
            return;
        }

        _speed = info.delta.x;
        // On release the last delta becomes the fling velocity that LateUpdate consumes.
        _updateCamPosition = true;

        if (_speed < 0)
        {
            _direction = 1;
        }
        else
        {
            _direction = -1;
        }

        // Zero marks the snap targets as not yet chosen, so CheckForDoor picks fresh ones for this
        // fling.
        _checkNextRight = 0;
        _checkNextLeft = 0;
    }

    private void LateUpdate()
    {
        if (_swipeEnabled)
        {
            // While swiping is off, the arrows keep whatever state they were last given.
            UpdateArrows();
        }

        if (_updateCamPosition)
        {
            // A fling moves the camera speed/10 units per second, so a speed of -250 moves it
            // right at 25 units/s.
            _newPosition.x = Camera.transform.position.x - (_speed / 10f) * Time.deltaTime;
            _newPosition.y = Camera.transform.position.y;
            _newPosition.z = Camera.transform.position.z;

            // A fling that reaches or passes an end room stops on that room.
            if (_newPosition.x <= _leftLimit)
            {
                _newPosition.x = _leftLimit;
                Camera.transform.position = _newPosition;
                _updateCamPosition = false;
                UpdateLayers();
                return;
            }
            if (_newPosition.x >= _rightLimit)
            {
                _newPosition.x = _rightLimit;
                Camera.transform.position = _newPosition;
                _updateCamPosition = false;
                UpdateLayers();
                return;
            }

            Camera.transform.position = _newPosition;

            // Deceleration tier by speed magnitude; the positive and negative tables match.
            if (_speed > 400)
            {
                _decreasingSpeed = 7500;
            }
            else if (_speed > 300)
            {
                _decreasingSpeed = 3500;
            }
            else if (_speed > 200)
            {
                _decreasingSpeed = 1500;
            }
            else if (_speed > 100)
            {
                _decreasingSpeed = 500;
            }
            else if (_speed > 50)
            {
                _decreasingSpeed = 350;
            }
            else if (_speed > 30)
            {
                _decreasingSpeed = 200;
            }
            else if (_speed > 15)
            {
                _decreasingSpeed = 100;
            }

            if (_speed < -400)
            {
                _decreasingSpeed = 7500;
            }
            else if (_speed < -300)
            {
                _decreasingSpeed = 3500;
            }
            else if (_speed < -200)
            {
                _decreasingSpeed = 1500;
            }
            else if (_speed < -100)
            {
                _decreasingSpeed = 500;
            }
            else if (_speed < -50)
            {
                _decreasingSpeed = 350;
            }
            else if (_speed < -30)
            {
                _decreasingSpeed = 200;
            }
            else if (_speed < -15)
            {
                _decreasingSpeed = 100;
            }

            // Half the tier times the frame time is pushed against the motion. With speed -250
            // (tier 1500) and a 0.02 s frame, speed becomes -235.
            _speed += (_decreasingSpeed * Time.deltaTime  * 0.5f) * _direction;

            // Once below 150 in magnitude, the fling starts watching for the next room. Speed is
            // then held at no less than 85, so the camera keeps coasting at 8.5 units/s until
            // CheckForDoor or an end room stops it.
            if (_direction == 1)
            {
                if (_speed > -150)
                {
                    CheckForDoor(_direction);
                }

                if (_speed > -85)
                {
                    _speed = -85;
                }
            }
            else if (_direction == -1)
            {
                if (_speed < 150)
                {
                    CheckForDoor(_direction);
                }

                if (_speed < 85)
                {
                    _speed = 85;
                }
            }
        }

        // Parallax layers update after the camera has its final position for the frame.
        UpdateLayers();
    }

    private void Update()
    {
        if (_soundManagerTransform != null)
        {
            _soundManagerTransform.position = this.transform.position;
        }
    }

    private void ResetSoundManagerPosition()
    {
        if (_soundManagerTransform != null)
        {
            _soundManagerTransform.position = Vector3.zero;
        }
    }

    private float _checkCurrentPos;
    private float _checkNextRight;
    private float _checkNextLeft;

    /// <summary>
    /// Snaps the fling onto the neighbouring room in the travel direction. The target is chosen
    /// once per fling: the nearest room left of the camera, or the first room right of it, which
    /// relies on the x list being ascending. Both lookups find a room because LateUpdate calls this
    /// only while the camera is strictly inside the limits. When the camera reaches or passes the
    /// target, the speed and the fling stop and the camera is set exactly on that room.
    /// </summary>
    private void CheckForDoor(int direction)
    {
        _checkCurrentPos = Camera.transform.position.x;

        if (direction == -1)
        {
            if (_checkNextLeft == 0)
            {
                _checkNextLeft = _positionsX.TakeWhile(p => p < Camera.transform.position.x).Last();
            }
        }
        else if (direction == 1)
        {
            if (_checkNextRight == 0)
            {
                _checkNextRight = _positionsX.First(p => p > Camera.transform.position.x);
            }
        }

        if (_checkCurrentPos >= _checkNextRight && _checkNextRight != 0)
        {
            _speed = 0;
            _updateCamPosition = false;

            var position = new Vector3(_checkNextRight, Camera.transform.position.y, Camera.transform.position.z);

            Camera.transform.position = position;
        }

        if (_checkCurrentPos <= _checkNextLeft && _checkNextLeft != 0)
        {
            _speed = 0;
            _updateCamPosition = false;
            _updateSpeed = false;

            var position = new Vector3(_checkNextLeft, Camera.transform.position.y, Camera.transform.position.z);

            Camera.transform.position = position;
        }
    }

    /// <summary>
    /// Each layer offsets itself by the camera's x movement since its previous call.
    /// </summary>
    private void UpdateLayers()
    {
        CloudsLayer.UpdateParallax();
        SecondLayer.UpdateParallax();
        ThirdLayer.UpdateParallax();
    }

    /// <summary>
    /// Tweens in half a second to the nearest room; on an exact tie between two rooms the later one
    /// in the list wins, because the comparison is strict.
    /// </summary>
    private void MoveToDoor()
    {
        if (!_swipeEnabled)
        {
            return;
        }

        var currentPos = Camera.transform.position.x;

        var closestPos = _positionsX.Aggregate((x, y) => Math.Abs(x - currentPos) < Math.Abs(y - currentPos) ? x : y);

        var newPosition = new Vector3(closestPos, Camera.transform.position.y, Camera.transform.position.z);

        var goTweenConfig = new GoTweenConfig().position(newPosition, false);

        _camTween = new GoTween(Camera.transform, .5f, goTweenConfig);

        Go.addTween(_camTween);

    }

    /// <summary>
    /// Waits two seconds, then settles on the nearest room through MoveToDoor.
    /// </summary>
    private IEnumerator MoveCameraToClosest()
    {
        yield return new WaitForSeconds(2f);

        MoveToDoor();
    }

    /// <summary>
    /// Replaces any running camera tween with a 0.7 s ease-out glide to the given x, keeping y and
    /// z.
    /// </summary>
    private void MoveCamera(float positionX)
    {
        if (_camTween != null)
            _camTween.destroy();

        var newPosition = new Vector3(positionX, Camera.transform.position.y, Camera.transform.position.z);

        var goTweenConfig = new GoTweenConfig().position(newPosition, false).setEaseType(GoEaseType.CubicOut);

        _camTween = new GoTween(Camera.transform, .7f, goTweenConfig);

        Go.addTween(_camTween);
    }

    /// <summary>
    /// The chosen door is stored on LevelLoader so that a later return can tween to the next door.
    /// The map loads for any door other than index 1, or whenever the loader asks for the map after
    /// the first level; otherwise a match starts straight in the first level.
    /// </summary>
    private void GoToMap()
    {
        LevelLoader.doorConfigData = _currentDoorConfigData;

        if ((_currentDoorConfigData != null && _currentDoorConfigData.index != 1) || LevelLoader.Loader.LoadMapAfterFirstLevel())
        {
            LevelLoader.LoadMap();
        }
        else
        {
            LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);

            LevelLoader.LoadLevel();
        }
    }

    private Transform _soundManagerTransform;

    /// <summary>
    /// Needs _currentDoorConfigData to be set, as OnShortTap does before calling it. While swipes
    /// are off, as during the tutorials, a door click records the first-door tutorial as shown.
    /// </summary>
    public void ClickOnDoor()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main, false);

        if (!_swipeEnabled)
        {
            mapStateModel.SetTutorialClickOnFirstDoorInCorridorShown();
        }

        analytics.ClassEnteredEvent(_currentDoorConfigData.id);

        GoToMap();
    }

    /// <summary>
    /// Only configs of type Item count. It runs again on each unlock signal: the Contains checks
    /// keep the list free of duplicates, and a later door's unlock visual plays only the first time
    /// that door is listed.
    /// </summary>
    private void FillUnlockedDoorsList()
    {
        for (int i = 0; i < _doorsConfigData.Count; i++)
        {
            if (_doorsConfigData[i].itemType.Equals(ItemType.Item))
            {
                // Non-first doors are added once each, when unlocked, and play the unlock visual.
                if (i > 0)
                {
                    if (mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id) && !_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]))
                    {
                        _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);

                        // Reverse lookup from a config to its room transform.
                        var currentTransform = _doors.FirstOrDefault(x => x.Value == _doorsConfigData[i]).Key;

                        if (mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id))
                        {
                            var unlockDoor = currentTransform.GetComponent<UnlockDoorController>();

                            if (unlockDoor != null)
                            {
                                unlockDoor.Unlock();
                            }
                        }
                    }
                }
                else
                {
                    // The first door is always unlocked and recorded as such, and listed once.
                    if (!_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]))
                    {
                        _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
                    }
                    // Unlike later doors, the first door triggers its unlock visual on every call.
                    var currentTransform = _doors.FirstOrDefault(x => x.Value == _doorsConfigData[i]).Key;

                    var unlockDoor = currentTransform.GetComponent<UnlockDoorController>();

                    if (unlockDoor != null)
                    {
                        unlockDoor.Unlock();
                    }

                    if (!mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id))
                    {
                        mapStateModel.AddToUnlockedDoors(_doorsConfigData[i].id);
                    }
                }
            }
        }
    }

    private void OnShortTap(Vector2 pos)
    {
        if (!_tapEnabled)
        {
            return;
        }

        // Casts from the main camera, up to 1000 units.
        _ray = Camera.main.ScreenPointToRay(pos);

        if (Physics.Raycast(_ray, out _hit, 1000))
        {
            // Only colliders that sit on a room anchor transform count as doors.
            if (_doors.ContainsKey(_hit.collider.transform))
            {
                _doors.TryGetValue(_hit.collider.transform, out _currentDoorConfigData);
                ClickOnDoor();
            }

            // Checked separately, so one hit can count as both a door and a paper prop.
            if (_hit.transform.name.Contains("Paper"))
            {
                _hit.transform.GetComponent<PapersController>().PlayAnim();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The arrow listeners are added in Start, so they are removed here rather than in
        // OnDisable.
        LeftCorridorArrowButtonClick.RemoveListener(OnLeftCorridorArrowButtonClick);
        RightCorridorArrowButtonClick.RemoveListener(OnRightCorridorArrowButtonClick);

        soundManager.StopSound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.BirdsSound, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.TaxiSound, TabTale.SoundLayer.Main);
    }

    /// <summary>
    /// Within one unit of an end room, the arrow on that side is hidden; otherwise it is shown.
    /// With a left limit of 0, x 0.5 hides the left arrow and x 1.5 shows it. At exactly one unit
    /// from a limit neither call fires and the arrow keeps its state. Nothing changes while
    /// UIMap.Map is null.
    /// </summary>
    private void UpdateArrows()
    {
        if (Camera.transform.position.x < _leftLimit + 1 && UIMap.Map != null)
        {
            UIMap.Map.OnLeftCorridorArrowButtonChanged(false, true);
        }

        if (Camera.transform.position.x > _rightLimit - 1 && UIMap.Map != null)
        {
            UIMap.Map.OnRightCorridorArrowButtonChanged(false, true);
        }

        if (Camera.transform.position.x > _leftLimit + 1 && UIMap.Map != null)
        {
            UIMap.Map.OnLeftCorridorArrowButtonChanged(true, true);
        }

        if (Camera.transform.position.x < _rightLimit - 1 && UIMap.Map != null)
        {
            UIMap.Map.OnRightCorridorArrowButtonChanged(true, true);
        }
    }

    private void OnLeftCorridorArrowButtonClick()
    {
        if (!_swipeEnabled)
        {
            return;
        }

        // Any click stops a fling; a click during a running tween is then ignored.
        _updateCamPosition = false;

        if (_camTween != null && _camTween.state == GoTweenState.Running)
        {
            return;
        }

        // Nearest room strictly left of the camera, so sitting on a room moves to the previous
        // one.
        var closestPos = _positionsX.TakeWhile(p => p < Camera.transform.position.x).Last();

        MoveCamera(closestPos);
    }

    private void OnRightCorridorArrowButtonClick()
    {
        if (!_swipeEnabled)
        {
            return;
        }


        _updateCamPosition = false;

        if (_camTween != null && _camTween.state == GoTweenState.Running)
        {
            return;
        }

        // The 0.1 margin skips the room the camera is sitting on, so the camera advances to the
        // next room on the right.
        var closestPos = _positionsX.First(p => p > Camera.transform.position.x + 0.1f);

        MoveCamera(closestPos);
    }

    /// <summary>
    /// Locks input and hides both arrows. After one second it glides for two seconds to the second
    /// room, marks the tutorial shown, announces it and re-enables taps; swipes stay off.
    /// </summary>
    private void NextDoorTutorial()
    {
        _swipeEnabled = false;
        _tapEnabled = false;

        LeftCorridorArrowButtonChanged.Dispatch(false, true);
        RightCorridorArrowButtonChanged.Dispatch(false, true);

        Observable.Timer(new TimeSpan(0, 0, 1)).Subscribe(_ =>
        {
            Go.to(Camera.transform, 2f, new GoTweenConfig()
                    .position(new Vector3(_positionsX[1], 0, Camera.transform.position.z), false)
                    .setEaseType(GoEaseType.SineOut))
                    .setOnCompleteHandler((c) =>
                    {
                        mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
                        CheckNextDoorTutorialInCorridorStart.Dispatch();

                        _tapEnabled = true;
                    });
        });
    }
    
    private void GoToDoor(int index)
    {
        // Instant jump; index is a 0-based room index and must be in range.
        Camera.transform.position = new Vector3(_positionsX[index], 0, Camera.transform.position.z);
        
    }

    /// <summary>
    /// Kept so that OnDisable can destroy it mid-flight.
    /// </summary>
    private GoTween _moveToNextDoorTween;

    /// <summary>
    /// Locks input, waits one second, glides for 1.5 s to the given room, then re-enables swipes
    /// and taps.
    /// </summary>
    private void TweenToDoor(int index)
    {
        _swipeEnabled = false;
        _tapEnabled = false;

        Observable.Timer(new TimeSpan(0, 0, 1)).Subscribe(_ =>
        {
            _moveToNextDoorTween = Go.to(Camera.transform, 1.5f, new GoTweenConfig()
                    .vector3Prop("position", new Vector3(_positionsX[index], 0, Camera.transform.position.z), false)
                    .setEaseType(GoEaseType.SineInOut));
            _moveToNextDoorTween.setOnCompleteHandler((c) =>
                    {
                        _swipeEnabled = true;
                        _tapEnabled = true;
                    });
        });
    }
}
