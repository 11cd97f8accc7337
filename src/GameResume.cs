/*
 * Listens to focus and resume events from the application while the view is active. After a long
 * absence it ends any playing or paused match and reloads the Restart scene; otherwise it only
 * logs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TabTale;

public class GameResume : GameView
{
    [Inject]
    public MatchStateModel MatchStateModel { get; set; }

    /// <summary>
    /// Pairs with RemoveListeners, which must unsubscribe the same three handlers so the
    /// application events hold none of this view's handlers afterward.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();

        GameApplication.Instance.ApplicationEvents.GainedFocus += OnGainedFocus;
        GameApplication.Instance.ApplicationEvents.LostFocus += OnFocusLost;
        GameApplication.Instance.ApplicationEvents.Resumed += OnGameResume;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        GameApplication.Instance.ApplicationEvents.GainedFocus -= OnGainedFocus;
        GameApplication.Instance.ApplicationEvents.LostFocus -= OnFocusLost;
        GameApplication.Instance.ApplicationEvents.Resumed -= OnGameResume;
    }

    /// <summary>
    /// time is the seconds the app was away: after more than an hour (3600) the game goes back to
    /// the Restart scene. Shorter absences only log the value.
    /// </summary>
    void OnGameResume(float time)
    {
        if (time > 3600)
        {
            if (MatchStateModel.MatchStatus == MatchStatus.Playing || MatchStateModel.MatchStatus == MatchStatus.Pause)
            {
                // Setting the status to Ready before the reload means the new scene does not start
                // with a match still Playing or Paused.
                MatchStateModel.EndMatch(MatchStatus.Ready);
            }

            SceneManager.LoadScene("Restart");

            Debug.Log("OnGameResume Time: " + time);

            // LoadScene finishes on the next frame, so the old pause panel still exists here and
            // can be closed through its AppModalView.
            ModalPopupPausePanel pausePanel = FindObjectOfType<ModalPopupPausePanel>();
            if (pausePanel != null)
            {
                AppModalView appModal = pausePanel.GetComponent<AppModalView>();

                if (appModal != null)
                {
                    appModal.Close();
                }
            }

        } else {
            Debug.Log("OnGameResume Time: " + time);
        }
    }

    void OnGainedFocus()
    {
        Debug.Log("focus gained");
    }

    void OnFocusLost()
    {
        Debug.Log("focus lost");
    }
}
