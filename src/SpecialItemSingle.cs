/*
 * Renders a single-item offer such as ad removal or a costumes unlock. Initialize stores the
 * configs, fills the title, main icon and extra badge from the item's properties, then lets
 * SetItemPrice decide between owned and for sale. The refresh hooks first fetch the item for the
 * group again from the item manager, then repeat both steps, so the tile follows inventory
 * changes. Taps with a price of "$0.01" or empty text get a login notice; otherwise they log
 * analytics and invoke the callback.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemSingle : ItemController
{
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public SettingsStateModel SettingsStateModel { get; set; }
    [Inject]
    public AchievementManager achievementManager { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }
    
    public Text Title;
    public Text Price;
    public Image PriceIcon;
    public Image MainIcon;
    public Image AdditionalIcon;
    
    public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData,
        Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;

        // Properties are set first, then the price. SetItemPrice reads the ItemGroup field, which
        // is why that field must be assigned just above.
        SetBasicItemProperties(Item);
        SetItemPrice(itemGroupConfigData, itemConfigData);

        OnPurchaseAction = onPurchaseAction;
    }

    public override void OnPurchaseButtonClicked()
    {
        if (OnPurchaseAction != null)
        {
            // Reached only when a callback exists. An empty or "$0.01" price shows the notice for
            // 2 seconds and the callback is skipped.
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

    /// <summary>
    /// Besides setting the price, this has side effects: it can turn on the no-ads setting and, once
    /// the costumes pack is owned, sets its achievement progress. They run again on every Initialize
    /// and refresh.
    /// </summary>
    private void SetItemPrice(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {    
        // Set only for RemoveAds, when NoAds or RemoveAds is owned. It lets the tile read ACTIVE
        // even when the group id itself is not in the inventory.
        var active = false;
        if (ItemGroup.id == "RemoveAds")
        {
            if (InventoryStateModel.HasItem("NoAds") || InventoryStateModel.HasItem("RemoveAds"))
            {
                active = true;
                SettingsStateModel.SetNoAds(true);
            }
        }
        if (ItemGroup.id == "AllCostumesUnlock" && InventoryStateModel.HasItem(ItemGroup.id))
        {
            // Progress is set, not added, so the counts stay the same each time the owned tile is
            // set up or refreshed.
            achievementManager.SetProgress("New_Look", 1);
            achievementManager.SetProgress("Lookin_Good", 3);
            achievementManager.SetProgress("High_Class_Cheater", 7);
        }

        // An owned or active offer shows ACTIVE with a disabled button. Otherwise the price is the
        // store string for the item's IAP config id. PriceIcon is hidden in both branches, and
        // Price and PurchaseButton must be assigned.
        if (InventoryStateModel.HasItem(ItemGroup.id) || active)
        {
            Price.text = "ACTIVE";
            if (PriceIcon != null)
            {
                PriceIcon.gameObject.SetActive(false);
            }
            PurchaseButton.interactable = false;
        }
        else
        {
            Price.text = billingService.GetLocalizedPriceString(itemConfigData.iapConfigId);
            if (PriceIcon != null)
            {
                PriceIcon.gameObject.SetActive(false);
            }
            PurchaseButton.interactable = true;
        }
    }
    
    private void SetBasicItemProperties(ItemConfigData itemConfigData)
    {
        // The badge starts hidden on each call, so a doubleMark from an earlier item does not
        // linger. Its value must parse as "true" or "false".
        AdditionalIcon.gameObject.SetActive(false);
        for (var i = 0; i < itemConfigData.properties.Count; i++)
        {
            var prop = itemConfigData.properties[i];
            if (prop.id == "title")
            {
                Debug.Log("id: " + itemConfigData.id + " title: title " + prop.value);
                // A <br> in a config title becomes a newline.
                Title.text = prop.value.Replace("<br>", "\n");
            }
            if (prop.id == "image")
            {
                Debug.Log("id: " + itemConfigData.id + " image: image " + prop.value);
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
            if (prop.id == "doubleMark")
            {
                AdditionalIcon.gameObject.SetActive(Boolean.Parse(prop.value));
            }
        }
    }

    private void SetBasicItemProperties(ItemGroupConfigData itemGroupConfigData)
    {
        AdditionalIcon.gameObject.SetActive(false);
        for (var i = 0; i < itemGroupConfigData.properties.Count; i++)
        {
            var prop = itemGroupConfigData.properties[i];
            if (prop.id == "title")
            {
                Debug.Log("id: " + itemGroupConfigData.id + " title: title " + prop.value);
                Title.text = prop.value.Replace("<br>", "\n");
            }
            if (prop.id == "image")
            {
                Debug.Log("id: " + itemGroupConfigData.id + " image: image " + prop.value);
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
            if (prop.id == "doubleMark")
            {
                AdditionalIcon.gameObject.SetActive(Boolean.Parse(prop.value));
            }
        }
    }

    public override void OnRefresh()
    {
        // The item is looked up again from the group, so the tile shows whatever item the manager
        // now returns rather than the one passed to Initialize.
        Item = ItemManager.GetItemConfigData(ItemGroup);
        SetBasicItemProperties(Item);
        SetItemPrice(ItemGroup, Item);
    }

    public override void OnFocusRefresh()
    {
        Item = ItemManager.GetItemConfigData(ItemGroup);
        SetBasicItemProperties(Item);
        SetItemPrice(ItemGroup, Item);
    }
}
