using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CysaTra.Inputs;
using CysaTra.Main;



/// <summary>
/// Pause menu layer: toggles the game's pause state and opens confirmation, options, leaderboard
/// and level selection screens from its buttons.
/// </summary>
public class PauseHUD : HUDLayer
{
	public Renderer cheatTips;
	public Renderer cheatTipsDemo;

	private const string ButtonName_Resume = "Button_Resume";
	private const string ButtonName_Options = "Button_Options";
	private const string ButtonName_RestartLevel = "Button_RestartLevel";
	private const string ButtonName_InkorpHall = "Button_InkorpHall";
	private const string ButtonName_StopRunning = "Button_StopRunning";
	private const string ButtonName_TitleScreen = "Button_TitleScreen";
	private const string ButtonName_NewRun = "Button_NewRun";
	private const string ButtonName_ExitGame = "Button_ExitGame";
	private const string ButtonName_Leaderboard = "Button_Leaderboard";
	private const string ButtonName_LevelSelection = "Button_LevelSelection";

	#region Accessors
	public UIPanelDescriptor panel
	{
		get;
		set;
	}
	#endregion



	private bool canEnterWithKeyboardReturn = true; // Empêche que le joueur ne puisse pas appuyer sur entrée dans le menu, quitter le menu et reppuyer sur entrée

	#region Unity methods
	private void Awake() 
	{
		cheatTips.enabled = false;
		cheatTipsDemo.enabled = false;
	}
	
	protected override void Start() 
	{
		base.Start();

		panel.parentObject = gameObject;

		// Which buttons exist is decided once here from hub state and game mode; changing mode or
		// loading state later does not re-evaluate these.
		panel.GetButton(ButtonName_RestartLevel).gameObject.SetActive(!Hub.IsLoaded && GameManager.Mode != GameMode.TimeAttack);
		panel.GetButton(ButtonName_InkorpHall).gameObject.SetActive(!Hub.IsLoaded && GameManager.Mode != GameMode.TimeAttack && GameManager.Mode != GameMode.SpeedrunSelfish && Hub.IsFirstLevelFinished);
		panel.GetButton(ButtonName_StopRunning).gameObject.SetActive(GameManager.Mode != GameMode.Standard && (!Hub.IsLoaded || GameManager.Mode != GameMode.TimeAttack));
		// The "<= GameMode.TimeAttack" tests depend on the declared order of the GameMode enum;
		// reordering its members changes which buttons appear.
		panel.GetButton(ButtonName_TitleScreen).gameObject.SetActive(Hub.IsLoaded && GameManager.Mode <= GameMode.TimeAttack);
		panel.GetButton(ButtonName_NewRun).gameObject.SetActive(GameManager.Mode != GameMode.Standard && (!Hub.IsLoaded || GameManager.Mode != GameMode.TimeAttack));
		panel.GetButton(ButtonName_Leaderboard).gameObject.SetActive(Hub.IsLoaded && GameManager.Mode <= GameMode.TimeAttack);
		panel.GetButton(ButtonName_LevelSelection).gameObject.SetActive(Hub.IsLoaded && GameManager.Mode <= GameMode.TimeAttack);
		// Exit is offered in the hub for the lower modes, or anywhere while the player has no
		// progression yet.
		panel.GetButton(ButtonName_ExitGame).gameObject.SetActive((Hub.IsLoaded && GameManager.Mode <= GameMode.TimeAttack)  ||  GameData.Instance.CurrentPlayerData.ActualProgression == GameProgression.None );

		// The layer starts hidden; it only appears through SwitchPause or the Update check below.
		Show(false);
	}
	#endregion




	#region HUDLayer methods
	/// <summary>
	/// Appelée lorsqu'on veut appeler ou masquer un HUD
	/// </summary>
	public override void Show(bool yes)
	{
		base.Show(yes);
		panel.Show(yes);

		// Focus moves to Resume on every Show call, hiding included.
		DefaultFocus();
	}

	private void Update()
	{
		// Tant qu'une confirmation est demandée, on bloque l'input
		if(HUD.WaitingConfirmation)
		{
			return;
		}



		// on fait apparaître le panel dans le cas où cette méthode est appelée depuis un autre script
		if(GameActor.GM.Paused && !panel.IsActive) // pas besoin de Show(false) parce qu'on le fait dans le SwitchPause
		{
			panel.Show(true);
		}



		// Si le jeu n'est pas pausé et que l'input du menu est verrouillé, on ne checke pas l'input
		if(!GameActor.GM.Paused && GUI.IngameMenuInputLocked)
		{
			return;
		}



		// Si on appuie sur Pause ou sur Escape
		if(InputGamePadMgr.GetButtonDown(InputGamepadButton.Start) && (!Input.GetKeyDown(KeyCode.Return) || canEnterWithKeyboardReturn) ||	Input.GetKeyDown(KeyCode.Escape)) 
		{
			// On n'appelle pas le pause si l'UI est verrouillée
			if(!GameData.IsTRCUILocked)
			{
				SwitchPause();
				
				// Cleared after every toggle and set again below only once the game is unpaused,
				// on a later frame.
				canEnterWithKeyboardReturn = false;

				if(!GameActor.GM.Paused)
				{
					AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClick);
				}
			}
		}



		if(!GameActor.GM.Paused && !canEnterWithKeyboardReturn) // Petit hack permettant que si on appuie sur entrée pour quitter le menu, on ne le rappuie pas au-dessus
		{
			canEnterWithKeyboardReturn = true;
		}



		// ---------------------------------------------------------------------------------------------------------------------
		// Disable other methods except Pause if Hud is not active
		if(!IsActive)
		{
			return;
		}
		
		// Disable other methods except Pause if a level is loaded or in a chrono mode
		if(!Hub.IsLoaded || ChronoHUD.IsInAChronoMode)
		{
			return;
		}
		// ---------------------------------------------------------------------------------------------------------------------


	}
	
	
	
	private void RefreshInputPosition()
	{

	}

	/// <summary>
	/// Pause state, menu input lock, HUD visibility, HUD pause and cursor visibility all follow the
	/// same flag, so they have to be changed together here.
	/// </summary>
	private void SwitchPause()
	{
		GameActor.GM.Paused = !GameActor.GM.Paused;
		GUI.IngameMenuInputLocked = GameActor.GM.Paused;
		
		Show(GameActor.GM.Paused);

		HUD.Instance.Pause(GameActor.GM.Paused);

        // ON PEUT DONNER LA SOURIS ICI, COMME ÇA ELLE EST ENVOYÉE LORSQU'ON L'UTILISE AU MENU PRINCIPAL
        Cursor.visible = GameActor.GM.Paused || UIScorePanel.Instance.IsActive;
        
		
		if(GameActor.GM.Paused)
		{
			AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_panelAppear,5);
		}
	}

    // POUR LE MOMENT, J'UTILISE JUSTE LE PREMIER BOUTON ('REPRENDRE')
    public void DefaultFocus()
    {
		// Does nothing when the input module or the Resume button is missing.
		if(UIEOEInputModule.instance != null &&  panel.GetButton(ButtonName_Resume) != null)
		{
	        UIEOEInputModule.instance.SetKeyboardFocus(panel.GetButton(ButtonName_Resume).gameObject);
	        UIEOEInputModule.instance.SetFocus(panel.GetButton(ButtonName_Resume).gameObject);

            // on peut aussi changer la selection
            panel.GetButton(ButtonName_Resume).Select();
		}
    }
	#endregion
	
	
	
	#region Actions
	public void Action_Resume()
	{
		// Set before unpausing so that the button press does not also make the player jump.
		PlayerController.Instance.FreezeJump = true; // empêche que le joueur saute d'un coup et qu'il touche le sol immédiatement
		
		SwitchPause();	
	}
	
	public void Action_Options()
	{
		UIOptions.Instance.SwitchActive();
		// Each action below hides the panel but leaves the game paused; the opened screen or
		// confirmation takes over.
		panel.Show(false);
	}
	
	
	public void Action_RestartLevel()
	{
		// Standard
		if(GameManager.Mode == GameMode.Standard)
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.RestartLevel);
		}
		// Level Run
		else
		{
			// On reset en plus le niveau courant pour la première mission
			if(!Hub.IsFirstLevelFinished)
			{
				UIConfirmation.Instance.Ask(ConfirmationAction.ReplayLevelRun_FullCase);
			}
			else
			{
				UIConfirmation.Instance.Ask(ConfirmationAction.ReplayLevelRun);
			}
		}	

		panel.Show(false);
	}
	
	public void Action_RestartRun()
	{

		if(GameManager.Mode == GameMode.TimeAttack)
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.RestartLevelRun);
		}
		else
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.RunAgain_InLevel);
		}

		panel.Show(false);
	}
	
	public void Action_InkorpHall()
	{
        // si on est en ChronoHUD et en TimeAttack, on affiche le message spécifique
		if(ChronoHUD.IsInAChronoMode && GameManager.Mode == GameMode.TimeAttack)
		{
            UIConfirmation.Instance.Ask(ConfirmationAction.CancelRun);
            return;
		}

	    UIConfirmation.Instance.Ask(ConfirmationAction.ExitToHub);

        panel.Show(false);
	}
	
	public void Action_StopRunning()
	{
        UIConfirmation.Instance.Ask(ConfirmationAction.CancelRun);
		panel.Show(false);
	}

	public void Action_Leaderboard()
	{
		// Without live services an error is spawned and the pause panel stays open.
		if(!Core.LiveServiceAvailables(false, true))
		{
            GameData.SpawnLiveServiceError();

			return;
		}

		UILeaderboard.Instance.SwitchActive();
		// BoardID is set after SwitchActive, so anything run during activation still sees the
		// previous board.
		UILeaderboard.Instance.BoardID = 1;
		panel.Show(false);
	}

	public void Action_LevelSelection()
	{
		UILevelSelection.Instance.SwitchActive();
		panel.Show(false);
	}
	
	public void Action_TitleScreen()
	{
		UIConfirmation.Instance.Ask(ConfirmationAction.ExitToTitle);
		panel.Show(false);
	}
	
	public void Action_ExitGame()
	{
		// The conditions here mirror the Exit button visibility in Start and pick the confirmation
		// message to show.
		if(Hub.IsLoaded && GameManager.Mode <= GameMode.TimeAttack)
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.ExitGame);
		}
		// In a level, and mode is Standard
		else if(!Hub.IsLoaded  &&  GameManager.Mode == GameMode.Standard)
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.ExitGame_InLevel);
		}
		// Otherwise
		else
		{
			UIConfirmation.Instance.Ask(ConfirmationAction.ExitGame_InLevelChrono);
		}

		panel.Show(false);
	}
	#endregion
}
