/*
 * Turns an eye's pupil toward the player. Each frame Update places the dot along the direction to
 * the player's box center, clamped to the eye's radius. A coroutine rechecks the player's distance
 * at random intervals and switches Update off while the player is far away.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Eye : MonoBehaviour {
	public Transform dot;
	private Coroutine rt;
	public float radius = 2f;

	/// <summary>
	/// A squared distance, so 40000 means 200 units; the scenes listed below use 80 units (6400)
	/// instead.
	/// </summary>
	static float EYE_SQR_DISTANCE_ACTIVATION = 40000f;

	private void OnEnable() {
		if (rt != null) {
			StopCoroutine(rt);
			rt = null;
		}

		rt = StartCoroutine(OptimizedDistanceActivation());
	}

	private void OnDisable() {
		rt = null;
		StopAllCoroutines();
	}

	IEnumerator OptimizedDistanceActivation() {
		float CUSTOM_ACTIVATION_UPDATE_DISTANCE = EYE_SQR_DISTANCE_ACTIVATION;
		if (SceneManager.GetActiveScene().name == "A_Boss"
			|| SceneManager.GetActiveScene().name == "B_Boss"
			|| SceneManager.GetActiveScene().name == "C_Boss"
			|| SceneManager.GetActiveScene().name == "A3"
			|| SceneManager.GetActiveScene().name == "C4"
			|| SceneManager.GetActiveScene().name == "C7") CUSTOM_ACTIVATION_UPDATE_DISTANCE = 80f * 80f;

		while (true) {
			if (PlayerController.Instance != null
				&& (transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_ACTIVATION_UPDATE_DISTANCE) {
				DEBUG_UPDATE_ENABLED = true;
			}
			else DEBUG_UPDATE_ENABLED = false;


			// The random 0.2–0.5 s interval spreads the checks of many eyes across different
			// frames.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
		}
	}

	bool DEBUG_UPDATE_ENABLED = true;
	private void Update() {
		if (!DEBUG_UPDATE_ENABLED) return;

		Vector3 vec = PlayerController.Instance.BoxCenter - transform.position;
		// The offset is capped at radius times the x scale. For example, radius 2 and scale 1.5
		// cap it at 3: a player 10 units away puts the dot 3 units out, and a player 1 unit away
		// puts it on the player.
		vec = vec.normalized * Mathf.Min(vec.magnitude, radius * transform.localScale.x);
		// Only x and y are applied, so the dot keeps the eye's z.
		dot.position = transform.position + new Vector3(vec.x, vec.y);
	}
}
