/*
 * Lets the Start or Action button skip the intro by playing the Skip state on animator layer 1.
 * EndScene moves on to the first level.
 */
using UnityEngine;

public class IntroScene : MonoBehaviour
{
    public GameData data;

    public void EndScene()
    {
        Hub.GotoFirstLevel();
    }

    private void Update()
    {
        if (CysaTra.Inputs.InputGamePadMgr.GetButtonDown(CysaTra.Inputs.InputGamepadButton.Start)
            || CysaTra.Inputs.InputGamePadMgr.GetButtonDown(CysaTra.Inputs.InputGamepadButton.Action))
        {
            GetComponent<Animator>().Play("Skip", 1);
        }
    }
}
