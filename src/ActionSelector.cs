/*
 * A vertical text menu that shows the selected entry of actions in white, places inputIcon to its
 * left, and calls the overridable DoAction when the action button is pressed. Update does nothing
 * unless IsActive is true. The selection moves with HUD.MenuInputAxis.y, which HUD.Update
 * refreshes every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using CysaTra.Inputs;

public class ActionSelector : HUDLayer
{
    public SpriteRenderer inputIcon;
    public TextMesh[] actions;
    protected int actionIndex = 0;
    protected int maxActionIndex = 0;

    private Color nonSelectedColor;

    protected bool canChangeIndex = true;
    protected bool canAction = true;

    protected virtual void Awake()
    {
        // The first entry's colour becomes the unselected colour for every entry, so actions needs
        // at least one element.
        nonSelectedColor = actions[0].color;
        maxActionIndex = (actions.Length - 1);
        RefreshInputPosition();
        actions[actionIndex].color = Color.white;
    }
    protected virtual void Update()
    {
        if (!IsActive)
            return;
        // canAction is a latch: after DoAction runs, it cannot run again until a frame passes in
        // which GetButtonDown returns false.
        UpdateActionIndex();
        if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Action))
        {
            if (canAction == true)
            {
                DoAction();
                canAction = false;
            }
        }
        else
            canAction = true;
    }

    protected virtual void DoAction()
    {
    }

    void UpdateActionIndex()
    {
        // Positive y moves the selection up, to a lower index. canChangeIndex allows one step per
        // push and is re-armed only when the axis returns to zero. Pushing past either end does
        // nothing but still uses up the push.
        if (HUD.MenuInputAxis.y > 0)
        {
            if (!canChangeIndex) return;
            if (actionIndex > 0)
            {
                actions[actionIndex].color = nonSelectedColor;
                actionIndex--;
                RefreshInputPosition();
                actions[actionIndex].color = Color.white;
            }
            canChangeIndex = false;
        }
        else if (HUD.MenuInputAxis.y < 0)
        {
            if (!canChangeIndex) return;
            if (actionIndex < maxActionIndex)
            {
                actions[actionIndex].color = nonSelectedColor;
                actionIndex++;
                RefreshInputPosition();
                actions[actionIndex].color = Color.white;
            }
            canChangeIndex = false;
        }
        else
            canChangeIndex = true;
    }

    void RefreshInputPosition()
    {
        // Puts the icon one icon-width left of the selected text's left edge, vertically centred
        // on that text, at z 0.
        inputIcon.transform.position = new Vector3(
            actions[actionIndex].GetComponent<MeshRenderer>().bounds.min.x - inputIcon.bounds.size.x,
            actions[actionIndex].GetComponent<MeshRenderer>().bounds.center.y,
            0);
    }
}
