using System.Collections.Generic;
using TabTale;

/// <summary>
/// A power-up from powerup_config: how long it lasts once taken at each level the player owns of it
/// (durations[0] before any upgrade; blinking for its last blinkTime seconds), how long it lies on
/// a seat before it goes, and its prefab. SUMMON_TOM is the friend called with a token; it is not
/// spawned on seats.
/// </summary>
public class PowerupConfigData : IConfigData
{
    public enum Type { INVISIBILITY, ODIE, POOKIE, TIMEFREEZE, LASAGNA, SUMMON_TOM }

    public string id;
    public Type type;
    public List<float> durations = new List<float>();
    public float blinkTime;
    public float lifetime;
    public string prefab = string.Empty;

    public string GetTableName()
    {
        return "powerup_config";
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

public class PowerupConfigModel : ConfigModel<PowerupConfigData>
{
}
