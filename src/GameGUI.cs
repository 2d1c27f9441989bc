/*
 * Creates the HUD from the prefab in Awake and holds a lock flag for in-game menu inputs. The flag
 * can be set through the property, through Lock/Unlock, or for a fixed time by a coroutine.
 * Reading it also reports locked whenever GameManager.LockControl is not None.
 */
using UnityEngine;

public class GameGUI : GameActor
{
    private bool inputLocked = false;
    public bool autoHudAppear = false;

    private Coroutine lockInputCoroutine;

    public bool IngameMenuInputLocked
    {
        get { return inputLocked || GameManager.LockControl != LockControlType.None; }

        set               
        {
            // Setting the property cancels a timed lock so its later unlock cannot undo this
            // value; the Lock/Unlock methods do not cancel it.
            if (lockInputCoroutine != null)
                StopCoroutine(lockInputCoroutine);
            inputLocked = value;
        }
    }

    public override void ResetActor()
    {

    }

    void Awake()
    {
        HUD.Instance = Instantiate(GetComponent<GameManager>().gameData.HUDData.HUDPrefab) as HUD;
    }

    public void LockIngameMenuInputs()
    {
        inputLocked = true;
    }
    public void UnlockIngameMenuInputs()
    {
        inputLocked = false;
    }

    public void LockIngameMenuInputsWhile(float duration)
    {
        // Only the latest coroutine is stored; an earlier one still unlocks when its own wait
        // ends.
        lockInputCoroutine = StartCoroutine(CoroutineLockIngameMenuInputs(duration));
    }

    System.Collections.IEnumerator CoroutineLockIngameMenuInputs(float duration)
    {
        LockIngameMenuInputs();
        yield return new WaitForSeconds(duration);
        UnlockIngameMenuInputs();
    }


}
