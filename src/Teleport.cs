/*
 * A Receiver that moves toTeleport to this object's X and/or Y position when it executes. With
 * setParent, it also makes toTeleport follow this object by adding, every LateUpdate, this
 * object's per-frame movement on the enabled axes. alternateWithInitPos makes successive
 * executions alternate between this position and toTeleport's starting position. A reset returns
 * the target to its start, unless NoReset is set, in which case an untriggered teleport is
 * executed instead.
 */
using UnityEngine;

public class Teleport : Receiver
{
	public GameObject toTeleport;
    public bool x = true;
    public bool y = true;
    public bool setParent;
    public bool teleport = true;
    public bool switchOnTrigger;
    public bool alternateWithInitPos;

    /// <summary>
    /// initialPosition is toTeleport's position, captured in Start. previousPosition is this
    /// object's own position at the last follow step.
    /// </summary>
    Vector3 initialPosition;
    Vector3 previousPosition;

    bool triggered;
    bool goBackToInitPos;

    public override void ResetActor()
    {
        base.ResetActor();

        if (NoReset)
        {
            if (!triggered) Execute();
            return;
        }

        toTeleport.transform.position = initialPosition;
        previousPosition = transform.position;
        triggered = false;
    }

    protected override void Start()
    {
        base.Start();

        initialPosition = toTeleport.transform.position;
    }

    void LateUpdate()
    {
        if (triggered)
        {
            // For example, if this object moves from x 10 to x 12, the target gains +2 in X. The Z
            // change is always zero.
            toTeleport.transform.position += new Vector3(x ? transform.position.x - previousPosition.x : 0, 
                                                         y ? transform.position.y - previousPosition.y : 0, 
                                                         0);

            previousPosition = transform.position;
        }
    }

    protected override void Execute()
	{
		if (!triggered)
		{
            // With both x and y false nothing moves, but setParent can still start following.
            if (teleport && (x || y))
            {
                if (alternateWithInitPos)
                {
                    if (goBackToInitPos)
                    {
                        toTeleport.transform.position = initialPosition;
                        goBackToInitPos = false;
                        // Returning here skips the setParent step, so the jump back to the start
                        // never begins following.
                        return;
                    }
                    else
                    {
                        goBackToInitPos = true;
                    }
                }

                // The Z coordinate is always set to 0 rather than kept.
                toTeleport.transform.position = new Vector3(x ? transform.position.x : toTeleport.transform.position.x,
                                                            y ? transform.position.y : toTeleport.transform.position.y, 
                                                            0);
            }

            if (setParent)
            {
                previousPosition = transform.position;
                triggered = true;
            }
        }
        else if (switchOnTrigger)
        {
            triggered = false;
        }
    }
}
