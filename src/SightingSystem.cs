/*
 * Feeds the radar's predicted intercept point to each non-null weapon of a fighter while the ship
 * has a target, and clears their aim points otherwise. Init subscribes to the owner's target set
 * and unset events, which update target, and caches the owner's radar. Each LateUpdate then pushes
 * either radar.interceptPoint or Vector3.zero, which Weapon.GetAttackPoint reads as firing
 * straight ahead.
 */
using System;
using UnityEngine;

public class SightingSystem : Subsystem
{
    private Radar radar;

    public float accuracy;
    public SpaceObject target { get; private set; }

    override public void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);

        // The cast requires the owner to be a SpaceShipFighter; any other SpaceShip type throws
        // here.
        SpaceShipFighter ownerShip = (SpaceShipFighter)inputOwner;

        ownerShip.SetTargetEvent += SetTarget;
        ownerShip.UnsetTargetEvent += UnsetTarget;

        radar = ownerShip.GetRadar();
    }

    public void SetTarget(SpaceObject inputTarget)
    {
        Debug.LogFormat("{0} {1} - {2}: set target to {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name);

        target = inputTarget;
    }

    public void UnsetTarget(SpaceObject inputTarget)
    {
        if (inputTarget != null)
        {
            Debug.LogFormat("{0} {1} - {2}: unset target {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name);
        }

        target = null;
    }

    public void LateUpdate()
    {
        SpaceShipFighter shooterShip = (SpaceShipFighter)owner;

        // Before Init the owner is null, so the cast yields null and no weapon is touched.
        if (shooterShip == null || shooterShip.weapons == null) return;

        if (target != null && radar != null)
        {
            foreach (var weapon in shooterShip.weapons)
            {
                if (weapon == null) continue;
                weapon.SetAttackPoint(radar.interceptPoint); // correct the attackpoint

                // draw debug line for target
                Debug.DrawLine(weapon.projectileStartPoint.position, radar.interceptPoint, Color.green);
            }
        }
        else
        {
            foreach (var weapon in shooterShip.weapons)
            {
                if (weapon == null) continue;
                weapon.SetAttackPoint(Vector3.zero); // drop the attack point because there are no target
            }
        }
    }
}
