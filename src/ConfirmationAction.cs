/// <summary>
/// Actions that need confirmation, such as restarts, replays, run cancels and exits, several with
/// in-level or finished-run variants.
/// </summary>
public enum ConfirmationAction
{
	RestartLevel,
	RestartLevelRun,
	ReplayLevelRun,
	ReplayLevelRun_FullCase,
	CancelRun,
	RunAgain,
	ExitToHub,
	ExitToHub_RunFinished,
	ExitToTitle,
	ExitGame,
	ExitGame_InLevel,
	ExitGame_InLevelChrono,
	RunAgain_InLevel
}
