using UnityEngine;
using System.Collections.Generic;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using CysaTra.PlatformSpecific.Steam;


namespace CysaTra.Main
{
    public class AccountUserDesc
    {


        
        public SteamID User;

        public bool IsSelf()
        {
            // True only while Steam is running and this entry holds the signed-in account's ID.
            return SteamCore.SteamInterface.User.GetSteamID() == User;
        }



        /// <summary>
        /// Equal when both hold the same SteamID; objects of a different type are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == null && obj == null)
                return true;

            if (obj == null || GetType() != obj.GetType())
                return false;

            AccountUserDesc other = obj as AccountUserDesc;
            return (this.User == other.User);
        }
        public override int GetHashCode()
        {
            // This hash comes from the object reference, not from User.
            return base.GetHashCode();
        }


        public string GetStringID()
        {
            return User.AsUInt64.ToString();
        }

        /// <summary>
        /// ReferenceEquals and object casts keep this from calling itself through == and looping
        /// forever.
        /// </summary>
        public static bool operator ==(AccountUserDesc a, AccountUserDesc b)
        {
            
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Equals(b);
        }


        public static bool operator !=(AccountUserDesc a, AccountUserDesc b)
        {
            return !(a == b);
        }
    }


    public static class Core
    {

        public delegate void OnUserInfosChanged(AccountUserDesc User);


        /// <summary>
        /// A new one is made at load and on each RegenSessionId call.
        /// </summary>
        public static System.Guid GameSessionId = System.Guid.NewGuid();

        public static string GameName;
        public static uint GameTitleId;

        /// <summary>
        /// Triggered arguments passed when connecting using Steam Invite window as the game app was not started
        /// </summary>
        public delegate void StringSaveDelegate(string msg);

        public delegate void FriendListDelegate(AccountUserDesc[] friends);

        public delegate void VoidSaveDelegate();

        public delegate void DoubleSaveDelegate(double span);

        public delegate void IntSaveDelegate(int slotid);

        public delegate void LoadedSaveDelegate(Save.GameSaveFileReader save, int slotid);

        public delegate void ActiveUserChangedDelegate(AccountUserDesc User);

        public delegate void StringSlotSaveDelegate(string autosaveslot, bool exists);

        public delegate void BoolSlotSaveDelegate(int slotid, bool exists);

        public delegate void ControllerActiveUserChangedDelegate(int playerIndex, AccountUserDesc User);

        static StringSaveDelegate b_friendlyNameCb;
        static FriendListDelegate b_friendCB;

        //all cross platform
        public static event ActiveUserChangedDelegate OnSignInComplete;
        public static event VoidSaveDelegate OnSignInError; //fired by CheckSignIn

        public static event ActiveUserChangedDelegate OnSignOut;
        public static event ActiveUserChangedDelegate OnActiveUserChanged;
        public static event ControllerActiveUserChangedDelegate OnChangingControllerUser;

        public static event VoidSaveDelegate OnGotConstrained;
        public static event VoidSaveDelegate OnReleasedConstrain;

        public static event VoidSaveDelegate OnGotSuspended;

        public static event DoubleSaveDelegate OnResuming;

        public static event VoidSaveDelegate PlatformSystemNotAvailable; // must exit your game asap (about being invalid, or a unrecoverable error) if this triggers
        public static event StringSaveDelegate OnQuickConnectRequest; //user trigger a steam invite when game was not started, immediatly request to connect to invite.
        



        static bool b_Initialized = false;

        static bool b_isConstrained = false;
        static bool b_isSuspended = false;


        public static bool IsInitialized()
        {
            return b_Initialized;
        }

        public static void RefreshUserInfos()
        {
            

        }

        /// <summary>
        /// Initialize the Save System, you need to check validity later with CheckDRM()
        /// to check ownership of the game
        /// </summary>
        /// <param name="titleId">your game unique identifiers</param>
        /// <param name="gameName">your game name</param>
        /// <param name="ConsoleRemapAchievementToID">special parameter that remaps the ids, for example steam you have differents IDs
        /// but you want a same ID name for different account StatsID</param>
        /// <param name="useCloud">If your game use cloud for save/load,satellite file manager, for example, it's necessary to set this to true</param>
        public static void Initialize(uint titleId, string gameName, Dictionary<string, string> ConsoleRemapAchievementToID, bool useCloud = false)
        {
            // Only the first call counts; later calls with other arguments are ignored.
            if (b_Initialized)
                return;
            
            GameName = gameName;
            GameTitleId = titleId;
            b_Initialized = true;

            // Order is save store, achievements, then rankings; achievements start their Steam
            // list request here.
            Save.DataStore.Initialize(titleId, gameName, useCloud);
            Leaderboards.Achievements.Initialize(titleId, gameName, ConsoleRemapAchievementToID,useCloud);

            Leaderboards.Rankings.Initialize(titleId, gameName, useCloud);
        }

        static int m_iMinAge;

        public static void SetMinimumAgeRating(int MinimumAge)
        {
            m_iMinAge = MinimumAge;
        }

        public static void SetCountryAgeRating(int MinimumAge, string CountryCode)
        {
            
        }



        static AccountUserDesc m_currentLoggedUser;
        internal static int m_currentPairedControllerIndex;

        
        public static int GetCurrentMainControllerIndex()
        {
            return 0;
        }

        #region IMPLEMENTED
        /// <summary>
        /// is app constrained ( exists only on xbox consoles)
        /// </summary>
        /// <returns></returns>
        public static bool IsConstrained()
        {
            return b_isConstrained;
        }

        public static bool IsSuspended()
        {
            return b_isSuspended;
        }

        public static bool PlatformSupportFriendlyNameLookup()
        {

            // Both a SteamCore instance and a running Steam client are needed.
            if (SteamCore.instance != null)
                if (SteamCore.instance.IsSteamAvailable())
                    return true;

            return false;
            
        }
        #endregion

        #region NOT IMPLEMENTED
        public static bool HaveDLC(uint ID)
        {
            // Throws NullReferenceException when SteamCore has no instance, since there is no null
            // check.
            return SteamCore.instance.HaveDLC(ID);
        }

        #region SafeAPI

        public static void ResetServiceErrorStatus()
        {
            
        }

        /// <summary>
        /// Quick shortcut to know if you may have a live service error
        /// </summary>
        /// <returns>always false</returns>
        public static bool HavePendingServiceError()
        {
            return false;
        }

        /// <summary>
        /// Both parameters are ignored; the answer depends only on Steam being available.
        /// </summary>
        public static bool LiveServiceAvailables(bool forceInstant = false, bool resetCounter = true)
        {
            if(SteamCore.instance != null)
                if (SteamCore.instance.IsSteamAvailable())
                    return true;

            return false;
        }

        /// <summary>
        /// Returns the Steam friends list through the callback
        /// </summary>
        /// <param name="FriendCB"></param>
        public static void GetFriends(FriendListDelegate FriendCB)
        {
            if(!PlatformSupportFriendlyNameLookup())
            {
                Debug.LogError("GetFriends Error");
                return;
            }

            // Stored, but the result below is delivered at once, inside this call.
            b_friendCB = FriendCB;

            SteamID[] steamids = SteamCore.instance.GetFriends();
            var fr = new AccountUserDesc[steamids.Length];
            for (int i = 0; i < fr.Length; i++)
            {
                fr[i] = new AccountUserDesc();
                fr[i].User = steamids[i];
            }

            // Called synchronously; an empty friends list gives an empty array, not null.
            FriendCB(fr);
            return;
        }

        public static AccountUserDesc[] DIRECT_GetSteamFriends()
        {
            if (!PlatformSupportFriendlyNameLookup())
            {
                Debug.LogError("GetFriends Error");
                return null;
            }

            SteamID[] steamids = SteamCore.instance.GetFriends();
            var fr = new AccountUserDesc[steamids.Length];
            for (int i = 0; i < fr.Length; i++)
            {
                fr[i] = new AccountUserDesc();
                fr[i].User = steamids[i];
            }

            return fr;
        }

        public static void InvitePlayerAsFriend(AccountUserDesc Account)
        {
            SteamCore.instance.InviteFriendUI(Account.User);
        }

        /// <summary>
        /// Can works all time whatever the userid if the user is not in your friendslist, the network might be slower to work and return
        /// a weird string instead
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="OnReceivedName"></param>
        public static void GetFriendlyNameForUser(AccountUserDesc Account, StringSaveDelegate OnReceivedName)
        {
            if (PlatformSupportFriendlyNameLookup() == false)
                return;

            // Only the latest callback is kept; a null callback means nothing is requested.
            b_friendlyNameCb = OnReceivedName;

            if (b_friendlyNameCb == null)
                return;

            SteamCore.SteamInterface.Friends.RequestUserInformation(Account.User, true);

            // The local player's name comes from GetPersonaName; others come from the friend
            // lookup, which may not have the name yet on the first call.
            if (Account.User == SteamCore.SteamInterface.User.GetSteamID())
                b_friendlyNameCb(SteamCore.SteamInterface.Friends.GetPersonaName());
            else
                b_friendlyNameCb(SteamCore.SteamInterface.Friends.GetFriendPersonaName(Account.User));
        }


        public static AccountUserDesc GetSelf()
        {
            AccountUserDesc selfacc = new AccountUserDesc();

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable())
                selfacc.User = SteamCore.SteamInterface.User.GetSteamID();
            else
                selfacc.User = new SteamID(0);

            return selfacc;
        }

        public static void RegenSessionId()
        {
            

            GameSessionId = System.Guid.NewGuid();
        }

        #endregion
        public static void SetActiveUser(CysaTra.Main.AccountUserDesc user)
        {
            m_currentLoggedUser = user;
        }

        public static void ClearActiveUser()
        {
            m_currentLoggedUser = null;
        }

        public static void ForceSignInProcess()
        {



        }

        public static AccountUserDesc GetActiveUser()
        {
            return m_currentLoggedUser;
        }

        public static void ResetUsersPairing()
        {

            m_currentLoggedUser = null;
        }

        public static bool IsSignedIn()
        {
            // Always true, so any loop waiting for sign-in never runs.
            return true; //by default we are signed in with steam
        }

        public static bool IsLoggedUserChanged(out AccountUserDesc NewTargetAccount)
        {
            NewTargetAccount = null;
            return false;
        }

        public static bool CheckDRM()
        {
            // Throws NullReferenceException when SteamCore has no instance.
            return SteamCore.instance.SteamDRMCheck();
        }

        public static void EnsureStorage()
        {

        }

        public static bool Avail()
        {
            return true;
        }

        /// <summary>
        /// Only OnSignInError is raised, never OnSignInComplete; with no subscribers nothing
        /// happens.
        /// </summary>
        public static void CheckSignIn()
        {
            if (OnSignInError != null && OnSignInError.GetInvocationList().Length > 0)
            {
                OnSignInError();
            }

        }
        #endregion

        #region INTERNAL
        internal static void INTERNAL_RaisePlatformNotAvailable()
        {
            
            

            // Subscribers should shut the game down when this fires.
            if (PlatformSystemNotAvailable != null
             && PlatformSystemNotAvailable.GetInvocationList().Length > 0)
                PlatformSystemNotAvailable();
        }

        /// <summary>
        /// Raises OnQuickConnectRequest with the invite string
        /// </summary>
        /// <param name="RichPresenceString"></param>
        internal static void SummonQuickConnect(string RichPresenceString)
        {
            


            if (OnQuickConnectRequest != null && OnQuickConnectRequest.GetInvocationList().Length > 0)
                OnQuickConnectRequest(RichPresenceString);
        }

        
        #endregion

        //cross platform profile bassed stuff
        public static void SetRichPresence(string Status, string MultiplayerInfos = null)
        {
            if(SteamCore.instance != null)
                SteamCore.instance.SetRichPresence(Status, MultiplayerInfos);
        }
        public static void ClearRichPresence()
        {
            if (SteamCore.instance != null)
                SteamCore.instance.SetRichPresence(string.Empty, string.Empty);
            
        }
    }

    
}
