/*
 * A ScriptableObject asset of settings for spawned collectables: two Essence prefabs, a star fill
 * count, size, force and spring values, and delay ranges. Fields ending in _Power form a second
 * set of values beside the unsuffixed ones, and each Min/Max pair bounds a range, so each Min
 * should stay at or below its Max.
 */
using UnityEngine;

public class CollectableData : ScriptableObject
{
    #region Variables
	public Essence PrefabCollectabe;
    public Essence PrefabCollectabe_Power;
    
	public int StarFillCount = 600;

    public float SizeMultMin = 0.3f;
    public float ForceFactor = 22f;
    public float Spring = 15f;

    public float MinColDelay = 0.8f;
    public float SpringDelayMin = 0.1f;
	public float SpringDelayMax = 0.35f;

    public float ForceFactor_Power = 50f;

    public float SpringDelayMin_Power = 0.6f;
    public float SpringDelayMax_Power = 0.8f;

    public float ColDelayMin_Power = 0.5f;
    public float ColDelayMax_Power = 1.5f;
    #endregion
}
