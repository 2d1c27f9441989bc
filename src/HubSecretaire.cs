/*
 * Hub secretaire that answers each trigger with a speech bubble, an animation and a sound.
 * OnGenericTriggerEnter restarts CoroutineDisplayBuble, which picks a line by mode and state: a
 * fixed first line, anger after rapid repeated triggers, completion or mode hints in Standard,
 * leaderboard lines in TimeAttack and speedrun lines otherwise. A separate endless coroutine
 * requests a leaderboard, waits for Rankings_OnReceivedLeaderboardEvent to fill ranks, and leaves
 * one formatted line in textFromLeaderboard for the next TimeAttack bubble to consume. Once C_Boss
 * is finished, the desk sprite stays but the animator and the other sprites are switched off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CysaTra.Leaderboards;
using CysaTra.Main;
using System.Collections.Generic;

public class HubSecretaire : GameActor
{
    [Header("Buble")]
    public Animator buble;
    public Text bubleText;
    [Header("Buble Texts")]
    public LocalizedString[] standardStrings;
    public LocalizedString[] timeAttackStrings;
    public LocalizedString[] speedrunStrings;

    [Header("Sounds")]
    public SoundEffect soundLoop;
    public SoundEffect soundTalks;
    public SoundEffect soundPoop;
    public SoundEffect soundAngry;

    [Header("End game")]
    public SpriteRenderer replacement;
    public SpriteRenderer vacations;

    private Animator animator;
    private AudioSource audioSource, audioSource_loop;

    public static HubSecretaire Instance { get; private set; }

    public float bubleDuration = 10f;
    private bool gameFinished;
    private bool canDisplayBuble = true;
    private bool firstSentence = true;
    /// <summary>
    /// Triggers counted since the last quiet spell of 2 s; past 30, the next bubble turns angry.
    /// </summary>
    private int bubbleCountForAngry;
    /// <summary>
    /// Seconds since the last trigger; Update clears bubbleCountForAngry after 2 s and anger after
    /// 10 s.
    /// </summary>
    private float elapsedTime;
    private Coroutine displayBuble;
    private bool angry;
    /// <summary>
    /// level steps through 1..LevelCount for time-attack boards, and quote selects which of three
    /// leaderboard lines to build.
    /// </summary>
    private int level = 1, quote;
    /// <summary>
    /// Holds one pending leaderboard line, with empty meaning none; the request coroutine will not
    /// start a new request until the bubble consumes it.
    /// </summary>
    private string textFromLeaderboard = string.Empty;

    /// <summary>
    /// Set to null before each request and filled by the leaderboard callback; the request
    /// coroutine polls for a non-null value.
    /// </summary>
    List<UserLeaderboardRank> ranks;

    public override void ResetActor()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Rankings.OnReceivedLeaderboardEvent -= this.Rankings_OnReceivedLeaderboardEvent;
    }

    void Awake()
    {
        Instance = this;

        // The handler is subscribed in Awake and removed in OnDestroy so the static event does not
        // keep calling a destroyed secretaire.
        Rankings.OnReceivedLeaderboardEvent += this.Rankings_OnReceivedLeaderboardEvent;
    }

    public int Completion { get; private set; }

	protected override void Start()
    {
        base.Start();

        animator = GetComponent<Animator>();
        audioSource = gameObject.AddComponent<AudioSource>();

        StartCoroutine(CoroutineSetTextFromLeaderboard());

        Completion = GD.GetCompletion();
        
        // Checks ActualState, not State, of C_Boss. Until it is Finished, a looping sound plays
        // and the end-game sprites stay hidden.
        if (GD.GetLevelData("C_Boss").ActualState != HubDoorState.Finished)
        {
            audioSource_loop = gameObject.AddComponent<AudioSource>();
            soundLoop.ForceSetup(audioSource_loop, -1);

            replacement.enabled = false;
            vacations.enabled = false;
        }
        else
        {
            gameFinished = true;
            animator.enabled = false;
            
            // In the end game every child sprite except the one named GoomSecretaire_bureau is
            // hidden, and gameFinished later stops the Detect and Idle crossfades.
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer renderer in renderers)
            {
                if (renderer.name == "GoomSecretaire_bureau")
                    continue;

                renderer.enabled = false;
            }
        }
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime > 2)
        {
            bubbleCountForAngry = 0;
        }

        if (elapsedTime > 10)
        {
            angry = false;
        }
    }

    public override void OnGenericTriggerEnter()
    {
        // Every trigger counts toward anger and resets the quiet timer, even while the previous
        // bubble still blocks new ones. Example: 31 triggers, each within 2 s of the last, make
        // the next bubble shown an angry one.
        bubbleCountForAngry++;
        elapsedTime = 0;
        
        if (!canDisplayBuble)
            return;

        // A running bubble is stopped, so its close step never runs; for a "..." or angry bubble
        // the animator is crossfaded back to Idle here instead.
        if (displayBuble != null)
        {
            StopCoroutine(displayBuble);

            if (bubleText.text == "..." || angry)
            {
                animator.CrossFadeInFixedTime("Idle", 0.2f);
            }
        }
        
        displayBuble = StartCoroutine(CoroutineDisplayBuble());
    }

    IEnumerator CoroutineDisplayBuble()
    {
        canDisplayBuble = false;

        // Precedence: the first line ever shown, then the silent "..." while angry, then turning
        // angry past 30 triggers, then the line for the current mode.
        if (firstSentence)
        {
            bubleText.text = standardStrings[5].GetString();

            firstSentence = false;
        }
        else if (angry)
        {
            bubleText.text = "...";
        }
        else if (bubbleCountForAngry > 30)
        {
            angry = true;

            bubleText.text = standardStrings[8].GetString();
        }
        else if (GameManager.Mode == GameMode.Standard)
        {
            SetStandardBubbleText();
        }
        else if (GameManager.Mode == GameMode.TimeAttack)
        {
            if (textFromLeaderboard != string.Empty)
            {
                bubleText.text = textFromLeaderboard;
                textFromLeaderboard = string.Empty;
            }
            else
            {
                int i = UnityEngine.Random.Range(1, 5);
                bubleText.text = standardStrings[7].GetString().Replace("|", "" + GD.HUDData.ModeStrings[i].GetString());
            }
        }
        else
        {
            // rand is 0 or 1, so each of the two speedrun lines has even odds.
            int rand = UnityEngine.Random.Range(0, 2);

            if (rand == 1)
            {
                bubleText.text = speedrunStrings[1].GetString();
            }
            else
            {
                bubleText.text = speedrunStrings[0].GetString();
            }
        }

        if (buble)
        {
            buble.Play("Open");
        }

        // A talking bubble plays Detect (unless the game is finished) and then, after 0.2 s, a
        // voice; the "..." bubble plays only soundPoop.
        if (bubleText.text != "...")
        {
            if (!gameFinished)
            {
                animator.CrossFadeInFixedTime("Detect", 0.2f);
            }
            
            yield return new WaitForSeconds(0.2f);

            if (angry)
            {
                soundAngry.ForceSetup(audioSource);
            }
            else
            {
                PlaySoundTalk();
            }   
        }
        else
        {
            soundPoop.ForceSetup(audioSource);
        }

        yield return new WaitForSeconds(1f);

        // New triggers can replace the bubble from one second after its sound. Otherwise it closes
        // bubleDuration - 1 s later, so a talking bubble lasts bubleDuration + 0.2 s (10.2 s by
        // default) and "..." lasts bubleDuration.
        canDisplayBuble = true;
        
        yield return new WaitForSeconds(bubleDuration - 1f);

        if (!gameFinished && bubleText.text != "...")
        {
            animator.CrossFadeInFixedTime("Idle", 0.2f);
        }

        if (buble)
        {
            buble.Play("Close");
            // Closing the bubble also hides the mouse cursor.
            Cursor.visible = false;
        }

        displayBuble = null;
    }

    public void PlaySoundTalk()
    {
        soundTalks.ForceSetup(audioSource);
    }

    void SetStandardBubbleText()
    {
        int i = UnityEngine.Random.Range(0, 7);

        if (i == 1)
        {
            bubleText.text = standardStrings[4].GetString();
        }
        else if(i == 2 || i == 5)
        {
            bubleText.text = standardStrings[5].GetString();
        }
        else if (i == 3 || i == 0 || i == 6)
        {
            if (Completion >= 100)
            {
                bubleText.text = standardStrings[6].GetString();
                return;
            }

            bubleText.text = standardStrings[0].GetString().Replace("|", "" + Completion);
        }
        else if (i >= 4 )
        {
            int j = UnityEngine.Random.Range(1, 5);
            bubleText.text = standardStrings[7].GetString().Replace("|", "" + GD.HUDData.ModeStrings[j].GetString());
        }
    }

    /// <summary>
    /// Each pass waits until the last line has been consumed and no HUD confirmation is pending,
    /// requests one board, builds a line, and starts a new pass after 0.5 s. If the board comes
    /// back empty, or its leader is the player, no line is set and the next pass starts without
    /// further waiting.
    /// </summary>
    IEnumerator CoroutineSetTextFromLeaderboard()
    {
        // wait free to request leaderboard
        while (textFromLeaderboard != string.Empty || HUD.WaitingConfirmation)
        {
            yield return null;
        }

        ranks = null;

        // One pass in four uses speedrun boards. quote advances by one and wraps after 2 (0 own
        // rank, 1 friends' leader, 2 global leader). The board id is 22 + (mode - 1) + 30, so
        // modes 2 to 4 give boards 53 to 55.
        bool speedrun = UnityEngine.Random.Range(0, 4) == 0;

        if (speedrun)
        {
            quote++;
            
            if (quote > 2)
            {
                quote = 0;
            }

            if (quote == 0)
            {
                int mode = UnityEngine.Random.Range(2, 5);

                Rankings.RequestOwnScoreForBoard(22 + (mode - 1) + 30);

                while (ranks == null)
                    yield return null;

                if (ranks.Count > 0)
                {
                    // The localized line must split on '|' into at least three parts; the mode
                    // name and the '#'-prefixed rank go between them.
                    string[] strings = standardStrings[1].GetString().Split('|');

                    textFromLeaderboard = strings[0] + GD.HUDData.ModeStrings[mode].GetString() + strings[1] + "#"
                        + ranks[0].Rank + strings[2];
                }
            }
            else if (quote == 1)
            {
                int mode = UnityEngine.Random.Range(2, 5);

                Rankings.RequestLeaderboard(22 + (mode - 1) + 30, 0, 1, LeaderboardFilter.FriendsOnly);

                while (ranks == null)
                    yield return null;

                if (ranks.Count > 0 && !ranks[0].User.IsSelf())
                {
                    string[] strings = standardStrings[2].GetString().Split('|');

                    // The name arrives through a callback, so textFromLeaderboard may be set after
                    // this pass has moved on; the wait at the top of the next pass then holds
                    // until that line is shown.
                    Core.GetFriendlyNameForUser(ranks[0].User, (name) => {
                        textFromLeaderboard = strings[0] + name + strings[1] + GD.HUDData.ModeStrings[mode].GetString() + strings[2];
                    });
                }
            }
            else
            {
                int mode = UnityEngine.Random.Range(2, 5);
                Rankings.RequestLeaderboard(22 + (mode - 1) + 30, 0, 1, LeaderboardFilter.Global);

                while (ranks == null)
                    yield return null;

                if (ranks.Count > 0)
                {
                    string[] strings = standardStrings[3].GetString().Split('|');

                    Core.GetFriendlyNameForUser(ranks[0].User, (name) => {
                        textFromLeaderboard = name + strings[1] + GD.HUDData.ModeStrings[mode].GetString() + strings[2];
                    });
                }
            }
        }
        else
        {
            // Time-attack passes step level through 1..LevelCount, wrapping back to 1, and use
            // board level + 30, so level 2 uses board 32; quote is drawn at random from 0 to 2.
            level++;

            if (level > LevelData.LevelCount)
            {
                level = 1;
            }

            quote = UnityEngine.Random.Range(0, 3);

            if (quote == 0)
            {
                Rankings.RequestOwnScoreForBoard(level + 30);

                while (ranks == null)
                    yield return null;

                if (ranks.Count > 0)
                {
                    string[] strings = timeAttackStrings[0].GetString().Split('|');

                    // GD.LevelMetaDataList is indexed from zero, hence level - 1.
                    textFromLeaderboard = strings[0] + GD.HUDData.locaStr_level.GetString() +" " + level + "/" + LevelData.LevelCount + " - " + GD.LevelMetaDataList[level-1].LevelName.GetString() + strings[1] + "#"
                        + ranks[0].Rank + strings[2];
                }
            }
            else if (quote == 1)
            {
                Rankings.RequestLeaderboard(level + 30, 0, 1, LeaderboardFilter.FriendsOnly);

                while (ranks == null)
                    yield return null;

                if (ranks.Count > 0 && !ranks[0].User.IsSelf())
                {
                    string[] strings = timeAttackStrings[1].GetString().Split('|');

                    Core.GetFriendlyNameForUser(ranks[0].User, (name) => {
                        textFromLeaderboard = strings[0] + name + strings[1] + GD.HUDData.locaStr_level.GetString() + " " + level + "/" + LevelData.LevelCount + " - " + GD.LevelMetaDataList[level - 1].LevelName.GetString() + strings[2];
                    });
                }
            }
            else
            {
                Rankings.RequestLeaderboard(level + 30, 0, 1, LeaderboardFilter.Global);

                while (ranks == null)
                    yield return null;

                if (ranks.Count > 0)
                {
                    string[] strings = timeAttackStrings[2].GetString().Split('|');

                    Core.GetFriendlyNameForUser(ranks[0].User, (name) => {
                        textFromLeaderboard = name + strings[1] + GD.HUDData.locaStr_level.GetString() + " " + level + "/" + LevelData.LevelCount + " - " + GD.LevelMetaDataList[level - 1].LevelName.GetString() + strings[2];
                    });
                }
            }
        }

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(CoroutineSetTextFromLeaderboard());
    }

    /// <summary>
    /// Results are applied in a queued task rather than here. While HUD.WaitingConfirmation is true
    /// the result is dropped, which leaves ranks null so the polling loop keeps waiting.
    /// </summary>
    private void Rankings_OnReceivedLeaderboardEvent(LeaderboardResultType resultType, List<UserLeaderboardRank> _ranks)
    {
        GameData.QueueTask(() =>
        {
            if (HUD.WaitingConfirmation) // error maybe
            {
                return;
            }

            this.ranks = _ranks;
        }, "HubSecretaire_WaitingForLeaderboard");
    }
}
