using System;
using TabTale;

/// <summary>
/// A text of the game from text_config. Row "Objective_" + a game mode's name holds that mode's
/// objective; {0} stands for the level's number (one-star score, clients to anger, haircuts).
/// </summary>
public class TextConfigData : IConfigData
{
    public string id;
    public string text = string.Empty;

    public string GetTableName()
    {
        return "text_config";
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

public class TextConfigModel : ConfigModel<TextConfigData>
{
    /// <summary>
    /// Fills GameDefinitions.objectives with the objective row of each game mode; run at start.
    /// </summary>
    public void FillObjectives()
    {
        foreach (GameDefinitions.GameModes mode in Enum.GetValues(typeof(GameDefinitions.GameModes)))
        {
            TextConfigData row = GetConfig("Objective_" + mode);
            if (row != null)
            {
                GameDefinitions.objectives[mode] = row.text;
            }
        }
    }
}
