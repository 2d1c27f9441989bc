/*
 * Keeps the particle children of a scaled liquid sprite in step with its scale. Update compares
 * localScale with the stored copy and, on a change, moves Particules_Limit to the sprite's top
 * edge, cancels the parent scale on it, and sets the bubble emission rate and lifetime from the
 * static reference values.
 */
using UnityEngine;

public class DynamicLiquidScale : GameActor
{
	public static float ReferenceRateBubbles = 2;
	public static float ReferenceRateLimit = 3;
	public static float ReferenceLifeTime = 0.8f;

	Transform ferrShape;
	Vector3 scale;

	SpriteRenderer sr;
	ParticleSystem bubles;
	ParticleSystem.EmissionModule bubles_em;

	public override void ResetActor ()
	{
		bubles.Clear();
	}

	protected override void Start ()
	{
		base.Start();

		scale = transform.localScale;

		ferrShape = transform.FindChild("Particules_Limit");

		sr = GetComponent<SpriteRenderer>();
		bubles = transform.FindChild("LiquidBubbles").GetComponent<ParticleSystem>();
		bubles_em = bubles.emission;
	}

	void Update ()
	{
		if(scale != transform.localScale)
		{
			// save scale
			scale = transform.localScale;

			// adjust limit particules
			Vector3 pos = transform.position + Vector3.up * sr.bounds.extents.y;
			ferrShape.position = pos;
			// Inverse scale cancels the parent's: a scale of 2 by 4 gives 0.5 by 0.25.
			ferrShape.localScale = new Vector3(1/ transform.localScale.x, 1 / transform.localScale.y, 1);

			// adjust bubbles particules
			bubles_em.rate = new ParticleSystem.MinMaxCurve(scale.x * ReferenceRateBubbles);
			// For example, a y scale of 2 gives a lifetime of 1.6 with the 0.8 reference.
			bubles.startLifetime = scale.y * ReferenceLifeTime;
		}
	}
}
