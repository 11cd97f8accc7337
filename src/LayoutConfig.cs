/*
 * Holds layout config records for the "layout_config" table, stored as blobs. Each record places
 * named locators (local position, rotation, id) for obstacles, touch areas, decorations and one
 * background. Clone copies a record down to every locator, and the model looks layouts up by id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TabTale;

public class LocatorDescription
{
  public string itemName = string.Empty;
  public Vector3 localPosition = Vector3.zero;
  public Quaternion localRotation = Quaternion.identity;

  public int id = -1;

  /// <summary>
  /// Vector3 and Quaternion are structs, so these assignments copy the values.
  /// </summary>
  public LocatorDescription Clone()
  {
    LocatorDescription clone = new LocatorDescription();
    clone.itemName = this.itemName;      
    clone.localPosition = this.localPosition;
    clone.localRotation = this.localRotation;
    clone.id = this.id;
    return clone;
  }
}

public class LayoutConfigData : IConfigData
{
  public string id;
  public string visualStyle = string.Empty;
  public List<LocatorDescription> obstacleDescriptions = new List<LocatorDescription>();
  public List<LocatorDescription> touchAreaDescriptions = new List<LocatorDescription>();
  public LocatorDescription background = new LocatorDescription();    
  public List<LocatorDescription> decorationDescriptions = new List<LocatorDescription>();


  public string GetTableName ()
  {
    return "layout_config";
  }

  public string GetId()
  {
    return id;
  }

  /// <summary>
  /// Every list entry and the background are cloned through LocatorDescription.Clone, so editing
  /// the clone's locators leaves this record unchanged.
  /// </summary>
  public IConfigData Clone()
  {
    LayoutConfigData clone = new LayoutConfigData();
    clone.id = id;
    clone.visualStyle = visualStyle;
    for(int i=0; i<obstacleDescriptions.Count; ++i)
    {
      clone.obstacleDescriptions.Add(obstacleDescriptions[i].Clone());
    }
    for (int i = 0; i < touchAreaDescriptions.Count; ++i)
    {
      clone.touchAreaDescriptions.Add(touchAreaDescriptions[i].Clone());
    }
    for (int i = 0; i < decorationDescriptions.Count; ++i)
    {
      clone.decorationDescriptions.Add(decorationDescriptions[i].Clone());
    }
    clone.background = background.Clone();
    return clone;
  }

  public bool IsBlob()
  {
    return true;
  }

  public string ToLogString()
  {
    return "LayoutConfigData: id:" + id;
  }
}

public class LayoutConfigModel : ConfigModel<LayoutConfigData>
{
  public List<LayoutConfigData> GetAllLayoutConfigs()
  {
    // Returns null if the stored collection is not a List of this type; otherwise returns the
    // model's own list.
    return _configs as List<LayoutConfigData>;
  }

  public LayoutConfigData GetLayoutConfigById(string id)
  {
    // Returns the first match, or null when none matches.
    return _configs.FirstOrDefault((x) => x.id == id);
  }
}
