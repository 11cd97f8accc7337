/*
 * Holds analytics dependencies supplied by injection and reads an item's cost data from the item
 * config model when asked for a transaction report.
 */
using UnityEngine;
using TabTale;

public class AnalyticsManager
{
    #region Injected parameters
    [Inject]
    public IShopManager ShopManager { get; set; }

    [Inject]
    public ItemConfigModel ItemConfigModel {get;set;}

	[Inject]
	public DeltaDNAEventsService Analytics {get;set;}

	[Inject]
	public RewardedAdResultSignal RewardedAdResultSignal {get;set;}
    #endregion

    #region Methods calling Analytics module's predefined methods
    /// <summary>
    /// Analytics the transaction report.
    /// </summary>
    /// <param name="groupID">Group I.</param>
    /// <param name="itemID">Item I.</param>
    public void AnalyticsTransactionReport(string groupID, string itemID)
    {
        ItemConfigData data = ItemConfigModel.GetItem(itemID);

        int itemPrice = 0;
        string costType = string.Empty;

        // Only the first cost entry is read. An item with no costs keeps price 0 and an empty cost
        // type.
        if(data.costs.Count > 0)
        {
            itemPrice = data.costs[0].value;
            costType = data.costs[0].key;
        }
    }
    #endregion
}
