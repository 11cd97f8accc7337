using TabTale;
using UnityEngine;

/// <summary>
/// On the map: opens the Facebook-reward prompt and the rate-us prompt at their spawn levels, the
/// general parameters "FBPanelSpawnPoint_1..5" and "RateUsSpawnPoint_1..5". MapUI asks for them on
/// each visit of a level it has not shown them at (ShowPromptPanel, ShowRateUsPanel), and the map's
/// pin waits for their out-animation's end.
/// </summary>
public class MapPrompts : GameView
{
    [Inject] public ShowPromptPanel showPromptPanel { get; set; }
    [Inject] public ShowRateUsPanel showRateUsPanel { get; set; }
    [Inject] public PromptModalStarted promptModalStarted { get; set; }
    [Inject] public MapStateModel mapStateModel { get; set; }
    [Inject] public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
    [Inject] public GeneralServices generalServices { get; set; }
    [Inject] public IModalityManager modalityManager { get; set; }

    protected override void Awake()
    {
        base.Awake();
        showPromptPanel.AddListener(OnShowPromptPanel);
        showRateUsPanel.AddListener(OnShowRateUsPanel);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        showPromptPanel.RemoveListener(OnShowPromptPanel);
        showRateUsPanel.RemoveListener(OnShowRateUsPanel);
    }

    bool IsSpawnPoint(string key, int levelIndex)
    {
        for (int i = 1; i <= 5; i++)
        {
            if (generalParameterConfigModel.GetInt(key + i, -1) == levelIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The Facebook-reward prompt, for a player not logged in to Facebook.
    /// </summary>
    void OnShowPromptPanel(int levelIndex)
    {
        if (!IsSpawnPoint("FBPanelSpawnPoint_", levelIndex) || generalServices.FacebookIsLogged())
        {
            return;
        }
        mapStateModel.SetFBShowedAtLevel(levelIndex);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
        promptModalStarted.Dispatch(true, false);
    }

    /// <summary>
    /// The rate-us prompt, until the player has rated.
    /// </summary>
    void OnShowRateUsPanel(int levelIndex)
    {
        if (!IsSpawnPoint("RateUsSpawnPoint_", levelIndex) || LevelLoader.Loader.neverShowRateUs == 1)
        {
            return;
        }
        mapStateModel.SetRateUsShowedAtLevel(levelIndex);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RateUsPopUp", IModalMaskType.Masked), true, false);
    }
}

/// <summary>
/// The rate-us prompt ("Prefabs/Popup/Map/RateUsPopUp"): rating stops it for good; its out-animation's
/// end (RateUsAnimationOutFinished) closes it.
/// </summary>
public class ModalPopupRateUs : BaseModalView
{
    [Inject] public SoundManager soundManager { get; set; }

    public void OnClickRate()
    {
        LevelLoader.Loader.SetRateUsInt(1);
        OnClickLater();
    }

    public void OnClickLater()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }
}
