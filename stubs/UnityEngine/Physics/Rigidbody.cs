// Stand-in for the engine's rigidbody and spring joint: they keep the values set on them; no force is applied
// and nothing is simulated (a body moves only when its position is set).
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		Vector3 bodyVelocity;
		[System.NonSerialized] bool sleeping;

		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public float drag;
		public float mass = 1f;

		public Vector3 velocity
		{
			get { return bodyVelocity; }
			set { bodyVelocity = value; sleeping = false; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void MovePosition(Vector3 p) => transform.position = p;

		// No force is applied: the stand-in simulates nothing.
		public void AddForce(Vector3 force, ForceMode mode) { sleeping = false; }

		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

		public void Sleep() => sleeping = true;
		public void WakeUp() => sleeping = false;
		public bool IsSleeping() => sleeping;
	}

	public class SpringJoint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 connectedAnchor;
		public bool autoConfigureConnectedAnchor = true;
		public float spring = 10f;
		public float damper = 0.2f;
		public float minDistance;
		public float maxDistance;
		public float breakForce = float.PositiveInfinity;
		public bool enableCollision;
		public bool enablePreprocessing = true;
	}
}
