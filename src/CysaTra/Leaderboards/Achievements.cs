using UnityEngine;
using System.Collections.Generic;
using CysaTra.AOT.Linq;
using System.Linq;

namespace CysaTra.Leaderboards
{
    [System.Serializable]
    public class GameAchievementData
    {
        /// <summary>
        /// Also the Steam achievement name; progress for multi-step achievements is kept in the
        /// stat "AchievementProgress_" plus this ID.
        /// </summary>
        public string AchievementID = null;
        public int PS4AchievementID = 0;

        public bool IsUnlocked;
        public bool IsHidden;
        
        /// <summary>
        /// 0 to 100, worked out as Value / MaxProgression * 100; for example 3 of 4 gives 75.
        /// </summary>
        public ushort ProgressionPercentage;
        public ushort Value;

        /// <summary>
        /// Does your Achievement have only one state 0 or 1 ? then ProgressionPercentage must be set to 100 if achievement is unlocked
        /// </summary>
        public ushort MaxProgression;
    }


    /// <summary>
    /// Class that uses the SteamManaged system. Manages getting achievements and unlocking achievements.
    /// Achievemnts DO NOT work offline.
    /// </summary>
    public static class Achievements
    {
        /// <summary>
        /// Receives the full list built from Steam's global achievement percentages.
        /// </summary>
        public delegate void AchievementListCallback(List<GameAchievementData> result);

        public delegate void UnlockedAchievementCallback(GameAchievementData result);

        public static event UnlockedAchievementCallback UnlockedAchievementEvent;

        private static List<GameAchievementData> AchievementStatus;

        /// <summary>
        /// helps to allow achievement unlock within choice based games, example , Fallout, GTA, where  ingame story diverts to completly different endings.
        /// 1 choice achievement is unlocked, and other choice achievements must lock
        /// This doesn't unlock anything, it mainly relocalizes your stored ID to be mapped on specific platform. Leave this blank if you want one Achievement ID
        /// No remapping
        /// </summary>
        static Dictionary<string, string> RemapAchievementsToID;

        /// <summary>
        /// Initialize achievements and requests the achievements list from Steam
        /// </summary>
        /// <param name="titleId"></param>
        /// <param name="gameName"></param>
        /// <param name="useCloud"></param>
        public static void Initialize(uint titleId, string gameName, Dictionary<string, string> remapAch, bool useCloud = false)
        {
            // Kept as given; it may be null.
            RemapAchievementsToID = remapAch;

            b_haveAchievementsList = false;
            // Starts an async request; AchievementStatus is only replaced when the Steam callback
            // arrives.
            UpdateAchievementsList();

            
        }






        public static void ClearAchievementsList()
        {
            b_haveAchievementsList = false;
            AchievementStatus = new List<GameAchievementData>();
        }

        

        public static void UpdateAchievementsList()
        {
            if (!PlatformSupportAchievement())
                return;

            // Replaces the whole cached list, which also drops any entries added by GetAchievement
            // before the answer came.
            GetAchievements((List<GameAchievementData> res) =>
            {
                AchievementStatus = res;
            });
            
        }

        
        public static void AchievementLoadCorrupted()
        {
        }

        
        public static bool PlatformSupportAchievement()
        {
            return Main.Core.LiveServiceAvailables();

            
        }

        public static bool AchievementsRegistered()
        {
            return true;
        }

        /// <summary>
        /// get a achievement by id, maximumvalue is generally 100 if only your achievement has 0 to 100%, the value important is ProgressionPercentage if it's a progress bar status achievement
        /// The system automaticly build a cross platform unlockable achievements list if your game is supported
        /// </summary>
        /// <param name="AchievementName">Your achievement ID</param>
        /// <param name="maximumvalue">Your value of maximum progression expected</param>
        /// <returns></returns>
        public static GameAchievementData GetAchievement(string AchievementName, ushort maximumvalue = 100)
        {
            if (!PlatformSupportAchievement())
                return null;

            // MaxProgression is set on each call, so the value passed here decides how later
            // SetAchievementProgress calls are checked.
            b_haveAchievementsList = true;

            if (AchievementStatus == null)
                AchievementStatus = new List<GameAchievementData>();

            string AchievementStoragename = "AchievementProgress_" + AchievementName;

            // The cache holds one entry per ID; the first match is the one updated and returned.
            if (AchievementStatus.WhereNoJIT(x => x.AchievementID == AchievementName).Count() > 0)
            {
                GameAchievementData AchData = AchievementStatus.WhereNoJIT(x => x.AchievementID == AchievementName).ElementAt(0);
                AchData.MaxProgression = maximumvalue;
                AchData.IsUnlocked = AchData.IsUnlocked ? true : AchData.Value >= maximumvalue;
                AchData.ProgressionPercentage = AchData.IsUnlocked ? (ushort)100 : (ushort)((float)AchData.Value / (float)maximumvalue * 100);
                // With a maximum of 1 the state comes from the Steam unlock flag; otherwise it
                // comes from the progress stat.
                AchData.Value = 
                    (ushort)(maximumvalue == 1 ? (PlatformSpecific.Steam.SteamCore.instance.HasUnlockedAchievement(AchievementName) ? 1 : 0) :
                        PlatformSpecific.Steam.SteamCore.instance.GetStat(AchievementStoragename));


                // Worked out again from the fresh Steam value, so the two lines above leave no
                // lasting effect.
                AchData.IsUnlocked = AchData.Value >= maximumvalue;
                AchData.ProgressionPercentage = (ushort)((float)AchData.Value / (float)maximumvalue * 100);

                return AchData;
            }
            else
            {
                // Same source rule as for a cached entry: unlock flag for a maximum of 1, progress
                // stat otherwise.
                ushort currentvalue =
                    (ushort)(maximumvalue == 1 ? (PlatformSpecific.Steam.SteamCore.instance.HasUnlockedAchievement(AchievementName) ? 1 : 0) :
                    PlatformSpecific.Steam.SteamCore.instance.GetStat(AchievementStoragename));


                GameAchievementData nachData = new GameAchievementData()
                {
                    AchievementID = AchievementName,
                    IsHidden = false,
                    IsUnlocked = currentvalue >= maximumvalue,
                    MaxProgression = maximumvalue,
                    Value = currentvalue,
                    ProgressionPercentage = (ushort)((float)currentvalue / (float)maximumvalue * 100),
                };

                AchievementStatus.Add(nachData);

                return nachData;
            }
        }

        /// <summary>
        /// MaxProgression stays 0 here, so SetAchievementProgress accepts only a value of 0 until
        /// GetAchievement sets a maximum.
        /// </summary>
        public static GameAchievementData CreateEmptyAchievementState(string ID)
        {

            if (AchievementStatus == null)
                AchievementStatus = new List<GameAchievementData>();

            GameAchievementData nachData = new GameAchievementData()
            {
                IsHidden = false,
                IsUnlocked = false,
                AchievementID = ID,
                Value = 0
            };

            AchievementStatus.Add(nachData);

            return nachData;
        }

        public static GameAchievementData[] DumpAchievementState()
        {
            if (AchievementStatus == null)
                return null;
            return AchievementStatus.ToArray();
        }

        public static void SetAchievementStates(GameAchievementData[] State)
        {
            // Throws ArgumentNullException on a null array, as List does.
            AchievementStatus = new List<GameAchievementData>(State);
        }

        static bool b_haveAchievementsList;
        static AchievementListCallback _currAchListCb;
        

        /// <summary>
        /// get achievement list, the SteamManaged library sucks a bit, this is a way on how to
        /// get all achievements available in a game.
        /// </summary>
        public static void GetAchievements(AchievementListCallback callback)
        {
            if (!PlatformSupportAchievement())
                return;

            // Only the latest callback is kept; a second call before the Steam answer replaces the
            // first.
            _currAchListCb = callback;

            PlatformSpecific.Steam.SteamCore.SteamInterface.Stats.RequestGlobalAchievementPercentages();
        }

        static AchievementListCallback sc;

        public static void SetAchievementProgress(GameAchievementData Achievement,ushort value)
        {
            if(!Main.Core.LiveServiceAvailables())
            {
                //no storage available
                return;
            }

            // Values above the maximum are dropped, not clamped, and nothing is written.
            if(value > Achievement.MaxProgression)
            {
                return; //more likely somebody is hacking, increasing acts like this
            }

            Achievement.Value = value;
            Achievement.ProgressionPercentage = (ushort)(((float)value / (float)Achievement.MaxProgression) * 100);

            string storagename = "AchievementProgress_" + Achievement.AchievementID;

            // Partial progress is stored only for multi-step achievements; single-shot ones are
            // kept as the Steam unlock flag alone.
            if (Achievement.MaxProgression > 1 && value < Achievement.MaxProgression)
            {
                PlatformSpecific.Steam.SteamCore.instance.SetStat(storagename, value);
            }

            // Unlocking happens once; if Steam already reports it unlocked, the stat and event are
            // skipped.
            if (value >= Achievement.MaxProgression && !PlatformSpecific.Steam.SteamCore.instance.HasUnlockedAchievement(Achievement.AchievementID))
            {
                if(Achievement.MaxProgression > 1 && value >= Achievement.MaxProgression)
                {
                    PlatformSpecific.Steam.SteamCore.instance.SetStat(storagename, value);
                }

                PlatformSpecific.Steam.SteamCore.instance.UnlockAchievement(Achievement.AchievementID);

                if(UnlockedAchievementEvent != null && UnlockedAchievementEvent.GetInvocationList().Length > 0)
                {
                    // IsUnlocked is set only when an unlock handler is subscribed; with no
                    // subscribers the object keeps its old flag.
                    Achievement.IsUnlocked = true;
                    Achievement.IsHidden = false;
                    UnlockedAchievementEvent(Achievement);
                }
                
            }
        }

        internal static void Steam_AchievementsReceived(ManagedSteam.CallbackStructures.GlobalAchievementPercentagesReady value, bool ioFailure)
        {
            List<GameAchievementData> Persistent = new List<GameAchievementData>();

            bool b = true;
            int index = 0;

            string achievementId;
            bool AchievementUnlocked;
            float progress;
            // Steam returns -1 after the last achievement.
            while (index != -1)
            {
                if (b)
                    index = PlatformSpecific.Steam.SteamCore.SteamInterface.Stats.GetMostAchievedAchievementInfo(out achievementId, out progress, out AchievementUnlocked);
                else
                    index = PlatformSpecific.Steam.SteamCore.SteamInterface.Stats.GetNextMostAchievedAchievementInfo(index, out achievementId, out progress, out AchievementUnlocked);
                
                // An entry without an ID is skipped, which also keeps b true so the next pass asks
                // for the first entry again.
                if (achievementId == null)
                    continue;

                GameAchievementData NewStatus = new GameAchievementData();
                NewStatus.IsHidden = false;
                NewStatus.IsUnlocked = AchievementUnlocked;
                NewStatus.AchievementID = achievementId;

                NewStatus.Value = PlatformSpecific.Steam.SteamCore.instance.GetStat("AchievementProgress_" + achievementId);
                // Steam gives progress as a 0 to 1 fraction; 0.42 becomes 42.
                NewStatus.ProgressionPercentage = (ushort)(progress * 100);

                

                b = false;
                Persistent.Add(NewStatus);

            }

            // Throws NullReferenceException if this arrives with no callback stored by
            // GetAchievements.
            _currAchListCb.Invoke(Persistent);

        }
    }
}
