/*
 * End-of-run results panel, built on UIPanelDescriptor and reachable through the static Instance.
 * SetValues fills in the level, mode, time and delta, and records whether the run finished. The
 * action buttons all do nothing while a save is pending; otherwise they hand a ConfirmationAction
 * to UIConfirmation, and the one chosen depends on the mode, the progress made and that finished
 * flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEndRunPanel : UIPanelDescriptor
{
    public static UIEndRunPanel Instance;

    public Button defaultButtonEndRun;


    [Header("Texts")]
    public Text timeText;
    public Text timeDeltaText;
    public GameObject newRecord;

    public Text modeText;
    public Text levelNameText;

	private bool runFinished;

    protected override void Awake()
    {
        // Instance is set before base.Awake runs.
        Instance = this;

        base.Awake();

		// When the finish line is active, the end-run button replaces the panel's default button,
		// set here after base.Awake.
		if(ChronoHUD.MustActivateFinishLine)
		{
	        defaultButton = defaultButtonEndRun;
		}
    }

    public void SetValues(string levelName, string mode, string time, string deltaTxt, float delta, bool showMedals)
    {
        levelNameText.text = levelName;
        modeText.text = mode;

        timeText.text = time;
		// The red colour appears only when time is exactly the string "INVALID RUN".
		timeText.color = time == "INVALID RUN" ? Color.red : Color.white;

        timeDeltaText.text = deltaTxt;
		// A delta of zero is shown in red, yet it still counts as a new record below when the run
		// finished.
		timeDeltaText.color = delta < 0 ? Color.green : Color.red;

		// Action_NewRun later reads this to choose between RunAgain and RunAgain_InLevel.
		runFinished = showMedals;
        newRecord.SetActive(delta <= 0 && runFinished);

		// This method only disables the delta text and never enables it again.
		if(GameData.Instance.CurrentPlayerData.Options.hideSplits)
		{
			timeDeltaText.enabled = false;
		}
    }
	
	
	// on rajoute des verifications : on ne valide plus le choix s'il est en cours de sauvegarde
	public void Action_Continue()
	{
		if(GameManager.Instance.waitingToSaveGame)
		{
			return;
		}

        Exit.Instance.ExitLevel();
	}
	
	public void Action_ReplayLevel()
	{
		if(GameManager.Instance.waitingToSaveGame)
		{
			return;
		}

		// The full-case replay is asked for only in SpeedrunFull, without a full score, before the
		// first level is finished.
		if(GameManager.Mode == GameMode.SpeedrunFull && !VictimeManager.Instance.FullScore && !Hub.IsFirstLevelFinished)
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.ReplayLevelRun_FullCase);
		}
		else
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.ReplayLevelRun);
		}
	}
	
	public void Action_StopRunning()
	{
		if(GameManager.Instance.waitingToSaveGame)
		{
			return;
		}

		UIConfirmation.Instance.Ask(ConfirmationAction.CancelRun);
	}
	
	public void Action_NewRun()
	{
		if(GameManager.Instance.waitingToSaveGame)
		{
			return;
		}

		// In TimeAttack a new run is a replay of the current level.
		if(GameManager.Mode == GameMode.TimeAttack)
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.ReplayLevelRun);
		}
		else
		{
			UIConfirmation.Instance.Ask(runFinished ? ConfirmationAction.RunAgain : ConfirmationAction.RunAgain_InLevel);
		}
	}

	public void Action_InkorpHall()
	{
		if(GameManager.Instance.waitingToSaveGame)
		{
			return;
		}

        UIConfirmation.Instance.Ask(ConfirmationAction.ExitToHub_RunFinished);
    }
}
