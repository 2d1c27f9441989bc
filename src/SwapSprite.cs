/*
 * A Receiver that sets each listed SpriteRenderer to its configured sprite when it executes, and
 * back to startSprite when the actor is reset, unless NoReset is set.
 */
using System;
using UnityEngine;

[Serializable]
public class SwapSpriteSet
{
    public SpriteRenderer toSwap;
    public Sprite sprite;
    public Sprite startSprite;
    public int layer;
}

public class SwapSprite : Receiver
{
    public SwapSpriteSet[] swapSets;

    public override void ResetActor()
    {
        base.ResetActor();

        // Under NoReset, the swapped sprites are kept across resets.
        if (NoReset) return;

        foreach (SwapSpriteSet set in swapSets)
            set.toSwap.sprite = set.startSprite;
    }

    protected override void Execute()
    {
        foreach (SwapSpriteSet set in swapSets)
            set.toSwap.sprite = set.sprite;
    }
}
