/*
 * Holds splasher settings as one asset: bounce impulse, drop and collectable counts, letter speed,
 * prefab, state icons, help delay, sounds, camera shake, rocket trail effects, two reskins,
 * sparkles, letter feedback and three call effects.
 */
using UnityEngine;

public class SplasherData : ScriptableObject
{
	public float BounceImpulse = 45f;

	public int DropCount = 10;

	public int CollectableCount = 10;

	public float LetterSpeed = 5f;

	public Splasher PrefabSplasher;

	/// <summary>
	/// There are three icon textures, one each for a plain, empty or dead state.
	/// </summary>
	public Texture2D PlainIcon;
	public Texture2D EmptyIcon;
	public Texture2D DeadIcon;

	public float HelpDelay = 6f;

	public SoundEffect SoundEffect_Starter;

	public SoundEffect SoundEffect_Collect;

	public SoundEffect SoundEffect_Rocket;

	public SoundEffect SoundEffect_Die;

	public ShakeCameraParams ShakeCamParameters = new ShakeCameraParams(1, 5, 0.25f, 0.02f);

	public ParticleSystem RocketTrail;

	public Feedback RocketTrail_Explosion;

	public ReskinData SpecialReskinData;

	public ReskinData DocteurReskinData;

	public GameObject SpecialSparkles;

	public SplasherLetterFeedback LetterFeedback;

	/// <summary>
	/// There are three call effects: a plain one, a golden one and a vortex one.
	/// </summary>
	public Feedback CallFx;
	public Feedback CallFxGolden;
	public Feedback CallFxVortex;
}
