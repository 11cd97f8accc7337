using System.Collections.Generic;
using TabTale;

/// <summary>
/// One level from level_config; its id is the level's name on the map ("1", "2", ...). Scores are
/// in points, times in seconds. HairStyles are (hairstyle id, weight in percent); each intervention
/// point is ((help threshold, disrupt threshold), percent of the level's time).
/// </summary>
public class LevelConfigData : IConfigData
{
    public string id;
    public GameDefinitions.GameModes gameMode;
    public TutorialLevel.TutorialLevelType tutorialType;
    public string visualStyle = string.Empty;
    public float time;
    public int oneStarScore;
    public int twoStarsScore;
    public int threeStarsScore;
    public int minAngeredClients;
    public int minFinishedHaircuts;
    public List<PatronDescription> patrons = new List<PatronDescription>();
    public List<Pair<string, int>> HairStyles = new List<Pair<string, int>>();
    public string watcher = string.Empty;
    public List<WatcherBeamDescription> beams = new List<WatcherBeamDescription>();
    public List<string> powerups = new List<string>();
    public float powerupSpawnInterval;
    public float patronDissapearancesStartTime;
    public bool dynamicFuuuEnabled;
    public List<Pair<Pair<float, float>, float>> interventionPoints = new List<Pair<Pair<float, float>, float>>();

    public string GetTableName()
    {
        return "level_config";
    }

    public string GetId()
    {
        return id;
    }

    /// <summary>
    /// The lists are copied, so a copy's lists can be consumed (InterventionManager removes the
    /// points it has used) without touching the loaded level.
    /// </summary>
    public IConfigData Clone()
    {
        LevelConfigData clone = (LevelConfigData)MemberwiseClone();
        clone.patrons = patrons.ConvertAll(p => p.Clone());
        clone.HairStyles = new List<Pair<string, int>>(HairStyles);
        clone.beams = new List<WatcherBeamDescription>(beams);
        clone.powerups = new List<string>(powerups);
        clone.interventionPoints = new List<Pair<Pair<float, float>, float>>(interventionPoints);
        return clone;
    }
}

public class LevelConfigModel : ConfigModel<LevelConfigData>
{
    public LevelConfigData GetLevelConfigById(string id)
    {
        return GetConfig(id);
    }
}
