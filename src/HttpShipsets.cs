/*
 * Holds a character's ship loadouts, each a ship id plus arrays of module ids for weapon and
 * subsystem slots. Prices, stats and rank come from looking up each id through BackendManager, so
 * the ship, its modules, their currencies and their ranks must already be available there.
 * HttpShipsets only wraps an array of loadouts, while HttpShipset also converts to and from
 * NetworkShipset.
 */
using UnityEngine;

public class HttpShipsets : HttpBaseResponse 
{
	public HttpShipset[] shipsets;

	public HttpShipsets()
	{

	}

	public HttpShipsets(HttpShipset[] inputShipsets)
	{
		shipsets = inputShipsets;
	}
}

[System.Serializable]
public class HttpShipset : HttpBaseResponse
{
	/// <summary>
	/// These arrays start empty rather than null, so the loops below run zero times on a loadout
	/// with no slots.
	/// </summary>
	public string[] subsystems = new string[0];
	public string[] weapons = new string[0];
	public bool active;
	public string shipId;
	public string name;
	public string characterId;

	public HttpShipset()
	{
	}

	/// <summary>
	/// Looks up the ship through GetShip, sizes both arrays from its fighter's slot counts, and
	/// fills every slot with a fixed module id. characterId stays null and active stays false.
	/// </summary>
	public HttpShipset(string inputShipName)
	{
		HttpShip body = BackendManager.GetShip(inputShipName);
		name = body.name;
		HttpShipFighter shipFighter = BackendManager.GetShipFighter(body.shipFighterId);
		shipId = body._id;
		weapons = new string[shipFighter.weaponSlots];
		subsystems = new string[shipFighter.subsystemSlots];
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i] = "57a7129b4c3bbe3c24f539e7";
		}
		for (int i = 0; i < subsystems.Length; i++)
		{
			subsystems[i] = "57a712bf4c3bbe3c24f539e8";
		}
	}

	/// <summary>
	/// Same as the constructor above, for a ship that has already been looked up.
	/// </summary>
	public HttpShipset(HttpShip shipInfo)
	{
		name = shipInfo.name;
		HttpShipFighter shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
		shipId = shipInfo._id;
		weapons = new string[shipFighter.weaponSlots];
		subsystems = new string[shipFighter.subsystemSlots];
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i] = "57a7129b4c3bbe3c24f539e7";
		}
		for (int i = 0; i < subsystems.Length; i++)
		{
			subsystems[i] = "57a712bf4c3bbe3c24f539e8";
		}
	}

	/// <summary>
	/// The arrays are shared with the network object rather than copied, and name stays null.
	/// </summary>
	public HttpShipset(NetworkShipset inputNetworkShipset)
	{
		shipId = inputNetworkShipset.shipId;
		weapons = inputNetworkShipset.weapons;
		subsystems = inputNetworkShipset.subsystems;
	}

	public NetworkShipset ToNetworkShipset()
	{
		// The arrays are passed by reference here too, so changing a slot in the result changes
		// this loadout.
		return new NetworkShipset() { shipId = shipId, weapons = weapons, subsystems = subsystems };
	}

	public int CalculateCRPrice()
	{
		return CalculateCRPrice(false);
	}

	/// <summary>
	/// Sums the ship and module prices. Items priced in CR count at face value. With isCry, items
	/// in any other currency count at price times a factor taken from the ship's rank, truncated to
	/// int; without it, they count zero. For example, a rank "3" ship gives factor 58, so a module
	/// priced 10 in another currency adds 580.
	/// </summary>
	public int CalculateCRPrice(bool isCry)
	{
		HttpShip ship = BackendManager.GetShip(shipId);
		HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
		float factor = 1;
		if (isCry)
		{
			HttpRank rank = BackendManager.GetRank(ship.rankId);
			factor = GetCRYMod(rank.name);
		}
		int price = currency.name == "CR" ? ship.price : isCry ? (int) (ship.price * factor) : 0;
		for (int i = 0; i < weapons.Length; i++)
		{
			HttpModule module = BackendManager.GetModule(weapons[i]);
			currency = BackendManager.GetCurrency(module.currencyId);
			price += currency.name == "CR" ? module.price : isCry ? (int) (module.price * factor) : 0;
		}
		for (int i = 0; i < subsystems.Length; i++)
		{
			HttpModule module = BackendManager.GetModule(subsystems[i]);
			currency = BackendManager.GetCurrency(module.currencyId);
			price += currency.name == "CR" ? module.price : isCry ? (int) (module.price * factor) : 0;
		}
		return price;
	}

	/// <summary>
	/// Ranks named "1" to "5" map to fixed factors, and any other name gives 1.
	/// </summary>
	private float GetCRYMod(string rank)
	{
		float factor = 1;
		switch (rank)
		{
		case "1":
			factor = 1; break;
		case "2":
			factor = 42; break;
		case "3":
			factor = 58; break;
		case "4":
			factor = 140; break;
		case "5":
			factor = 610;  break;
		}
		return factor;
	}

	/// <summary>
	/// Counterpart of CalculateCRPrice with no conversion: only items whose currency is named CRY
	/// add their price.
	/// </summary>
	public int CalculateCRYPrice()
	{
		HttpShip ship = BackendManager.GetShip(shipId);
		HttpCurrency currency = BackendManager.GetCurrency(ship.currencyId);
		int price = currency.name == "CRY" ? ship.price : 0;
		for (int i = 0; i < weapons.Length; i++)
		{
			HttpModule module = BackendManager.GetModule(weapons[i]);
			currency = BackendManager.GetCurrency(module.currencyId);
			price += currency.name == "CRY" ? module.price : 0;
		}
		for (int i = 0; i < subsystems.Length; i++)
		{
			HttpModule module = BackendManager.GetModule(subsystems[i]);
			currency = BackendManager.GetCurrency(module.currencyId);
			price += currency.name == "CRY" ? module.price : 0;
		}
		return price;
	}

	/// <summary>
	/// Changes the passed shipFighter and shipPhysicalBasedModel in place, so calling it twice on
	/// the same objects applies every bonus again. Only projectile weapons add dps and alpha
	/// strike. Slots named empty-weapon or empty-subsystem, and modules of unlisted types, add
	/// nothing.
	/// </summary>
	public void CalculateStats(out float dps, out float alphaStrike, ref HttpShipFighter shipFighter, ref HttpShipPhysicalBasedModel shipPhysicalBasedModel)
	{
		dps = 0;
		alphaStrike = 0;
		foreach (string moduleId in weapons)
		{
			HttpModule module = BackendManager.GetModule(moduleId);
			if (module.name == "empty-weapon")
			{
				continue;
			}
			HttpModuleType moduleType = BackendManager.GetModuleType(module.moduleTypeId);
			switch (moduleType.name)
			{
				case "projectile":
					HttpProjectile httpProjectile = BackendManager.GetProjectile(module.moduleDetailId);
					Charge charge = ResourceManager.Instance.LoadGameObject(httpProjectile.pathToCharge, httpProjectile.pathToCharge).GetComponent<Charge>();
					shipPhysicalBasedModel.mass += httpProjectile.mass;
					// For example, damage 40 with tempOfFire 0.5 adds 80 to dps and 40 to alpha
					// strike.
					dps += charge.damage * (1f / (float)httpProjectile.tempOfFire);
					alphaStrike += charge.damage;
					break;
			}
		}
		// Subsystems apply in slot order and their effects compound, so hull optimization cuts
		// only the mass summed so far. From mass 100, a 0.1 massFactor followed by a radar of mass
		// 5 gives 95, while the radar first gives 94.5.
		foreach (string moduleId in subsystems)
		{
			HttpModule module = BackendManager.GetModule(moduleId);
			if (module.name == "empty-subsystem")
			{
				continue;
			}
			HttpModuleType moduleType = BackendManager.GetModuleType(module.moduleTypeId);
			switch (moduleType.name)
			{
				case "radar":
					HttpRadar httpRadar = BackendManager.GetRadar(module.moduleDetailId);
					shipPhysicalBasedModel.mass += httpRadar.mass;
					break;
				case "sightingSystem":
					HttpSightingSystem httpSightingSystem = BackendManager.GetSightingSystem(module.moduleDetailId);
					shipPhysicalBasedModel.mass += httpSightingSystem.mass;
					break;
				case "afterburnerinjector":
					HttpAfterburnerInjector httpAfterburnerInjector = BackendManager.GetAfterburnerInjector(module.moduleDetailId);
					shipPhysicalBasedModel.mass += 1 + httpAfterburnerInjector.mass;
					shipPhysicalBasedModel.forsagePower *= (1 + httpAfterburnerInjector.boostFactor);
					break;
				case "engineinjector":
					HttpEngineInjector httpEngineInjector = BackendManager.GetEngineInjector(module.moduleDetailId);
					shipPhysicalBasedModel.mass += httpEngineInjector.mass;
					shipPhysicalBasedModel.enginePower *= (1 + httpEngineInjector.boostFactor);
					break;
				case "hulloptimization":
					HttpHullOptimization httpHullOptimization = BackendManager.GetHullOptimization(module.moduleDetailId);
					shipPhysicalBasedModel.mass -= shipPhysicalBasedModel.mass * httpHullOptimization.massFactor;
					break;
				case "thrustersinjector":
					HttpThrustersInjector httpThrustersInjector = BackendManager.GetThrustersInjector(module.moduleDetailId);
					// Maximum rates grow by the boost factor and base rates by one and a half
					// times it. A boost of 0.2 multiplies maxPitch by 1.2 and pitch by 1.3.
					shipPhysicalBasedModel.mass += 1 + httpThrustersInjector.mass;
					shipPhysicalBasedModel.maxPitch *= (1 + httpThrustersInjector.boostFactor);
					shipPhysicalBasedModel.maxYaw *= (1 + httpThrustersInjector.boostFactor);
					shipPhysicalBasedModel.maxRoll *= (1 + httpThrustersInjector.boostFactor);
					shipPhysicalBasedModel.pitch *= (1 + httpThrustersInjector.boostFactor * 1.5f);
					shipPhysicalBasedModel.yaw *= (1 + httpThrustersInjector.boostFactor * 1.5f);
					shipPhysicalBasedModel.roll *= (1 + httpThrustersInjector.boostFactor * 1.5f);
					break;
				case "shieldextender":
					HttpShieldExtender httpShieldExtender = BackendManager.GetShieldExtender(module.moduleDetailId);
					shipPhysicalBasedModel.mass += httpShieldExtender.mass;
					// The shield value is truncated to int before it is added.
					shipFighter.shieldCapacity += (int) httpShieldExtender.shield;
					break;
				case "shieldrecharger":
					HttpShieldRecharger httpShieldRecharger = BackendManager.GetShieldRecharger(module.moduleDetailId);
					shipPhysicalBasedModel.mass += httpShieldRecharger.mass;
					shipFighter.shieldRecoveryValue *= (1 + httpShieldRecharger.boostFactor);
					break;
			}
		}
	}

	/// <summary>
	/// Returns the highest-exp rank among the ship and all its modules. On a tie, the earlier one
	/// is kept, starting with the ship's.
	/// </summary>
	public HttpRank GetRank()
	{
		HttpRank rank = BackendManager.GetRank(BackendManager.GetShip(shipId).rankId);
		foreach (string moduleId in weapons)
		{
			HttpRank tmpRank = BackendManager.GetRank(BackendManager.GetModule(moduleId).rankId);
			if (tmpRank.exp > rank.exp)
			{
				rank = tmpRank;
			}
		}
		foreach (string moduleId in subsystems)
		{
			HttpRank tmpRank = BackendManager.GetRank(BackendManager.GetModule(moduleId).rankId);
			if (tmpRank.exp > rank.exp)
			{
				rank = tmpRank;
			}
		}
		return rank;
	}
}
