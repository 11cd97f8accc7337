/*
 * Numbers one map segment's stations, appending gates and levels to lists that the caller passes
 * in. Numbering continues from the running count of those lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapPrefabElement : MonoBehaviour {

    public List<LevelStation> levels;

	public float height;

	public float heightOffset;

    public void SetLevelNumbers(List<GameObject> allLevels, List<GameObject> allGates, int[] gateIndexes)
    {
        // This is the first 1-based level number of the current map. For example, with an index of
        // 2 and 20 levels per map it is 21.
        int startIndex = (LevelLoader.doorConfigData.index - 1) * LevelLoader.LevelsPerMap + 1;
        int curLevelGlobalIndex = 0;
        int curLevelIndex = 0;

        for (int i = 0; i < levels.Count; ++i)
        {
            if (levels[i].isGate)
            {
                allGates.Add(levels[i].gameObject);
                continue;
            }
            // Because allLevels grows by one for each non-gate station, the count carries across
            // calls that share the list, and gates get no number. The stored levelindex is the
            // 0-based form, so a displayed 21 is stored as 20.
            curLevelGlobalIndex = startIndex + allLevels.Count;
            curLevelIndex = curLevelGlobalIndex - 1;

            levels[i].levelindex = curLevelIndex;
            levels[i].buttonText.text = curLevelGlobalIndex.ToString();

            // Because of ratio removsal
            RectTransform rect = levels[i].gameObject.transform.FindChild("LevelButton").GetComponent<RectTransform>();
            Rect lRect = rect.rect;
            // The LevelButton child is forced to a fixed 145 by 145 through sizeDelta.
            lRect.width = 145;
            lRect.height = 145;
            rect.sizeDelta = new Vector2(lRect.width, lRect.height);

            allLevels.Add(levels[i].gameObject);
        }
    }
}
