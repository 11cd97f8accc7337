using System;
using System.Linq;
using RSG;
using strange.extensions.injector.api;
using TabTale;

public interface IShopManager
{
	IPromise Initialize();
	void HandlePurchase(ItemGroupConfigData itemGroupConfigData);
	void BuyItem(ItemGroupConfigData itemGroupConfigData);
	void BuyPack(ItemGroupConfigData itemGroupConfigData);
	string GetPurchaseResultInfoMessage(BuyItemResultCode resultCode);
	void AnalyticsTransactionReport(ItemGroupConfigData itemGroupConfigData, string itemName);
}

/// <summary>
/// A handler of the purchase chain: takes the groups of its category, passes the others on to its
/// successor.
/// </summary>
public interface IPurchaseHandler
{
	IPurchaseHandler Successor { get; set; }
	void HandleRequest(ItemGroupConfigData itemGroupConfigData);
	void SetSuccessor(IPurchaseHandler successor);
}

/// <summary>
/// Hands a purchase along its chain of handlers, and buys items and packs through the store.
/// </summary>
public class ShopManager : IShopManager
{
	[Inject]
	public IInjectionBinder InjectionBinder { get; set; }

	[Inject]
	public StoreManager StoreManager { get; set; }

	[Inject]
	public IItemManager ItemManager { get; set; }

	[Inject]
	public IGUIManager GuiManager { get; set; }

	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }

	[Inject]
	public DeltaDNAEventsService Analytics { get; set; }

	IPurchaseHandler _chain;

	public IPromise Initialize()
	{
		return Promise.Resolved();
	}

	/// <summary>
	/// The chain, made at the first purchase: one handler a ShopHandlerID, in its order.
	/// </summary>
	IPurchaseHandler Chain
	{
		get
		{
			if (_chain == null)
			{
				IPurchaseHandler[] handlers =
				{
					new PowerupPurchaseHandler(), new BoostItemPurchaseHandler(), new CoinItemPurchaseHandler(),
					new DoorItemPurchaseHandler(), new FreeItemPurchaseHandler(), new RewardVideoPurchaseHandler(),
					new RewardItemPurchaseHandler(), new SingleUsePurchaseHandler(), new SpecialItemPurchaseHandler()
				};
				for (int i = 0; i < handlers.Length; i++)
				{
					InjectionBinder.injector.Inject(handlers[i]);
					if (i > 0)
					{
						handlers[i - 1].SetSuccessor(handlers[i]);
					}
				}
				_chain = handlers[0];
			}
			return _chain;
		}
	}

	public void HandlePurchase(ItemGroupConfigData itemGroupConfigData)
	{
		Chain.HandleRequest(itemGroupConfigData);
	}

	/// <summary>
	/// Buys the group's item on sale.
	/// </summary>
	public void BuyItem(ItemGroupConfigData itemGroupConfigData)
	{
		Buy(itemGroupConfigData, ItemManager.GetItemConfigData(itemGroupConfigData));
	}

	/// <summary>
	/// Buys the pack through its pack-cost item.
	/// </summary>
	public void BuyPack(ItemGroupConfigData itemGroupConfigData)
	{
		Buy(itemGroupConfigData, ItemManager.GetPackCostItemForPack(itemGroupConfigData));
	}

	/// <summary>
	/// A purchase refreshes the shop's tab and is reported; a failure shows its notice for
	/// 2 seconds.
	/// </summary>
	void Buy(ItemGroupConfigData group, ItemConfigData item)
	{
		StoreManager.BuyItem(item.id).Done(result =>
		{
			if (result.resultCode == BuyItemResultCode.Success)
			{
				var shopWindow = (ShopWindow)GuiManager.GetWindowController(GuiWindowId.Shop);
				if (shopWindow != null)
				{
					shopWindow.RefreshTab();
				}
				AnalyticsTransactionReport(group, AnalyticsHelper.GetProperItemNameForAnalytics(item.id));
			}
			else
			{
				GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode))
					.Then(() => GuiManager.Timer.WaitFor(2f))
					.Then(() => GuiManager.HideNotification());
			}
		});
	}

	public string GetPurchaseResultInfoMessage(BuyItemResultCode resultCode)
	{
		switch (resultCode)
		{
			case BuyItemResultCode.Success:
				return "Purchase successful!";
			case BuyItemResultCode.InsufficientCurrency:
				return "Not enough coins!";
			case BuyItemResultCode.InAppPurchaseFailed:
				return "Purchase failed";
			case BuyItemResultCode.RestrictionsNotMet:
				return "Already at the top level!";
			default:
				return "Something went wrong, please try again";
		}
	}

	/// <summary>
	/// Reports the transaction of the group's item bought last (the last one owned, else the
	/// one on sale) with its costs.
	/// </summary>
	public void AnalyticsTransactionReport(ItemGroupConfigData itemGroupConfigData, string itemName)
	{
		var item = ItemManager.GetItemsFromGroup(itemGroupConfigData).LastOrDefault(i => InventoryStateModel.HasItem(i.id));
		if (item == null)
		{
			item = ItemManager.GetItemConfigData(itemGroupConfigData);
		}
		var costs = item.costs.Where(c => c.type != ItemCostType.Item)
			.Select(c => new GameElementData(GameElementType.Currency, c.type.ToString(), c.value)).ToList();
		Analytics.TransactionEvent(item.id, Math.Max(1, item.quantity), itemName, item.category, "GRIND",
			itemGroupConfigData.id, "PURCHASE", 0f, string.Empty, costs);
	}
}
