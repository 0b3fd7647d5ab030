using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : SpaceShipModule
{
    // Public section
    public event Action<float> WeaponPreparationProcessEvent;
    public event Action<int> WeaponActivateEvent;
    public event Action<int> WeaponShootEvent;
    public event Action<int> WeaponReloadStartEvent;
    public event Action<int> WeaponReloadCompleteEvent;
    public event Action<int, WeaponStatus> WeaponStatusChangeEvent;

    // Variables:

    //Setup fields:
    public Transform turretGun; // turret gun with projectileStartPoint
    public int fireGroup;  // all weapons with same fireGroup activates by one trigger
    public Charge charge; // projectile 

    //Weapon characteristics:
    public int chargeCount; // count of charges in weapon
    public float preparationTime; // time that needed for weapon for prepairing. Spaceship can not shoot during preparation
    public float tempOfFire; // the time between shoots
    public float rechargeTime; // time for recharging with 0 charges
    public float overHeating; // heating removal factor
    public float heating; // heating factor for 1 charge

    public float cooling; // coolnes factor for timestep when weapon is not shooting
    public float recoilPower; // applied global pitch rotation (negative) for every shoot // CAN BE NEGATIVE

    // Control characteristics:
    public float trackingSpeed; // fire aiming speed. Based on angular speed.
    public Transform projectileStartPoint; // ofcourse point for charge creation
    public float dispersion; // dispersion radius for ignoring abuse of reflexes for player

    //Additional stuff
    public int currentChargeCount { get; protected set; } // count of charges in current weapon
    public float currentHeating { get; protected set; } // current weapon state

    /*--PRIVATE--*/
    private float reloadTimer; // timer for recharging gun
    private float faultFactor; // failure on overHeating

    //Turret characteristics:
    public Vector3 chargeRotation; // charge random rotation
    public Vector3 randomDispersionVector; // random dispersion vector

    private WeaponStatus status;
    // Temp Variables:
    private bool m_isRecharging = false;
    private float m_currentPreparationTime = 0;
    private float m_shootingTimeOffset;
    private bool isReadyInLastFrame;


    // For finding this weapon target to attack
    public SpaceObject target { get; private set; }
    // Point for projectile destination
    public Vector3 attackPoint { get; private set; }

    public WeaponStatus currentStatus
    {
        get
        {
            return status;
        }
        protected set
        {
            if (status != value)
            {
                status = value;
                if (WeaponStatusChangeEvent != null)
                    WeaponStatusChangeEvent(moduleId, status);
            }
        }
    }

    override public void Init(SpaceShip inputOwner, int inputModuleId)
    {
        base.Init(inputOwner, inputModuleId);

        currentChargeCount = chargeCount;
        attackPoint = Vector3.zero;
        // Spreads the first shots across slots; with tempOfFire 0.4 and 4 slots, module 2 waits an
        // extra 0.2 s. weaponSlots must not be 0.
        m_shootingTimeOffset = tempOfFire / ((SpaceShipFighter)owner).weaponSlots * inputModuleId;


    }

    public int GetCurrentChargeCount()
    {
        return currentChargeCount;
    }

    //Returns current weapon heating from 0 to 1
    public float GetCurrentHeating()
    {
        // This can go above 1, since heating is not capped at overHeating.
        return currentHeating / overHeating;
    }

    //Returns weapon preparation from 0 to 1
    public float GetPreparation()
    {
        // The value is 0..1, set by PreparationProcess.
        return m_currentPreparationTime;
    }

    public virtual void CalculateCooling()
    {
        if (currentHeating > 0.001f)
        { //Weapon cooling process
            // Cooling scales with the heat ratio, so it slows as the weapon cools off.
            currentHeating -= cooling * (currentHeating / overHeating) * Time.deltaTime;
        }

        // Only heat above overHeating counts; each excess unit adds 0.02 s of random delay, up to
        // 2 s at 100.
        faultFactor = Mathf.Clamp(currentHeating - overHeating, 0, 100) * .02f; //Get faultFactor for future calc
    }



    /// <summary>
    /// Must run once a frame after ActivateWeapon: a ready weapon not fired in the previous frame
    /// goes back to notReady and must warm up again.
    /// </summary>
    public void CalculatePreparation()
    {
        if (currentStatus == WeaponStatus.ready)
        {
            if (isReadyInLastFrame)
            {
                isReadyInLastFrame = false;
            }
            else
            {
                m_currentPreparationTime = 0;
                currentStatus = WeaponStatus.notReady;
            }
        }
    }

    public void ActivateWeapon() //Shoot!
    {

        if (m_isRecharging) return; //Can't shoot while recharging


        isReadyInLastFrame = true; // mark as used in CalculatePreparation()

        switch (currentStatus)
        {
            case WeaponStatus.notReady:
                StartCoroutine(PreparationProcess());
                break;
            // Main process
            case WeaponStatus.preparation:
                // notify event
                if (WeaponPreparationProcessEvent != null)
                    WeaponPreparationProcessEvent(GetPreparation());
                break;
            // Ready to shoot
            case WeaponStatus.ready:
                // Charge timer + random timer < Time.time for failure operations when shooting
                if (reloadTimer + UnityEngine.Random.Range(0f, faultFactor) < Time.time)
                {
                    // The timer is advanced, not reset to now, so missed intervals are caught up
                    // in later frames.
                    reloadTimer += tempOfFire; // reset timer
                    if (currentChargeCount > 0)
                    {
                        if (WeaponActivateEvent != null)
                            WeaponActivateEvent(moduleId);

                        // Nothing in this branch lowers the count, so this holds only if a
                        // WeaponActivateEvent handler has already spent a charge.
                        if (currentChargeCount <= 0)
                            Recharge();
                    }
                }
                break;
        }
    }

    public void ForceActivateWeapon(int moduleId)
    {
        if (WeaponShootEvent != null)
            WeaponShootEvent(moduleId);

        if (currentChargeCount <= 0)
            Recharge();
    }

    // Main preparation coroutune
    private IEnumerator PreparationProcess()
    {
        currentStatus = WeaponStatus.preparation;

        float preparationEndTime = Time.time + preparationTime;

        while (preparationEndTime > Time.time)
        {
            // The 0.001 keeps a zero preparationTime from dividing by zero.
            m_currentPreparationTime = 1 - ((preparationEndTime - Time.time) / (preparationTime + 0.001f));
            yield return null;
        }

        m_currentPreparationTime = 1;

        // reloadTimer is only moved forward, to now plus the slot offset, so a shot still waiting
        // on an earlier interval keeps its later time.
        if (reloadTimer <= Time.time + m_shootingTimeOffset)
            reloadTimer = Time.time + m_shootingTimeOffset;

        currentStatus = WeaponStatus.ready;
    }

    // Removing a charge after a shot fired
    public void ShootCounter()
    {
        currentChargeCount--;
        if (currentChargeCount <= 0)
            Recharge();
    }

    virtual public GameObject Shoot()
    {

        currentHeating += heating;
        // ShootCounter may start a reload once the count reaches zero.
        ShootCounter();

        // Apply recoil
        owner.AddOverGFX(recoilPower);
        return null;
    }

    //Recharge process
    virtual public void Recharge()
    {
        // Does nothing when already full or already reloading, so repeated calls start only one
        // coroutine.
        if (currentChargeCount != chargeCount && !m_isRecharging)
        { //Difference in charge count 
            Debug.LogFormat("{0} {1} - {2}: start reloading", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

            // Notify event
            if (WeaponReloadStartEvent != null)
                WeaponReloadStartEvent(moduleId);

            StartCoroutine(ReloadProcess(rechargeTime)); //Start reloading with delay
        }
    }


    //Coroutine for Recharge process
    IEnumerator ReloadProcess(float delay)
    {
        // Set before waiting so ActivateWeapon refuses to fire for the whole delay.
        m_isRecharging = true;
        yield return new WaitForSeconds(delay);
        currentChargeCount = chargeCount; // Reload when ready
        m_isRecharging = false;



        Debug.LogFormat("{0} {1} - {2}: reloading complete", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        if (WeaponReloadCompleteEvent != null)
            WeaponReloadCompleteEvent(moduleId);
    }

    public void SetAttackPoint(Vector3 inputPoint)
    {
        attackPoint = inputPoint;
    }

    public virtual void SetTarget(SpaceShip inputTarget)
    {
        Debug.LogFormat("{0} {1} - {2}: set target to {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, inputTarget.name);

        target = inputTarget;
    }

    public virtual void UnsetTarget()
    {
        Debug.LogFormat("{0} {1} - {2}: unset target", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

        target = null;
    }

    public Vector3 GetAttackPoint
    {
        get
        {
            if (attackPoint == Vector3.zero)
            { //If no target than shooting forward
                // This is one unit ahead of the gun along the ship's forward axis, not the gun's
                // own.
                return transform.root.TransformDirection(Vector3.forward) + turretGun.position;
            }
            else
            {
                return attackPoint;
            }
        }
    }

    //Returns currentDirection
    public Vector3 GetTurretDirection
    {
        get
        {
            return turretGun.transform.position + turretGun.transform.forward * 1000;
        }
    }

    public float GetAccuracy()
    {
        // No target gives 0.
        if (attackPoint == Vector3.zero) return 0; // significant amount for no targets
        //Approximate accuracy based on turret rotation
        Vector3 localCurrentDir = turretGun.InverseTransformDirection(GetAttackPoint - turretGun.position);
        float deviationMagnitude = Vector2.Distance(Vector2.zero, new Vector2(localCurrentDir.x, localCurrentDir.y));
        // A sideways offset of 10 or more local units gives 0 accuracy; 5 units gives 0.5.
        float accuracy = Mathf.Clamp(1 - deviationMagnitude * .1f, 0, 1);
        return accuracy;
    }

    // Calculates turret rotation
    public void CalculateTurelRotation()
    {
        Vector3 localCurrentDir = turretGun.InverseTransformDirection(GetAttackPoint - turretGun.position);
        // Scaled to 1000 so that the clamp, not the distance, limits the turn speed to
        // trackingSpeed degrees per second.
        localCurrentDir = localCurrentDir.normalized * 1000;
        localCurrentDir.x = Mathf.Clamp(localCurrentDir.x, -trackingSpeed, trackingSpeed);
        localCurrentDir.y = Mathf.Clamp(localCurrentDir.y, -trackingSpeed, trackingSpeed);

        // The weapon body only turns about its local Y and the gun only pitches, so any roll error
        // is never corrected.
        transform.Rotate(new Vector3(0f, localCurrentDir.x, 0f) * Time.deltaTime);
        turretGun.Rotate(new Vector3(-localCurrentDir.y, 0, 0) * Time.deltaTime);
    }
}
