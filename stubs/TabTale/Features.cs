// Stand-in for the publisher framework's game features: the energy system (energy kept in
// PlayerPrefs, spent and charged, one unit recharged every RechargeSeconds of ServerTime, each
// recharge sending EnergyChargeCompleteSignal), the daily reward manager (one reward a day from the
// second day played, its popup opened on the map), the live events service (events are the rows of
// event_config), the requests manager and the event-mode flag.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TabTale
{
    public class EnergySystemService
    {
        const string EnergyKey = "energy/amount", TimeKey = "energy/rechargeStart";
        bool recharging;

        [Inject]
        public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

        public int MaxEnergy { get; set; } = 5;
        public float RechargeSeconds { get; set; } = 1800f;

        /// <summary>The energy now, with the units recharged since the last change added.</summary>
        public int Energy
        {
            get
            {
                int energy = PlayerPrefs.GetInt(EnergyKey, MaxEnergy);
                if (energy >= MaxEnergy || !PlayerPrefs.HasKey(TimeKey))
                {
                    return energy;
                }
                var start = RechargeStart;
                int units = (int)((ServerTime.Now - start).TotalSeconds / RechargeSeconds);
                if (units > 0)
                {
                    energy = Math.Min(MaxEnergy, energy + units);
                    Store(energy, start.AddSeconds(units * RechargeSeconds));
                    energyChargeCompleteSignal.Dispatch();
                }
                return energy;
            }
        }

        public bool IsEnergyFull { get { return Energy >= MaxEnergy; } }

        /// <summary>Adds energy up to MaxEnergy; dispatches EnergyChargeCompleteSignal when asked.</summary>
        public void ChargeEnergy(int amount, bool dispatchSignal = true)
        {
            Store(Math.Min(MaxEnergy, Energy + amount), ServerTime.Now);
            if (dispatchSignal)
            {
                energyChargeCompleteSignal.Dispatch();
            }
        }

        /// <summary>Spends energy when there is enough; the recharge clock starts when it was full.</summary>
        public bool ConsumeEnergy(int amount = 1)
        {
            int energy = Energy;
            if (energy < amount)
            {
                return false;
            }
            Store(energy - amount, energy >= MaxEnergy || !PlayerPrefs.HasKey(TimeKey) ? ServerTime.Now : RechargeStart);
            Recharge();
            return true;
        }

        /// <summary>Watches the clock on the frame loop while energy is short, so each completed recharge is
        /// counted (and EnergyChargeCompleteSignal sent) when it completes.</summary>
        [PostConstruct]
        public void Recharge()
        {
            if (!recharging && !IsEnergyFull)
            {
                recharging = true;
                GameApplication.Instance.CoroutineFactory.StartCoroutine(WhileShort());
            }
        }

        IEnumerator WhileShort()
        {
            while (!IsEnergyFull)
            {
                yield return null;
            }
            recharging = false;
        }

        static DateTime RechargeStart
        {
            get { return DateTime.Parse(PlayerPrefs.GetString(TimeKey), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
        }

        static void Store(int energy, DateTime rechargeStart)
        {
            PlayerPrefs.SetInt(EnergyKey, energy);
            PlayerPrefs.SetString(TimeKey, rechargeStart.ToString("o", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>The daily reward: available on a new day (by ServerTime's local date) after the first day
    /// played; on the map, when available, it is taken and its popup opened.</summary>
    public class DailyRewardManager : GameView
    {
        const string DayKey = "dailyReward/lastDay";

        [Inject]
        public IModalityManager modalityManager { get; set; }

        static string Today { get { return ServerTime.Now.ToLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); } }

        public bool IsAvailable()
        {
            return PlayerPrefs.HasKey(DayKey) && PlayerPrefs.GetString(DayKey) != Today;
        }

        protected override void Start()
        {
            base.Start();
            bool available = IsAvailable();
            PlayerPrefs.SetString(DayKey, Today);
            if (available)
            {
                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/DailyRewardPopUp", IModalMaskType.NonMasked), true, true);
            }
        }
    }

    /// <summary>Live events: the rows of the event_config table.</summary>
    public class EventSystemService
    {
        [Inject]
        public EventConfigModel eventConfigModel { get; set; }

        public bool HaveAvailableEvents() { return eventConfigModel.GetAllConfigs().Any(); }
    }

    /// <summary>The app requests (invites, gifts) inbox; none arrive without a server.</summary>
    public class RequestsManager
    {
    }

    public static class EventModeGlobalVars
    {
        /// <summary>Set while a level is played from an event.</summary>
        public static bool isLevelEventMode;
    }
}
