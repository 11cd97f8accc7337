/*
 * Keeps the map's saved progress in one MapStateData and answers membership questions about it.
 * Queries only read State. Every setter saves, and the list setters go through Add, which skips
 * values already present. Because of that, each list behaves as a set, and repeating a call
 * neither duplicates an entry nor writes again. The tutorial flags share one string list keyed by
 * fixed names, so changing one of those strings makes its saved flag read as not shown.
 */
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    /// <summary>
    /// The player's map state as saved: level indexes are global (0 is level "1"); items are the
    /// gift-box item groups taken; tutorials holds the names of the tutorials already shown.
    /// </summary>
    public class MapStateData
    {
        public bool introVideoShown;
        public List<string> unlockedDoors = new List<string>();
        public List<string> unlockedHudButtons = new List<string>();
        public List<string> unlockedItems = new List<string>();
        public List<string> tutorials = new List<string>();
        public List<int> finishedPinLevels = new List<int>();
        public List<int> gatesUnlockedWithCurrency = new List<int>();
        public List<int> fbShownAtLevels = new List<int>();
        public List<int> rateUsShownAtLevels = new List<int>();
        /// <summary>
        /// Stays -1 until a day is recorded, so it matches no non-negative day passed in.
        /// </summary>
        public int edgarVideoDay = -1;
    }

    /// <summary>
    /// The map's progress: unlocked doors, HUD buttons and gift boxes, the levels the pin has
    /// reached, gates bought, prompts and tutorials shown, the intro video and the day of the
    /// daily reward video. Every change is saved at once.
    /// </summary>
    public class MapStateModel : StateModel<MapStateData>
    {
        /// <summary>
        /// Saves only when the value is new. For example, adding "DoorA" twice leaves one entry and
        /// saves once.
        /// </summary>
        private void Add<T>(List<T> list, T value)
        {
            if (!list.Contains(value))
            {
                list.Add(value);
                Save();
            }
        }

        public bool IntroVideoIsDisplayed()
        {
            return State.introVideoShown;
        }

        public void SetIntroVideoIsShowed(bool shown)
        {
            // Unlike Add, this saves on every call, even when the value is unchanged.
            State.introVideoShown = shown;
            Save();
        }

        public bool DoorIsUnlocked(string doorId)
        {
            return State.unlockedDoors.Contains(doorId);
        }

        public void AddToUnlockedDoors(string doorId)
        {
            Add(State.unlockedDoors, doorId);
        }

        public int NumOfUnlockedDoors()
        {
            // Since Add never stores duplicates, the count equals the number of distinct doors.
            return State.unlockedDoors.Count;
        }

        public bool HudButtonIsUnlocked(string button)
        {
            return State.unlockedHudButtons.Contains(button);
        }

        public void AddToUnlockedHudButtons(string button)
        {
            Add(State.unlockedHudButtons, button);
        }

        public bool ItemIsUnlocked(string itemGroupId)
        {
            return State.unlockedItems.Contains(itemGroupId);
        }

        public void AddToUnlocked(string itemGroupId)
        {
            Add(State.unlockedItems, itemGroupId);
        }

        public bool IsFinishedPinAnimation(int levelIndex)
        {
            return State.finishedPinLevels.Contains(levelIndex);
        }

        public void AddLevelWithFinishedPinAnimation(int levelIndex)
        {
            Add(State.finishedPinLevels, levelIndex);
        }

        /// <summary>
        /// The furthest level the pin has reached, which is the number of levels finished (0 before
        /// any).
        /// </summary>
        public int IndexOfLastLevelFinish()
        {
            // Returns the largest stored index. An empty list gives 0, and so does a list whose
            // largest index is 0. For example, [0, 3, 5] gives 5.
            return State.finishedPinLevels.Count > 0 ? State.finishedPinLevels.Max() : 0;
        }

        public bool IsGateUnlockedWithCurrency(int gateIndex)
        {
            return State.gatesUnlockedWithCurrency.Contains(gateIndex);
        }

        public void UnlockGateWithCurrency(int gateIndex)
        {
            Add(State.gatesUnlockedWithCurrency, gateIndex);
        }

        public bool FBShowedAtLevel(int levelIndex)
        {
            return State.fbShownAtLevels.Contains(levelIndex);
        }

        public void SetFBShowedAtLevel(int levelIndex)
        {
            Add(State.fbShownAtLevels, levelIndex);
        }

        public bool RateUsShowedAtLevel(int levelIndex)
        {
            return State.rateUsShownAtLevels.Contains(levelIndex);
        }

        public void SetRateUsShowedAtLevel(int levelIndex)
        {
            Add(State.rateUsShownAtLevels, levelIndex);
        }

        /// <summary>
        /// The daily reward video counts by day of the year: one video a day.
        /// </summary>
        public bool isEdgarVideoUsedToday(int dayOfYear)
        {
            // Only the last recorded day is kept, so the check is an exact match against that one
            // value.
            return State.edgarVideoDay == dayOfYear;
        }

        public void setDayEdgarVideoWatched(int dayOfYear)
        {
            // Replaces whatever day was stored before, then saves.
            State.edgarVideoDay = dayOfYear;
            Save();
        }

        /// <summary>
        /// Shown and SetShown are the only access to the tutorials list. Each public tutorial
        /// method passes its own fixed name.
        /// </summary>
        private bool Shown(string tutorial)
        {
            return State.tutorials.Contains(tutorial);
        }

        private void SetShown(string tutorial)
        {
            Add(State.tutorials, tutorial);
        }

        public bool IsTutorialGoToCorridorShown()
        {
            return Shown("GoToCorridor");
        }

        public void SetTutorialGoToCorridorShown()
        {
            SetShown("GoToCorridor");
        }

        public bool IsTutorialCheckNextDoorInCorridorShown()
        {
            return Shown("CheckNextDoorInCorridor");
        }

        public void SetTutorialCheckNextDoorInCorridorShown()
        {
            SetShown("CheckNextDoorInCorridor");
        }

        public bool IsTutorialClickOnFirstDoorInCorridorShown()
        {
            return Shown("ClickOnFirstDoorInCorridor");
        }

        public void SetTutorialClickOnFirstDoorInCorridorShown()
        {
            SetShown("ClickOnFirstDoorInCorridor");
        }

        public bool IsTutorialFirstPowerupUpgradeShown()
        {
            return Shown("FirstPowerupUpgrade");
        }

        public void SetTutorialFirstPowerupUpgradeShown()
        {
            SetShown("FirstPowerupUpgrade");
        }

        public bool IsTutorialFirstOpenCharacterSelectionShown()
        {
            return Shown("FirstOpenCharacterSelection");
        }

        public void SetTutorialFirstOpenCharacterSelectionShown()
        {
            SetShown("FirstOpenCharacterSelection");
        }

        public bool IsTutorialFirstEventShown()
        {
            return Shown("FirstEvent");
        }

        public void SetTutorialFirstEventShown()
        {
            SetShown("FirstEvent");
        }

        public bool IsSelectHeroPopupShown()
        {
            return Shown("SelectHeroPopup");
        }

        public void SetSelectHeroPopupShown()
        {
            SetShown("SelectHeroPopup");
        }

        /// <summary>
        /// This flag has a setter but no query in this class.
        /// </summary>
        public void SetLifesOnMapTutorial()
        {
            SetShown("LifesOnMap");
        }
    }
}
