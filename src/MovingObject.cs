using UnityEngine;

/// <summary>
/// Sits on a moving platform; Delta is how far it moved during the last frame.
/// </summary>
public class MovingObject : MonoBehaviour
{
	public Vector3 Delta { get; private set; }

	private Vector3 lastPosition;

	void OnEnable()
	{
		lastPosition = transform.position;
		Delta = Vector3.zero;
	}

	void LateUpdate()
	{
		Delta = transform.position - lastPosition;
		lastPosition = transform.position;
	}
}
