/*
 * Adds the shield amount to the owner's shield capacity on Init; each further Init call adds it
 * again.
 */
using UnityEngine;

public class ShieldExtender : Subsystem
{
    public float shield;

    override public void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);

        inputOwner.shieldCapacity += shield;
    }
}
