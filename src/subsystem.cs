/*
 * Base for ship subsystems, adding an Activate hook that does nothing here.
 */
using UnityEngine;

public class Subsystem : SpaceShipModule
{

    public Subsystem()
    {
    }

    virtual public void Activate()
    {
    }
}
