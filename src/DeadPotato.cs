/*
 * Randomly rotates the object about Z at start while keeping its "Particles" child's orientation
 * unchanged.
 */
using UnityEngine;

public class DeadPotato : MonoBehaviour
{
	void Start()
	{
		RandomizeRotation();
	}

	public void RandomizeRotation()
	{
		Transform t = transform.FindChild("Particles");
		if (t)
			t.parent = null;
		transform.localRotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.forward);
		if (t)
			t.parent = transform;
	}
}
