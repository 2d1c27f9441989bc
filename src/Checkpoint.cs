/*
 * Checkpoint zone whose validation does its work once. It copies its suicide and collectable-reset
 * flags into static fields, raises CheckpointReached to registered listeners, marks its
 * noResetActors NoReset and plays the appear animation. At Start it raycasts down to find the
 * ground point used as the respawn position. Visual checkpoints spawn a visual attached to that
 * ground. On reset outside a vortex, the current checkpoint re-fires its trigger on the next
 * Update.
 */
using UnityEngine;
using System.Linq;

public class Checkpoint : PlayerDetectZone
{
	public static bool DontAllowSuicide = false;
	public static bool DontResetCollectables = false;

	public delegate void OnCheckpointReached(Checkpoint checkpoint);
	public event OnCheckpointReached CheckpointReached;

	public GameActor[] noResetActors;

	public bool visual = true;
	public bool dontResetCollectables = false;
	public bool dontAllowSuicide;

	protected Animator anim;

	private Vector3 playerPosition;
	public Vector3 PlayerPosition
	{
		get
		{
			// Visual checkpoints shift the position 4 units along transform.right, e.g. (10,0,0)
			// facing right becomes (14,0,0).
			return visual ? playerPosition + transform.right*4f : playerPosition;
		}
		set
		{
			playerPosition = value;
		}
	}
	public Vector3 PlayerPositionNoOffset { get { return playerPosition; } }

	private Transform groundTransform;

	[HideInInspector]
	public SpriteRenderer Arrow;
	public Transform textTransform;
	public TextMesh PB_Text;

	/// <summary>
	/// Subscribes the listener to every non-null checkpoint; calling this twice subscribes it
	/// twice.
	/// </summary>
	public static void Register(CheckpointListener l)
	{
		foreach (Checkpoint c in GameManager.Instance.checkPoints)
		{
			if (c)
				c.CheckpointReached += new OnCheckpointReached(l.OnCheckpoint);
		}
	}

	private bool alreadyValidated;

	protected bool forceTrigger;

	public override void ResetActor()
	{
		base.ResetActor();
		// While the player is inside a vortex, forceTrigger keeps its previous value.
		if(!ArenaVortex.ResetAtVortex)
			forceTrigger = GameActor.GM.CurrentCheckpoint == this;
	}
	protected override void Start()
	{
		base.Start();
		ComputePlayerPosition();

		if (visual)
		{
			GameObject go = Instantiate(GD.CheckpointData.CheckpointVisual);
			anim = go.GetComponent<Animator>();
			go.transform.position = playerPosition;
			go.GetComponent<ParentExecuteFunction>().parentObject = gameObject;
			go.transform.parent = groundTransform;

			Arrow = go.GetComponentsInChildren<SpriteRenderer>().First(s=>s.name == "Arrow");
			PB_Text = go.GetComponentsInChildren<TextMesh>().First(s => s.name == "PB_Text");
			PB_Text.gameObject.SetActive(false);
			// A left-facing checkpoint flips the visual but keeps the Text child and PB_Text
			// facing +X.
			if (transform.right.x < 0)
			{
				go.transform.right = Vector3.left;
				go.transform.FindChild("Text").right = Vector3.right;
				PB_Text.transform.right = Vector3.right;
			}
		}
	}
	
	private void Update()
	{
		if (forceTrigger)
		{
			OnGenericTriggerEnter();
			forceTrigger = false;
		}
	}

	public override int GetCollectableCount()
	{
		return visual ? GD.CheckpointData.CheckpointCollectabeCount : 0;
	}
	protected override void NotifyClients()
	{
		base.NotifyClients();
		Validate();
	}

	protected virtual void Validate()
	{
		if (alreadyValidated)
			return;

		ForceValidation();

		NotifyNoResets();

		if (visual)
			anim.Play("CheckpointAppear");

		alreadyValidated = true;
	}

	protected void NotifyNoResets()
	{
		foreach (GameActor ga in noResetActors)
		{
			// Every GameActor component on each listed object is marked, not only the referenced
			// one.
			GameActor[] gas = ga.GetComponents<GameActor>();
			foreach (GameActor _ga in gas)
				_ga.NoReset = true;
		}
	}

	public void ForceValidation()
	{
		DontAllowSuicide = dontAllowSuicide; 
		DontResetCollectables = dontResetCollectables;
		CheckpointReached(this);
	}
	
	protected void ComputePlayerPosition()
	{
		RaycastHit hit;

		// Casts up to 500 units down against collision layers. With no hit, playerPosition keeps
		// its previous value and groundTransform stays null.
		if (Physics.Raycast(transform.position, Vector3.down, out hit, 500f, GameManager.LM_COLLISIONS))
		{
			playerPosition = hit.point;
			groundTransform = hit.transform;
		}
	}

	protected override void DrawIcon()
	{
		Gizmos.DrawIcon(transform.position, "CheckpointIcon.png", true);
	}

	public void PlaySound()
	{
		GD.CheckpointData.ActivationFeedback.Play(PlayerPositionNoOffset);
	}
	public virtual void Explode()
	{
		Essence.AddExplosion(GD.CheckpointData.CheckpointCollectabeCount, anim.transform.FindChild("Ball").position, 120);
		PlayerCamera.Instance.Shake(GD.CheckpointData.ShakeCamParameters);
	}
	void PopSparkles()
	{
		FeedbackObject feedback = GD.FeedbackData.RobotHit.Play(anim.transform.FindChild("Ball").position, transform);
		if (feedback)
			feedback.transform.rotation *= Quaternion.AngleAxis(Random.Range(-50f, 50f), Vector3.up);
	}
}
