using System.Collections.Generic;
using TabTale;

/// <summary>
/// An achievement from achievements_config: the game's key (name), the store it belongs to
/// ("ios" or "google"), the store's achievement id and the progress that completes it.
/// </summary>
public class AchievementsConfigData : IConfigData
{
    public string id;
    public string name;
    public string store;
    public string achievementId;
    public int progress;

    public string GetTableName()
    {
        return "achievements_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        return (IConfigData)MemberwiseClone();
    }
}

public class AchievementsConfigModel : ConfigModel<AchievementsConfigData>
{
}

/// <summary>
/// The player's progress on one achievement; id is the achievement's name.
/// </summary>
public class AchievementTrackerData
{
    public string id;
    public int progress;
    public bool isDone;
}

namespace TabTale
{
    public class AchievementStateData
    {
        public List<AchievementTrackerData> trackers = new List<AchievementTrackerData>();
    }

    /// <summary>
    /// The achievements' progress, saved by SaveAchievementProgress.
    /// </summary>
    public class AchievementStateModel : StateModel<AchievementStateData>
    {
        /// <summary>
        /// The saved progress of the named achievement; a new one starts at 0 (the trackers change
        /// the returned object, and SaveAchievementProgress writes it).
        /// </summary>
        public AchievementTrackerData GetAchievementTrackerData(string id)
        {
            AchievementTrackerData data = State.trackers.Find(t => t.id == id);
            if (data == null)
            {
                data = new AchievementTrackerData { id = id };
                State.trackers.Add(data);
            }
            return data;
        }

        public void SaveAchievementProgress()
        {
            Save();
        }
    }
}
