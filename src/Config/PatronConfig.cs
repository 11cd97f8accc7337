/*
 * Holds one patron_config row and the model that serves the rows. Clone copies the leave-time
 * range and the asset and property lists, so a copy's range or lists can change without touching
 * the loaded row, while the list entries themselves stay shared. GetAllPatronConfigs returns the
 * model's own loaded collection, not a copy.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// A client kind from patron_config: how it scores, how its mood moves with successive meals
/// (haircut steps), when it blocks or leaves, and its yearbook assets and properties
/// ("unlockAfterLevel", "visible", ...). Times are in seconds.
/// </summary>
public class PatronConfigData : IConfigData
{
    public enum Type { NORMAL, BABY, WIZARD, SLEEPER, ALIEN }

    public enum Mood { CALM, ANNOYED, ANGRY }

    public class TimeRange
    {
        public float min;
        public float max;
    }

    public string id;
    public string prefab = string.Empty;
    public Type type;
    public Mood initialMood;
    public int difficulty;
    public int scorePerMeal = 1;
    public bool doublePoints;
    public int chanceToChangeFullPoints;
    public int percentChangePoints;
    public float mealDuration = 1f;
    public int numMealsCalmToAnnoyed = 1;
    public int numMealsAnnoyedToAngry = 1;
    public int numMealsTilBlock;
    public float angerCooldown;
    public float blockingDuration;
    public float nextPatronTime;
    public bool canLeave;
    public TimeRange leaveTime = new TimeRange();
    public string defaultHairstyle = string.Empty;
    public List<AssetData> assets = new List<AssetData>();
    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string GetTableName()
    {
        return "patron_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        PatronConfigData clone = (PatronConfigData)MemberwiseClone();
        // TimeRange is a class, so MemberwiseClone alone would leave the copy sharing the
        // original's range object.
        clone.leaveTime = new TimeRange { min = leaveTime.min, max = leaveTime.max };
        clone.assets = new List<AssetData>(assets);
        clone.properties = new List<GenericPropertyData>(properties);
        return clone;
    }
}

public class PatronConfigModel : ConfigModel<PatronConfigData>
{
    public List<PatronConfigData> GetAllPatronConfigs()
    {
        // The as cast yields null when the stored collection is not a List of this type.
        return _configs as List<PatronConfigData>;
    }
}
