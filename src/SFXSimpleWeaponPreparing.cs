/*
 * Plays a weapon's preparing sound while its animation runs, plus a two-part recharge sound. Init
 * runs from the static local-player start event and subscribes to the handler's recharge, start
 * and finish events. After Init, OnDestroy drops the start and finish handlers only for the local
 * player's weapon. The static sfxs table is shared by every instance and keyed by weapon type
 * name.
 */
using UnityEngine;
using System.Collections;

public class SFXSimpleWeaponPreparing : MonoBehaviour
{
    public static Hashtable sfxs = new Hashtable();

    public FXWeaponAnimationHandler eventCaster;
    public SFXPlayer startPlayer;
    public SFXPlayer rechargingPlayer;
    public float minWorksTime = 2f;

    string m_weaponType;

    public void Awake()
    {
        SpaceShipNetworkBehaviour.StartLocalPlayerEvent += Init;
    }

    public void Init() 
    {
        m_weaponType = eventCaster.weapon.GetType().Name;
        eventCaster.rechargingAnimationEvent += Recharging;
        eventCaster.startAnimationEvent += StartPreparing;
        eventCaster.finishAnimationEvent += StopPreparing;
    }

    public void OnDestroy()
    {
        SpaceShipNetworkBehaviour.StartLocalPlayerEvent -= Init;
        eventCaster.rechargingAnimationEvent -= Recharging;
        if (string.IsNullOrEmpty(m_weaponType))
        {
            return;
        }
        if (sfxs.Contains(m_weaponType))
        {
            sfxs.Remove(m_weaponType);
        }
        if (eventCaster.weapon.owner == null ||  SpaceShipNetworkBehaviour.Local == null ||
            eventCaster.weapon.owner.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
        {
            return;
        }
            eventCaster.startAnimationEvent -= StartPreparing;
            eventCaster.finishAnimationEvent -= StopPreparing;
    }

    public virtual void StartPreparing()
    {
        // A second start while the sound is playing is ignored, so the clip never restarts midway.
        if (startPlayer.audioSource.isPlaying)
        {
            return;
        }

        startPlayer.Play();
    }

    public virtual void StopPreparing()
    {
        if (!startPlayer.audioSource.isPlaying)
        {
            return;
        }
        // The stop waits minWorksTime first, and Stop then fades the sound out over fadeTime.
        StartCoroutine(StopProcess());
    }
    
    public void Recharging(float rechargeTime)
    {
        rechargingPlayer.Play(0);
        // Example: rechargeTime 4 plays clip 1 at 2.5 s. The this != null test uses Unity's
        // equality, which skips the clip once the component is destroyed.
        Corousync.Wait(rechargeTime - 1.5f, 
            delegate 
            {
                if (this != null)
                {
                    rechargingPlayer.Play(1);
                }
            });
    }

    IEnumerator StopProcess()
    {
        yield return new WaitForSeconds(minWorksTime);
        startPlayer.Stop();
    }
}
