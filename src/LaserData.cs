using UnityEngine;

/// <summary>
/// Holds laser settings for two setups, a normal one and a trap one, each with its own line and
/// contact-particle prefab. It also holds sleep colors, sound loops, a set-off feedback, ray
/// radius, frequency, width ranges and a back-to-sleep delay.
/// </summary>
public class LaserData : ScriptableObject
{
	public GameObject LaserLine;
	public GameObject ContactParticles;

	public GameObject LaserLine_Trap;
	public GameObject ContactParticles_Trap;

	public Color SleepColor;
	public Color SleepColorAlerted;

	public SoundEffect ContactSoundLoop;
	public SoundEffect RaySoundLoop;

	public SoundEffect TrapBlastSound;

	public Feedback SetOffFeedback;

	public float RayRadius = 0.5f;

	public float Frequency = 0.05f;

	/// <summary>
	/// Widths come in min/max pairs: 0.5 to 1.5 by default, and 0.2 to 0.5 for sleep. No code here
	/// keeps Min at or below Max.
	/// </summary>
	public float MinWidth = 0.5f;
	public float MaxWidth = 1.5f;

	public float BackToSleepDelay = 2f;

	public float MinWidth_sleep = 0.2f;

	public float MaxWidth_sleep = 0.5f;
}
