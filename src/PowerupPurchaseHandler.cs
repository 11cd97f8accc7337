/*
 * Upgrades powerups as one link in the purchase chain. For the powerup category it plays a tap
 * sound, records the current level and asks the store manager to buy the group. The asynchronous
 * result either refreshes the shop and reports the level change and the transaction to analytics,
 * or shows a two-second notification, switching to the coins tab when currency is short. Other
 * categories go to the successor.
 */
using TabTale;

public class PowerupPurchaseHandler : IPurchaseHandler
{
    //Injects
    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public IGUIManager GuiManager { get; set; }

    [Inject]
    public SoundManager SoundManager { get; set; }

    [Inject]
    public IItemManager ItemManager { get; set; }

    [Inject]
    public StoreManager StoreManager { get; set; }

    [Inject]
    public IShopManager ShopManager { get; set; }

    public IPurchaseHandler Successor { get; set; }

    /// <summary>
    /// HandleRequest is the check point for the special handle of raising cooldown or a power up levels
    /// </summary>
    /// <param name="itemGroupConfigData">Item group config data.</param>
    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        UnityEngine.Debug.Log (GetType ());
        // This lookup runs before the category check, so it happens for every request, including
        // forwarded ones. The item is used only inside the success callback.
        var item = ItemManager.GetItemConfigData (itemGroupConfigData);

        if (itemGroupConfigData.category == ItemGroupID.POWERUP) {

            SoundManager.PlaySound (CustomSoundMapping.Map.MenuTap);

            // Read before buying so the analytics event can report the level before and after the
            // purchase.
            int prevPowLevel = itemServices.GetLevelOfItem (itemGroupConfigData);

            StoreManager.BuyItemGroup (itemGroupConfigData.id)
            .Done (result => {
                if (result.resultCode == BuyItemResultCode.Success) {
                    // The direct cast throws if the controller is not a ShopWindow; a null result
                    // passes the cast and is skipped below.
                    var shopWindow = (ShopWindow)GuiManager.GetWindowController (GuiWindowId.Shop);

                    if (shopWindow != null) {
                        shopWindow.RefreshTab();
                    }

                    int level = itemServices.GetLevelOfItem (itemGroupConfigData);
                    UnityEngine.Debug.Log ("level: " + level + " " + itemGroupConfigData.id + " " + item.id);
                    analytics.SkillUpgradedEvent (prevPowLevel,
                        level,
                        AnalyticsHelper.GetProperGroupNameForAnalytics (itemGroupConfigData.id),
                        AnalyticsHelper.GetProperItemNameForAnalytics (item.id));

                    //always report transaction to analytics
                    ShopManager.AnalyticsTransactionReport (itemGroupConfigData, AnalyticsHelper.GetProperItemNameForAnalytics (item.id));
                } else if (result.resultCode == BuyItemResultCode.InsufficientCurrency) {
                    // The notification stays for two seconds, then hides and switches to the Coins
                    // tab.
                    GuiManager.ShowNotification (ShopManager.GetPurchaseResultInfoMessage (result.resultCode))
                    .Then (() => GuiManager.Timer.WaitFor (2f))
                    .Then (() => GuiManager.HideNotification ())
                    .Then (() => GuiManager.ChangeTab ("Coins"));
                } else {
                    GuiManager.ShowNotification (ShopManager.GetPurchaseResultInfoMessage (result.resultCode))
                    .Then (() => GuiManager.Timer.WaitFor (2f))
                    .Then (() => GuiManager.HideNotification ());
                }
            });
        } else if (Successor != null) {
            Successor.HandleRequest (itemGroupConfigData);
        }
    }

    public void SetSuccessor (IPurchaseHandler successor)
    {
        this.Successor = successor;
    }
}
