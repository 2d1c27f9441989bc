/*
 * Drives the leaderboard screen. Picking a board, a page or the global/friends filter restarts a
 * short real-time delay coroutine: it blanks the table through SetWaitingState and then calls
 * RequestLeaderboard. A board change first asks for the player's own score. The response handler
 * stores that rank, moves to the player's page when a rank came back, and then asks for the page
 * whose reply fills the ten rows. Update re-sends a request that got no reply within the timeout,
 * maps gamepad buttons onto the on-screen buttons and pulses the colour of the player's own row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CysaTra.Leaderboards;
using CysaTra.Main;
using CysaTra.Inputs;

/// <summary>
/// la classe que gère toute l'interface du leaderboard
/// la plupart des méthodes sont des callbacks appelés directement par l'interface de jeu,
/// il n'y a que deux méthodes appelées par le code C# : Show() et BoardId
/// </summary>
public class UILeaderboard : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; whichever instance ran Awake last is the one reachable here.
	/// </summary>
	public static UILeaderboard Instance;

	public GameObject defaultButton = null;

	public Text txt_boardName = null;
	public Text txt_pageNumber = null;

	public LocalizedString locaLevelStr = null;

	[Header("Colors")]
	public Color selfColor1;
	[Header("Colors")]
	public Color selfColor2;

	[Header("Switch Buttons")]
	public Text txt_filter;
	public LocalizedString locaStr_filter1;
	public LocalizedString locaStr_filter2;

	[Header("Entries")]
	public Text[] rankEntries;
	public Text[] playerEntries;
	public Text[] timeEntries;

	[Header("Buttons")]
	public Button button_Left, button_Right;
	public Button button_pageUp, button_pageDown;
	public Button button_switchFilter;
	public Button button_Me, button_Top;

	public GameObject loading_icon;




	/// <summary>
	/// Row count per page; rankEntries, playerEntries and timeEntries are indexed 0 to 9 in loops,
	/// so each needs at least this many elements.
	/// </summary>
	const int DisplayedEntriesCount = 10;			// 10 scores à la fois
	// N'affiche que 9 entrées pour éviter les situations où on se retrouve
	// avec 11 entrées car remplies en fait par 10 entrées puis une fin de page
	// commençant par rang 11, avec le même joueur qui apparaît deux fois
	// car son score est 10 ex aequo les joueurs suivants
	const int BoardCount = 25;

	/// <summary>
	/// Set by RequestLeaderboard and cleared by the response handler; while it stays set, Update
	/// re-sends the request once m_fTimeoutWaitForLB seconds of unscaled time have passed since
	/// m_fTimeStartWaitForLB.
	/// </summary>
	bool m_bIsWaitingForLB = false;
	float m_fTimeStartWaitForLB = 0f;
	/// <summary>
	/// Remembers whether the pending request was the own-score query, so a timeout retry repeats
	/// the same kind of request.
	/// </summary>
	bool m_bLastQueryIsOwnRank = false;
	float m_fTimeoutWaitForLB = 4f;


	/// <summary>
	/// 1-based board id: ids up to LevelData.LevelCount are levels and higher ids are modes; the id
	/// sent to Rankings is this value plus 30.
	/// </summary>
	int _boardID;
	Coroutine AskLBRT;

	/// <summary>
	/// l'id du board dans leaderboards.xml auquel on veut afficher le classement
	/// auto-increment pour les levels
	/// </summary>
	public int BoardID {
		get { return _boardID; }
		// There is no equality check here, unlike Page and Filter, so assigning the current board
		// again still triggers a fresh query. The page is reset through the field so the Page
		// setter starts no coroutine of its own.
		set {
			_boardID = value;
			_page = 0;
			// For a level, the text is the mode string at index 1, then "level N/LevelCount :
			// name", using LevelMetaDataList[id - 1]. Past the levels, the text is ModeStrings[id
			// - LevelCount + 1], so the first id after the last level reads index 2.
			txt_boardName.text = _boardID <= LevelData.LevelCount
				? " - " + GameData.Instance.HUDData.ModeStrings[1].GetString() + " - \n" + locaLevelStr.GetString() + " " + _boardID + "/" + LevelData.LevelCount + " : " + GameData.Instance.LevelMetaDataList[_boardID - 1].LevelName.GetString()
				: GameData.Instance.HUDData.ModeStrings[_boardID - LevelData.LevelCount + 1].GetString();
			// Pending page and filter coroutines are stopped so their delayed request cannot land
			// after the new board's own-score query.
			if (AskLBRT != null) { StopCoroutine(AskLBRT); }
			if (AskPage != null) { StopCoroutine(AskPage); AskPage = null; }
			if (AskFilter != null) { StopCoroutine(AskFilter); AskFilter = null; }
			AskLBRT = StartCoroutine(DelayedAskForLB());
		}
	}

	/// <summary>
	/// Waits half a second of real time, so quick left/right presses only query the board the
	/// player stops on; WaitForSecondsRealtime ignores timeScale.
	/// </summary>
	IEnumerator DelayedAskForLB() {
		SetWaitingState();
		yield return new WaitForSecondsRealtime(.5f);
		RequestLeaderboard(true);
		AskLBRT = null;
	}

	int _page;
	Coroutine AskPage;
	/// <summary>
	/// la page actuelle du classement (incrément)
	/// 10 entrées par page
	/// </summary>
	public int Page {
		get { return _page; }
		set {
			// Writing the same page starts nothing. Each new value restarts the one-second delay,
			// so several presses in a row produce a single request.
			if (_page == value) return;
			_page = value;
			if (AskPage != null) { StopCoroutine(AskPage); }
			AskPage = StartCoroutine(DelayedAskForPage());
		}
	}

	IEnumerator DelayedAskForPage() {
		SetWaitingState();
		yield return new WaitForSecondsRealtime(1);
		RequestLeaderboard(false);
		AskPage = null;
	}

	LeaderboardFilter _filter;
	Coroutine AskFilter;
	/// <summary>
	/// le filtre : global ou entre amis
	/// </summary>
	public LeaderboardFilter Filter {
		get { return _filter; }
		set {
			// Changing the filter resets the page through the field and restarts its own
			// one-second delayed request.
			if (_filter == value) return;
			_filter = value;
			_page = 0;
			if (AskFilter != null) { StopCoroutine(AskFilter); }
			AskFilter = StartCoroutine(DelayedAskForFilter());
		}
	}

	IEnumerator DelayedAskForFilter() {
		SetWaitingState();
		yield return new WaitForSecondsRealtime(1);
		RequestLeaderboard(false);
		AskFilter = null;
	}

	/// <summary>
	/// Zero-based index of the last page, computed from the record count in the response handler.
	/// </summary>
	int maxPage = 0;
	/// <summary>
	/// Marks the next response as the reply to the own-score query rather than page data.
	/// </summary>
	bool ownRankRequired = false;
	/// <summary>
	/// Set once the friends list has been scanned for the player's position; a board change through
	/// RequestLeaderboard(true) clears it.
	/// </summary>
	bool friendCountKnown = false;


	/// <summary>
	/// Row showing the player's own entry, or -1 when none is shown; Update only blinks while it is
	/// set.
	/// </summary>
	int selfIndex = -1;


	int ownGlobalRank = -1;
	int ownFriendRank = -1;

	Color selfColor;
	public float blinkDuration = 1f;
	float blinkElapsed = 0f;

	/// <summary>
	/// Page button that caused the current page change; RefreshPageButtons uses it to put focus
	/// back and then clears it.
	/// </summary>
	Button pageChangedFromButton = null;

	void Awake() {
		// Ascending order ranks lower scores first; the scores are shown as times.
		Rankings.SetSortMethod(LeaderboardSortMethod.Ascending);
		Instance = this;
		txt_filter.text = locaStr_filter1.GetString();
		// The screen starts hidden and is opened through Show(true).
		gameObject.SetActive(false);

		// Comme on n'utilise pas le style de bouton classique mais juste une
		// image pour jauger le temps de maintien, on supprime l'effet "flash"
		// de l'InputSkin en le suprimant mais en gardant le bouton cliquable
		InputSkin isk = button_switchFilter.GetComponentInChildren<InputSkin>(true);
		isk.GetComponentInChildren<Image>(true).enabled = false;
		Destroy(isk);
	}

	private void Start() {
		if (LanguageMgr.GetLangEnum() == GameLanguages.Russian) {
			txt_boardName.fontSize = 35;
		}
	}

	private void OnDestroy() {
		// When the object is inactive, OnDisable has already removed the handler.
		if (gameObject.activeInHierarchy) {
			Rankings.OnReceivedLeaderboardEvent -= Rankings_OnReceivedLeaderboardEvent;
		}
	}

	private void OnDisable() {
		Rankings.OnReceivedLeaderboardEvent -= Rankings_OnReceivedLeaderboardEvent;

		// On close, cursor visibility follows the pause state, and control is unlocked only when
		// Hub is loaded, mirroring OnEnable.
		Cursor.visible = GameManager.Instance.Paused;
		if (Hub.IsLoaded) {
			GameManager.LockControl = LockControlType.None;
		}

		HUD.WaitingConfirmation = false;
	}

	private void OnEnable() {
		loading_icon.SetActive(false);
		Rankings.OnReceivedLeaderboardEvent += Rankings_OnReceivedLeaderboardEvent;

		Cursor.visible = true;
		HUD.WaitingConfirmation = true;
		if (Hub.IsLoaded) {
			GameManager.LockControl = LockControlType.FreezeAll;
		}

		HUD.Instance.SetUISelectedObject(defaultButton);
	}

	private void Rankings_OnReceivedLeaderboardEvent(LeaderboardResultType resultType, List<UserLeaderboardRank> lb) {
		// The waiting flag is cleared before the UI work is queued, so Update does not re-send
		// while the queued task is still pending.
		m_bIsWaitingForLB = false;
		GameData.QueueTask(() => {
			if (ownRankRequired) {
				// Own-score reply: the first entry's Rank is the player's global rank. An empty
				// list means no score, so the rank becomes -1 and the Me button is disabled.
				ownGlobalRank = (lb.Count == 0) ? -1 : (lb[0].Rank);
				bool interactable = lb.Count == 0 ? false : true;
				// Focus is only touched when Me changes state; if Me just became disabled while it
				// had focus, focus moves to Top.
				if (interactable != button_Me.interactable) {
					GameObject curSelected = UIEOEInputModule.instance.GetFocus();
					button_Me.interactable = interactable;
					if (!button_Me.interactable && curSelected == button_Me.gameObject) {
						UIEOEInputModule.instance.SetFocus(button_Top.gameObject);
						UIEOEInputModule.instance.SetKeyboardFocus(button_Top.gameObject);
						button_Top.Select();
					}
					else if (button_Me.interactable && curSelected == button_Me.gameObject) {
						UIEOEInputModule.instance.SetFocus(button_Me.gameObject);
						UIEOEInputModule.instance.SetKeyboardFocus(button_Me.gameObject);
						button_Me.Select();
					}
					else if (curSelected) {
						Selectable s = curSelected.GetComponent<Selectable>();
						if (s) {
							UIEOEInputModule.instance.SetFocus(curSelected);
							UIEOEInputModule.instance.SetKeyboardFocus(curSelected);
							s.Select();
						}
					}
				}

				if (button_Me.interactable) {
					// SetPageToMe writes the page field directly, so the RequestLeaderboard(false)
					// below fetches that page; for example, rank 27 gives (27 - 1) / 10 = 2, the
					// third page.
					SetPageToMe();
				}
				_UpdateArrowNavs();
				// Cleared before the page request so its reply is handled as page data.
				ownRankRequired = false;
				RequestLeaderboard(false);
			}
			else {
				loading_icon.SetActive(false);
				// In global mode the first entry's TotalEntryCount gives the board size. In
				// friends mode the whole friend list is fetched, so its own length is the count.
				int lbCount = (lb.Count == 0) ? 0 : (Filter == LeaderboardFilter.Global ? lb[0].TotalEntryCount : lb.Count);	// lb.Count pour le filtre amis
				if (Filter == LeaderboardFilter.FriendsOnly && !friendCountKnown) {
					// on se retrouve qu'avec ses potes et soi-même
					if (lb.Count != 0) {
						// Friend rank is the 1-based position of the friend-list entry whose
						// global Rank equals the player's; it is written only when such an entry
						// exists.
						for (int i = 0; i < lb.Count; i++) {
							if (lb[i].Rank == ownGlobalRank) {
								ownFriendRank = i + 1;
							}
						}
					}
					else {
						ownFriendRank = -1;
					}
					friendCountKnown = true;
				}

				int records = lbCount;
				// records / DisplayedEntriesCount is already an integer division. With 25 records,
				// the full-page count is 2 and the remainder is 5, so maxPage is 2. With 20
				// records, the remainder is 0, so maxPage is 1. An empty list gives 0.
				int maxPageFull = Mathf.FloorToInt(records / DisplayedEntriesCount);
				float ratio = (records % DisplayedEntriesCount);
				maxPage = lb.Count == 0 ? 0 : (ratio == 0 ? maxPageFull - 1 : maxPageFull);
				RefreshPageButtons();
				// Shown 1-based, for example "1/3" on the first of three pages.
				txt_pageNumber.text = (Page + 1) + "/" + (maxPage + 1);

				int count;
				// Friends mode pages the full list locally: with 23 friends on page 2, offset is
				// 20 and listCount is 23, giving 3 rows. In global mode the server already
				// returned only this page, so every entry of lb is shown from 0.
				int listCount = Filter == LeaderboardFilter.FriendsOnly ? Mathf.Min(records, DisplayedEntriesCount * (Page + 1)) : lb.Count;
				int offset = Filter == LeaderboardFilter.FriendsOnly ? DisplayedEntriesCount * Page : 0;
				for (int i = 0; i < DisplayedEntriesCount; i++) {
					// Every row gets placeholders first, so rows past the end of the data stay
					// visibly empty.
					rankEntries[i].text = playerEntries[i].text = "---";
					timeEntries[i].text = "--:--:--";
				}
				for (count = 0; offset + count < listCount; count++) {
					int index = offset + count;
					// In friends mode the shown rank is the position in the friend list; in global
					// mode it is the server rank.
					rankEntries[count].text = Filter == LeaderboardFilter.FriendsOnly ? ("" + (index + 1)) : ("" + lb[index].Rank);
					// count is declared outside the loop, so the lambda needs its own copy;
					// capturing count would write every name into the row after the last one
					// filled.
					int localI = count;
					playerEntries[localI].text = LanguageMgr.GetStringById("Consoles.Loading");
					Core.GetFriendlyNameForUser(lb[index].User, (string name) => {
						playerEntries[localI].text = name;
					});
					// Score is divided by 1000 before formatting, so it is treated as
					// milliseconds.
					timeEntries[count].text = GameData.FloatTimeToString(lb[index].Score / 1000f);
					// The player's row is found by matching the global Rank in both modes;
					// resetting blinkElapsed restarts the pulse from its midpoint colour.
					if (lb[index].Rank == ownGlobalRank) {
						selfIndex = count;
						blinkElapsed = 0f;
					}
				}
			}
		}, "Rankings_OnReceivedLeaderboardEvent");
	}

	private void RequestLeaderboard(bool queryOwnRank) {
		// Start time and query kind are stored so Update can time out and repeat this exact
		// request.
		m_fTimeStartWaitForLB = Time.unscaledTime;
		m_bIsWaitingForLB = true;
		m_bLastQueryIsOwnRank = queryOwnRank;
		if (queryOwnRank) {
			// A new own-score query forces the friend rank to be recomputed for the new board.
			friendCountKnown = false;
			GameObject curSelected = UIEOEInputModule.instance.GetFocus();
			// Me stays disabled until the own-score reply shows the player has a rank.
			button_Me.interactable = false;
			if (curSelected == null || (!button_Me.interactable && curSelected == button_Me.gameObject)) {
				UIEOEInputModule.instance.SetFocus(button_Top.gameObject);
				UIEOEInputModule.instance.SetKeyboardFocus(button_Top.gameObject);
				button_Top.Select();
			}
			else if (button_Me.interactable && curSelected.gameObject == (button_Me.gameObject)) {
				UIEOEInputModule.instance.SetFocus(button_Me.gameObject);
				UIEOEInputModule.instance.SetKeyboardFocus(button_Me.gameObject);
				button_Me.Select();
			}
			else if (curSelected) {
				Selectable s = curSelected.GetComponent<Selectable>();
				if (s) {
					UIEOEInputModule.instance.SetFocus(curSelected);
					UIEOEInputModule.instance.SetKeyboardFocus(curSelected);
					s.Select();
				}
			}
			SetWaitingState();
			ownRankRequired = true;
			// The reply is routed by ownRankRequired, which is set just before the request is
			// sent.
			Rankings.RequestOwnScoreForBoard(BoardID + 30);
		} else {
			// Global mode asks for one page: page 2 starts at rank 21, with DisplayedEntriesCount
			// - 1 entries.
			if (Filter == LeaderboardFilter.Global) {
				// global mode
				Rankings.RequestLeaderboard(BoardID + 30, Page * DisplayedEntriesCount + 1, DisplayedEntriesCount - 1, Filter);
			}
			else {
				// friend mode
				if (!friendCountKnown) {
					// on se positionne directement sur son index si on passe en mode ami, peu importe la page actuelle
					_page = 0;
				}
				// Friends mode fetches everything from 0 with a very large count, and the handler
				// slices pages locally; until the friend rank is known, the page is forced to 0.
				Rankings.RequestLeaderboard(BoardID + 30, 0, 100000, Filter);
			}
		}
	}

	IEnumerator AnimLoading() {
		yield return null;
	}

	/// <summary>
	/// Blanks all rows and restores white on the highlighted row, which stops the blink. It
	/// disables both page buttons until the reply sets them again, moves focus to Top if it was on
	/// a page button or nowhere, relinks navigation and clears the page counter.
	/// </summary>
	void SetWaitingState() {
		// on reset tout en waiting
		loading_icon.SetActive(true);
		StartCoroutine(AnimLoading());

		for (int i = 0; i < DisplayedEntriesCount; i++) {
			rankEntries[i].text = playerEntries[i].text = timeEntries[i].text = string.Empty;
		}
		if (selfIndex != -1) {
			rankEntries[selfIndex].color = playerEntries[selfIndex].color = timeEntries[selfIndex].color = Color.white;
			selfIndex = -1;
		}

		GameObject curSelected = UIEOEInputModule.instance.GetFocus();
		button_pageDown.interactable = false;
		button_pageUp.interactable = false;
		if ((curSelected == null) || curSelected == button_pageDown.gameObject || curSelected == button_pageUp.gameObject) {
			UIEOEInputModule.instance.SetFocus(button_Top.gameObject);
			UIEOEInputModule.instance.SetKeyboardFocus(button_Top.gameObject);
			button_Top.Select();
		}
		else {
			Selectable s = curSelected.GetComponent<Selectable>();
			if (s) {
				UIEOEInputModule.instance.SetFocus(curSelected);
				UIEOEInputModule.instance.SetKeyboardFocus(curSelected);
				s.Select();
			}
		}

		_UpdateArrowNavs();

		txt_pageNumber.text = string.Empty;
	}

	/// <summary>
	/// montre (true) ou cache (false) l'interface du leaderboard
	/// </summary>
	public void Show(bool yes) {
		// Activation runs OnEnable or OnDisable, which subscribe or unsubscribe the response
		// handler and lock or unlock controls; audio is paused while the screen is open.
		gameObject.SetActive(yes);
		AudioManager.Instance.Pause(yes, true);
	}

	/// <summary>
	/// toggle l'affichage de l'interface
	/// </summary>
	public void SwitchActive(){
		Show(!gameObject.activeInHierarchy);
	}

	public bool IsActive {
		get {
			return gameObject.activeInHierarchy;
		}
	}

	void Update() {
		// Checked every frame; losing the live service closes the screen with an error popup.
		if (!Core.LiveServiceAvailables(false, true)) {
			GameData.SpawnLiveServiceError();
			Show(false);
			return;
		}
		if (m_bIsWaitingForLB) {
			// For example, a request sent at 10.0 s of unscaled time is re-sent after 14.0 s. Each
			// retry resets the start time, so retries repeat every 4 s until a reply clears the
			// flag.
			float toRequest = m_fTimeStartWaitForLB + m_fTimeoutWaitForLB;
			if (toRequest < Time.unscaledTime) {
				RequestLeaderboard(m_bLastQueryIsOwnRank);
			}
		}

		// Back or Backspace closes the screen; the return skips the rest of this frame's input and
		// blinking.
		if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Back) || Input.GetKeyDown(KeyCode.Backspace)) {
			AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClick);
			Show(false);
			return;
		}


		// The shoulder buttons step boards through the same click handlers as the arrows; Menu
		// reaches Me only while Me is interactable.
		if (InputGamePadMgr.GetButtonDown(InputGamepadButton.LB)) {
			if (HUD.Instance.eventSystem.currentSelectedGameObject != button_Left) {
				button_Left.Select();
			}
			button_Left.onClick.Invoke();
			AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClickBack);
		}
		if (InputGamePadMgr.GetButtonDown(InputGamepadButton.RB)) {
			if (HUD.Instance.eventSystem.currentSelectedGameObject != button_Right) {
				button_Right.Select();
			}
			button_Right.onClick.Invoke();
			AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClickBack);
		}
		if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Menu) && button_Me.interactable) {
			if (HUD.Instance.eventSystem.currentSelectedGameObject != button_Me) {
				button_Me.Select();
			}
			button_Me.onClick.Invoke();
			AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClickBack);
		}
		if (InputGamePadMgr.GetButtonDown(InputGamepadButton.AltAction)) {
			if (HUD.Instance.eventSystem.currentSelectedGameObject != button_Top) {
				button_Top.Select();
			}
			button_Top.onClick.Invoke();
			AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClickBack);
		}

		// heartbeat
		if (selfIndex != -1) {
			blinkElapsed += Time.unscaledDeltaTime;
			// The weight is (sin(PI * t / blinkDuration) + 1) / 2. With blinkDuration 1, it
			// reaches selfColor2 at 0.5 s, comes back to the midpoint at 1.0 s and reaches
			// selfColor1 at 1.5 s, so a full cycle takes twice blinkDuration.
			selfColor = Color.Lerp(selfColor1, selfColor2, (Mathf.Sin(Mathf.PI * (blinkElapsed/blinkDuration)) + 1f)/2f);
			rankEntries[selfIndex].color = playerEntries[selfIndex].color = timeEntries[selfIndex].color = selfColor;
			// note : blinkDuration chemin retour, pas le tour complet de sin
		}
	}

	/// <summary>
	/// Rebuilds explicit navigation so arrow and stick movement skips disabled page buttons.
	/// Navigation is a struct, so each copy is edited and then written back at the end. The close
	/// button is looked up by child name on every call.
	/// </summary>
	void _UpdateArrowNavs() {
		Button closeButton = transform.FindChild("Button_Close").GetComponent<Button>();
		Navigation upnav = button_pageUp.navigation, downnav = button_pageDown.navigation, navLeft = button_Left.navigation, navClose = closeButton.navigation, navTop = button_Top.navigation, navSwitch = button_switchFilter.navigation;
		
		// desactivées, pageup et pagedown déconnecte la nav entre les autres boutons
		if (!button_pageUp.interactable) {
			// With page-up disabled, Left leads to page-down if that is active, otherwise straight
			// to Close.
			navLeft.selectOnLeft = button_pageDown.interactable ? button_pageDown : closeButton;
			navLeft.selectOnDown = button_pageDown.interactable ? button_pageDown : closeButton;
		}
		if (!button_pageDown.interactable) {
			navClose.selectOnLeft = button_pageUp.interactable ? button_pageUp : button_Left;
		}

		// actives
		if (button_pageUp.interactable && !button_pageDown.interactable) {
			upnav.selectOnDown = closeButton;
			upnav.selectOnRight = button_Left;
			upnav.selectOnUp = button_Left;
		}
		if (!button_pageUp.interactable && button_pageDown.interactable) {
			downnav.selectOnDown = closeButton;
			downnav.selectOnRight = closeButton;
			downnav.selectOnUp = button_Left;
		}
		// Top and the filter switch link through Me only while Me is interactable; otherwise they
		// link directly to each other.
		if (!button_Me.interactable) {
			navTop.selectOnDown = button_switchFilter;
			navSwitch.selectOnUp = button_Top;
		} else {
			navTop.selectOnDown = button_Me;
			navSwitch.selectOnUp = button_Me;
		}

		if (button_pageUp.interactable && button_pageDown.interactable) {
			// tout est actif
			upnav.selectOnDown = button_pageDown;
			upnav.selectOnUp = null;
			upnav.selectOnRight = button_Left;
			downnav.selectOnUp = button_pageUp;
			downnav.selectOnDown = null;
			downnav.selectOnRight = closeButton;
			navLeft.selectOnLeft = button_pageUp;
			navClose.selectOnLeft = button_pageDown;
		}

		// update !
		button_pageUp.navigation = upnav;
		button_pageDown.navigation = downnav;
		button_Left.navigation = navLeft;
		button_Top.navigation = navTop;
		button_switchFilter.navigation = navSwitch;
		closeButton.navigation = navClose;
	}

	void RefreshPageButtons() {
		GameObject curSelected = UIEOEInputModule.instance.GetFocus();
		// Page-up is disabled on the first page and page-down on the last, so a single-page board
		// disables both.
		button_pageDown.interactable = !(Page == maxPage);
		button_pageUp.interactable = !(Page == 0);

		if (!button_pageDown.interactable && curSelected == button_pageDown.gameObject) {
			UIEOEInputModule.instance.SetFocus(button_Top.gameObject);
			UIEOEInputModule.instance.SetKeyboardFocus(button_Top.gameObject);
			button_Top.Select();
		}
		else if (button_pageDown.interactable && curSelected == button_pageDown.gameObject) {
			UIEOEInputModule.instance.SetFocus(button_pageDown.gameObject);
			UIEOEInputModule.instance.SetKeyboardFocus(button_pageDown.gameObject);
			button_pageDown.Select();
		}
		else if (!button_pageUp.interactable && curSelected == button_pageUp.gameObject) {
			UIEOEInputModule.instance.SetFocus(button_Top.gameObject);
			UIEOEInputModule.instance.SetKeyboardFocus(button_Top.gameObject);
			button_Top.Select();
		}
		else if (button_pageUp.interactable && curSelected == button_pageUp.gameObject) {
			UIEOEInputModule.instance.SetFocus(button_pageUp.gameObject);
			UIEOEInputModule.instance.SetKeyboardFocus(button_pageUp.gameObject);
			button_pageUp.Select();
		}
		else if (curSelected) {
			Selectable s = curSelected.GetComponent<Selectable>();
			if (s) {
				UIEOEInputModule.instance.SetFocus(curSelected);
				UIEOEInputModule.instance.SetKeyboardFocus(curSelected);
				s.Select();
			}
		}

		_UpdateArrowNavs();

		// After a page press, focus returns to the pressed button. If the new page is an end where
		// that button would do nothing, focus goes to the opposite button: stepping down onto the
		// last page focuses page-up.
		if (Page == maxPage && pageChangedFromButton && button_pageUp.interactable) {
			HUD.Instance.SetUISelectedObject(button_pageUp.gameObject);
			pageChangedFromButton = null;
		} else if (Page == 0 && pageChangedFromButton && button_pageDown.interactable) {
			HUD.Instance.SetUISelectedObject(button_pageDown.gameObject);
			pageChangedFromButton = null;
		} else {
			if (pageChangedFromButton) {
				HUD.Instance.SetUISelectedObject(pageChangedFromButton.gameObject);
			}
			pageChangedFromButton = null;
		}
	}

	public void Action_GotoMe() {
		// Rank 10 gives page 0 and rank 11 gives page 1. The setter requests that page after its
		// delay.
		Page = (Filter == LeaderboardFilter.Global) ? ((ownGlobalRank - 1) / DisplayedEntriesCount) : ((ownFriendRank - 1) / DisplayedEntriesCount);
	}

	public void SetPageToMe() {
		// Changes only the field and sends no request; the caller fetches the page.
		_page = (Filter == LeaderboardFilter.Global) ? ((ownGlobalRank - 1) / DisplayedEntriesCount) : ((ownFriendRank - 1) / DisplayedEntriesCount);
	}

	public void Action_GotoTop() {
		Page = 0;
	}

	/// <summary>
	/// The label is swapped before the setter starts the delayed request for the other filter.
	/// </summary>
	public void Action_SwitchFilter() {
		if (Filter == LeaderboardFilter.FriendsOnly) {
			txt_filter.text = locaStr_filter1.GetString();
			Filter = LeaderboardFilter.Global;
		}
		else {
			txt_filter.text = locaStr_filter2.GetString();
			Filter = LeaderboardFilter.FriendsOnly;
		}
	}

	/// <summary>
	/// Wraps around: from the first page it goes to maxPage, and Action_DOWN goes from the last
	/// page back to 0.
	/// </summary>
	public void Action_UP() {
		if (Page > 0) {
			Page--;
		}
		else {
			Page = maxPage;
		}
		pageChangedFromButton = button_pageUp;
		AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClickBack);
	}
	public void Action_DOWN() {
		if (Page < maxPage) {
			Page++;
		}
		else {
			Page = 0;
		}
		pageChangedFromButton = button_pageDown;
		AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClickBack);
	}
	/// <summary>
	/// Boards wrap around between 1 and BoardCount; each step goes through the BoardID setter,
	/// which restarts the own-score query.
	/// </summary>
	public void Action_LEFT() {
		if (BoardID > 1) {
			BoardID--;
		}
		else {
			BoardID = BoardCount;
		}
	}
	public void Action_RIGHT() {
		if (BoardID < BoardCount) {
			BoardID++;
		}
		else {
			BoardID = 1;
		}
	}

	public void Action_Close() {
		PlayerController.Instance.FreezeJump = true;
		Show(false);
	}
}
