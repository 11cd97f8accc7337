/*
 * Shows an on-screen debug panel of buttons that push locally held config data to the server, one
 * button per config model. Uploads are allowed only when the connection configuration names a dev
 * server and an on-demand sync type. Start reads the "connection" configuration once and sets the
 * two flags that OnGUI checks every time it draws. If either flag is false, only a warning box is
 * drawn. Each button passes its injected model to UploadConfigModel, which starts one
 * ModelSyncService upload coroutine per config entry on this component. Button positions come from
 * the shared width, height and right-column offset fields, and Start widens that offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TabTale
{
    public class UploadConfigController : GameView
    {
        /// <summary>
        /// Set in Start: true only when the server string contains "dev" and does not contain
        /// "live". Together with _syncOn it gates every upload button.
        /// </summary>
        private bool _connectionOnDevServer;
        /// <summary>
        /// Set in Start when the syncType string contains "OnDemand".
        /// </summary>
        private bool _syncOn;
        private string _server = string.Empty;
        private string _syncType = string.Empty;
        /// <summary>
        /// Shared button size. _rightColumnOffset is derived from _buttonWidth in Start, so
        /// changing the width also moves the right column.
        /// </summary>
        private int _buttonWidth = 150;
        private int _buttonHeight = 40;
        /// <summary>
        /// Starts as the gap between columns; Start adds the button width to turn it into the x
        /// position of the right column.
        /// </summary>
        private int _rightColumnOffset = 30;

        [Inject]
        public IGameDB gameDB { get; set; }

        /// <summary>
        /// Most injected config models from here on are each uploaded by one button in OnGUI.
        /// </summary>
        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public IAPConfigModel iapConfigModel { get; set; }

        [Inject]
        public AchievementsConfigModel achievementsConfigModel { get; set; }

        [Inject]
        public LeaderboardConfigModel leaderboardConfigModel { get; set; }

        [Inject]
        public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

        [Inject]
        public CategoryConfigModel categoryConfigModel { get; set; }

        [Inject]
        public TextConfigModel textConfigModel { get; set; }

        /// <summary>
        /// Does the actual upload. UploadConfig returns a coroutine, which UploadConfigModel runs
        /// on this component.
        /// </summary>
        [Inject]
        public ModelSyncService modelSyncService { get; set; }

        [Inject]
        public RankConfigModel rankConfigModel { get; set; }

        [Inject]
        public MapConfigModel mapConfigModel { get; set; }

        [Inject]
        public WatcherConfigModel watcherConfigModel { get; set; }

        [Inject]
        public WatcherBeamConfigModel watcherBeamConfigModel { get; set; }

        [Inject]
        public VisualStyleConfigModel visualStyleConfigModel { get; set; }

        [Inject]
        public PowerupConfigModel powerupConfigModel { get; set; }

        [Inject]
        public PatronConfigModel patronConfigModel { get; set; }

        [Inject]
        public OutfitConfigModel outfitConfigModel { get; set; }

        [Inject]
        public LevelConfigModel levelConfigModel { get; set; }

        [Inject]
        public LayoutConfigModel layoutConfigModel { get; set; }

        [Inject]
        public CollectibleConfigModel collectibleConfigModel { get; set; }

        [Inject]
        public EventConfigModel eventConfigModel { get; set; }

        [Inject]
        public ItemGroupConfigModel itemGroupConfigModel { get; set; }

        [Inject]
        public RewardConfigModel rewardConfigModel { get; set; }

        [Inject]
        public RewardItemConfigModel rewardItemConfigModel { get; set; }

        [Inject]
        public HairstyleConfigModel hairstylesConfigModel { get; set; }

        [Inject]
        public strange.extensions.injector.api.IInjectionBinder injectionBinder { get; set; }

        // Use this for initialization
        private void Start()
        {
            // Turns the 30-pixel gap into a column x of 30 + 150 = 180, so right-column buttons
            // start 20 pixels after the left buttons (x 10 to 160) end.
            _rightColumnOffset = _rightColumnOffset + _buttonWidth;

            // The casts below expect both keys to hold strings. They are read only here, so later
            // edits to the connection configuration do not change this instance's flags.
            TabTale.Data.DataElement config = GameApplication.GetConfiguration("connection");
            _server = (string)config["server"];
            _syncType = (string)config["syncType"];

            // Substring test: "dev" must appear and "live" must not. A server string containing
            // both is treated as live and blocks uploads.
            if (!_server.Contains("live") && _server.Contains("dev"))
            {
                _connectionOnDevServer = true;
            }
            else
            {
                _connectionOnDevServer = false;
            }

            // Any syncType containing "OnDemand" enables uploads; Contains matches
            // case-sensitively.
            if (_syncType.Contains("OnDemand"))
            {
                _syncOn = true;
            }
            else
            {
                _syncOn = false;
            }

            Debug.Log("+++ Start Upload script");
        }

        /// <summary>
        /// Starts one independent coroutine per config returned by GetAllConfigs, so uploads run
        /// concurrently with no ordering and no completion check. An empty model starts nothing,
        /// and clicking again starts a fresh set. The coroutines belong to this component and stop
        /// if it is destroyed or its GameObject is deactivated.
        /// </summary>
        private void UploadConfigModel<T>(TabTale.ConfigModel<T> model) where T : class, TabTale.IConfigData, new()
        {
            foreach(var config in model.GetAllConfigs())
            {
                StartCoroutine(modelSyncService.UploadConfig(config));
            }
        }
        
        /// <summary>
        /// Unity may call OnGUI several times per frame for layout and input events. GUI.Button
        /// returns true only for the event that completes a click, so each click uploads once.
        /// </summary>
        void OnGUI()
        {
            //allow upload configs only on dev server in connection file
            //and only SyncType is set to OnDemand
            if (_syncOn && _connectionOnDevServer)
            {
                // The left column is at x 10 and the right column at x 180. Rows step by 45 (40
                // height plus a 5 gap), e.g. 10, 55, 100, 145.
                if (GUI.Button(new Rect(10, 10, _buttonWidth, _buttonHeight), "TextConfigData"))
                {
                    Debug.Log("+++ Start upload: TextConfigData");
                    UploadConfigModel(textConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 10, _buttonWidth, _buttonHeight), "GeneralParameter \n ConfigData"))
                {
                    Debug.Log("+++ Start upload: GeneralParameterConfigData");
                    UploadConfigModel(generalParametersConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 55, _buttonWidth, _buttonHeight), "ItemConfigData"))
                {
                    Debug.Log("+++ Start upload: ItemConfigData");
                    UploadConfigModel(itemConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 100, _buttonWidth, _buttonHeight), "ItemGroupConfigData"))
                {
                    Debug.Log("+++ Start upload: ItemGroupConfigData");
                    UploadConfigModel(itemGroupConfigModel);
                }

                if (GUI.Button(new Rect(10, 55, _buttonWidth, _buttonHeight), "IAPConfigData"))
                {
                    Debug.Log("+++ Start upload: IAPConfigData");
                    UploadConfigModel(iapConfigModel);
                }

                if (GUI.Button(new Rect(10, 100, _buttonWidth, _buttonHeight), "RankConfigData"))
                {
                    Debug.Log("+++ Start upload: RankConfigData");
                    UploadConfigModel(rankConfigModel);
                }

                if (GUI.Button(new Rect(10, 145, _buttonWidth, _buttonHeight), "Achievements \n ConfigData"))
                {
                    Debug.Log("+++ Start upload: AchievementsConfigData");
                    UploadConfigModel(achievementsConfigModel);
                }

                if (GUI.Button(new Rect(10, 190, _buttonWidth, _buttonHeight), "LeaderboardConfigData"))
                {
                    Debug.Log("+++ Start upload: LeaderboardConfigData");
                    UploadConfigModel(leaderboardConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 145, _buttonWidth, _buttonHeight), "LevelConfigData"))
                {
                    Debug.Log("+++ Start upload: LevelConfigData");
                    UploadConfigModel(levelConfigModel);
                }

                if (GUI.Button(new Rect(10, 235, _buttonWidth, _buttonHeight), "CategoryConfigData"))
                {
                    Debug.Log("+++ Start upload: CategoryConfigData");
                    UploadConfigModel(categoryConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 190, _buttonWidth, _buttonHeight), "MapConfigData"))
                {
                    Debug.Log("+++ Start upload: MapConfigData");
                    UploadConfigModel(mapConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 235, _buttonWidth, _buttonHeight), "WatcherConfigData"))
                {
                    Debug.Log("+++ Start upload: WatcherConfigData");
                    UploadConfigModel(watcherConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 280, _buttonWidth, _buttonHeight), "WatcherBeam \n ConfigData"))
                {
                    Debug.Log("+++ Start upload: WatcherBeamConfigData");
                    UploadConfigModel(watcherBeamConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 325, _buttonWidth, _buttonHeight), "VisualStyleConfigData"))
                {
                    Debug.Log("+++ Start upload: VisualStyleConfigData");
                    UploadConfigModel(visualStyleConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 370, _buttonWidth, _buttonHeight), "PowerupConfigData"))
                {
                    Debug.Log("+++ Start upload: PowerupConfigData");
                    UploadConfigModel(powerupConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 415, _buttonWidth, _buttonHeight), "PatronConfigData"))
                {
                    Debug.Log("+++ Start upload: PatronConfigData");
                    UploadConfigModel(patronConfigModel);
                }

                if (GUI.Button(new Rect(10, 280, _buttonWidth, _buttonHeight), "OutfitConfigData"))
                {
                    Debug.Log("+++ Start upload: OutfitConfigData");
                    UploadConfigModel(outfitConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 455, _buttonWidth, _buttonHeight), "LayoutConfigData"))
                {
                    Debug.Log("+++ Start upload: LayoutConfigData");
                    UploadConfigModel(layoutConfigModel);
                }

                if (GUI.Button(new Rect(10, 325, _buttonWidth, _buttonHeight), "CollectibleConfigData"))
                {
                    Debug.Log("+++ Start upload: CollectibleConfigData");
                    UploadConfigModel(collectibleConfigModel);
                }

                if (GUI.Button(new Rect(10, 370, _buttonWidth, _buttonHeight), "EventConfigData"))
                {
                    Debug.Log("+++ Start upload: EventConfigData");
                    UploadConfigModel(eventConfigModel);
                }

                if (GUI.Button(new Rect(10, 910, _buttonWidth, _buttonHeight), "RewardConfigData"))
                {
                    Debug.Log("+++ Start upload: RewardConfigData");
                    UploadConfigModel(rewardConfigModel);
                }

                if (GUI.Button(new Rect(10, 955, _buttonWidth, _buttonHeight), "RewardItemConfigData"))
                {
                    Debug.Log("+++ Start upload: RewardItemConfigData");
                    UploadConfigModel(rewardItemConfigModel);
                }

                if (GUI.Button(new Rect(_rightColumnOffset, 995, _buttonWidth, _buttonHeight), "HairstyleConfigData"))
                {
                    Debug.Log("+++ Start upload: HairstyleConfigData");
                    UploadConfigModel(hairstylesConfigModel);
                }
            }
            else
            {
                // Drawn instead of all the buttons whenever either flag is false, so nothing can
                // be uploaded from this panel in that state.
                GUI.Box(new Rect(10, 19, 450, 70), "Please switch server in connection file on dev \n AND syncType on OnDemand!\n It's not allowed upload on live server!!!");
            }
        }
    }
}
