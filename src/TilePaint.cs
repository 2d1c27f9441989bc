using UnityEngine;

/// <summary>
/// Sits on a paintable tile, beside its Animator; plays the tile's bounce when a character
/// bounces off the paint on it.
/// </summary>
public class TilePaint : MonoBehaviour
{
	public string bounceState = "Bounce";

	private Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator>();
	}

	public void AnimateBounce()
	{
		anim.Play(bounceState, 0, 0f);
	}
}
