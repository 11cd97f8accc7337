/*
 * Single-use requests are a chain link that only logs requests whose category is the literal
 * "Single use", which differs from ItemGroupID.SINGLE_USE. Other requests pass to the successor
 * when one is set.
 */
using UnityEngine;
using TabTale;

public class SingleUsePurchaseHandler : IPurchaseHandler
{
    public IPurchaseHandler Successor { get; set; }

    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log (GetType ());

        if (itemGroupConfigData.category == "Single use") {
            Debug.Log ("Handler: " + itemGroupConfigData.id);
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
}
