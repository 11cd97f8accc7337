using UnityEngine;

/// <summary>
/// Aim of this class is storing and providing helper functions, methods used by other modules, especially DeltaDNAAnalytics module,
/// where number of other declarations, which are the part of analytics module, can be found.
/// 
/// If custom event name might be long, it should be stored and built here, in order to keep the rest of the code free from such piece of code.
/// </summary>

public class AnalyticsHelper : MonoBehaviour
{
    /// <summary>
    /// Gets the proper item name for analytics.
    /// </summary>
    /// <returns>The proper item name for analytics.</returns>
    /// <param name="id">Identifier.</param>
    public static string GetProperItemNameForAnalytics(string id)
    {
        // Ids that are not listed produce an empty string.
        string result = string.Empty;

        switch(id)
        {
            case "Lasagna_1":
                result = "Flame On L.1";
                break;

            case "Lasagna_2":
                result = "Flame On L.2";
                break;

            case "Lasagna_3":
                result = "Flame On L.3";
                break;

            case "Lasagna_4":
                result = "Flame On L.4";
                break;

            case "Lasagna_5":
                result = "Flame On L.5";
                break;

            case "Invisibility_1":
                result = "Ghost Cloak L.1";
                break;

            case "Invisibility_2":
                result = "Ghost Cloak L.2";
                break;

            case "Invisibility_3":
                result = "Ghost Cloak L.3";
                break;

            case "Invisibility_4":
                result = "Ghost Cloak L.4";
                break;

            case "Invisibility_5":
                result = "Ghost Cloak L.5";
                break;

            case "Pookie_1":
                result = "Heart Perfume L.1";
                break;

            case "Pookie_2":
                result = "Heart Perfume L.2";
                break;

            case "Pookie_3":
                result = "Heart Perfume L.3";
                break;

            case "Pookie_4":
                result = "Heart Perfume L.4";
                break;

            case "Pookie_5":
                result = "Heart Perfume L.5";
                break;

            case "Odie_1":
                result = "Odie L.1";
                break;

            case "Odie_2":
                result = "Odie L.2";
                break;

            case "Odie_3":
                result = "Odie L.3";
                break;

            case "Odie_4":
                result = "Odie L.4";
                break;

            case "Odie_5":
                result = "Odie L.5";
                break;

            case "Timefreeze_1":
                result = "Time Freeze L.1";
                break;

            case "Timefreeze_2":
                result = "Time Freeze L.2";
                break;

            case "Timefreeze_3":
                result = "Time Freeze L.3";
                break;

            case "Timefreeze_4":
                result = "Time Freeze L.4";
                break;

            case "Timefreeze_5":
                result = "Time Freeze L.5";
                break;
        }

        return result;
    }

    /// <summary>
    /// Gets the name of the custom event.
    /// </summary>
    /// <returns>The custom event name.</returns>
    /// <param name="originalEventName">Identifier.</param>
    /// <param name="param1">First param to build properly custom event's name (if needed).</param>
    /// <param name="param2">Second param to build properly custom event's name (if needed).</param>
    public static string GetCustomEventName(string originalEventName, string param1 = "", string param2 = "")
    {
        // Names with no case here, and case branches whose conditions do not match, pass through
        // unchanged.
        string result = originalEventName;

        switch(originalEventName)
        {
            case "tapToPlayStarted":
                result = "Loaded";
                break;

            case "tapToPlayCompleted":
                result = "Play_Pressed";
                break;

            case "missionStarted":
                // param1 is the level number. For example, "missionStarted" with "3" gives
                // "L3_Started".
                result = "L" + param1 + "_Started";
                break;

            case "missionCompleted":
                result = "L" + param1 + "_Completed";
                break;
                
            case "uiInteraction":
                if(param2 == "NEXT_LEVEL")
                {
                    result = "L" + param1 + "_Next";
                }
                break;

            case "tutorialStepCompleted":
                if(param2 == "BEAM_2")
                {
                    result = "L" + param1 + "_Tutorial_message1";
                }
                else if(param2 == "BEAM_3")
                {
                    result = "L" + param1 + "_Tutorial_message2";
                }
                else if(param2 == "INTRODUCING_POWERUP_STEP_1")
                {
                    result = "L" + param1 + "_Tutorial_message";
                }
                else if(param2 == "SUMMON_TOM_STEP_1")
                {
                    result = "L" + param1 + "_BoosterApplied";
                }
                break;

            case "powerup":
                // This reads the global Game.game, so it assumes a game is running. The branch
                // checks for a level 4 or level 6 power-up use.
                if (Game.game.level.id == "4" && Game.game.lasagnaUsed > 0)
                {
                    result = "L4_boost_collected";
                }
                else if (Game.game.level.id == "6" && Game.game.invisibilityUsed > 0)
                {
                    result = "L6_Invisibility_Collected_in_game";
                }
                break;

            case "shopEntered":
                result = "L4_Upgrade_Button_Tapped";
                break;

            case "skillUpgraded":
                result = "L4_Upgrade_Done";
                break;

            case "rewardCollected":
                result = "L4_HelpingFriend_Received";
                break;

			case "characterSelectComplete":
				// param1 is inserted as given. For example, "Odie" gives "L5_Odie_Selected".
				result = "L5_" + param1 + "_Selected";
				break;
        }

        return result;
    }


    /// <summary>
    /// Gets the proper group name for analytics.
    /// </summary>
    /// <returns>The proper group name for analytics.</returns>
    /// <param name="id">Identifier.</param>
    public static string GetProperGroupNameForAnalytics(string id)
    {
        // Group ids that are not listed produce an empty string.
        string result = string.Empty;

        switch(id)
        {
        case "Lasagna":
            result = "Flame On!";
            break;
            
        case "Invisibility":
            result = "Ghost Cloak";
            break;
            
        case "Pookie":
            result = "Heart Perfume";
            break;
            
        case "Odie":
            result = "Happy Pup";
            break;
            
        case "Timefreeze":
            result = "Time Freeze";
            break;
        }

        return result;
    }
}
