/*
 * Drives the map screen's tutorial hints: a speech balloon popup over a dark overlay, a pointing
 * hand and pulsing arrows. ManageTutorialUI picks them by the given level index and by flags in
 * MapStateModel that record which hints were already seen. ShowTutorialMessage opens the popup and
 * blocks further popups until the out animation's finish signal arrives, and the popup's button
 * becomes clickable only after the in animation's signal. Closing, by the remove button or by the
 * finish-step signal, hides the overlay, plays the out animation and stops the arrow pulses.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialMapUI : GameView {

	public GameObject EnergyObject;
	public GameObject MessageButton;
	public GameObject SettingsButton;
	public GameObject EventButton;
	public GameObject DailyRewardButton;
	public GameObject MeButton;
	public GameObject ShopButton;
	public GameObject GoToCorridorButton;
	public GameObject RemovePopupButton;
	public Text baloonText;
	public GameObject tutorialHand;
	public GameObject tutorialArrowShop;
	public GameObject tutorialArrowEvents;
	public GameObject tutorialArrowLifes;
	public Transform headAndBaloon;
	public Animator TutorialMapAnimator;
	public Animator TutorialTomAnimator;
	public TutorialBaloon tutorialBaloon;
	public GameObject tutorialDarkOverlay;
	/// <summary>
	/// Named anchors searched by SetHeadAndBaloonPosOnHolder; their GameObject names, not their
	/// list order, select the target.
	/// </summary>
	public List<Transform> tutorialPostionHolders = new List<Transform>();
	/// <summary>
	/// FadeOutTutorialPointers kills the pulse on every entry here whenever a popup closes.
	/// </summary>
	public List<Pulsar> allTutorialosArrows = new List<Pulsar>();
	public GameObject shopTutorialPosHolder;
	public GameObject characterSelTutorialPosHolder;
	public GameObject goToCorridorTutorialPosHolder;

	bool tutorialPowerupIsActive;

	bool isMysteryBoxTutShown;
	bool isShopUpgradeTutShown;
	bool isLifesOnMapTutShown;

	/// <summary>
	/// Level thresholds compared with the index given to ManageTutorialUI; for example level 4
	/// shows the shop hint, level 7 the outfit hint and level 10 the events hint.
	/// </summary>
	public static int EVENT_LEVEL_HIDE = 10;
	public static int DAILY_REWARD_LEVEL_HIDE = 3;
	public static int UNLOCK_ME_SHOP_BUTTONS = 3;
	[HideInInspector]public static int MapShopTutorialLevelIndex = 4;
	[HideInInspector]public static int MapCharSelTutorialLevelIndex = 7;
	[HideInInspector]public static int MapGoToCorridorTutorialLevelIndex = 10;
	[HideInInspector]public static int MapShowSelectHeroPopupIndex = 5;
	int tutorialLevelIndex;
	/// <summary>
	/// Starts true, so DisplayEventButton changes nothing until ManageTutorialUI has run.
	/// </summary>
	bool eventsAreDisabled = true;
	/// <summary>
	/// Gate for ShowTutorialMessage: cleared when a popup opens and set again only by the
	/// out-animation-finished signal, so only one popup shows at a time.
	/// </summary>
	bool allowFadeInPopup = true;

	//Injections
	[Inject]
	public GameObjectReferencesValid gameObjectReferencesValid { get; set; }

	[Inject]
	public NewStuffUnlocked newStuffUnlocked {get;set;}

	[Inject]
	public MapStateModel mapStateModel {get;set;}

	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel {get;set;}

	[Inject]
	public TutorialPowerupActivated tutorialPowerupActivated {get;set;}
	
	[Inject]
	public GeneralParameterConfigModel generalParameters {get;set;}

	[Inject]
	public EventSystemService eventSystemService {get;set;}
	
	[Inject]
	public SoundManager soundManager {get;set;}

	[Inject]
	public DeltaDNAEventsService analytics {get;set;}

	[Inject]
	public MysteryBoxTutorialBought mysteryBoxTutorialBought {get;set;}

	[Inject]
	public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop {get;set;}

	[Inject]
	public TutorialMapAnimInFinised tutorialMapAnimInFinised {get;set;}

	[Inject]
	public TutorialMapAnimOutFinised tutorialMapAnimOutFinised {get;set;}

	[Inject]
	public FinishTutorialMapStep finishTutorialMapStep {get;set;}

	protected override void Start()
	{
		base.Start();

		tutorialPowerupIsActive = false;
                
		// Each listener added here is removed in OnDestroy; the two lists must stay paired so that
		// signals fired after this view is gone don't call into it.
		newStuffUnlocked.AddListener(OnNewStuffUnlocked);
		mysteryBoxTutorialBought.AddListener(OnClosePopup);
		powerupUpgradedFirstTimeInShop.AddListener(OnClosePopup);
		gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
		tutorialMapAnimInFinised.AddListener(OnTutorialMapAnimInFinised);
		tutorialMapAnimOutFinised.AddListener(OnTutorialMapAnimOutFinised);
		finishTutorialMapStep.AddListener(OnFinishTutorialMapStep);

		// Both buttons start hidden; DisplayEventButton later moves the daily reward button but
		// never shows it.
		MessageButton.SetActive(false);
		DailyRewardButton.SetActive(false);
	}

	protected override void OnDestroy()
	{
        base.OnDestroy();

		newStuffUnlocked.RemoveListener(OnNewStuffUnlocked);
		mysteryBoxTutorialBought.RemoveListener(OnClosePopup);
		powerupUpgradedFirstTimeInShop.RemoveListener(OnClosePopup);
		gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
		tutorialMapAnimInFinised.RemoveListener(OnTutorialMapAnimInFinised);
		tutorialMapAnimOutFinised.RemoveListener(OnTutorialMapAnimOutFinised);
		finishTutorialMapStep.RemoveListener(OnFinishTutorialMapStep);
	}

	//Manage tutorial
	public void ManageTutorialUI(int levelIndex)
	{
		tutorialLevelIndex = levelIndex;

        // Events end up disabled only below level 10 in a non-debug build; debug builds keep them
        // enabled at any level.
        eventsAreDisabled = false;
		if (levelIndex < EVENT_LEVEL_HIDE){
			if (Debug.isDebugBuild == false){
				eventsAreDisabled = true;
			}
		} else if (levelIndex == EVENT_LEVEL_HIDE && eventSystemService.HaveAvailableEvents() && !mapStateModel.IsTutorialFirstEventShown()){
			ShowTutorialMessage("You unlocked EVENTS! Compete for rare PRIZES!");
			analytics.TutorialStepStartEvent("MAP_EVENTS");
			tutorialArrowEvents.GetComponent<Pulsar>().StartPulse(false);
			mapStateModel.SetTutorialFirstEventShown();
		}

		// Read fresh from the model on each call rather than kept between calls.
		isShopUpgradeTutShown = mapStateModel.IsTutorialFirstPowerupUpgradeShown();

		if (levelIndex == MapShopTutorialLevelIndex && !isShopUpgradeTutShown){
			// Moving the button last among its siblings draws it above the earlier siblings, so it
			// stays visible over the dimmed screen when the overlay shares its parent.
			ShopButton.gameObject.transform.SetAsLastSibling();
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
			ShowTutorialMessage("Don’t forget to UPGRADE your powerups!");
			ModalPopupShop.showUpgradeTut = true;
			analytics.TutorialStepStartEvent("MAP_SHOP_IS_OPEN");
			tutorialHand.transform.position = shopTutorialPosHolder.transform.position;
			tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x,tutorialHand.transform.localRotation.y,tutorialHand.transform.localRotation.z + 210);
			Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
			if(pulsar != null){
				pulsar.StartPulse(false);
			}
		}

		// This hint's flag is read but not set in this class, so the hint comes back on each call
		// at level 7 while the flag stays unset.
		if (levelIndex == MapCharSelTutorialLevelIndex && !mapStateModel.IsTutorialFirstOpenCharacterSelectionShown()){
			MeButton.gameObject.transform.SetAsLastSibling();
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
			ShowTutorialMessage("You have enough coins to buy a new outfit. It has special powers!");
			tutorialHand.transform.position = characterSelTutorialPosHolder.transform.position;
			tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x,tutorialHand.transform.localRotation.y,tutorialHand.transform.localRotation.z + 145);
			Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
			if(pulsar != null){
				pulsar.StartPulse(false);
			}
		}
	}

	public void StartGoToCorridorTutorial()
	{
		// Same hand-and-message pattern as the level hints, gated by its own flag.
		if (!mapStateModel.IsTutorialGoToCorridorShown()){
			GoToCorridorButton.gameObject.transform.SetAsLastSibling();
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
			ShowTutorialMessage("Let’s check out the history class!");
			tutorialHand.transform.position = goToCorridorTutorialPosHolder.transform.position;
			tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x,tutorialHand.transform.localRotation.y,tutorialHand.transform.localRotation.z + 320);
			Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
			if(pulsar != null){
				pulsar.StartPulse(false);
			}
		}
	}

	public void StartTutorialCheckNextDoorInCorridor()
	{
		// Places the hand, not the balloon, on the corridor anchor; no message is shown.
		SetHeadAndBaloonPosOnHolder("CorridorNextDoorPosHolder", tutorialHand.transform);
		tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x,tutorialHand.transform.localRotation.y,tutorialHand.transform.localRotation.z + 320);
		Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
		if(pulsar != null){
			pulsar.StartPulse(false);
		}
	}

	public void StartTutorialClickOnFirstDoorInCorridor()
	{
		SetHeadAndBaloonPosOnHolder("CorridorFirstTutorialPosHolder", tutorialHand.transform);
		tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x,tutorialHand.transform.localRotation.y,tutorialHand.transform.localRotation.z + 320); 
		Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
		if(pulsar != null){
			pulsar.StartPulse(false);
		}
	}

	IEnumerator ShowLivesOnMapTutorial()
	{
		// Waits 1.5 s first; the flag is set only after the hint appears, so stopping the
		// coroutine during the wait leaves it unrecorded.
		yield return new WaitForSeconds(1.5f);

		EnergyObject.gameObject.transform.SetAsLastSibling();
		SetHeadAndBaloonPosOnHolder("LivesOnMapTutorialPosHolder");
		ShowTutorialMessage("From now you must carefully spend your lives!");
		Pulsar pulsar = tutorialArrowLifes.transform.GetComponent<Pulsar>();
		if(pulsar != null){
			pulsar.StartPulse(false);
		}

		mapStateModel.SetLifesOnMapTutorial();
	}

	void SetHeadAndBaloonPosOnHolder(string holderName, Transform elementForPositioning = null)
	{
		if (elementForPositioning == null) elementForPositioning = headAndBaloon;
		// Linear search by GameObject name: the first match wins, and with no match the element
		// keeps its position.
		for (int i = 0; i < tutorialPostionHolders.Count; i++) {
			if(tutorialPostionHolders[i].gameObject.name == holderName){
				elementForPositioning.position = tutorialPostionHolders[i].position;
				break;
			}
		}
	}

	public void DisplayEventButton(bool display)
	{
		// Does nothing while events are disabled. Otherwise the daily reward button is anchored at
		// (-4, -262.7) when the event button shows and at (-24, -24) when it is hidden.
		if (!eventsAreDisabled){
			EventButton.SetActive(display);
			RectTransform rt = DailyRewardButton.GetComponent<RectTransform>();

			float rtPosX;
			float rtPosY;
			if (display){
				rtPosX = -4f;
				rtPosY = -262.7f;
			} else {
				rtPosX = -24f;
				rtPosY = -24f;
			}

			rt.anchoredPosition = new Vector2(rtPosX,rtPosY);
		}
	}

	public void TutorialMessageUnlockButtons()
	{
		// With UNLOCK_ME_SHOP_BUTTONS at 3 the text reads "Complete level 3 to unlock!".
		ShowTutorialMessage("Complete level "+UNLOCK_ME_SHOP_BUTTONS+" to unlock!");
		analytics.TutorialStepStartEvent("MAP_UNLOCK_ME_SHOP_BUTTONS");
	}

	public void OnClickHandlerRemovePopup()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main, false);
		OnClosePopup();
	}

	void OnClosePopup()
	{
		RemovePopupButton.SetActive(false);

		// The flag is cleared after dispatching false, so the signal fires once per activation.
		if (tutorialPowerupIsActive){
			tutorialPowerupActivated.Dispatch(false);
			tutorialPowerupIsActive = false;
		}

		// When this out animation finishes, its signal reaches OnTutorialMapAnimOutFinised, which
		// lets ShowTutorialMessage open a popup again.
		TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupOut");
		tutorialDarkOverlay.SetActive(false);
		FadeOutTutorialPointers();
	}

	public void FadeOutTutorialPointers(){

		// Kills every listed pulse, whether it was started or not.
		foreach (Pulsar pulser in allTutorialosArrows) {
			pulser.KillPulse();
		}
	}

	void OnNewStuffUnlocked(string giftGroupId)
	{

	}

	void ShowTutorialMessage(string message)
	{
		// Calls made while a popup is open or still animating out are dropped entirely, text
		// included.
		if (allowFadeInPopup){
			allowFadeInPopup = false;
			// The button stays non-interactable until the in animation reports finished, so a tap
			// can't close a half-open popup.
			RemovePopupButton.GetComponent<Button>().interactable = false;
			RemovePopupButton.SetActive(true);
			baloonText.text = message;
			// The text is set before the height is computed, so the balloon is sized for this
			// message.
			tutorialBaloon.CalculateAndSetHeight();
			tutorialDarkOverlay.SetActive(true);
			TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupIn");
			TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
		}
	}

	void OnGameObjectReferencesValid()
	{

	}

	void OnTutorialMapAnimInFinised()
	{
		RemovePopupButton.GetComponent<Button>().interactable = true;
	}

	void OnTutorialMapAnimOutFinised()
	{
		allowFadeInPopup = true;
	}

	void OnFinishTutorialMapStep()
	{
		// An active overlay means a popup is open; closing only then avoids replaying the out
		// animation on a popup that is already closed.
		if(tutorialDarkOverlay.activeSelf) OnClosePopup();
	}
}
