using UnityEngine;
using System.Collections;
using CysaTra.Save;
using CysaTra.Leaderboards;
using CysaTra.Main;

/// <summary>
/// Template demo cover the Game Save system and Single Player Ranking and Achievement
/// </summary>
[System.Serializable]
public class GameSave : CysaTra.Save.IGameSaveFile //yo define fields and data objects you want
{
    /// <summary>
    /// Holds one save slot's data; the demo fills it, hands it to DataStore.Save and reads it back
    /// with Read&lt;GameSave&gt;(), so these fields are the saved shape.
    /// </summary>
    public int SlotID;
    public string Value1;
    public int Value2;
    public string Value3;
}

public class ConsoleSDKDemo : MonoBehaviour  {

    /// <summary>
    /// This sample start the Save module. Load some data, save and etc.. Take a look
    /// at this sample provided
    /// </summary>
    bool SignInCompleted = false;
    // Use this for initialization
    void Start () {
        //intialize the Save system, pass your Steam app id and game name
        CysaTra.Main.Core.Initialize(0u, "EdgeOfEternity", null,true); //true meaning you want cloud save support

        // Subscribe before any CheckSignIn call, because CheckSignIn raises OnSignInError
        // synchronously and an event with no handlers is skipped.
        CysaTra.Main.Core.OnSignInComplete += GameSaveManager_OnSignInComplete;
        CysaTra.Main.Core.OnSignInError += GameSaveManager_OnSignInError;

        CysaTra.Save.DataStore.OnGameSaved += GameSaveManager_OnGameSaved;
        CysaTra.Save.DataStore.OnSaveError += GameSaveManager_OnSaveError;
        CysaTra.Save.DataStore.OnLoadedSave += GameSaveManager_OnLoadedSave;

        Rankings.OnReceivedLeaderboardEvent += Rankings_OnReceivedLeaderboardEvent;

        // With OnSignInError subscribed this sets SignInCompleted at once; the coroutine below
        // still runs its own sign-in loop.
        CysaTra.Main.Core.CheckSignIn();
        StartCoroutine(CheckListing());
    }

    /// <summary>
    /// Null means no leaderboard answer yet; the coroutine spins on it, so it must be reset to null
    /// before each new request.
    /// </summary>
    UserLeaderboardRank MyScore = null;

    void Rankings_OnReceivedLeaderboardEvent(LeaderboardResultType resultType, System.Collections.Generic.List<UserLeaderboardRank> lb)
    {
        // An empty result still has to leave MyScore non-null, or the waiting loops in
        // CheckListing never finish.
        if (lb.Count == 0)
        {
            Debug.LogError("Not scored yet");
            MyScore = new UserLeaderboardRank();
            return;
        }

        MyScore = lb[0];

        // The first entry may be another user, in which case its Score and Rank are not the local
        // player's.
        if (!MyScore.User.IsSelf())
        {
            Debug.LogError("Not scored yet or not connected to online services");
        }
    }

    /// <summary>
    /// Sign-in failure also counts as completed so the wait loop in CheckListing moves on and saves
    /// fall back to local data.
    /// </summary>
    void GameSaveManager_OnSignInError()
    {
        //we just want to save local data
        SignInCompleted = true;
    }

    void GameSaveManager_OnSignInComplete(CysaTra.Main.AccountUserDesc User)
    {
        SignInCompleted = true;
    }

    void GameSaveManager_OnLoadedSave(CysaTra.Save.GameSaveFileReader save,int slotid)
    {
        GameSave demosave;
        // The type must match the one given to DataStore.Save, here GameSave, for the fields to
        // read back.
        demosave = save.Read<GameSave>();

        Debug.LogError("Save Loaded, Datas from save " + demosave.Value1 + " " + demosave.Value2 + " " + demosave.Value3);
    }

    void GameSaveManager_OnSaveError(string msg)
    {
        Debug.LogError("Error, " + msg);
    }

    /// <summary>
    /// The sample code put it in coroutine
    /// And this code explain and make use of title listing, Game save access
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckListing()
    {
        //wait a bit

        yield return new WaitForSeconds(1);

        //acces to a save busy (system or app started too close), wait
        while (CysaTra.Save.DataStore.IsBusy())
        {
            // Waits out a save operation that is still running from startup, so the slot checks
            // below don't start on a busy store.
            yield return new WaitForEndOfFrame();
        }

        //while user is not signed, try to sign the user
        while (!CysaTra.Main.Core.IsSignedIn())
        {
            // Cleared before CheckSignIn so only a callback from this attempt can end the inner
            // wait.
            SignInCompleted = false;
            CysaTra.Main.Core.CheckSignIn();

            while (!SignInCompleted)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
        }

        //check drm, if returns false, the game stops by throwing a exception.
        if (!CysaTra.Main.Core.CheckDRM())
        {
            Debug.LogError("[DRM] Fatal, DRM Check not owning the game");

            // Ends the coroutine here, so nothing below runs for a player who fails the ownership
            // check.
            throw new System.Exception();
        }
            

        SignInCompleted = true;

        //check for game saves slot existance
        //this log lists if the slots have data or not
        for (int slotid = 0; slotid < 10; slotid++)
        {
            // Each SlotExist call waits for the previous one, because the store is asked for one
            // operation at a time.
            while (CysaTra.Save.DataStore.IsBusy())
            {
                yield return new WaitForEndOfFrame();
            }
            CysaTra.Save.DataStore.SlotExist(slotid, (slotID, exist) =>
            {
                if (exist)
                {
                    Debug.LogError("Game Save Slot " + slotID + " contains data");
                }
                else
                {
                    Debug.LogError("Game Save Slot " + slotID + " does not contains data");
                }
            });
            
        }

        //wait if busy
        while (CysaTra.Save.DataStore.IsBusy())
        {
            yield return new WaitForEndOfFrame();
        }

        //test game save loader
        CysaTra.Save.DataStore.Save(new GameSave()
        {
            SlotID = 0,
            Value1 = "test",
            Value2 = 35,
            Value3 = "demo"
        });

        while (CysaTra.Save.DataStore.IsBusy())
        {
            yield return new WaitForEndOfFrame();
        }

        // The result arrives through OnLoadedSave, not as a return value.
        CysaTra.Save.DataStore.Load(0);

        //get the SampleAchievement achievement with a maximum progression of 1, that is a single shot achievement
        CysaTra.Leaderboards.GameAchievementData ach = CysaTra.Leaderboards.Achievements.GetAchievement("SampleAchievement", 1);

        Debug.LogError("Actual Achievement Progress " + ach.ProgressionPercentage + " IsUnlocked " + ach.IsUnlocked);

        // With a maximum of 1, GetAchievement already turned the percentage into 0 or 100, so this
        // passes 1 or 101; 101 is above MaxProgression and is ignored.
        CysaTra.Leaderboards.Achievements.SetAchievementProgress(ach, (ushort)(ach.ProgressionPercentage + 1));

        // Gives the unlock time to land before the state is logged again; the object passed in is
        // updated in place.
        yield return new WaitForSeconds(0.2f);
        //unlock the achievement ( ach.IsUnlocked will be true if set value is above or identical to MaxProgression, it's basical IsUnlocked = A >= B)
        Debug.LogError("New Progression " + ach.ProgressionPercentage + " IsUnlocked " + ach.IsUnlocked);

        int BoardID = 3234;
        Rankings.RequestOwnScoreForBoard(BoardID);

        while (MyScore == null)
        {
            yield return new WaitForEndOfFrame();
        }

        Debug.LogError("Received scores for board " + BoardID + " previous best score " + MyScore.Score + " ranking " + MyScore.Rank);

        int RandomScore = Random.Range(0, 200);
        // Submits only when higher, keeping the board at the player's best; with no prior score
        // the default entry's Score is used.
        if (RandomScore > MyScore.Score)
        {
            Rankings.SubmitScoreForBoard(BoardID, RandomScore);
            yield return new WaitForSeconds(1);

            Debug.LogError("New Best Score Submitted " + RandomScore);
        }
        else
        {
            Debug.LogError("Score is less than previous best score " + RandomScore);
        }

        //reset
        MyScore = null;

        //request again to check new ranking
        Rankings.RequestOwnScoreForBoard(BoardID);

        // MyScore was reset to null above, so this waits for the answer to the second request.
        while (MyScore == null)
        {
            yield return new WaitForEndOfFrame();
        }

        Debug.LogError("New Ranking " + MyScore.Rank);
    }

   

    void GameSaveManager_OnGameSaved()
    {
        Debug.LogError("Game Saved !");
    }

}
