using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yearbook tile ("Prefabs/Popup/Map/YearbookItem"); ModalAllCharactersPopUp sets its texts and images.
/// </summary>
public class AllCharactersProperty : MonoBehaviour
{
    public string unlockDesription;
    public string lockDesription;
    public string unlockAfterLevel;
    public string yearbooknamelocked;
    public string yearbooknameunlocked;
    public bool visible;
    public Image selectHighlight;
    public Image IconImgHolder;
    public Image UnlockImgHolder;
}

/// <summary>
/// The map tutorial's balloon: its height follows the number of lines of its text.
/// </summary>
public class TutorialBaloon : MonoBehaviour
{
    public Text text;
    public RectTransform background;
    public int charactersPerLine = 28;
    public float lineHeight = 32f;
    public float padding = 40f;

    public void CalculateAndSetHeight()
    {
        int lines = text.text.Split('\n').Sum(l => Mathf.Max(1, Mathf.CeilToInt(l.Length / (float)charactersPerLine)));
        background.sizeDelta = new Vector2(background.sizeDelta.x, padding + lines * lineHeight);
    }
}

/// <summary>
/// What connecting to Facebook gives (GeneralServices.SetFbRewardsOnNotconnectedPart fills it).
/// </summary>
public class NotConnectedPart : MonoBehaviour
{
    public Text rewardSoftCurrencyNumberText;
    public Text rewardHardCurrencyNumberText;
    public GameObject rewardTokenImgHolder;
    public Text rewardTokenNumberText;
    public GameObject rewardUnlockItemImageHolder;
    public Text rewardUnlockItemText;
}

/// <summary>
/// The level's leaderboard when logged in to the social network (the local player's score),
/// else the not-connected part.
/// </summary>
public class LevelFriendsLeaderboardView : GameView
{
    [Inject] public ISocialNetworkService socialNetworkService { get; set; }
    [Inject] public LevelStateModel levelStateModel { get; set; }
    [Inject] public MapConfigModel mapConfigModel { get; set; }

    public GameObject leaderboard;
    public GameObject notConnected;
    public Text playerName;
    public Text playerScore;

    public void CheckLoginAndShowleaderboard(int levelIndex)
    {
        bool loggedIn = socialNetworkService.IsLoggedIn;
        leaderboard.SetActive(loggedIn);
        notConnected.SetActive(!loggedIn);
        if (loggedIn)
        {
            LevelStateData level = levelStateModel.GetLevel(mapConfigModel.GetMapConfigById("Default").levelNames[levelIndex]);
            playerName.text = socialNetworkService.UserName;
            playerScore.text = (level != null ? level.score : 0).ToString();
        }
    }
}

/// <summary>
/// The Facebook prompt ("Prefabs/Popup/Map/PromptPopup"): connect logs in; connect and close play
/// the out-animation, whose end (PopupAnimEvents) closes it.
/// </summary>
public class ModalPromptPopup : GameView
{
    [Inject] public ISocialNetworkService socialNetworkService { get; set; }

    public void OnClickConnect()
    {
        socialNetworkService.Login();
        OnClickClose();
    }

    public void OnClickClose()
    {
        GetComponent<Animator>().SetTrigger("AnimationOut");
    }
}

/// <summary>
/// On the empty modal the HUDs add while the shop window is open: the shop's close
/// (OnEmptyModalClose) closes it and reports it closed (FakeEmptyModalClosedSignal).
/// </summary>
public class EmptyModalCloser : GameView
{
    [Inject] public OnEmptyModalClose onEmptyModalClose { get; set; }
    [Inject] public FakeEmptyModalClosedSignal fakeEmptyModalClosedSignal { get; set; }

    protected override void Awake()
    {
        base.Awake();
        onEmptyModalClose.AddListener(Close);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        onEmptyModalClose.RemoveListener(Close);
    }

    void Close()
    {
        GetComponent<AppModalView>().Close();
        fakeEmptyModalClosedSignal.Dispatch();
    }
}

/// <summary>
/// On the restoring-purchases notice: the restore's answer (RestoringPurchasesCloseModal) closes it.
/// </summary>
public class RestoringPurchasesCloser : GameView
{
    [Inject] public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }

    protected override void Awake()
    {
        base.Awake();
        restoringPurchasesCloseModal.AddListener(Close);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        restoringPurchasesCloseModal.RemoveListener(Close);
    }

    void Close()
    {
        GetComponent<AppModalView>().Close();
    }
}
