using System.Collections.Generic;
using TabTale;

/// <summary>
/// A boss from watcher_config, with its yearbook assets and properties.
/// </summary>
public class WatcherConfigData : IConfigData
{
    public string id;
    public List<AssetData> assets = new List<AssetData>();
    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string GetTableName()
    {
        return "watcher_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        WatcherConfigData clone = (WatcherConfigData)MemberwiseClone();
        clone.assets = new List<AssetData>(assets);
        clone.properties = new List<GenericPropertyData>(properties);
        return clone;
    }
}

public class WatcherConfigModel : ConfigModel<WatcherConfigData>
{
    public List<WatcherConfigData> GetAllWatcherConfigs()
    {
        return _configs as List<WatcherConfigData>;
    }
}

/// <summary>
/// A watcher's beam from watcher_beam_config, in seconds: the wait before the next scan
/// (appearTime, or alertedAppearTime after an alert), the warning before it and how long it
/// watches. The principal's beam has isPrincipal set.
/// </summary>
public class WatcherBeamConfigData : IConfigData
{
    public string id;
    public bool isPrincipal;
    public float appearTime;
    public float alertedAppearTime;
    public float warningDuration;
    public float watchDuration;

    public string GetTableName()
    {
        return "watcher_beam_config";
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

public class WatcherBeamConfigModel : ConfigModel<WatcherBeamConfigData>
{
}
