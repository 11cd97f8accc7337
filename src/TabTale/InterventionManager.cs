/*
 * Nudges a running level at configured time points by shortening or lengthening the watcher beam
 * timer or the powerup spawn interval. The choice depends on how the player's meal progress
 * compares with elapsed time. Init takes the current Game, clones its level config and uses that
 * clone's intervention points as a queue read front-first. It also reads percentage parameters and
 * subscribes Update to the game's updater. Each Update asks ShouldBeIntervene, which uses
 * DetermineDirection once the current time point is reached. On HELP or DISRUPT, Update applies
 * one of two effects chosen at random, records it on the Game and loads the next point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TabTale
{
    public class InterventionManager : IInterventionManager
    {

        
        /// <summary>
        /// The elapsed-time percentage of the current intervention point and its two threshold
        /// multipliers. These literals are replaced as soon as PopulateNextInterventionPointData
        /// loads a point.
        /// </summary>
        float currentTimePoint = 50.0f;
        float currentDisruptThreshold = 1.15f;
        float currentHelpThreshold = 0.85f;

        /// <summary>
        /// Percentages of BeamAppearTime or LastPowerupSpawnInterval moved per intervention. Init
        /// overwrites them from GeneralParameterConfigModel with 0 when a key is missing, and a 0
        /// makes that change do nothing.
        /// </summary>
        float delayForNextBeamScanHelp = 50.0f;
        float delayForNextBeamScanDisrupt = 20.0f;
        float chanceForChangePowerupSpawnTimeHelp = 50.0f;
        float chanceForChangePowerupSpawnTimeDisrupt = 20.0f;

        EffectOnGame _currentEffectOnGame;
        InterventionDirection _currentDirection;

        List<EffectOnGame> _listEffects = new List<EffectOnGame>() { EffectOnGame.WATCHER_WARNING_TIMER, EffectOnGame.SPAWN_POWERUP_TIMER };
        
        Game _game;
        WatcherBeam _watcherBeam;
        PowerupManager _powerupManager;
        /// <summary>
        /// The level config clone whose interventionPoints list loses one entry each time a point
        /// is loaded.
        /// </summary>
        LevelConfigData m_levelConfigData;

        float _percentageTime;
        float _percentagePlayerProgress;
        float _precentageTimeTreshold;
        /// <summary>
        /// Time points already handled. Once elapsed time passes a point it stays past it, so this
        /// list keeps that point from being handled again on every later update.
        /// </summary>
        List<float> _finishedInterventionPoints;
        /// <summary>
        /// Stays -1 until Update has drawn a number since Init; GetLogString prints it only after
        /// that.
        /// </summary>
        int _randomSelectedEffectNum = -1;
        string _logString = string.Empty;

        #region Log variables
        // BEGIN TEST
        private InterventionDirection tmpLogDirection = InterventionDirection.NONE;
        /// <summary>
        /// Before and after values of the latest change, plus a running intervention count, filled
        /// in for GetLogString. numOfIntervention also picks which Game field SetDeltaDNAEvents
        /// writes.
        /// </summary>
        private float tmpLogBeamTimerBefore = 0;
        private float tmpLogBeamTimerAfter = 0;
        private float tmpLogPowerupSpawnIntervalBefore = 0;
        private float tmpLogPowerupSpawnIntervalAfter = 0;
        private int tmpPrecentageTime = 0;
        private int numOfIntervention = 0;
        // END TEST
        #endregion

        [Inject]
        public GeneralParameterConfigModel GeneralParameterConfigModel {get;set;}

        public void Init()
        {
            _game = (Game.game);

            if (_game != null)
            {
                m_levelConfigData = _game.level.Clone() as LevelConfigData;

                // With the feature off or no points configured, Init returns before subscribing
                // Update, so no intervention runs for this level.
                if (!m_levelConfigData.dynamicFuuuEnabled || m_levelConfigData.interventionPoints.Count <= 0)
                {
                    return;
                }
                
                // Removing before adding keeps a repeated Init from registering Update twice on
                // the same Game.
                _game.updater -= Update;
                _game.updater += Update;

                _watcherBeam = _game.watcherBeam;
                _powerupManager = _game.powerupManager;

                _randomSelectedEffectNum = -1;

                _currentEffectOnGame = EffectOnGame.NONE;
                // Reset here so a level with fewer than three interventions still reports NONE in
                // the slots it never fills.
                _game.interventionOne = EffectOnGame.NONE.ToString();
                _game.interventionTwo = EffectOnGame.NONE.ToString();
                _game.interventionThree = EffectOnGame.NONE.ToString();
                // Loads the first point now, so ShouldBeIntervene has a time point and thresholds
                // from the start.
                PopulateNextInterventionPointData(m_levelConfigData);

                delayForNextBeamScanHelp = GeneralParameterConfigModel.GetFloat("DelayForNextBeamScanHelp",0.0f);
                delayForNextBeamScanDisrupt = GeneralParameterConfigModel.GetFloat("DelayForNextBeamScanDisrupt", 0.0f);
                chanceForChangePowerupSpawnTimeHelp = GeneralParameterConfigModel.GetFloat("ChanceForChangePowerupSpawnTimeHelp", 0.0f);
                chanceForChangePowerupSpawnTimeDisrupt = GeneralParameterConfigModel.GetFloat("ChanceForChangePowerupSpawnTimeDisrupt", 0.0f);

                // BEGIN TEST
                tmpLogDirection = InterventionDirection.NONE;
                tmpLogBeamTimerBefore = 0;
                tmpLogBeamTimerAfter = 0;
                tmpLogPowerupSpawnIntervalBefore = 0;
                tmpLogPowerupSpawnIntervalAfter = 0;
                numOfIntervention = 0;
                tmpPrecentageTime = 0;
                // END TEST
            }

            // A new list on each Init that reaches this line, so points finished in an earlier
            // level do not block this one.
            _finishedInterventionPoints = new List<float>();
        }

        /// <summary>
        /// Returns true only when the current point has been reached, is not yet finished, and
        /// DetermineDirection gives HELP or DISRUPT. The caller must then mark the point finished.
        /// _currentDirection stays set for the Make methods and is reset to NONE on every false
        /// return.
        /// </summary>
        public Boolean ShouldBeIntervene()
        {
            if (_game == null)
            {
                _currentDirection = InterventionDirection.NONE;
                return false;
            }

            // Elapsed time as a percentage: with 120 total and 30 left, the result is 100 - 25 =
            // 75.
            _percentageTime = 100 - (_game.levelTimeLeft / _game.levelTotalTime) * 100;
            // Meals eaten as a percentage of the one-star score: 6 of 20 gives 30.
            _percentagePlayerProgress = ((float)_game.mealsEaten / (float)_game.level.oneStarScore) * 100;

            if (_percentageTime >= currentTimePoint && !_finishedInterventionPoints.Contains(currentTimePoint))
            {
                // BEGIN TEST
                tmpPrecentageTime = (int)_percentageTime;
                // END TEST
                
                _currentDirection = DetermineDirection();

                // On HELP or DISRUPT the point is not marked finished here; Update does that after
                // applying the effect.
                if (_currentDirection != InterventionDirection.NONE)
                {
                    // BEGIN TEST
                    tmpLogDirection = _currentDirection;
                    // END TEST
                    return true;
                }

                // Progress between the thresholds needs no intervention: the point is done and
                // the next one is loaded.
                _finishedInterventionPoints.Add(currentTimePoint);
                // When the queue is empty, this call changes nothing and the current point stays
                // in the finished list, so no further interventions fire.
                PopulateNextInterventionPointData(m_levelConfigData);
            }
            
            _currentDirection = InterventionDirection.NONE;
            return false;
        }

        /// <summary>
        /// Moves the beam timer by a percentage of BeamAppearTime. With delayForNextBeamScanHelp at
        /// 50 and BeamAppearTime at 10, HELP subtracts 5. DISRUPT adds the disrupt percentage
        /// instead, and NONE leaves the timer unchanged.
        /// </summary>
        public void MakeInterventionOnBeam()
        {
            DevDebug.LogDralara("+++ direction: " + _currentDirection + " *** " + _watcherBeam.Timer + " / " + _watcherBeam.BeamAppearTime);

            // BEGIN TEST
            tmpLogBeamTimerBefore = _watcherBeam.Timer;
            // END TEST

            if (_currentDirection == InterventionDirection.HELP)
            {
                _watcherBeam.Timer -= (delayForNextBeamScanHelp / 100) * _watcherBeam.BeamAppearTime;
            }
            else if (_currentDirection == InterventionDirection.DISRUPT)
            {
                _watcherBeam.Timer += ((delayForNextBeamScanDisrupt) / 100) * _watcherBeam.BeamAppearTime;
            }

            // BEGIN TEST
            tmpLogBeamTimerAfter = _watcherBeam.Timer;
            // END TEST
            
            DevDebug.LogDralara("+++ direction: " + _currentDirection + " *** " + _watcherBeam.Timer + " / " + _watcherBeam.BeamAppearTime);
        }

        /// <summary>
        /// Uses the same scheme for powerups, scaled by LastPowerupSpawnInterval rather than the
        /// current interval. With a help percentage of 20 and a last interval of 15, HELP subtracts
        /// 3 from PowerupSpawnInterval. DISRUPT adds its own percentage instead.
        /// </summary>
        public void MakeInterventionOnPowerupsSpawning()
        {
            DevDebug.LogDralara("+++ powerupSpawnInterval before: " + _powerupManager.PowerupSpawnInterval);

            // BEGIN TEST
            tmpLogPowerupSpawnIntervalBefore = _powerupManager.PowerupSpawnInterval;
            // END TEST

            if (_currentDirection == InterventionDirection.HELP)
            {
                _powerupManager.PowerupSpawnInterval -= (chanceForChangePowerupSpawnTimeHelp / 100) * _powerupManager.LastPowerupSpawnInterval;
            }
            else if (_currentDirection == InterventionDirection.DISRUPT)
            {
                _powerupManager.PowerupSpawnInterval += ((chanceForChangePowerupSpawnTimeDisrupt) / 100) * _powerupManager.LastPowerupSpawnInterval;
            }

            // BEGIN TEST
            tmpLogPowerupSpawnIntervalAfter = _powerupManager.PowerupSpawnInterval;
            // END TEST

            DevDebug.LogDralara("+++ powerupSpawnInterval after: " + _powerupManager.PowerupSpawnInterval);
        }

        /// <summary>
        /// Describes the latest intervention from the snapshot fields. Effect details appear only
        /// for the two effects Update can choose, and BeamAppearTime and LastPowerupSpawnInterval
        /// are read live when the string is built.
        /// </summary>
        public string GetLogString()
        {
            // BEGIN TEST
            _logString = " Num Intervention: " + numOfIntervention + " elapsed time: " + tmpPrecentageTime + "% direction: " + tmpLogDirection;

            if (_currentEffectOnGame == EffectOnGame.WATCHER_WARNING_TIMER)
            {
                _logString += " \n beam timer *** from: 0  *** to: " + _watcherBeam.BeamAppearTime + " \n before: " + tmpLogBeamTimerBefore + " after: " + tmpLogBeamTimerAfter;
            }
            else if (_currentEffectOnGame == EffectOnGame.SPAWN_POWERUP_TIMER)
            {
                _logString += " \n pow spawn timer *** from: " + _powerupManager.LastPowerupSpawnInterval + " *** to: 0" + " \n before: " + tmpLogPowerupSpawnIntervalBefore + " after: " + tmpLogPowerupSpawnIntervalAfter;
            }

            if (_randomSelectedEffectNum > -1)
            {
                _logString += " \n RandomSelectedEffectNum: " + _randomSelectedEffectNum;
            }

            // END TEST
            return _logString;
        }

        /// <summary>
        /// Called through the game's updater once Init has subscribed it. The order apply, count,
        /// record, finish, advance matters: SetDeltaDNAEvents keys on the incremented count, and
        /// PopulateNextInterventionPointData overwrites currentTimePoint.
        /// </summary>
        public void Update()
        {
            if (ShouldBeIntervene())
            {
                // Range with integer bounds excludes the upper one, so this draws 1 to 100 and
                // each branch below has a 50 percent chance.
                _randomSelectedEffectNum = UnityEngine.Random.Range(1,101);
                if (_randomSelectedEffectNum >= 1 && _randomSelectedEffectNum <= 50)
                {
                    _currentEffectOnGame = EffectOnGame.WATCHER_WARNING_TIMER;
                    MakeInterventionOnBeam();
                }
                else if (_randomSelectedEffectNum >= 51 && _randomSelectedEffectNum <= 100)
                {
                    _currentEffectOnGame = EffectOnGame.SPAWN_POWERUP_TIMER;
                    MakeInterventionOnPowerupsSpawning();
                }

                DevDebug.LogDralara("+++ Intervention Finished " + currentTimePoint + "%");

                numOfIntervention += 1;
                SetDeltaDNAEvents();
                _finishedInterventionPoints.Add(currentTimePoint);
                PopulateNextInterventionPointData(m_levelConfigData);
            }
        }

        private float _scaledTimeLeft;
        /// <summary>
        /// Turns time left, scaled by a threshold, back into an elapsed percentage. With 100 total,
        /// 40 left and a threshold of 1.15, the scaled time is 46 and the result is 54. A
        /// multiplier above 1 lowers this boundary and one below 1 raises it, since 0.85 gives 66.
        /// </summary>
        private float ApplayTreshold(float threshold)
        {
            _scaledTimeLeft = _game.levelTimeLeft * threshold;
            return 100 - (_scaledTimeLeft / _game.levelTotalTime) * 100;
        }

        /// <summary>
        /// Each interventionPoints entry holds its help and disrupt multipliers in First.First and
        /// First.Second, and its elapsed-time percentage in Second. Removing the head makes the
        /// next call read the following point.
        /// </summary>
        private void PopulateNextInterventionPointData(LevelConfigData level)
        {
            if (level.interventionPoints.Count > 0)
            {
                currentHelpThreshold = level.interventionPoints[0].First.First;
                currentDisruptThreshold = level.interventionPoints[0].First.Second;
                currentTimePoint = level.interventionPoints[0].Second;
                level.interventionPoints.RemoveAt(0);
            }
        }

        /// <summary>
        /// The disrupt check runs first, so a progress value that meets both conditions gets
        /// DISRUPT.
        /// </summary>
        InterventionDirection DetermineDirection()
        {
            _precentageTimeTreshold = ApplayTreshold(currentDisruptThreshold);

            if (_percentagePlayerProgress > _precentageTimeTreshold)
            {
                return InterventionDirection.DISRUPT;
            }
            else
            {
                _precentageTimeTreshold = ApplayTreshold(currentHelpThreshold);

                if (_percentagePlayerProgress < _precentageTimeTreshold)
                {
                    return InterventionDirection.HELP;
                }
            }

            return InterventionDirection.NONE;
        }

        /// <summary>
        /// Writes the first three interventions of a level into the Game as DIRECTION_EFFECT built
        /// from the enum names, for example HELP_SPAWN_POWERUP_TIMER. A fourth or later
        /// intervention is not recorded.
        /// </summary>
        private void SetDeltaDNAEvents()
        {
            if (_game != null && numOfIntervention == 1)
            {
                _game.interventionOne = _currentDirection + "_" + _currentEffectOnGame;
            }
            else if (_game != null && numOfIntervention == 2)
            {
                _game.interventionTwo = _currentDirection + "_" + _currentEffectOnGame;
            }
            else if (_game != null && numOfIntervention == 3)
            {
                _game.interventionThree = _currentDirection + "_" + _currentEffectOnGame;
            }
        }

        /// <summary>
        /// The effect applied by the latest intervention; its name forms the second half of the
        /// strings SetDeltaDNAEvents writes.
        /// </summary>
        public enum EffectOnGame
        {
            NONE,
            WATCHER_WARNING_TIMER,
            WATCHER_BEAM_TIMER,
            SPAWN_POWERUP_TIMER
        }

        /// <summary>
        /// NONE also means no intervention is due, which ShouldBeIntervene sets on every false
        /// return.
        /// </summary>
        public enum InterventionDirection
        {
            NONE,
            HELP,
            DISRUPT
        }

    }
}
