/*
 * Paint-reactive blob that multiplies when hit by matching paint and reports its creation and
 * removal through events. HandlePaintShot spawns a copy of the same kind and raises AddMucus. Kill
 * or Desapear raise KillMucus so listeners can drop the blob.
 */
using UnityEngine;

public class Mucus : GameActor
{
	public static int Prio = 0;

	public delegate void OnAddMucus(Mucus newMucus);
	public delegate void OnKillMucus(Mucus removedMucus);

	public event OnKillMucus KillMucus;
	public event OnAddMucus AddMucus;

	public override void ResetActor()
	{
            Destroy(gameObject);
    }

	void OnCollisionEnter(Collision col)
	{
	}

	public void HandlePaintShot(PaintBullet bullet)
	{
        if ((tag == "Bouncy" && bullet.PaintType == PaintType.BouncyPaint) || 
            (tag == "Sticky" && bullet.PaintType == PaintType.StickyPaint))
		{
			// The copy is placed one diameter back along the bullet's path.
			GameObject go = (GameObject)Instantiate((tag == "Bouncy") ? GD.MucusData.PrefabBouncyMucus : ((tag == "Sticky") ? GD.MucusData.PrefabStickyMucus : GD.MucusData.PrefabDeadlyMucus), transform.position - bullet.Direction * GetComponent<SphereCollider>().radius * 2, Quaternion.identity);
			// Incrementing the shared Prio first draws each new blob above earlier ones.
			Prio++;
			go.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = Prio;

			if (AddMucus != null)
				AddMucus(go.GetComponent<Mucus>());
		}
	}

	public void Kill()
	{
		ParticleSystem ps = ((GameObject)Instantiate(GD.MucusData.ParticlesMucusExplode, transform.position, Quaternion.identity)).GetComponent<ParticleSystem>();
		Destroy(ps.gameObject, ps.duration + ps.startLifetime + 0.1f);
		Destroy(gameObject);
		if (KillMucus != null)
			KillMucus(this);
        // Destroy is deferred to the frame's end, so the tag and position are still readable; a
        // Deadly blob drops a collectable with 25% chance.
        if (tag == "Deadly")
        {
            if (Random.Range(0, 1f) < 0.25f)
                Instantiate(GD.CollectableData.PrefabCollectabe, transform.position, Quaternion.identity);
        }
	}

	public void Desapear()
	{
		GetComponent<Collider>().enabled = false;
		Destroy(gameObject, GetComponent<ParticleSystem>().duration + GetComponent<ParticleSystem>().startLifetime);
		if (KillMucus != null)
			KillMucus(this);
	}
}
