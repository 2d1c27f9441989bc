/*
 * Player-detect zone that carries camera settings (distance, offset, edge constraints, priority
 * and instant flags) and registers itself with the player camera at Start. Collider bounds are
 * cached and refreshed only after a move or a reset sets RecalcBounds. When the checkpoint in
 * instantOnCheckpoint is reached, the next reset turns on all three instant flags.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraZone : PlayerDetectZone
{
	[Header("Offsets")]
	public float distance = 20f;

	[Header("Options")]
	public bool startActive = true;
	public float transitionSpeed = 5f;

	[Header("Constraints")]
	public bool leftConstraint;
	public bool rightConstraint;
	public bool topConstraint;
	public bool bottomConstraint;
	public bool doubleSided;
	public bool instantConstraints;

	public Vector2 offset;
	public int priority;

	public bool instantDistance;
	public bool instantOffset;
	public bool absoluteConstraint;
	public bool noMoveX;
	public bool noMoveY;

	public Checkpoint instantOnCheckpoint;

	internal float boundsMinX;
	internal float boundsMinY;
	internal float boundsMaxX;
	internal float boundsMaxY;
	private bool _boundsSet = false;
	private Bounds _bounds;
	/// <summary>
	/// The first read, and any read after RecalcBounds is set, recomputes the bounds; the four
	/// min/max fields are current only once this getter has run.
	/// </summary>
	internal Bounds PrecalcBounds {
		get {
			if (_boundsSet && !RecalcBounds)
				return _bounds;
			
			_boundsSet = true;
			_bounds = Collider.bounds;
			boundsMinX = _bounds.min.x;
			boundsMinY = _bounds.min.y;
			boundsMaxX = _bounds.max.x;
			boundsMaxY = _bounds.max.y;
			RecalcBounds = false;
			return _bounds;
		}
	}
	internal bool RecalcBounds = true;

	private bool turnInstant = false;

	private void Update()
	{
		// Runs in edit mode too, so moving the zone in the editor also flags a recompute.
		if (transform.position != prevPosition)
		{
			RecalcBounds = true;
			prevPosition = transform.position;
		}
	}

	private Vector3 prevPosition;
	
	protected override void Awake()
	{
		base.Awake();
		if (!startActive)
			gameObject.SetActive(false);
	}

	protected override void Start()
	{
		base.Start();

		PlayerCamera.Instance.RegisterZone(this);
	}
	public override void ResetActor()
	{
		base.ResetActor();
		if (turnInstant)
		{
			instantConstraints = true;
			instantDistance = true;
			instantOffset = true;
			turnInstant = false;
		}
		RecalcBounds = true;
	}
	public override void OnCheckpoint(Checkpoint checkpoint)
	{
		base.OnCheckpoint(checkpoint);
		if (checkpoint == instantOnCheckpoint)
			turnInstant = true;
	}
}
