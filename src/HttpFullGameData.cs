/*
 * JSON shapes for the data that FullGameDataRequest caches: one array per kind of record, each
 * type deriving from HttpBaseResponse. The file also holds the step that copies a fighter's
 * numbers onto a SpaceShipFighter. LitJson fills these public fields by name from the response
 * body.
 */
using UnityEngine;

public class HttpFullGameData : HttpBaseResponse {
	public HttpRank[] ranks;
	public HttpCurrency[] currencies;
	public HttpShip[] ships;
	public HttpShipFighter[] shipfighters;
	public HttpShipPhysicalBasedModel[] shipphysicalbasedmodels;
	public HttpModuleType[] mouduletypes;
	public HttpModule[] modules;
	public HttpProjectile[] projectiles;
	public HttpAfterburnerInjector[] afterburnerinjectors;
	public HttpEngineInjector[] engineinjectors;
	public HttpHullOptimization[] hulloptimizations;
	public HttpThrustersInjector[] thrustersinjectors;
	public HttpShieldExtender[] shieldextenders;
	public HttpShieldRecharger[] shieldrechargers;
	public HttpRadar[] radars;
	public HttpSightingSystem[] sightingsystems;
}

public class HttpRank : HttpBaseResponse
{
	public int exp;
	public string name;
}

public class HttpCurrency : HttpBaseResponse
{
	public string name;
}

public class HttpShip : HttpBaseResponse
{
	public string descriptionId;
	public string nameId;
	public string shipPhysicalBasedModelId;
	public string shipFighterId;
	public string rankId;
	public string currencyId;
	public int price;
	public string pathToPrefab;
	public string name;
	public double expMod;
	public double crMod;
}

/// <summary>
/// Only this type in the file is marked Serializable.
/// </summary>
[System.Serializable]
public class HttpShipFighter : HttpBaseResponse
{
	public int weaponSlots;
	public int subsystemSlots;
	public double onBoardFireResist;
	public int fuelRegeneration;
	public int fuelConsumption;
	public int forsageFuel;
	public double shieldRecoveryValue;
	public double hullArmorDamageFactor;
	public double shieldDamageFactor;
	public int hullArmor;
	public int shieldCapacity;
	public string name;

	/// <summary>
	/// Copies eleven stats onto input in place and leaves name behind. Double fields are narrowed
	/// to float, so a value such as 0.1 becomes the nearest float. input must be non-null, since
	/// its fields are assigned without a check.
	/// </summary>
	public void ConfigureSpaceShipFighter(SpaceShipFighter input){
		input.shieldCapacity = shieldCapacity;
		input.hullArmor = hullArmor;
		input.shieldDamageFactor = (float)shieldDamageFactor;
		input.hullArmorDamageFactor = (float)hullArmorDamageFactor;
		input.shieldRecoveryValue = (float)shieldRecoveryValue;
		input.forsageFuel = forsageFuel;
		input.fuelConsumption = fuelConsumption;
		input.fuelRegeneration = fuelRegeneration;
		input.onBoardFireResist = (float)onBoardFireResist;
		input.subsystemSlots = subsystemSlots;
		input.weaponSlots = weaponSlots;
	}
}
