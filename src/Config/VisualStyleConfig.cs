using System.Collections.Generic;
using TabTale;

/// <summary>
/// A level's look from visual_style_config: for each food, the foods a patron may choose instead.
/// </summary>
public class VisualStyleConfigData : IConfigData
{
    public string id;
    public Dictionary<string, List<string>> foodToChoices = new Dictionary<string, List<string>>();

    public string GetTableName()
    {
        return "visual_style_config";
    }

    public string GetId()
    {
        return id;
    }

    public IConfigData Clone()
    {
        VisualStyleConfigData clone = new VisualStyleConfigData { id = id };
        foreach (KeyValuePair<string, List<string>> food in foodToChoices)
        {
            clone.foodToChoices.Add(food.Key, new List<string>(food.Value));
        }
        return clone;
    }
}

public class VisualStyleConfigModel : ConfigModel<VisualStyleConfigData>
{
}
