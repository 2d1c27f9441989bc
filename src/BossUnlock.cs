/*
 * Serializable group of a count, a GameActor and a TextMesh, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class BossUnlock {
	public int count;
	public GameActor toTrigger;
	public TextMesh countText;
}
