/*
 * Starts the game's managers in a fixed order when this view starts. Start runs the base GameView
 * start first. Then, only if the game manager is not yet initialized, it chains each manager's
 * Initialize through promises. Each step begins only after the previous one resolves, so storage
 * is set up before the GUI, shop, item and tutorial managers.
 */
using UnityEngine;
using RSG;
using TabTale;

public class KickOff : GameView {

    [Inject]
    public IGameManager GameManager { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }
	[Inject]
	public IShopManager ShopManager {get;set;}
    [Inject]
    public IItemManager ItemManager { get; set; }
    [Inject]
    public GameStorage GameStorage { get; set; }
    [Inject]
    public SpriteStorage SpriteStorage { get; set; }
    [Inject]
    public TutorialLevelStorage TutorialLevelStorage { get; set; }
    [Inject]
    public MapStateModel MapStateModel { get; set; }

    protected override void Start()
    {
        base.Start();
        
        // Skipping when the game manager is already initialized keeps a second start of this view
        // from running the whole sequence again.
        if (!GameManager.IsInitialized)
        {
            // A rejection at any step skips every remaining step and goes to Catch, which only
            // logs the message. Done closes the chain.
            GameManager.Initialize()
                .Then(() => GameStorage.Initialize())
                .Then(() => SpriteStorage.Initialize())
                .Then(() => GuiManager.Initialize())
				.Then(() => ShopManager.Initialize())
                .Then(() => ItemManager.Initialize())
                .Then(() => TutorialLevelStorage.Initialize())
                .Then(() => { Debug.Log("Managers Initialized"); })
                .Catch(ex => { Debug.Log("[KickOff] Not properly Initialized! " +  ex.Message + " "); })
                .Done();
        }
	}
}
