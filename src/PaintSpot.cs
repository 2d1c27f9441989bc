/*
 * A plain pair of a position and a paint type, set by the constructor.
 */
using UnityEngine;

public class PaintSpot {
	public Vector3 position;
	public PaintType paintType;

	public PaintSpot(Vector3 p, PaintType t) {
		position = p;
		paintType = t;
	}
}
