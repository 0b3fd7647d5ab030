/*
 * Holds shield and hull values for an object in space and applies hits to them. The shield is
 * drained first, and the object is disabled once its hull reaches 0 or below. Init registers the
 * object in a static table keyed by instance ID, resets shield and hull, and raises the static
 * create event; OnDestroy removes the object and raises the destroy event. Velocity comes from the
 * Rigidbody, or from NetworkTransformSync for a kinematic body, both in Init and in
 * CalculateShipProperties, which also regenerates the shield.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SpaceObject : MonoBehaviour
{
    public enum ObjectGroup { None }

    /// <summary>
    /// Maps GetInstanceID() to the object. A repeated Init leaves the existing entry in place.
    /// </summary>
    public static Hashtable spaceObjects = new Hashtable();

    public static event Action<SpaceObject> CreateSpaceObjectEvent;
    public static event Action<SpaceObject> DestroySpaceObjectEvent;
    public static event Action<SpaceObject> StaticDisableSpaceObjectEvent;

    public event Action<float, float, AttackArgs> DamageTakenEvent;
    public event Action<SpaceObject> DisableSpaceObjectEvent;

    public int objectGroup;
    public float mass;
    public float shieldCapacity;
    public float hullArmor;
    public float shieldDamageFactor;
    public float hullArmorDamageFactor;
    public float shieldRecoveryValue;

    Rigidbody rBody;
    NetworkTransformSync transformSync;

    public float currentShieldCapacity { get; protected set; }
    public float currentHullArmor { get; protected set; }
    public Vector3 velocity { get; protected set; }
    public List<AttackArgs> lastAttack { get; protected set; }
    public SpaceShipNetworkBehaviour networkBehaviour;

    public virtual void SetObjectType(ResourceBuildManager.BuildType type)
    {

    }

    /// <summary>
    /// Returns the last entry, or a new AttackArgs when the list is null or empty, so callers never
    /// receive null.
    /// </summary>
    public AttackArgs GetLastAttackArgs()
    {
        if(lastAttack != null && lastAttack.Count > 0)
        {
            return lastAttack[lastAttack.Count - 1];
        }
        return new AttackArgs();
    }

    public virtual void Init()
    {
        if (!spaceObjects.Contains(this.GetInstanceID()))
        {
            spaceObjects.Add(this.GetInstanceID(), this);
        }
        Debug.LogFormat("{0} {1} - {2}: registrate new sapce object, InstanceID {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name, this.GetInstanceID());

        networkBehaviour = GetComponent<SpaceShipNetworkBehaviour>();
        // Create listeners run before shield and hull are reset below, so they see the values the
        // object held before Init.
        if(CreateSpaceObjectEvent != null)
        {
            CreateSpaceObjectEvent(this);
        }
        currentShieldCapacity = shieldCapacity;
        currentHullArmor = hullArmor;
        rBody = GetComponent<Rigidbody>();
        transformSync = GetComponent<NetworkTransformSync>();
        if (rBody == null)
        {
            return;
        }
        // Physics doesn't move a kinematic body, so its velocity is taken from network sync
        // instead.
        if (!rBody.isKinematic)
        {
            velocity = rBody.velocity;
        }
        else
        {
            velocity = transformSync.networkVelocity;
        }
    }

    /// <summary>
    /// Subtracts the given amounts as they are, with no damage factors and no disable check, then
    /// tells damage listeners directly without logging.
    /// </summary>
    public virtual void ForceApplyDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        currentShieldCapacity -= shieldDamage;
        currentHullArmor -= structureDamage;
        if (DamageTakenEvent != null)
        {
            DamageTakenEvent(shieldDamage, structureDamage, attackArgs);
        }
    }

    public void ApplyDamage(AttackArgs attackArgs)
    {
        // Each shorter overload passes null for the callbacks it lacks.
        ApplyDamage(attackArgs, null, null);
    }

    public void ApplyDamage(AttackArgs attackArgs, Action<bool> killedCallback)
    {
        ApplyDamage(attackArgs, null, killedCallback);
    }

    public void ApplyDamage(AttackArgs attackArgs, Action<float, float> attackCallback)
    {
        ApplyDamage(attackArgs, attackCallback, null);
    }

    public void ApplyDamage(AttackArgs attackArgs, Action<float, float> attackCallback, Action<bool> killedCallback)
    {
        // Example: shieldDamageFactor 2, hullArmorDamageFactor 1, shield 10 and damage 8. The
        // shield absorbs 10, leaving (8 - 10 / 2) x 1 = 3 hull damage.
        var damage = attackArgs.damage;
        var shieldDamage = ApplyShieldDamage(damage);
        var structureDamage = 0f;

        // Hull damage applies only once the shield has dropped to exactly 0. The hull is lowered
        // here, not by ApplyStructureDamage, whose disable would come before the attack is kept.
        if (currentShieldCapacity == 0f)
        {
            structureDamage = (damage - shieldDamage / shieldDamageFactor) * hullArmorDamageFactor;
            currentHullArmor -= structureDamage;
        }

        // attackCallback receives both amounts before damage listeners hear of the hit.
        if (attackCallback != null)
        {
            attackCallback(shieldDamage, structureDamage);
        }

        OnDamageTaken(shieldDamage, structureDamage, attackArgs);

        if (currentHullArmor <= 0f)
        {
            // killedCallback(true) runs before the disable events, so callers learn of the kill
            // first.
            if(killedCallback != null)
            {
                killedCallback(true);
            }
            DisableSpaceObject();
        }
        else
        {
           if(killedCallback != null)
            {
                killedCallback(false);
            }        
        }
    }

    public float ApplyShieldDamage(float currentDamage)
    {
        // A shield already at 0 or below absorbs nothing, and the method returns 0.
        if (currentShieldCapacity > 0f)
        {
            var damage = currentDamage * shieldDamageFactor;
            if (damage > currentShieldCapacity)
            {
                // The overflow is turned back into raw damage and taken off, so the amount
                // returned equals the shield that was left. With factor 2, shield 10 and damage 8,
                // the scaled 16 becomes 10.
                var structureDamage = (damage - currentShieldCapacity) / shieldDamageFactor;
                currentShieldCapacity = 0f;
                damage -= structureDamage * shieldDamageFactor;
            }
            else
            {
                currentShieldCapacity -= damage;
            }
            return damage;
        }
        return 0f;
    }

    public float ApplyStructureDamage(float currentDamage)
    {
        // Hull damage is scaled by hullArmorDamageFactor, and any call that leaves the hull at or
        // below 0 disables the object.
        var damage = currentDamage * hullArmorDamageFactor;
        currentHullArmor -= damage;

        if (currentHullArmor <= 0f)
        {
            DisableSpaceObject();
        }
        return damage;
    }

    protected virtual void CalculateShipProperties()
    {
        if (currentShieldCapacity < shieldCapacity)
        {
            // Regeneration slows as the shield fills. With capacity 100, shield 50 and recovery
            // 10, the rate is 10 x 0.51 = 5.1 per second, and the 1.01 keeps it above 0 near full.
            currentShieldCapacity += shieldRecoveryValue * (1.01f - currentShieldCapacity / shieldCapacity) * Time.deltaTime;
        }

        if (rBody == null)
        {
            return;
        }
        if (!rBody.isKinematic)
        {
            velocity = rBody.velocity;
        }
        else
        {
            velocity = transformSync.networkVelocity;
        }
    }

    protected virtual void OnDamageTaken(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        Debug.LogFormat("{0} {1} - {2}: receive damage from netId {3}, shield - {4}, hull - {5}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name, attackArgs.attacker, shieldDamage, structureDamage);
        if (DamageTakenEvent != null)
        {
            DamageTakenEvent(shieldDamage, structureDamage, attackArgs);
        }
    }

    protected virtual void DisableSpaceObject()
    {
        Debug.LogFormat("{0} {1} - {2}: space object disabled", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name);
        // The per-object event fires before the static one.
        if (DisableSpaceObjectEvent != null)
        {
            DisableSpaceObjectEvent(this);
        }
        if (StaticDisableSpaceObjectEvent != null)
        {
            StaticDisableSpaceObjectEvent(this);
        }
    }

    protected virtual void OnDestroy()
    {
        Debug.LogFormat("{0} {1} - {2}: space object destroyed, InstanceID {3}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name, this.GetInstanceID());
        // Hashtable.Remove does nothing for a missing key, so destroying an object that never ran
        // Init still just raises the destroy event.
        spaceObjects.Remove(this.GetInstanceID());
        if(DestroySpaceObjectEvent != null)
        {
            DestroySpaceObjectEvent(this);
        }
    }
}
