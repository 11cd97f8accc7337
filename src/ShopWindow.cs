/*
 * Runs the shop window. On first init it gathers its child tab buttons and tab controllers into
 * dictionaries keyed by Id, then shows one tab and fills in the soft-currency balance. Tab clicks
 * go through OnTabButtonClick to swap CurrentTab, and item clicks inside each tab reach the group
 * overload of OnPurchaseAction and then the shop manager. While the first-powerup-upgrade tutorial
 * is unshown, the window locks the other tabs, scrolling and the close button, and shows a
 * pointing hand; closing the window completes that step. Focus changes turn the main camera's
 * corridor controller off and back on and fade the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Managers;
using Events;
using I2.Loc;
using TabTale;
using TabTale.UI;
using TabTale.UI.Styles.tab_buttons;
using UITweener.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow : BaseWindow
{
	public Text CurrentBalance;
	private WindowBackgroundController _backgroundController;
	/// <summary>
	/// Keyed by each TabController's Id; ToDictionary throws on a duplicate Id among the child
	/// tabs.
	/// </summary>
	private Dictionary<string,TabController> _tabs = new Dictionary<string, TabController>();
	private Dictionary<string,TabButton> _tabButtons = new Dictionary<string, TabButton>();
	/// <summary>
	/// Kept across openings, so reopening the shop returns to the last tab shown.
	/// </summary>
	private TabController _currentTab;
	/// <summary>
	/// Set once by InitializeTabs so the child lookup and tab setup run only on the first OnInit.
	/// </summary>
	private bool _initialized = false;
	public Button CloseButton;
	public Transform TutorialHand;
	public Transform CloseButtonPointer;
	/// <summary>
	/// Cached by OnFocused only when the tagged main camera carries a CorridorController, so that
	/// OnUnfocused and OnBackButton can turn that corridor back on.
	/// </summary>
	private Camera _mainCamera;

	[Inject]
	public ItemConfigModel ItemConfigModel { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }
	
	[Inject]
	public RefreshHudButtons RefreshHudButtons { get; set; }

	[Inject]
	public RestorePurchaseClicked restorePurchaseClicked { get; set; }

	[Inject]
	public CurrencyStateModel CurrencyStateModel { get; set; }
	
	[Inject]
	public IModalityManager ModalityManager { get; set; }
	
	[Inject]
	public IShopManager ShopManager { get; set; }
	
	[Inject]
	public StoreManager StoreManager { get; set; }
	
	[Inject]
	public IItemManager ItemManager { get; set; }
	
	[Inject]
	public SpriteStorage SpriteStorage { get; set; }

	[Inject]
	public RewardedAdResultSignal RewardedAdResultSignal { get; set; }

	[Inject]
	public OnEmptyModalClose OnEmptyModalClose { get; set; }
	
	[Inject]
	public MapStateModel MapStateModel { get; set; }
	
	[Inject]
	public SoundManager SoundManager { get; set; }
	
	[Inject]
	public ShopClosedSignal shopClosedSignal { get; set; }

	[Inject]
	public ShopOpenedSignal shopOpenedSignal { get; set; }
	
	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public ModelSyncCompletedSignal modelSyncCompletedSignal{ get; set; }

	[Inject]
	public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }
	
	/// <summary>
	/// The setter hides the previous tab before showing the new one; the value must not be null
	/// because Show is called on it.
	/// </summary>
	public TabController CurrentTab
	{
		get { return _currentTab; }
		set
		{
			if (_currentTab != null)
			{
				_currentTab.Hide();
			}
			_currentTab = value;
			_currentTab.Show();
		}
	}
	
	protected override void Start ()
	{
		base.Start();
		
		// Subscribed in Start and removed in OnDestroy rather than in OnEnable/OnDisable, so tabs
		// still refresh after a sync while the window is disabled.
		modelSyncCompletedSignal.AddListener(OnSyncComplete);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        modelSyncCompletedSignal.RemoveListener(OnSyncComplete);
    }

    private void InitializeTabs()
	{
		if (_initialized)
		{
			return;
		}
		// The tutorial opens the shop on the Upgrades tab, so that tab's entry is reported here.
		if (!MapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			ReportShopToAnalytics("UPGRADES","UPGRADES","SHOP");
		}
		if (_tabButtons.Count == 0)
		{
			// Passing true includes inactive children, since hidden tabs still need to be found.
			var tabButtons = GetComponentsInChildren<TabButton>(true);
			_tabButtons = tabButtons.ToList().ToDictionary(t => t.Id, t => t);
			foreach (var tabButton in _tabButtons)
			{
				tabButton.Value.Initialize(OnTabButtonClick);
			}
		}
		if (_tabs.Count == 0)
		{
			var tabControllers = GetComponentsInChildren<TabController>(true);
			_tabs = tabControllers.ToList().ToDictionary(t => t.Id, t => t);
			foreach (var tabController in _tabs)
			{
				DevDebug.LogDralara("+++ id: "+tabController.Value.Id+ " OnPurchaseAction");
				// Each tab receives its item groups from ItemManager and the item-group overload
				// of OnPurchaseAction as its click callback; the tab is hidden so that OnInit can
				// choose which one to show.
				tabController.Value.Initialize(ItemManager.GetItemGroupConfigForTab(tabController.Value.Id), OnPurchaseAction);
				tabController.Value.Hide();
			}
		}
		_initialized = true;
		
		PrintItemGroupsDebug();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Currency and ad listeners live only while the window is enabled.
		CurrencyStateModel.updateCurrencySignal.AddListener(UpdateCurrencySignalHandler);
		RewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
	}

	void CurrencyIncreased(GameElementData gameElementData)
	{
		NotifyCoinChange();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		CurrencyStateModel.updateCurrencySignal.RemoveListener(UpdateCurrencySignalHandler);
		RewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
	}

	/// <summary>
	/// Only a successful rewarded ad credits the currency and pulses the balance label; a failure
	/// is only logged.
	/// </summary>
	private void OnRewardedAdResultSignal(bool success, GameElementData gameElementData)
	{
		if (success)
		{
			analytics.RVWatchedEvent("SHOP WATCH VIDEO FOR REWARD");
			CurrencyStateModel.IncreaseCurrency(gameElementData);
			NotifyCoinChange();
		}
		Debug.Log("Success:"+success+" ged: "+gameElementData+"balance: "+CurrencyStateModel.GetCurrencyAmount(Currency.SOFT));
	}

	public override void OnInit ()
	{
		shopOpenedSignal.Dispatch();
		InitializeTabs();
		
		// On the first opening the first entry of _tabs becomes current, and First throws if no
		// tabs were found. Later openings show the saved tab again.
		if (CurrentTab == null)
		{
			CurrentTab = _tabs.First().Value;
		}
		else
		{
			CurrentTab.Show();
		}

		ActivateTabButton(CurrentTab.Id);

		if (_backgroundController == null)
		{
			_backgroundController = GetComponentInChildren<WindowBackgroundController>(true);
		}

		UpdateBalance();
		
		// The hand and close button are reset on every opening, and the tutorial branch below
		// locks them again when needed.
		TutorialHand.gameObject.SetActive(false);

		CloseButton.interactable = true;

		// During the tutorial every tab button is disabled and only Upgrades is enabled again.
		// Scrolling in Upgrades and the close button stay locked until a powerup is bought. The
		// "Upgrades" keys must exist, or the indexer throws.
		if (!MapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			_tabButtons.Values.ForEach(t =>
			{
				t.Button.interactable = false;
			});
			_tabButtons["Upgrades"].Button.interactable = true;

			_tabs["Upgrades"].gameObject.GetComponent<ScrollRect>().vertical = false;
			CloseButton.interactable = false;
			
			TutorialHand.gameObject.SetActive(true);
			TutorialHand.GetComponent<Pulsar>().StartPulse(false);
			
			analytics.TutorialStepStartEvent("TUTORIAL_SHOP_2");
		}
	}
	
	public void NotifyCoinChange()
	{
		// Scales the balance label to 1.2 over 0.2s for 6 ping-pong iterations, giving three
		// grow-and-shrink cycles of about 1.2s in total.
		Go.to(CurrentBalance.rectTransform, 0.2f, new GoTweenConfig().scale(1.2f, false).setIterations(6,GoLoopType.PingPong).setEaseType(GoEaseType.QuadInOut));
	}
	private void UpdateBalance()
	{
		int balance = CurrencyStateModel.GetCurrency(Currency.SOFT).value;

		// Values below 1000 skip the format because "0,0" has two digit placeholders and would
		// print 5 as "05". For example, 12345 becomes "12,345" with the current culture's group
		// separator.
		CurrentBalance.text = balance < 1000 ? balance.ToString() : string.Format("{0:0,0}", balance);
	}

	private void UpdateCurrencySignalHandler(CurrencyStateData currencyStateData)
	{
		Debug.Log("Update CUrrency Signal Handler");
		UpdateBalance();
	}

	public override void OnFocused()
	{
		base.OnFocused();

		// The corridor controller is disabled while the shop has focus. A tagged camera without
		// one is not cached, so the restore code later leaves it alone.
		_mainCamera = Camera.allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");
		if (_mainCamera != null)
		{
			var corridor = _mainCamera.gameObject.GetComponent<CorridorController>();
			if (corridor != null)
			{
				_mainCamera.enabled = true;
				corridor.enabled = false;
			}
			else
				_mainCamera = null;
		}

		// Relies on CurrentTab having been set, as OnInit does.
		CurrentTab.OnFocusRefresh();
		
		if (_backgroundController != null)
		{
			_backgroundController.Activate();
		}
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();

		if (_backgroundController != null)
		{
			_backgroundController.Deactivate();
		}

		if (_mainCamera != null)
		{
			var corridor = _mainCamera.gameObject.GetComponent<CorridorController>();
			if (corridor != null)
			{
				_mainCamera.enabled = true;
				corridor.enabled = true;
			}
		}

		// Tells listeners that the modal stack has closed.
		OnEmptyModalClose.Dispatch();
	}
	
	public void OnClickHandlerClose()
	{
		DevDebug.LogDralara("+++ id: CloseButton OnPurchaseButtonClicked");
		
		analytics.UIInteractionEvent("CloseButton","SHOP");
		
		OnBackButton();
	}
	
	public void OnBackButton()
	{
		// The first closing completes the tutorial: it records the step, restores scrolling, hides
		// the hand and unlocks every tab button.
		if (!MapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			MapStateModel.SetTutorialFirstPowerupUpgradeShown();
			_tabs["Upgrades"].gameObject.GetComponent<ScrollRect>().vertical = true;
			TutorialHand.gameObject.SetActive(false);
			
			_tabButtons.Values.ForEach(t =>
			{
				t.Button.interactable = true;
			});
			analytics.TutorialStepCompleteEvent("TUTORIAL_SHOP_3");
		}

		if (_mainCamera != null)
		{
			var corridor = _mainCamera.gameObject.GetComponent<CorridorController>();
			if (corridor != null)
			{
				_mainCamera.enabled = true;
				corridor.enabled = true;
			}
		}

		SoundManager.PlaySound(CustomSoundMapping.Map.MenuClose);

		if (_backgroundController != null)
		{
			_backgroundController.Deactivate();
		}
		
		Gui.HideWindow("Shop").Then(() => Debug.Log("ShopWindow Hidden"));
		OnEmptyModalClose.Dispatch();
		// The Upgrades tab is refreshed on every close, whichever tab was current.
		_tabs["Upgrades"].Refresh();
		RefreshHudButtons.Dispatch();
		shopClosedSignal.Dispatch();
	}

	/// <summary>
	/// An Id other than the three shown is ignored. Only the Coins tab also gets a focus refresh
	/// when it is selected.
	/// </summary>
	private void OnTabButtonClick(string id)
	{
		switch (id)
		{
			case "Upgrades":
				ActivateTabButton("Upgrades");					
				CurrentTab =_tabs["Upgrades"];
				ReportShopToAnalytics("UPGRADES", "UPGRADES", "SHOP");
				break;
			case "Coins":
				ActivateTabButton("Coins");					
				CurrentTab =_tabs["Coins"];
				CurrentTab.OnFocusRefresh();
				ReportShopToAnalytics("COINS", "COINS", "SHOP");
				break;
			case "Special":
				ActivateTabButton("Special");					
				CurrentTab =_tabs["Special"];
				ReportShopToAnalytics("SPECIAL", "SPECIAL", "SHOP");
				break;
		}
	}

	private void ReportShopToAnalytics(String shopID,String shopName,String shopType)
	{
		analytics.ShopEnteredEvent(shopID,shopName,shopType,"SHOP");
	}
	
	/// <summary>
	/// Plays the tap sound, highlights the button or buttons with this Id and clears all others; an
	/// unknown Id clears every button.
	/// </summary>
	private void ActivateTabButton(string id)
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		_tabButtons.Where(tb => tb.Value.Id == id).ForEach(tb => tb.Value.Activate()); 
		_tabButtons.Where(tb => tb.Value.Id != id).ForEach(tb => tb.Value.Deactivate()); 
	}

	/// <summary>
	/// Buys a single item through StoreManager with the currency detected automatically, and only
	/// logs the result code. A code not listed here is ignored.
	/// </summary>
	private void OnPurchaseAction(ItemConfigData itemConfigData)
	{
		Debug.Log(itemConfigData.ToLogString());

		StoreManager.BuyItem(itemConfigData.id, CurrencyType.AutoDetect).Done(result =>
		{
			switch (result.resultCode)
			{
				case BuyItemResultCode.Success:
					Debug.Log("Purchase Success [" + itemConfigData.id + "]");
					break;
				case BuyItemResultCode.Error:
					Debug.Log("Purchase Error [" + itemConfigData.id + "]");
					break;
				case BuyItemResultCode.InAppPurchaseFailed:
					Debug.Log("Purchase InAppPurchaseFailed [" + itemConfigData.id + "]");
					break;
				case BuyItemResultCode.InsufficientCurrency:
					Debug.Log("Purchase InsufficientCurrency [" + itemConfigData.id + "]");
					break;
				case BuyItemResultCode.RestrictionsNotMet:
					Debug.Log("Purchase RestrictionsNotMet [" + itemConfigData.id + "]");
					break;
			}
		});
	}

	/// <summary>
	/// Item-group click handler passed to every tab.
	/// </summary>
	private void OnPurchaseAction(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log("[OnPurchaseAction] Id: "+ itemGroupConfigData.id +" group: "+itemGroupConfigData.category);
		
		analytics.UIInteractionEvent(itemGroupConfigData.id,"SHOP");
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap);
		
		// During the tutorial, buying a "Powerup" group moves the hand onto the close-button
		// pointer, unlocks closing and dispatches the first-upgrade signal.
		if (!MapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			if (itemGroupConfigData.category == "Powerup")
			{
				TutorialHand.transform.position = CloseButtonPointer.position;
				TutorialHand.transform.rotation = CloseButtonPointer.rotation;
				CloseButton.interactable = true;
				powerupUpgradedFirstTimeInShop.Dispatch();
			}
		}
		
		
		ShopManager.HandlePurchase(itemGroupConfigData);
	}

	public void RefreshTab()
	{
		Debug.Log("Refresh Tab");
		if (CurrentTab != null)
		{
			CurrentTab.Refresh();
		}
	}

	/// <summary>
	/// An unknown tabId is ignored. A known one becomes current, is refreshed and is reported as
	/// its own shop id, name and type.
	/// </summary>
	public void SetTab(string tabId)
	{
		if (_tabs.ContainsKey(tabId))
		{
			ActivateTabButton(tabId);
			CurrentTab = _tabs[tabId];
			CurrentTab.Refresh();
			ReportShopToAnalytics(tabId,tabId,"SHOP");
		}
	}

	public bool IsUpgradeAvailableForPurchase()
	{
		return itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP);
	}

	/// <summary>
	/// Before InitializeTabs runs, _tabs is empty and nothing is refreshed.
	/// </summary>
	private void OnSyncComplete()
	{
		Debug.Log("+++ Shop OnSyncComplete refresh all tabs");
		foreach (var tabController in _tabs)
		{
			tabController.Value.Refresh();
			Debug.Log("+++ Shop OnSyncComplete refresh tab: "+tabController.Key);
		}
	}

	private void PrintItemGroupsDebug()
	{
	}
}
