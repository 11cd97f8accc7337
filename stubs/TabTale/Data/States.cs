// Stand-in for the publisher framework's shared state models (currency, inventory, levels, match,
// progress, settings, social): each keeps its data in a JSON file in the save folder.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;

namespace TabTale
{
    public enum Currency { SOFT, HARD, Tests }
    public enum MatchStatus { Ready, Playing, Pause, Won, Lost }

    public class CurrencyStateData
    {
        public List<GameElementData> currencies = new List<GameElementData>();
    }

    /// <summary>The player's currencies. Every change is saved, then sent with updateCurrencySignal
    /// and CurrencyStateChanged.</summary>
    public class CurrencyStateModel : StateModel<CurrencyStateData>
    {
        [Inject]
        public CurrencyStateChanged currencyStateChanged { get; set; }

        public readonly Signal<CurrencyStateData> updateCurrencySignal = new Signal<CurrencyStateData>();

        /// <summary>The currency's entry (created at 0 when new).</summary>
        public GameElementData GetCurrency(Currency currency)
        {
            string key = currency.ToString();
            var entry = State.currencies.Find(c => c.key == key);
            if (entry == null)
            {
                entry = new GameElementData(GameElementType.Currency, key, 0);
                State.currencies.Add(entry);
            }
            return entry;
        }

        public int GetCurrencyAmount(Currency currency) { return GetCurrency(currency).value; }

        public void IncreaseCurrency(Currency currency, int amount) { Change(currency, amount); }

        public void IncreaseCurrency(GameElementData element) { Change((Currency)Enum.Parse(typeof(Currency), element.key), element.value); }

        /// <summary>Takes the amount; false (and nothing taken) when there is not enough.</summary>
        public bool DecreaseCurrency(Currency currency, int amount)
        {
            if (GetCurrencyAmount(currency) < amount)
            {
                return false;
            }
            Change(currency, -amount);
            return true;
        }

        void Change(Currency currency, int amount)
        {
            GetCurrency(currency).value += amount;
            Save();
            updateCurrencySignal.Dispatch(State);
            if (currencyStateChanged != null)
            {
                currencyStateChanged.Dispatch();
            }
        }
    }

    public class InventoryItemData
    {
        public string id;
        public int quantity;
    }

    public class InventoryStateData
    {
        public List<InventoryItemData> items = new List<InventoryItemData>();
    }

    /// <summary>Owned items and their quantities.</summary>
    public class InventoryStateModel : StateModel<InventoryStateData>
    {
        /// <summary>The item's entry; an item never owned reads as quantity 0.</summary>
        public InventoryItemData GetItem(string id)
        {
            return State.items.Find(i => i.id == id) ?? new InventoryItemData { id = id };
        }

        public bool HasItem(string id) { return GetQuantity(id) > 0; }

        public int GetQuantity(string id) { return GetItem(id).quantity; }

        public bool IncreaseQuantity(string id, int amount)
        {
            var item = State.items.Find(i => i.id == id);
            if (item == null)
            {
                item = new InventoryItemData { id = id };
                State.items.Add(item);
            }
            item.quantity += amount;
            Save();
            return true;
        }

        /// <summary>Removes up to the amount; the quantity never goes below 0.</summary>
        public void DecreaseQuantity(string id, int amount)
        {
            var item = State.items.Find(i => i.id == id);
            if (item != null)
            {
                item.quantity = Math.Max(0, item.quantity - amount);
                Save();
            }
        }

        /// <summary>Nothing reads an item's in-use mark, so none is kept.</summary>
        public void SetItemInUse(string id) { }
    }

    /// <summary>One level's result: status and progress entries (stars, score) keyed by name.</summary>
    public class LevelStateData
    {
        public string id;
        public int score;
        public MatchStatus status = MatchStatus.Ready;
        public List<GameElementData> progress = new List<GameElementData>();
    }

    public class LevelStateCollection
    {
        public List<LevelStateData> levels = new List<LevelStateData>();
    }

    public class LevelStateModel : StateModel<LevelStateCollection>
    {
        public LevelStateData GetLevel(string levelId) { return State.levels.Find(l => l.id == levelId); }

        public IEnumerable<LevelStateData> GetLevels() { return State.levels; }

        /// <summary>The level's progress entry for the key (an enum such as stars or score); 0 when not recorded.</summary>
        public GameElementData GetLevelProgress(string levelId, Enum progress)
        {
            string key = progress.ToString();
            var level = GetLevel(levelId);
            var entry = level != null ? level.progress.Find(p => p.key == key) : null;
            return entry ?? new GameElementData(GameElementType.State, key, 0);
        }

        /// <summary>Stores the level's state, replacing what was kept for its id.</summary>
        public void SetLevel(LevelStateData level)
        {
            State.levels.RemoveAll(l => l.id == level.id);
            State.levels.Add(level);
            Save();
        }
    }

    /// <summary>Totals over the levels: the number of levels won and summed progress entries.</summary>
    public class ProgressStateModel
    {
        [Inject]
        public LevelStateModel levelStateModel { get; set; }

        /// <summary>How many levels are won, which is the index of the first level not yet won.</summary>
        public int GetMaxLevel() { return levelStateModel.GetLevels().Count(l => l.status == MatchStatus.Won); }

        /// <summary>The sum of the key's entries over all levels (e.g. "LEVEL_SCORE"); null when no level has one.</summary>
        public GameElementData GetProgress(string key)
        {
            var entries = levelStateModel.GetLevels().SelectMany(l => l.progress).Where(p => p.key == key).ToList();
            return entries.Count == 0 ? null : new GameElementData(GameElementType.State, key, entries.Sum(p => p.value));
        }
    }

    /// <summary>The current match: its level (by config id, or by index when started with a number),
    /// status and the currencies earned in it.</summary>
    public class MatchStateData
    {
        public string levelConfigId;
        public int levelIndex = -1;
        public MatchStatus status = MatchStatus.Ready;
        public List<GameElementData> earned = new List<GameElementData>();
    }

    public class MatchStateModel : StateModel<MatchStateData>
    {
        [Inject]
        public MatchStartSignal matchStartSignal { get; set; }

        [Inject]
        public MatchEndSignal matchEndSignal { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public LevelStateModel levelStateModel { get; set; }

        public MatchStatus MatchStatus
        {
            get { return State.status; }
            set { State.status = value; Save(); }
        }

        public void StartMatchInLevel(string levelConfigId) { Start(new MatchStateData { levelConfigId = levelConfigId }); }

        public void StartMatchInLevel(int levelIndex) { Start(new MatchStateData { levelIndex = levelIndex }); }

        void Start(MatchStateData match)
        {
            match.status = MatchStatus.Playing;
            _state = match;
            Save();
            matchStartSignal.Dispatch(match);
        }

        /// <summary>Adds to what this match earns; it is credited when the match is won.</summary>
        public void IncreaseCurrencyEarned(Currency currency, int amount)
        {
            string key = currency.ToString();
            var entry = State.earned.Find(e => e.key == key);
            if (entry == null)
            {
                State.earned.Add(new GameElementData(GameElementType.Currency, key, amount));
            }
            else
            {
                entry.value += amount;
            }
            Save();
        }

        /// <summary>Ends the match with the status. A win credits the earned currencies and marks the
        /// level won (keeping its recorded progress).</summary>
        public void EndMatch(MatchStatus status)
        {
            State.status = status;
            if (status == MatchStatus.Won)
            {
                foreach (var e in State.earned)
                {
                    currencyStateModel.IncreaseCurrency(e);
                }
                if (State.levelConfigId != null)
                {
                    var level = levelStateModel.GetLevel(State.levelConfigId) ?? new LevelStateData { id = State.levelConfigId };
                    level.status = MatchStatus.Won;
                    levelStateModel.SetLevel(level);
                }
            }
            State.earned.Clear();
            Save();
            matchEndSignal.Dispatch();
        }
    }

    public class SettingsStateData
    {
        public bool noAds;
    }

    public class SettingsStateModel : StateModel<SettingsStateData>
    {
        public bool NoAds { get { return State.noAds; } }

        public void SetNoAds(bool noAds)
        {
            State.noAds = noAds;
            Save();
        }
    }

    public class SocialStateData
    {
        public string facebookId;
    }

    public class SocialStateModel : StateModel<SocialStateData>
    {
    }
}
