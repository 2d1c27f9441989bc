using System;
using System.Collections.Generic;
using CysaTra.Main;
using CysaTra.PlatformSpecific.Steam;
using ManagedSteam.SteamTypes;

namespace CysaTra.Leaderboards
{
    #region Leaderboard Data Structures
    /// <summary>
    /// One downloaded leaderboard row, plus the request it answers.
    /// </summary>
    public class UserLeaderboardRank
    {
        public AccountUserDesc User;
        public int BoardID;

        public int Rank;
        public int Score;

        /// <summary>
        /// The board's total entry count when the result arrived, the same for every row in one
        /// result.
        /// </summary>
        public int TotalEntryCount;

        public LeaderboardFilter Filter;
    }
    
    #endregion



    /// <summary>
    /// Only one leaderboard request can be in flight: each call overwrites the _last* fields that
    /// the shared callbacks read.
    /// </summary>
    public static class Rankings
    {
        #region Members
        //Events
        public delegate void OnReceivedLeaderboard(LeaderboardResultType resultType, List<UserLeaderboardRank> lb);
        public delegate void VoidLeaderboardDelegate();

        //Returns null list if nothing is found
        public static event OnReceivedLeaderboard OnReceivedLeaderboardEvent;
        public static event VoidLeaderboardDelegate OnSubmittedScoreForBoard;

        static int _lastBoardID = 0;
        static int _lastFirstIndex = 0;
        static int _lastCount = 0;
        static bool _lastIsSubmitLB = false;
        static bool _lastIsOwnLB = false;
        static int _lastScore = 0;
        static LeaderboardFilter _lastFilter;


        //Leaderboard sorting setting
        static LeaderboardSortMethod _sortMethod;

        #endregion


        #region Platform Specific Functions
        //PUBLIC

        //Initializes this library... Must call first to make sure computers that do not support this don't crash
        //In addition, this needs to be called again when a person changes login accounts
        public static void Initialize(UInt32 titleId, string gameName, bool useCloud = false)
        {
            // Handlers are added each time this is called, so calling it again (e.g. on account
            // change) makes each callback run once more per call.
            if (PlatformSupportRanking())
            {
                //Steam
                SteamCore.SteamInterface.Stats.LeaderboardFindResult += SteamLeaderboards_FoundLB;
                SteamCore.SteamInterface.Stats.LeaderboardScoresDownloaded += Stats_LeaderboardScoresDownloaded;
                SteamCore.SteamInterface.Stats.LeaderboardScoreUploaded += Stats_LeaderboardScoreUploaded;
            }
        }

        //Checks if this platform supports this at all
        public static bool PlatformSupportRanking()
        {
            return (Core.LiveServiceAvailables(false, true));
        }

        //Set the desired sorting of a leaderboard
        public static void SetSortMethod(LeaderboardSortMethod method)
        {
            _sortMethod = method;
        }

        //Get the desired sorting of a leaderboard
        public static LeaderboardSortMethod GetSortMethod()
        {
            return _sortMethod;
        }

        //Non-Blocking call that downloads information from the leaderboard given
        //Filter tells posting back method on how to find things :) 

        //Leaderboard filter --> FriendsOnly / Global / Personal
        //So if filtered to personal, firstindex is ignored
        //So if filtered to friends, firstIndex refers to friend index
        //   0 means self, 1 means steam friend with index 0, etc. this IS NOT AN ARRAY OF USERNAMES!!!!!
        //Start ranking position, how many more entries you want
        public static void RequestLeaderboard(int BoardID, int FirstIndex, int Count, LeaderboardFilter Filter = LeaderboardFilter.Global)
        {
            //Just in case this platform doesn't support ranking... at all
            if (!PlatformSupportRanking())
                return;

            _lastBoardID = BoardID;
            _lastFirstIndex = FirstIndex;
            _lastCount = Count;
            _lastIsSubmitLB = false;
            _lastIsOwnLB = false;
            _lastFilter = Filter;

            // The board name is the decimal BoardID. Sort order only matters when the board is
            // created; an existing board keeps its own.
            SteamCore.SteamInterface.Stats.FindOrCreateLeaderboard(BoardID.ToString(),
                                                            (_sortMethod == LeaderboardSortMethod.Descending) ? ManagedSteam.SteamTypes.LeaderboardSortMethod.Descending : ManagedSteam.SteamTypes.LeaderboardSortMethod.Ascending,
                                                            ManagedSteam.SteamTypes.LeaderboardDisplayType.Numeric);

        }

        /// <summary>
        /// Leaves _lastFilter from the previous request, so the result event's type follows that
        /// earlier filter.
        /// </summary>
        public static void RequestOwnScoreForBoard(int BoardID)
        {
            if (!PlatformSupportRanking())
                return;

            _lastBoardID = BoardID;
            _lastIsSubmitLB = false;
            _lastIsOwnLB = true;

            SteamCore.SteamInterface.Stats.FindOrCreateLeaderboard(BoardID.ToString(),
                                                            (_sortMethod == LeaderboardSortMethod.Descending) ? ManagedSteam.SteamTypes.LeaderboardSortMethod.Descending : ManagedSteam.SteamTypes.LeaderboardSortMethod.Ascending,
                                                            ManagedSteam.SteamTypes.LeaderboardDisplayType.Numeric);
        }


        //Submits a score/data to the board/player associated
        //OptionalData is optional (DUH! lol) but VERY IMPORTANT if you want it to also work with Xbox 360/One and PS4! Xbox can hold up to 400 bytes of simple data. PS4 can only hold 64 bytes. Steam... apparently nothing.
        //This will never return anything...
        public static void SubmitScoreForBoard(int BoardID, int Score, byte[] OptionalData = null)
        {
            if (!PlatformSupportRanking())
                return;

            _lastBoardID = BoardID;
            _lastIsSubmitLB = true;
            _lastIsOwnLB = false;
            _lastScore = Score;

            SteamCore.SteamInterface.Stats.FindOrCreateLeaderboard(BoardID.ToString(),
                                                            (_sortMethod == LeaderboardSortMethod.Descending) ? ManagedSteam.SteamTypes.LeaderboardSortMethod.Descending : ManagedSteam.SteamTypes.LeaderboardSortMethod.Ascending,
                                                            ManagedSteam.SteamTypes.LeaderboardDisplayType.Numeric);
        }


        //PRIVATE

        private static void SteamLeaderboards_FoundLB(ManagedSteam.CallbackStructures.LeaderboardFindResult res, bool ioFailure)
        {
            // n is not used; the count is read again when the scores arrive.
            int n = SteamCore.SteamInterface.Stats.GetLeaderboardEntryCount(res.Leaderboard);

            // _lastIsSubmitLB is checked first because submit and own-score requests both reuse
            // the same find callback.
            if (!_lastIsSubmitLB)
            {
                if (_lastIsOwnLB)
                {
                    //Download own info
                    SteamCore.SteamInterface.Stats.DownloadLeaderboardEntriesForUsers(res.Leaderboard, new ManagedSteam.SteamTypes.SteamID[] { SteamCore.SteamInterface.User.GetSteamID() });
                }
                else
                {
                    //First download what we need
                    if (_lastFilter == LeaderboardFilter.Global)
                        SteamCore.SteamInterface.Stats.DownloadLeaderboardEntries(res.Leaderboard, ManagedSteam.SteamTypes.LeaderboardDataRequest.Global, _lastFirstIndex, _lastFirstIndex + _lastCount);
                    else if (_lastFilter == LeaderboardFilter.FriendsOnly)
                        SteamCore.SteamInterface.Stats.DownloadLeaderboardEntries(res.Leaderboard, ManagedSteam.SteamTypes.LeaderboardDataRequest.Friends, _lastFirstIndex, _lastFirstIndex + _lastCount);
                    else if (_lastFilter == LeaderboardFilter.AroundUser)
                        SteamCore.SteamInterface.Stats.DownloadLeaderboardEntries(res.Leaderboard, ManagedSteam.SteamTypes.LeaderboardDataRequest.GlobalAroundUser, _lastFirstIndex, _lastFirstIndex + _lastCount);
                }
            }
            else
                SteamCore.SteamInterface.Stats.UploadLeaderboardScore(res.Leaderboard, ManagedSteam.SteamTypes.LeaderboardUploadScoreMethod.ForceUpdate, _lastScore, new int[1]);

        }

        private static void Stats_LeaderboardScoresDownloaded(ManagedSteam.CallbackStructures.LeaderboardScoresDownloaded value, bool ioFailure)
        {
            List<UserLeaderboardRank> results = new List<UserLeaderboardRank>();

            // Failed or empty downloads still raise the event, with an empty list.
            int TotalEntryCount = SteamCore.SteamInterface.Stats.GetLeaderboardEntryCount(value.Leaderboard);

            for (int i = 0; i < value.EntryCount; ++i)
            {
                ManagedSteam.SteamTypes.LeaderboardEntry entry;
                SteamCore.SteamInterface.Stats.GetDownloadedLeaderboardEntry(value.Entries, i, out entry, new int[1]);
                //Score data needs an implementation =( Steam doesn't support that


                UserLeaderboardRank userRank = new UserLeaderboardRank();
                userRank.User = new AccountUserDesc();
                userRank.User.User = entry.User;

                userRank.Score = entry.Score;

                userRank.Rank = entry.Rank;
                userRank.Filter = _lastFilter;
                userRank.TotalEntryCount = TotalEntryCount;
                userRank.BoardID = _lastBoardID;
                results.Add(userRank);
            }

            if (OnReceivedLeaderboardEvent != null && OnReceivedLeaderboardEvent.GetInvocationList().Length > 0)
                OnReceivedLeaderboardEvent((_lastFilter == LeaderboardFilter.Global) ? LeaderboardResultType.Global : LeaderboardResultType.Self, results);

        }

        private static void Stats_LeaderboardScoreUploaded(ManagedSteam.CallbackStructures.LeaderboardScoreUploaded value, bool ioFailure)
        {
            // Raised for every upload callback, including failed ones; ioFailure is not checked.
            if (OnSubmittedScoreForBoard != null && OnSubmittedScoreForBoard.GetInvocationList().Length > 0)
                OnSubmittedScoreForBoard();

        }





        #endregion

    }
}
