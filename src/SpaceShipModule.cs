/*
 * Base for ship parts: Init records the owning ship and module index and sets isInit, which Radar
 * checks before working. A null owner throws while logging, before anything is stored.
 */
using System;
using UnityEngine;

public class SpaceShipModule : MonoBehaviour
{
    public SpaceShip owner { get; protected set; }
    public bool isInit { get; private set; }
    public int moduleId { get; private set; }
    public float mass;

    virtual public void Init(SpaceShip inputOwner, int inputModuleId)
    {
        Debug.LogFormat("{0} {1} - {2}: initialization, owner - {3}, moduleId - {4}",
                        DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputOwner.name, inputModuleId);

        owner = inputOwner;
        moduleId = inputModuleId;
        isInit = true;
    }
}
