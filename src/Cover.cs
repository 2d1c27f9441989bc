/*
 * Fades the alpha of every material on the given renderers toward fadeMin while the player's
 * position, or the camera's target position, is inside this object's BoxCollider bounds, and back
 * toward fadeMax once it leaves. Update tests the bounds each frame and calls Enter or Exit; each
 * stops the opposite fade and starts its own only if that one isn't already running. When
 * checkInstance is set, the static Instance holds the cover entered last, and a running fade stops
 * as soon as another cover takes that role.
 */
using UnityEngine;
using System.Collections;

public class Cover : GameActor
{
	static Cover Instance;

	public Renderer[] renderers;
	public float fadeSpeed = 1;
	[Range(0, 1)] public float fadeMin = 0.2f;
	[Range(0, 1)] public float fadeMax = 0.2f;
	public bool checkInstance = true;
	public bool playerPositionOnly = true;

	[Header("Ambiance")]
	public bool playInsideAmbiance = true;

	BoxCollider box;
	Coroutine fadeIn;
	Coroutine fadeOut;

	void Awake ()
	{
		box = GetComponent<BoxCollider>();
	}

	public override void ResetActor()
	{
		StopAllCoroutines();

		fadeOut = null;
		fadeIn = null;
		
		foreach(Renderer rend in renderers)
		{
			foreach(Material mat in rend.materials)
			{
				// A reset snaps straight to fadeMax with no fade.
				mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, fadeMax);	
			}
		}
	}

	void Enter ()
	{
		// The coroutine handle stays set after the fade finishes, so calling Enter every frame
		// while inside starts the fade only once; Exit clears it.
		if(renderers.Length == 0 || fadeOut != null) return;

		Instance = this;

		if(fadeIn != null)
		{
			StopCoroutine(fadeIn);
			fadeIn = null;
		}

		fadeOut = StartCoroutine(Coroutine_FadeOut());
	}

	void Exit ()
	{
		if(renderers.Length == 0 || fadeIn != null) return;

		if(fadeOut != null)
		{
			StopCoroutine(fadeOut);
			fadeOut = null;
		}
		
		fadeIn = StartCoroutine(Coroutine_FadeIn());
	}

	IEnumerator Coroutine_FadeIn ()
	{
		// Only the first renderer's material decides when the loop ends; Mathf.Min lands the alpha
		// exactly on fadeMax, so the != test can become false.
		while(renderers[0].material.color.a != fadeMax && (Instance == this || !checkInstance))
		{
			foreach(Renderer rend in renderers)
			{
				foreach(Material mat in rend.materials)
				{
					mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, Mathf.Min(mat.color.a + Time.deltaTime * fadeSpeed, fadeMax));	
				}
			}

			yield return null;
		}
	}

	IEnumerator Coroutine_FadeOut ()
	{
		while(renderers[0].material.color.a != fadeMin && (Instance == this || !checkInstance))
		{
			foreach(Renderer rend in renderers)
			{
				foreach(Material mat in rend.materials)
				{
					mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, Mathf.Max(mat.color.a - Time.deltaTime * fadeSpeed, fadeMin));	
				}
			}

			yield return null;
		}
	}
	
	void Update ()
	{
		Bounds b = box.bounds;
		if(b.Contains(playerPositionOnly ? PlayerController.Instance.transform.position : PlayerCamera.Instance.TargetPosition))
		{
			Enter();
		}
		else
		{
			Exit();
		}
	}
}
