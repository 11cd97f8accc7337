using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RSG;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public interface IGUIManager
{
	GuiTimer Timer { get; }
	IPromise Initialize();
	IPromise ShowWindow(string id);
	IPromise HideWindow(string id);
	IPromise HidePopup(string id);
	BaseWindow GetWindowController(string id);
	void ChangeTab(string tabId);
	IPromise ShowNotification(string text);
	IPromise HideNotification();
	IPromise ShowOverlay(string text);
	IPromise HideOverlay();
	bool IsUpgradeAvailableForPurchase();
}

/// <summary>
/// The game's windows, notifications and overlay: prefabs from Resources at WindowPath + id
/// (WindowID), made once under the GUI canvas and shown or hidden by id. The shown windows form a
/// stack: the top one has the focus.
/// </summary>
public class GUIManager : IGUIManager
{
	public const string WindowPath = "Prefabs/Windows/";
	public const string OverlayId = "Overlay";

	[Inject]
	public GUIConfig GUIConfig { get; set; }

	[Inject]
	public ItemServices ItemServices { get; set; }

	readonly Dictionary<string, GameObject> _windows = new Dictionary<string, GameObject>();
	readonly List<BaseWindow> _shown = new List<BaseWindow>();
	GameObject _canvas;

	public GuiTimer Timer { get; } = new GuiTimer();

	/// <summary>
	/// Makes the canvas the windows live under, kept across scene loads.
	/// </summary>
	public IPromise Initialize()
	{
		_canvas = new GameObject("GUI");
		Object.DontDestroyOnLoad(_canvas);
		return Promise.Resolved();
	}

	/// <summary>
	/// The window's object, made from its prefab (hidden) at first use.
	/// </summary>
	GameObject Open(string id)
	{
		GameObject window;
		if (_windows.TryGetValue(id, out window) && window != null)
		{
			return window;
		}
		var prefab = Resources.Load<GameObject>(WindowPath + id);
		if (_canvas == null)
		{
			Initialize();
		}
		window = Object.Instantiate(prefab, _canvas.transform);
		window.SetActive(false);
		foreach (var w in window.GetComponents<BaseWindow>())
		{
			w.Id = id;
		}
		foreach (var overlay in window.GetComponentsInChildren<WindowOverlayController>(true))
		{
			overlay.Initialize();
		}
		return _windows[id] = window;
	}

	public BaseWindow GetWindowController(string id)
	{
		return Open(id).GetComponent<BaseWindow>();
	}

	/// <summary>
	/// Shows the window on top: the previous top loses the focus, then the window gets
	/// OnInit and OnFocused.
	/// </summary>
	public IPromise ShowWindow(string id)
	{
		var window = GetWindowController(id);
		var top = _shown.LastOrDefault();
		if (top != null && top != window)
		{
			top.OnUnfocused();
		}
		_shown.Remove(window);
		_shown.Add(window);
		window.transform.SetAsLastSibling();
		window.gameObject.SetActive(true);
		window.OnInit();
		window.OnFocused();
		return Promise.Resolved();
	}

	/// <summary>
	/// Hides the window (or notification, overlay); the window below a hidden top one gets
	/// the focus back.
	/// </summary>
	public IPromise HideWindow(string id)
	{
		GameObject go;
		if (_windows.TryGetValue(id, out go) && go != null)
		{
			var window = go.GetComponent<BaseWindow>();
			bool wasTop = window != null && _shown.LastOrDefault() == window;
			_shown.Remove(window);
			go.SetActive(false);
			if (wasTop && _shown.Count > 0)
			{
				_shown.Last().OnFocused();
			}
		}
		return Promise.Resolved();
	}

	public IPromise HidePopup(string id)
	{
		return HideWindow(id);
	}

	/// <summary>
	/// Switches the shop window's tab.
	/// </summary>
	public void ChangeTab(string tabId)
	{
		var shop = GetWindowController(WindowID.WINDOW_SHOP) as ShopWindow;
		if (shop != null)
		{
			shop.SetTab(tabId);
		}
	}

	/// <summary>
	/// Puts a message layer on top of everything: its WindowOverlayController shows the
	/// text, else its first Text does.
	/// </summary>
	IPromise ShowLayer(string id, string text)
	{
		var layer = Open(id);
		layer.transform.SetAsLastSibling();
		layer.SetActive(true);
		var overlay = layer.GetComponentInChildren<WindowOverlayController>(true);
		if (overlay != null)
		{
			overlay.Activate(text);
		}
		else
		{
			layer.GetComponentInChildren<Text>(true).text = text;
		}
		return Promise.Resolved();
	}

	public IPromise ShowNotification(string text)
	{
		return ShowLayer(WindowID.WINDOW_NOTIFICATION, text);
	}

	public IPromise HideNotification()
	{
		return HideWindow(WindowID.WINDOW_NOTIFICATION);
	}

	public IPromise ShowOverlay(string text)
	{
		return ShowLayer(OverlayId, text);
	}

	public IPromise HideOverlay()
	{
		return HideWindow(OverlayId);
	}

	public bool IsUpgradeAvailableForPurchase()
	{
		return ItemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP);
	}
}

/// <summary>
/// Promises that resolve after some seconds of game time.
/// </summary>
public class GuiTimer
{
	public IPromise WaitFor(float seconds)
	{
		var promise = new Promise();
		GameApplication.Instance.CoroutineFactory.StartCoroutine(Wait(seconds, promise));
		return promise;
	}

	static IEnumerator Wait(float seconds, Promise promise)
	{
		yield return new WaitForSeconds(seconds);
		promise.Resolve();
	}
}
