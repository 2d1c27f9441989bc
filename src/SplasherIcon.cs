/*
 * Shows a splasher status icon with an animator and a HOTween tweener. Start hides both until
 * Appear is called, and SetState picks an animation clip from the state and from whether a
 * transition is wanted. For saved states, LateUpdate then swaps in the reskin sprite.
 */
using UnityEngine;
using Holoville.HOTween;

public class SplasherIcon : MonoBehaviour
{
	private SpriteRenderer spriteRenderer;
    Animator anim;
	Tweener tweener;

	SplasherState state = SplasherState.NotSaved;
	
	#region Accessors
	public Sprite reskinSprite
	{
		get;
		set;
	}
	#endregion


	void Start () 
	{


		// Uses only the first tweener produced by the HOTweenComponent on this object.
		tweener = GetComponent<HOTweenComponent>().generatedTweeners[0];
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        anim = GetComponent<Animator>();

        spriteRenderer.enabled = false;
        anim.enabled = false;

    }
    
    public void Appear()
    {
        spriteRenderer.enabled = true;
        anim.enabled = true;

        tweener.Play();
	}

	/// <summary>
	/// With transition true the entry clip plays, such as "Validation" for Saved; with false the
	/// idle clip of that state plays directly.
	/// </summary>
	public void SetState(SplasherState s, bool transition)
	{
		state = s;
		
		switch(state)
		{
		case SplasherState.Saved:
			anim.Play(transition ? "Validation" : "SavedIdle");
			break;
			
		case SplasherState.NotSaved:
			anim.Play(transition ? "Init" : "NotSavedIdle");
			break;
			
		case SplasherState.AlreadySaved:
			GetComponent<Animator>().Play(transition ? "InitAlready" : "AlreadyIdle");
			break;
			
		case SplasherState.Dead:
			anim.Play(transition ? "Death" : "DeadIdle");
			break;
		}
	}
	
	/// <summary>
	/// LateUpdate runs after the animator has applied its sprite, so for Saved and AlreadySaved
	/// states the reskin sprite replaces the animated one on every frame.
	/// </summary>
	void LateUpdate()
	{
		// C'est pour pouvoir changer de skin : on ne prend pas le sprite de l'animateur
		if(state == SplasherState.Saved || state == SplasherState.AlreadySaved)
		{
			spriteRenderer.sprite = reskinSprite;
		}
	}
	
	void SetSortingOrder(int order)
	{
		spriteRenderer.sortingOrder = order;
	}

	public void RestartTween()
	{
		tweener.Restart();
	}
}
