/*
 * A panel that starts hidden and focuses its default button on Show(true). On disable it stores
 * the selected object's Button as the new default, so reopening returns focus to the last selected
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIPanelDescriptor : ParentExecuteFunction 
{
    [Header("Buttons")]
    public Button[] buttons;
    public Button defaultButton;

    protected virtual void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show(bool yes)
    {
        gameObject.SetActive(yes);

        if(yes && defaultButton && defaultButton.gameObject)
            HUD.Instance.SetUISelectedObject(defaultButton.gameObject);
    }

    public bool IsActive { get { return gameObject.activeInHierarchy; } }

    void OnDisable()
    {
        // If the selected object has no Button, defaultButton becomes null and Show then skips
        // setting focus.
        if (HUD.Instance.eventSystem.currentSelectedGameObject)
            defaultButton = HUD.Instance.eventSystem.currentSelectedGameObject.GetComponent<Button>();
    }

    public Button GetButton(string buttonName)
    {
        // First throws InvalidOperationException when no button has the given name.
        return buttons.First(b => b.name == buttonName);
    }
}
