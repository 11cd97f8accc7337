/*
 * Renders a reward tile from an item's properties and passes taps straight to the purchase
 * callback with the group. When the item is not owned, it shows a fixed "$0.01" price instead of a
 * store price. Its tap handler has no price or login check. Both refresh hooks are empty, so the
 * tile changes only on Initialize.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemController : ItemController
{
    public Text Title;
    public Text Description;
    public Text BannerInfo;
    public Text Price;
    public Image MainIcon;
    public GameObject MarkerMostPopular;
    public GameObject MarkerBestValue;
    public GameObject MarkerFree;

    public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData,
        Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;

        SetBasicItemProperties(itemConfigData);
        SetItemPrice(itemGroupConfigData, itemConfigData);

        OnPurchaseAction = onPurchaseAction;
    }

    public override void OnPurchaseButtonClicked()
    {
        // There is no price check here, so the "$0.01" text set below does not block the tap.
        if (OnPurchaseAction != null)
        {
            OnPurchaseAction.Invoke(ItemGroup);
        }
    }

    private void SetItemUpgradeLevel(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {
    }

    private void SetItemPrice(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {    
        // An owned item reads ACTIVE with a disabled button. Otherwise the text is the fixed
        // "$0.01" and the button is enabled.
        if (InventoryStateModel.HasItem(Item.id))
        {
            if (Price != null)
            {
                Price.text = "ACTIVE";
            }
            if (PurchaseButton != null)
            {
                PurchaseButton.interactable = false;
            }
        }
        else
        {
            if (Price != null)
            {
                Price.text = "$0.01";
            }
            if (PurchaseButton != null)
            {
                PurchaseButton.interactable = true;
            }
        }
    }
    
    private void SetBasicItemProperties(ItemConfigData itemConfigData)
    {   
        // Best-value, most-popular and the banner start hidden. MarkerFree is not reset, so it
        // keeps its current state unless a markerFree property sets it.
        MarkerBestValue.gameObject.SetActive(false);
        MarkerMostPopular.gameObject.SetActive(false);
        BannerInfo.transform.parent.gameObject.SetActive(false);
        // Each property id here writes to its matching field, so that field must be assigned
        // whenever the property appears. The marker values must parse as "true" or "false".
        for (var i = 0; i < itemConfigData.properties.Count; i++)
        {
            var prop = itemConfigData.properties[i];
            if (prop.id == "title")
            {
                Title.text = prop.value;
            }
            if (prop.id == "image")
            {
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
            if (prop.id == "description")
            {
                Description.text = prop.value;
            }
            if (prop.id == "marker")
            {
                BannerInfo.transform.parent.gameObject.SetActive(true);
                BannerInfo.text = prop.value;
            }
            if (prop.id == "markerBest")
            {
                MarkerBestValue.gameObject.SetActive(Boolean.Parse(prop.value));
            }
            if (prop.id == "markerPopular")
            {
                MarkerMostPopular.gameObject.SetActive(Boolean.Parse(prop.value));
            }
            if (prop.id == "markerFree")
            {
                MarkerFree.gameObject.SetActive(Boolean.Parse(prop.value));
            }
        }
    }

    public override void OnRefresh()
    {
        
    }

    public override void OnFocusRefresh()
    {
        
    }
}
