/*
 * Plays a HOTween animation forward or backward by hand rather than letting it run: each frame
 * Update moves a 0–1 cursor toward the end or the start, depending on sign, and jumps the tweener
 * to it. Show fixes the direction. ShowAndHide plays forward for two seconds and then back. On the
 * object named SplasherIconsParent, each call also plays or pauses the first tweener of every
 * child HOTweenComponent. Start must have fetched the tweener before Update can drive it.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

public class AnimatedHUDElement : GameActor
{
    /// <summary>
    /// Passed to tweener.GoTo every frame and clamped to [0,1]; it moves one unit per unscaled
    /// second.
    /// </summary>
    private float cursor = 0f;
    private Tweener tweener;
    
    private bool IsSplasherIconParent = false;

    /// <summary>
    /// +1 moves the cursor toward 1 (shown), -1 toward 0 (hidden); starting at -1 keeps the element
    /// hidden.
    /// </summary>
    private float sign = -1f;

    public override void ResetActor()
    {
        StopAllCoroutines();
        cursor = 0f;
        sign = -1f;

        if( name == "SplasherIconsParent")
        {
            IsSplasherIconParent = true;
        }
    }

    protected override void Start()
    {
        base.Start();

        tweener = GetComponent<HOTweenComponent>().generatedTweeners[0];

        if (name == "SplasherIconsParent")
        {
            IsSplasherIconParent = true;
        }
    }

    public void ShowAndHide()
    {
        if (!GameManager.showHud)
        {
            return;
        }
        // Restarting the coroutine resets its two-second wait, so repeated calls extend the
        // display instead of letting an older run hide it early.
        StopCoroutine("CoroutineSign");
        StartCoroutine("CoroutineSign");
    }

    public void Show(bool yes)
    {
        if (!GameManager.showHud)
        {
            return;
        }
        // Cancels a running ShowAndHide so its delayed sign = -1 cannot override this choice.
        StopCoroutine("CoroutineSign");
        sign = yes ? 1f : -1f;

        if (IsSplasherIconParent)
        {
            HOTweenComponent[] components = GetComponentsInChildren<HOTweenComponent>();
            foreach (HOTweenComponent c in components)
            {
                // GetComponentsInChildren also returns this object's own component, and its
                // tweener is skipped because Update drives it.
                if (c.gameObject != this.gameObject)
                {
                    if (yes)
                        c.generatedTweeners[0].Play();
                    else
                        c.generatedTweeners[0].Pause();
                }
            }
        }

        
    }

    void Update()
    {
        // Unscaled time keeps this moving while the game is paused; e.g. sign 1, cursor 0.9, a
        // 0.25 s frame gives 1.15, which is clamped to 1.
        cursor = Mathf.Clamp(cursor + sign * Time.unscaledDeltaTime, 0f, 1f);
        tweener.GoTo(cursor);
    }

    IEnumerator CoroutineSign()
    {
        sign = 1f;
        if (IsSplasherIconParent)
        {
            HOTweenComponent[] components = GetComponentsInChildren<HOTweenComponent>();
            foreach (HOTweenComponent c in components)
            {
                if (c.gameObject != this.gameObject)
                    c.generatedTweeners[0].Play();
            }
        }

        yield return new WaitForSeconds(2);
        sign = -1f;
        if (IsSplasherIconParent)
        {
            HOTweenComponent[] components = GetComponentsInChildren<HOTweenComponent>();

            foreach (HOTweenComponent c in components)
            {
                if (c.gameObject != this.gameObject)
                    c.generatedTweeners[0].Pause();
            }
        }
    }

}
