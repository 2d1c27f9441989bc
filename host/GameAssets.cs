// The GameData asset and its sub-assets, made in code with blank placeholders for art (silent clips, a blank
// sprite, solid textures). Other hosts' Fill(gd) methods add the sub-assets their scenes need.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class GameAssets
{
	public static GameData Data;
	public static AudioMixer Mixer;
	public static AudioMixerGroup SfxGroup;
	public static AudioClip Silence;
	public static Sprite BlankSprite;

	static readonly string[] actions =
	{
		"Horizontal", "Vertical", "Action", "AltAction", "Menu", "Back", "Start", "Select", "DPadY", "DPadX",
		"LB", "RB", "LeftTrigger", "RightTrigger", "LeftStickClick", "RightStickClick", "RightStickX", "RightStickY"
	};

	public static void Build()
	{
		Mixer = new AudioMixer { name = "Master" };
		SfxGroup = new AudioMixerGroup(Mixer, "SFX");
		Silence = AudioClip.Create("Silence", 4410, 1, 44100, false);
		BlankSprite = Sprite.Create(Solid(4, 4, Color.white), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));

		Data = ScriptableObject.CreateInstance<GameData>();
		Data.name = "GameData";
		Blank(Data, 0);

		SoundData sound = Data.SoundData;
		sound.master = Mixer;
		sound.PausedSnapshot = new AudioMixerSnapshot(Mixer, "Paused");
		sound.UnpausedSnapshot = new AudioMixerSnapshot(Mixer, "Unpaused");
		sound.WarpzoneSnapshot = new AudioMixerSnapshot(Mixer, "Warpzone");
		sound.SilenceSnapshot = new AudioMixerSnapshot(Mixer, "Silence");

		// One paint and mask colour per PaintType value; the mask colours are distinct and exact in 8 bits,
		// since the overlays keep 8-bit pixels and the mask colour of a pixel is looked up by value.
		int paintTypes = Enum.GetValues(typeof(PaintType)).Length;
		Data.PaintColors = new List<Color>();
		Data.PaintMaskColors = new List<Color>();
		Data.PaintMaskTextures = new List<Texture2D>();
		for (int i = 0; i < paintTypes; i++)
		{
			Color mask = new Color32((byte)(20 * (i + 1)), (byte)(255 - 20 * i), (byte)(10 * i), 255);
			Data.PaintColors.Add(new Color32((byte)(30 * i), 128, (byte)(255 - 30 * i), 255));
			Data.PaintMaskColors.Add(mask);
			Data.PaintMaskTextures.Add(Solid(48, 48, mask));
		}
		Data.PaintTextures = new List<Texture2D> { Solid(48, 48, Color.white), Solid(48, 48, Color.white) };
		Data.PaintTexturesSmall = new List<Texture2D> { Solid(32, 32, Color.white), Solid(32, 32, Color.white) };
		Data.WaterMask = Solid(48, 48, Color.white);
		Data.HubData.MedalColors = new[] { Color.black, new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.75f), Color.yellow, Color.cyan };

		Data.HubName.id = "Levels.Hub";
		Data.LevelMetaDataList = new List<LevelMetaData>();
		foreach (string scene in Scenes.Levels)
		{
			LevelMetaData level = Level(scene);
			level.progression = scene[0] == 'A' ? GameProgression.Water : scene[0] == 'B' ? GameProgression.Stickink : GameProgression.Bouncink;
			Data.LevelMetaDataList.Add(level);
		}
		Data.speedrunMetaDataList = new List<LevelMetaData> { Level("SpeedrunSelfish"), Level("SpeedrunFull"), Level("SpeedrunAny") };

		GameObject rewired = Engine.NewAsset("Rewired Input Manager");
		InputManager im = rewired.AddComponent<InputManager>();
		for (int i = 0; i < actions.Length; i++)
			im.actions.Add(new InputAction { id = i, name = actions[i] });
		Data.reinputManager = im;
		Data.cullingHackCamera = Engine.NewAsset("CullingHackCamera").AddComponent<Camera>();

		// The prefabs the code loads from Resources: the loading screen and the notice box.
		GameObject loading = new GameObject("UILoading");
		loading.AddComponent<Canvas>();
		LocalizedTexts loadingText = loading.AddComponent<LocalizedTexts>();
		loadingText.locaObjects = new[] { new SerializedTextObject { text = Child(loading, "Text").AddComponent<Text>(), localizedTxt = new LocalizedString { id = "Consoles.Loading" } } };
		Resources.Register("UILoading", loading);
		GameObject notice = new GameObject("UINotice");
		notice.AddComponent<Canvas>();
		UINotice n = notice.AddComponent<UINotice>();
		n.NoticeText = Child(notice, "Text").AddComponent<Text>();
		n.YesButton = Child(notice, "Yes").AddComponent<Button>();
		Child(n.YesButton.gameObject, "Text").AddComponent<Text>();
		notice.AddComponent<UICalls>().Add(n.YesButton, notice, "ClickedYes", null);
		Resources.Register("UINotice", notice);

		LanguageAssets.Fill(Data);
		LevelAssets.Fill(Data);
		HubAssets.Fill(Data);
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static LevelMetaData Level(string scene)
	{
		LevelMetaData level = ScriptableObject.CreateInstance<LevelMetaData>();
		level.name = scene;
		level.SceneName = scene;
		level.LevelName = new LocalizedString { id = "Levels." + scene };
		return level;
	}

	public static Texture2D Solid(int width, int height, Color color)
	{
		Texture2D tex = new Texture2D(width, height);
		Color[] pixels = new Color[width * height];
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = color;
		tex.SetPixels(pixels);
		tex.Apply();
		return tex;
	}

	/// <summary>
	/// Gives every empty serialized field of a data asset what the engine's asset would hold: a sub data asset
	/// (filled the same way), a silent clip, the blank sprite, a solid texture, the SFX mixer group, an instance
	/// of a serializable class, an empty list or array. Prefabs and scene objects are left to the hosts.
	/// </summary>
	public static void Blank(object target, int depth)
	{
		for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.GetValue(target) != null)
					continue;
				object v = Placeholder(f.FieldType, f.Name, depth);
				if (v != null)
					f.SetValue(target, v);
			}
	}

	static object Placeholder(Type type, string name, int depth)
	{
		if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && depth < 4)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(type);
			so.name = name;
			Blank(so, depth + 1);
			return so;
		}
		if (type == typeof(AudioClip))
			return Silence;
		if (type == typeof(Sprite))
			return BlankSprite;
		if (type == typeof(Texture2D))
			return Solid(4, 4, Color.white);
		if (type == typeof(AudioMixerGroup))
			return SfxGroup;
		if (type == typeof(AudioClip[]))
			return new[] { Silence };
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly == typeof(GameData).Assembly
			&& type.GetConstructor(Type.EmptyTypes) != null)
		{
			object o = Activator.CreateInstance(type);
			Blank(o, depth + 1);
			return o;
		}
		return null;
	}
}
