using strange.extensions.command.impl;
using strange.extensions.injector.impl;
using TabTale;
using UnityEngine;

/// <summary>
/// The game's context: binds the managers, models, services and signal commands once, and hands
/// its binder to the views. The first scene's root object starts it.
/// </summary>
public class GameContext : MonoBehaviour
{
	public static GameContext Context { get; private set; }

	public GameConfig gameConfig;
	public GUIConfig guiConfig;

	public InjectionBinder injectionBinder { get; private set; }
	public SignalCommandBinder commandBinder { get; private set; }

	void Awake()
	{
		if (Context != null)
		{
			Destroy(gameObject);
			return;
		}
		Context = this;
		DontDestroyOnLoad(gameObject);
		injectionBinder = new InjectionBinder();
		commandBinder = new SignalCommandBinder(injectionBinder);
		MapBindings();
		GameView.Binder = injectionBinder;
	}

	void MapBindings()
	{
		injectionBinder.Bind<GameConfig>().ToValue(gameConfig);
		injectionBinder.Bind<GUIConfig>().ToValue(guiConfig);

		injectionBinder.Bind<IGameManager>().To<GameManager>().ToSingleton();
		injectionBinder.Bind<GameStorage>().ToSingleton();
		injectionBinder.Bind<SpriteStorage>().ToSingleton();
		injectionBinder.Bind<IGUIManager>().To<GUIManager>().ToSingleton();
		injectionBinder.Bind<IShopManager>().To<ShopManager>().ToSingleton();
		injectionBinder.Bind<IItemManager>().To<ItemManager>().ToSingleton();
		injectionBinder.Bind<TutorialLevelStorage>().ToSingleton();
		injectionBinder.Bind<MapStateModel>().ToSingleton();
	}

	/// <summary>Forgets the running context, as a restart of the player does.</summary>
	public static void Forget()
	{
		Context = null;
		GameView.Binder = null;
	}
}
