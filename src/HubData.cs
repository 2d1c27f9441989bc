/*
 * Asset holding the hub's sprites for medals in two sets (plain and SR prefixed), for level
 * completion and lock states, for door LEDs and for golden door reskins, along with medal colors,
 * a door unlock feedback and door sounds.
 */
using UnityEngine;

public class HubData : ScriptableObject {
	public Sprite			NoMedal_Sprite;
	public Sprite			PlatineMedal_Sprite;
	public Sprite			GoldMedal_Sprite;
	public Sprite			SilverMedal_Sprite;
	public Sprite			BronzeMedal_Sprite;

	public Sprite			SR_NoMedal_Sprite;
	public Sprite			SR_PlatineMedal_Sprite;
	public Sprite			SR_GoldMedal_Sprite;
	public Sprite			SR_SilverMedal_Sprite;
	public Sprite			SR_BronzeMedal_Sprite;

	public Sprite			Complete_Sprite;
	public Sprite			Uncomplete_Sprite;
	public Sprite			Locked_Sprite;
	public Sprite           MedalSilhouette_Sprite;

	public Sprite			DoorLedOff_Sprite;
	public Sprite			DoorLedNo_Sprite;
	public Sprite			DoorLedYes_Sprite;
	public Sprite			DoorLedAll_Sprite;

	public Color[]			MedalColors;

	public Sprite[] 		DoorReskin_Golden;

	public Feedback feedback_doorUnlock;

	public SoundEffect sound_doorOpen;
	public SoundEffect sound_doorClose;
}
