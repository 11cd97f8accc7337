/*
 * Sets up the game's dependency-injection container on the first Awake and keeps its object alive
 * across scene loads. MapBindings binds the configs, managers and services. It also uses
 * reflection to bind every signal, config model and state model as a singleton, then ties a few
 * signals to commands. After binding, Awake gives the binder to GameView and creates several
 * services straight away. Update sends the back key through the modality manager, and Forget
 * clears the static handles so a new context can take over.
 */
using System;
using System.Linq;
using strange.extensions.command.impl;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Analytics;
using TabTale.Publishing;
using TabTale.Services;
using UnityEngine;

/// <summary>
/// The game's context: binds the managers, models, services and signal commands once, and hands
/// its binder to the views. The first scene's root object starts it.
/// </summary>
public class GameContext : MonoBehaviour
{
	/// <summary>
	/// Set only by the first Awake and cleared only by Forget, so it decides which copy survives.
	/// </summary>
	public static GameContext Context { get; private set; }

	public GameConfig gameConfig;
	public GUIConfig guiConfig;

	public InjectionBinder injectionBinder { get; private set; }
	public SignalCommandBinder commandBinder { get; private set; }

	void Awake()
	{
		if (Context != null)
		{
			// A later copy, such as one coming from a reloaded first scene, destroys its own
			// object and binds nothing.
			Destroy(gameObject);
			return;
		}
		Context = this;
		DontDestroyOnLoad(gameObject);
		// The command binder is built on the injection binder, so it must come second. All
		// bindings are made before GameView gets the binder.
		injectionBinder = new InjectionBinder();
		commandBinder = new SignalCommandBinder(injectionBinder);
		MapBindings();
		GameView.Binder = injectionBinder;
		// Resolving these now creates the singletons at startup rather than on their first
		// injection.
		injectionBinder.GetInstance<IRewardedAds>();
		// ISocialSync is bound to the SocialSync singleton already resolved here, so both types
		// give the same instance.
		injectionBinder.Bind<ISocialSync>().ToValue(injectionBinder.GetInstance<SocialSync>());
		injectionBinder.GetInstance<ISocialNetworkService>().Init();
		injectionBinder.GetInstance<TextConfigModel>().FillObjectives();
		HeroChoiceView.LoadChoice();
	}

	/// <summary>
	/// The device's back key: the top popup takes it, and with no popup that takes it the quit
	/// popup is asked for.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !((ModalityManager)injectionBinder.GetInstance<IModalityManager>()).HandleBackButton())
		{
			injectionBinder.GetInstance<QuitAppModalOpen>().Dispatch();
		}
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

		// Signals, config models and state models: one of each for the whole game.
		foreach (var type in typeof(GameContext).Assembly.GetTypes().Concat(typeof(GameView).Assembly.GetTypes()))
		{
			// Abstract types and open generic definitions are skipped because they cannot be
			// instantiated. All other signal, config-model and state-model types become
			// singletons.
			if (!type.IsAbstract && !type.IsGenericTypeDefinition && (typeof(BaseSignal).IsAssignableFrom(type) || Derives(type, typeof(ConfigModel<>)) || Derives(type, typeof(StateModel<>))))
			{
				injectionBinder.Bind(type).ToSingleton();
			}
		}

		injectionBinder.Bind<IGameDB>().To<GameDB>().ToSingleton();
		injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
		injectionBinder.Bind<IRewardedAds>().To<AdsService>().ToSingleton();
		injectionBinder.Bind<IBillingService>().To<BillingService>().ToSingleton();
		injectionBinder.Bind<ISocialService>().To<SocialService>().ToSingleton();
		injectionBinder.Bind<ISocialNetworkService>().To<FacebookService>().ToSingleton();
		// This one has no ToSingleton, so unlike the surrounding bindings it is not kept as one
		// shared instance.
		injectionBinder.Bind<AchievementTracker>();
		injectionBinder.Bind<RequestsManager>().ToSingleton();
		injectionBinder.Bind<ICrashTools>().To<CrashTools>().ToSingleton();
		injectionBinder.Bind<IAudience>().To<Audience>().ToSingleton();
		injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
		injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton();
		injectionBinder.Bind<IInterventionManager>().To<InterventionManager>().ToSingleton();
		foreach (var type in new[] { typeof(ItemServices), typeof(GeneralServices), typeof(DeltaDNAEventsService), typeof(AchievementManager),
			typeof(StoreManager), typeof(ProgressStateModel), typeof(SoundManager), typeof(NetworkCheck), typeof(ServerTime), typeof(EnergySystemService),
			typeof(EventSystemService), typeof(InterstitialChecker), typeof(ModelSyncService), typeof(SocialSync), typeof(ObjectPool) })
			injectionBinder.Bind(type).ToSingleton();

		commandBinder.Bind<MatchStartSignal>().To<MatchStartedCommand>();
		commandBinder.Bind<MatchEndSignal>().To<MatchEndedCommand>();
		commandBinder.Bind<PurchaseIAPResultSignal>().To<PurchaseItemGroupCommand>();
		commandBinder.Bind<CollectGameElementsSignal>().To<CollectGameElementsCommand>();
		commandBinder.Bind<OpenMysteryBoxSignal>().To<ShowMysteryBoxModalCommand>();
		commandBinder.Bind<SingleUseItemQuantuityChanged>().To<OpenReceivedMysteryBoxCommand>();
	}

	static bool Derives(Type type, Type generic)
	{
		// Walks only base classes, not interfaces. For example, a class deriving from
		// StateModel<MapStateData> matches StateModel<>.
		for (var t = type.BaseType; t != null; t = t.BaseType)
		{
			if (t.IsGenericType && t.GetGenericTypeDefinition() == generic)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Forgets the running context, as a restart of the player does.
	/// </summary>
	public static void Forget()
	{
		// Only the static handles are cleared; the object and its binder are not destroyed here.
		Context = null;
		GameView.Binder = null;
	}
}
