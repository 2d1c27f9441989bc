/*
 * Holds inspector settings only: a big-angle flag, a cycle offset from 0 to 1, and a reverse flag.
 */
using UnityEngine;

public class AngleAnchor : MonoBehaviour {
	public bool bigAngle = false;
	[Range(0.0f, 1.0f)]
	public float cycleOffset = 0;
	public bool reverse = false;
}
