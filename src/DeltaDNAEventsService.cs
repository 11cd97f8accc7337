/*
 * Builds key/value payloads for game analytics events and hands each one to
 * analyticsService.LogEvent. The data comes from the injected currency, inventory, map, progress
 * and config models and from the static Game.game session object. Each event method clears the
 * shared eventParams dictionary and adds its fields. Most methods add the common balance, level
 * and score fields first, then the event-specific ones. A method may then pass the base event name
 * through AnalyticsHelper.GetCustomEventName and often dumps the payload to the debug log before
 * sending. Because eventParams and several nested dictionaries are fields reused across calls,
 * every method rebuilds its payload from scratch. Init runs once after injection to configure the
 * analytics service before events go out.
 */
using System.Collections.Generic;
using GameEvent;
using UnityEngine;

/// <summary>
/// Dela dna events service.
/// </summary>
public class DeltaDNAEventsService
{
	/// <summary>
	/// The one payload dictionary that every event method fills and passes to LogEvent. Each method
	/// clears it first because Dictionary.Add throws on a key that is already present. Without the
	/// Clear, a second event would fail on its first common key, such as appVersion. The object
	/// handed to LogEvent is therefore the same instance that the next event call will clear and
	/// refill.
	/// </summary>
	IDictionary<string,object> eventParams = new Dictionary<string, object>();

	/// <summary>
	/// Used only by RewardCollectedEvent. It is sent under the top-level "reward" key and holds
	/// rewardName plus the nested rewardProductsParams.
	/// </summary>
	Dictionary<string,object> rewardParams = new Dictionary<string, object>();
	/// <summary>
	/// The products half of a reward payload. RewardCollectedEvent clears it and adds "items"
	/// and/or "virtualCurrencies" depending on which of its array arguments are non-null.
	/// </summary>
	Dictionary<string,object> rewardProductsParams = new Dictionary<string, object>();

	/// <summary>
	/// One-slot array that the item transaction methods send as "items". Each of those methods puts
	/// a new dictionary in slot 0 before adding "item". Reusing the previous slot would make that
	/// Add throw, because the old dictionary already holds the key.
	/// </summary>
	Dictionary<string,object>[] itemsParams = new Dictionary<string, object>[1];
	/// <summary>
	/// The inner item record (itemAmount, itemName, itemType). The transaction methods clear and
	/// refill it, then place it under "item" in itemsParams[0]. It is one shared instance, not a
	/// copy per call.
	/// </summary>
	Dictionary<string,object> itemParams = new Dictionary<string, object>();
	Dictionary<string,object> realCurrencyParams = new Dictionary<string, object>();

	/// <summary>
	/// One-slot array sent as "virtualCurrencies" by RealMoneyTransactionEvent and
	/// RealMoneyCurrencyPackTransactionEvent. Slot 0 gets a new dictionary per call for the same
	/// duplicate-key reason as itemsParams.
	/// </summary>
	Dictionary<string,object>[] virtualCurrenciesParams = new Dictionary<string, object>[1];
	/// <summary>
	/// Inner virtual-currency record (amount, name, type). It is cleared and refilled per call and
	/// nested under "virtualCurrency" in virtualCurrenciesParams[0].
	/// </summary>
	Dictionary<string,object> virtualCurrencieParams = new Dictionary<string, object>();

	/// <summary>
	/// The "productsReceived" half of a transaction payload. It is cleared at the start of each
	/// transaction method, so keys from an earlier purchase never leak into the next.
	/// </summary>
	Dictionary<string,object> productsReceivedParams = new Dictionary<string, object>();
	/// <summary>
	/// The "productsSpent" half of a transaction payload. It is cleared per call and may end up
	/// empty in TransactionEvent when neither real nor virtual currency was spent. It is still sent
	/// in that case.
	/// </summary>
	Dictionary<string,object> productsSpentParams = new Dictionary<string, object>();

	Dictionary<string,object>[] itemsParams2 = new Dictionary<string, object>[1];
	Dictionary<string,object> itemParams2 = new Dictionary<string, object>();
	/// <summary>
	/// Holds realCurrencyAmount and realCurrencyType for the spent side of a transaction. It is
	/// cleared and refilled before being nested under "realCurrency" in productsSpentParams.
	/// </summary>
	Dictionary<string,object> realCurrencyParams2 = new Dictionary<string, object>();

    /// <summary>
    /// TransactionEvent points this field at a new dictionary for every virtual-currency cost. That
    /// makes each array element a distinct object, and after the loop the field only references the
    /// last one.
    /// </summary>
    Dictionary<string, object> virtualCurrencieInnerDict  = new Dictionary<string, object>();
	/// <summary>
	/// Scratch field for the name actually sent. Methods that can rename their event overwrite it
	/// on every call, so it carries no meaning between calls.
	/// </summary>
	string _customEventName = string.Empty;
	/// <summary>
	/// The base event name before any renaming. It is kept alongside _customEventName so the debug
	/// header can show both, as in "custom (original)".
	/// </summary>
	string _originalEventName = string.Empty;

    /// <summary>
    /// The analytics sink every event ends in. Init also sets its Targets, so this must be injected
    /// before Init runs.
    /// </summary>
    [Inject]
    public TabTale.Analytics.IAnalyticsService analyticsService { get; set;}

    /// <summary>
    /// Source of coinBalance: the value of the SOFT currency, read fresh at each event so the
    /// balance reflects the moment of the call.
    /// </summary>
    [Inject]
    public TabTale.CurrencyStateModel currencystate { get; set;}

	/// <summary>
	/// Supplies the LEVEL_SCORE progress used as userScore. When GetProgress returns null the
	/// events report 0 instead of dereferencing it.
	/// </summary>
	[Inject]
	public TabTale.ProgressStateModel progressState { get; set;}


    [Inject]
    public TabTale.LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    /// <summary>
    /// IndexOfLastLevelFinish feeds userLevel in most events. ShopEnteredEvent also asks it whether
    /// a tutorial step has been shown, which decides whether the shop event is renamed.
    /// </summary>
    [Inject]
    public TabTale.MapStateModel mapStateModel { get; set; }

    [Inject]
    public TabTale.EnergySystemService energySystemService { get; set; }

    /// <summary>
    /// Used only for boosterBalance: the quantity of the "SummonTom" item, or 0 when HasItem
    /// reports it absent.
    /// </summary>
    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel { get; set; }

    /// <summary>
    /// Provides gldVersion via GetString("GLD_Version", "0.0.1"); the second argument is the
    /// fallback passed with the lookup.
    /// </summary>
    [Inject]
    public TabTale.GeneralParameterConfigModel generalParametersConfigModel { get; set;}

	/// <summary>
	/// Marked PostConstruct, so it runs after the Inject properties above are filled; that is why
	/// analyticsService can be used here.
	/// </summary>
	[PostConstruct]
	public void Init()
	{
		Debug.LogWarning("INIT DDNA");
        // Targets is assigned a long, so the DELTA_DNA enum member is cast before assignment.
        analyticsService.Targets = (long) TabTale.Analytics.AnalyticTypes.DELTA_DNA;
        eventParams.Clear();
	}

	/// <summary>
	/// Session-start payload. userLevel, userXP and platform are fixed constants here rather than
	/// values read from mapStateModel as later events do. Several other keys carry fixed strings.
	/// </summary>
	public void GameStartedEvent()
	{
		eventParams.Clear();
		eventParams.Add("androidRegistrationID" , "testValue");
		eventParams.Add("appVersion" , Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        // HasItem is checked before GetItem so a player without the item reports 0 rather than
        // reading a missing entry; with 3 owned the value is 3.
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("dataVersion" , "testValue");
		eventParams.Add("pushNotificationToken" , "testValue");
		eventParams.Add("serverVersion" , "testValue");
		eventParams.Add("userLevel" , 2);
		eventParams.Add("userLocale" , "testValue");
		eventParams.Add("userScore" , "testValue");
		eventParams.Add("platform" , 1985);
		eventParams.Add("userXP" , 0);

        // The only LogEvent call in this class whose third argument is true; every other event
        // passes false.
        analyticsService.LogEvent("gameStarted", eventParams, true);
	}

	/// <summary>
	/// Mission-start payload. Objectives, IDs and starting stars come from the caller; chosen
	/// outfit and time left come from Game.game, which must be set. The event name is derived from
	/// the mission ID.
	/// </summary>
	public void MissionStartedEvent(bool isTutorial , string levelObjectivePrimary , int levelObjectiveStarOne , int levelObjectiveStarTwo , int levelObjectiveStarThree, string missionID , string missionName, int initialLevelNumberOfStars)
	{
		eventParams.Clear();
		eventParams.Add("appVersion" , Application.version);

		// Read from the static Game.game session, so this method requires an active game object;
		// no null check is made here.
		eventParams.Add("characterChosen" , Game.game.chosenOutfit);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("isTutorial", isTutorial);
		eventParams.Add("missionID" , missionID);
		eventParams.Add("missionName" , missionName);
		eventParams.Add("levelObjective" , levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		// userLevel is the index of the last finished level as reported by mapStateModel, not a
		// separate level counter.
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        // GetProgress is called twice: once for the null test and once for the value. A missing
        // LEVEL_SCORE entry gives 0.
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		// The cast to int drops any fractional part of levelTimeLeft; for example 59.8 would be
		// sent as 59.
		eventParams.Add("levelTimeConstraint" , (int)Game.game.levelTimeLeft);
		eventParams.Add("levelStars" , initialLevelNumberOfStars);

		_originalEventName = "missionStarted";

		// The sent name comes from GetCustomEventName with the mission ID and an empty third
		// argument. _originalEventName keeps the plain "missionStarted" for the log header.
		_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, missionID, string.Empty);

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		// Debug dump of every key and value, done before sending in this method.
		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}
        // Sent under the derived name, not the literal "missionStarted".
        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Mission-failure payload. It adds run results from Game.game (boosters bought and used,
	/// revives, meals eaten, intervention values, time remaining) to the caller's objectives and
	/// termination reason. It is sent under the fixed name "missionFailed".
	/// </summary>
	public void MissionFailedEvent(int coinsCollectedInThisRun, bool isTutorial , string levelObjectivePrimary , string missionID , string missionName, int levelObjectiveStarOne , int levelObjectiveStarTwo , int levelObjectiveStarThree , string terminationReason, int initialLevelNumberOfStars)
	{
		eventParams.Clear();
        eventParams.Add("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("boosterReceived" , Game.game.numberBoughtBoosters);
		eventParams.Add("boostersUsed" , Game.game.numberUsedBoosters);
        eventParams.Add("characterChosen" , Game.game.chosenOutfit);
        eventParams.Add("coinsCollected", coinsCollectedInThisRun);
        eventParams.Add("isTutorial", isTutorial);
		eventParams.Add("missionID" , missionID);
		eventParams.Add("missionName" , missionName);
        eventParams.Add("levelObjective", levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
        eventParams.Add("userLevel", mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		eventParams.Add("terminationReason" , terminationReason);
		eventParams.Add("levelStars" , initialLevelNumberOfStars);
		// Stored as the string form of RVWatchedForRevive, while the revive count on the next line
		// stays numeric.
		eventParams.Add("rvRevive" , Game.game.RVWatchedForRevive.ToString());
        eventParams.Add("revive", Game.game.numberOfRevivesUsed);
		eventParams.Add("objectiveScore" , Game.game.mealsEaten);
		eventParams.Add("interventionOne" , Game.game.interventionOne);
		eventParams.Add("interventionTwo" , Game.game.interventionTwo);
		eventParams.Add("interventionThree" , Game.game.interventionThree);
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add("timeLeft" , Game.game.remainingTimeUntilEndLevel);
		// Only the ANGER_MANAGEMENT mode adds objectiveScoreSecondary. In other modes the key is
		// absent rather than 0, so consumers must handle its absence. The check also requires
		// levelData.config to be set.
		if(Game.game.levelData.config.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			eventParams.Add("objectiveScoreSecondary" , Game.game.numberAngryPatrons);
		}


        // Here the payload is sent first and dumped to the debug log afterwards. The dump still
        // shows what was sent because nothing changes eventParams in between.
        analyticsService.LogEvent("missionFailed", eventParams,false);

        DevDebug.Log("<color=white>missionFailed DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

	}

	/// <summary>
	/// Mission-success payload. It matches the failure event's run fields but adds levelStarsWon
	/// and has no termination reason. The name is derived from the mission ID as in
	/// MissionStartedEvent.
	/// </summary>
	public void MissionCompletedEvent(int coinsCollectedInThisRun , bool isTutorial , string levelObjectivePrimary , string missionID , string missionName , int levelObjectiveStarOne , int levelObjectiveStarTwo , int levelObjectiveStarThree , int levelStarsWon, int initialLevelNumberOfStars , int remainingTimeUntilEndLevel)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add("appVersion" , Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("boosterReceived" , Game.game.numberBoughtBoosters);
		eventParams.Add("boostersUsed" , Game.game.numberUsedBoosters);
        eventParams.Add("characterChosen" , Game.game.chosenOutfit);
        eventParams.Add("isTutorial", isTutorial);
		eventParams.Add("missionID" , missionID);
		eventParams.Add("missionName" , missionName);
        eventParams.Add("userLevel", mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		eventParams.Add("levelObjective" , levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
        eventParams.Add("coinsCollected", coinsCollectedInThisRun);
		// rvRevive is a string and revive a number, the same split as in the failure event.
		eventParams.Add("rvRevive" , Game.game.RVWatchedForRevive.ToString());
        eventParams.Add("revive", Game.game.numberOfRevivesUsed);
		eventParams.Add("levelStarsWon" , levelStarsWon);
		eventParams.Add("levelStars" , initialLevelNumberOfStars);
		eventParams.Add("timeLeft" , Game.game.remainingTimeUntilEndLevel);
		eventParams.Add("objectiveScore" , Game.game.mealsEaten);
		eventParams.Add("interventionOne" , Game.game.interventionOne);
		eventParams.Add("interventionTwo" , Game.game.interventionTwo);
		eventParams.Add("interventionThree" , Game.game.interventionThree);

		// Same mode-specific extra key as the failure event, read from numberAngryPatrons.
		if(Game.game.levelData.config.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			eventParams.Add("objectiveScoreSecondary" , Game.game.numberAngryPatrons);
		}

		_originalEventName = "missionCompleted";

		// Renamed per mission through GetCustomEventName. The debug header below prints both the
		// derived and the base name.
		_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, missionID, string.Empty);

        DevDebug.Log("<color=white> " + _customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        // Sent after the dump, under the derived name.
        analyticsService.LogEvent(_customEventName, eventParams , false);
	}

	/// <summary>
	/// Abandon payload. Unlike the failure event it has no coinsCollected or rvRevive. It is sent
	/// under the fixed name "missionAbandoned".
	/// </summary>
	public void MissionAbandonedEvent(bool isTutorial , string levelObjectivePrimary , string missionID , string missionName , int levelObjectiveStarOne , int levelObjectiveStarTwo , int levelObjectiveStarThree , string terminationReason, int initialLevelNumberOfStars )
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
        eventParams.Add("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("boosterReceived" , Game.game.numberBoughtBoosters);
		eventParams.Add("boostersUsed" , Game.game.numberUsedBoosters);
        eventParams.Add("characterChosen" , Game.game.chosenOutfit);
        eventParams.Add("isTutorial", isTutorial);
        eventParams.Add("levelObjective", levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
		eventParams.Add("missionID" , missionID);
		eventParams.Add("missionName" , missionName);
		eventParams.Add("revive" , Game.game.numberOfRevivesUsed);
		eventParams.Add("levelStars" , initialLevelNumberOfStars);
        eventParams.Add("terminationReason", terminationReason);
        eventParams.Add("userLevel", mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		eventParams.Add("timeLeft" , Game.game.remainingTimeUntilEndLevel);
		eventParams.Add("objectiveScore" , Game.game.mealsEaten);
		eventParams.Add("interventionOne" , Game.game.interventionOne);
		eventParams.Add("interventionTwo" , Game.game.interventionTwo);
		eventParams.Add("interventionThree" , Game.game.interventionThree);

		// Mode check identical to the other mission-end events, keeping their payload shapes
		// aligned.
		if(Game.game.levelData.config.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			eventParams.Add("objectiveScoreSecondary" , Game.game.numberAngryPatrons);
		}

		DevDebug.Log("<color=white>missionAbandoned DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        // Dump precedes sending here, the reverse of MissionFailedEvent.
        analyticsService.LogEvent("missionAbandoned", eventParams,false);
	}

	/// <summary>
	/// New-player payload. Most fields are fixed literals. userLevel and userScore are the constant
	/// 1 instead of model values, while balances and gldVersion are read live.
	/// </summary>
	public void NewPlayeEvent()
	{
		eventParams.Clear();
		eventParams.Add("acquisitionChannel" , "testValue");
		eventParams.Add("birthYear" , 2000);
		eventParams.Add("campaign" , "testValue");
		eventParams.Add("campaignInstance" , "testValue");
		eventParams.Add("appVersion" , Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("email" , "testValue");
		eventParams.Add("gender" , "testValue");
		eventParams.Add("ipAddress" , "testValue");
		eventParams.Add("referrer" , "testValue");
		eventParams.Add("uniqueTracking" , "testValue");
		eventParams.Add("userCountry" , "testValue");
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		// Constants here differ from GameStartedEvent, which sends userLevel 2; the two events are
		// not kept in step.
		eventParams.Add("userLevel" , 1);
        eventParams.Add("userScore", 1);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("newPlayer", eventParams,false);
	}

	/// <summary>
	/// Device payload. Apart from appVersion, the two balances and gldVersion, every field is a
	/// fixed literal, with userLevel and userScore again the constant 1.
	/// </summary>
	public void ClientDeviceEvent()
	{
		eventParams.Clear();
		eventParams.Add("browserName" , "testValue");
		eventParams.Add("browserVersion" , 2000);
		eventParams.Add("appVersion" , Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("deviceName" , "testValue");
		eventParams.Add("deviceType" , "testValue");
		eventParams.Add("hardwareVersion" , "testValue");
		eventParams.Add("manufacturer" , "testValue");
		eventParams.Add("operatingSystem" , "testValue");
		eventParams.Add("operatingSystemVersion" , "testValue");
		eventParams.Add("timezoneOffset" , "testValue");
		eventParams.Add("userLanguage" , "testValue");
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add("userLevel" , 1);
        eventParams.Add("userScore", 1);
		eventParams.Add("userXP" , 0);
		
        analyticsService.LogEvent("clientDevice", eventParams,false);
	}

	/// <summary>
	/// End-of-session payload with only the common balance, level, score and version fields. The
	/// LogWarning marks the call in the console.
	/// </summary>
	public void GameEndedEvent()
	{
		Debug.LogWarning("END DDNA");
		eventParams.Clear();
		eventParams.Add("appVersion" , Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("userLevel", mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
        eventParams.Add("userXP", 0);
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
        analyticsService.LogEvent("gameEnded", eventParams,false);
	}

    /// <summary>
    /// Soft-currency or item transaction. It records one received item under productsReceived, then
    /// optional real and virtual spending under productsSpent. Shape for 5 of item X is
    /// productsReceived = { items: [ { item: { itemAmount: 5, itemName: X, itemType: T } } ] }.
    /// virtualCurrencyCosts must be non-null because its Count is read directly.
    /// </summary>
    public void TransactionEvent(string idItem , int reciveItemAmount , string reciveItemName , string reciveItemType , string spentVirtualCurrencyType , string whatAreWeBuying , string transactionType , float spentRealCurrencyAmount , string spentRealCurrencyType , List<TabTale.GameElementData> virtualCurrencyCosts)
    {
        eventParams.Clear();
        eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
        eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("productID", idItem);

        // Cleared so a previous transaction's "items" or "virtualCurrencies" key is not still
        // present; a second Add of "items" would otherwise throw.
        productsReceivedParams.Clear();

        // New slot dictionary because the previous one already holds "item" and Add would throw on
        // it.
        itemsParams[0] = new Dictionary<string, object>();

        // The shared inner record is cleared before refilling for the same duplicate-key reason.
        itemParams.Clear();
        itemParams.Add("itemAmount" , reciveItemAmount);
        itemParams.Add("itemName" , reciveItemName);
        itemParams.Add("itemType" , reciveItemType);

        itemsParams[0].Add("item" , itemParams);

        // itemsParams is the one-element array, so productsReceived.items always has exactly one
        // entry from this method.
        productsReceivedParams.Add("items" , itemsParams);

        eventParams.Add("productsReceived" , productsReceivedParams);




        // Cleared here so the spent side starts empty; it may stay empty if both conditions below
        // are false.
        productsSpentParams.Clear();

        // Real money is included only for a strictly positive amount. A value of 0f, as in a pure
        // coin purchase, leaves realCurrency out entirely, and so does a negative amount.
        if(spentRealCurrencyAmount > 0f)
        {
            realCurrencyParams2.Clear();
            realCurrencyParams2.Add("realCurrencyAmount" , spentRealCurrencyAmount);
            realCurrencyParams2.Add("realCurrencyType" , spentRealCurrencyType);

            productsSpentParams.Add("realCurrency" , realCurrencyParams2);
        }


        // An empty cost list skips this block, so productsSpent has no virtualCurrencies key at
        // all rather than an empty array.
        if(virtualCurrencyCosts.Count > 0)
        {
            // Sized to the cost count so index i matches cost i. Two costs give a two-element
            // array.
            Dictionary<string,object>[] virtualCurrencies = new Dictionary<string, object>[virtualCurrencyCosts.Count];

            for(int i = 0 ; i < virtualCurrencyCosts.Count ; i++)
            {
                // A new dictionary per cost keeps array elements independent. Clearing one shared
                // instance instead would make every element point at the last cost.
                virtualCurrencieInnerDict = new Dictionary<string, object>();
                virtualCurrencieInnerDict.Add("virtualCurrencyAmount" , virtualCurrencyCosts[i].value);
                // Key "SOFT" is renamed "COINS"; any other key K is sent as K. For costs
                // {SOFT,100} and {K,5}, the names are COINS and K with amounts 100 and 5.
                virtualCurrencieInnerDict.Add("virtualCurrencyName" , ((virtualCurrencyCosts[i].key == "SOFT" ? "COINS" : virtualCurrencyCosts[i].key)));
                // Every entry gets the same type string, taken from spentVirtualCurrencyType,
                // regardless of which currency it is.
                virtualCurrencieInnerDict.Add("virtualCurrencyType" , spentVirtualCurrencyType);

                virtualCurrencies[i] =  virtualCurrencieInnerDict;
            }

            if(virtualCurrencies != null)
            {
                productsSpentParams.Add("virtualCurrencies" , virtualCurrencies);
            }
        }

        // Added unconditionally, so a transaction with nothing spent still carries productsSpent
        // as an empty dictionary.
        eventParams.Add("productsSpent" , productsSpentParams);

        eventParams.Add("transactionName" , whatAreWeBuying);
        eventParams.Add("transactionType" , transactionType);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
        eventParams.Add("userXP" , 0);

		DevDebug.Log("<color=white>transaction DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        // Sent under the same "transaction" name as the real-money methods; the payload keys
        // distinguish them.
        analyticsService.LogEvent("transaction", eventParams,false);
    }

	/// <summary>
	/// Real-money purchase of an item. The received side matches TransactionEvent. The spent side
	/// always holds realCurrency with the integer amount and currency symbol. Receipt fields are
	/// added per platform.
	/// </summary>
	public void RealMoneyItemTransactionEvenet(string idItem , int reciveItemAmount , string reciveItemName , string reciveItemType , int realMoneyAmount , string realMoneyIsoSymbol , string whatAreWeBuying , string transactionType , string transactionReceipt , string transacionId)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("productID", idItem);
		
		productsReceivedParams.Clear();
		
		// Fresh slot for the same reason as in TransactionEvent: the old one already contains
		// "item".
		itemsParams[0] = new Dictionary<string, object>();
		
		itemParams.Clear();
		itemParams.Add("itemAmount" , reciveItemAmount);
		itemParams.Add("itemName" , reciveItemName);
		itemParams.Add("itemType" , reciveItemType);
		
		itemsParams[0].Add("item" , itemParams);
		
		productsReceivedParams.Add("items" , itemsParams);
		
		eventParams.Add("productsReceived" , productsReceivedParams);
		
		productsSpentParams.Clear();
		
		// Always filled here, unlike TransactionEvent, which adds real currency only for a
		// positive amount; an amount of 0 is still sent.
		realCurrencyParams2.Clear();
		realCurrencyParams2.Add("realCurrencyAmount" , realMoneyAmount);
		realCurrencyParams2.Add("realCurrencyType" , realMoneyIsoSymbol);
		
		productsSpentParams.Add("realCurrency" , realCurrencyParams2);
		
		eventParams.Add("productsSpent" , productsSpentParams);
		
		eventParams.Add("transactionName" , whatAreWeBuying);
		eventParams.Add("transactionType" , transactionType);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		eventParams.Add("transactionReceipt" , transactionReceipt);
		
		// Only Android takes the first branch. Every other runtime, including the Unity editor,
		// takes the else branch.
		if(Application.platform == RuntimePlatform.Android)
		{
			eventParams.Add("transactionServer" , "GOOGLE");
			// The same transacionId argument is stored under transactionReceiptSignature on
			// Android and under transactionID otherwise.
			eventParams.Add("transactionReceiptSignature" , transacionId);
		}
		else
		{
			eventParams.Add("transactionServer" , "APPLE");
			eventParams.Add("transactionID" , transacionId);
		}

		// Console trace of the raw arguments, not of eventParams, so it omits the
		// platform-specific keys.
		Debug.LogWarning("transaction DDNA params : idItem = " + idItem + " reciveItemAmount = " + reciveItemAmount + " reciveItemName = " + reciveItemName + " reciveItemType = " + reciveItemType + " realMoneyAmount = " + realMoneyAmount + " realMoneyIsoSymbol = " + realMoneyIsoSymbol + " whatAreWeBuying = " + whatAreWeBuying + " transactionType = " + transactionType);

        analyticsService.LogEvent("transaction", eventParams,false);
	}

	/// <summary>
	/// Real-money purchase of a currency pack with one currency. The received side is a single
	/// virtual currency record instead of an item. Spent real money and platform receipt fields are
	/// added as in RealMoneyItemTransactionEvenet.
	/// </summary>
	public void RealMoneyTransactionEvent(string idItem , int reciveCurrencyAmount , string reciveCurrencyName , string reciveCurrencyType , int realMoneyAmount , string realMoneyIsoSymbol , string whatAreWeBuying , string transactionType , string transactionReceipt , string transacionId)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("productID", idItem);
		
		productsReceivedParams.Clear();
		
		// New slot dictionary because the previous one already holds "virtualCurrency".
		virtualCurrenciesParams[0] = new Dictionary<string, object>();
		
		virtualCurrencieParams.Clear();
		virtualCurrencieParams.Add("virtualCurrencyAmount" , reciveCurrencyAmount);
		// "SOFT" becomes "COIN" and any other name, including null, becomes "CASH". This differs
		// from TransactionEvent, which maps SOFT to "COINS" and passes other keys through.
		virtualCurrencieParams.Add("virtualCurrencyName" , ((reciveCurrencyName == "SOFT")? "COIN" : "CASH"));
		virtualCurrencieParams.Add("virtualCurrencyType" , reciveCurrencyType);
		
		virtualCurrenciesParams[0].Add("virtualCurrency" , virtualCurrencieParams);
		
		// productsReceived here has only "virtualCurrencies", no "items".
		productsReceivedParams.Add("virtualCurrencies" , virtualCurrenciesParams);
		
		eventParams.Add("productsReceived" , productsReceivedParams);
		
		productsSpentParams.Clear();
		
		realCurrencyParams2.Clear();
		realCurrencyParams2.Add("realCurrencyAmount" , realMoneyAmount);
		realCurrencyParams2.Add("realCurrencyType" , realMoneyIsoSymbol);
		
		productsSpentParams.Add("realCurrency" , realCurrencyParams2);
		
		eventParams.Add("productsSpent" , productsSpentParams);
		
		eventParams.Add("transactionName" , whatAreWeBuying);
		eventParams.Add("transactionType" , transactionType);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		eventParams.Add("transactionReceipt" , transactionReceipt);
		
		// Same platform split as the item purchase: Android records the id as a receipt signature,
		// other platforms as transactionID.
		if(Application.platform == RuntimePlatform.Android)
		{
			eventParams.Add("transactionServer" , "GOOGLE");
			eventParams.Add("transactionReceiptSignature" , transacionId);
		}
		else
		{
			eventParams.Add("transactionServer" , "APPLE");
			eventParams.Add("transactionID" , transacionId);
		}
		
		// Applies the same SOFT-to-COIN/CASH mapping in the trace so the console matches the
		// payload.
		Debug.LogWarning("transaction DDNA params : idItem = " + idItem + " reciveCurrencyAmount = " + reciveCurrencyAmount + " reciveCurrencyName = " + ((reciveCurrencyName == "SOFT")? "COIN" : "CASH") + " reciveCurrencyType = " + reciveCurrencyType + " realMoneyAmount = " + realMoneyAmount + " realMoneyIsoSymbol = " + realMoneyIsoSymbol + " whatAreWeBuying = " + whatAreWeBuying + " transactionType = " + transactionType);
		
        analyticsService.LogEvent("transaction", eventParams,false);
	}

	/// <summary>
	/// Purchase that grants two currencies. Currency 0 is recorded as an item in "items" and
	/// currency 1 as a virtual currency in "virtualCurrencies", both under productsReceived. Unlike
	/// the other real-money methods, no receipt or platform fields are added.
	/// </summary>
	public void RealMoneyCurrencyPackTransactionEvent(string idItem , int reciveCurrency0Amount , string reciveCurrency0Name , string reciveCurrency0Type , int reciveCurrency1Amount , string reciveCurrency1Name , string reciveCurrency1Type , int realMoneyAmount , string realMoneyIsoSymbol , string whatAreWeBuying , string transactionType)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("productID", idItem);
		
		productsReceivedParams.Clear();
		
		itemsParams[0] = new Dictionary<string, object>();
		
		itemParams.Clear();
		itemParams.Add("itemAmount" , reciveCurrency0Amount);
		// Currency 0's name goes through the SOFT-to-COIN, else CASH mapping even though it is
		// stored as an item name.
		itemParams.Add("itemName" , ((reciveCurrency0Name == "SOFT")? "COIN" : "CASH"));
		itemParams.Add("itemType" , reciveCurrency0Type);
		
		itemsParams[0].Add("item" , itemParams);

		// Both one-slot arrays get fresh slots in the same call because both are filled below.
		virtualCurrenciesParams[0] = new Dictionary<string, object>();
		
		virtualCurrencieParams.Clear();
		virtualCurrencieParams.Add("virtualCurrencyAmount" , reciveCurrency1Amount);
		virtualCurrencieParams.Add("virtualCurrencyName" , ((reciveCurrency1Name == "SOFT")? "COIN" : "CASH"));
		virtualCurrencieParams.Add("virtualCurrencyType" , reciveCurrency1Type);
		
		virtualCurrenciesParams[0].Add("virtualCurrency" , virtualCurrencieParams);
		
		// Both arrays are added, so this payload's productsReceived has both keys, unlike the
		// single-product transaction methods.
		productsReceivedParams.Add("items" , itemsParams);
		productsReceivedParams.Add("virtualCurrencies" , virtualCurrenciesParams);
		
		eventParams.Add("productsReceived" , productsReceivedParams);
		
		productsSpentParams.Clear();
		
		realCurrencyParams2.Clear();
		realCurrencyParams2.Add("realCurrencyAmount" , realMoneyAmount);
		realCurrencyParams2.Add("realCurrencyType" , realMoneyIsoSymbol);
		
		productsSpentParams.Add("realCurrency" , realCurrencyParams2);
		
		eventParams.Add("productsSpent" , productsSpentParams);
		
		eventParams.Add("transactionName" , whatAreWeBuying);
		eventParams.Add("transactionType" , transactionType);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		
		// Trace of the arguments with the same name mapping applied to both currencies.
		Debug.LogWarning("transaction DDNA params : idItem = " + idItem + " reciveItemAmount = " + reciveCurrency0Amount + " reciveItemName = " + ((reciveCurrency0Name == "SOFT")? "COIN" : "CASH") + " reciveItemType = " + reciveCurrency0Type + " reciveCurrencyAmount = " + reciveCurrency1Amount + " reciveCurrencyName = " + ((reciveCurrency1Name == "SOFT")? "COIN" : "CASH") + " reciveCurrencyType = " + reciveCurrency1Type + " realMoneyAmount = " + realMoneyAmount + " realMoneyIsoSymbol = " + realMoneyIsoSymbol + " whatAreWeBuying = " + whatAreWeBuying + " transactionType = " + transactionType);
		
        analyticsService.LogEvent("transaction", eventParams,false);
	}

	/// <summary>
	/// Shop-visit payload with shop identity and entry source. The name is derived only under a
	/// tutorial condition.
	/// </summary>
	public void ShopEnteredEvent(string shopID , string shopName , string shopType, string storeEnteredSource)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("shopID" , shopID);
		eventParams.Add("shopName" , shopName);
		eventParams.Add("shopType" , shopType);
		eventParams.Add("storeEnteredSource" , storeEnteredSource);


        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		_originalEventName = "shopEntered";
		// Defaults to the plain name; it is replaced below only when the condition holds.
		_customEventName = _originalEventName;

		// The name is derived only while IsTutorialFirstPowerupUpgradeShown returns false; once it
		// returns true the plain "shopEntered" is sent.
		if(!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, string.Empty, string.Empty);
		}

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Reward payload. It nests rewardName and the reward's items and currencies as
	/// reward.rewardProducts, with a flag for a doubled reward. The event is renamed only for one
	/// specific reward name. Either array may be null, which simply omits its key.
	/// </summary>
	public void RewardCollectedEvent(string rewardName, TransactionItemData[] items, VirtualCurrencyData[] virtualCurrencies, bool rewardIsDoubled = false)
	{
		eventParams.Clear();
		eventParams.Add ("gldVersion", generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
        eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);

		// Cleared so rewardName from the previous reward does not make this Add throw.
		rewardParams.Clear ();
		rewardParams.Add ("rewardName", rewardName);

		rewardProductsParams.Clear ();

		// A null array omits "items"; an empty array still adds "items" with zero elements.
		if (items != null) 
		{
			// New dictionaries per item here, unlike the transaction methods' shared instances, so
			// each element stays independent. Two items give a two-element array of { item: {...}
			// } records.
			var itemsDictArray = new Dictionary<string, object>[items.Length];
			var i = 0;
			foreach (var item in items) 
			{
				var itemDict = new Dictionary<string, object> ();
				var itemInnerDict = new Dictionary<string, object> (){ 
					{ "itemAmount", item.itemAmount },
					{ "itemName", item.itemName },
					{ "itemType", item.itemType } };
				itemDict.Add ("item", itemInnerDict);
				// i tracks the slot for each foreach iteration, so elements keep the input order.
				itemsDictArray [i] = itemDict;
				++i;
			}
			rewardProductsParams.Add ("items", itemsDictArray);
			// ToString on an array returns its type name, so this logs only the type, not the
			// contents.
			Debug.LogWarning (items.ToString ());
		}
		
		if(virtualCurrencies != null)
		{
			// Virtual currencies are sent as a List, whereas items above are sent as an array.
			var virtualCurrenciesDictlist = new List<Dictionary<string, object>>();
			var j = 0;
			foreach (var virtualCurrency in virtualCurrencies) {
					var virtualCurrencyDict = new Dictionary<string, object>();
					var virtualCurrencyInnerDict = new Dictionary<string, object>(){ {"virtualCurrencyAmount", virtualCurrency.virtualCurrencyAmount},
				{"virtualCurrencyName", virtualCurrency.virtualCurrencyName},
				{"virtualCurrencyType", virtualCurrency.virtualCurrencyType}};
					virtualCurrencyDict.Add ("virtualCurrency", virtualCurrencyInnerDict);
					virtualCurrenciesDictlist.Add (virtualCurrencyDict);
					++j;
			}
			// Sent under "virtualCurrencies" with one { virtualCurrency: {...} } entry per input
			// element; the names are not remapped here.
			rewardProductsParams.Add ("virtualCurrencies", virtualCurrenciesDictlist);
			Debug.LogWarning (virtualCurrencies.ToString ());
		}

		// Added only after both optional keys are in place, giving reward = { rewardName,
		// rewardProducts: { items?, virtualCurrencies? } }.
		rewardParams.Add ("rewardProducts", rewardProductsParams);

		eventParams.Add ("reward", rewardParams);
		// rvDoubleReward defaults to false when the caller omits the argument.
		eventParams.Add ("rvDoubleReward", rewardIsDoubled);
		eventParams.Add("userLevel", mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add ("userXP" , 0);

		var logData = "RewardCollectedEvent:";
		foreach (KeyValuePair<string,object> item in eventParams)
		{
			// Calls ToString on each top-level value directly, so every value in eventParams must
			// be non-null at this point.
			logData += string.Format ("\n{0} : {1}",item.Key,item.Value.ToString());
		}

		Debug.Log (logData);

		_originalEventName = "rewardCollected";
		_customEventName = _originalEventName;

		// Only the exact reward name "UNLOCK_3_TOKENS_SUMMON_TOM" takes the derived name; every
		// other reward is sent as "rewardCollected".
		if(rewardName == "UNLOCK_3_TOKENS_SUMMON_TOM")
		{
			_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, string.Empty, string.Empty);
		}

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        analyticsService.LogEvent(_customEventName, eventParams, false);
	}

	/// <summary>
	/// Item action payload: the action string plus item identity, alongside the common fields.
	/// </summary>
	public void ItemActionedEvent(string whichAction , string itemId , string itemName , string itemType)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("action", whichAction);
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add ("itemID", itemId);
		eventParams.Add("itemName" , itemName);
		eventParams.Add("itemType" , itemType);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("itemActioned DDNA params : whichAction = " + whichAction + " itemId = " + itemId + " itemName = " + itemName + " itemType = " + itemType);

        analyticsService.LogEvent("itemActioned", eventParams,false);
	}

	/// <summary>
	/// Payload with only common fields, marking that the rate prompt was shown.
	/// </summary>
	public void RateGameImpressionEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("rateGameImpression DDNA ");

        analyticsService.LogEvent("rateGameImpression", eventParams,false);
	}

	/// <summary>
	/// Records the caller's rate status string with the common fields.
	/// </summary>
	public void RateGameEvent(string rateStatus)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add ("rateStatus", rateStatus);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("rateGame DDNA : rateStatus = " + rateStatus);

        analyticsService.LogEvent("rateGame", eventParams ,false);
	}

	/// <summary>
	/// UI click payload. UIAction and UIType are fixed to CLICK and BUTTON, and UILocation falls
	/// back to the default shop name when shopName is omitted. The event name is always derived.
	/// </summary>
	public void UIInteractionEvent(string itemName , string shopName = "TTShop-Store")
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("UIAction" , "CLICK");
		eventParams.Add("UILocation" , shopName);
		eventParams.Add("UIName" , itemName);
		eventParams.Add("UIType" , "BUTTON");
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		_originalEventName = "uiInteraction";
		// This plain-name assignment is replaced on the next line, so the derived name is what is
		// sent.
		_customEventName = _originalEventName;

		// Without a Game.game session the level part is an empty string; otherwise it is the
		// current level id. The clicked item name is the third argument.
		_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, (Game.game == null) ? string.Empty : Game.game.level.id, itemName);

        DevDebug.Log("<color=white> " + _customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Attribution payload with gldVersion and fixed string values for every attribution key.
	/// Unlike most events it has no balance, level or score fields.
	/// </summary>
	public void AppsFlyerAttributionEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add("acquisitionChannel" , "testValue");
		eventParams.Add("afAttrAdgroupID" , "testValue");
		eventParams.Add("afAttrAdgroupName" , "testValue");
		eventParams.Add("afAttrAdID" , "testValue");
		eventParams.Add("afAttrAdsetID" , "testValue");
		eventParams.Add("afAttrAdsetName" , "testValue");
		eventParams.Add("afAttrAgency" , "testValue");
		eventParams.Add("afAttrCampaign" , "testValue");
		eventParams.Add("afAttrCampaignID" , "testValue");
		eventParams.Add("afAttrClickID" , "testValue");
		eventParams.Add("afAttrClickTime" , "testValue");
		eventParams.Add("afAttrInstallTime" , "testValue");
		eventParams.Add("afAttrIsFacebook" , "testValue");
		eventParams.Add("afAttrMediaSource" , "testValue");
		eventParams.Add("afAttrMessage" , "testValue");
		eventParams.Add("afAttrSiteID" , "testValue");
		eventParams.Add("afAttrStatus" , "testValue");
		eventParams.Add("afAttrSub1" , "testValue");
		eventParams.Add("afAttrSub2" , "testValue");
		eventParams.Add("afAttrSub3" , "testValue");
		eventParams.Add("afAttrSub4" , "testValue");
		eventParams.Add("afAttrSub5" , "testValue");

        analyticsService.LogEvent("appsFlyerAttribution", eventParams,false);
	}

	/// <summary>
	/// Skill upgrade payload with old and new level and skill identity. Renaming happens only for
	/// one exact skill ID and name pair.
	/// </summary>
	public void SkillUpgradedEvent(int currentSkillLevel , int newSkillLevel , string skillID , string skillName)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("currentSkillLevel" , currentSkillLevel);
		eventParams.Add("newSkillLevel" , newSkillLevel);
		eventParams.Add("skillID" , skillID);
		eventParams.Add("skillName" , skillName);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);


		_originalEventName = "skillUpgraded";
		_customEventName = _originalEventName;

		// Both strings must match exactly, since == on strings is ordinal and case-sensitive; any
		// other skill keeps "skillUpgraded".
		if(skillID == "Flame On!" && skillName == "Flame On L.1")
		{
			_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, string.Empty, string.Empty);
		}

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Tutorial step start with the step name. It is sent under the fixed "tutorialStepStarted"
	/// name with no renaming.
	/// </summary>
	public void TutorialStepStartEvent(string startStep)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("tutorialStep" , startStep);
		
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);



		Debug.LogWarning("tutorialStepStarted DDNA params : startStep = " + startStep);

        analyticsService.LogEvent("tutorialStepStarted", eventParams,false);
	}

	/// <summary>
	/// Tutorial step completion. The name is derived from the current level id and the step when a
	/// session exists.
	/// </summary>
	public void TutorialStepCompleteEvent(string completeStep)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("tutorialStep" , completeStep);
		
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		_originalEventName = "tutorialStepCompleted";
		_customEventName = _originalEventName;

		// With no Game.game session the plain "tutorialStepCompleted" name is sent; otherwise it
		// is derived from level id and step.
		if(Game.game != null)
		{
			_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, Game.game.level.id, completeStep);
		}

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Rewarded-video view, recording where it was watched as rvOrigin.
	/// </summary>
	public void RVWatchedEvent(string locationsWhereVideoWatched)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("rvOrigin" , locationsWhereVideoWatched);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("rvWatched DDNA params : locationsWhereVideoWatched = " + locationsWhereVideoWatched);

        analyticsService.LogEvent("rvWatched", eventParams ,false);
	}

	/// <summary>
	/// Power-up summary. For each of five power-ups it records the caller's level plus the spawn
	/// and use counts from Game.game. Mission objectives and status are added, and the name is
	/// derived from the level id.
	/// </summary>
	public void PowerupEvent(string levelObjectivePrimary , string missionID , string missionName , int levelObjectiveStarOne , int levelObjectiveStarTwo , int levelObjectiveStarThree , int initialLevelNumberOfStars , string levelStatus , int invisibilityLevel , int lasagnaLevel , int odieLevel , int pookieLevel , int timefreezeLevel)
	{
		eventParams.Clear();
		eventParams.Add("appVersion" , Application.version);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add("invisibilityLevel" , invisibilityLevel);
		eventParams.Add("invisibilitySpawn" , Game.game.invisibilitySpawn);
		eventParams.Add("invisibilityUsed" , Game.game.invisibilityUsed);
		eventParams.Add("lasagnaLevel" , lasagnaLevel);
		eventParams.Add("lasagnaSpawn" , Game.game.lasagnaSpawn);
		eventParams.Add("lasagnaUsed" , Game.game.lasagnaUsed);
        eventParams.Add("levelObjective", levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
		eventParams.Add("levelStars" , initialLevelNumberOfStars);
		eventParams.Add("levelStatus" , levelStatus);
		eventParams.Add("missionID" , missionID);
		eventParams.Add("missionName" , missionName);
		eventParams.Add("odieLevel" , odieLevel);
		eventParams.Add("odieSpawn" , Game.game.odieSpawn);
		eventParams.Add("odieUsed" , Game.game.odieUsed);
		eventParams.Add("pookieLevel" , pookieLevel);
		eventParams.Add("pookieSpawn" , Game.game.pookieSpawn);
		eventParams.Add("pookieUsed" , Game.game.pookieUsed);
		eventParams.Add("timefreezeLevel" , timefreezeLevel);
		eventParams.Add("timefreezeSpawn" , Game.game.timefreezeSpawn);
		eventParams.Add("timefreezeUsed" , Game.game.timefreezeUsed);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP", 0);


		_originalEventName = "powerup";
		_customEventName = _originalEventName;

		// The name passes through GetCustomEventName with the current level id and an empty third
		// argument when the session object is set.
		if(Game.game != null)
		{
			_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, Game.game.level.id, string.Empty);
		}

		DevDebug.Log("<color=white> " + _customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");
		
		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}
		
        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Level-up payload. It records the caller's run results and objectives, the boosters used from
	/// Game.game, and the finished level's name as levelUpName.
	/// </summary>
	public void LevelUpEvent(int coinsCollectedInThisRun, bool isTutorial , string nameOfLevelYouFinish , string levelObjectivePrimary , int levelObjectiveStarOne ,  int levelObjectiveStarTwo , int levelObjectiveStarThree, int numberStarsWonInThisAttempt)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("boostersUsed" , Game.game.numberUsedBoosters);
        eventParams.Add("coinsCollected", coinsCollectedInThisRun);
        eventParams.Add("isTutorial" , isTutorial);
        eventParams.Add("levelObjective", levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
        eventParams.Add("levelStarsWon", numberStarsWonInThisAttempt);
        eventParams.Add("levelUpName", nameOfLevelYouFinish);
        eventParams.Add("userLevel", mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
        Debug.LogWarning("levelUp DDNA params :  coinsCollectedInThisRun: " + coinsCollectedInThisRun + "  levelObjectivePrimary: " + levelObjectivePrimary + "  levelObjectiveSecondary: levelObjectiveSecondary  levelObjectiveStarOne: " + levelObjectiveStarOne +
            "  levelObjectiveStarTwo: " + levelObjectiveStarTwo + "  levelObjectiveStarThree: " + levelObjectiveStarThree + "  numberStarsWonInThisAttempt: " + numberStarsWonInThisAttempt + "  nameOfLevelYouFinish: " + nameOfLevelYouFinish + "  lengthOfPlayerRun: lengthOfPlayerRun  edgardCollectedInThisRun: edgardCollectedInThisRun");

        // Sent under the fixed "levelUp" name.
        analyticsService.LogEvent("levelUp", eventParams,false);
	}

	/// <summary>
	/// Sent as "gateLocked", a name that differs from the method name; only the gate ID is
	/// event-specific.
	/// </summary>
	public void GateReachedButLockedEvent(int gateID)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("gateID" , gateID);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("gateLocked DDNA params : gateID = " + gateID);

        analyticsService.LogEvent("gateLocked", eventParams,false);
	}

	/// <summary>
	/// Sent as "gateUnlocked" with the gate ID and common fields.
	/// </summary>
	public void GateUnlocekdEvent(int gateID)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("gateID" , gateID);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("gateUnlocked DDNA params : gateID = " + gateID);

        analyticsService.LogEvent("gateUnlocked", eventParams,false);
	}

	public void FacebookLoginEvent(bool facebookStatusconnected)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		// bool.ToString gives "True" or "False", so facebookStatus is a string rather than a
		// boolean.
		eventParams.Add("facebookStatus" , facebookStatusconnected.ToString());
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("facebook DDNA params : facebookStatusconnected = " + facebookStatusconnected);

        analyticsService.LogEvent("facebook", eventParams,false);
	}

	/// <summary>
	/// leaderboardName falls back to "Friends" when the caller passes nothing.
	/// </summary>
	public void LeaderboardEvent(string leaderboardName = "Friends")
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("leaderboardName" , leaderboardName);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("leaderboard", eventParams,false);
	}

	/// <summary>
	/// Sent as "achievements". It has no appVersion key, unlike most events.
	/// </summary>
	public void AchievementEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP", 0);

        analyticsService.LogEvent("achievements", eventParams,false);
	}

	/// <summary>
	/// Sends the chosen character as characterChosen; it also has no appVersion key.
	/// </summary>
	public void InitialCharacterSelectEvent(string whichCharacter)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add("characterChosen" , whichCharacter);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP", 0);

        analyticsService.LogEvent("initialCharacterSelect", eventParams ,false);
	}

	/// <summary>
	/// Sent as "characterSelectStart" with only the common fields.
	/// </summary>
	public void CharacterGenderSelectStartEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		
        analyticsService.LogEvent("characterSelectStart", eventParams,false);
	}

	/// <summary>
	/// Character selection finished; the event name is derived using the chosen character.
	/// </summary>
	public void CharacterGenderSelectCompleteEvent(string whichCharacter)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("characterChosen" , whichCharacter);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);



		_originalEventName = "characterSelectComplete";
		_customEventName = _originalEventName;
		// The first assignment is replaced immediately; the chosen character is the second
		// argument to GetCustomEventName, so the sent name depends on it.
		_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, whichCharacter, string.Empty);

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}
		
        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Sent as "introStart" with only the common fields.
	/// </summary>
	public void IntroVideoStartEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("introStart", eventParams,false);
	}

	/// <summary>
	/// skipIntro is false unless the caller passes true.
	/// </summary>
	public void IntroVideoCompleteEvent(bool skip = false)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("skipIntro" , skip);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("introComplete", eventParams,false);
	}

	/// <summary>
	/// Always derived through GetCustomEventName with two empty arguments, so the sent name never
	/// depends on game state.
	/// </summary>
	public void TapToPlayStartEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);

        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		_originalEventName = "tapToPlayStarted";
		_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, string.Empty, string.Empty);

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}
		
        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// Same fixed-argument derivation as the start event, using the base name "tapToPlayCompleted".
	/// </summary>
	public void TapToPlayCompleteEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);

        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		_originalEventName = "tapToPlayCompleted";
		_customEventName = AnalyticsHelper.GetCustomEventName(_originalEventName, string.Empty, string.Empty);

        DevDebug.Log("<color=white> "+_customEventName + " (" + _originalEventName + ") DDNA params =========== </color>");

		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}
		
        analyticsService.LogEvent(_customEventName, eventParams,false);
	}

	/// <summary>
	/// classID carries the className argument; sent as "classEntered".
	/// </summary>
	public void ClassEnteredEvent(string className)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("classID", className);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);


        analyticsService.LogEvent("classEntered", eventParams,false);
	}

	/// <summary>
	/// Same payload shape as ClassEnteredEvent, sent as "classUnlocked".
	/// </summary>
	public void ClassUnlockedEvent(string className)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("classID", className);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("classUnlocked", eventParams,false);
	}

	/// <summary>
	/// Same payload shape again, sent as "classLocked".
	/// </summary>
	public void ClassLockedEvent(string className)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("classID", className);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);
		
        analyticsService.LogEvent("classLocked", eventParams,false);
	}

	/// <summary>
	/// yearbookName carries the tab name; sent as "yearbook".
	/// </summary>
	public void YearbookEnteredEvent(string tabName)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("yearbookName", tabName);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);


        analyticsService.LogEvent("yearbook", eventParams,false);
	}

	/// <summary>
	/// Booster screen payload. The total, coin-bought and video-earned booster counts are each
	/// recorded as given. The code does not check that the total equals the other two. The mission
	/// and objective fields are added as in the mission events.
	/// </summary>
	public void BoosterScreenEvent(int sumOfAcquiredBoosters , int numberOfBoostersForCoins , int numberOfBoostersForRV , string missionID , string missionName , string levelObjectivePrimary , int levelObjectiveStarOne , int levelObjectiveStarTwo , int levelObjectiveStarThree , int initialLevelNumberOfStars)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("boosterReceived" , sumOfAcquiredBoosters);
		eventParams.Add("boosterReceivedCoin" , numberOfBoostersForCoins);
		eventParams.Add("boosterReceivedRV" , numberOfBoostersForRV);
		eventParams.Add("missionID" , missionID);
		eventParams.Add("missionName" , missionName);
		eventParams.Add("levelStars" , initialLevelNumberOfStars);
		eventParams.Add("levelObjective" , levelObjectivePrimary);
		eventParams.Add("levelObjectiveStarOne" , levelObjectiveStarOne);
		eventParams.Add("levelObjectiveStarThree" , levelObjectiveStarThree);
		eventParams.Add("levelObjectiveStarTwo" , levelObjectiveStarTwo);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		DevDebug.Log("<color=white> boosterScreen DDNA params =========== </color>");
		
		foreach (KeyValuePair<string,object> item in eventParams) 
		{
            DevDebug.Log(item.Key + " :: " + item.Value);
		}

        // Sent under the fixed "boosterScreen" name after the debug dump.
        analyticsService.LogEvent("boosterScreen", eventParams,false);
	}

	/// <summary>
	/// Options-screen action and option strings with the common fields, sent as "options".
	/// </summary>
	public void OptionsEnteredEvent(string action , string option)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("action" , action);
		eventParams.Add("option" , option);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("options", eventParams,false);
	}

	/// <summary>
	/// Sent as "parentalGateStart" with only the common fields.
	/// </summary>
	public void ParentalGateStartEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("parentalGateStart", eventParams,false);
	}

	/// <summary>
	/// Records the entered age as an integer, sent as "parentalGateComplete".
	/// </summary>
	public void ParentalGateCompleteEvent(int age)
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
		eventParams.Add ("appVersion", Application.version);
		eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
		eventParams.Add("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
		eventParams.Add("age" , age);
		eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
		eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

        analyticsService.LogEvent("parentalGateComplete", eventParams,false);
	}

	/// <summary>
	/// Sent under the generic name "event" with only gldVersion and the balance, level and score
	/// fields; there is no appVersion key.
	/// </summary>
	public void TimedGameEvent()
	{
		eventParams.Clear();
		eventParams.Add("gldVersion" , generalParametersConfigModel.GetString("GLD_Version", "0.0.1"));
        eventParams.Add ("coinBalance", currencystate.GetCurrency(TabTale.Currency.SOFT).value);
        eventParams.Add ("boosterBalance", inventoryStateModel.HasItem ("SummonTom") ? inventoryStateModel.GetItem ("SummonTom").quantity : 0);
        eventParams.Add("userLevel" , mapStateModel.IndexOfLastLevelFinish());
        eventParams.Add("userScore", (null != progressState.GetProgress("LEVEL_SCORE")) ? progressState.GetProgress("LEVEL_SCORE").value : 0);
		eventParams.Add("userXP" , 0);

		Debug.LogWarning("Timed Game Event ");

        analyticsService.LogEvent("event", eventParams,false);
	}
}
