// Stand-in for the publisher framework's social layer and server sync: the platform social service
// signs in a local player (leaderboards and achievements answer locally, in the log), the social
// network interface the game's Facebook service implements, the social sync (a network connection
// is stored in SocialStateModel and starts a model sync; a Facebook login or a sign-in connects), and
// ModelSyncService, whose "server" is a local folder: uploads are written there as JSON, a sync
// completes on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TabTale
{
    public interface ISocialService
    {
        bool IsAuthenticated { get; }
        event Action<bool> onAuthenticateEvent;
        void Init();
        void Authenticate();
        void ReportProgress(string achievementId, double progress);
        void ShowLeaderboard();
        void ShowAchievements();
    }

    /// <summary>The platform's games service with a local player; a sign-in is remembered in PlayerPrefs.</summary>
    public class SocialService : ISocialService
    {
        const string SignedInKey = "social/signedIn";
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public bool IsAuthenticated { get; private set; }
        public event Action<bool> onAuthenticateEvent;

        /// <summary>Signs the player in again, silently, when they signed in before.</summary>
        public void Init()
        {
            if (PlayerPrefs.GetInt(SignedInKey) == 1)
            {
                IsAuthenticated = true;
            }
        }

        public void Authenticate()
        {
            IsAuthenticated = true;
            PlayerPrefs.SetInt(SignedInKey, 1);
            Debug.Log("Social: local player signed in");
            onAuthenticateEvent?.Invoke(true);
        }

        public void ReportProgress(string achievementId, double progress)
        {
            achievements[achievementId] = progress;
            Debug.Log("Social: achievement " + achievementId + " progress " + progress);
        }

        public void ShowLeaderboard() { Debug.Log("Social: leaderboard: local player only"); }

        public void ShowAchievements()
        {
            Debug.Log("Social: achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
        }
    }

    /// <summary>A social network account (the game's FacebookService).</summary>
    public interface ISocialNetworkService
    {
        bool IsInitialized { get; }
        bool IsLoggedIn { get; }
        string UserId { get; }
        string UserName { get; }
        string Email { get; }
        string PhotoUrl { get; }
        string UserToken { get; }
        void Init();
        void Login();
        void Logout();
        void RequestPhoto(string id, int width, int height);
        void InviteFriends();
        void FacebookNotificationRequest(string message, string title, string data, List<string> recepient);
    }

    public interface ISocialSync
    {
        void RefreshRelationsScores(string score);
    }

    /// <summary>The game's "server": config rows uploaded as JSON files into a local folder (the
    /// "connection" settings' "uploadFolder", else uploads/ in the save folder), and syncs that
    /// complete on the next frame.</summary>
    public class ModelSyncService
    {
        [Inject]
        public ModelSyncStartSignal modelSyncStartSignal { get; set; }
        [Inject]
        public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

        public static string UploadFolder
        {
            get
            {
                var config = GameApplication.GetConfiguration("connection");
                return config != null && config.ContainsKey("uploadFolder") ? (string)config["uploadFolder"] : Path.Combine(Application.persistentDataPath, "uploads");
            }
        }

        /// <summary>Writes the row to &lt;folder&gt;/&lt;table&gt;/&lt;id&gt;.json.</summary>
        public IEnumerator UploadConfig(IConfigData config)
        {
            string folder = Path.Combine(UploadFolder, config.GetTableName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, config.GetId() + ".json"), Json.Write(config));
            yield return null;
            Debug.Log("ModelSync: uploaded " + config.GetTableName() + "/" + config.GetId());
        }

        /// <summary>Syncs the player's models: the start signal now, the completed signal on the next frame.</summary>
        public void Sync()
        {
            modelSyncStartSignal.Dispatch();
            AdsService.Later(() => modelSyncCompletedSignal.Dispatch());
        }
    }
}

namespace TabTale.Services
{
    public enum SocialNetwork { Facebook, PlayServices, GameCenter }

    public class SocialConnectData
    {
        public SocialNetwork network;
        public string email;
        public string photoUrl;
        public string userName;
        public string userId;
        public string userToken;
        public bool initiatedByUser;
    }

    public class SocialSync : ISocialSync
    {
        [Inject]
        public SocialStateModel socialStateModel { get; set; }
        [Inject]
        public ModelSyncService modelSyncService { get; set; }
        [Inject]
        public SocialNetworkLoginCompletedSignal loginCompletedSignal { get; set; }
        [Inject]
        public ISocialService socialService { get; set; }

        /// <summary>A connect syncs: a Facebook login, or a sign-in to the platform's games service.</summary>
        [PostConstruct]
        public void Init()
        {
            loginCompletedSignal.AddListener((loggedIn, userId) =>
            {
                if (loggedIn) ConnectToNetwork(new SocialConnectData { network = SocialNetwork.Facebook, userId = userId });
            });
            socialService.onAuthenticateEvent += signedIn =>
            {
                if (signedIn) ConnectToNetwork(new SocialConnectData { network = SocialNetwork.PlayServices, userId = "local" });
            };
        }

        /// <summary>Stores a Facebook account's id in SocialStateModel and syncs the player's models.</summary>
        public void ConnectToNetwork(SocialConnectData data)
        {
            Debug.Log("SocialSync: connected to " + data.network + " as " + data.userId);
            if (data.network == SocialNetwork.Facebook)
            {
                socialStateModel.GetState().facebookId = data.userId;
                socialStateModel.Save();
            }
            modelSyncService.Sync();
        }

        /// <summary>Only the local player has scores, so there are no relations to refresh.</summary>
        public void RefreshRelationsScores(string score)
        {
            Debug.Log("SocialSync: relations scores refreshed with " + score + " (local player only)");
        }
    }
}
