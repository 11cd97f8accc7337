/*
 * Overlay panel with a message: Initialize and Deactivate hide it, Activate sets text and shows
 * it, SetText only changes text.
 */
using TabTale;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WindowOverlayController : GameView
{

	public GameObject Panel;

	public Text OverlayMessage;

	public void Initialize()
	{
		Panel.SetActive(false);
	}

	public void SetText(string text)
	{
		OverlayMessage.text = text;
	}

	public void Activate(string text)
	{
		OverlayMessage.text = text;
		Panel.SetActive(true);
	}

	public void Deactivate()
	{
		Panel.SetActive(false);
	}
}
