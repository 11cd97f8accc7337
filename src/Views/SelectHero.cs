using TabTale;
using UnityEngine;

/// <summary>
/// Tom and Tammy buttons; the popups below say when it opens and what a choice does. The choice is
/// GameDefinitions.selectedCheater, kept in PlayerPrefs.
/// </summary>
public abstract class HeroChoiceView : BaseModalView
{
    const string Key = "selectedCheater";

    [Inject] public UpdateCharacterIcon updateCharacterIcon { get; set; }
    [Inject] public SoundManager soundManager { get; set; }

    public GameObject tomSelected;
    public GameObject tammySelected;

    /// <summary>
    /// Puts back the kept choice; call once at start.
    /// </summary>
    public static void LoadChoice()
    {
        GameDefinitions.selectedCheater = (GameDefinitions.Cheaters)PlayerPrefs.GetInt(Key, (int)GameDefinitions.Cheaters.NONE);
    }

    protected void Show()
    {
        Mark();
        GetComponent<Animator>().SetTrigger("AnimationIn");
    }

    protected void Mark()
    {
        tomSelected.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM);
        tammySelected.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY);
    }

    public void OnClickTom()
    {
        Choose(GameDefinitions.Cheaters.TOM);
    }

    public void OnClickTammy()
    {
        Choose(GameDefinitions.Cheaters.TAMMY);
    }

    void Choose(GameDefinitions.Cheaters cheater)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        GameDefinitions.selectedCheater = cheater;
        PlayerPrefs.SetInt(Key, (int)cheater);
        updateCharacterIcon.Dispatch();
        Chosen();
    }

    protected abstract void Chosen();
}

/// <summary>
/// The select-hero popup ("Prefabs/Popup/Map/SelectHeroPopup") the map opens once at its level.
/// </summary>
public class ModalPopupSelectHero : HeroChoiceView
{
    [Inject] public ModalSelectHeroPopupStarted modalSelectHeroPopupStarted { get; set; }

    protected override void Awake()
    {
        base.Awake();
        modalSelectHeroPopupStarted.AddListener(Show);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        modalSelectHeroPopupStarted.RemoveListener(Show);
    }

    /// <summary>
    /// Plays the out-animation; its end (ModalSelectHeroPopupAnimationOutFinished) closes it.
    /// </summary>
    protected override void Chosen()
    {
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }
}

/// <summary>
/// The HUD's character selection ("Prefabs/Popup/Map/CharacterSelectionPopup"): the map and
/// corridor hide while it is open.
/// </summary>
public class ModalPopupCharacterSelection : HeroChoiceView
{
    [Inject] public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }
    [Inject] public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
    [Inject] public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }

    protected override void Awake()
    {
        base.Awake();
        characterSelectionModalStarted.AddListener(OnStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        characterSelectionModalStarted.RemoveListener(OnStarted);
    }

    void OnStarted()
    {
        Show();
        characterSelectionOpenedSignal.Dispatch();
    }

    protected override void Chosen()
    {
        Mark();
    }

    public void OnClickClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        GetComponent<AppModalView>().Close();
        characterSelectionClosedSignal.Dispatch();
    }
}
