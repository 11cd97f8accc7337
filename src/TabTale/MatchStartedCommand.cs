/*
 * Command that, when executed, loads the Game scene in place of the current one.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale
{
    
    public class MatchStartedCommand : Command
    {
        [Inject]
        public MatchStateData matchDataParam { get; set; }

        public override void Execute()
        {
            Application.LoadLevel("Game");
        }
    }
}
