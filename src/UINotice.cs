using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Yes/no dialog that pauses audio and marks the HUD as waiting until a button is clicked, then
/// destroys itself.
/// </summary>
public class UINotice : MonoBehaviour
{
	public delegate void func();

	public Text NoticeText;

	public Button YesButton;
	public Button NoButton;

	func YesEvent;
	func NoEvent;

	bool isOnTitleScreen;

	// Use this for initialization
	void Start ()
	{
		UIEOEInputModule focusScript = UIEOEInputModule.instance;
		focusScript.SetKeyboardFocus(YesButton.gameObject);
		focusScript.SetFocus(YesButton.gameObject);
		YesButton.Select();

		// Build index 0 is treated as the title screen, where no HUD work is done.
		isOnTitleScreen = SceneManager.GetActiveScene().buildIndex == 0;

		// pause audio listening
		AudioListener.pause = true;

		// indicate on hud waiting confirmation and interupt the slowmo
		if(isOnTitleScreen == false)
		{
			HUD.WaitingConfirmation = true;
			if(GameManager.Instance.Paused == false)
			{
				HUD.Instance.SetBlackscreenAlpha(0.5f, false);
			}
			GameManager.Instance.InteruptSlowmo();
		}
	}

	public void SetText(string Text)
	{
		NoticeText.text = Text;
	}

	public void SetYesText(string Text)
	{
		YesButton.GetComponentInChildren<Text>().text = Text;
	}

	public void SetNoText(string Text)
	{
		NoButton.GetComponentInChildren<Text>().text = Text;
	}

	public void SetYesCallback(func cb)
	{
		YesEvent = cb;
	}

	public void SetNoCallback(func cb)
	{
		NoEvent = cb;
	}

	// Update is called once per frame
	void Update ()
	{
		// locking choice if TRC
		if(GameData.IsTRCUILocked)
		{
			// While locked, time is held near zero but not at zero.
			GameData.fTimeScale = 0.000001f;
		}

		// force automatic selection when only one button
		if(!NoButton && UIEOEInputModule.instance.GetFocus() != YesButton.gameObject)
		{
			UIEOEInputModule focusScript = UIEOEInputModule.instance;
			focusScript.SetKeyboardFocus(YesButton.gameObject);
			focusScript.SetFocus(YesButton.gameObject);
			YesButton.Select();
		}
	}

	public void ClickedYes()
	{
		// avoid jump to click on yes/no from menu
		if(PlayerController.Instance)
			PlayerController.Instance.FreezeJump = true;

		// turn on audio listening
		AudioListener.pause = false;

		// unindicate on hud waiting confirmation
		if(isOnTitleScreen == false)
		{
			// The flag stays set if another confirmation-type panel is still open.
			HUD.WaitingConfirmation =	UIEndRunPanel.Instance.isActiveAndEnabled ||
										UIConfirmation.Instance.isActiveAndEnabled ||
										UILevelSelection.Instance.isActiveAndEnabled ||
										UILeaderboard.Instance.isActiveAndEnabled;
			if(GameManager.Instance.Paused == false)
			{
				HUD.Instance.SetBlackscreenAlpha(0, false);
			}
		}

		// The callback runs before the time scale is restored and before the dialog is destroyed.
		if(YesEvent != null) YesEvent();

		if(!GameData.IsTRCUILocked) GameData.fTimeScale = 1.0f;

		Destroy(gameObject);
	}

	public void ClickedNo()
	{
		// avoid jump to click on yes/no from menu
		if(PlayerController.Instance)
			PlayerController.Instance.FreezeJump = true;

		// turn on audio listening
		AudioListener.pause = false;

		// unindicate on hud waiting confirmation
		if(isOnTitleScreen == false)
		{
			HUD.WaitingConfirmation =	UIEndRunPanel.Instance.isActiveAndEnabled ||
										UIConfirmation.Instance.isActiveAndEnabled ||
										UILevelSelection.Instance.isActiveAndEnabled ||
										UILeaderboard.Instance.isActiveAndEnabled;
			if(GameManager.Instance.Paused == false)
			{
				HUD.Instance.SetBlackscreenAlpha(0, false);
			}
		}

		if(NoEvent != null) NoEvent();

		if(!GameData.IsTRCUILocked) GameData.fTimeScale = 1.0f;

		Destroy(gameObject);
	}
}
