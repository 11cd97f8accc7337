/*
 * Shows a yearbook pop-up with three tabs of characters (patrons, watchers and hairstyles), each
 * as a grid of cells plus a larger preview of the selected entry. When the start signal fires,
 * OnPopUpStarted resets the tabs and puts OpenYearbookInNextFrame into the per-frame updater
 * chain. That method copies, filters and sorts the three config lists on one frame, then plays the
 * intro animation and fills the patron grid on the next frame. Each grid fill starts coroutines
 * that build one cell per entry and then select the first entry into itemContainer. Clicking a
 * cell moves the highlight and updates the title and description. Closing clears the grid, plays
 * the out animation and, on the finish signal, re-enables the camera's CorridorController.
 */
using UnityEngine.UI;
using UnityEngine;

using TabTale;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Injected models supply the config data, lock state and sprites. The public fields below are
/// scene references that must be assigned for the tab and grid code to run.
/// </summary>
public class ModalAllCharactersPopUp : BaseModalView
{

    [Inject]
    public SpriteStorage SpriteStorage { get; set; }

    [Inject]
    public ItemServices itemServices {get; set;}

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public PatronConfigModel patronConfigModel { get; set; }

    [Inject]
    public WatcherConfigModel watcherConfigModel { get; set; }

    [Inject]
    public HairstyleConfigModel hairstyleConfigModel { get; set; }

    [Inject]
    public ModalYearBookStarted modalYearBookStarted { get; set; }

    [Inject]
    public ModalYearBookOutFinished modalYearBookOutFinished { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics {get; set;}

    /// <summary>
    /// Working copies built by SortListByLevelUnlock from Clone() results, so filtering and
    /// reordering do not touch the models' own lists. They are rebuilt each time the pop-up opens.
    /// </summary>
    private List<PatronConfigData> allStudents = new List<PatronConfigData>();
    private List<WatcherConfigData> allTeachers = new List<WatcherConfigData>();
    private List<HairstyleConfigData> allAtributs = new List<HairstyleConfigData>();

    /// <summary>
    /// Preview area: the selected entry's image is duplicated here, and its name and description go
    /// into the two texts below.
    /// </summary>
    public GameObject itemContainer;
    public Text titleContainer;
    public Text desriptionContainer;

    /// <summary>
    /// Each tab has a button plus two title texts. The selected tab is non-interactable and shows
    /// its "Disable" title; the other tabs show their "Enable" title.
    /// </summary>
    public Button patronButton;
    public Text patronTitleEnable;
    public Text patronTitleDisable;

    public Button watcherButton;
    public Text watcherTitleEnable;
    public Text watcherTitleDisable;

    public Button atributButton;
    public Text atributTitleEnable;
    public Text atributTitleDisable;

    /// <summary>
    /// listOfItemsObj is the scroll content that holds the grid cells. itemTamplate is the cell
    /// object that is reused as the first cell and cloned for the rest.
    /// </summary>
    public GameObject scrollGridPanel;
    public GameObject listOfItemsObj;
    public GameObject itemTamplate;
    public GameObject scrollView;

    /// <summary>
    /// Set to itemTamplate on every grid fill. DileySelectCharacter reads it as the first cell to
    /// select.
    /// </summary>
    private GameObject itemTemp;
    /// <summary>
    /// The cell whose highlight is currently on, so the next click can turn that highlight off.
    /// </summary>
    private GameObject lastClickedItem;

    /// <summary>
    /// _locPosTmp is a scratch vector reused by FakeElastic, so clamping needs no new local each
    /// frame.
    /// </summary>
    private ScrollRect _scrollRect;
    private Vector3 _locPosTmp = Vector3.zero;
    private RectTransform _listOfItemsObjRectTransform;

    /// <summary>
    /// Bounds on the content's local y while the hairstyle tab is shown, enforced each frame by
    /// FakeElastic. The bottom value equals the 630 that AddItemsInPanel resets the content to.
    /// </summary>
    public float magicHairStyleSlideTopLimit  = 2100f;
    public float magicHairStyleSlideBottomLimit = 630f;

    /// <summary>
    /// Two-frame switch for OpenYearbookInNextFrame: false means "sort next", true means "fill the
    /// grid next".
    /// </summary>
    private bool openYearBook;

    private Animator anim;

    /// <summary>
    /// Multicast delegate run from Update. Methods are added to and removed from it to schedule
    /// per-frame work.
    /// </summary>
    private Updater updater;

    /// <summary>
    /// Camera whose CorridorController was disabled on open. It stays null when no such controller
    /// exists, so CloseMoadal then has nothing to re-enable.
    /// </summary>
    private Camera _mainCamera;

    protected override void Awake()
    {
        base.Awake();

        // Seeds the chain with a no-op so Update can invoke updater even after every other handler
        // has been removed.
        updater += Empty;
        // Registered in Awake, before Start, so a start signal sent right after the pop-up is
        // created still reaches OnPopUpStarted.
        modalYearBookStarted.AddListener(OnPopUpStarted);
    }

    private void Empty()
    {

    }


    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // The close signal only finishes the modal. The out animation itself is started from
        // OnClickClose.
        modalYearBookOutFinished.AddListener(CloseMoadal);
    }

    /// <summary>
    /// Removes both signal listeners so a destroyed pop-up no longer receives signals.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        modalYearBookStarted.RemoveListener(OnPopUpStarted);
        modalYearBookOutFinished.RemoveListener(CloseMoadal);
    }

    /// <summary>
    /// Runs from the updater and spreads the opening over two frames. The first call sorts the
    /// lists; the next call unhooks itself and starts the grid animation.
    /// </summary>
    private void OpenYearbookInNextFrame()
    {
        if (openYearBook)
        {
            updater -= OpenYearbookInNextFrame;
            FillGrid();
        }
        else
        {
            SortListByLevelUnlock();
            openYearBook = true;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Invokes every handler currently in the chain: Empty, and possibly
        // OpenYearbookInNextFrame and FakeElastic.
        updater();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        // Clears the grid whenever listeners are removed, so stale cells are not shown the next
        // time the pop-up opens.
        RemoveChildrenFromPanel(listOfItemsObj);
    }


    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Same cleanup on disable, so the grid is empty whenever the pop-up is reactivated.
        RemoveChildrenFromPanel(listOfItemsObj);
    }



    /// <summary>
    /// Handles the start signal. It freezes the corridor camera control, detaches the scroll
    /// content, selects the patron tab and schedules the two-step opening.
    /// </summary>
    void OnPopUpStarted()
    {
        // Picks the first camera tagged "MainCamera" from all active cameras.
        _mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        if (_mainCamera != null)
        {
            CorridorController _corridorScript = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (_corridorScript != null)
            {
                _corridorScript.enabled = false;
            }
            else
            {
                // Clearing the reference here makes CloseMoadal skip the camera when no controller
                // was disabled.
                _mainCamera = null;
            }
        }

        _scrollRect = scrollView.GetComponent<ScrollRect>();
        // With no content, dragging the scroll view moves nothing until AddItemsInPanel assigns
        // the grid.
        _scrollRect.content = null;

        // Resets the switch so the next OpenYearbookInNextFrame call sorts first, even if the
        // pop-up was opened before.
        openYearBook = false;

        // Patron tab shown as selected, matching the list that DileyAnimatioIn loads first.
        patronButton.interactable = false;
        patronTitleDisable.enabled = true;
        patronTitleEnable.enabled = false;

        watcherButton.interactable = true;
        watcherTitleDisable.enabled = false;
        watcherTitleEnable.enabled = true;

        atributButton.interactable = true;
        atributTitleDisable.enabled = false;
        atributTitleEnable.enabled = true;

        // Removing before adding keeps at most one subscription when the start signal arrives more
        // than once.
        updater -= OpenYearbookInNextFrame;
        updater += OpenYearbookInNextFrame;
    }

    /// <summary>
    /// Rebuilds the grid for one tab. It clears the panel, sends an analytics event for the list
    /// type, creates or reuses one cell per item, fills each cell a frame later and then selects
    /// the first item.
    /// </summary>
    void AddItemsInPanel<T>(GameObject root, List<T> listOfItems) where T : IConfigData
    {

        // The template is always cell 0, so selection and RemoveChildrenFromPanel depend on it
        // staying under listOfItemsObj.
        itemTemp = itemTamplate;
        RemoveChildrenFromPanel(listOfItemsObj);


        // The branch is chosen by the list's exact runtime type. For example,
        // List<WatcherConfigData> reports "Bosses".
        if (listOfItems.GetType() == typeof(List<WatcherConfigData>))
        {
            analytics.YearbookEnteredEvent("Bosses");
        }
        else if (listOfItems.GetType() == typeof(List<PatronConfigData>))
        {
            analytics.YearbookEnteredEvent("Clients");
        }
        else if (listOfItems.GetType() == typeof(List<HairstyleConfigData>))
        {
            analytics.YearbookEnteredEvent("Hairstyle");
        }

        // For three items: index 0 reuses the template, and indexes 1 and 2 become clones named
        // "item1" and "item2", parented under the grid with unit scale.
        for (var i = 0; i < listOfItems.Count; i++)
        {
            // Clones take the template's current state, which may include a child left from the
            // previous fill. FillItem clears that child before building.
            if (i > 0)
            {
                GameObject thisItem = Instantiate(itemTemp);
                thisItem.name = "item" + i;
                thisItem.transform.SetParent(listOfItemsObj.transform);
                thisItem.transform.localScale = Vector3.one;
                StartCoroutine(FillItem(thisItem, listOfItems[i]));
            }
            else
            {
                // The template cell is filled in place rather than cloned.
                StartCoroutine(FillItem(itemTemp, listOfItems[i]));
            }
        }

        // Attaching the content here lets the scroll view move the new grid.
        _scrollRect.content = listOfItemsObj.GetComponent<RectTransform>();
        if (_scrollRect != null && _scrollRect.content != null)
        {
            _listOfItemsObjRectTransform = listOfItemsObj.GetComponent<RectTransform>();
            Vector3 posTmp = _listOfItemsObjRectTransform.localPosition;
            // Starts every tab at local y 630, which is the bottom bound FakeElastic uses for
            // hairstyles.
            listOfItemsObj.GetComponent<RectTransform>().localPosition = new Vector3(posTmp.x, 630f, posTmp.z);
            // Only the hairstyle tab scrolls vertically. The patron and watcher grids stay fixed.
            _scrollRect.vertical = listOfItems.GetType() == typeof(List<HairstyleConfigData>);

            // FakeElastic runs each frame only while hairstyles are shown. Remove-then-add keeps
            // one subscription when the tab is clicked repeatedly.
            if (listOfItems.GetType() == typeof(List<HairstyleConfigData>))
            {
                updater -= FakeElastic;
                updater += FakeElastic;
            }
            else
            {
                updater -= FakeElastic;
            }
        }

        // Selects the first item after the cells are built. The list must not be empty, because
        // index 0 is read.
        StartCoroutine(DileySelectCharacter(listOfItems));
    }

    /// <summary>
    /// Clamps the content's local y into [bottom, top] every frame. For example, y = 2500 becomes
    /// 2100 and y = 400 becomes 630.
    /// </summary>
    private void FakeElastic()
    {
        // Writes only the y axis back, keeping x and z as they were.
        if (_listOfItemsObjRectTransform.localPosition.y > (magicHairStyleSlideTopLimit))
        {
            _locPosTmp = _listOfItemsObjRectTransform.localPosition;
            _locPosTmp.y = magicHairStyleSlideTopLimit;
            _listOfItemsObjRectTransform.localPosition = _locPosTmp;
        }

        if (_listOfItemsObjRectTransform.localPosition.y < (magicHairStyleSlideBottomLimit))
        {
            _locPosTmp = _listOfItemsObjRectTransform.localPosition;
            _locPosTmp.y = magicHairStyleSlideBottomLimit;
            _listOfItemsObjRectTransform.localPosition = _locPosTmp;
        }
    }

    /// <summary>
    /// Rebuilds the three working lists: cloned, with invisible entries removed, then sorted by
    /// ascending unlock level.
    /// </summary>
    private void SortListByLevelUnlock()
    {
        // Cleared first so repeated openings do not append duplicates.
        allTeachers.Clear();
        allStudents.Clear();
        allAtributs.Clear();

        List<WatcherConfigData> tempAllTeachers = watcherConfigModel.GetAllWatcherConfigs();
        for (var i = 0; i < tempAllTeachers.Count; i++)
        {
            allTeachers.Add(tempAllTeachers[i].Clone() as WatcherConfigData);
        }

        List<PatronConfigData> tempAllStudents = patronConfigModel.GetAllPatronConfigs();
        for (var i = 0; i < tempAllStudents.Count; i++)
        {
            allStudents.Add(tempAllStudents[i].Clone() as PatronConfigData);
        }

        List<HairstyleConfigData> tempAllAtributs = hairstyleConfigModel.GetAllHairstyleConfigs();
        for (var i = 0; i < tempAllAtributs.Count; i++)
        {
            allAtributs.Add(tempAllAtributs[i].Clone() as HairstyleConfigData);
        }

        // Filtering runs before sorting so hidden entries never need a parsed level.
        FilterListRemoveInvisible();



        List<KeyValuePair<int, WatcherConfigData>> allTeachersOrderBy = new List<KeyValuePair<int, WatcherConfigData>>();
        List<KeyValuePair<int, PatronConfigData>> allStudentsOrderBy = new List<KeyValuePair<int, PatronConfigData>>();
        List<KeyValuePair<int, HairstyleConfigData>> allAtributsOrderBy = new List<KeyValuePair<int, HairstyleConfigData>>();


        if (allTeachers != null)
        {

            for (var i = 0; i < allTeachers.Count; i++)
            {
                // Each watcher must have an "unlockAfterLevel" property whose value parses as an
                // int. A missing property or non-numeric text throws here.
                allTeachersOrderBy.Add(new KeyValuePair<int, WatcherConfigData>(int.Parse(allTeachers[i].properties.Find(x => x.id == "unlockAfterLevel").value), allTeachers[i]));
            }

            // OrderBy is a stable sort. For levels 5, 1, 3, 1 the result is 1, 1, 3, 5, and the
            // two level-1 entries keep their config order.
            IOrderedEnumerable<KeyValuePair<int, WatcherConfigData>> orderByAsc = allTeachersOrderBy.OrderBy(z => z.Key);


            allTeachers.Clear();
            foreach (KeyValuePair<int, WatcherConfigData> item in orderByAsc)
            {
                allTeachers.Add(item.Value);
            }
        }
        if (allStudents != null)
        {
            for (var i = 0; i < allStudents.Count; i++)
            {
                allStudentsOrderBy.Add(new KeyValuePair<int, PatronConfigData>(int.Parse(allStudents[i].properties.Find(x => x.id == "unlockAfterLevel").value), allStudents[i]));
            }

            IOrderedEnumerable<KeyValuePair<int, PatronConfigData>> orderByAsc = allStudentsOrderBy.OrderBy(z => z.Key);


            allStudents.Clear();
            foreach (KeyValuePair<int, PatronConfigData> item in orderByAsc)
            {
                allStudents.Add(item.Value);
            }
        }

        if (allAtributs != null)
        {
            for (var i = 0; i < allAtributs.Count; i++)
            {
                // Hairstyles carry the level as a direct field instead of a property, but it is
                // parsed the same way.
                allAtributsOrderBy.Add(new KeyValuePair<int, HairstyleConfigData>(int.Parse(allAtributs[i].unlockAfterLevel), allAtributs[i]));
            }

            IOrderedEnumerable<KeyValuePair<int, HairstyleConfigData>> orderByAsc = allAtributsOrderBy.OrderBy(z => z.Key);


            allAtributs.Clear();
            foreach (KeyValuePair<int, HairstyleConfigData> item in orderByAsc)
            {
                allAtributs.Add(item.Value);
            }
        }
    }

    /// <summary>
    /// Drops watchers and patrons whose "visible" property parses as false, and hairstyles whose
    /// visible flag is false. Entries without a "visible" property are kept.
    /// </summary>
    private void FilterListRemoveInvisible()
    {
        List<GenericPropertyData> gpd = null;

        if (allTeachers != null)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int i = allTeachers.Count-1; i >=0; i--)
            {
                gpd = allTeachers[i].properties;
                foreach (GenericPropertyData item in gpd)
                {
                    if (item.id.Equals("visible"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // other text.
                        if (!bool.Parse(item.value))
                        {
                            allTeachers.RemoveAt(i);
                        }
                    }
                }
            }
        }
        if (allStudents != null)
        {
            for (int i = allStudents.Count - 1; i >= 0; i--)
            {
                gpd = allStudents[i].properties;
                foreach (GenericPropertyData item in gpd)
                {
                    if (item.id.Equals("visible"))
                    {
                        if (!bool.Parse(item.value))
                        {
                            allStudents.RemoveAt(i);
                        }
                    }
                }
            }
        }
        // Hairstyles expose visibility as a bool field, so no parsing is needed.
        if (allAtributs != null)
        {
            for (int i = allAtributs.Count - 1; i >= 0; i--)
            {
                    if (!allAtributs[i].visible)
                    {
                    allAtributs.RemoveAt(i);
                    }
            }
        }
    }

    /// <summary>
    /// Builds the content of one grid cell a frame after the cell is created. It clears the cell,
    /// instantiates the item prefab inside it and wires the prefab's Button to the click handler.
    /// </summary>
    IEnumerator FillItem<T>(GameObject thisItem, T itemConfig) where T : IConfigData
    {
        // Runs after the current frame has rendered, after AddItemsInPanel has finished creating
        // and parenting every cell.
        yield return new WaitForEndOfFrame();


        // Removes whatever the cell still holds, such as a child copied from the template.
        RemoveChildrenFromContainer(thisItem);
        AllCharactersProperty charProp = null;
        List<AssetData> ad = null;
        List<GenericPropertyData> gpd = null;

        // Dispatch is on the config's runtime type. Watchers and patrons use the asset/property
        // overload; hairstyles use the typed overload.
        if (itemConfig.GetType() == typeof(WatcherConfigData))
        {
            WatcherConfigData watcherItem = itemConfig as WatcherConfigData;
            ad = watcherItem.assets;
            gpd = watcherItem.properties;
            charProp = FillContainer(null, thisItem, ad, gpd);
        }
        if (itemConfig.GetType() == typeof(PatronConfigData))
        {
            PatronConfigData patronItem = itemConfig as PatronConfigData;
            ad = patronItem.assets;
            gpd = patronItem.properties;
            charProp = FillContainer(null, thisItem, ad, gpd);
        }
        if (itemConfig.GetType() == typeof(HairstyleConfigData))
        {
            HairstyleConfigData atributItem = itemConfig as HairstyleConfigData;
            charProp = FillContainer(null, thisItem, atributItem);
        }

        // charProp is null when the entry is hidden or its prefab failed to load. Such a cell
        // stays empty and cannot be clicked.
        if (charProp != null)
        {
            // The lambda captures this cell and its config, so each button selects its own entry.
            charProp.gameObject.GetComponent<Button>().onClick.AddListener(() => OnCharacterButtonClick(thisItem, itemConfig));
        }


    }

    /// <summary>
    /// Destroys every child of root. The reverse loop visits each index once.
    /// </summary>
    void RemoveChildrenFromContainer(GameObject root)
    {
        if (root.transform.childCount > 0)
        {
            for (var i = root.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(root.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Children named exactly "item" are kept and lose only their first child. Any other child,
    /// such as the "item1", "item2" clones, is destroyed.
    /// </summary>
    void RemoveChildrenFromPanel(GameObject root)
    {
        for (var i = root.transform.childCount - 1; i >= 0; i--)
        {
            // Keeps a cell named "item" alive and empties only its content.
            if (root.transform.GetChild(i).gameObject.name.Equals("item"))
            {
                if (root.transform.GetChild(i).childCount > 0)
                {
                    Destroy(root.transform.GetChild(i).GetChild(0).gameObject);
                }
            }
            else
            {
                // Clones and any other objects under the panel are removed entirely.
                Destroy(root.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Shows an entry in the preview. The preview is cleared, then the matching FillContainer
    /// overload runs with the clicked flag, which is true unless a caller passes false.
    /// </summary>
    void SetSelectedCharacterContainer<T>(GameObject rootOj, GameObject clicked, T itemConfig, bool itemIaClicked = true)
    {
        // The preview is emptied before the new image is copied into it.
        RemoveChildrenFromContainer(clicked);

        List<AssetData> ad = null;
        List<GenericPropertyData> gpd = null;

        if (itemConfig.GetType() == typeof(WatcherConfigData))
        {
            WatcherConfigData watcherItem = itemConfig as WatcherConfigData;
            ad = watcherItem.assets;
            gpd = watcherItem.properties;

            FillContainer(rootOj, clicked, ad, gpd, itemIaClicked);
        }

        if (itemConfig.GetType() == typeof(PatronConfigData))
        {
            PatronConfigData patronItem = itemConfig as PatronConfigData;
            ad = patronItem.assets;
            gpd = patronItem.properties;
            FillContainer(rootOj, clicked, ad, gpd, itemIaClicked);
        }
        if (itemConfig.GetType() == typeof(HairstyleConfigData))
        {
            HairstyleConfigData atributItem = itemConfig as HairstyleConfigData;
            FillContainer(rootOj, clicked, atributItem, itemIaClicked);
        }

    }

    /// <summary>
    /// Builds or selects from a watcher or patron config. Assets and properties are read by id, and
    /// the last matching entry wins. Hidden entries do nothing and return null. With no cell and no
    /// click, it instantiates the prefab into clicked and returns its component. On a click, it
    /// updates the highlight, preview and texts, then returns null.
    /// </summary>
    AllCharactersProperty FillContainer(GameObject rootOj, GameObject clicked, List<AssetData> ad, List<GenericPropertyData> gpd, bool itemIaClicked = false)
    {
        AllCharactersProperty _allCharactersPropertyTmp = null;
        string unlockImage = string.Empty;
        string lockImage = string.Empty;
        string prefabPath = string.Empty;
        string unlockDesription = string.Empty;
        string lockDesription = string.Empty;
        string unlockAfterLevel = string.Empty;
        string yearbooknamelocked = string.Empty;
        string yearbooknameunlocked = string.Empty;
        bool visible = false;

        // An id whose asset type does not match logs an error and leaves that path empty.
        foreach (AssetData item in ad)
        {
            if ("prefabPath" == item.id)
            {
                if (item.assetType == AssetType.Prefab)
                {
                    prefabPath = item.value;
                }
                else
                {
                    Debug.LogError("Error no " + AssetType.Prefab);
                }
            }

            if ("unlockImage" == item.id)
            {
                if (item.assetType == AssetType.Image)
                {
                    unlockImage = item.value;
                }
                else
                {
                    Debug.LogError("Error no " + AssetType.Image);
                }
            }

            if ("lockImage" == item.id)
            {
                if (item.assetType == AssetType.Image)
                {
                    lockImage = item.value;
                }
                else
                {
                    Debug.LogError("Error no " + AssetType.Image);
                }
            }

        }
        // Property values stay as strings. Only "visible" is parsed to bool here.
        foreach (GenericPropertyData item in gpd)
        {
            if ("unlockdescription" == item.id)
            {
                unlockDesription = item.value;
            }
            if ("lockdescription" == item.id)
            {
                lockDesription = item.value;
            }
            if ("unlockAfterLevel" == item.id)
            {
                unlockAfterLevel = item.value;
            }
            if ("visible" == item.id)
            {
                visible = bool.Parse(item.value);
            }
            if ("yearbooknamelocked" == item.id)
            {
                yearbooknamelocked = item.value;
            }
            if ("yearbooknameunlocked" == item.id)
            {
                yearbooknameunlocked = item.value;
            }
        }

        // A missing "visible" property leaves visible false, so the entry is skipped.
        if (visible)
        {
            // Grid-build case. When rootOj is set but the clicked flag is false, neither branch
            // runs and nothing changes.
            if (!itemIaClicked && rootOj == null)
            {
                if (prefabPath == null) return _allCharactersPropertyTmp;
                try
                {
                    // If Resources.Load finds no AllCharactersProperty at the path, it returns
                    // null, Instantiate throws and the catch below leaves the result null.
                    _allCharactersPropertyTmp = Instantiate(Resources.Load(prefabPath, typeof(AllCharactersProperty))) as AllCharactersProperty;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat(" TexT : {0} ", e);
                    Debug.LogErrorFormat(" rootOj : {0} ",  rootOj );

                    _allCharactersPropertyTmp = null;
                }
                // The prefab must have selectHighlight, IconImgHolder and UnlockImgHolder assigned
                // for this setup to complete.
                if (_allCharactersPropertyTmp != null)
                {
                    // The parent is set first so the local position and scale below are relative
                    // to the cell.
                    _allCharactersPropertyTmp.transform.parent = clicked.transform;
                    _allCharactersPropertyTmp.transform.localPosition = Vector3.zero;
                    _allCharactersPropertyTmp.transform.localScale = Vector3.one;
                    _allCharactersPropertyTmp.unlockDesription = unlockDesription;
                    _allCharactersPropertyTmp.lockDesription = lockDesription;
                    _allCharactersPropertyTmp.unlockAfterLevel = unlockAfterLevel;
                    _allCharactersPropertyTmp.yearbooknamelocked = yearbooknamelocked;
                    _allCharactersPropertyTmp.yearbooknameunlocked = yearbooknameunlocked;
                    _allCharactersPropertyTmp.visible = visible;
                    _allCharactersPropertyTmp.selectHighlight.gameObject.SetActive(false);
                    _allCharactersPropertyTmp.IconImgHolder.sprite = SpriteStorage.Get(unlockImage);
                    _allCharactersPropertyTmp.UnlockImgHolder.sprite = SpriteStorage.Get(lockImage);
                    // The shown image depends on lock state. For unlock level 4, the unlock image
                    // shows once IsFinishedPinAnimation(4) is true; otherwise the lock image
                    // shows.
                    if(mapStateModel.IsFinishedPinAnimation(int.Parse(unlockAfterLevel))){
                        _allCharactersPropertyTmp.UnlockImgHolder.gameObject.SetActive(false);
                        _allCharactersPropertyTmp.IconImgHolder.gameObject.SetActive(true);
                    }else{
                        _allCharactersPropertyTmp.IconImgHolder.gameObject.SetActive(false);
                        _allCharactersPropertyTmp.UnlockImgHolder.gameObject.SetActive(true);
                    }

                }

            }
            else if (itemIaClicked)
            {
                // Selection case. The cell passed as rootOj must have a first child carrying
                // AllCharactersProperty.
                RemoveChildrenFromContainer(clicked);

                // Turns off the previous cell's highlight so only one cell is highlighted at a
                // time.
                if (lastClickedItem != null)
                {
                    lastClickedItem.transform.GetChild(0).gameObject.GetComponent<AllCharactersProperty>().selectHighlight.gameObject.SetActive(false);
                }

                // Copies the cell's image into the preview at scale 1.
                itemServices.SetImageDuplicateOnItemHolder(clicked, rootOj.transform.GetChild(0).gameObject, 1.0f);


                // Remembers this cell so the next click can clear its highlight.
                lastClickedItem = rootOj;

                lastClickedItem.transform.GetChild(0).gameObject.GetComponent<AllCharactersProperty>().selectHighlight.gameObject.SetActive(true);

                // Title and description use the same lock test as the grid images. An empty or
                // non-numeric level throws here.
                if (mapStateModel.IsFinishedPinAnimation(int.Parse(unlockAfterLevel)))
                {
                    titleContainer.text = yearbooknameunlocked;
                    desriptionContainer.text = unlockDesription;
                }
                else
                {
                    titleContainer.text = yearbooknamelocked;
                    desriptionContainer.text = lockDesription;
                }
            }
        }
        // Non-null only after a successful grid build.
        return _allCharactersPropertyTmp;
    }

    /// <summary>
    /// Hairstyle version of the method above. It reads the same values from typed fields instead of
    /// asset and property lists; the branches behave the same way.
    /// </summary>
    AllCharactersProperty FillContainer(GameObject rootOj, GameObject clicked, HairstyleConfigData atribut, bool itemIaClicked = false)
    {
        AllCharactersProperty _allCharactersPropertyTmp = null;
        string unlockImage = string.Empty;
        string lockImage = string.Empty;
        string prefabPath = string.Empty;
        string unlockDesription = string.Empty;
        string lockDesription = string.Empty;
        string unlockAfterLevel = string.Empty;
        string yearbooknamelocked = string.Empty;
        string yearbooknameunlocked = string.Empty;
        bool visible = false;

        // The level is held as text so the same int.Parse checks as the other overload apply.
        prefabPath = atribut.prefabPath;
        unlockImage = atribut.unlockImage;
        lockImage = atribut.lockImage;
        unlockDesription = atribut.unlockDescription;
        lockDesription = atribut.lockDescription;
        unlockAfterLevel = atribut.unlockAfterLevel.ToString();
        visible = atribut.visible;
        yearbooknamelocked = atribut.yearbooknamelocked;
        yearbooknameunlocked = atribut.yearbooknameunlocked;

        if (visible)
        {
            // Uses SetParent, which keeps the world position by default like the parent setter.
            // The position is then reset to the cell's origin.
            if (!itemIaClicked && rootOj == null)
            {
                if (prefabPath == null) return _allCharactersPropertyTmp;
                try
                {
                    _allCharactersPropertyTmp = Instantiate(Resources.Load(prefabPath, typeof(AllCharactersProperty))) as AllCharactersProperty;
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat(" TexT : {0} ", e);
                    Debug.LogErrorFormat(" rootOj : {0} ",  rootOj );

                    _allCharactersPropertyTmp = null;
                }
                if (_allCharactersPropertyTmp != null)
                {
                    _allCharactersPropertyTmp.transform.SetParent(clicked.transform);
                    _allCharactersPropertyTmp.transform.localPosition = Vector3.zero;
                    _allCharactersPropertyTmp.transform.localScale = Vector3.one;
                    _allCharactersPropertyTmp.unlockDesription = unlockDesription;
                    _allCharactersPropertyTmp.lockDesription = lockDesription;
                    _allCharactersPropertyTmp.unlockAfterLevel = unlockAfterLevel;
                    _allCharactersPropertyTmp.yearbooknamelocked = yearbooknamelocked;
                    _allCharactersPropertyTmp.yearbooknameunlocked = yearbooknameunlocked;
                    _allCharactersPropertyTmp.visible = visible;
                    _allCharactersPropertyTmp.selectHighlight.gameObject.SetActive(false);
                    _allCharactersPropertyTmp.IconImgHolder.sprite = SpriteStorage.Get(unlockImage);
                    _allCharactersPropertyTmp.UnlockImgHolder.sprite = SpriteStorage.Get(lockImage);
                    if (mapStateModel.IsFinishedPinAnimation(int.Parse(unlockAfterLevel)))
                    {
                        _allCharactersPropertyTmp.UnlockImgHolder.gameObject.SetActive(false);
                        _allCharactersPropertyTmp.IconImgHolder.gameObject.SetActive(true);
                    }
                    else
                    {
                        _allCharactersPropertyTmp.IconImgHolder.gameObject.SetActive(false);
                        _allCharactersPropertyTmp.UnlockImgHolder.gameObject.SetActive(true);
                    }
                }

            }
            else if (itemIaClicked)
            {
                RemoveChildrenFromContainer(clicked);

                if (lastClickedItem != null)
                {
                    lastClickedItem.transform.GetChild(0).gameObject.GetComponent<AllCharactersProperty>().selectHighlight.gameObject.SetActive(false);
                }
                // The selected cell's first child is duplicated into the preview, as in the other
                // overload.
                itemServices.SetImageDuplicateOnItemHolder(clicked, rootOj.transform.GetChild(0).gameObject, 1.0f);

                lastClickedItem = rootOj;
                lastClickedItem.transform.GetChild(0).gameObject.GetComponent<AllCharactersProperty>().selectHighlight.gameObject.SetActive(true);

                if (mapStateModel.IsFinishedPinAnimation(int.Parse(unlockAfterLevel)))
                {
                    titleContainer.text = yearbooknameunlocked;
                    desriptionContainer.text = unlockDesription;
                }
                else
                {
                    titleContainer.text = yearbooknamelocked;
                    desriptionContainer.text = lockDesription;
                }
            }
        }
        return _allCharactersPropertyTmp;
    }

    /// <summary>
    /// Handler for the close-finished signal. It restores corridor camera control and closes the
    /// modal.
    /// </summary>
    void CloseMoadal()
    {
        // Non-null only when OnPopUpStarted found and disabled a CorridorController.
        if (_mainCamera != null)
        {
            CorridorController _corridorScript = _mainCamera.gameObject.GetComponent<CorridorController>();
            if (_corridorScript != null)
            {
                _corridorScript.enabled = true;
            }

        }
        // The pop-up's GameObject must also carry an AppModalView.
        gameObject.GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Second step of the opening: plays the intro animation, then fills the patron grid after a
    /// delay.
    /// </summary>
    void FillGrid()
    {
        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }
        // The Animator is fetched once and cached for both the in and out triggers.
        anim.SetTrigger("AnimationIn");
        // The grid fill waits 0.3 s after the intro trigger.
        StartCoroutine(DileyAnimatioIn(0.3f));
    }

    /// <summary>
    /// After the delay, loads the patron list into the grid.
    /// </summary>
    IEnumerator DileyAnimatioIn(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Opens on patrons, matching the tab state set in OnPopUpStarted.
        AddItemsInPanel(scrollGridPanel, allStudents);

        StopCoroutine(DileyAnimatioIn(delay));
    }

    /// <summary>
    /// Fires the out animation two frames after the close click, after the grid was cleared in
    /// OnClickClose.
    /// </summary>
    IEnumerator DileyAnimatioOutForFrame()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Relies on the Animator cached by FillGrid.
        anim.SetTrigger("AnimationOut");
        StopCoroutine(DileyAnimatioOutForFrame());
    }

    /// <summary>
    /// Waits two end-of-frame points so each cell's FillItem, which waits one, has built its
    /// content before selection reads it.
    /// </summary>
    IEnumerator DileySelectCharacter<T>(List<T> listOfItems)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Selects list item 0 using the template cell, which AddItemsInPanel filled with that same
        // item.
        SetSelectedCharacterContainer(itemTemp, itemContainer, listOfItems[0]);

        StopCoroutine(DileySelectCharacter(listOfItems));
    }

    /// <summary>
    /// Shared click handler for every cell button. It plays the tap sound and shows the clicked
    /// entry in the preview.
    /// </summary>
    void OnCharacterButtonClick<T>(GameObject rootOj, T itemConfig)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        // The preview container is always the target, and the clicked cell becomes rootOj.
        SetSelectedCharacterContainer(rootOj, itemContainer, itemConfig);
    }


    //After UI Elements(Button )
    public void OnClickTabStudents()
    {
        // Selects the student (patron) tab: its button becomes non-interactable and the other two
        // are re-enabled.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        patronButton.interactable = false;
        patronTitleDisable.enabled = true;
        patronTitleEnable.enabled = false;

        watcherButton.interactable = true;
        watcherTitleDisable.enabled = false;
        watcherTitleEnable.enabled = true;

        atributButton.interactable = true;
        atributTitleDisable.enabled = false;
        atributTitleEnable.enabled = true;

        AddItemsInPanel(scrollGridPanel, allStudents);

    }

    /// <summary>
    /// Selects the teacher (watcher) tab with the same button and title swap, then rebuilds the
    /// grid with watchers.
    /// </summary>
    public void OnClickTabTeachers()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        patronButton.interactable = true;
        patronTitleDisable.enabled = false;
        patronTitleEnable.enabled = true;

        watcherButton.interactable = false;
        watcherTitleDisable.enabled = true;
        watcherTitleEnable.enabled = false;

        atributButton.interactable = true;
        atributTitleDisable.enabled = false;
        atributTitleEnable.enabled = true;

        AddItemsInPanel(scrollGridPanel, allTeachers);
    }


    /// <summary>
    /// Selects the hairstyle tab. Its grid is the only one that scrolls, with clamping by
    /// FakeElastic.
    /// </summary>
    public void OnClickTabAtributs()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        patronButton.interactable = true;
        patronTitleDisable.enabled = false;
        patronTitleEnable.enabled = true;

        watcherButton.interactable = true;
        watcherTitleDisable.enabled = false;
        watcherTitleEnable.enabled = true;

        atributButton.interactable = false;
        atributTitleDisable.enabled = true;
        atributTitleEnable.enabled = false;

        AddItemsInPanel(scrollGridPanel, allAtributs);
    }

    /// <summary>
    /// Close button handler. It plays the close sound, clears the grid and starts the out
    /// animation.
    /// </summary>
    public void OnClickClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main);
        DevDebug.LogDralara("+++ OnClickClose RemoveChildrenFromPanel( listOfItemsObj )");
        // The grid is cleared before the animation so cells do not stay behind after the pop-up
        // closes.
        RemoveChildrenFromPanel(listOfItemsObj);
        // The modal itself closes only when the close-finished signal reaches CloseMoadal.
        StartCoroutine(DileyAnimatioOutForFrame());
    }

    /// <summary>
    /// Signature for the per-frame handler chain: no parameters and no result.
    /// </summary>
    private delegate void Updater();
}
