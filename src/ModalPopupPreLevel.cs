/*
 * Shows the pre-level popup for one map level and then either starts that level or just closes.
 * The PreLevelPopupModalStarted signal, subscribed in Awake, carries a level index. That index is
 * resolved through the "Default" map config to a level name and its LevelConfigData. FillPopup
 * then writes the title, stars, goal text, objective row and panel height, and the AnimationIn
 * trigger plays; the buttons become usable only when the in-animation signal arrives. Start and
 * Close both record needStartMatch and trigger AnimationOut, and the out-animation handler reads
 * that flag to decide whether to begin the match and load the level.
 */
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalPopupPreLevel : GameView 
{
	[Inject] public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }
	[Inject] public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished { get; set; }
	[Inject] public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }
	[Inject] public MapConfigModel mapConfigModel { get; set; }	
	[Inject] public LevelConfigModel  levelConfigModel { get; set; }
	[Inject] public MatchStateModel matchStateModel { get; set; }
	[Inject] public LevelStateModel levelStateModel { get; set; }
	[Inject] public GeneralParameterConfigModel generalParameterConfig { get; set; }
	[Inject] public SoundManager soundManager { get; set; }
	[Inject] public GeneralServices generalServices { get; set; }
	[Inject] public ItemServices itemServices { get; set; }
	[Inject] public DeltaDNAEventsService	analitics { get; set; } 

	private MapConfigData mapConfigData;
	private LevelConfigData levelConfigData;
	/// <summary>
	/// Set by the Start and Close click handlers and read only after the out-animation finishes, so
	/// the choice survives the animation.
	/// </summary>
	private bool needStartMatch;
	private int levelIndex;
	/// <summary>
	/// Name of the level being shown, taken from the map config; it is used to start the match and
	/// as the analytics label.
	/// </summary>
	private string levelName;	
	
	public GameObject Hard;
	public GameObject Medium;
	public Image star1;
	public Image star2;
	public Image star3;
	public Image lights;
	public Text goalScorePrefix;
	public Text goalScore;
	public Text objective1Text;
	public Image objective1Image;
	public Image objective1Background;
	
	public Sprite modeBasicSprite;
	public Sprite modeAngerManagmentSprite;
	public Sprite modeBellyRumbleSpriteMale;
	public Sprite modeBellyRumbleSpriteFemale;
	public Sprite modeFirstToFinishSprite;
	public Sprite modeNoWhereToRunSprite;
	public Sprite modeRiotSprite;
	public Sprite starOn;
	public Sprite starOff;
	
	public Text title;
	public Animator animator;
	public Button startButton;
	public Button closeButton;
	
	public RectTransform bottomPart;
	public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
	public NotConnectedPart notConnectedPart;

	public GameObject redCircleGrade;
	public Text gradeText;
	private Vector3 scaleUpVectorStars = new Vector3(1.7f, 1.7f, 1.7f);
	private Vector3 scaleUpVectorStarsGrey = new Vector3 (1.8f, 1.8f, 1.8f);
	private float popupHeight;
	private float _startingHeight;
	private float _goalAreaHeight;
	private Vector3 _startButtonOffst = Vector3.zero;

	protected override void Awake()
	{
		base.Awake ();
		preLevelPopupModalStarted.AddListener (OnPreLevelPopupModalStarted);
    }
	
	protected override void Start()
	{		
		// Defaults to not starting a match until a button is pressed.
		needStartMatch = false;
        preLevelPopupAnimationInFinished.AddListener (OnPopupAnimationInFinished);
		preLevelPopupAnimationOutFinished.AddListener (OnPopupAnimationOutFinished);
	}	
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		preLevelPopupAnimationInFinished.RemoveListener (OnPopupAnimationInFinished);
		preLevelPopupAnimationOutFinished.RemoveListener (OnPopupAnimationOutFinished);	
		preLevelPopupModalStarted.RemoveListener (OnPreLevelPopupModalStarted);
	}
	
	private void FillPopup(LevelConfigData levelData)
	{
		// Null when GetLevelConfigById finds no config for the level name; then only an error is
		// logged and the popup keeps whatever it showed before.
		if (levelData != null)
		{
			title.text = "Level " + levelData.id;
		
			GameElementData levelGrade = levelStateModel.GetLevelProgress (levelData.id, Game.LevelProgress.LEVEL_STARS);			
			// starCount indexes GameDefinitions.votes directly and sets how many of the three
			// stars are lit, e.g. 2 lights star1 and star2 and leaves star3 off.
			int starCount = levelGrade.value;
			gradeText.text = GameDefinitions.votes[starCount];
			star1.sprite = starCount >= 1 ? starOn : starOff;
			star2.sprite = starCount >= 2 ? starOn : starOff;
			star3.sprite = starCount >= 3 ? starOn : starOff;

			string objectiveText = string.Empty;
            string firstLevelPlayText = "Complete your first hairstyle!";
			// Event levels show a fixed goal. Every other mode builds the goal line from the BASIC
			// objective template filled with oneStarScore, except level id "1", which shows the
			// first-play message instead.
			if(levelData.gameMode == GameDefinitions.GameModes.EVENT_MODE )
			{
				goalScore.text = "Eat !";
			}
			else
			{
				GameDefinitions.objectives.TryGetValue(GameDefinitions.GameModes.BASIC, out objectiveText);
				objectiveText=string.Format(objectiveText, levelData.oneStarScore);			
				Debug.Log("level data: " + levelData.id);
                if (levelData.id == "1")
				{
					goalScore.text = firstLevelPlayText;

				}
				else
				{
					goalScore.text = objectiveText;				
				}
			}
		
			GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objectiveText);			
			// Only non-BASIC modes get the extra objective row with its own icon and the taller
			// heights; BASIC hides that row and uses the smaller heights.
			if(levelData.gameMode != GameDefinitions.GameModes.BASIC )
			{
		        // The mode's own template is fetched again here. Only ANGER_X_CLIENTS and
		        // COMPLETE_X_HAIRCUTS fill it with a count; the other modes show it as stored.
		        if (GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objectiveText))
		    	{
					switch(levelData.gameMode)
					{
						case GameDefinitions.GameModes.BASIC:					
					objective1Image.sprite = modeBasicSprite;
					
							break;
						case GameDefinitions.GameModes.ANGER_MANAGEMENT:
					objective1Image.sprite = modeAngerManagmentSprite;
					
							break;						
						case GameDefinitions.GameModes.BELLY_RUMBLE:
							// Belly rumble uses the male sprite only when TOM is the selected
							// cheater.
							if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
							{
								objective1Image.sprite = modeBellyRumbleSpriteMale;
							}
							else
							{
								objective1Image.sprite = modeBellyRumbleSpriteFemale;
							}							
							break;						
						case GameDefinitions.GameModes.FIRST_TO_FINISH:				
					objective1Image.sprite = modeFirstToFinishSprite;
					
							break;
						case GameDefinitions.GameModes.NOWHERE_TO_RUN:					
					objective1Image.sprite = modeNoWhereToRunSprite;
					
							break;
						case GameDefinitions.GameModes.ANGER_X_CLIENTS:											
					objectiveText=string.Format(objectiveText, levelData.minAngeredClients);
					DevDebug.LogDralara("objectiveText " + objectiveText);
					objective1Image.sprite = modeRiotSprite;
					
							break;
						case GameDefinitions.GameModes.COMPLETE_X_HAIRCUTS:
							objectiveText=string.Format(objectiveText, levelData.minFinishedHaircuts);
					objective1Image.sprite = modeNoWhereToRunSprite;
					
							DevDebug.LogDralara("objectiveText " + objectiveText);
							break;
						case GameDefinitions.GameModes.EVENT_MODE:
					objective1Image.sprite = modeRiotSprite;

							break;
					}			
					objective1Text.text = objectiveText;
					// A nonzero isSocialNetworkAllowed flag selects the taller panel. With the
					// flag at 0 the shorter one is used, which is the same case in which
					// OnPreLevelPopupModalStarted hides bottomPart.
					_startingHeight = PlayerPrefs.GetInt("isSocialNetworkAllowed") != 0
						? 1860f
						: 1444f;
					_goalAreaHeight = 284f;
					objective1Text.gameObject.SetActive(true);
					objective1Image.gameObject.SetActive(true);
					objective1Background.gameObject.SetActive(true);
					// Both the goal area's parent and the whole popup are resized so the objective
					// row fits.
					goalScore.transform.parent.gameObject.GetComponent<RectTransform>()
						.SetHeight(_goalAreaHeight);
					gameObject.GetComponent<RectTransform>().SetHeight(_startingHeight);					
		    	}
		    	else
		    	{
					// Reached when objectives has no entry for this mode; the objective row and
					// heights are then left as they were.
					Debug.LogError("Objective string for given enum is not found!");
		    	}
			}
			else
			{
				_startingHeight = PlayerPrefs.GetInt("isSocialNetworkAllowed") != 0
					? 1710f
					: 1330f;
				_goalAreaHeight = 200f;
				objective1Text.gameObject.SetActive(false);
				objective1Image.gameObject.SetActive(false);
				objective1Background.gameObject.SetActive(false);
				goalScore.transform.parent.gameObject.GetComponent<RectTransform>()
					.SetHeight(_goalAreaHeight);
				gameObject.GetComponent<RectTransform>().SetHeight(_startingHeight);
			}
		}
		else
		{
			Debug.LogError("Not exist level data for current id !");
		}
	}

	private string addPlural(int numMeals) {
		return numMeals <= 1 ? string.Empty : "s";		
	}
	
	public void OnClickHandlerStart()
	{
		needStartMatch = true;
		// The match is not started here; OnPopupAnimationOutFinished does that once the
		// out-animation signal arrives.
		animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false); 
	}

    public void OnClickHandlerClosePreLevel()
    {
        needStartMatch = false;
        // Same exit animation as Start, but with the flag cleared so the out-animation handler
        // only closes the popup.
        animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false); 
    }
	
	private void OnPopupAnimationInFinished()
	{		
		// Both buttons are enabled only after the in-animation finishes.
		startButton.interactable = true;
		closeButton.interactable = true;		
	}	
	
	private void OnPopupAnimationOutFinished()
	{
		// Reward images placed by SetFbRewardsOnNotconnectedPart are sent back to their return
		// points before the modal closes.
		itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardTokenImgHolder);
		itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardUnlockItemImageHolder);	
		gameObject.GetComponent<AppModalView>().Close();
		if (needStartMatch)
		{		
			analitics.UIInteractionEvent("PLAY_LEVEL", levelName);
			// The match state is set to this level before LevelLoader.LoadLevel is called.
			matchStateModel.StartMatchInLevel(levelName);
			LevelLoader.LoadLevel();
		}
		// Cleared in both outcomes, undoing the "PreLevelPopUp" name set when the popup opened.
		LevelLoader.Loader.onScreenPanelName = string.Empty;
	}
	
	private void OnPreLevelPopupModalStarted(int levelIndex)
	{
        // itemServices is initialised on each opening; its mapImagesHolder is used again in
        // OnPopupAnimationOutFinished.
        itemServices.Init();
        mapConfigData = mapConfigModel.GetMapConfigById ("Default");
		// levelIndex indexes the Default map's levelNames, e.g. index 0 gives the first name, and
		// that name then keys the level config lookup.
		levelName = mapConfigData.levelNames[levelIndex];
		levelConfigData = levelConfigModel.GetLevelConfigById (levelName);	
        FillPopup(levelConfigData);
        generalServices.SetFbRewardsOnNotconnectedPart(notConnectedPart.rewardSoftCurrencyNumberText,notConnectedPart.rewardHardCurrencyNumberText,notConnectedPart.rewardTokenImgHolder,notConnectedPart.rewardTokenNumberText,notConnectedPart.rewardUnlockItemImageHolder,notConnectedPart.rewardUnlockItemText);
        levelFriendsLeaderboardView.CheckLoginAndShowleaderboard(levelIndex);

		// bottomPart is hidden when the flag is 0; nothing here shows it again when the flag is
		// later set.
		if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
		{
			bottomPart.gameObject.SetActive(false);
		}
		LevelLoader.Loader.onScreenPanelName = "PreLevelPopUp";
		   
		// Triggered last, after all content and sizes are set.
		animator.SetTrigger("AnimationIn");
	}
	
	private void ToggleDifficulty(string difficulty)
	{
		switch(difficulty) 
		{
			case "Easy":
				Debug.Log("Easy");
				Medium.SetActive(false);
				Hard.SetActive(false);
				break;
			case "Medium":
				Debug.Log("Medium");
				Medium.SetActive(true);
				Hard.SetActive(false);
				break;
			case "Hard":
				Debug.Log("Hard");
				Medium.SetActive(false);
				Hard.SetActive(true);
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Pressing space swaps which of Hard and Medium is visible; if Hard is not active, Hard is
	/// shown and Medium hidden.
	/// </summary>
	private void Update() {
		if (Input.GetKeyDown("space"))
		{
			if (Hard.activeInHierarchy)
			{
				Hard.SetActive(false);
				Medium.SetActive(true);
			}
			else
			{
				Hard.SetActive(true);
				Medium.SetActive(false);
			}
		}
	}
}
