/*
 * Holds four inspector flags, one per side, each true by default.
 */
using UnityEngine;

public class TileKill : MonoBehaviour {
	public bool top = true;
	public bool bottom = true;
	public bool left = true;
	public bool right = true;
}
