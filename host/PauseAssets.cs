// The pause menu's part of the HUD prefab: the input module of the HUD's event system and, in its UI canvas, the
// pause panel's buttons (top to bottom, each calling its action on the pause menu through the panel), the
// confirmation, options, level selection, leaderboard, end-of-run and score panels. Their labels and messages are
// ids of the "Pause" language files; the clicks and value changes are the prefab's persistent calls (UICalls).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the pause menu's controls into the HUD prefab. AddTo resets the two shared fields below
/// first, because every helper after it writes into them; the helpers are only valid while AddTo
/// runs.
/// </summary>
public static class PauseAssets
{
	/// <summary>
	/// The canvas's UICalls. Button, Slider and Toggle each append the click or value call of the
	/// control they make here, so it must be assigned before any of them runs.
	/// </summary>
	static UICalls calls;
	static List<SerializedTextObject> labels;

	/// <summary>
	/// The panels are filled in a fixed order: pause, confirmation, options, level selection,
	/// leaderboard, end of run, score. Each panel's component goes on the child of the canvas that
	/// GameAssets.Child returns for its name.
	/// </summary>
	public static void AddTo(GameObject hudPrefab, GameData gd)
	{
		HUD hud = hudPrefab.GetComponent<HUD>();
		hud.eventSystem.gameObject.AddComponent<UIEOEInputModule>();
		GameObject canvas = hud.canvasDescritor.gameObject;
		calls = canvas.AddComponent<UICalls>();
		labels = new List<SerializedTextObject>();
		// The display modes offered by the options' resolution arrows.
		Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
		// This makes one string per GameMode, with the id "Pause.Mode_<name>", in the order
		// Enum.GetNames gives. That order is by underlying value, so a mode's value indexes its
		// string.
		gd.HUDData.ModeStrings = Array.ConvertAll(Enum.GetNames(typeof(GameMode)), m => Loca("Pause.Mode_" + m));

		UIPanelDescriptor panel = hud.canvasDescritor.pausePanel;
		for (int i = 0; i < panel.buttons.Length; i++)
		{
			Button b = panel.buttons[i];
			// The buttons stack 2 units apart going down. Button 0 sits at y 0 and button 3 at y
			// -6.
			b.transform.localPosition = Vector3.down * 2f * i;
			Label(b.gameObject, "Pause." + b.name);
			// "Button_" is seven characters, so Substring(7) keeps the rest: "Button_Resume" gives
			// "Action_Resume". "Button_NewRun" alone is mapped to "Action_RestartRun". The action
			// name is the argument that ExecuteFunction receives on the panel. A name shorter than
			// seven characters would throw.
			calls.Add(b, panel.gameObject, "ExecuteFunction", b.name == "Button_NewRun" ? "Action_RestartRun" : "Action_" + b.name.Substring(7));
		}
		panel.defaultButton = panel.GetButton("Button_Resume");

		GameObject go = GameAssets.Child(canvas, "UIConfirmation");
		UIConfirmation confirmation = go.AddComponent<UIConfirmation>();
		confirmation.messageText = Text(go, "Message");
		// Each public field of type LocalizedString gets an id of "Pause.Confirm_" plus its name
		// minus the first four characters. A field named "locaQuit", for example, would get
		// "Pause.Confirm_Quit".
		foreach (FieldInfo f in typeof(UIConfirmation).GetFields())
			if (f.FieldType == typeof(LocalizedString))
				f.SetValue(confirmation, Loca("Pause.Confirm_" + f.Name.Substring(4)));
		Button(go, "Button_Yes", 0f, -2f, "Action_YES");
		// No sits below Yes and is the panel's default button.
		confirmation.defaultButton = Button(go, "Button_No", 0f, -4f, "Action_NO").gameObject;

		go = GameAssets.Child(canvas, "UIOptions");
		UIOptions options = go.AddComponent<UIOptions>();
		// The sliders sit at y 6 and 4 and start at 1 (see Slider). Focus opens on the SFX slider.
		options.sfxSlider = Slider(go, "Slider_SFX", 6f, "SFXSliderValueChanged");
		options.musicSlider = Slider(go, "Slider_Music", 4f, "MusicSliderValueChanged");
		options.defaultButton = options.sfxSlider.gameObject;
		// Each arrow pair sits at x -1 and +1 around the row's value text. The resolution row is
		// at y 2 and the monitor row at y 0.
		Button(go, "Button_ResolutionLeft", -1f, 2f, "ActionResolution_Left");
		Button(go, "Button_ResolutionRight", 1f, 2f, "ActionResolution_Right");
		options.resolution_Text = Text(go, "Resolution");
		Button(go, "Button_MonitorLeft", -1f, 0f, "ActionMonitor_Left");
		Button(go, "Button_MonitorRight", 1f, 0f, "ActionMonitor_Right");
		options.text_monitor = Text(go, "MonitorNumber");
		options.monitor_Text = Text(go, "Monitor");
		options.loca_monitor_Text = Loca("Pause.Monitor");
		options.toggle_fullscreen = Toggle(go, "Toggle_Fullscreen", -2f, "Action_SetFullscreen");
		options.toggle_postProcess = Toggle(go, "Toggle_PostProcess", -4f, "Action_SetPostprocess");
		// Post-processing is the only toggle set on here. The other toggles keep Toggle's default.
		options.toggle_postProcess.isOn = true;
		options.toggle_hideSplits = Toggle(go, "Toggle_HideSplits", -6f, "Action_SetHideSplits");
		options.wasdToggle = Toggle(go, "Toggle_ForceWASD", -8f, "Action_SetForceWASD");
		Button(go, "Button_Close", 0f, -10f, "Action_Close");

		// The level selection: one button per level in LevelMetaDataList's order, six to a row.
		go = GameAssets.Child(canvas, "UILevelSelection");
		UILevelSelection selection = go.AddComponent<UILevelSelection>();
		selection.completionText = Text(go, "Completion");
		selection.levelButtons = GameAssets.Child(go, "LevelButtons").transform;
		for (int i = 0; i < gd.LevelMetaDataList.Count; i++)
		{
			LevelSelectionButton level = GameAssets.Child(selection.levelButtons.gameObject, "Level" + i).AddComponent<LevelSelectionButton>();
			// x = 2*(i % 6) - 5 gives the columns -5, -3, -1, 1, 3, 5, and integer division sets
			// the rows. For example, i = 7 lands at x -3 and y 4, the second row.
			level.transform.localPosition = new Vector3(2f * (i % 6) - 5f, 6f - 2f * (i / 6), 0f);
			// Every level button sends the same call with a null argument to the selection panel.
			calls.Add(level.gameObject.AddComponent<Button>(), go, "Action_LoadLevel", null);
			level.levelNumber = Text(level.gameObject, "Number");
			level.levelName = Text(level.gameObject, "Name");
			level.personalBest = Text(level.gameObject, "PersonalBest");
			// The images are named Splasher0 up to Splasher(SplasherCount - 1). The medals are
			// named Medal0 up to Medal((int)Medal.Dev - 1).
			level.splashers = Images(level.gameObject, "Splasher", VictimeManager.SplasherCount);
			level.medals = Images(level.gameObject, "Medal", (int)Medal.Dev);
		}
		selection.defaultButton = Button(go, "Button_Close", 0f, -4f, "Action_Close").gameObject;

		go = GameAssets.Child(canvas, "UILeaderboard");
		UILeaderboard board = go.AddComponent<UILeaderboard>();
		board.txt_boardName = Text(go, "BoardName");
		board.txt_pageNumber = Text(go, "PageNumber");
		board.txt_filter = Text(go, "Filter");
		board.locaLevelStr = Loca("Pause.Level");
		board.locaStr_filter1 = Loca("Pause.Filter_Global");
		board.locaStr_filter2 = Loca("Pause.Filter_Friends");
		board.rankEntries = new Text[10];
		board.playerEntries = new Text[10];
		board.timeEntries = new Text[10];
		// The board shows ten rows, and row i has the children Rank i, Player i and Time i.
		for (int i = 0; i < 10; i++)
		{
			board.rankEntries[i] = Text(go, "Rank" + i);
			board.playerEntries[i] = Text(go, "Player" + i);
			board.timeEntries[i] = Text(go, "Time" + i);
		}
		board.button_Left = Button(go, "Button_Left", -4f, 6f, "Action_LEFT");
		board.button_Right = Button(go, "Button_Right", 4f, 6f, "Action_RIGHT");
		board.button_Top = Button(go, "Button_Top", -6f, 2f, "Action_GotoTop");
		board.button_Me = Button(go, "Button_Me", -6f, 0f, "Action_GotoMe");
		board.button_switchFilter = Button(go, "Button_SwitchFilter", -6f, -2f, "Action_SwitchFilter");
		// The filter button gets a child InputSkin, which carries a child Image.
		GameObject skin = GameAssets.Child(board.button_switchFilter.gameObject, "InputSkin");
		skin.AddComponent<InputSkin>();
		GameAssets.Child(skin, "Image").AddComponent<Image>();
		board.button_pageUp = Button(go, "Button_PageUp", 6f, 2f, "Action_UP");
		board.button_pageDown = Button(go, "Button_PageDown", 6f, -2f, "Action_DOWN");
		Button(go, "Button_Close", 0f, -6f, "Action_Close");
		board.loading_icon = GameAssets.Child(go, "Loading");
		board.defaultButton = board.button_Top.gameObject;

		// The end-of-run panel: its buttons act on the panel itself.
		go = GameAssets.Child(canvas, "UIEndRunPanel");
		UIEndRunPanel end = go.AddComponent<UIEndRunPanel>();
		List<Button> buttons = new List<Button>();
		foreach (string name in new[] { "Continue", "ReplayLevel", "NewRun", "StopRunning", "InkorpHall" })
			buttons.Add(Button(go, "Button_" + name, 0f, -2f * buttons.Count, "Action_" + name));
		end.buttons = buttons.ToArray();
		// Continue is both the default button and the end-of-run default button.
		end.defaultButton = end.defaultButtonEndRun = buttons[0];
		end.timeText = Text(go, "Time");
		end.timeDeltaText = Text(go, "TimeDelta");
		end.modeText = Text(go, "Mode");
		end.levelNameText = Text(go, "LevelName");
		end.newRecord = GameAssets.Child(go, "NewRecord");

		go = GameAssets.Child(canvas, "UIScorePanel");
		UIScorePanel score = go.AddComponent<UIScorePanel>();
		score.data = gd;
		score.personalBestText = Text(go, "PersonalBest");
		score.rankText = Text(go, "Rank");
		// The score panel has one text and one image per medal below Dev, named MedalTime0… and
		// Medal0….
		score.medalTexts = new Text[(int)Medal.Dev];
		for (int i = 0; i < score.medalTexts.Length; i++)
			score.medalTexts[i] = Text(go, "MedalTime" + i);
		score.medalImages = Images(go, "Medal", (int)Medal.Dev);
		score.exclam = GameAssets.Child(go, "Exclam");
		score.recordParticles = GameAssets.Child(go, "RecordParticles");
		score.button_leaderboards = Button(go, "Button_Leaderboards", 0f, -6f, "Action_Leaderboard");

		// This must come last, so that the labels of every panel above are included.
		canvas.AddComponent<LocalizedTexts>().locaObjects = labels.ToArray();
	}

	/// <summary>
	/// Only the id is set here. The text for the current language is not filled in.
	/// </summary>
	static LocalizedString Loca(string id)
	{
		return new LocalizedString { id = id };
	}

	static Text Text(GameObject parent, string name)
	{
		return GameAssets.Child(parent, name).AddComponent<Text>();
	}

	/// <summary>
	/// Each child is named name + index, from 0 to count - 1. A count of 0 returns an empty array.
	/// </summary>
	static Image[] Images(GameObject parent, string name, int count)
	{
		Image[] images = new Image[count];
		for (int i = 0; i < count; i++)
			images[i] = GameAssets.Child(parent, name + i).AddComponent<Image>();
		return images;
	}

	// A label child whose text is the language files' "Pause.<name>" in the current language.
	static void Label(GameObject control, string id)
	{
		labels.Add(new SerializedTextObject { text = Text(control, "Label"), localizedTxt = Loca(id) });
	}

	/// <summary>
	/// Every control is placed, given a label whose id is "Pause." plus its own name (so
	/// "Button_Yes" gets "Pause.Button_Yes"), and then gets component T.
	/// </summary>
	static T Control<T>(GameObject panel, string name, float x, float y) where T : Selectable
	{
		GameObject go = GameAssets.Child(panel, name);
		go.transform.localPosition = new Vector3(x, y, 0f);
		Label(go, "Pause." + name);
		return go.AddComponent<T>();
	}

	// A button at (x, y) in its panel, calling the panel's function.
	static Button Button(GameObject panel, string name, float x, float y, string function)
	{
		Button b = Control<Button>(panel, name, x, y);
		// A null argument means the click sends the function with no string value.
		calls.Add(b, panel, function, null);
		return b;
	}

	static Slider Slider(GameObject panel, string name, float y, string function)
	{
		Slider s = Control<Slider>(panel, name, 0f, y);
		// Sliders start at 1, the top of Slider's default 0..1 range.
		s.value = 1f;
		calls.Add(s, panel, function, null);
		return s;
	}

	static Toggle Toggle(GameObject panel, string name, float y, string function)
	{
		Toggle t = Control<Toggle>(panel, name, 0f, y);
		calls.Add(t, panel, function, null);
		return t;
	}
}

/// <summary>
/// The persistent calls that the engine keeps in a prefab for its buttons, toggles and sliders (the target object,
/// its function, a string argument or the control's new value). They are cloned with the prefab, references
/// remapped into the copy, and hooked to the controls' events when the copy wakes.
/// </summary>
public class UICalls : MonoBehaviour
{
	/// <summary>
	/// Call is serializable so that the list is stored with the prefab.
	/// </summary>
	[Serializable]
	public class Call
	{
		public Selectable control;
		public GameObject target;
		public string function;
		public string argument;
	}

	public List<Call> calls = new List<Call>();

	/// <summary>
	/// Duplicates are not checked. The same control added twice gets two listeners in Awake.
	/// </summary>
	public void Add(Selectable control, GameObject target, string function, string argument)
	{
		calls.Add(new Call { control = control, target = target, function = function, argument = argument });
	}

	/// <summary>
	/// Each call is hooked by its control's type. Any Selectable that is not a Button, Toggle or
	/// Slider gets no listener.
	/// </summary>
	void Awake()
	{
		foreach (Call call in calls)
		{
			// Each listener below captures this copy of its own call.
			Call c = call;
			// A click sends the stored string argument. A toggle sends its new bool and a slider
			// its new float, instead of the argument.
			if (c.control is Button button)
				button.onClick.AddListener(() => c.target.SendMessage(c.function, c.argument));
			else if (c.control is Toggle toggle)
				toggle.onValueChanged.AddListener(on => c.target.SendMessage(c.function, on));
			else if (c.control is Slider slider)
				slider.onValueChanged.AddListener(v => c.target.SendMessage(c.function, v));
		}
	}
}
