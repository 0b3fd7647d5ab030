/*
 * Beam-like charge that moves forward each frame. Its LineRenderer is drawn from the start point,
 * or the recorded spawn position, to the charge's current position. On hitting a SpaceObject it
 * clips the line at the hit point, requests damage once and hides itself shortly afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class ChargeRay : Charge {
	public LineRenderer lineRenderer;
    /// <summary>
    /// Set after the first damage request, so later raycast hits before deactivation send no more
    /// damage.
    /// </summary>
    private bool hitChecker;

    #region client side
    private Vector3 startPosition;
    #endregion
    #region client side
    private void Update() {
        if (chargeIsActive) {
            UpdateTransform();
        }
    }

    /// <summary>
    /// Collision is checked after Update has moved the charge this frame.
    /// </summary>
    private void LateUpdate() {
        CheckCollision();
    }
    #endregion

    public override void OnStartClient() {
        base.OnStartClient();
        // local object has local motion
        if (!owner.isLocalPlayer) {
            StartCharge(null, owner);
            startPosition = transform.position;
            lineRenderer.SetPosition(0, m_startPoint == null ? startPosition : m_startPoint.position);
            lineRenderer.SetPosition(1, transform.position);
        }
    }

    public void UpdateTransform() {
        transform.Translate(Vector3.forward * chargeSpeed * Time.deltaTime);
        lineRenderer.SetPosition(0, m_startPoint == null ? startPosition : m_startPoint.position);
        lineRenderer.SetPosition(1, transform.position);
    }

    public override void OnHit(RaycastHit hit) {
        SpaceObject spaceObject = hit.transform.GetComponent<SpaceObject>();
        if (spaceObject != null) {
            if (hitChecker) {
                return;
            }

            lineRenderer.SetPosition(0, m_startPoint == null ? startPosition : m_startPoint.position);
            lineRenderer.SetPosition(1, hit.point);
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

#region client action
        // hide the line shortly after the hit
        Corousync.Wait(0.1f, () => {
            // This check covers the object being destroyed, for example when its timeLife ends,
            // before the callback runs.
            if (this != null && gameObject != null) {
                gameObject.SetActive(false);
            }
        });
#endregion
    }
}
