/*
 * Renders a simple pack tile. The button and price reflect whether the pack is bought, and the
 * title and image come from the group's properties. This setup runs again on Initialize and on
 * both refresh hooks. Taps with a price of "$0.01" or empty text get a login notice; otherwise
 * they log analytics and invoke the callback with the group.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemSimplePack : ItemController
{
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }
    
    public Text Title;
    public Text Price;
    public Image PriceIcon;
    public Image MainIcon;
    public Button OnPurchaseButton;

    public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;

        SetBasicItemProperties(ItemGroup);

        OnPurchaseAction = onPurchaseAction;
    }

    public override void OnPurchaseButtonClicked()
    {
        if (OnPurchaseAction != null)
        {
            // Reached only when a callback exists. The chain shows an overlay and notice, waits 2
            // seconds and hides both, and the purchase is not requested.
            if (Price != null && (Price.text == "$0.01" || string.IsNullOrEmpty(Price.text)))
            {
                GuiManager.ShowOverlay("Contacting Store")
                    .Then(() => GuiManager.ShowNotification("Please login from settings window"))
                    .Then(() => GuiManager.Timer.WaitFor(2f))
                    .Then(() => GuiManager.HideNotification())
                    .Then(() => GuiManager.HideOverlay());
                return;
            }
            DevDebug.LogDralara("+++ id: " + ItemGroup.id + " OnPurchaseButtonClicked");
            analytics.UIInteractionEvent(ItemGroup.id, "SHOP");

            OnPurchaseAction.Invoke(ItemGroup);
        }
    }

    private void SetBasicItemProperties(ItemGroupConfigData itemGroup)
    {
        // Pack state is skipped when the group is not a pack or OnPurchaseButton is unassigned.
        // The title and image below still apply.
        if (ItemManager.IsGroupAPack(ItemGroup) && OnPurchaseButton != null)
        {
            var isPackBoughtFlag = ItemManager.IsPackBought(ItemGroup);

           Debug.Log("ItemGroup.id: " + itemGroup.id);
            // For AllCostumesUnlock, owning the AllCostumesUnlockCost item also counts as bought,
            // even when IsPackBought returned false. This branch only ever raises the flag and
            // never clears it.
            if (itemGroup.id == "AllCostumesUnlock")
            {
                Debug.Log("AllCostumesUnlock group");
                if(InventoryStateModel.HasItem("AllCostumesUnlockCost"))
                {
                    Debug.Log("AllCostumesUnlock in inv");
                    isPackBoughtFlag = true;
                }
                else
                {
                    Debug.Log("AllCostumesUnlock not in inv");
                }
            }

            // A bought pack shows ACTIVE with a disabled button. Otherwise the button is enabled
            // and, when Price and a cost item exist, the price is the store string for that cost
            // item's IAP id.
            if (isPackBoughtFlag)
            {
                Debug.Log("[4 - SpecialItem] ItemGroup: " + itemGroup);
                OnPurchaseButton.interactable = false;
                Price.text = "ACTIVE";
            }
            else
            {
                Debug.Log("[5 - SpecialItem] ItemGroup: " + itemGroup);
                OnPurchaseButton.interactable = true;

                if (Price != null)
                {
                    var packCostItemForPack = ItemManager.GetPackCostItemForPack(itemGroup);
                    if (packCostItemForPack != null)
                    {
                        Price.text = billingService.GetLocalizedPriceString(packCostItemForPack.iapConfigId);
                    }
                }
            }
        }

        var properties = itemGroup.properties;
        for (var i = 0; i < properties.Count; i++)
        {
            var prop = properties[i];
            if (prop.id == "title")
            {
                // Config titles mark line breaks with <br>. For example, "Unlock<br>Everything" is
                // shown on two lines.
                Title.text = prop.value.Replace("<br>", "\n");
            }
            if (prop.id == "image")
            {
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
        }
    }

    public override void OnRefresh()
    {
        SetBasicItemProperties(ItemGroup);
    }

    public override void OnFocusRefresh()
    {
        SetBasicItemProperties(ItemGroup);
    }
}
