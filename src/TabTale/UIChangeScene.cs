/*
 * Loads a scene by name or by build index through Unity's Application.LoadLevel; the injected
 * match model goes unused.
 */
using UnityEngine;
using TabTale;

namespace TabTale
{
    public class UIChangeScene : MonoBehaviour {

        [Inject]
        public MatchStateModel match {get;set;}

        public void LoadLevel( string level )
        {
            Application.LoadLevel(level);
        }

        public void LoadLevel( int levelIndex )
        {
            Application.LoadLevel(levelIndex);
        }
    }
}
