/*
 * Base for HUD layers. The first Show call moves all children under a new sibling parent object,
 * so showing or hiding toggles that parent while the layer itself stays active. IsActive mirrors
 * the last value passed to Show.
 */
using UnityEngine;

public abstract class HUDLayer : GameActor
{
    #region HUDLayer
    const float CameraSize = 15f;
    private GameObject parentObject;

    public bool IsActive { get; private set; }
    /// <summary>
    /// Children are copied to an array first because reparenting while walking the transform would
    /// shift child indices.
    /// </summary>
    void CreateParent()
    {
        if (parentObject)
            return;

        parentObject = new GameObject(name + "_parent");
        parentObject.transform.position = transform.parent.position;
        parentObject.transform.parent = transform.parent;

        Transform[] kids = new Transform[transform.childCount];
        for (int i = 0; i < kids.Length; i++)
            kids[i] = transform.GetChild(i);

        foreach (Transform kid in kids)
            kid.transform.parent = parentObject.transform;
    }
    protected HUDData Data { get { return GameManager.Instance.gameData.HUDData; } }
    public GameGUI GUI { get { return GameManager.Instance.GameGUI; } }

    public virtual void Show(bool yes)
    {
        CreateParent();
        IsActive = yes;
        parentObject.SetActive(yes);
    }

    private void Activate(bool yes)
    {

    }
    #endregion



    public override void ResetActor()
    {
        
    }
}
