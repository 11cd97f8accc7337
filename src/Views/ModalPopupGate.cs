/*
 * Shows the popup for a locked map gate and lets the player pay soft currency to open it.
 * GatePanelModalStarted fills in the star count, price and buy button state, then plays the
 * in-animation. Buying spends coins, unlocks the gate in MapStateModel and closes the popup at
 * once. The close button only starts the out-animation and leaves the actual closing to that
 * animation's end event.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gate popup ("Prefabs/Popup/Map/GatesListView"): a gate opens with enough stars, or, once its
/// level is reached, for coins.
/// </summary>
public class ModalPopupGate : BaseModalView
{
    [Inject] public GatePanelModalStarted gatePanelModalStarted { get; set; }
    [Inject] public GateUnlockWithCurrencySignal gateUnlockWithCurrencySignal { get; set; }
    [Inject] public CurrencyStateModel currencyStateModel { get; set; }
    [Inject] public MapStateModel mapStateModel { get; set; }
    [Inject] public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set; }
    [Inject] public SoundManager soundManager { get; set; }

    public Text stars;
    public Text price;
    public Button buyButton;
    public GameObject notEnoughCoins;

    LevelStation gate;

    /// <summary>
    /// Read from config each time it is used; 100 is the default passed along with the
    /// "GateUnlockCost" key.
    /// </summary>
    int Cost
    {
        get
        {
            return generalParameterConfigModel.GetInt("GateUnlockCost", 100);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        gatePanelModalStarted.AddListener(OnGatePanelModalStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        gatePanelModalStarted.RemoveListener(OnGatePanelModalStarted);
    }

    void OnGatePanelModalStarted(LevelStation station, int actualLevel, int beforeGateLevel)
    {
        gate = station;
        // For example, 12 stars against a requirement of 15 shows "12/15".
        stars.text = station.gateStars + "/" + station.gateRequirements;
        price.text = Cost.ToString();
        // Buying skips the stars, not the levels before the gate.
        buyButton.interactable = actualLevel >= beforeGateLevel;
        // Clears the warning that an earlier failed purchase may have left visible.
        notEnoughCoins.SetActive(false);
        analytics.GateReachedButLockedEvent(station.levelindex);
        GetComponent<Animator>().SetTrigger("AnimationIn");
    }

    public void OnClickUnlockWithCurrency()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        // When the purchase fails, the warning shows and the gate stays locked, so the player can
        // try again or close.
        if (!currencyStateModel.DecreaseCurrency(Currency.SOFT, Cost))
        {
            notEnoughCoins.SetActive(true);
            return;
        }
        mapStateModel.UnlockGateWithCurrency(gate.levelindex);
        analytics.GateUnlocekdEvent(gate.levelindex);
        // The popup closes before the signal is dispatched, so listeners run with it already shut.
        GetComponent<AppModalView>().Close();
        gateUnlockWithCurrencySignal.Dispatch(gate);
    }

    /// <summary>
    /// Plays the out-animation; its end (GatePanelAnimationOutFinished) closes the popup.
    /// </summary>
    public void OnClickClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }
}
