/*
 * Handles reward-video store requests as one link in the purchase chain. Single items are looked
 * up. After a tap sound and an internet check, the first reward of the matching reward item is
 * dispatched as a rewarded-ads request. Packs only log, and other categories go to the successor.
 */
using RSG;
using UnityEngine;
using TabTale;

public class RewardItemPurchaseHandler : IPurchaseHandler
{
    //Injects
    [Inject]
    public IItemManager ItemManager { get; set; }

    [Inject]
    public CurrencyStateModel CurrencyStateModel { get; set; }  

    [Inject]
    public RewardItemConfigModel RewardItemConfigModel { get; set; }  

    [Inject]
    public RequestRewardedAdsSignal RequestRewardedAdsSignal { get; set; } 

    [Inject]
    public StoreManager StoreManager { get; set; }

    [Inject]
    public IShopManager ShopManager { get; set; }

    [Inject]
    public SoundManager SoundManager { get; set; }

    [Inject]
    public NetworkCheck NetworkCheck { get; set; }

    [Inject]
    public IGUIManager GuiManager { get; set; }

    public IPurchaseHandler Successor{ get; set; }

    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log (GetType ());

        // Compares against a literal that matches none of the ItemGroupID constants.
        if (itemGroupConfigData.category == "Store_Reward_Video") {
            if (itemGroupConfigData.type == ItemType.GROUP) {
                Debug.Log ("This is a pack -> no current handler");
            } else {
                BuyItem (itemGroupConfigData);
            }
        } else {
            if (Successor != null) {
                Successor.HandleRequest (itemGroupConfigData);
            }
        }
    }

    public void SetSuccessor (IPurchaseHandler successor)
    {
        this.Successor = successor;
    }

    private void BuyPack (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log ("Buy Pack: " + itemGroupConfigData.id);
    }

    private void BuyItem (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log ("BuyITem RV");
        var item = ItemManager.GetItemConfigData(itemGroupConfigData);
        // The item's own category is checked again; items in any other category are ignored
        // without feedback.
        switch (item.category) {
            case "Store_Reward_Video":
                {
                    BuyRVItem (item);
                }
                break;
            default:
                {
                }
                break;
        }
    }

    private void BuyRVItem (ItemConfigData item)
    {
        SoundManager.PlaySound (CustomSoundMapping.Map.MenuTap);

        // When offline, a popup is shown and no ad is requested.
        if(!NetworkCheck.HasInternetConnection())
        { 
            NetworkCheck.ShowNoConnectionPopup();   
            return;
        }    
        // Reward items are keyed by the item's itemTypeKey, not its id; an unknown key ends
        // silently.
        var rewardItem = RewardItemConfigModel.GetItemById (item.itemTypeKey);
        if (rewardItem == null)
            return;
        // The loop breaks after the first reward, so at most one signal is dispatched, and an
        // empty rewards list dispatches none.
        foreach (GameElementData gameElementData in rewardItem.rewards) {
            RequestRewardedAdsSignal.Dispatch (gameElementData);
            break;
        }
    }
}
