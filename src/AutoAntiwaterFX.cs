/*
 * Detaches an object carried by a parent HOTween tween and plays its effects the first time its
 * height changes, snapping it onto the ground found under the tween's path. Start reads the first
 * tween's end offset, raycasts down to store the ground height, registers with Checkpoint, and
 * reparents the tween effect to the original parent. A coroutine started in OnEnable switches
 * LateUpdate's work on or off every half second by squared distance to the player. Once triggered,
 * the object stays detached until a checkpoint reset that NoReset doesn't block restores its
 * parent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AutoAntiwaterFX : GameActor, CheckpointListener
{
	bool triggered;
	float height;
	float lastY;
	Transform initParent;
	PlayFX appearFx;
	PlayFX tweenFx;

	float ANTIWATER_UPDATE_DISTANCE = 64000;
	bool DEBUG_UPDATE_ENABLED = true;

	private Coroutine rt;

	protected override void Start ()
	{
		base.Start();

		initParent = transform.parent;
		lastY = transform.position.y;

		// get destination position
		Vector3 pos = GetComponentInParent<HOTweenComponent>().tweenDatas[0].propDatas[0].endValVector3;
		Vector3 dest = transform.position + pos;

		// find ground point
		RaycastHit hit;
		// Casts from whichever of the start and end positions is higher, so the ray begins above
		// the whole vertical path of the tween.
		if(Physics.Raycast(dest.y > transform.position.y ? dest : transform.position, Vector3.down, out hit, GameActor.GD.RaycastMaxDist, GameManager.LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID))
		{
			height = hit.point.y;
		}

		Checkpoint.Register(this);

		// init effects
		appearFx = GetComponent<PlayFX>();
		tweenFx = transform.GetChild(0).GetComponentInChildren<PlayFX>();
		tweenFx.transform.parent = initParent;
	}

	public override void ResetActor ()
	{
		if(NoReset || !gameObject.activeInHierarchy) return;

		StartCoroutine(CoroutineLateReset());
	}

	private void OnEnable()
	{
		if (rt != null)
		{
			StopCoroutine(rt);
			rt = null;
		}
		rt = StartCoroutine(OptimizedDistanceActivation());
	}

	IEnumerator CoroutineLateReset ()
	{
		yield return new WaitForEndOfFrame();

		triggered = false;

		// return to init parent if not already done
		if(!transform.parent)
		{
			transform.parent = initParent;
			transform.localPosition = Vector3.zero;
		}

		// Refreshing lastY stops the restored height from counting as a move on the next
		// LateUpdate.
		lastY = transform.position.y;
	}

	IEnumerator OptimizedDistanceActivation()
	{
		float CUSTOM_ACTIVATION_UPDATE_DISTANCE = ANTIWATER_UPDATE_DISTANCE;
		if (SceneManager.GetActiveScene().name == "A_Boss" || SceneManager.GetActiveScene().name == "B_Boss" || SceneManager.GetActiveScene().name == "C_Boss" || SceneManager.GetActiveScene().name == "A3" || SceneManager.GetActiveScene().name == "C3" || SceneManager.GetActiveScene().name == "C4" || SceneManager.GetActiveScene().name == "C7")
		{
			CUSTOM_ACTIVATION_UPDATE_DISTANCE = 6400;
		}
		while (true)
		{
			if (PlayerController.Instance != null)
			{
				
				// This is a squared distance, so 64000 is about 253 units, and the 6400 used in
				// the listed scenes is 80 units.
				if((transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_ACTIVATION_UPDATE_DISTANCE)
				{
					DEBUG_UPDATE_ENABLED = true;
				}
				else
				{
					DEBUG_UPDATE_ENABLED = false;
				}
			}
			else
			{
				DEBUG_UPDATE_ENABLED = false;
			}

			yield return new WaitForSeconds(0.5f);

		}
	}

	void LateUpdate ()
	{
		if(triggered || DEBUG_UPDATE_ENABLED == false) return;

		// if transform.position.y changed, we are on the ground
		if(transform.position.y != lastY)
		{
			// detach visual
			transform.parent = null;
			// The object is moved onto the stored ground height with z set to 0.
			transform.position = new Vector3(transform.position.x, height, 0);

			// activate visual effect
			appearFx.OnGenericTriggerEnter();
			tweenFx.OnGenericTriggerEnter();

			// jump isn't triggered again until checkpoint reset
			triggered = true;
		}
	}
		
	public void OnCheckpoint (Checkpoint checkpoint)
	{
		// If the object has triggered by the time a checkpoint is reached, NoReset makes
		// ResetActor return early, so the played state survives later resets.
		NoReset = triggered;
	}
}
