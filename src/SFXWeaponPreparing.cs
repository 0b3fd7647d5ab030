/*
 * Plays a weapon's preparing sound as a start clip followed by a loop, ends it with a finish clip,
 * and plays a two-part recharge sound. Init runs from the static local-player start event and
 * subscribes to the handler's events. OnDestroy unsubscribes start and finish only for the local
 * player's weapon. Clip 0 of startAndFinishPlayer opens the sound and clip 1 closes it.
 */
using UnityEngine;
using System.Collections;

public class SFXWeaponPreparing : MonoBehaviour
{
    public FXWeaponAnimationHandler eventCaster;
    public SFXPlayer startAndFinishPlayer;
    public SFXPlayer loopPlayer;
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
        
        if (eventCaster.weapon.owner == null || SpaceShipNetworkBehaviour.Local == null ||
            eventCaster.weapon.owner.GetHashCode() != SpaceShipNetworkBehaviour.Local.owner.GetHashCode())
        {
            return;
        }
        eventCaster.startAnimationEvent -= StartPreparing;
        eventCaster.finishAnimationEvent -= StopPreparing;
    }

    public virtual void StartPreparing()
    {
        // A running loop means preparing is already under way, so the start clip isn't replayed.
        if (loopPlayer.audioSource.isPlaying)
        {
            return;
        }

        startAndFinishPlayer.Play(0);
        loopPlayer.Play();
    }

    public virtual void StopPreparing()
    {
        if (!startAndFinishPlayer.audioSource.isPlaying && !loopPlayer.audioSource.isPlaying)
        {
            return;
        }
        StartCoroutine(StopProcess());
    }
    
    public void Recharging(float rechargeTime)
    {
        rechargingPlayer.Play(0);
        // Example: rechargeTime 4 plays clip 1 at 2.5 s, and only if this component still exists.
        Corousync.Wait(rechargeTime - 1.5f, 
            delegate 
            {
                if(this != null)
                {
                    rechargingPlayer.Play(1);
                }
            });
    }

    IEnumerator StopProcess()
    {
        // Play starts the loop only after playDelay, so this wait keeps the finish clip from
        // coming before the loop has begun.
        while (!loopPlayer.audioSource.isPlaying)
        {
            yield return null;
        }
        yield return new WaitForSeconds(minWorksTime);
        startAndFinishPlayer.Play(1);
        loopPlayer.Stop();
    }
}
