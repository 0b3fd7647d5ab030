/*
 * Holds one module record from the backend: ids of its related records, its price, and helpers
 * that derive firing figures from its detail record.
 */
using UnityEngine;

public class HttpModule : HttpBaseResponse
{
	public string descriptionId;
	public string nameId;
	public string moduleDetailId;
	public string moduleTypeId;
	public string rankId;
	public string currencyId;

	public int price;

	public double expMod;
	public double crMod;

	public string pathToPrefab;

	public bool isWeapon;

	public string name;

	public HttpModule()
	{

	}

	/// <summary>
	/// Only modules whose type is named projectile give a value: the loaded charge's damage divided
	/// by tempOfFire. For example, damage 30 with tempOfFire 0.2 gives 150. Any other type gives 0.
	/// </summary>
	public virtual float GetDPS()
	{
		float result = 0;
		switch (BackendManager.GetModuleType(moduleTypeId).name)
		{
			case "projectile":
				HttpProjectile httpProjectile = BackendManager.GetProjectile(moduleDetailId);
				Charge charge = ResourceManager.Instance.LoadGameObject(httpProjectile.pathToCharge, httpProjectile.pathToCharge).GetComponent<Charge>();
				result = (float) (charge.damage / httpProjectile.tempOfFire);
				break;
		}
		return result;
	}

	/// <summary>
	/// Gives the damage of one charge for projectile modules and 0 for every other type.
	/// </summary>
	public virtual float GetAlphaStrike()
	{
		float result = 0;
		switch (BackendManager.GetModuleType(moduleTypeId).name)
		{
			case "projectile":
				HttpProjectile httpProjectile = BackendManager.GetProjectile(moduleDetailId);
				Charge charge = ResourceManager.Instance.LoadGameObject(httpProjectile.pathToCharge, httpProjectile.pathToCharge).GetComponent<Charge>();
				result = charge.damage;
				break;
		}
		return result;
	}
}
