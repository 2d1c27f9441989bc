/*
 * Stretches a vertical beam between the nearest collision surfaces above and below at start, and
 * makes any mucus entering it disappear.
 */
using UnityEngine;

public class MucusLaser : GameActor
{
	public override void ResetActor()
	{
	}

	protected override void Start()
	{
		base.Start();
		RaycastHit hit1, hit2;
		Physics.Raycast(transform.position, Vector3.up, out hit1, 500, GameManager.LM_COLLISIONS);
		Physics.Raycast(transform.position, Vector3.down, out hit2, 500, GameManager.LM_COLLISIONS);

		if (hit1.collider && hit2.collider)
		{
			transform.position = hit2.point;
			// A floor at y 2 and a ceiling at y 12 give a 10-high box centered 5 up, with the line
			// ending 10 up.
			GetComponent<BoxCollider>().size = new Vector3(GetComponent<Collider>().bounds.size.x, hit1.point.y - hit2.point.y, 1);
			GetComponent<BoxCollider>().center = Vector3.up * GetComponent<Collider>().bounds.size.y / 2;
			GetComponent<LineRenderer>().SetPosition(1, Vector3.up * GetComponent<Collider>().bounds.size.y);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.GetComponent<Mucus>())
			col.GetComponent<Mucus>().Desapear();
	}
}
