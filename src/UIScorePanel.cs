/*
 * Shows a level's or a run's personal best, its medal row and its leaderboard rank. Refresh works
 * out the board number and the score in milliseconds, then either asks the rankings service for
 * the player's own entry or shows the leaderboard button at once. The reply handler, attached only
 * while the panel is shown, submits the local score when it beats the stored one or when no entry
 * exists. The submission event then requests the entry again, so the rank appears on the next
 * reply. The Select button or Action_Leaderboard opens the leaderboard for the same board.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIScorePanel : MonoBehaviour 
{

    [Header("Personal Best")]
    public Text personalBestText;
    public Text rankText;
    public Text[] medalTexts;
    public Image[] medalImages;

    public GameObject exclam, recordParticles;

    [Header("Game Data")]
    public GameData data;

    [Header("Leaderboards")]
    public Button button_leaderboards;

    public static UIScorePanel Instance;

    /// <summary>
    /// Allows at most one submission per showing from the no-entry branch; Show(false) resets it.
    /// </summary>
    bool m_sendOnlyOnce = false;

    /// <summary>
    /// The personal best from before the run, set by the level selection when a time-attack level
    /// is loaded.
    /// </summary>
    public static float InitialPB { get; set; }

    /// <summary>
    /// board is the in-game board number, and every rankings call uses board + 30. score is the
    /// personal best in milliseconds, or -1 when there is nothing to submit.
    /// </summary>
    int board;
    int score;

	// Use this for initialization
	void Awake () 
    {
        Instance = this;

        // The submission handler stays attached for the object's whole life, unlike the reply
        // handler.
        CysaTra.Leaderboards.Rankings.OnSubmittedScoreForBoard += Rankings_OnSubmittedScoreForBoard;

        gameObject.SetActive(false);
	}

    void OnDestroy()
    {
        CysaTra.Leaderboards.Rankings.OnSubmittedScoreForBoard -= Rankings_OnSubmittedScoreForBoard;
        // The result handler is only attached while shown, so it is detached here only then.
        if (gameObject.activeSelf)
        {
            CysaTra.Leaderboards.Rankings.OnReceivedLeaderboardEvent -= Rankings_OnReceivedLeaderboardEvent;
        }
    }

    void Rankings_OnSubmittedScoreForBoard()
    {
        // After any submission the panel asks again for its own entry, so the next reply shows the
        // new rank. Setting the flag also blocks a second submit if that reply is still empty.
        m_sendOnlyOnce = true;

        CysaTra.Leaderboards.Rankings.RequestOwnScoreForBoard(board + 30);
    }

    void FakeLeaderboardReception()
    {
        button_leaderboards.gameObject.SetActive(true);

        rankText.text = string.Empty;

        // Shows the button with no rank and moves its first child to a fixed vertical position.
        Vector2 oldPos = button_leaderboards.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
        button_leaderboards.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(oldPos.x, -37.9f);
    }

    void Rankings_OnReceivedLeaderboardEvent(CysaTra.Leaderboards.LeaderboardResultType resultType, List<CysaTra.Leaderboards.UserLeaderboardRank> lb)
    {
        // The reply is handled through GameData.QueueTask rather than directly inside the
        // callback.
        GameData.QueueTask(() =>
        {
        // Once the button is visible the rank is final, so later replies are ignored.
        if (button_leaderboards.gameObject.activeInHierarchy)
            return;
        if (lb.Count != 0)
        {
            // Smaller is better here: a local 83456 against a stored 90000 is submitted, and the
            // submission event then requests the entry again.
            if (score != -1 && score < lb[0].Score)
            {
                CysaTra.Leaderboards.Rankings.SubmitScoreForBoard(board + 30, score);
                return;
            }
            button_leaderboards.gameObject.SetActive(true);
            rankText.text = lb[0].Rank + "/" + lb[0].TotalEntryCount;
        }
        else
        {
            // Personal score must be sent
            if (score != -1)
            {
                if(!m_sendOnlyOnce)
                {
                    CysaTra.Leaderboards.Rankings.SubmitScoreForBoard(board + 30, score);

                    m_sendOnlyOnce = true;
                }
                return;
            }

            // With no entry and no local score, the button is shown and the rank text keeps the
            // '---/---' set by Refresh.
            button_leaderboards.gameObject.SetActive(true);
        }
        }, "UIScorePanel_LeaderboardReception");
    }
	
    public void Show(bool yes)
    {
        // Subscribing only while shown keeps replies from updating a hidden panel.
        if (yes)
        {
            CysaTra.Leaderboards.Rankings.OnReceivedLeaderboardEvent += Rankings_OnReceivedLeaderboardEvent;
        }
        else
        {
            m_sendOnlyOnce = false;
            CysaTra.Leaderboards.Rankings.OnReceivedLeaderboardEvent -= Rankings_OnReceivedLeaderboardEvent;
        }

        gameObject.SetActive(yes);
    }

    public bool IsActive { get { return gameObject.activeInHierarchy; } }

	// Update is called once per frame
	void Update () 
    {
        // The Select button is ignored while the panel is hidden or while another panel waits for
        // confirmation.
        if (!IsActive ||  HUD.WaitingConfirmation)
            return;
        if (CysaTra.Inputs.InputGamePadMgr.GetButtonDown(CysaTra.Inputs.InputGamepadButton.Select))
            Action_Leaderboard();
	}

    public void Action_Leaderboard()
    {
        if (!button_leaderboards.gameObject.activeInHierarchy)
            return;

        // BoardID is set after the leaderboard panel is toggled, and the sound plays whether or
        // not the service is available.
        if (CysaTra.Main.Core.LiveServiceAvailables(false, true))
        {
            UILeaderboard.Instance.SwitchActive();
            UILeaderboard.Instance.BoardID = board;
        }
        else
        {
            GameData.SpawnLiveServiceError();
        }
        AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_panelAppear, 5);
    }

    public Medal Refresh(LevelMetaData lmd, GameMode mode, bool showWorld = true)
    {
        // The button stays hidden until a reply or FakeLeaderboardReception shows it, and
        // Action_Leaderboard does nothing until then.
        button_leaderboards.gameObject.SetActive(false);

        LevelData ld = data.GetLevelData(lmd.SceneName);

        float scorePB = ld.GetPersonalBest(mode);

        rankText.text = "---/---";
        if (mode == GameMode.TimeAttack)
        {
            board = GameData.Instance.GetLevelNumber(lmd);
            // A time-attack best under 50 is treated as invalid: the shown value becomes
            // float.MaxValue and this level's bests for the mode are invalidated.
            if (scorePB < 50)
            {
                scorePB = float.MaxValue;
                ld.UnvalidatePersonnalBests(mode);
            }
        }
        else
        {
            // Other modes use boards from 22 up, at the enum value minus one. For example, a mode
            // with value 2 uses board 23 and is requested as 53. A best under 1800 invalidates all
            // of the player's bests for that mode.
            board = 22 + (int)mode - 1;
            if (scorePB < 1800)
            {
                scorePB = float.MaxValue;
                data.CurrentPlayerData.UnvalidateAllPersonnalBests(mode);
            }
        }

        // Seconds become whole milliseconds, so 83.4567 becomes 83456. A missing or zero best
        // gives -1, which the reply handler never submits.
        score = (scorePB != float.MaxValue && scorePB != 0) ? (int)(scorePB * 1000) : -1;
        
        if (showWorld)
            CysaTra.Leaderboards.Rankings.RequestOwnScoreForBoard(board + 30);
        else
            FakeLeaderboardReception();

        Medal matchingMedal = lmd.GetMatchingMedal(scorePB);

        // Outside the hub, if the medal differs from the one InitialPB earned, the old medal's
        // sprite is stored in Hub.OldMedal.
        if(!Hub.IsLoaded )
        {
            Medal oldMedal = lmd.GetMatchingMedal(InitialPB);
            if (matchingMedal != oldMedal)
                Hub.OldMedal = data.GetMedalSprite(oldMedal,mode != GameMode.TimeAttack);
        }

        personalBestText.text = GameData.FloatTimeToString(scorePB);

        for (int i = 0; i < medalTexts.Length; i++)
        {
            Medal m = (Medal)(i + 1);

            // Slot i stands for medal value i + 1: earned slots get that medal's sprite and the
            // rest get the empty one. The mode chooses between the two sprite sets.
            medalImages[i].sprite = matchingMedal >= m ? data.GetMedalSprite(m,mode != GameMode.TimeAttack) : data.GetMedalSprite(Medal.None, mode != GameMode.TimeAttack);
            medalTexts[i].color = data.GetMedalColor(m);
            // The last slot is the Dev medal: its time, text, image and the record particles
            // appear only when Dev is earned, and exclam is always hidden.
            if (i < medalTexts.Length - 1)
                medalTexts[i].text = lmd.GetMedalTime(m);
            else if(i == medalTexts.Length - 1)
            {
                if(matchingMedal == Medal.Dev)
                    medalTexts[i].text = lmd.GetMedalTime(m);
                medalTexts[i].gameObject.SetActive(matchingMedal == Medal.Dev);
                medalImages[i].gameObject.SetActive(matchingMedal == Medal.Dev);
                exclam.SetActive(false);
                recordParticles.SetActive(matchingMedal == Medal.Dev);
            }
        }

        return matchingMedal;
    }
}
