using UnityEngine;
/// <summary>
/// Plays start, shoot and stop animator states for the local player's weapon, and raises matching
/// C# actions. Start subscribes to the weapon's preparation, shoot and reload-start events only
/// when the owner is the local player. OnDestroy unsubscribes under the same test. Preparation and
/// shooting both arm playStopAnim with a timestamp, and Update plays the stop state once
/// stopAnimPlayDelay passes without another shot.
/// </summary>
public class FXWeaponAnimationHandler : MonoBehaviour
{
    public System.Action startAnimationEvent;
    public System.Action finishAnimationEvent;
    public System.Action shootAnimationEvent;
    public System.Action<float> rechargingAnimationEvent;

    public Weapon weapon;
    public Animator anim;
    public string animationStartStateName;
    public string animationShootStateName;
    public string animationStopStateName;

    /// <summary>
    /// Seconds after the last shot or preparation before the stop state and finish action fire.
    /// </summary>
    public float stopAnimPlayDelay; 

    

    float startShootTime;
    bool playStopAnim;

    // Use this for initialization
    public void Start()
    {
        // Remote players' weapons never subscribe, so none of the actions are raised for them.
        if (weapon == null || weapon.owner == null || weapon.owner.networkBehaviour == null 
            || weapon.owner.networkBehaviour.isLocalPlayer == false)
        {
            return;
        }

        weapon.WeaponShootEvent += OnShoot;
        weapon.WeaponPreparationProcessEvent += OnPreparationProcess;
        weapon.WeaponReloadStartEvent += OnRecharging;
    }

    public void OnDestroy()
    {
        // This repeats Start's test so only a subscribed handler is removed.
        if (weapon == null || weapon.owner == null || weapon.owner.networkBehaviour == null
            || weapon.owner.networkBehaviour.isLocalPlayer == false)
        {
            return;
        }

        weapon.WeaponShootEvent -= OnShoot;
        weapon.WeaponPreparationProcessEvent -= OnPreparationProcess;
        weapon.WeaponReloadStartEvent -= OnRecharging;
    }

    public void OnPreparationProcess(float preparationValue)
    {
        playStopAnim = true;
        // The delay is added here and again in Update, so after preparation the stop waits twice
        // as long. Example: a delay of 0.5 at time 10 stores 10.5, and the stop fires once time
        // passes 11.0.
        startShootTime = Time.time + stopAnimPlayDelay;

        // Animator.Play needs a controller. An empty state name or a missing controller skips the
        // animator but still raises the action.
        if (!string.IsNullOrEmpty(animationStartStateName) && anim.runtimeAnimatorController != null)
        {
            anim.Play(animationStartStateName);
        }

        if (startAnimationEvent != null)
        {
            startAnimationEvent();
        }
    }

    public void OnShoot(int inputModuleId)
    {
        playStopAnim = true;
	    startShootTime = Time.time;


        if (!string.IsNullOrEmpty(animationShootStateName) && anim.runtimeAnimatorController != null)
        {
            // Normalized time 0 restarts the shoot state from its first frame on every shot, even
            // mid-play.
            anim.Play(animationShootStateName, 0, 0.0f);     
        }
        
        if (shootAnimationEvent != null)
        {
            shootAnimationEvent();
        }
    }

    public void OnRecharging(int inputModuleId)
    {
        if (rechargingAnimationEvent != null)
        {
            // Listeners receive the weapon's recharge time; the module id is not used.
            rechargingAnimationEvent(weapon.rechargeTime);
        }
    }

	// Update is called once per frame
	public void Update () 
    {
        // Each shot pushes the deadline forward, so rapid fire postpones the stop state, and
        // clearing the flag plays it once per burst.
        if (playStopAnim && startShootTime + stopAnimPlayDelay < Time.time)
        {
            if (finishAnimationEvent != null)
            {
                finishAnimationEvent();
            }

            if (!string.IsNullOrEmpty(animationStopStateName) && anim.runtimeAnimatorController != null)
            {
                anim.Play(animationStopStateName, 0, 0.0f);
            }

            playStopAnim = false;
        }
	}
}
