/*
 * Hides the backpack sprite on the first contact with a collider tagged Deadly that belongs to a
 * Liquid or a Chaser, and plays a tiny splash at that collider's top edge. ResetActor does
 * nothing, so the sprite stays hidden after a reset.
 */
using UnityEngine;

public class Backpack : GameActor
{
    SpriteRenderer spriteRenderer;

    public override void ResetActor()
    {

    }

    void Awake()
    {
        spriteRenderer = transform.FindChild("BackpackSprite").GetComponent<SpriteRenderer>();
    }

    protected virtual void OnCollisionEnter(Collision c)
    {
        // A new contact is handled the same way as an ongoing one, so the first touch already
        // counts.
        OnCollisionStay(c);
    }

    protected virtual void OnCollisionStay(Collision c)
    {
        // Once the sprite is hidden, later contacts are ignored, so the splash plays only once.
        if (!spriteRenderer.enabled)
            return;

        if (c.collider.tag == "Deadly")
        {
            if (c.collider.GetComponentInParent<Liquid>() || c.collider.GetComponentInParent<Chaser>())
            {
                spriteRenderer.enabled = false;
                GD.FeedbackData.AntiwaterSplash_Tiny.Play(new Vector3(transform.position.x, c.collider.bounds.max.y), null, true, false);
            }
        }
    }
}
