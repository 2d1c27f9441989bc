/*
 * A star gauge that counts stars and shows them as a bar and a number. Setting StarCount clamps it
 * to StarFillCount and triggers toTrigger once, when triggerAtCount is first reached. Reaching the
 * full count runs the finale, which opens the child ElectronicTrigger. GetCollectable drives the
 * bar, the text and a looping sound whose pitch rises and which stops shortly after collecting
 * ends.
 */
using UnityEngine;
using System.Collections;

public class StarFillTrigger : GameActor 
{
	/// <summary>
	/// Assigned in Start, so it points to the last gauge that started.
	/// </summary>
	public static StarFillTrigger Instance;

	public GameActor toTrigger;

	public int triggerAtCount = 20;
	public bool ignoreMusicWhenFinished = true;

	private int starCount;
	private bool triggeratCountDone;
	private LifeBar bar;
	private TextMesh txt;
	private ElectronicTrigger electroTrig;
	private bool playingSound;
	private Collider aimingCollider;

	#region methods
	public int StarCount
	{
		get{return starCount;}
		set
		{
			starCount = Mathf.Min(value, GD.CollectableData.StarFillCount);
			// Example with StarFillCount 30 and triggerAtCount 20: setting 25 fires toTrigger, and
			// a later 35 is clamped to 30 and runs the finale; both branches never run in one set.
			if(triggeratCountDone == false && toTrigger && starCount >= triggerAtCount)
			{
				toTrigger.OnGenericTriggerEnter();
				aimingCollider.enabled = false;
				triggeratCountDone = true;
			}
			else if (starCount == GD.CollectableData.StarFillCount) 
			{
				SetMusic.Ignore = ignoreMusicWhenFinished;
				aimingCollider.enabled = false;
				txt.gameObject.SetActive(false);
				electroTrig.OnGenericTriggerEnter();
				GetComponent<PulsingColor>().OnGenericTriggerEnter();
				PlayerCamera.Instance.Shake(GD.Splasherdata.ShakeCamParameters);
				if(!Hub.IsLastLevelLoaded)
				{
					GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_StarFillComplete);
				}
			}
		}
	}
	#endregion

	#region monobehaviour / gameactor methods
	public override void ResetActor()
	{
		// Fields are reset directly rather than through StarCount, so no threshold fires during a
		// reset.
		aimingCollider.enabled = true;
		starCount = 0;
		UpdateText();
		bar.UpdateSize(0);
		txt.gameObject.SetActive(false);
		// This also stops CoroutineSound, so playingSound is cleared here.
		StopAllCoroutines();
		playingSound = false;
		triggeratCountDone = false;
	}
	protected override void Start() 
	{
		base.Start();

		Instance = this;

		bar = transform.FindChild("Bar").GetComponent<LifeBar>();
		txt = transform.FindChild("ScoreTxt").GetComponent<TextMesh>();
		txt.gameObject.SetActive(false);
		bar.UpdateSize(0);
		UpdateText();

		electroTrig = GetComponentInChildren<ElectronicTrigger>();
		electroTrig.CollectableCount = 0;

		aimingCollider = transform.FindChild("AimingRadius").GetComponent<Collider>();
	}
	private void UpdateText()
	{
		if(txt.gameObject.activeSelf)
        {
            // The text refreshes only while visible, and is placed one unit above the bar's
            // extremity.
            txt.text = " " + starCount;
            txt.transform.position = new Vector3(
                txt.transform.position.x, bar.GetExtremity().y + 1f, 0f
            );
        }
	}
	public void GetCollectable(Essence collectable)
	{
		// A full gauge ignores further collectables.
		if (starCount == GD.CollectableData.StarFillCount)
			return;

		if (!txt.gameObject.activeSelf)
			txt.gameObject.SetActive (true);

		// Restarting by name resets the stop timer, so the loop keeps playing while stars keep
		// arriving.
		StopCoroutine("CoroutineSound");
		StartCoroutine("CoroutineSound");
		// Uses the current starCount, which this method does not change; 10 of 40 gives a ratio of
		// 0.25 for both pitch and bar.
		float ratio = (float)starCount / (float)GD.CollectableData.StarFillCount;
		GM.AudioManager.SetFxLayerPitch(0, Mathf.Lerp(GD.SoundData.StarFillLoop.minPitch, GD.SoundData.StarFillLoop.maxPitch, ratio));
		UpdateText();
		bar.UpdateSize(ratio);
	}

	protected override void OnSetNoReset() 
	{
		base.OnSetNoReset();
		// NoReset is passed down to the child box as well.
		electroTrig.NoReset = true;
	}
	#endregion

	private IEnumerator CoroutineSound()
	{
		if(!playingSound)
		{
			GM.AudioManager.PlayFX(GD.SoundData.StarFillLoop, 0);
			playingSound = true;
			GM.AudioManager.MuteLayers(0.5f);
		}
		// The layer-0 loop stops this long after the last collectable.
		yield return new WaitForSeconds(PlayerController.Instance.CD.StarShootMaxDelay + 0.1f);
		GM.AudioManager.StopFX(0);
		playingSound = false;
	}

	public override void OnGenericTriggerEnter ()
	{
		// Re-enables the aiming collider that the thresholds disable.
		aimingCollider.enabled = true;
	}
}
