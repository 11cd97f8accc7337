/*
 * Reward-video group requests are a chain link that only logs the group id and buys nothing. Other
 * requests go to the successor, or stop here when none is set.
 */
using UnityEngine;
using TabTale;

public class RewardVideoPurchaseHandler : IPurchaseHandler
{
    public IPurchaseHandler Successor { get; set; }

    public void HandleRequest (ItemGroupConfigData itemGroupConfigData)
    {
        Debug.Log (GetType ());

        if (itemGroupConfigData.category == ItemGroupID.REWARD_VIDEO) {
            Debug.Log ("Handle request: " + itemGroupConfigData.id);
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
