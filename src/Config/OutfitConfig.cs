using TabTale;

/// <summary>
/// An outfit of the heroes from outfit_config; ids of the heroes' own clothes contain "Classic".
/// </summary>
public class OutfitConfigData : IConfigData
{
    public string id;

    public string GetTableName()
    {
        return "outfit_config";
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

public class OutfitConfigModel : ConfigModel<OutfitConfigData>
{
}
