/*
 * Copies its public fields onto the TrailRenderer every frame, so inspector edits apply while the
 * game runs.
 */
using UnityEngine;

public class TrailDebug : MonoBehaviour
{
	public bool TrailEnabled;
	public float WidthMultiplier;
	public float Time;

	TrailRenderer trail;

	void Awake()
	{
		trail = GetComponent<TrailRenderer>();
	}

	void Update()
	{
		trail.enabled = TrailEnabled;
		trail.widthMultiplier = WidthMultiplier;
		trail.time = Time;
	}
}
