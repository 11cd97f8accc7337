/*
 * Creatable config asset holding one boolean flag, logged by the game manager.
 */
using Vexe.Runtime.Types;

using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Game Configs")]
public class GameConfig : BaseScriptableObject
{
    public bool Test;
}
