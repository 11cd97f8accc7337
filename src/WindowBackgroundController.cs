/*
 * Fades a background Image between transparent white and ColorWhenVisible with Go tweens. Activate
 * enables the object and fades in over Duration; Deactivate fades out in a quarter of Duration and
 * then disables the object. IsActivated and _inMovement are updated only when a tween completes or
 * starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WindowBackgroundController : MonoBehaviour
{
    private Image _background;

    public float Duration = 0.5f;
    public GoEaseType Type = GoEaseType.QuadInOut;
    public bool IsActivated;
	public Color ColorWhenVisible;

    private readonly Color _inVisible = new Color(1, 1, 1, 0);
    
    private GoTweenConfig _show;
    private GoTweenConfig _hide;

    private bool _inMovement;

    void Awake()
    {
        _background = GetComponent<Image>();
        _background.gameObject.SetActive(false);
        _background.color = _inVisible;

        // The configs capture ColorWhenVisible as it is in Awake, so a later color change needs
        // SetColor.
        _show = new GoTweenConfig().colorProp("color", ColorWhenVisible);
        _hide = new GoTweenConfig().colorProp("color", _inVisible);
    }

    /// <summary>
    /// Applies the current ease type to both configs, then re-runs the tween matching IsActivated;
    /// it does nothing while a tween is running.
    /// </summary>
    public void Toggle()
    {
        _show.setEaseType(Type);
        _hide.setEaseType(Type);
        if (_inMovement)
        {
            return;
        }
        if (IsActivated)
            Activate();
        else
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        _background.gameObject.SetActive(true);
        _inMovement = true;
        Go.to(_background, Duration, _show).setOnCompleteHandler(t =>
        {
            IsActivated = true;
            _inMovement = false;
        });
    }

    public void Deactivate()
    {
        _inMovement = true;
        // With the default Duration of 0.5, the fade-out takes 0.125s.
        Go.to(_background, Duration/4, _hide).setOnCompleteHandler(t =>
        {
            IsActivated = false;
            _inMovement = false;
            _background.gameObject.SetActive(false);
        });
    }

    public void SetColor(Color color)
    {
        // The new show config has no ease type set until Toggle applies Type again.
        _show = new GoTweenConfig().colorProp("color", color);
    }
}
