/*
 * Declares the game's StrangeIoC signals, each an empty subclass of Signal, so every event has its
 * own type that can be bound and injected. The generic arguments are the values Dispatch hands to
 * each listener, in that order, so a listener added with AddListener must take exactly those
 * parameter types. Views such as TutorialLevel, ModalPopupGate and PopupAnimEvents have signals
 * injected, subscribe in Awake, unsubscribe in OnDestroy, and dispatch on their own events. The
 * classes carry no state or logic; the type itself is the event.
 */
using strange.extensions.signal.impl;
using TabTale;

// Level flow
public class GameObjectReferencesValid : Signal { }
public class LevelInitialized : Signal<LevelData> { }
public class GameplayStarted : Signal { }
public class LevelTogglePause : Signal<bool> { }
public class LevelWon : Signal<bool> { }
public class LevelFailed : Signal<Game.LevelEndCause> { }
public class LevelEndAnimationsStarted : Signal { }
public class ShowEndScreen : Signal<Game.LevelEndCause> { }
public class IncreaseScore : Signal<int> { }
public class IncreaseBonusScore : Signal<int> { }
/// <summary>
/// TutorialLevel ignores the int and treats each dispatch as one completed haircut.
/// </summary>
public class HaircutCompleted : Signal<int> { }
public class LevelDropSoftCurrency : Signal<Patron, int> { }
public class ReviveStart : Signal<ModalPopupRevive.ReasonForRevive, float, bool> { }
public class ReviveSuccess : Signal<int> { }
public class ReviveFailed : Signal<ModalPopupRevive.ReasonForRevive> { }

// Patrons
public class PatronAngered : Signal<Patron> { }
/// <summary>
/// TutorialLevel turns this into its ALERT trigger.
/// </summary>
public class AlertWatcher : Signal<Patron> { }
/// <summary>
/// TutorialLevel turns this into its LEAVING trigger, the start of STOP_LEAVING_STEP_1.
/// </summary>
public class PatronStartedBlinking : Signal<Patron> { }
/// <summary>
/// TutorialLevel turns this into its LEFT trigger.
/// </summary>
public class PatronLeft : Signal<Patron> { }
/// <summary>
/// TutorialLevel turns this into its BLOCK trigger, which starts NO_FOOD_STEP_1.
/// </summary>
public class PatronBlockingStarted : Signal<Patron> { }
public class PatronBlockingEnded : Signal<Patron> { }
/// <summary>
/// The mood comes first and the patron second. TutorialLevel reacts only when the new mood is
/// ANGRY.
/// </summary>
public class PatronSwitchMood : Signal<PatronConfigData.Mood, Patron> { }
public class TeleportationSucceeded : Signal { }

// Hero
public class FeedingStarted : Signal<Patron> { }
public class FeedingUpdate : Signal<float, Patron> { }
/// <summary>
/// TutorialLevel counts a feeding as a cut only when the bool is true.
/// </summary>
public class FeedingEnded : Signal<Patron, bool> { }
public class HeroLeftPatron : Signal<Patron> { }
public class FoodLaunched : Signal { }
public class PickedCurrency : Signal { }
public class PickedMisteryBox : Signal { }
public class SingleUseItemQuantuityChanged : Signal<string, string> { }

// Watcher
public class Caught : Signal { }

// Power-ups and friends
public class PowerUpStarted : Signal<Powerup> { }
public class PowerUpFinished : Signal<Powerup> { }
/// <summary>
/// TutorialLevel turns this into its BLINK trigger and ignores the Powerup argument.
/// </summary>
public class PowerUpBlink : Signal<Powerup> { }
public class OdieArrived : Signal { }
/// <summary>
/// TomRunStarted and TomDanceStarted carry no values and map to TutorialLevel's TOMRUN and TOMDANCE
/// triggers.
/// </summary>
public class TomRunStarted : Signal { }
public class TomDanceStarted : Signal { }
public class TomDanceEnded : Signal { }

// Tutorials
public class TutorialStepStarted : Signal<TutorialLevel.TutorialStep> { }
/// <summary>
/// TutorialLevel dispatches this when a step ends, after clearing its current step and before the
/// panel's out-animation finishes.
/// </summary>
public class TutorialStepFinished : Signal<TutorialLevel.TutorialStep> { }
public class TutorialPowerupActivated : Signal<bool> { }
public class FinishTutorialMapStep : Signal { }
public class NewStuffUnlocked : Signal<string> { }
public class MysteryBoxTutorialBought : Signal { }
public class PowerupUpgradedFirstTimeInShop : Signal { }
public class TutorialClickOnFirstDoorInCorridorStart : Signal { }
public class CheckNextDoorTutorialInCorridorStart : Signal { }
public class CheckNextDoorTutorialInCorridorFinished : Signal { }

// Level UI animation events
public class ObjectiveSlideInFinished : Signal { }
public class ObjectiveSlideOutFinished : Signal { }
public class EndScreenAnimationInFinished : Signal { }
public class EndScreenAnimationOutFinished : Signal { }
public class ReviveAnimationInFinished : Signal { }
public class ReviveAnimationOutFinished : Signal { }
public class PausePanelAnimationInFinished : Signal { }
public class PausePanelAnimationOutFinished : Signal { }
public class StoryIntroAnimationInFinished : Signal { }
public class StoryIntroAnimationOutFinished : Signal { }
public class ModalMysteryBoxRewardInFinished : Signal { }
public class ModalMysteryBoxRewardOutFinished : Signal { }
public class ModalMysteryBoxPrizeListInFinished : Signal { }
public class ModalMysteryBoxPrizeListOutFinished : Signal { }
public class TutorialLevelAnimInFinised : Signal { }
/// <summary>
/// TutorialLevel listens for this to hide its panel. The "Finised" spelling is part of the type
/// name that listeners and injections use.
/// </summary>
public class TutorialLevelAnimOutFinised : Signal { }
public class TutorialMapAnimInFinised : Signal { }
/// <summary>
/// PopupAnimEvents dispatches the tutorial map in and out events but does not close anything after
/// them.
/// </summary>
public class TutorialMapAnimOutFinised : Signal { }

// Pre-level popup and booster
public class OpenPreLevelPopup : Signal<LevelStation> { }
public class PreLevelPopupModalStarted : Signal<int> { }
public class PreLevelPopupAnimationInFinished : Signal { }
/// <summary>
/// PopupAnimEvents dispatches this and the other out-animation ends below through Out, which then
/// closes the popup if it is still active.
/// </summary>
public class PreLevelPopupAnimationOutFinished : Signal { }
public class ModalPrelevelBoosterStarted : Signal { }
public class PreLevelPopupBoosterOpened : Signal<float> { }
public class PrelevelBoosterAnimationInFinished : Signal { }
public class PrelevelBoosterAnimationOutFinished : Signal { }
public class BoosterNotificationAnimStarted : Signal<bool> { }
public class BriefingFinished : Signal { }
public class OpenMysteryBoxSignal : Signal<MysteryBoxData> { }

// Map popups
public class LevelCompletedMapUI : Signal { }
public class UnlockPopupModalStarted : Signal<bool, string, LevelStation, string> { }
public class UnlockPopupAnimationOutFinished : Signal { }
/// <summary>
/// ModalPopupGate reads the station, the player's actual level and the level before the gate;
/// buying is enabled only when the second value is at least the third.
/// </summary>
public class GatePanelModalStarted : Signal<LevelStation, int, int> { }
/// <summary>
/// PopupAnimEvents dispatches this at the end of the gate popup's out-animation.
/// </summary>
public class GatePanelAnimationOutFinished : Signal { }
/// <summary>
/// ModalPopupGate dispatches this with the gate's station after the coins are taken, the gate is
/// unlocked in MapStateModel and the popup is closed.
/// </summary>
public class GateUnlockWithCurrencySignal : Signal<LevelStation> { }
public class OutOfLivesPopupModalStarted : Signal { }
public class GetMoreLivesPopupModalStarted : Signal { }
public class EnergyRestoredPopupModalStarted : Signal { }
public class RewardNotificationPopupModalStarted : Signal { }
public class DailyRewardModalStarted : Signal { }
public class DailyRewardAnimationOutFinished : Signal { }
public class ShowPromptPanel : Signal<int> { }
public class ShowRateUsPanel : Signal<int> { }
public class PromptModalStarted : Signal<bool, bool> { }
public class PromptAnimationOutFinished : Signal { }
public class RateUsAnimationOutFinished : Signal { }
public class EventModalRequested : Signal { }
public class FakeEmptyModalClosedSignal : Signal { }
public class ModalSelectHeroPopupStarted : Signal { }
public class ModalSelectHeroPopupAnimationOutFinished : Signal { }
public class CharacterSelectionModalStarted : Signal { }
public class CharacterSelectionOpenedSignal : Signal { }
public class CharacterSelectionClosedSignal : Signal { }
public class UpdateCharacterIcon : Signal { }
public class ModalYearBookStarted : Signal { }
public class ModalYearBookOutFinished : Signal { }
public class MessagesPopupModalStarted : Signal { }
public class QuitAppModalOpen : Signal { }
public class QuitAppModalStarted : Signal { }

// Settings popup
public class SettingsPopupModalStarted : Signal { }
public class SettingsPopupAnimationInFinished : Signal { }
public class SettingsPopupAnimationOutFinished : Signal { }
public class ModalCreditsAnimationIN : Signal { }
public class RestorePurchaseClicked : Signal { }
public class RestoringPurchasesCloseModal : Signal { }

// Shop and HUD
public class ShopModalStarted : Signal<ModalPopupShop.ShopTabs, string> { }
public class ShopOpenedSignal : Signal { }
public class ShopClosedSignal : Signal { }
public class OnEmptyModalClose : Signal { }
public class RefreshHudButtons : Signal { }

// Scenes, corridor and doors
public class StartScenesSequenceLoading : Signal { }
public class LastAdditiveSceneLoaded : Signal { }
public class LeftCorridorArrowButtonClick : Signal { }
public class RightCorridorArrowButtonClick : Signal { }
public class LeftCorridorArrowButtonChanged : Signal<bool, bool> { }
public class RightCorridorArrowButtonChanged : Signal<bool, bool> { }
public class UnlockDoorModalPopupStarted : Signal<ItemConfigData, ItemConfigData> { }
public class UnlockDoorModalPopupAnimOutFinished : Signal { }
public class CorridorDoorUnlocked : Signal<ItemConfigData, DoorsController.UnlockingType> { }
public class OnDoorUnlocked : Signal { }
