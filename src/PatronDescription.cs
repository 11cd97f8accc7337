/*
 * Pairs a patron name with its placement; Clone also copies that location.
 */
using UnityEngine;

public class PatronDescription
{
  public string patronName = string.Empty;
  public LocatorDescription location = new LocatorDescription();

  public PatronDescription Clone()
  {
    var clone = new PatronDescription();
    clone.patronName = patronName;
    clone.location = location.Clone();
    return clone;
  }
}
