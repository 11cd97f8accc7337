/*
 * Renders a full-pack tile from the group's own properties and its pack state.
 * SetBasicItemProperties runs on Initialize and on both refresh hooks, so the bought state and the
 * price are read again each time. Taps go through the login check on a "$0.01" or empty price,
 * then log analytics and invoke the callback with the group.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemFullPack : ItemController
{
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }

    public Text Title;
    public Text Description;
    public Text Price;
    public Image PriceIcon;
    public Image MainIcon;
    /// <summary>
    /// Assigned in the inspector. It is separate from the inherited PurchaseButton and is the
    /// button whose interactable state this tile controls.
    /// </summary>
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
            // The check sits inside the callback guard, so a tap with no callback shows nothing at
            // all.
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
    
    private void SetItemUpgradeLevel(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {
    }

    private void SetItemPrice(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {    
    }
    
    private void SetBasicItemProperties(ItemGroupConfigData itemGroup)
    {
        // Pack state is applied only when the group is a full pack and OnPurchaseButton is
        // assigned. Every caller passes ItemGroup, so the field and the itemGroup argument are the
        // same object.
        if (ItemManager.IsGroupAFullPack(ItemGroup) && OnPurchaseButton != null)
        {
            var isPackBoughtFlag = ItemManager.IsPackBought(ItemGroup);
            if (isPackBoughtFlag)
            {
                OnPurchaseButton.interactable = false;
                // The not-bought branch never shows PriceIcon again, so once hidden it stays
                // hidden on this tile.
                PriceIcon.gameObject.SetActive(false);
                Price.text = "ACTIVE";
            }
            else
            {
                OnPurchaseButton.interactable =  true;
                var itemConfigData = ItemManager.GetPackCostItemForPack(itemGroup);
                // Without a pack cost item, the price text keeps whatever it held before.
                if (itemConfigData != null)
                {
                    Price.text =   billingService.GetLocalizedPriceString(itemConfigData.iapConfigId);
                }
            }
        }

        var properties = itemGroup.properties;
        for (int i = 0; i < properties.Count; i++)
        {
            var prop = properties[i];
            if (prop.id == "title")
            {
                Title.text = prop.value;
            }
            if (prop.id == "description")
            {
                Description.text = prop.value;
            }
            // MainIcon is optional, but the title and description fields must be assigned whenever
            // those properties exist.
            if (prop.id == "image" && MainIcon != null)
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
