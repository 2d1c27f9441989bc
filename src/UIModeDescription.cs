/*
 * Shows a game mode's name and description. SetupText takes the title from HUDData.ModeStrings,
 * indexed by the mode's enum value, and picks one of four localized descriptions. Show toggles
 * visibility, and the panel starts hidden after registering itself as the singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIModeDescription : MonoBehaviour
{
    public static UIModeDescription Instance;

    public Text modeText;
    public Text modeDesc;

    public LocalizedString desc_timeAttack;
    public LocalizedString desc_speedrunSelfish;
    public LocalizedString desc_speedrunFull;
    public LocalizedString desc_speedrunAny;

    void Awake()
    {
        Instance = this;

        gameObject.SetActive(false);
    }

    public void Show(bool yes)
    {
        gameObject.SetActive(yes);
    }

    public void SetupText(GameMode forMode)
    {
        // The mode's integer value indexes ModeStrings directly, so that list must follow the enum
        // order.
        modeText.text = GameData.Instance.HUDData.ModeStrings[(int)forMode].GetString();
        // Any mode other than these four leaves the previous description text in place.
        switch (forMode)
        {
            case GameMode.TimeAttack:
                modeDesc.text = desc_timeAttack.GetString();
                break;
            case GameMode.SpeedrunSelfish:
                modeDesc.text = desc_speedrunSelfish.GetString();
                break;
            case GameMode.SpeedrunFull:
                modeDesc.text = desc_speedrunFull.GetString();
                break;
            case GameMode.SpeedrunAny:
                modeDesc.text = desc_speedrunAny.GetString();
                break;
        }
    }

    public bool IsActive { get { return gameObject.activeInHierarchy; } }
}
