/*
 * Draws two circles of minRadius and maxRadius around this object with line renderers. The inner
 * circle uses this object's own LineRenderer, and the outer one is a child made from the DebugLine
 * prefab. Refresh sets up both the first time only, then rewrites every point, so call it again
 * after changing a radius.
 */
using UnityEngine;

/// <summary>
/// Class that draws debug circles around the user.
/// </summary>
public class AudioCirclesDrawer : MonoBehaviour
{
    private const int subdivisions = 100;
    private LineRenderer lineRendererMin;
    private LineRenderer lineRendererMax;
    public float minRadius;
    public float maxRadius;
    public Color color;
    public string soundName;

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public void Refresh()
    {
        // Setup minimum circle.
        if (!lineRendererMin)
        {
            // Renaming happens only during first setup.
            name = soundName + "_Min";
            lineRendererMin = GetComponent<LineRenderer>();
            lineRendererMin.sortingLayerName = "Hud";
            lineRendererMin.SetColors(color, color);
            lineRendererMin.useWorldSpace = false;
            lineRendererMin.SetWidth(0.1f, 0.1f);
            lineRendererMin.SetVertexCount(subdivisions); // Will create a 100-sided polygon.
        }
        
        // Setup maximum circle.
        if (!lineRendererMax)
        {
            // Made once; later Refresh calls reuse this child instead of adding another.
            lineRendererMax = Instantiate(GameData.Instance.SoundData.DebugLine);
            lineRendererMax.name = soundName + "_Max";
            // With local space and a zero local position, the points are relative to this object,
            // so both circles follow it.
            lineRendererMax.transform.parent = transform;
            lineRendererMax.transform.localPosition = Vector3.zero;
            lineRendererMax.sortingLayerName = "Hud";
            lineRendererMax.SetColors(color, color);
            lineRendererMax.useWorldSpace = false;
            lineRendererMax.SetWidth(0.1f, 0.1f);
            lineRendererMax.SetVertexCount(subdivisions);
        }
        
        // Setup circle points.
        Quaternion iterativeRotation;
        Vector3 unitVector;
        // Despite its name this is in degrees, as Quaternion.Euler expects: 360 / 100 = 3.6
        // degrees per point.
        float stepRadian = (360f / subdivisions);
        for (int i = 0; i < subdivisions; ++i)
        {
            // Rotates the up vector about Z; e.g. i = 25 gives 90 degrees, so the point lies on
            // (-1, 0, 0) times the radius.
            iterativeRotation = Quaternion.Euler(0, 0, i * stepRadian);
            unitVector = iterativeRotation * Vector3.up;
            lineRendererMin.SetPosition(i, unitVector * minRadius);
            lineRendererMax.SetPosition(i, unitVector * maxRadius);
        }
    }
}
