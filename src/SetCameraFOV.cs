/*
 * Receiver that sets the player camera's field of view to fov.
 */
using UnityEngine;

public class SetCameraFOV : Receiver
{
	public float fov = 60f;

	protected override void Execute()
	{
		PlayerCamera.Instance.Camera.fieldOfView = fov;
	}
}
