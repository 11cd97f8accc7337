/*
 * A scriptable asset, created from the editor's Configs menu, holding one Test flag.
 */
using UnityEngine;
using Vexe.Runtime.Types;

[CreateAssetMenu(menuName = "Configs/GUI Config")]
public class GUIConfig : BaseScriptableObject
{
    public bool Test;
}
