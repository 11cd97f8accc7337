/*
 * Button handlers for the restart screen. One sends the tap-to-play analytics event and then loads
 * the corridor, and the other plays the intro video.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class GameRestart : MonoBehaviour
{
    /// <summary>
    /// Blocks repeated taps so the event and the corridor load run only once; Start and each
    /// OnEnable reset it.
    /// </summary>
    private bool _loadLevelAllowed = true;

    void Start()
    {
        _loadLevelAllowed = true;
        // Restores normal time in case the game was left paused or slowed.
        Time.timeScale = 1;
    }

    void OnEnable()
    {
        _loadLevelAllowed = true;
    }

    public void OnClickHandlerLoadLevel(string sceneName)
    {
        Debug.Log("OnClickHandler 1 " + _loadLevelAllowed);
        if (_loadLevelAllowed == false) return;
        Debug.Log("OnClickHandler 2 " + _loadLevelAllowed);

        _loadLevelAllowed = false;
        Debug.Log("OnClickHandler 3 " + _loadLevelAllowed);

        LevelLoader.Loader.analytics.TapToPlayCompleteEvent();
        Debug.Log("OnClickHandler 4 " + _loadLevelAllowed);

        LevelLoader.LoadCorridor();
    }

    public void OnClickHandlerPlayVideo()
    {
        LevelLoader.Loader.PlayIntroVideo();
    }
}
