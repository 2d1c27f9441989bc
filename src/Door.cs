/*
 * A hub door leading to one level scene. On Start it reads the level's saved data, fills in its
 * title texts, LEDs, medal and lamp, and chooses one of three intro paths: returning the player to
 * the door after the level, flipping in a new medal, or running a camera-guided unlock sequence.
 * Update shows the action button, and starts the level's loading sequence when the standing,
 * grounded player presses Action inside the trigger. The static PlayerInFront records the door the
 * player is at and copies its center to HubHUD. The static UnlockingDoor stops the return sequence
 * from handing back control while an unlock is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using CysaTra.Inputs;

public class Door : GameActor {
	public static Door plFront;
	public static Door PlayerInFront {
		get { return plFront; }
		// Only a non-null door updates the HUD position, so clearing leaves the last position in
		// HubHUD.
		set {
			plFront = value;
			if (plFront)
				HubHUD.Instance.playerInFrontPosition = plFront.doorCenter;
		}
	}
	
	
	
	/// <summary>
	/// Durations in seconds, used as WaitForSeconds lengths in the coroutines below.
	/// </summary>
	public const float GiveBackControlDelay = 0.5f,
		NewMedalFlipDelay = 0.5f,
		UnlockFlipDelay = 0.5f,
		UnlockCamTravelDelay = 1;
	
	/// <summary>
	/// Camera offsets written to OverridenTargetOffset for the unlock, enter and exit sequences;
	/// each is reset to Vector3.zero when control returns.
	/// </summary>
	static public Vector3 UnlockCamOffset = new Vector3 (.01f, .01f, 40),
		EnterCamOffset = new Vector3 (.01f, 10, 20),
		ExitCamOffset = new Vector3 (.01f, 0.01f, 30);
	public LevelMetaData levelMetaData;
	public Vector3 doorCenter { get; set; }
	
	
	public SpriteRenderer[] leds;
	
	public SpriteRenderer medal, button;
	public GameObject newTxt;
	public TextMesh txt1, txt2;
	public GameObject chains;
	public Animator lamp;
	
	[Header("Panels offset")]
	public Vector3 offset_ScorePanel;
	
	[Header("Completion Reskin")]
	public SpriteRenderer[] toReskin;
	public ParticleSystem completeParticles;
	
	AudioSource audioSource;
	public static bool UnlockingDoor = false;
	/// <summary>
	/// canEnter blocks entry during the return sequence. exitingMenu swallows the Action press that
	/// closed a menu. playerInTrigger is set by the trigger callbacks.
	/// </summary>
	bool canEnter, exitingMenu, playerInTrigger;
	
	public HubDoorState State { get; private set; }
	
	/// <summary>
	/// A reset while the player stands at the door re-claims PlayerInFront, but clears
	/// playerInTrigger. The button stays hidden until the trigger is entered again.
	/// </summary>
	public override void ResetActor () {
		if (playerInTrigger) {
			PlayerInFront = this;
			playerInTrigger = false;
		}
	}
	
	void Awake () {
		// A door with no scene hides its button and disables itself, so Start and Update do not
		// run while it stays disabled.
		if (levelMetaData.SceneName == string.Empty) {
			button.enabled = false;
			enabled = false;
		}
			
		doorCenter = GetComponent<Collider>().bounds.center;
		audioSource = gameObject.AddComponent<AudioSource>();
	}
	
	/// <summary>
	/// Index 6 of RescuedSplashers gates the door in TimeAttack mode, and also picks the complete
	/// medal sprite in normal mode.
	/// </summary>
	bool GoldenSplasher { get { return levelData.RescuedSplashers[6]; }}
	public bool Locked { get { return State == HubDoorState.Locked || (GameManager.Mode == GameMode.TimeAttack && !GoldenSplasher); }}
	public LevelData levelData { get; private set; }
	protected override void Start () {
		base.Start();
		
		levelData = GD.GetLevelData(levelMetaData.SceneName);
		State = levelData.State;
		
		bool unlocking = Hub.UnlockingLevel == levelMetaData.SceneName;
		if (chains && !unlocking)
			chains.SetActive(false);
		
		txt1.gameObject.SetActive(false);
		
		// Korean shrinks only level 1's title, while Russian shrinks every door's title.
		if (LanguageMgr.GetLangEnum() == GameLanguages.Korean) {
			if (GD.GetLevelNumber(levelMetaData) == 1)
				txt2.characterSize = 0.17f;
		}
		else if (LanguageMgr.GetLangEnum() == GameLanguages.Russian)
			txt2.characterSize = 0.17f;
		
		// Unfinished levels hide their name. Locked or unlocking doors get a black txt1, which
		// CoroutineUnlockFlip later turns yellow.
		if (State != HubDoorState.Finished) {
			txt2.text = "???";
			if (State == HubDoorState.Locked || unlocking)
				txt1.color = Color.black;
		}
		else
			txt2.text = GD.GetLevelNumber(levelMetaData) + " - " + levelMetaData.LevelName.GetString();
		
		RefreshLeds();
		
		if (GameManager.Mode == GameMode.TimeAttack)
			ShowLeds(false);
		
		// The player is coming back from this door's level, unless SpeedrunVortex.Exiting is set.
		// With a pending old medal, the medal flip replaces the unlock, UpdateMedal and lamp setup
		// below.
		if (GD.CurrentLevelMetaData == levelMetaData && !SpeedrunVortex.Exiting) {
			StartCoroutine(Coroutine_TeleportPlayer());
			if (Hub.OldMedal) {
				StartCoroutine(CoroutineNewMedal());
				return;
			}
		}
		
		if (unlocking) {
			lamp.Play("Off");
			UnlockingDoor = true;
			StartCoroutine (CoroutineUnlockFlip());
		}
		else {
			UpdateMedal();
			lamp.Play(State == HubDoorState.Locked ? "Off" : "On");
		}
	}
	
	/// <summary>
	/// Locked doors keep their default LED sprites. Each LED mirrors one rescued flag, and every
	/// lit LED switches to the "all" sprite once all are rescued. Example: with 3 of 7 rescued,
	/// those three show Yes and the rest Off.
	/// </summary>
	void RefreshLeds () {
		if (State == HubDoorState.Locked) return;
		
		bool all = levelData.GetRescuedSplashersCount() == levelData.RescuedSplashers.Length;
		for (int i = 0; i < leds.Length; i++)
			leds[i].sprite = levelData.RescuedSplashers[i] ? (all ? GD.HubData.DoorLedAll_Sprite : GD.HubData.DoorLedYes_Sprite) : GD.HubData.DoorLedOff_Sprite;
	}
	
	public void ShowLeds (bool yes) {
		for (int i = 0; i < leds.Length; i++)
			leds[i].enabled = yes;
	}
	
	/// <summary>
	/// Plays Close, then freezes the animator after one frame so the door holds its pose. Two more
	/// frames pass before the player is moved onto the door. Control returns only after the level
	/// title plus GiveBackControlDelay, and not while an unlock is running. Entry then stays
	/// blocked for another 3 s.
	/// </summary>
	IEnumerator Coroutine_TeleportPlayer () {
		GetComponent<Animator>().Play("Close");
		
		yield return new WaitForEndOfFrame();
		GetComponent<Animator>().speed = 0;
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		PlayerController.Instance.TeleportTo(transform.position);
		PlayerCamera.Instance.OverridenTargetOffset = ExitCamOffset;
		PlayerCamera.Instance.InstantFocusTarget(false);
		
		while (!HUD.Instance.levelTitleFinished)
			yield return null;
		yield return new WaitForSeconds(GiveBackControlDelay);
		
		GameActor.GD.HubData.sound_doorClose.ForceSetup(audioSource, -1);
		
		canEnter = false;
		
		GD.RefreshLevelData();
		
		if (!UnlockingDoor && !Hub.UnlockingBoss) {
			GameManager.LockControl = LockControlType.None;
			PlayerCamera.Instance.OverridenTargetOffset = Vector3.zero;
		}
		
		GetComponent<Animator>().speed = 1;
		yield return new WaitForSeconds(3);
		canEnter = true;
	}
	
	/// <summary>
	/// The long unlock sound plays for a real unlock and the short one for a new medal; both are
	/// followed by the Yeah sound.
	/// </summary>
	public void FlipUnlock (bool forUnlock) {
		medal.GetComponent<Animator>().Play("FlipShort");
		
		GD.HubData.feedback_doorUnlock.Play(medal.transform.position);
		
		GameActor.GM.AudioManager.PlayFX (forUnlock ? GameActor.GD.SoundData.SoundEffect_DoorUnlock : GameActor.GD.SoundData.SoundEffect_Unlock_Short);
		GameActor.GM.AudioManager.PlayFX(GameActor.GD.SoundData.SoundEffect_Yeah);
	}
	public void FlipShort () { medal.GetComponent<Animator>().Play("FlipShort"); }
	
	/// <summary>
	/// Timeline: after the level title, wait 1 s (1.5 s when an old medal is also pending), then
	/// aim the camera at the medal. The flip comes inDuration + 0.5 s later. Example: with
	/// inDuration 1, it flips 1.5 s after the camera starts moving. When a boss unlock is pending,
	/// control and the camera overrides are left as they are.
	/// </summary>
	IEnumerator CoroutineUnlockFlip () {
		PlayerCamera.Instance.IgnoreZoneContraints = true;
		while (!HUD.Instance.levelTitleFinished)
			yield return null;
		yield return new WaitForSeconds(Hub.OldMedal ? UnlockFlipDelay+UnlockCamTravelDelay : UnlockCamTravelDelay);
		
		Hub.Instance.SetCamTarget.target = medal.transform;
		PlayerCamera.Instance.OverridenTargetOffset = UnlockCamOffset;
		Hub.Instance.SetCamTarget.OnGenericTriggerEnter();
		yield return new WaitForSeconds(Hub.Instance.SetCamTarget.inDuration+UnlockFlipDelay);
		
		FlipUnlock(true);

		lamp.Play("Switch");
		txt1.color = Color.yellow;
		
		// Subtracting UnlockFlipDelay makes the flip offset count toward autoTimer.
		yield return new WaitForSeconds(Hub.Instance.SetCamTarget.autoTimer - UnlockFlipDelay);
		
		if (!Hub.UnlockingBoss) {
			yield return new WaitForSeconds(Hub.Instance.SetCamTarget.outDuration);
			PlayerCamera.Instance.OverridenTargetOffset = Vector3.zero;
			GameManager.LockControl = LockControlType.None;
			PlayerCamera.Instance.IgnoreZoneContraints = false;
		}
	}
	
	IEnumerator CoroutineNewMedal () {
		// Hub.OldMedal serves both as the flag checked in Start and as the sprite shown until the
		// flip.
		medal.sprite = Hub.OldMedal;
		
		while (!HUD.Instance.levelTitleFinished)
			yield return null;
		yield return new WaitForSeconds(NewMedalFlipDelay);
		
		FlipUnlock(false);
	}
	
	/// <summary>
	/// Only the state, the txt1 color and the medal are refreshed; the LEDs and the title text keep
	/// their old values.
	/// </summary>
	public void ForceRefreshStateAfterCheat () {
		State = levelData.State;
		txt1.color = Color.yellow;
		UpdateMedal();
	}
	
	/// <summary>
	/// The medal tier always comes from the TimeAttack personal best, even in normal mode. A Dev
	/// medal gives the golden reskin and particles in either mode. toReskin must not be longer than
	/// DoorReskin_Golden.
	/// </summary>
	public void UpdateMedal () {
		if (GameManager.Mode == GameMode.TimeAttack)
			newTxt.SetActive(false);
		
		// If not unlocked in normal mode, lock it!
		if (Locked) {
			if (chains)
				chains.SetActive(true);
			
			if (GameManager.Mode == GameMode.TimeAttack)
				medal.sprite = GD.HubData.Locked_Sprite;

			return;
		}
		else
		if (chains)
			chains.SetActive(false);
		
		Medal medalToShow = levelMetaData.GetMatchingMedal(levelData.GetPersonalBest(GameMode.TimeAttack));
		if (GameManager.Mode == GameMode.TimeAttack)
			medal.sprite = GD.GetMedalSprite(medalToShow, false);
		else {
			newTxt.SetActive(State == HubDoorState.Unlocked);
			if (newTxt.activeInHierarchy)
				HubHUD.Instance.newDoorPosition = newTxt.transform.position;
			medal.sprite = GoldenSplasher ? GD.HubData.Complete_Sprite : GD.HubData.Uncomplete_Sprite;
		}

		if (medalToShow == Medal.Dev) {
			completeParticles.Play();
			
			for (int i = 0; i < toReskin.Length; i++)
				toReskin[i].sprite = GD.HubData.DoorReskin_Golden[i];
		}
	}
	
	/// <summary>
	/// While a menu or a confirmation has input, the button is hidden and exitingMenu is armed.
	/// exitingMenu clears on the first frame without an Action press, so the press that closed the
	/// menu cannot open the door.
	/// </summary>
	void Update () {
		if (GameActor.GM.GameGUI.IngameMenuInputLocked || HUD.WaitingConfirmation) {
			button.enabled = false;
			exitingMenu = true;
			return;
		}
		
		bool showButton = false;
		
		if (canEnter && playerInTrigger && !Locked && !exitingMenu && PlayerController.Instance.State == PlayerState.Grounded) {
			// FreezeJump is set each qualifying frame from whether the stick's x is exactly zero,
			// and Action is read only then.
			PlayerController.Instance.FreezeJump = PlayerController.Instance.LeftJoystickAxis.x == 0;
			
			if (PlayerController.Instance.FreezeJump) {
				if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Action)) {
					StartCoroutine(CoroutineLoadLevel());
					return;
				}
				else
					showButton = true;
			}
		}
		
		if (!InputGamePadMgr.GetButtonDown(InputGamepadButton.Action))
			exitingMenu = false;
		
		button.enabled = showButton;
	}
	
	/// <summary>
	/// Menus and control are locked before the open animation. After 0.5 s the camera zooms in
	/// while the screen and audio fade over 1 s. The old medal is cleared, and the TimeAttack best
	/// is stored for the score panel. One frame passes between StartUILoading and the LoadScene
	/// call.
	/// </summary>
	IEnumerator CoroutineLoadLevel () {
		UnlockingDoor = false;
		PlayerController.Instance.Velocity = Vector3.zero;
		GameActor.GM.GameGUI.LockIngameMenuInputs();
		GetComponent<Animator>().Play("Open");
		
		GameActor.GD.HubData.sound_doorOpen.ForceSetup(audioSource, -1);
		
		GameManager.LockControl = LockControlType.NoInputsNoCamOffset;
		
		yield return new WaitForSeconds(0.5f);
		
		PlayerCamera.Instance.OverridenTargetOffset = EnterCamOffset;
		HUD.Instance.ScreenFadeOut(1, false);
		
		AudioManager.SetSilence (true, 1);
		
		yield return new WaitForSeconds(1);
		
		Hub.OldMedal = null;
		if (GameManager.Mode == GameMode.TimeAttack)
			UIScorePanel.InitialPB = levelData.GetPersonalBest(GameMode.TimeAttack);
		
		GameData.StartUILoading();
		
		yield return null;
		
		SceneManager.LoadScene(levelMetaData.SceneName);
	}
	
	
	
	/// <summary>
	/// The trigger accepts any collider. Entering also sets canEnter, ending any lockout left by
	/// Coroutine_TeleportPlayer.
	/// </summary>
	void OnTriggerEnter (Collider col) {
		canEnter = true;
		playerInTrigger = true;
		
		PlayerInFront = this;
	}
	
	/// <summary>
	/// FreezeJump is released here, because Update only sets it while the player is inside the
	/// trigger.
	/// </summary>
	void OnTriggerExit (Collider col) {
		canEnter = false;
		playerInTrigger = false;
		
		PlayerInFront = null;
		PlayerController.Instance.FreezeJump = false;
	}
}
