/*
 * Holds hairstyle config records for the "hairstyle_config" table, stored as non-blob entries,
 * plus a model over the loaded records. The model returns either all records or the first record
 * whose id matches.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;

public class HairstyleConfigData : IConfigData
{
  public string id;
  public string visualStyleId;
  public int difficulty;
  public int reward;
  public string finalHairstyle;
  public string defaultHairstyle;
  public string prefabPath;
  public string unlockImage;
  public string lockImage;
  public string unlockDescription;
  public string lockDescription;
  public string unlockAfterLevel;
  public bool visible;
  public string yearbooknamelocked;
  public string yearbooknameunlocked;
  public List<string> phases = new List<string>();

  public string GetId()
  {
    return id;
  }
  
  public string GetTableName()
  {
    return "hairstyle_config";
  }

  public bool IsBlob()
  {
    return false;
  }

  public string ToLogString()
  {
      return string.Empty;
  }

  /// <summary>
  /// Copies every field and gives the clone its own phases list holding the same strings, so adding
  /// or removing phases on the clone leaves the original alone.
  /// </summary>
  public IConfigData Clone()
  {
    HairstyleConfigData clone = new HairstyleConfigData()
    {
      id = this.id,
      visualStyleId = this.visualStyleId,
      difficulty = this.difficulty,
      reward = this.reward,
      finalHairstyle = this.finalHairstyle,
      defaultHairstyle = this.defaultHairstyle,
      prefabPath = this.prefabPath,
      unlockImage = this.unlockImage,
      lockImage = this.lockImage,
      unlockDescription = this.unlockDescription,
      lockDescription = this.lockDescription,
      unlockAfterLevel = this.unlockAfterLevel,
      visible = this.visible,
      yearbooknamelocked = this.yearbooknamelocked,
      yearbooknameunlocked = this.yearbooknameunlocked
    };

    clone.phases = new List<string>();
    foreach (string phase in phases)
    {
        clone.phases.Add(phase);
    }

    return clone;
  }

}

public class HairstyleConfigModel : ConfigModel<HairstyleConfigData>
{
  public List<HairstyleConfigData> GetAllHairstyleConfigs()
  {
    // The as cast yields null when the stored collection is not a List of this type; otherwise it
    // returns that same list, so a caller that changes it changes the model.
    return _configs as List<HairstyleConfigData>;
  }

  public HairstyleConfigData GetHairstyleConfigById(string id)
  {
    // Returns null when no id matches; when ids repeat, the first match is returned.
    return _configs.FirstOrDefault((x) => x.id == id);
  }
}
