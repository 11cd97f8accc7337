/*
 * Runs the pre-level booster offer, a six-second countdown during which the player can get one
 * SummonTom by watching a rewarded ad or paying its coin cost. When short of soft currency, a coin
 * pack is bought first. OnPreBoosterStarted resets the counters and adds TickingBoosterTimer to
 * the updater delegate that Update invokes every frame. Removing it pauses the countdown while an
 * ad or purchase is pending, and adding it back resumes it. Every exit (timeout, close, back
 * button, purchase or watched ad) goes through ClosePanelAndStartGame. That method sends
 * analytics, plays AnimationOut and dispatches briefingFinished, and after the out-animation a
 * 0.3-second coroutine reports whether a booster was gained and closes the modal.
 */
using System.Collections;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.context.api;

public class ModalPopupPrelevelBooster : BaseModalView, IBackButtonListener
{
	/// <summary>
	/// Per-frame hook; it always holds Empty, and TickingBoosterTimer is added only while the
	/// countdown runs.
	/// </summary>
	private delegate void Updater();
	
	public Text Titletext;
	public Image Fill;
	public Text Counter;
	public Button WatchVideo;
	public Text coinBoxAmount;
	public Text coinButtonPriceAmount;
	
	/// <summary>
	/// Coin price of SummonTom, read from its first cost entry on each enable.
	/// </summary>
	private int coinCost;
	private bool buySuccessful;
	private Animator animator;
	private Updater updater;
	
	public Sprite tom_icon;
	public Sprite tammy_icon;
	public Image IconHolder;
	
	[Inject] public SoundManager soundManager { get; set; }
	[Inject] public IRewardedAds iRewaredAds { get; set; } 
	[Inject] public StoreManager storeManager { get; set; }
	[Inject] public NetworkCheck networkCheck { get; set; }
	[Inject] public MapStateModel mapStateModel { get; set; }
	[Inject] public ItemConfigModel itemConfigModel { get; set; }
	[Inject] public LevelTogglePause levelTogglePause { get; set; }
	[Inject] public BriefingFinished								briefingFinished { get; set; }
	[Inject] public CurrencyStateModel currencyStateModel { get; set; }
	[Inject] public ProgressStateModel progressStateModel { get; set; }
	[Inject] public InterstitialChecker interstitialChecker { get; set; } 
	[Inject] public InventoryStateModel inventory { get; set; }
	[Inject] public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }
	[Inject] public CurrencyStateChanged currencyStateChanged { get; set; }
	[Inject] public DeltaDNAEventsService analytics { get; set; }
	[Inject] public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
	[Inject] public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
	[Inject] public ModalPrelevelBoosterStarted prelevelBoosterStarted { get; set; }
	[Inject] public PreLevelPopupBoosterOpened PreLevelPopupBoosterOpened { get; set; }
	[Inject] public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
	[Inject] public BoosterNotificationAnimStarted boosterNotificationAnimStarted { get; set; }
	[Inject] public PrelevelBoosterAnimationInFinished prelevelBoosterAnimationInFinished { get; set; }
	[Inject] public PrelevelBoosterAnimationOutFinished prelevelBoosterAnimationOutFinished { get; set; }

	// free booster counter
	private float currentEndTime = 6f;
	/// <summary>
	/// Full countdown length; the fill bar shows currentEndTime / buyTime.
	/// </summary>
	private float buyTime = 6f;
	/// <summary>
	/// Last whole second shown in Counter. It only goes down, so the text changes at most once per
	/// second.
	/// </summary>
	private int currentIntTime = 6;
	/// <summary>
	/// Set when a booster was bought or earned; passed to boosterNotificationAnimStarted after the
	/// popup has closed.
	/// </summary>
	private bool showNotification;
	private int numberBoostersForCoins;
	private int numberBoostersForRV;

	float timeroll;

	protected override void Awake()
	{
		base.Awake();
		prelevelBoosterStarted.AddListener (OnPreBoosterStarted);
	}

	protected override void Start()
	{
		base.Start ();
		// Empty gives updater a target so Update never invokes a null delegate, and it stays when
		// TickingBoosterTimer is removed.
		updater += Empty;
		prelevelBoosterAnimationInFinished.AddListener (OnPrelevelBoosterAnimationInFinished);
	}	

	protected override void OnDestroy()
	{	
		base.OnDestroy();
		prelevelBoosterStarted.RemoveListener (OnPreBoosterStarted);
		prelevelBoosterAnimationInFinished.RemoveListener (OnPrelevelBoosterAnimationInFinished);
	}
	
	protected override void OnDisable()
	{
		base.OnDisable ();
		// Listeners added in OnEnable are removed here, so each enable and disable pair leaves one
		// subscription at most.
		RemoveListener();

	}

	private void RemoveListener()
	{		
		rewardedAdResultSignal.RemoveListener (OnRewardedAdResultSignal);
		prelevelBoosterAnimationOutFinished.RemoveListener (OnPreLevelBoosterAnimationFinished);
		currencyStateChanged.RemoveListener (ReloadCoins);
	}
	
	protected override void OnEnable()
	{
		base.OnEnable ();
		ItemConfigData itemConfigData = itemConfigModel.GetItem ("SummonTom");
		// The N00 format gives a whole number with group separators, e.g. 1500 becomes 1,500 in an
		// English culture.
		coinCost = itemConfigData.costs [0].value;
		coinButtonPriceAmount.text = coinCost.ToString ("N00");
		AddListener ();
	}

	private void AddListener()
	{
		rewardedAdResultSignal.AddListener (OnRewardedAdResultSignal);
		prelevelBoosterAnimationOutFinished.AddListener (OnPreLevelBoosterAnimationFinished);
		currencyStateChanged.AddListener (ReloadCoins);
	}
	
	private void Update()
	{
		updater ();
	}
	
	private void Empty()
	{
	}

	public void OnClickClose()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		ClosePanelAndStartGame();
	}

	public void OnClickBackground()
	{
		// Each background tap cuts one second from the countdown while more than one second
		// remains, e.g. 4.3 becomes 3.3, and the new remaining time is broadcast; at one second or
		// less the tap does nothing.
		if(currentEndTime > 1f)
		{
            currentEndTime--;
            this.PreLevelPopupBoosterOpened.Dispatch (currentEndTime);
        }
	}
		
	public void OnClickHandlerWatch()
	{
        // Without a connection only the no-connection popup is shown, and the countdown keeps
        // running.
        if ( !networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        if ( iRewaredAds.IsAdReady())
        {
		// While the ad is pending, the countdown is removed from updater so it cannot expire and
		// close the popup; OnRewardedAdResultSignal then either adds it back or closes.
		Game.game.blockAnimOutObjectiveMsgTimer = true;	    
		    
        	// One SummonTom is the reward requested; the item actually given comes from the reward
        	// returned with the result signal.
        	GameElementData reward = new GameElementData (GameElementType.Item, "SummonTom", 1);	
			Debug.Log("+++ OnClickHandlerWatch requestRewardedAdsSignal.Dispatch "+inventory.GetQuantity("SummonTom"));
			Game.game.preLevelBoosterRVClicked = true;		
			requestRewardedAdsSignal.Dispatch (reward);
			updater -= TickingBoosterTimer;
        }
        else
			{
            // When no ad is ready the button is disabled and the countdown continues.
            WatchVideo.interactable = false;
            Debug.LogError("RewaredAds is not ready! Pre level booster OnClickHandlerWatch");
			}	
	}
	
	public void OnClickHandlerBuyForCoins()
	{
        Debug.Log("1");
        if (!networkCheck.HasInternetConnection())
        {
        	networkCheck.ShowNoConnectionPopup();
        	return;
		}
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		Debug.Log("2");
		// When short of coins, the countdown is paused and a StackOfCoins purchase is made; the
		// booster is bought only if that purchase succeeds.
		if (currencyStateModel.GetCurrency(Currency.SOFT).value < coinCost)
		{
            Debug.Log("3");
            Debug.Log("+++ current soft currency amount: " + currencyStateModel.GetCurrency(Currency.SOFT).value);
			Game.game.blockAnimOutObjectiveMsgTimer = true;	
        	updater -= TickingBoosterTimer;
            storeManager.BuyItem("StackOfCoins").Done((BuyItemResult result) => 
            {
            	// On success the coin change is announced, and then AddTokenAfterBuy takes
            	// coinCost from the new balance.
            	if (result.resultCode == BuyItemResultCode.Success)
            	{
            		Debug.Log("+++ Distraction token added after bought StackOfCoins in pre level booster, cost: " + coinCost + " current soft currency amount: " + currencyStateModel.GetCurrency(Currency.SOFT).value);
					currencyStateChanged.Dispatch();
					AddTokenAfterBuy();
				}
				else
            		{
					// Any other result resumes the countdown; removing first keeps at most one
					// TickingBoosterTimer in updater.
					updater -= TickingBoosterTimer;
					updater += TickingBoosterTimer;					
                	}
			});
		}
		else
		{
			Debug.Log("+++ Distraction token added regurlary in pre level booster, cost: " + coinCost + " current soft currency amount: " + currencyStateModel.GetCurrency(Currency.SOFT).value);
            // With enough coins the booster is bought directly.
            AddTokenAfterBuy();
        }

	}

	private void AddTokenAfterBuy()
	{
        // Counts toward the coin-bought total reported in ClosePanelAndStartGame.
        numberBoostersForCoins++;
        showNotification = true;
        Game.game.blockAnimOutObjectiveMsgTimer = false;
        // 0 is broadcast when the offer ends, while the opening and background taps broadcast the
        // remaining seconds.
        this.PreLevelPopupBoosterOpened.Dispatch (0f);
        currencyStateModel.DecreaseCurrency(Currency.SOFT, coinCost);
        inventory.IncreaseQuantity("SummonTom", 1);
        currencyStateChanged.Dispatch();
        ClosePanelAndStartGame();
	}

	private void ReloadCoins()
	{		
		coinBoxAmount.text = currencyStateModel.GetCurrency(Currency.SOFT).value.ToString("N00");
	}

	private void TickingBoosterTimer()
	{
		// Worked example: starting from 6, when currentEndTime falls to 5.4 RoundToInt gives 5,
		// which is below 6, so Counter shows 5; at 3.0 the fill is 3/6 = 0.5. Once the value goes
		// negative, ClosePanelAndStartGame ends the offer.
		this.currentEndTime -= Time.deltaTime;            
		if (currentEndTime >= 0f)
		{
			float currentFill= currentEndTime / buyTime;
			Fill.fillAmount = currentFill;
			int timeRound = Mathf.RoundToInt(this.currentEndTime);
			if (timeRound < this.currentIntTime)
			{
				this.currentIntTime = timeRound;
				Counter.text= currentIntTime.ToString(); 
			}
		}
		else
		{
			ClosePanelAndStartGame();
		}
	}

	private void AvailableVideoToWatchOnce()
    {
        // Called on opening and when the in-animation finishes, so the button reflects ad
        // readiness and connection only at those moments.
        if (networkCheck.HasInternetConnection() && iRewaredAds.IsAdReady())
            WatchVideo.interactable = true;
        else WatchVideo.interactable = false;
    }

    private void AvailableVideoToWatch ()
	{
		timeroll += Time.deltaTime;

		if (timeroll > 0.15f)
		{
			timeroll = 0f;
			
			if (iRewaredAds.IsAdReady() && networkCheck.HasInternetConnection())
				WatchVideo.interactable = true;
			else WatchVideo.interactable = false;
		}
	}
	
	private void ClosePanelAndStartGame()
	{
		// Zeroing currentEndTime also makes later background taps do nothing.
		currentEndTime = 0f;
		Fill.fillAmount = 0f;
		buySuccessful = false;
		// The countdown is removed so the next frame's tick cannot call this method again.
		updater -= TickingBoosterTimer;		
		// The counters are reset each time the popup opens, so these are this level's totals.
		Game.game.numberBoughtBoosters = numberBoostersForCoins + numberBoostersForRV;
		// GameDefinitions.objectives is indexed directly here, so the level's game mode must have
		// an entry.
		analytics.BoosterScreenEvent (Game.game.numberBoughtBoosters, numberBoostersForCoins, numberBoostersForRV, Game.game.level.id, Game.game.levelData.config.id, GameDefinitions.objectives[Game.game.levelData.config.gameMode], Game.game.level.oneStarScore, Game.game.level.twoStarsScore, Game.game.level.threeStarsScore, Game.game.levelData.currentStarIndex);
		animator.SetTrigger ("AnimationOut");		
		Game.game.blockAnimOutObjectiveMsgTimer = false;
		this.PreLevelPopupBoosterOpened.Dispatch (0f);
		// briefingFinished is dispatched as soon as the out-animation starts; the modal itself
		// closes later, in DelayBoosterNotification.
		briefingFinished.Dispatch ();
	}

	private void OnRewardedAdResultSignal(bool watch, GameElementData reward)
	{
		Debug.Log ("+++ ModalPopupPrelevelBooster OnRewardedAdResultSignal watched: " + watch +" reward: " + reward.key + " amount: " + reward.value);
		// The RV-click flag is cleared on every result, watched or not.
		if (Game.game.preLevelBoosterRVClicked)
		{
			Game.game.preLevelBoosterRVClicked = false;
		}

		if (watch)
		{
			Debug.Log ("+++ ModalPopupPrelevelBooster OnRewardedAdResultSignal in if ");
			buySuccessful = true;
			showNotification = true;
			numberBoostersForRV++;
			Game.game.blockAnimOutObjectiveMsgTimer = false;	
			this.PreLevelPopupBoosterOpened.Dispatch (0f);
			// The item key and amount come from the reward carried by the signal.
			inventory.IncreaseQuantity(reward.key, reward.value);
            analytics.RVWatchedEvent("FREE BOOSTER");
            ClosePanelAndStartGame();
        }
        else
        {
            Debug.Log("+++ ModalPopupPrelevelBooster OnRewardedAdResultSignal watch is null");
			// An unwatched ad resumes the countdown from where it was paused.
			updater -= TickingBoosterTimer;				
			updater += TickingBoosterTimer;				
		}
	}
	//*******************
	// After intialization
	//*******************
	private void OnPreBoosterStarted()
	{			
		ReloadCoins();
		// Resets the 6-second countdown and the bought counts each time the popup opens, because
		// this view is reused.
		currentEndTime = 6f;
		buyTime = 6f;
		currentIntTime = 6;
		Counter.text = currentIntTime.ToString ();
		Fill.fillAmount = 1f;
		showNotification = false;
		numberBoostersForCoins = 0;
		numberBoostersForRV = 0;
		updater -= TickingBoosterTimer;		//prevent stack updater
		updater += TickingBoosterTimer;
		AvailableVideoToWatchOnce();
		if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
		{			
			IconHolder.sprite = tom_icon;
		}
		else
		{
			IconHolder.sprite = tammy_icon;
		}
		// animator is assigned only here, on the first opening.
		if (animator == null)
		{
			animator = this.gameObject.GetComponent<Animator>();
		}
        animator.SetTrigger("AnimationIn");
		Game.game.blockAnimOutObjectiveMsgTimer = false;			//if bought already - because LevelStarted event disable the pop
		this.PreLevelPopupBoosterOpened.Dispatch (currentEndTime);
	}

    private IEnumerator DelayBoosterNotification(float delay)
    {
        yield return new WaitForSeconds(delay);
        boosterNotificationAnimStarted.Dispatch(showNotification);
        // The modal closes 0.3 seconds after the out-animation ends, and only after the
        // notification signal has been sent.
        this.gameObject.GetComponent<AppModalView>().Close();
    }

	private void OnPreLevelBoosterAnimationFinished()
	{
		StartCoroutine(DelayBoosterNotification(.3f));
	}

	private void OnPrelevelBoosterAnimationInFinished()
	{
		// Ad availability is checked again once the popup is fully shown.
		AvailableVideoToWatchOnce ();
	}

    /// BACK BUTTON SUBSCRIPTION
    public void SubscribeToBackButtonEvent ()
	{
	}

	public void UnSubscribeFromBackButtonEvent()
	{
	}

	public bool HandleBackButtonPress ()
	{
		// The back button acts like close: the offer ends, and returning true marks the press as
		// handled.
		ClosePanelAndStartGame ();
		return true;
	}
}
