/*
 * Emits shell particles on each shot and, after a delay, ammo particles on each recharge, for the
 * local player's weapon only, driven by weaponAnimationHandler events. Each emit gives the
 * particles the ship's velocity and offsets the emitter from its rest position by one frame of
 * ship motion.
 */
using UnityEngine;
using PathologicalGames;

public class FXGunShell : MonoBehaviour
{
	public ParticleSystem shellsSystem;
	public ParticleSystem ammoSystem;
	
	public FXWeaponAnimationHandler weaponAnimationHandler;

    public int shellsPerShotCount;

    Vector3 m_shellsPos;
    Vector3 m_ammoPos;

	public void Start()
	{
		// Weapons not owned by the local player disable the component and never subscribe.
		if (weaponAnimationHandler.weapon == null || 
            weaponAnimationHandler.weapon.owner == null ||
		    weaponAnimationHandler.weapon.owner.networkBehaviour == null ||
		    weaponAnimationHandler.weapon.owner.networkBehaviour.isLocalPlayer == false)
		{
			enabled = false;
			return;
		}

		// Rest positions are stored so each emit offsets from them, not from an already shifted
		// position.
		if (shellsSystem != null)
		{
			m_shellsPos = shellsSystem.transform.localPosition;
		}
		if (ammoSystem != null)
		{
			m_ammoPos = ammoSystem.transform.localPosition;
		}
		
        weaponAnimationHandler.shootAnimationEvent += OnShot;
		weaponAnimationHandler.rechargingAnimationEvent += OnAmmo;
	}

	public void OnDestroy()
	{
		// This mirrors the Start check, so only components that subscribed try to unsubscribe.
		if (weaponAnimationHandler.weapon == null || 
            weaponAnimationHandler.weapon.owner == null ||
		    weaponAnimationHandler.weapon.owner.networkBehaviour == null ||
		    weaponAnimationHandler.weapon.owner.networkBehaviour.isLocalPlayer == false)
		{
			return;
		}
		
		weaponAnimationHandler.shootAnimationEvent -= OnShot;
		weaponAnimationHandler.rechargingAnimationEvent -= OnAmmo;
	}

	public void OnShot()
	{
		if (shellsSystem != null)
		{
			var velocityOverLifetime = shellsSystem.velocityOverLifetime;
			var shipVelocity = weaponAnimationHandler.weapon.owner.spaceShipPhysicalBasedModel.rigidBody.velocity;
			velocityOverLifetime.x = shipVelocity.x;
			velocityOverLifetime.y = shipVelocity.y;
			velocityOverLifetime.z = shipVelocity.z;

			// At a local velocity of 100 units per second and 50 fps, the emitter moves 2 units
			// back from its rest position.
			shellsSystem.transform.localPosition = m_shellsPos - weaponAnimationHandler.weapon.owner.spaceShipPhysicalBasedModel.GetLocalVelocity() * Time.deltaTime;

			shellsSystem.Emit(shellsPerShotCount);
		}
	}

	public void OnAmmo(float rechargingTime)
	{
		if (ammoSystem != null)
		{
			// Ammo emission is delayed 1.11 seconds after the recharge event.
			Corousync.Wait(1.11f, () =>
			{
				// The component may be destroyed during the wait, so the callback checks this
				// first.
				if (this != null)
				{
					var velocityOverLifetime = ammoSystem.velocityOverLifetime;
					var shipVelocity = weaponAnimationHandler.weapon.owner.spaceShipPhysicalBasedModel.rigidBody.velocity;
					velocityOverLifetime.x = shipVelocity.x;
					velocityOverLifetime.y = shipVelocity.y;
					velocityOverLifetime.z = shipVelocity.z;

					ammoSystem.transform.localPosition = m_ammoPos - weaponAnimationHandler.weapon.owner.spaceShipPhysicalBasedModel.GetLocalVelocity() * Time.deltaTime;

					ammoSystem.Emit(shellsPerShotCount); 
				}
			});
		}
	}
}
