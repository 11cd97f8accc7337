/*
 * Renders a pack tile whose price and bought state come from the item manager, with a thumbnail
 * strip built from the images of the items in the group. SetBasicItemProperties runs on Initialize
 * and on both refresh hooks. It updates the button and price, copies the title, description and
 * image from the group, then feeds each item's packImage to PackIcons. Taps pass the login check
 * on a "$0.01" or empty price before analytics and the callback.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemSemiPack : ItemController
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
    public PackIconsController PackIcons;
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
            // Reached only when a callback exists. An empty or "$0.01" price shows the login
            // notice for 2 seconds and stops there.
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
        // Uses IsGroupAPack rather than the full-pack test, and does not touch PriceIcon in either
        // branch. When the test fails or the button is unassigned, the text and thumbnails below
        // still apply.
        if (ItemManager.IsGroupAPack(ItemGroup) && OnPurchaseButton != null)
        {
            var isPackBoughtFlag = ItemManager.IsPackBought(ItemGroup);

            if (isPackBoughtFlag)
            {
                OnPurchaseButton.interactable = false;
                Price.text = "ACTIVE";
            }
            else
            {
                OnPurchaseButton.interactable = true;

                if (Price != null)
                {
                    var packCostItemForPack = ItemManager.GetPackCostItemForPack(itemGroup);
                    // A missing cost item leaves the earlier price text in place.
                    if (packCostItemForPack != null)
                    {
                        Debug.Log("StarterPack: " + packCostItemForPack.id + "|" + packCostItemForPack.iapConfigId);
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
                Title.text = prop.value;
            }
            if (prop.id == "description")
            {
                Description.text = prop.value;
            }
            if (prop.id == "image")
            {
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
        }

        // Every packImage of every item goes to SetThumb, which ignores any image it already holds
        // and any image once all Thumbs are filled, so refreshes can resend images without adding
        // thumbs. For example, items with images x, y, x and three thumbs fill two slots, x and
        // then y.
        var itemsFromGroup = ItemManager.GetItemsFromGroup(itemGroup);
        for (int i = 0; i < itemsFromGroup.Count; i++)
        {
            for (int j = 0; j < itemsFromGroup[i].properties.Count; j++)
            {
                var prop = itemsFromGroup[i].properties[j];

                if (prop.id == "packImage")
                {
                    PackIcons.SetThumb(prop.value);
                }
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
