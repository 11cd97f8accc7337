/*
 * Runs three modal popups for a level: revive, pause and end screen. Each one subscribes to its
 * injected signals in Awake and unsubscribes in OnDestroy. Closing is done in two steps. A button
 * sets the Animator's "AnimationOut" trigger, and the modal view only closes when the matching
 * animation-out-finished signal arrives. The revive popup is driven by reviveStart. Its countdown,
 * coin purchase, rewarded video and decline all end in either reviveSuccess or reviveFailed. The
 * pause panel resumes the level or quits it, and the end screen hands control back to Game on
 * continue.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a revive for coins (the store buys the "Revive" item at its cost) or a rewarded video
/// until its countdown (in real time: play is frozen meanwhile) runs out.
/// </summary>
public class ModalPopupRevive : BaseModalView
{
    public enum ReasonForRevive { CAUGHT, TIME_OUT }

    [Inject] public ReviveStart reviveStart { get; set; }
    [Inject] public ReviveSuccess reviveSuccess { get; set; }
    [Inject] public ReviveFailed reviveFailed { get; set; }
    [Inject] public StoreManager storeManager { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
    [Inject] public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
    [Inject] public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
    [Inject] public ReviveAnimationOutFinished reviveAnimationOutFinished { get; set; }

    public Text counter;
    public Text price;
    public Button coinButton;

    /// <summary>
    /// running guards both the countdown and every button. It turns false as soon as an outcome is
    /// chosen, so the timeout and repeated clicks cannot dispatch a second result.
    /// </summary>
    ReasonForRevive reason;
    float timeLeft;
    bool running;

    protected override void Awake()
    {
        base.Awake();
        reviveStart.AddListener(OnReviveStart);
        rewardedAdResultSignal.AddListener(OnRewardedAdResult);
        reviveAnimationOutFinished.AddListener(OnAnimationOutFinished);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        reviveStart.RemoveListener(OnReviveStart);
        rewardedAdResultSignal.RemoveListener(OnRewardedAdResult);
        reviveAnimationOutFinished.RemoveListener(OnAnimationOutFinished);
    }

    /// <summary>
    /// Each reviveStart resets the popup. The coin button is shown only when asked for, and the
    /// price is the first cost entry of the "Revive" item's config.
    /// </summary>
    void OnReviveStart(ReasonForRevive reason, float reviveTime, bool showCoinButton)
    {
        this.reason = reason;
        timeLeft = reviveTime;
        running = true;
        coinButton.gameObject.SetActive(showCoinButton);
        price.text = itemConfigModel.GetItem("Revive").costs[0].value.ToString();
    }

    void Update()
    {
        if (running)
        {
            timeLeft -= Time.unscaledDeltaTime;
            // The counter shows whole seconds rounded up and never goes below zero. For example,
            // 2.3 seconds left shows "3", and -0.01 shows "0".
            counter.text = Mathf.CeilToInt(Mathf.Max(0f, timeLeft)).ToString();
            if (timeLeft <= 0f)
            {
                // A timeout takes the decline path, so it dispatches reviveFailed with the stored
                // reason.
                OnClickDecline();
            }
        }
    }

    public void OnClickReviveForCoins()
    {
        if (running)
        {
            // Only a successful purchase removes one Revive from the inventory and succeeds. Any
            // other result code leaves the popup running with its countdown still going.
            storeManager.BuyItem("Revive").Done(result =>
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    inventoryStateModel.DecreaseQuantity("Revive", 1);
                    Succeed();
                }
            });
        }
    }

    public void OnClickReviveForVideo()
    {
        if (running)
        {
            // Stopping here freezes the countdown and disables the other buttons while the ad
            // plays.
            running = false;
            requestRewardedAdsSignal.Dispatch(new GameElementData(GameElementType.Item, "Revive", 1));
        }
    }

    void OnRewardedAdResult(bool watched, GameElementData reward)
    {
        // The ad result signal is shared, so results for any other reward key are ignored.
        if (reward.key != "Revive")
        {
            return;
        }
        if (watched)
        {
            Game.game.RVWatchedForRevive = true;
            Succeed();
        }
        else
        {
            // An unwatched ad resumes the countdown from where it paused, because timeLeft was not
            // reset.
            running = true;
        }
    }

    public void OnClickDecline()
    {
        if (running)
        {
            Close();
            reviveFailed.Dispatch(reason);
        }
    }

    void Succeed()
    {
        Close();
        // A TIME_OUT revive passes the "ReviveAdditionalTime" parameter, with 10 given as the
        // default. A CAUGHT revive passes 0.
        reviveSuccess.Dispatch(reason == ReasonForRevive.TIME_OUT ? generalParameterConfigModel.GetInt("ReviveAdditionalTime", 10) : 0);
    }

    void Close()
    {
        running = false;
        // The modal view itself is closed later, in OnAnimationOutFinished.
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }

    void OnAnimationOutFinished()
    {
        GetComponent<AppModalView>().Close();
    }
}

/// <summary>
/// The pause panel: resume, or quit the level (abandoned, lost).
/// </summary>
public class ModalPopupPausePanel : BaseModalView
{
    [Inject] public LevelTogglePause levelTogglePause { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set; }
    [Inject] public PausePanelAnimationOutFinished pausePanelAnimationOutFinished { get; set; }

    protected override void Awake()
    {
        base.Awake();
        pausePanelAnimationOutFinished.AddListener(OnAnimationOutFinished);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        pausePanelAnimationOutFinished.RemoveListener(OnAnimationOutFinished);
    }

    public void OnClickResume()
    {
        GetComponent<Animator>().SetTrigger("AnimationOut");
        // Dispatches false on levelTogglePause while the panel slides out.
        levelTogglePause.Dispatch(false);
    }

    void OnAnimationOutFinished()
    {
        GetComponent<AppModalView>().Close();
    }

    public void OnClickQuit()
    {
        Game game = Game.game;
        LevelConfigData level = game.level;
        // Quitting goes through resume first, so the panel slides out and the pause is toggled off
        // before the level is lost and the map loads.
        OnClickResume();
        // Logs the abandonment with the mode, the level's three star thresholds, the "QUIT" reason
        // and the current star index.
        analytics.MissionAbandonedEvent(game.tutorial.IsTutorial(), level.gameMode.ToString(), level.id, level.id, level.oneStarScore, level.twoStarsScore, level.threeStarsScore, "QUIT", game.levelData.currentStarIndex);
        FindObjectOfType<GameController>().Lose();
        LevelLoader.LoadMap();
    }
}

/// <summary>
/// The level's end screen: the result, score and stars; continue ends the match and opens the map
/// once the screen has slid out.
/// </summary>
public class ModalPopupEndScreen : BaseModalView
{
    [Inject] public ShowEndScreen showEndScreen { get; set; }
    [Inject] public EndScreenAnimationOutFinished endScreenAnimationOutFinished { get; set; }

    public Text title;
    public Text score;
    public Image[] stars = new Image[0];
    public Sprite starOn;
    public Sprite starOff;

    protected override void Awake()
    {
        base.Awake();
        showEndScreen.AddListener(OnShowEndScreen);
        endScreenAnimationOutFinished.AddListener(OnAnimationOutFinished);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        showEndScreen.RemoveListener(OnShowEndScreen);
        endScreenAnimationOutFinished.RemoveListener(OnAnimationOutFinished);
    }

    void OnShowEndScreen(Game.LevelEndCause cause)
    {
        Game game = Game.game;
        // Stars light only on a win, for indexes below game.stars. For example, 2 stars on three
        // images shows on, on, off. A failed level shows every star off.
        title.text = cause == Game.LevelEndCause.WIN ? "Level complete!" : "Level failed";
        score.text = game.mealsEaten.ToString();
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].sprite = cause == Game.LevelEndCause.WIN && i < game.stars ? starOn : starOff;
        }
    }

    public void OnClickContinue()
    {
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }

    void OnAnimationOutFinished()
    {
        GetComponent<AppModalView>().Close();
        // The modal closes before Game continues, after the slide-out has finished.
        Game.game.OnClickEndScreenContinue();
    }
}
