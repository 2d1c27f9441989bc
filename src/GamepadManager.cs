/*
 * Keeps GD.KeyboardMode matched to whether any joystick is connected. It checks every frame and
 * raises SwitchJoystick each time the mode flips. GD uses the assigned gameData and falls back to
 * GameActor.GD when none is set.
 */
using UnityEngine;

public class GamepadManager : MonoBehaviour
{
    public delegate void OnJoystickSwitch();

    public static GamepadManager Instance;
    
    public GameData gameData;

    public GameData GD
    {
        get
        {
            return gameData ? gameData : GameActor.GD;
        }
    }

    public event OnJoystickSwitch SwitchJoystick;

    void Awake()
    {
        // The most recent Awake becomes the static Instance.
        Instance = this;
    }

    public void Update()
    {
        if ((Input.GetJoystickNames().Length == 0 && !GD.KeyboardMode) ||
            (Input.GetJoystickNames().Length > 0 && GD.KeyboardMode))
        {
            GD.KeyboardMode = !GD.KeyboardMode;

            if (SwitchJoystick != null)
                SwitchJoystick();
        }
    }
}
