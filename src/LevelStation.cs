/*
 * Represents one level button on the map. A click goes to the gate popup for gates, or else to the
 * pre-level popup or the injected "Level" window, depending on a flag that the Z key toggles each
 * frame it is pressed. Gates show their star count against their requirement.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class LevelStation : GameView
{
	public int levelindex;
	public Button button;
	public Text buttonText;
	public GameObject stars;	
	public Image star1;
	public Image star2;
	public Image star3;
	public GameObject unlockGiftBoxSpawnPoint;
	public GameObject threeStarLights;
	public bool isGate;
	public int gateStars;
	public int gateRequirements;
	public Image InnerImage;
	[HideInInspector]public string unlockGiftGroupId;
	[HideInInspector]public GameObject unlockGiftBox;
	[HideInInspector]public bool unlockSeen;
	[HideInInspector]public MapUI mapUI;
	private bool useNewUI;
	
	[Inject]
	public IGUIManager GuiManager{ get; set; }

	public void SetMapUI(MapUI m)
	{
		mapUI = m;
	}

	public void OnClickHandlerShowPreLevelPopup()
	{
		// Clicks are ignored while the map pin is animating.
		if (mapUI._isPinInAnimation) return;
		if (isGate){
			mapUI.ShowGatePopup(this);
			return;
		}
		
		if (!useNewUI){
			mapUI.ShowPreLevelPopup(this);	
		} else {
			// The controller registered as "Level" is cast to LevelWindow and filled before it is
			// shown.
			LevelWindow window = (LevelWindow)GuiManager.GetWindowController("Level");
			window.FillContent(this);
			GuiManager.ShowWindow("Level");
		}
		
	}

	public void DisplayGateNumbers ()
	{
		stars.SetActive(false);
		buttonText.text = gateStars + "/" + gateRequirements;
		buttonText.resizeTextForBestFit = true;
		buttonText.resizeTextMaxSize = 65;
		buttonText.rectTransform.localPosition = new Vector3(0, 85, 0);
	}

	public bool IsGateUnlocked (int levelProgress, int[] gateIndexes)
	{
		// Both conditions must hold, and gateIndexes must have an entry at levelindex.
		if (gateStars >= gateRequirements && levelProgress >= gateIndexes[levelindex])
			return true;
		else
			return false;
	}
	
	private void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Z))
			useNewUI = !useNewUI;
	}
}
