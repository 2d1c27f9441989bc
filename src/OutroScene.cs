/*
 * Drives the ending. Start instantiates the credits prefab under creditsParent and keeps its first
 * generated tweener. StartCredit plays that tween and triggers the pinball clock music. Update
 * watches for the tween to reach its end, then hides the credits, plays the black-screen animation
 * on layer 1 and triggers the stop music. EndCredit starts the final cutscene and the post-credit
 * music, and EndScene triggers the exit.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class OutroScene : MonoBehaviour
{
    public Exit exit;
    public Transform creditsParent;
    public HOTweenComponent creditsPrefab;
    public Animator anim;

    [Header("Music")]
    public SetMusic pinballClockStart;
    public SetMusic pinballClockStop;
    public SetMusic postCreditStart;

    Tweener tweener;

	// Use this for initialization
	void Start ()
	{
        var credits = Object.Instantiate<HOTweenComponent>(creditsPrefab);
        credits.transform.position = creditsParent.position;
        credits.transform.parent = creditsParent;
        credits.gameObject.name = "Credits";
        tweener = credits.generatedTweeners[0];
    }

    public void EndScene()
    {
        exit.OnGenericTriggerEnter();
    }

    void Update()
    {
        // Progress counts as finished when position divided by duration equals exactly 1. Hiding
        // creditsParent makes this check false afterwards, so the block runs only once.
        if (creditsParent.gameObject.activeInHierarchy && tweener.position / tweener.duration == 1)
        {
            creditsParent.gameObject.SetActive(false);
            anim.Play("BlackScreenAdd", 1);
            pinballClockStop.OnGenericTriggerEnter();
        }
    }

    public void StartCredit()
    {
        tweener.Play();
        pinballClockStart.OnGenericTriggerEnter();
    }

    public void EndCredit()
    {
        anim.Play("Cutscene_Final_anim");
        postCreditStart.OnGenericTriggerEnter();
    }
}
