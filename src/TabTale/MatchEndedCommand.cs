/*
 * Command that, when executed, loads the Map scene in place of the current one.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale
{
    public class MatchEndedCommand : Command
    {
        public override void Execute()
        {
            Application.LoadLevel("Map");
        }
    }
}
