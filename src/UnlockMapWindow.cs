/*
 * Popup window whose init and focus hooks only log its Id after the base behavior; the back button
 * hides the popup registered as "Shop" and logs once hiding completes.
 */
using TabTale.UI;
using UnityEngine;

public class UnlockMapWindow : BaseWindow
{
	[Inject]
	public IShopManager ShopManager { get; set; }
	


	public override void OnInit()
	{
		base.OnInit();
		Debug.Log(Id + " OnInit");
	}

	public override void OnFocused()
	{
		base.OnFocused();
		Debug.Log(Id + " OnFocused");
	}

	public override void OnUnfocused()
	{
		base.OnUnfocused();
		Debug.Log(Id + " OnUnfocused");
	}
	
	public void OnBackButton()
	{
		Debug.Log("OnBackButton Clicked");
		
		Gui.HidePopup("Shop").Then(() => Debug.Log(GetType().Name + " Hidden"));
	}
	
	public void OnPlayButton()
	{
	}
	
	public void OnBuyButton()
	{
	}
	
}
