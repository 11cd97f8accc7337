using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gift-box popup ("Prefabs/Popup/Map/UnlockPopup") that a map gift box opens: it unlocks the
/// box's item group, gives its item and takes the box off the map.
/// </summary>
public class ModalPopupUnlockGift : BaseModalView
{
    [Inject] public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }
    [Inject] public NewStuffUnlocked newStuffUnlocked { get; set; }
    [Inject] public MapStateModel mapStateModel { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public ItemServices itemServices { get; set; }
    [Inject] public SoundManager soundManager { get; set; }

    public Text itemName;

    protected override void Awake()
    {
        base.Awake();
        unlockPopupModalStarted.AddListener(OnUnlockPopupModalStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        unlockPopupModalStarted.RemoveListener(OnUnlockPopupModalStarted);
    }

    /// <summary>
    /// The map goes on to the pre-level popup itself (openPreLevel) once the out-animation ends.
    /// </summary>
    void OnUnlockPopupModalStarted(bool openPreLevel, string groupId, LevelStation station, string itemId)
    {
        ItemGroupConfigData group = itemGroupConfigModel.GetConfig(groupId);
        ItemConfigData item = itemId != string.Empty ? itemConfigModel.GetConfig(itemId) : itemServices.GetItemForRefreshOrUnlock(group);
        var title = group.properties.Find(p => p.id == "title");
        itemName.text = title != null && title.value != null ? title.value : groupId;
        mapStateModel.AddToUnlocked(groupId);
        // An upgrade is unlocked for the shop; a single item is given.
        if (!itemServices.isUpgradebale(group))
        {
            inventoryStateModel.IncreaseQuantity(item.id, 1);
        }
        newStuffUnlocked.Dispatch(groupId);
        station.unlockSeen = true;
        Destroy(station.unlockGiftBox);
        GetComponent<Animator>().SetTrigger("AnimationIn");
    }

    /// <summary>
    /// Plays the out-animation; its end (UnlockPopupAnimationOutFinished) closes the popup.
    /// </summary>
    public void OnClickClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }
}
