// Scene 0, the title: the objects and components that the code needs in it. The animators' first states
// (their controllers' default states) are played here; their placeholder clips fire the events the title's
// timeline fires: the opening starts the title animation, the title animation starts the music loop and
// opens the second press, the fade-out starts the game, the intro ends (or is skipped) into the first level.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class TitleScene
{
	public const float OpeningLength = 3f;
	public const float EnableStartTime = 2f;
	public const float FadeOutLength = 1f;

	public static void Build()
	{
		GameObject title = new GameObject("TitleScreen");
		title.SetActive(false);
		Animator anim = title.AddComponent<Animator>();
		anim.SetStateClip("Opening", LevelAssets.Clip("Opening", OpeningLength, new AnimationEvent { functionName = "PlayTitleScreenAnim", time = OpeningLength }));
		anim.SetStateClip("StartFadeOut", LevelAssets.Clip("StartFadeOut", FadeOutLength, new AnimationEvent { functionName = "StartGame", time = FadeOutLength }));
		anim.Play("Opening");

		GameObject timeline = GameAssets.Child(title, "TitleScreenAnim");
		Animator titleAnim = timeline.AddComponent<Animator>();
		titleAnim.SetStateClip("Intro", LevelAssets.Clip("Intro", EnableStartTime + 1f,
			new AnimationEvent { functionName = "PlayMusicLoop", time = 1f },
			new AnimationEvent { functionName = "EnableStartAction", time = EnableStartTime }));

		// The notices (e.g. a controller unplugged) take the menu input through the event system.
		new GameObject("EventSystem").AddComponent<EventSystem>().gameObject.AddComponent<UIEOEInputModule>();

		GameObject intro = new GameObject("IntroScene");
		intro.SetActive(false);
		IntroScene introScene = intro.AddComponent<IntroScene>();
		introScene.data = GameAssets.Data;
		Animator introAnim = intro.AddComponent<Animator>();
		introAnim.SetStateClip("Intro", LevelAssets.Clip("Intro", TitleScreen.IntroDuration, new AnimationEvent { functionName = "EndScene", time = TitleScreen.IntroDuration }));
		introAnim.SetStateClip("Skip", LevelAssets.Clip("Skip", 0.5f, new AnimationEvent { functionName = "EndScene", time = 0.5f }));
		introAnim.Play("Intro");

		TitleScreen screen = title.AddComponent<TitleScreen>();
		screen.gameData = GameAssets.Data;
		screen.introScene = intro;
		screen.music = Music("Music");
		screen.musicIntro = Music("MusicIntro");
		screen.musicOneShot = Music("MusicOneShot");
		screen.ploufSound = GameAssets.Child(title, "Plouf").AddComponent<AudioSource>();
		screen.ploufSound.clip = GameAssets.Silence;
		screen.titleScreenAnim = titleAnim;
		timeline.AddComponent<TitleScreenAnim>().titleScreen = screen;

		LocalizedTexts texts = title.AddComponent<LocalizedTexts>();
		texts.localizeAtStart = false;
		texts.locaObjects = new[] { Localized(title, "PressToPlay", "Title.PressToPlay"), Localized(title, "PressStart", "Title.PressStart") };

		LanguageLogo logo = title.AddComponent<LanguageLogo>();
		logo.chineseTitle = GameAssets.Child(title, "TitleChinese").AddComponent<SpriteRenderer>();
		logo.japaneseTitle = GameAssets.Child(title, "TitleJapanese").AddComponent<SpriteRenderer>();
		logo.chineseTitle.sprite = logo.japaneseTitle.sprite = GameAssets.BlankSprite;

		title.SetActive(true);
	}

	static SerializedTextObject Localized(GameObject parent, string name, string id)
	{
		GameObject go = GameAssets.Child(parent, name);
		go.AddComponent<MeshRenderer>();
		return new SerializedTextObject { textMesh = go.AddComponent<TextMesh>(), localizedTxt = new LocalizedString { id = id } };
	}

	static AudioSource Music(string name)
	{
		AudioSource source = null;
		Engine.MakeAssets(() => source = new GameObject(name).AddComponent<AudioSource>());
		source.clip = GameAssets.Silence;
		source.loop = name != "MusicIntro";
		return source;
	}
}
