/*
 * Bullet-type charge that flies straight forward at chargeSpeed. On its first hit it disables
 * itself and requests damage on a struck SpaceObject.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class Projectile : Charge {

    private bool hitChecker;

    public override void OnStartClient() {
        base.OnStartClient();
        // remote object has remote motion
        if (owner != null) {
            if (!owner.isLocalPlayer) {                
                StartCharge(null, owner);
            }
        }
    }

    public void UpdateTransform() {
        transform.Translate(Vector3.forward * chargeSpeed * Time.deltaTime);
    }

    public override void OnHit(RaycastHit hit) {
        // Deactivating stops Update and LateUpdate, so the projectile checks no further collisions
        // after this hit.
        gameObject.SetActive(false);
        SpaceObject spaceObject = hit.transform.GetComponent<SpaceObject>();
        if (spaceObject != null) {
            if (hitChecker) {
                return;
            }

            // The direction runs from the projectile to the hit point, and the attack point is
            // stored in the target's local space.
            Vector3 dir = hit.point - transform.position;
            dir.Normalize();
            AttackArgs attackArgs = new AttackArgs()
            {
                attackDirection = dir,
                attackPoint = spaceObject.transform.InverseTransformPoint(hit.point),
                damage = damage,
                receiver = spaceObject.GetComponent<NetworkIdentity>().netId,
                attacker = owner.netId
            };
            networkOwner.CmdDamage(attackArgs);

            hitChecker = true;
        }
    }

    #region client side
    private void Update() {
        if (chargeIsActive) {
            UpdateTransform();
        }
    }

    private void LateUpdate() {
        CheckCollision();        
    }
    #endregion
}
