/*
 * Base for shop tiles: it holds the injected services, the group and item configs, and the
 * purchase callback that subclasses render and invoke. Awake caches a Button from the hierarchy,
 * and Initialize stores the configs and the callback. The virtual hooks log by default, and
 * OnPurchaseButtonClicked invokes the callback with the group.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ItemController : GameView
{
    [Inject]
    public IBillingService billingService { get; set; }

    [Inject]
    public IItemManager ItemManager { get; set; }

    [Inject]
    public MapConfigModel MapConfigModel { get; set; }

    [Inject]
    public MapStateModel MapStateModel { get; set; }
    
    [Inject]
    public SpriteStorage SpriteStorage { get; set; }

    [Inject]
    public InventoryStateModel InventoryStateModel { get; set; }
    
    [Inject]
    public CurrencyStateModel CurrencyStateModel { get; set; }

    /// <summary>
    /// Receives the group, not the item, when a purchase is requested. When it is null, taps do
    /// nothing.
    /// </summary>
    protected Action<ItemGroupConfigData> OnPurchaseAction;

    protected ItemConfigData Item;
    protected ItemGroupConfigData ItemGroup;

    protected Button PurchaseButton;

    protected override void Awake()
    {
        base.Awake();
        // GetComponentInChildren searches this object and its active children and returns null
        // when no Button exists, which is why several subclasses null-check PurchaseButton.
        PurchaseButton = GetComponentInChildren<Button>();
    }

    public virtual void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData,
        Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        Populate(itemGroupConfigData, itemConfigData);

        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;

        OnPurchaseAction = onPurchaseAction;
    }
    
    private void Populate(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {
        for (var i = 0; i < itemConfigData.properties.Count; i++)
        {
            var prop = itemConfigData.properties[i];
        }
    }
    
    public virtual void OnFocusRefresh()
    {
        Debug.Log("OnFocusRefresh: " + name);
    }
    
    public virtual void OnRefresh()
    {
        Debug.Log("OnRefresh: " + name);
    }

    public virtual void OnPurchaseButtonClicked()
    {
        Debug.Log("OnPurchaseButtonClicked");

        if (OnPurchaseAction != null)
        {
            OnPurchaseAction.Invoke(ItemGroup);
        }
    }
}
