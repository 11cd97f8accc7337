/*
 * Coin purchases are one link in the purchase-handler chain. A request whose category equals the
 * coin group ID is bought through the shop manager, as a pack for group types and as one item
 * otherwise.
 */
using UnityEngine;
using TabTale;

public class CoinItemPurchaseHandler : IPurchaseHandler
{
    //Injects
    [Inject]
    public IShopManager ShopManager { get; set; }

    public IPurchaseHandler Successor { get; set; }

    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log (GetType ());

        if (itemGroupConfigData.category == ItemGroupID.COINS) {
            if (itemGroupConfigData.type == ItemType.GROUP) {
                ShopManager.BuyPack (itemGroupConfigData);
            } else {
                ShopManager.BuyItem (itemGroupConfigData);
            }
        } else {
            // Any other category moves to the next handler; with none set it is dropped silently.
            if (Successor != null) {
                Successor.HandleRequest (itemGroupConfigData);
            }
        }
    }

    public void SetSuccessor (IPurchaseHandler successor)
    {
        this.Successor = successor;
    }
}
