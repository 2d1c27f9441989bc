/*
 * Each frame, maps the player's distance to this object onto an AudioMixer parameter, linearly
 * between minValue and maxValue, reversed when inverted is set.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioCursorByDistance : MonoBehaviour
{
	public AudioMixer mixer;
	public string param;
	public bool inverted;

	[Header("Distance")]
	public float minDist;
	public float maxDist;

	[Header("Value Range")]
	public float minValue;
	public float maxValue;

	void Update ()
	{
		float distance = Vector3.Distance(PlayerController.Instance.transform.position, transform.position);
		// For example, minDist 2, maxDist 10 and distance 6 give 0.5, and anything closer than 2
		// clamps to 0.
		float percent = Mathf.Clamp01((distance - minDist) / (maxDist - minDist));

		mixer.SetFloat(param, minValue + (inverted ? 1 - percent: percent) * (maxValue - minValue));
	}
}
