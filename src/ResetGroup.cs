using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The actors of one area (e.g. an arena) that are reset together instead of the whole level, and
/// the area itself: a box of the given size centred on this object.
/// </summary>
public class ResetGroup : MonoBehaviour
{
	public List<GameActor> actors = new List<GameActor>();
	public Vector3 size;

	private bool resetting;
	private List<GameActor> removedAfterReset = new List<GameActor>();

	public Bounds Bounds
	{
		get { return new Bounds(transform.position, size); }
	}

	/// <summary>
	/// Only x and y are compared, depth does not matter.
	/// </summary>
	public bool BoundsContainsPosition(Vector3 position)
	{
		Bounds b = Bounds;
		return position.x >= b.min.x && position.x <= b.max.x && position.y >= b.min.y && position.y <= b.max.y;
	}

	public void AddActor(GameActor actor)
	{
		actors.Add(actor);
	}

	public void RemoveImmediate(GameActor actor)
	{
		actors.Remove(actor);
	}

	/// <summary>
	/// While ResetActors runs, the actor is only taken out once every actor has been reset.
	/// </summary>
	public void RemoveAfterReset(GameActor actor)
	{
		if (resetting)
			removedAfterReset.Add(actor);
		else
			actors.Remove(actor);
	}

	public void ResetActors()
	{
		resetting = true;
		foreach (GameActor actor in actors)
			actor.ResetActor();
		resetting = false;

		foreach (GameActor actor in removedAfterReset)
			actors.Remove(actor);
		removedAfterReset.Clear();
	}
}
