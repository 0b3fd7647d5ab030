/*
 * Fires a projectile whose spread widens with heat, and runs cooling and turret rotation in Update
 * and preparation in LateUpdate. Shoot spawns the charge at the start point with a random offset,
 * starts it with the owner's NetworkIdentity, then runs Weapon.Shoot.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Gun.
/// </summary>
public class Gun : Weapon
{
	/// <summary>
	/// Shoot this instance.
	/// </summary>
	public override GameObject Shoot()
	{
		chargeRotation = projectileStartPoint.rotation.eulerAngles;
		
		// Spread is dispersion at zero heat and triple at full heat; dispersion 2 at half heat
		// gives 2*0.5*2+2 = 4.
		var dispersionFactor = dispersion * (currentHeating / overHeating) * 2 + dispersion;

		randomDispersionVector = new Vector3(UnityEngine.Random.Range(-dispersionFactor, dispersionFactor),
			UnityEngine.Random.Range(-dispersionFactor, dispersionFactor), 0);
		
		chargeRotation += Quaternion.FromToRotation(Vector3.forward,
			Vector3.forward + randomDispersionVector * 0.005f).eulerAngles;
		
		var projectile = Instantiate(charge, projectileStartPoint.position, Quaternion.Euler(chargeRotation)) as Charge;
		
		projectile.name = charge.name;
		
		projectile.startRotation = Quaternion.Euler(chargeRotation);
		
		projectile.StartCharge(projectileStartPoint, owner.GetComponent<NetworkIdentity>());

		base.Shoot();
		
		return projectile.gameObject;
	}

	public void Update()
	{
		CalculateCooling();
		CalculateTurelRotation();
	}

	public void LateUpdate()
	{
		CalculatePreparation();
	}
}
