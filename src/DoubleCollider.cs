using UnityEngine;

/// <summary>
/// A second box collider, on a child object of its own so it can be switched and layered apart,
/// that mirrors this object's box collider (same size, centre, tag and layer). It is not a
/// trigger: it is the solid, damaging copy of the box.
/// </summary>
public class DoubleCollider : MonoBehaviour
{
	[HideInInspector]
	public Collider col;

	private BoxCollider box;

	void Awake()
	{
		box = GetComponent<BoxCollider>();

		GameObject go = new GameObject(name + "_DoubleCollider");
		go.tag = tag;
		go.layer = gameObject.layer;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		col = go.AddComponent<BoxCollider>();
		col.enabled = box.enabled;
		UpdateBoxCollider();
	}

	/// <summary>
	/// Copies the owner's box size and centre; called whenever the owner's box changes.
	/// </summary>
	public void UpdateBoxCollider()
	{
		BoxCollider double_box = (BoxCollider)col;
		double_box.size = box.size;
		double_box.center = box.center;
	}
}
