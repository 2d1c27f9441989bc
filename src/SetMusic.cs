/// <summary>
/// A Receiver that fades a music layer to its set volume times newVolume over fadeDuration. It is
/// skipped while the static Ignore is true, and it saves the layers when NoReset is set.
/// </summary>
public class SetMusic : Receiver
{
    public MusicLayerID layer;
    public float fadeDuration;
    public float newVolume = 1.0f;

    public static bool Ignore = false;

    protected override void Execute()
    {
        if (Ignore) return;

        GameActor.GM.AudioManager.VolumeFade(layer, GameActor.GM.AudioManager.GetVolumeofSet(layer) * newVolume, fadeDuration);
        if (NoReset) GameActor.GM.AudioManager.SaveLayers(false);
    }
}
