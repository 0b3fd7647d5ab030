/*
 * Finds, locks and tracks an enemy fighter for the owning ship and computes where its shots should
 * land. Each LateUpdate after Init runs CheckTargets and then CalculateInterceptPoint. While
 * nothing is being locked or held, CheckTargets picks the visible enemy nearest the view centre
 * and starts a coroutine that, after lockingSpeed seconds in the field, promotes it from
 * processedTarget to currentTarget. A held target is re-checked each frame and dropped through
 * OnTargetLost when it leaves view. Lock and loss are reported through the Action fields, which
 * Init wires to the owner's SetTarget and UnsetTarget, and on the server through CmdLocking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Radar : Subsystem
{
    /// <summary>
    /// TargetLockedEvent gets the newly locked ship, TargetLockingStartEvent the ship being locked,
    /// TargetLockingEvent the progress from 0 up to below 1 each locking frame, and TargetLostEvent
    /// the dropped ship, which can be null; every raise checks for subscribers first.
    /// </summary>
    public Action<SpaceShip> TargetLockedEvent;
    public Action<SpaceShip> TargetLockingStartEvent;
    public Action<float> TargetLockingEvent;
    public Action<SpaceShip> TargetLostEvent;

    // Public:
    public SpaceShip currentTarget { get; private set; }
    /// <summary>
    /// Ship whose lock is in progress; it is cleared when the lock completes or is lost.
    /// </summary>
    public SpaceShip processedTarget { get; private set; }
    /// <summary>
    /// Last predicted aim point for currentTarget; it keeps its previous value when there is no
    /// target, so readers must check for a target themselves.
    /// </summary>
    public Vector3 interceptPoint { get; private set; }
    /// <summary>
    /// Half-width of the square acceptance window, compared with the x and y of the unit direction
    /// to the target in viewpoint space; see CheckRect.
    /// </summary>
    public float lockingField;
    public float lockingRange;
    /// <summary>
    /// Seconds a candidate must stay in the field before it locks; also the divisor for
    /// lockingProgress.
    /// </summary>
    public float lockingSpeed;
    public float lockingProgress { get; private set; }

    // private
    private Transform m_raycastPoint;

    public override void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);
        // Default viewpoint for raycasts and field checks is the ship's root transform;
        // CheckTargets swaps in the game camera for the local player.
        m_raycastPoint = transform.root;
        // Casting the owner requires a SpaceShipFighter; the same handlers are removed in
        // OnDestroy so a destroyed radar stops calling into the ship.
        TargetLockedEvent += ((SpaceShipFighter)owner).SetTarget;
        TargetLostEvent += ((SpaceShipFighter)owner).UnsetTarget;
    }

    public void OnDestroy()
    {
        // A radar destroyed before Init has no owner and nothing subscribed.
        if (owner == null) return;

        TargetLockedEvent -= ((SpaceShipFighter)owner).SetTarget;
        TargetLostEvent -= ((SpaceShipFighter)owner).UnsetTarget;
    }

    // Checking objects on every update for getting rigth target
    public void CheckTargets()
    {
        // The local player's checks are made from the HUD camera so locking follows what is on
        // screen; other ships use their root.
        if (owner.networkBehaviour.isLocalPlayer)
        {
            if (HUDMarkersController.Instance != null && HUDMarkersController.Instance.gameCamera != null)
                m_raycastPoint = HUDMarkersController.Instance.gameCamera.transform;
            else
                m_raycastPoint = transform.root;
        }


        // A new candidate is searched only when neither locking nor holding a target, so a running
        // lock is never replaced by a better one.
        if (processedTarget == null && currentTarget == null)
        {
            SpaceShip bestTarget = null;
            float bestOffset = 0;
            //Detect target
            foreach (DictionaryEntry entry in SpaceObject.spaceObjects)
            {
                // Entries that are not exactly a SpaceShipFighter are skipped.
                if (!entry.Value.GetType().Equals(typeof(SpaceShipFighter)))
                {
                    continue;
                }
                var target = (SpaceShip)entry.Value;

                // Disabled ships and ships in the owner's own objectGroup are never candidates.
                if (!target.enabled || target.objectGroup == owner.objectGroup)
                {
                    continue;
                }

                //Check direct access
                Vector3 localSpacePosition = m_raycastPoint.InverseTransformPoint(target.transform.position);
                RaycastHit hit;
                // Line-of-sight ray toward the candidate, limited to lockingRange and ignoring the
                // Weapon layer; the candidate passes only if the first collider hit is on the Ship
                // or Weapon layer, and that collider need not belong to the candidate.
                Physics.Raycast(m_raycastPoint.position, target.transform.position - m_raycastPoint.position, out hit, lockingRange, ~(1 << (int)Layers.Weapon));
                if (hit.transform != null)
                {
                    if (hit.transform.gameObject.layer == (int)Layers.Ship || hit.transform.gameObject.layer == (int)Layers.Weapon)
                    {
                        //Forward check
                        if (localSpacePosition.z <= 0)
                        {
                            continue;
                        }
                        //Range check
                        if (localSpacePosition.magnitude >= lockingRange)
                        {
                            continue;
                        }
                        //Angle check
                        Vector3 normalizedPosition = localSpacePosition.normalized;
                        // Out-of-window candidates are skipped even when in range and visible.
                        if (!CheckRect(lockingField, normalizedPosition.x, normalizedPosition.y))
                        {
                            continue;
                        }

                        // The winner has the smallest |x|+|y| of its unit direction, nearest the
                        // view centre: (0.1, 0.2) scores 0.3 and (0.25, 0) scores 0.25, so the
                        // second is chosen; on a tie the first one found stays.
                        if (bestTarget == null)
                        {
                            bestTarget = target;
                            bestOffset = Mathf.Abs(normalizedPosition.x) + Mathf.Abs(normalizedPosition.y);
                        }
                        else
                        {
                            float offset = Mathf.Abs(normalizedPosition.x) + Mathf.Abs(normalizedPosition.y);
                            if (offset < bestOffset)
                            {
                                bestTarget = target;
                                bestOffset = offset;
                            }
                        }
                    }
                }
            }

            if (bestTarget != null)
            {
                // Only the single best candidate starts locking in this frame.
                OnTargetLockingProcessStart(bestTarget);
                bestTarget = null;
            }
        }

        // A held target is re-validated each frame: disabled, blocked, behind, out of range or
        // outside the square field each drop it through OnTargetLost and end the check.
        if (currentTarget != null)
        {
            if (!currentTarget.enabled)
            {
                OnTargetLost(currentTarget);
                return;
            }

            RaycastHit hit;
            // The occlusion test for the held target uses a fixed 50000 range instead of
            // lockingRange, though the range check below still applies; here only a Ship-layer
            // first hit keeps the lock.
            Physics.Raycast(m_raycastPoint.position, currentTarget.transform.position - m_raycastPoint.position, out hit, 50000, ~(1 << (int)Layers.Weapon));
            if (hit.transform == null)
            {
                OnTargetLost(currentTarget);
                return;
            }
            if (hit.transform.gameObject.layer != (int)Layers.Ship)
            {
                OnTargetLost(currentTarget);
                return;
            }

            // check target in tracking field
            Vector3 localSpacePositionTarget = m_raycastPoint.InverseTransformPoint(currentTarget.transform.position);

            //Forward check
            if (localSpacePositionTarget.z <= 0)
            {
                OnTargetLost(currentTarget);
                return;
            }
            //Range check
            if (localSpacePositionTarget.magnitude >= lockingRange)
            {
                OnTargetLost(currentTarget);
                return;
            }

            //Angle check
            Vector3 normalizedPositionTarget = localSpacePositionTarget.normalized;
            if (!CheckRect(lockingField, normalizedPositionTarget.x, normalizedPositionTarget.y))
            {
                OnTargetLost(currentTarget);
                return;
            }
        }
    }

    /// <summary>
    /// Runs once per frame until lockingSpeed seconds have passed, publishing progress and dropping
    /// the candidate if it goes behind, out of range or out of the field; unlike the held-target
    /// check it casts no occlusion ray. For lockingSpeed 2, a frame 0.5 s in reports 0.25. Reaching
    /// the end calls OnTargetLocked.
    /// </summary>
    private IEnumerator LockingProcess(float time, SpaceShip inputTarget)
    {
        float startTime = Time.time;
        while (Time.time < startTime + lockingSpeed)
        {
            lockingProgress = (Time.time - startTime) / (lockingSpeed);

            if (TargetLockingEvent != null)
                TargetLockingEvent(lockingProgress);

            // End locking process if target destroyed
            if (inputTarget == null || m_raycastPoint == null)
            {
                yield break;
            }

            // check target in tracking field
            Vector3 targetLocalPosition = m_raycastPoint.InverseTransformPoint(inputTarget.transform.position);
            //Forward check
            if (targetLocalPosition.z <= 0)
            {
                OnTargetLost(inputTarget);
                yield break;
            }
            //Range check
            if (targetLocalPosition.magnitude >= lockingRange)
            {
                OnTargetLost(inputTarget);
                yield break;
            }

            //Angle check
            Vector3 normalizedPositionTarget = targetLocalPosition.normalized;
            if (!CheckRect(lockingField, normalizedPositionTarget.x, normalizedPositionTarget.y))
            {
                OnTargetLost(inputTarget);
                yield break;
            }
            yield return null;  // wait next frame
        }

        OnTargetLocked(inputTarget);
    }

    /// <summary>
    /// Drops whichever target is active, preferring the held one; with neither set it passes null
    /// to OnTargetLost.
    /// </summary>
    public void ResetTarget()
    {
        if (currentTarget == null)
        {
            OnTargetLost(processedTarget);
        }
        else
        {
            OnTargetLost(currentTarget);
        }
    }

    private void OnTargetLockingProcessStart(SpaceShip inputTarget)
    {
        Debug.LogFormat("{0} {1} - {2}: start locking process, name {3}, InstanceID {4}",
                        DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name, inputTarget.GetInstanceID());

        processedTarget = inputTarget;
        // Subscribing lets the target's own disable event end locking or tracking; OnTargetLost
        // removes the subscription.
        processedTarget.DisableSpaceObjectEvent += OnTargetLost;
        // StartCoroutine runs the first iteration at once, so one TargetLockingEvent with progress
        // 0 is raised before TargetLockingStartEvent.
        StartCoroutine(LockingProcess(lockingSpeed, processedTarget));


        if (TargetLockingStartEvent != null)
        {
            TargetLockingStartEvent(inputTarget);
        }
    }

    // Only for subscription
    private void OnTargetLost(SpaceObject inputTarget)
    {
        // Adapter matching the SpaceObject signature of DisableSpaceObjectEvent; the cast requires
        // the object to be a SpaceShip.
        OnTargetLost((SpaceShip)inputTarget);
    }

    private void OnTargetLost(SpaceShip inputTarget)
    {
        // this == null uses Unity's check for a destroyed component. When the radar is destroyed
        // or the target is null and the owner still has a network behaviour, it sends
        // CmdLocking(false) inside a try that discards any exception, such as one from a null
        // target, raises TargetLostEvent and returns without clearing the stored targets.
        if (this == null || inputTarget == null)
        {
            if (owner != null && owner.networkBehaviour != null)
            {
                try
                {
                    owner.networkBehaviour.CmdLocking(false, inputTarget.GetComponent<NetworkIdentity>().netId);
                }
                catch
                {
                }

                if (TargetLostEvent != null)
                {
                    TargetLostEvent(inputTarget);
                }

                return;
            }
        }

        // A destroyed radar whose owner has no network behaviour does nothing further.
        if (this == null)
            return;

        Debug.LogFormat("{0} {1} - {2}: target lost, name {3}, InstanceID {4}",
                        DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name, inputTarget.GetInstanceID());

        // Stopping all coroutines cancels a pending LockingProcess so it cannot call
        // OnTargetLocked after the loss.
        StopAllCoroutines();

        inputTarget.DisableSpaceObjectEvent -= OnTargetLost;
        processedTarget = null;
        currentTarget = null;

        // Only the server sends the lock state; elsewhere only local state and events change.
        if (ApplicationManager.Instance.isServer)
            owner.networkBehaviour.CmdLocking(false, inputTarget.GetComponent<NetworkIdentity>().netId);

        if (TargetLostEvent != null)
            TargetLostEvent(inputTarget);
    }

    private void OnTargetLocked(SpaceShip inputTarget)
    {
        Debug.LogFormat("{0} {1} - {2}: target locked, name {3}, InstanceID {4}",
                        DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name, inputTarget.GetInstanceID());

        // Promotes the candidate; the DisableSpaceObjectEvent subscription made at locking start
        // stays active for the held target.
        currentTarget = inputTarget;
        processedTarget = null;
        if (ApplicationManager.Instance.isServer)
            owner.networkBehaviour.CmdLocking(true, inputTarget.GetComponent<NetworkIdentity>().netId);

        if (TargetLockedEvent != null)
        {
            TargetLockedEvent(currentTarget);
        }
    }

    // Checking normalized Vector in custom rect - return true if containes
    private bool CheckRect(float clampValue, float xValue, float yValue)
    {
        // Strict comparisons: with clampValue 0.3, (0.2, -0.29) is inside but (0.3, 0) is not.
        // Since the inputs are unit-vector components, a clampValue above 1 accepts every
        // direction that passed the forward check.
        if (Mathf.Abs(xValue) < clampValue && Mathf.Abs(yValue) < clampValue)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    // Calculating ship iterpoint
    public void CalculateInterceptPoint()
    {
        // The cast requires a SpaceShipFighter owner. interceptPoint is overwritten per non-null
        // weapon, so the value kept is the one for the last such weapon in the list; with no
        // currentTarget it is left unchanged.
        SpaceShipFighter shooterShip = (SpaceShipFighter)owner;

        if (currentTarget != null)
        {
            foreach (var weapon in shooterShip.weapons)
            {
                if (weapon == null) continue;

                Vector3 distance = currentTarget.transform.position - weapon.projectileStartPoint.position;
                // Uses the target's own velocity, not its velocity relative to the shooter, and
                // the charge speed of that weapon.
                float interceptTime = FirstOrderInterceptTime(weapon.charge.chargeSpeed, distance, currentTarget.velocity); // interceptTime - time when charge reachs the target
                interceptPoint = currentTarget.transform.position + (interceptTime * currentTarget.velocity); // calculates intercept point
            }
        }

    }

    public void LateUpdate()
    {
        // Nothing runs before Init; CheckTargets goes first so the intercept is computed for this
        // frame's held target.
        if (isInit)
        {
            CheckTargets();
            CalculateInterceptPoint();
        }
    }

    // Calculating ship forward for player ship and target ship, then calculates velocity vector, then calculates fire vector for weapons
    public static Vector3 FirstOrderIntercept
    (
        Vector3 shooterPosition,
        Vector3 shooterVelocity,
        float shotSpeed,
        Vector3 targetPosition,
        Vector3 targetVelocity
    )
    {
        // Works in the shooter's frame: the time comes from relative position and velocity, and
        // the point is the target position advanced by relative velocity over that time.
        Vector3 targetRelativePosition = targetPosition - shooterPosition;
        Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
        float t = FirstOrderInterceptTime(
            shotSpeed,
            targetRelativePosition,
            targetRelativeVelocity
            );
        return targetPosition + t * (targetRelativeVelocity);
    }
    // Get the intercept time for firstinterceptaim
    public static float FirstOrderInterceptTime
    (
        float shotSpeed,
        Vector3 targetRelativePosition,
        Vector3 targetRelativeVelocity
    )
    {
        // Solves |P + V t| = s t, i.e. (V·V - s²)t² + 2(V·P)t + P·P = 0, for the smallest positive
        // time; 0 means aim at the current position. A nearly stationary relative target returns 0
        // at once.
        float velocitySquared = targetRelativeVelocity.sqrMagnitude;
        if (velocitySquared < 0.001f)
            return 0f;

        float a = velocitySquared - shotSpeed * shotSpeed;

        //handle similar velocities
        if (Mathf.Abs(a) < 0.001f)
        {
            // When target and shot speeds almost match, the quadratic term vanishes and t = -c/b;
            // a target moving away gives a negative t, clamped to 0.
            float t = -targetRelativePosition.sqrMagnitude /
                (2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition));
            return Mathf.Max(t, 0f); //don't shoot back in time
        }

        float b = 2 * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
        float c = targetRelativePosition.sqrMagnitude;
        // Example: s = 10, P = (100,0,0), V = (0,5,0) gives a = -75, b = 0, c = 10000 and
        // determinant 3,000,000; t1 ≈ -11.55 is rejected and t2 ≈ 11.55 is returned, when the
        // target at (100, 57.7, 0) is 115.5 away, exactly 10 × 11.55.
        float determinant = b * b - 4f * a * c;

        // A negative determinant means no real root, so the shot cannot catch the target and 0 is
        // returned; otherwise the smaller positive root wins and negative times are clamped to 0.
        if (determinant > 0f)
        {                               //determinant > 0; two intercept paths (most common)
            float t1 = (-b + Mathf.Sqrt(determinant)) / (2f * a),
                t2 = (-b - Mathf.Sqrt(determinant)) / (2f * a);
            if (t1 > 0f)
            {
                if (t2 > 0f)
                    return Mathf.Min(t1, t2); //both are positive
                else
                    return t1; //only t1 is positive
            }
            else
                return Mathf.Max(t2, 0f); //don't shoot back in time
        }
        else if (determinant < 0f) //determinant < 0; no intercept path
            return 0f;
        else                        //determinant = 0; one intercept path, pretty much never happens
            return Mathf.Max(-b / (2f * a), 0f); //don't shoot back in time
    }
}
