/*
 * Holds game-wide static data: the game modes, prefab paths for popups in the map and level
 * scenes, grade labels, the selected cheater and the text for each tutorial step. Every member is
 * public static, so any code can read and change these values, and they last for the whole run
 * rather than for one scene. The tutorial table is keyed by step, so each step has exactly one
 * message, and indexing it with a step that has no entry throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class GameDefinitions
{
    /// <summary>
    /// The enum numbers these modes 0 to 7 in the order listed, so reordering them changes their
    /// integer values.
    /// </summary>
    public enum GameModes
    {
        BASIC,
        ANGER_MANAGEMENT,
        FIRST_TO_FINISH,
        NOWHERE_TO_RUN,
        BELLY_RUMBLE,
        ANGER_X_CLIENTS,
        EVENT_MODE,
        COMPLETE_X_HAIRCUTS
    };

    /// <summary>
    /// Mode-to-text map that starts empty; no code here adds entries.
    /// </summary>
    public static Dictionary<GameModes, string> objectives = new Dictionary<GameModes, string>();

    /// <summary>
    /// Prefab paths of the popups used on the map; the Facebook and UnlockDoor entries sit outside
    /// the Map folder, so the paths do not all share one prefix.
    /// </summary>
    public static string[] modalityPopupsForPoolMap = {
        "Prefabs/Popup/Map/PreLevelPopup",
        "Prefabs/Popup/Map/SettingsPopup",
        "Prefabs/Popup/Map/Shop",
        "Prefabs/Popup/Map/CharacterSelectionPopup",
        "Prefabs/Popup/Map/RateUsPopUp",
        "Prefabs/Popup/Map/DailyRewardPopUp",
        "Prefabs/Popup/Map/PromptPopup",
        "Prefabs/Facebook/ModalFacebookPermissionPopup",
        "Prefabs/Popup/Map/CreditsPanel",
        "Prefabs/Popup/Map/AllCharactersPopUp",
        "Prefabs/Popup/UnlockDoor",
        "Prefabs/Popup/Map/SelectHeroPopup"
    };

    /// <summary>
    /// Prefab paths of the popups used during a level, all under Prefabs/Popup/Level.
    /// </summary>
    public static string[] modalityPopupsForPoolLevel = {
        "Prefabs/Popup/Level/PausePanel",
        "Prefabs/Popup/Level/ReviveScreen",
        "Prefabs/Popup/Level/EndScreen",
        "Prefabs/Popup/Level/BigCountdown",
        "Prefabs/Popup/Level/PrelevelBooster"
    };

    /// <summary>
    /// Static flag that starts false and keeps its value across scene loads until code sets it
    /// again.
    /// </summary>
    public static bool sharedImageHolderLoaded = false;
    public enum Cheaters { NONE, TOM, TAMMY };
    /// <summary>
    /// Stays NONE until code assigns another cheater.
    /// </summary>
    public static Cheaters selectedCheater = Cheaters.NONE;

    /// <summary>
    /// Grade labels from lowest to highest: index 0 is C and index 3 is A+, so a higher index gives
    /// a better grade, and any index outside 0 to 3 throws.
    /// </summary>
    public static string[] votes = { "C", "B", "A", "A+" };

    //Tutorial level constants
    public static Dictionary<TutorialLevel.TutorialStep, string> tutorialLevelSteps = new Dictionary<TutorialLevel.TutorialStep, string>()
    {
        {TutorialLevel.TutorialStep.MAIN_STEP_1, "Hold to cut!"},
        {TutorialLevel.TutorialStep.MAIN_STEP_2, "Two more cuts!"},
        {TutorialLevel.TutorialStep.MAIN_STEP_3, "One more cut!"},
        {TutorialLevel.TutorialStep.MAIN_STEP_4, "Good job! You’ve mastered your first hairstyle!"},
        {TutorialLevel.TutorialStep.TIMER_STEP_1, "Cut quickly before time's up!"},
        {TutorialLevel.TutorialStep.BEAM_1, "Watch out for Jon, he'll see you cheating!"},
        {TutorialLevel.TutorialStep.BEAM_2, "Don’t let her catch you!"},
        {TutorialLevel.TutorialStep.BEAM_3, "You’re safe here."},
        {TutorialLevel.TutorialStep.BEAM_4, "He caught you! Told you so!"},
        {TutorialLevel.TutorialStep.ANGER_STEP_1, "Angry clients draw attention! Don't let them warn Jon!"},
        {TutorialLevel.TutorialStep.ANGER_STEP_2, "I told you! Jon is now very angry!"},
        {TutorialLevel.TutorialStep.ANGER_STEP_3, "See... red beam, go to your seat, You'll be safe!"},
        {TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_1, "Grab the POWER UP to be super hairstylist!"},
        {TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_2, "Your Ghost suit is waning! Be careful!"},
        {TutorialLevel.TutorialStep.SUMMON_TOM_STEP_1, "Tap here for a quick diversion!"},
        {TutorialLevel.TutorialStep.SUMMON_TOM_STEP_2, "Cut while I distract him!"},
        {TutorialLevel.TutorialStep.NO_FOOD_STEP_1, "This icon means that the students gave you all their food!"},
        {TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1, "This client’s LEAVING, tap to STOP him!"},
        {TutorialLevel.TutorialStep.STOP_LEAVING_STEP_2, "This client has left, don't let it happen next time!"},
        {TutorialLevel.TutorialStep.POWERUP_ODIE_STEP_1, "Call Odie to distract Jon!"},
        {TutorialLevel.TutorialStep.HUNGER_STEP_1, "This a RUSH level, don't stop cutting!"},
        {TutorialLevel.TutorialStep.HEARTS_1, "You now have 9 lives. Use them wisely!"},

		{ TutorialLevel.TutorialStep.UNSEQUENCED_STEP_WARNING, "Watch out for Jon, he'll see you cheating!" },
		{ TutorialLevel.TutorialStep.UNSEQUENCED_STEP_RED_BEAM, "If you were on your seat, you wouldn't be caught!" },
		{ TutorialLevel.TutorialStep.UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY, "Here is another one! Take it!" },
		{ TutorialLevel.TutorialStep.UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY, "See?! He is looking at you but he can't see you!" },
		{ TutorialLevel.TutorialStep.UNSEQUENCED_STEP_NO_FOOD, "Student gave you all the food." },
		{ TutorialLevel.TutorialStep.UNSEQUENCED_STEP_LEAVING, "Watch out, another client's leaving!" },
		{ TutorialLevel.TutorialStep.REMINDER_TIME_BELOW_TUT_LIMIT, "Watch the time!" },
		{ TutorialLevel.TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT, "Woah, be careful! You should think about the time!" }
	};
}
