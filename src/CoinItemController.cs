/*
 * Renders a shop tile for one coin item and sends taps on it to a purchase callback. Initialize
 * stores the group and item, fills the title, icon, description and badges from the item's
 * properties, then shows either the owned state or the store price. A tap is turned away with a
 * login notice when the price text is "$0.01" or empty. Otherwise the tap logs analytics and
 * invokes the callback with the group. In the reward-video category, a flag blocks further taps
 * for two seconds, and both refresh hooks clear that flag early.
 */
using System;
using System.Collections;
using RSG;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.UI;

public class CoinItemController : ItemController
{
    public Text Title;
    public Text Description;
    public Text BannerInfo;
    public Text Price;
    public Image MainIcon;
    public GameObject MarkerMostPopular;
    public GameObject MarkerBestValue;

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }
    [Inject]
    public IRewardedAds rewardedAds { get; set; }
    [Inject]
    public NetworkCheck networkCheck { get; set; }
    
    public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        // Item must be assigned before SetItemPrice runs, because that method checks ownership
        // through the Item field rather than its parameters.
        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;
        
        Debug.Log("+++ CoinItemController group: " + ItemGroup.id + " item: " + Item.id);

        SetBasicItemProperties(itemConfigData);
        SetItemPrice(itemGroupConfigData, itemConfigData);

        OnPurchaseAction = onPurchaseAction;
    }
    private IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }
    /// <summary>
    /// Gates taps. Only the Store_Reward_Video path clears it, and either the job's completion
    /// callback or a refresh hook sets it back to true.
    /// </summary>
    private bool _buttonAllowed = true;
    public override void OnPurchaseButtonClicked()
    {
        if (!_buttonAllowed) return;
            
        // A price of "$0.01" or empty text stops the purchase. The promise chain shows an overlay
        // and a notice, waits 2 seconds, then hides both in reverse order, and the callback is
        // never reached.
        if (Price != null && (Price.text == "$0.01" || string.IsNullOrEmpty(Price.text)))
        {
            GuiManager.ShowOverlay("Contacting Store")
                .Then(() => GuiManager.ShowNotification("Please login from settings window"))
                .Then(() => GuiManager.Timer.WaitFor(2f))
                .Then(() => GuiManager.HideNotification())
                .Then(() => GuiManager.HideOverlay());
            return;
        }

        if (OnPurchaseAction != null)
        {

            // For reward videos, taps are ignored until the 2-second Wait job completes, so a
            // quick double tap invokes the callback only once.
            if (ItemGroup.category == "Store_Reward_Video")
            {
                _buttonAllowed = false;
                Job job = Job.Make(Wait(2f));
                job.OnJobComplete += (b) =>
                {
                    Debug.Log("_buttonAllowed [1] => " + _buttonAllowed);
                    _buttonAllowed = true;

                    Debug.Log("_buttonAllowed [2] => " + _buttonAllowed);
                };   
                job.Start();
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
        // Ownership decides the state. An owned item shows ACTIVE with a disabled button;
        // otherwise the button is enabled and the price is the store's localized string for the
        // item's IAP config id. Price and PurchaseButton are both optional here.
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
                Price.text = billingService.GetLocalizedPriceString(Item.iapConfigId);
            }
            if (PurchaseButton != null)
            {
                PurchaseButton.interactable = true;
            }
        }
    }
    
    private void SetBasicItemProperties(ItemConfigData itemConfigData)
    {   
        // The badges and the banner's parent start hidden on each call, so only properties present
        // in this item turn them on. A repeated property id overwrites the earlier value.
        MarkerBestValue.gameObject.SetActive(false);
        MarkerMostPopular.gameObject.SetActive(false);
        BannerInfo.transform.parent.gameObject.SetActive(false);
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
            if (prop.id == "description" && Description != null)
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
                // Boolean.Parse accepts only "true" or "false" in any letter case; any other text
                // throws a FormatException.
                MarkerBestValue.gameObject.SetActive(Boolean.Parse(prop.value));
            }
            if (prop.id == "markerPopular")
            {
                MarkerMostPopular.gameObject.SetActive(Boolean.Parse(prop.value));
            }
        }
    }

    public override void OnRefresh()
    {
        _buttonAllowed = true;
        
    }

    public override void OnFocusRefresh()
    {
        _buttonAllowed = true;
        // For PocketChange, the button follows ad readiness and connectivity at focus time,
        // overriding what SetItemPrice set. For example, an ad that is ready while the device is
        // offline leaves the button disabled.
        if (ItemGroup.id == "PocketChange")
        {
            if (rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
            {
                PurchaseButton.interactable = true;
            }
            else
            {
                PurchaseButton.interactable = false;
            }
        }
    }
}
