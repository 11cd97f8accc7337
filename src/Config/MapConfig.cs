using System.Collections.Generic;
using TabTale;

/// <summary>
/// A map from map_config ("Default"): the level names of every door in play order (door N owns
/// LevelLoader.LevelsPerMap names from index (N - 1) * LevelsPerMap), the gift box each level name
/// holds (level name to the item group it unlocks) and the graduation caps (level name to the door
/// item it leads to).
/// </summary>
public class MapConfigData : IConfigData
{
    public string id;
    public List<string> levelNames = new List<string>();
    public Dictionary<string, string> unlocks = new Dictionary<string, string>();
    public Dictionary<string, string> unlockDoorPoints = new Dictionary<string, string>();

    public string GetTableName()
    {
        return "map_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        MapConfigData clone = (MapConfigData)MemberwiseClone();
        clone.levelNames = new List<string>(levelNames);
        clone.unlocks = new Dictionary<string, string>(unlocks);
        clone.unlockDoorPoints = new Dictionary<string, string>(unlockDoorPoints);
        return clone;
    }
}

public class MapConfigModel : ConfigModel<MapConfigData>
{
    public MapConfigData GetMapConfigById(string id)
    {
        return GetConfig(id);
    }
}
