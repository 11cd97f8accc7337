/*
 * Relays animation completion moments into the game's signal system. Each public method takes no
 * arguments and calls Dispatch on exactly one injected signal, with no payload and no other work.
 * Every panel here has an In method and an Out method, so listeners can tell which transition
 * finished. The class keeps no state of its own. Its one precondition is that injection has filled
 * every property before a method runs, because a null signal would throw on Dispatch.
 */
using UnityEngine;
using TabTale;

public class LevelUIAnimEvents : GameView
{
    /// <summary>
    /// Signals arrive through property injection driven by the Inject attribute, and each
    /// transition has its own signal type rather than a shared type with a direction flag.
    /// </summary>
    [Inject]
    public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; }
    [Inject]
    public ObjectiveSlideOutFinished objectiveSlideOutFinished { get; set; }

    [Inject]
    public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }
    [Inject]
    public EndScreenAnimationOutFinished endScreenAnimationOutFinished { get; set; }
    
    [Inject]
    public ReviveAnimationInFinished reviveAnimationInFinished { get; set; }
    [Inject]
    public ReviveAnimationOutFinished reviveAnimationOutFinished { get; set; }

    [Inject]
    public PausePanelAnimationInFinished pausePanelAnimationInFinished { get; set; }
    [Inject]
    public PausePanelAnimationOutFinished pausePanelAnimationOutFinished { get; set; }


    [Inject]
    public StoryIntroAnimationInFinished storyIntroAnimationInFinished { get; set; }
    [Inject]
    public StoryIntroAnimationOutFinished storyIntroAnimationOutFinished { get; set; }

    [Inject]
    public ModalMysteryBoxRewardInFinished modalMysteryBoxRewardInFinished { get; set; }
    [Inject]
    public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListInFinished modalMysteryBoxPrizeListInFinished { get; set; }
    [Inject]
    public ModalMysteryBoxPrizeListOutFinished modalMysteryBoxPrizeListOutFinished { get; set; }

    [Inject]
    public TutorialLevelAnimInFinised tutorialLevelAnimInFinised { get; set; }
    [Inject]
    public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised { get; set; }

    [Inject]
    public PrelevelBoosterAnimationOutFinished prelevelBoosterAnimationOutFinished { get; set; }
    [Inject]
    public PrelevelBoosterAnimationInFinished prelevelBoosterAnimationInFinished { get; set; }

    /// <summary>
    /// Parameterless public methods are the form Unity animation events can invoke by name.
    /// Renaming one of these would break any clip event that calls it, and no compile error would
    /// flag it.
    /// </summary>
    public void AnimEventObjectiveMsgSlideInFinished()
    {
        objectiveSlideInFinished.Dispatch();
    }

    public void AnimEventObjectiveMsgSlideOutFinished()
    {
        objectiveSlideOutFinished.Dispatch();
    }

    /// <summary>
    /// The method says SlideIn while the signal is the end screen's AnimationIn one, so the pairing
    /// follows the role rather than identical wording.
    /// </summary>
    public void AnimEventEndScreenSlideInFinished()
    {
        endScreenAnimationInFinished.Dispatch();
    }

    public void AnimEventEndScreenAnimationOutFinished()
    {
        endScreenAnimationOutFinished.Dispatch();
    }

    public void AnimEventReviveAnimationInFinished()
    {
        reviveAnimationInFinished.Dispatch();
    }

    public void AnimEventReviveAnimationOutFinished()
    {
        reviveAnimationOutFinished.Dispatch();
    }

    public void AnimEventPausePanelAnimationInFinished()
    {
        pausePanelAnimationInFinished.Dispatch();
    }

    public void AnimEventPausePanelAnimationOutFinished()
    {
        pausePanelAnimationOutFinished.Dispatch();
    }

    /// <summary>
    /// Out is declared before In here, but nothing depends on declaration order; each method stands
    /// alone.
    /// </summary>
    public void AnimEventStoryIntroAnimationOutFinished()
    {
        storyIntroAnimationOutFinished.Dispatch();
    }

    public void AnimEventStoryIntroAnimationInFinished()
    {
        storyIntroAnimationInFinished.Dispatch();
    }

    public void AnimEventMysteryBoxRewardViewAnimationInFinished()
    {
        modalMysteryBoxRewardInFinished.Dispatch();
    }

    public void AnimEventMysteryBoxRewardViewAnimationOutFinished()
    {
        modalMysteryBoxRewardOutFinished.Dispatch();
    }

    public void AnimEventMysteryBoxPrizeListViewAnimationInFinished()
    {
        modalMysteryBoxPrizeListInFinished.Dispatch();
    }

    public void AnimEventMysteryBoxPrizeListViewAnimationOutFinished()
    {
        modalMysteryBoxPrizeListOutFinished.Dispatch();
    }

	/// <summary>
	/// These names keep the Finised spelling, and any caller must match it exactly.
	/// </summary>
	public void AnimEventTutorialLevelAnimInFinised()
	{
		tutorialLevelAnimInFinised.Dispatch ();
	}

	public void AnimEventTutorialLevelAnimOutFinised()
	{
		tutorialLevelAnimOutFinised.Dispatch ();
	}

    /// <summary>
    /// The method name uses PreLevel while the signal uses Prelevel, so search for both spellings
    /// when tracing listeners.
    /// </summary>
    public void AnimEventPreLevelBoosterAnimInFinised()
    {
        prelevelBoosterAnimationInFinished.Dispatch();
    }

    public void AnimEventPreLevelBoosterAnimOutFinised()
    {
        prelevelBoosterAnimationOutFinished.Dispatch();
    }
}
