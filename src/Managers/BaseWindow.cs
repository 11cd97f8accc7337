using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A window of the GUI manager: a prefab under the GUI canvas, opened and hidden by its id.
/// </summary>
public class BaseWindow : GameView
{
	/// <summary>
	/// The id the GUI manager opened it by (WindowID).
	/// </summary>
	[HideInInspector]
	public string Id;

	[Inject]
	public IGUIManager Gui { get; set; }

	/// <summary>
	/// Each time the window is shown.
	/// </summary>
	public virtual void OnInit()
	{
	}

	/// <summary>
	/// When it becomes the top window.
	/// </summary>
	public virtual void OnFocused()
	{
	}

	/// <summary>
	/// When another window is shown over it.
	/// </summary>
	public virtual void OnUnfocused()
	{
	}
}

/// <summary>
/// The window ids the code names through GuiWindowId.
/// </summary>
public static class GuiWindowId
{
	public const string Shop = WindowID.WINDOW_SHOP;
}

/// <summary>
/// The new map UI's level window: the number of the level station it was filled from.
/// </summary>
public class LevelWindow : BaseWindow
{
	public Text LevelNumber;

	public void FillContent(LevelStation station)
	{
		LevelNumber.text = (station.levelindex + 1).ToString();
	}
}
