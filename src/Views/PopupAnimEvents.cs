/*
 * Bridges animation clip events on popups to StrangeIoC signals. Unity calls these public methods
 * by their exact names from the clips, so renaming one breaks its event without any compile error.
 * An in-animation end only dispatches its signal. An out-animation end goes through Out, which
 * dispatches first and then closes the AppModalView on the same object. The two tutorial map
 * events only dispatch and leave any closing to their listeners.
 */
using strange.extensions.signal.impl;
using TabTale;

/// <summary>
/// The map and corridor popups' animation events: the clips' events (the host's `send`) call these
/// methods by name; each dispatches its signal, and an out-animation's end then closes the popup it
/// is on unless its own view closed it already.
/// </summary>
public class PopupAnimEvents : GameView
{
    [Inject] public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished { get; set; }
    [Inject] public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }
    [Inject] public SettingsPopupAnimationInFinished settingsPopupAnimationInFinished { get; set; }
    [Inject] public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }
    [Inject] public ModalYearBookOutFinished modalYearBookOutFinished { get; set; }
    [Inject] public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }
    [Inject] public GatePanelAnimationOutFinished gatePanelAnimationOutFinished { get; set; }
    [Inject] public UnlockDoorModalPopupAnimOutFinished unlockDoorModalPopupAnimOutFinished { get; set; }
    [Inject] public ModalSelectHeroPopupAnimationOutFinished modalSelectHeroPopupAnimationOutFinished { get; set; }
    [Inject] public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }
    [Inject] public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }
    [Inject] public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; }
    [Inject] public TutorialMapAnimInFinised tutorialMapAnimInFinised { get; set; }
    [Inject] public TutorialMapAnimOutFinised tutorialMapAnimOutFinised { get; set; }

    public void AnimEventPreLevelPopupAnimationInFinished()
    {
        preLevelPopupAnimationInFinished.Dispatch();
    }

    public void AnimEventPreLevelPopupAnimationOutFinished()
    {
        Out(preLevelPopupAnimationOutFinished);
    }

    public void AnimEventSettingsPopupAnimationInFinished()
    {
        settingsPopupAnimationInFinished.Dispatch();
    }

    public void AnimEventSettingsPopupAnimationOutFinished()
    {
        Out(settingsPopupAnimationOutFinished);
    }

    public void AnimEventModalYearBookOutFinished()
    {
        Out(modalYearBookOutFinished);
    }

    public void AnimEventUnlockPopupAnimationOutFinished()
    {
        Out(unlockPopupAnimationOutFinished);
    }

    public void AnimEventGatePanelAnimationOutFinished()
    {
        Out(gatePanelAnimationOutFinished);
    }

    public void AnimEventUnlockDoorModalPopupAnimOutFinished()
    {
        Out(unlockDoorModalPopupAnimOutFinished);
    }

    public void AnimEventModalSelectHeroPopupAnimationOutFinished()
    {
        Out(modalSelectHeroPopupAnimationOutFinished);
    }

    public void AnimEventPromptAnimationOutFinished()
    {
        Out(promptAnimationOutFinished);
    }

    public void AnimEventRateUsAnimationOutFinished()
    {
        Out(rateUsAnimationOutFinished);
    }

    public void AnimEventDailyRewardAnimationOutFinished()
    {
        Out(dailyRewardAnimationOutFinished);
    }

    /// <summary>
    /// The misspelled "Finised" is the signals' own spelling.
    /// </summary>
    public void AnimEventTutorialMapAnimInFinised()
    {
        tutorialMapAnimInFinised.Dispatch();
    }

    public void AnimEventTutorialMapAnimOutFinised()
    {
        tutorialMapAnimOutFinised.Dispatch();
    }

    /// <summary>
    /// The signal is dispatched before closing so that listeners run while the popup is still
    /// active. The activeInHierarchy check skips Close when a listener has already deactivated the
    /// popup, so it is never closed twice.
    /// </summary>
    void Out(Signal finished)
    {
        finished.Dispatch();
        // A listener may have closed (pooled or destroyed) the popup already.
        AppModalView modal = this ? GetComponent<AppModalView>() : null;
        if (modal != null && modal.gameObject.activeInHierarchy)
        {
            modal.Close();
        }
    }
}
