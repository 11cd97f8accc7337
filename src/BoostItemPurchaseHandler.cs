/*
 * Boost purchases are one link in a chain of purchase handlers. Requests in the boost category are
 * bought through the injected shop manager: group types as packs, others as single items. Every
 * other request is passed down the chain.
 */
using UnityEngine;
using TabTale;

public class BoostItemPurchaseHandler : IPurchaseHandler
{
    //Injects
    [Inject]
    public IShopManager ShopManager { get; set; }

    public IPurchaseHandler Successor { get; set; }

    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log (GetType ());

        if (itemGroupConfigData.category == ItemGroupID.BOOST) {
            if (itemGroupConfigData.type == ItemType.GROUP) {
                ShopManager.BuyPack (itemGroupConfigData);
            } else {
                ShopManager.BuyItem (itemGroupConfigData);
            }
        } else {
            // With no successor set, an unmatched request ends here and nothing is bought.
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
