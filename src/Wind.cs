/*
 * Sets the emission rate to the reference rate times the box collider's y × z size; a reference
 * rate of 2 with size 3 × 4 gives 24. `RefreshRate` can be called again after resizing the box.
 */
using UnityEngine;

public class Wind : MonoBehaviour {
	void Start() {
		RefreshRate();
	}

	public void RefreshRate() {
		var psEm = GetComponent<ParticleSystem>().emission;
		var col = GetComponent<BoxCollider>();
		psEm.rate = new ParticleSystem.MinMaxCurve(GameData.Instance.WindParticlesRefRate * col.size.y * col.size.z);
	}
}
