/*
 * Golden windmill variant that releases essences while it turns and adds its reward to the level
 * score when it explodes. As the base windmill's accumulated angle crosses each step of maxAngle
 * divided by the collectable count, one essence is thrown along the windmill's right axis. The
 * explosion stops its particles, disables future resets and also scores the actors on the
 * electronic trigger that activated it. It is disabled outright when the game has no collectables.
 */
using UnityEngine;

public class GoldenMoulin : Moulin
{
    private float angleStep;
    private float nextStep;
    private ParticleSystem goldenParticles;
    private ParticleSystem.EmissionModule goldenParticles_em;
    private ElectronicTrigger appearElectroTrig;

    /// <summary>
    /// Count, spin speed, camera shake and sprite all come from the golden entries in the windmill
    /// data instead of the base values.
    /// </summary>
    public override int ExplodeCollectableCount { get { return GD.MoulinData.ExplodeCollectableCount_Golden; } }
    public override int AngularVelocity { get { return GD.MoulinData.AngularVelocity_Golden; } }
    public override ShakeCameraParams ShakeCamParams { get { return GD.MoulinData.ShakeCamParams_Golden; } }
    public override Sprite BaseSprite { get { return GD.MoulinData.GoldenMoulinSprite; } }
    protected override void Awake()
    {
        if (!GameManager.HasCollectables)
        {
            gameObject.SetActive(false);
            return;
        }
        base.Awake();
    }

    public override void ResetActor()
    {
        base.ResetActor();

        // Once exploded the windmill is marked NoReset, so a reset hides it instead of restoring
        // particles and sprite.
        if (!NoReset)
        {
            goldenParticles_em.enabled = true;
            spriteRenderer.sprite = BaseSprite;
            nextStep = angleStep;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Spacing between spawns; with maxAngle 360 and 12 collectables an essence drops at 30,
        // 60, 90 degrees and so on.
        angleStep = maxAngle / GD.MoulinData.CollectableCount;
        nextStep = angleStep;

        goldenParticles = Instantiate(GD.MoulinData.GoldenMoulinParticles, transform.position, Quaternion.identity);
        goldenParticles_em = goldenParticles.emission;
    }

    public override int GetCollectableCount()
    {
        return GD.MoulinData.CollectableCount + ExplodeCollectableCount;
    }

    protected override void Update()
    {
        // Skips the base spin logic entirely while disabled, paused or after the player dies.
        if (!Collider.enabled || GM.Paused || PlayerController.Instance.State == PlayerState.Dead)
            return;

        base.Update();

        // At most one essence is spawned per frame, even if the angle jumped past several steps.
        if (totalAngle != 0 && totalAngle >= nextStep)
        {
            Essence essence = Instantiate(GD.CollectableData.PrefabCollectabe, transform.position, Quaternion.identity) as Essence;
            essence.GetComponent<Rigidbody>().AddForce(transform.right * 30f, ForceMode.Impulse);
            essence.autoCollect = true;
            nextStep += angleStep;
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // The particle system is not parented, so it is moved here after the windmill's own late
        // update.
        goldenParticles.transform.position = transform.position;
    }

    protected override void Explode()
    {
        base.Explode();
        goldenParticles_em.enabled = false;

        NoReset = true;

        if (appearElectroTrig)
        {
            // Each actor on the trigger object is kept from resetting and its collectables are
            // added to the level score along with the windmill's own.
            GameActor[] electrons = appearElectroTrig.GetComponents<GameActor>();
            foreach (var g in electrons)
            {
                g.NoReset = true;
                GM.StarManager.AddToLevelScore(g.GetCollectableCount());
            }
        }

        GM.StarManager.AddToLevelScore(GetCollectableCount());
        GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock_Short, 1);
        GM.AudioManager.SetFxLayerPitch(1, GD.SoundData.SoundEffect_Unlock_Short.maxPitch);
    }

    protected override void PlayCreakSound()
    {
        GD.MoulinData.Sound_GoldenCreak.Setup(fxAudioSource, 0, true);
        // Pitch rises with progress; half of maxAngle gives the midpoint between the sound's min
        // and max pitch.
        fxAudioSource.pitch = Mathf.Lerp(GD.MoulinData.Sound_GoldenCreak.minPitch, GD.MoulinData.Sound_GoldenCreak.maxPitch, totalAngle / maxAngle);
    }

    public override void OnGenericTriggerInit(Trigger source)
    {
        base.OnGenericTriggerInit(source);
        // Null when the activating trigger has no ElectronicTrigger, in which case Explode skips
        // that scoring.
        appearElectroTrig = source.GetComponent<ElectronicTrigger>();
    }
}
