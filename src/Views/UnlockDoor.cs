using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a corridor door: its lock shows until the door is unlocked.
/// </summary>
public class UnlockDoorController : MonoBehaviour
{
    public GameObject lockedVisual;

    public void Unlock()
    {
        lockedVisual.SetActive(false);
    }
}

/// <summary>
/// The unlock-door popup ("Prefabs/Popup/UnlockDoor") that the corridor and the map open for a
/// locked door. Shows the door's graduation-cap cost and its price. Caps unlock it when the player has enough
/// (the corridor takes them and enters the class); the price buys it through the shop chain.
/// </summary>
public class ModalPopupUnlockDoor : BaseModalView
{
    [Inject] public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted { get; set; }
    [Inject] public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }
    [Inject] public OnDoorUnlocked onDoorUnlocked { get; set; }
    [Inject] public CurrencyStateModel currencyStateModel { get; set; }
    [Inject] public MapStateModel mapStateModel { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public IShopManager shopManager { get; set; }
    [Inject] public IBillingService billingService { get; set; }
    [Inject] public PurchaseIAPResultSignal purchaseIAPResultSignal { get; set; }
    [Inject] public SoundManager soundManager { get; set; }

    public Text doorName;
    public Text capsCost;
    public Text capsOwned;
    public Text price;
    public Button capsButton;
    public Button buyButton;
    public GameObject notEnoughCaps;

    ItemConfigData door;
    int caps;
    bool purchasing;

    protected override void Awake()
    {
        base.Awake();
        unlockDoorModalPopupStarted.AddListener(OnUnlockDoorModalPopupStarted);
        purchaseIAPResultSignal.AddListener(OnPurchaseAnswered);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        unlockDoorModalPopupStarted.RemoveListener(OnUnlockDoorModalPopupStarted);
        purchaseIAPResultSignal.RemoveListener(OnPurchaseAnswered);
    }

    void OnUnlockDoorModalPopupStarted(ItemConfigData current, ItemConfigData lastUnlocked)
    {
        door = current;
        // The caps are the door's HARD cost keyed "HARD", as the corridor takes them.
        ItemCostData cost = door.costs.LastOrDefault(c => c.type == ItemCostType.HARD && c.key == "HARD");
        caps = cost != null ? cost.value : 0;
        doorName.text = door.name;
        capsCost.text = caps.ToString();
        capsOwned.text = currencyStateModel.GetCurrencyAmount(Currency.HARD).ToString();
        capsButton.gameObject.SetActive(cost != null);
        buyButton.gameObject.SetActive(!string.IsNullOrEmpty(door.iapConfigId));
        price.text = buyButton.gameObject.activeSelf ? billingService.GetLocalizedPriceString(door.iapConfigId) : string.Empty;
        notEnoughCaps.SetActive(false);
        GetComponent<Animator>().SetTrigger("AnimationIn");
    }

    public void OnClickUnlockWithCaps()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (currencyStateModel.GetCurrencyAmount(Currency.HARD) < caps)
        {
            notEnoughCaps.SetActive(true);
            return;
        }
        Unlocked(DoorsController.UnlockingType.GRADUATING_CAPS);
    }

    public void OnClickBuy()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        // The door's own group in the doors category (the smallest group that holds it).
        ItemGroupConfigData group = itemGroupConfigModel.GetAllGroups()
            .Where(g => g.category == ItemGroupID.DOOR && g.items.Contains(door.id)).OrderBy(g => g.items.Count).FirstOrDefault();
        if (group == null)
        {
            Debug.LogError("No " + ItemGroupID.DOOR + " item group holds " + door.id);
            return;
        }
        purchasing = true;
        shopManager.HandlePurchase(group);
    }

    void OnPurchaseAnswered(PurchaseIAPResult result)
    {
        if (!purchasing)
        {
            return;
        }
        purchasing = false;
        if (result.result == PurchaseIAPResultCode.Success)
        {
            Unlocked(DoorsController.UnlockingType.IAP);
        }
    }

    /// <summary>
    /// Plays the out-animation; its end (UnlockDoorModalPopupAnimOutFinished) closes the popup.
    /// </summary>
    public void OnClickClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }

    void Unlocked(DoorsController.UnlockingType type)
    {
        GetComponent<AppModalView>().Close();
        corridorDoorUnlocked.Dispatch(door, type);
        onDoorUnlocked.Dispatch();
        // On the map no corridor takes the unlock: the popup records it and reloads the map.
        if (!mapStateModel.DoorIsUnlocked(door.id))
        {
            if (type == DoorsController.UnlockingType.GRADUATING_CAPS)
            {
                currencyStateModel.DecreaseCurrency(Currency.HARD, caps);
            }
            mapStateModel.AddToUnlockedDoors(door.id);
            LevelLoader.LoadMap();
        }
    }
}
