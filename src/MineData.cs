/*
 * Holds a mine's drop count and collectable count as a serialized asset.
 */
using UnityEngine;

public class MineData : ScriptableObject
{
	public int DropCount = 4;

	public int CollectableCount = 2;
}
