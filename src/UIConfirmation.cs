/*
 * Single yes/no confirmation dialog reached through the static Instance. Ask activates it, which
 * raises HUD.WaitingConfirmation and selects the default button. It then stores the requested
 * action and fills the message. Action_YES carries out the stored action, mostly through
 * HUD.LoadSceneWithRitual, and Action_NO hides the dialog and clears the waiting flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UIConfirmation : GameActor
{
	public static UIConfirmation Instance;

	public Text messageText;
	
	public LocalizedString Str_RestartLevel;
	public LocalizedString Str_RestartLevelRun;
	public LocalizedString Str_ReplayLevelRun;
	
	public LocalizedString Str_CancelRun;
	public LocalizedString Str_RunAgain;
    public LocalizedString Str_RunAgain_InLevel;

	public LocalizedString Str_ExitToHub;
	public LocalizedString Str_ExitToHub_RunFinished;
	public LocalizedString Str_ExitToTitle;
	public LocalizedString Str_ExitGame;
	public LocalizedString Str_ExitGame_InLevel;
	public LocalizedString Str_ExitGame_InLevelChrono;

	public GameObject defaultButton;

	/// <summary>
	/// Set by Ask and read by Action_YES, so Ask must have been called before YES is pressed.
	/// </summary>
	private ConfirmationAction forAction;

	/// <summary>
	/// OnDisable clears this flag, so each time the dialog opens, Update reselects defaultButton
	/// once on its first frame, in addition to the selection made in OnEnable.
	/// </summary>
	private bool defaultSelectionMade;


	#region Unity methods
	void Awake()
	{
		// The instance registers itself and then hides itself, and only Ask activates it again.
		Instance = this;
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		defaultSelectionMade = false;
	}

	void Update ()
	{
		if(!defaultSelectionMade)
		{
			HUD.Instance.SetUISelectedObject(defaultButton);
			defaultSelectionMade = true;
		}
    }
	#endregion

	public override void ResetActor()
	{
	}

	#region Actions
	public void Action_YES()
	{	
		switch(forAction)
		{
		case ConfirmationAction.CancelRun:
		case ConfirmationAction.ExitToHub_RunFinished: // speedrun : no need to check if Speedrun is finished, because End Run panel is launched, 
													    // and we will stop all speedruns and save scores, when pressing on Continue button
			if(GameManager.Mode != GameMode.TimeAttack)
			{
				// TimeAttack runs skip EndSpeedrun but still go through the same scene load as the
				// other modes.
				Hub.EndSpeedrun();
			}

			HUD.Instance.LoadSceneWithRitual(-1);
			break;
			
		case ConfirmationAction.ExitToHub:
			HUD.Instance.LoadSceneWithRitual(-1);
			break;
			
		case ConfirmationAction.ExitToTitle:
			HUD.Instance.LoadSceneWithRitual(-2);
			break;
			
		case ConfirmationAction.RestartLevel:
		case ConfirmationAction.RestartLevelRun:
		case ConfirmationAction.ReplayLevelRun:
			HUD.SkipLevelIntro = true;
			// Reloads the active scene by its build index, with the intro skipped.
			HUD.Instance.LoadSceneWithRitual(SceneManager.GetActiveScene().buildIndex);
			break;

		case ConfirmationAction.ReplayLevelRun_FullCase:
			// patch spécial pour ne pas réinitialiser un niveau déjà débloqué.
			ChronoHUD.DontResetInFirstLevel = true;
			HUD.SkipLevelIntro = true;
			HUD.Instance.LoadSceneWithRitual(SceneManager.GetActiveScene().buildIndex);
			break;

		case ConfirmationAction.RunAgain:
			ChronoHUD.DontResetInFirstLevel = false; // on enlève le flag
			GameData.Instance.CurrentPlayerData.ReinitSpeedrunProgression();
			HUD.SkipLevelIntro = true;
			HUD.Instance.LoadSceneWithRitual(-3);
			break;

		// Does the same as RunAgain.
		case ConfirmationAction.RunAgain_InLevel:
			ChronoHUD.DontResetInFirstLevel = false; // on enlève le flag
			GameData.Instance.CurrentPlayerData.ReinitSpeedrunProgression();
			HUD.SkipLevelIntro = true;
			HUD.Instance.LoadSceneWithRitual(-3);
			break;

		case ConfirmationAction.ExitGame:
		case ConfirmationAction.ExitGame_InLevel:
		case ConfirmationAction.ExitGame_InLevelChrono:
			// -4 : quitter le jeu
			HUD.Instance.LoadSceneWithRitual(-4);
			break;
		}
	}
	
	/// <summary>
	/// Only this path hides the dialog and clears HUD.WaitingConfirmation; Action_YES changes
	/// neither.
	/// </summary>
	public void Action_NO()
	{
		gameObject.SetActive(false);
		HUD.WaitingConfirmation = false;
	}

	void OnEnable()
	{
		HUD.WaitingConfirmation = true;

		HUD.Instance.SetUISelectedObject(defaultButton);
	}

	public void Ask(ConfirmationAction _forAction)
	{
		// Activating first runs OnEnable, which sets HUD.WaitingConfirmation and the default
		// selection, before the action and message are stored.
		gameObject.SetActive(true);

        GM.AudioManager.PlayFX(GD.HUDData.sound_secretaire_confirmation,6);

		forAction = _forAction;

		switch(forAction)
		{
		case ConfirmationAction.CancelRun:
			// Every message gets a trailing newline. An action without a case here leaves the
			// previous text in place.
			messageText.text = Str_CancelRun.GetString() + "\n";
			break;
		
		case ConfirmationAction.ExitToHub:
			messageText.text = Str_ExitToHub.GetString() + "\n";
			break;

		case ConfirmationAction.ExitToHub_RunFinished:
			messageText.text = Str_ExitToHub_RunFinished.GetString() + "\n";
			break;

		case ConfirmationAction.ExitToTitle:
			messageText.text = Str_ExitToTitle.GetString() + "\n";
			break;

		case ConfirmationAction.RestartLevelRun:
			messageText.text = Str_RestartLevelRun.GetString() + "\n";
			break;

		case ConfirmationAction.ReplayLevelRun:
		case ConfirmationAction.ReplayLevelRun_FullCase:
			// In TimeAttack a replay reuses the Str_RunAgain wording, and any other mode uses
			// Str_ReplayLevelRun.
			if(GameManager.Mode == GameMode.TimeAttack)
			{
				// The localized string must contain a '|': "A|B" becomes "A", then the current
				// mode name, then "B".
				string[] parts = Str_RunAgain.GetString().Split(new char[] { '|' });
				// ModeStrings is indexed by the numeric value of GameManager.Mode, so its entries
				// must follow the enum order.
				messageText.text = parts[0] + GD.HUDData.ModeStrings[(int)GameManager.Mode].GetString() + parts[1] + "\n";
			}
			else
			{
				string[] parts = Str_ReplayLevelRun.GetString().Split(new char[] { '|' });
				messageText.text = parts[0] + GD.HUDData.ModeStrings[(int)GameManager.Mode].GetString() + parts[1] + "\n";
			}
			break;

		case ConfirmationAction.RestartLevel:
			messageText.text = Str_RestartLevel.GetString() + "\n";
			break;

		case ConfirmationAction.RunAgain:
			string[] str = Str_RunAgain.GetString().Split(new char[] {'|'});
			messageText.text = str[0] + GD.HUDData.ModeStrings[(int)GameManager.Mode].GetString() + str[1] + "\n";
			break;

        case ConfirmationAction.RunAgain_InLevel:
            string[] str2 = Str_RunAgain_InLevel.GetString().Split(new char[] {'|'});
            messageText.text = str2[0] + GD.HUDData.ModeStrings[(int)GameManager.Mode].GetString() + str2[1] + "\n";
            break;

		case ConfirmationAction.ExitGame:
			messageText.text = Str_ExitGame.GetString() + "\n";
			break;

		case ConfirmationAction.ExitGame_InLevel:
			messageText.text = Str_ExitGame_InLevel.GetString() + "\n";
			break;

		case ConfirmationAction.ExitGame_InLevelChrono:
			messageText.text = Str_ExitGame_InLevelChrono.GetString() + "\n";
			break;
		}
	}
	#endregion
}
