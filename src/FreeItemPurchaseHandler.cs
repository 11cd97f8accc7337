/*
 * Free-category requests are a chain link that only writes a log line and buys nothing.
 */
using UnityEngine;
using TabTale;

public class FreeItemPurchaseHandler : IPurchaseHandler
{
    public IPurchaseHandler Successor { get; set; }

    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log (GetType ());

        if (itemGroupConfigData.category == ItemGroupID.FREE) {
            Debug.Log ("Handle FreeItemPurchaseHandler");
        } else {
            // Other categories go to the successor; without one, the request ends here.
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
