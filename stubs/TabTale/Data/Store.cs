// Stand-in for the publisher framework's store: buys items for currency (checked against and taken
// from CurrencyStateModel, granted into InventoryStateModel) or for real money through billing, and
// grants the game elements collected with CollectGameElementsSignal.
using System;
using System.Linq;
using RSG;

namespace TabTale
{
    public enum BuyItemResultCode { Success, Error, InAppPurchaseFailed, InsufficientCurrency, RestrictionsNotMet }

    /// <summary>How an item is paid: AutoDetect pays real money when it has an iapConfigId, else its costs.</summary>
    public enum CurrencyType { AutoDetect }

    public class BuyItemResult
    {
        public BuyItemResultCode resultCode;
        public ItemConfigData item;

        public BuyItemResult(BuyItemResultCode resultCode, ItemConfigData item)
        {
            this.resultCode = resultCode;
            this.item = item;
        }
    }

    public enum PurchaseIAPResultCode { Success, Failed, Cancelled }

    /// <summary>The store's product, by its product id (IAPConfigData.iapId).</summary>
    public class PurchasedItemData
    {
        public string id;
    }

    /// <summary>What billing answers for an in-app purchase.</summary>
    public class PurchaseIAPResult
    {
        public PurchasedItemData purchasedItem;
        public PurchaseIAPResultCode result;
    }

    public class StoreManager
    {
        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public ItemGroupConfigModel itemGroupConfigModel { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public IBillingService billingService { get; set; }

        /// <summary>Buys the group's first item not yet owned (an upgrade's next level); with every
        /// item owned, the restrictions are not met.</summary>
        public IPromise<BuyItemResult> BuyItemGroup(string groupId)
        {
            var group = itemGroupConfigModel.GetConfig(groupId);
            if (group == null)
            {
                return Answer(BuyItemResultCode.Error, null);
            }
            string next = group.items.FirstOrDefault(id => !inventoryStateModel.HasItem(id));
            return next != null ? BuyItem(next) : Answer(BuyItemResultCode.RestrictionsNotMet, null);
        }

        /// <summary>Buys the item: real money through billing when it has an iapConfigId, else its
        /// costs (currencies, or items for an Item cost) when all are at hand, then grants it.</summary>
        public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect)
        {
            var item = itemConfigModel.GetItem(itemId);
            if (item == null)
            {
                return Answer(BuyItemResultCode.Error, null);
            }
            if (!string.IsNullOrEmpty(item.iapConfigId))
            {
                var promise = new Promise<BuyItemResult>();
                billingService.PurchaseItem(item.iapConfigId).Done(r =>
                {
                    if (r.result == PurchaseIAPResultCode.Success)
                    {
                        Grant(item);
                    }
                    promise.Resolve(new BuyItemResult(r.result == PurchaseIAPResultCode.Success ? BuyItemResultCode.Success : BuyItemResultCode.InAppPurchaseFailed, item));
                });
                return promise;
            }
            if (!item.costs.All(c => Balance(c) >= c.value))
            {
                return Answer(BuyItemResultCode.InsufficientCurrency, item);
            }
            foreach (var cost in item.costs)
            {
                if (cost.type == ItemCostType.Item)
                {
                    inventoryStateModel.DecreaseQuantity(cost.key, cost.value);
                }
                else
                {
                    currencyStateModel.DecreaseCurrency(CurrencyOf(cost), cost.value);
                }
            }
            Grant(item);
            return Answer(BuyItemResultCode.Success, item);
        }

        int Balance(ItemCostData cost)
        {
            return cost.type == ItemCostType.Item ? inventoryStateModel.GetQuantity(cost.key) : currencyStateModel.GetCurrencyAmount(CurrencyOf(cost));
        }

        static Currency CurrencyOf(ItemCostData cost) { return (Currency)Enum.Parse(typeof(Currency), cost.type.ToString()); }

        /// <summary>A Currency item adds its quantity of the currency named by itemTypeKey; any other
        /// item goes into the inventory (its quantity, at least one).</summary>
        void Grant(ItemConfigData item)
        {
            if (item.itemType == ItemType.Currency)
            {
                currencyStateModel.IncreaseCurrency((Currency)Enum.Parse(typeof(Currency), item.itemTypeKey), item.quantity);
            }
            else
            {
                inventoryStateModel.IncreaseQuantity(item.id, Math.Max(1, item.quantity));
            }
        }

        static IPromise<BuyItemResult> Answer(BuyItemResultCode code, ItemConfigData item)
        {
            var promise = new Promise<BuyItemResult>();
            promise.Resolve(new BuyItemResult(code, item));
            return promise;
        }
    }

    /// <summary>Grants the collected game elements: currencies to CurrencyStateModel, items to
    /// InventoryStateModel, each with its value.</summary>
    public class CollectGameElementsCommand : GameCommand
    {
        [Inject]
        public System.Collections.Generic.List<GameElementData> elements { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        public override void Execute()
        {
            foreach (var element in elements)
            {
                if (element.type == GameElementType.Currency)
                {
                    currencyStateModel.IncreaseCurrency(element);
                }
                else
                {
                    inventoryStateModel.IncreaseQuantity(element.key, element.value);
                }
            }
        }
    }
}

// Analytics payloads (the callers reach them without a namespace).
public class TransactionItemData
{
    public int itemAmount;
    public string itemName;
    public string itemType;

    public TransactionItemData(int itemAmount, string itemName, string itemType)
    {
        this.itemAmount = itemAmount;
        this.itemName = itemName;
        this.itemType = itemType;
    }
}

public class VirtualCurrencyData
{
    public int virtualCurrencyAmount;
    public string virtualCurrencyName;
    public string virtualCurrencyType;

    public VirtualCurrencyData(int virtualCurrencyAmount, string virtualCurrencyName, string virtualCurrencyType)
    {
        this.virtualCurrencyAmount = virtualCurrencyAmount;
        this.virtualCurrencyName = virtualCurrencyName;
        this.virtualCurrencyType = virtualCurrencyType;
    }
}
