using System;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's flags, set from the map and the corridor. On the shop window, it refreshes every tab
/// after a reload is asked or purchases were restored, the next frame the shop is up.
/// </summary>
public class ModalPopupShop : MonoBehaviour
{
	public enum ShopTabs { NONE }

	public static string ShopOpenedFrom;
	public static bool showUpgradeTut;
	public static bool reloadShop;
	public static bool refreshAfterPurchasesRestored;

	void Update()
	{
		if (reloadShop || refreshAfterPurchasesRestored)
		{
			reloadShop = refreshAfterPurchasesRestored = false;
			foreach (var tab in GetComponentsInChildren<TabController>(true))
			{
				tab.Refresh();
			}
		}
	}
}

/// <summary>
/// Shop tile of a power-up upgrade: its title and image (group, then item properties), the level
/// owned and the next level's price, or "MAX" with the button off.
/// </summary>
public class UpgradeItemController : ItemController
{
	[Inject]
	public ItemServices ItemServices { get; set; }

	public Text Title;
	public Text Level;
	public Text Price;
	public Image MainIcon;

	public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, Action<ItemGroupConfigData> onPurchaseAction = null)
	{
		ItemGroup = itemGroupConfigData;
		OnPurchaseAction = onPurchaseAction;
		OnRefresh();
	}

	public override void OnRefresh()
	{
		Item = ItemManager.GetItemConfigData(ItemGroup);
		foreach (var prop in ItemGroup.properties.Concat(Item.properties))
		{
			if (prop.id == "title")
			{
				Title.text = prop.value;
			}
			if (prop.id == "image")
			{
				MainIcon.sprite = SpriteStorage.Get(prop.value);
			}
		}
		int level = ItemServices.GetLevelOfItem(ItemGroup);
		bool max = level >= ItemGroup.items.Count;
		Level.text = "Level " + level;
		Price.text = max ? "MAX" : Item.costs.Count > 0 ? Item.costs[0].value.ToString() : string.Empty;
		PurchaseButton.interactable = !max;
	}

	public override void OnFocusRefresh()
	{
		OnRefresh();
	}
}

/// <summary>
/// Marks the call-to-action badge of a HUD button.
/// </summary>
public class CallToActionMarkerController : MonoBehaviour { }

/// <summary>
/// The mystery box the reward popup opens, sent with OpenMysteryBoxSignal: the box's item.
/// </summary>
public class MysteryBoxData
{
	public string itemId;
}

/// <summary>
/// Whether an interstitial is due: after the play sessions (each level load) counted since the
/// last one reach the general parameter "PlaySessionsPerInterstitial".
/// </summary>
public class InterstitialChecker
{
	[Inject]
	public GeneralParameterConfigModel GeneralParameterConfigModel { get; set; }

	int _playSessions;

	public bool ShouldDisplayInterstitial()
	{
		return _playSessions >= GeneralParameterConfigModel.GetInt("PlaySessionsPerInterstitial", 3);
	}

	public void IncreasePlaySessionCount()
	{
		_playSessions++;
	}

	public void ResetPlaySessionCount()
	{
		_playSessions = 0;
	}
}

/// <summary>
/// The last handler of the purchase chain (ShopHandlerID.SPECIAL): special packs are bought as
/// packs, single specials as items.
/// </summary>
public class SpecialItemPurchaseHandler : IPurchaseHandler
{
	[Inject]
	public IShopManager ShopManager { get; set; }

	public IPurchaseHandler Successor { get; set; }

	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		if (itemGroupConfigData.category == ItemGroupID.SPECIAL)
		{
			if (itemGroupConfigData.type == ItemType.GROUP)
			{
				ShopManager.BuyPack(itemGroupConfigData);
			}
			else
			{
				ShopManager.BuyItem(itemGroupConfigData);
			}
		}
		else if (Successor != null)
		{
			Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
