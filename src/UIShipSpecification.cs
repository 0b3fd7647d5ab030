/*
 * Writes a text summary of the current ship set's weapon and subsystem slots. Start subscribes to
 * the ship-set selection, ship-set change and hangar-init events, and OnDestroy removes those
 * subscriptions. Each event redraws from UserManager's current ship set, ignoring the id it
 * passes. A ship named "empty-ship" shows only the description looked up by the set's name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class UIShipSpecification : MonoBehaviour
{

	public Text shipSpecification;

	public void Start()
	{
		UserManager.SelectShipSetEvent += OnShipSetSelected;
		UserManager.ShipSetsChangeEvent += OnShipSetSelected;
		OldHangarManager.HangarInitEvent += OnHangarInit;
	}

    public void OnDestroy()
    {
        UserManager.SelectShipSetEvent -= OnShipSetSelected;
        UserManager.ShipSetsChangeEvent -= OnShipSetSelected;
        OldHangarManager.HangarInitEvent -= OnHangarInit;
    }

    public void OnHangarInit()
	{
		// The id is never read by OnShipSetSelected, so an empty string is enough.
		OnShipSetSelected(string.Empty);
	}

	public void OnShipSetSelected(string shipSetId)
	{
		HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();

        if (shipSet == null)return;

		if (BackendManager.GetShip(shipSet.shipId).name == "empty-ship")
		{
			shipSpecification.text = BackendManager.GetDescriptionByCode(shipSet.name);
			return;
		}

		HttpShip shipInfo = BackendManager.GetShip(shipSet.shipId);
		HttpShipFighter shipFighter = BackendManager.GetShipFighter(shipInfo.shipFighterId);
		StringBuilder sb = new StringBuilder();

		sb.AppendLine();

		sb.AppendLine(string.Format("{0}"
			, BackendManager.GetDescriptionByCode("weapons").ToUpper()));

		// weapons must hold at least weaponSlots entries; with weaponSlots = 2 the headers are the
		// upper-cased "slot" description followed by 1, then by 2.
		for (int i = 0; i < shipFighter.weaponSlots; i++)
		{
			sb.AppendLine(string.Format("{0} {1}"
				, BackendManager.GetDescriptionByCode("slot").ToUpper()
				, i + 1));

			if (BackendManager.GetModule(shipSet.weapons[i]).name == "empty-weapon")
			{
				sb.AppendLine(BackendManager.GetDescriptionByCode("empty"));
			}
			else
			{
				HttpModule weapon = BackendManager.GetModule(shipSet.weapons[i]);
				// A projectile module adds no line under its slot header; any other type adds the
				// "unknown" description.
				switch (BackendManager.GetModuleType(weapon.moduleTypeId).name)
				{
					case "projectile":
						break;

					default:
						sb.AppendLine(string.Format("{0}"
							, BackendManager.GetDescriptionByCode("unknown")));
						break;
				}
			}
		}

		sb.AppendLine();

		sb.AppendLine(string.Format("{0}"
			, BackendManager.GetDescriptionByCode("subsystems").ToUpper()));

		for (int i = 0; i < shipFighter.subsystemSlots; i++)
		{
			sb.AppendLine(string.Format("{0} {1}"
				, BackendManager.GetDescriptionByCode("slot").ToUpper()
				, i + 1));

			if (BackendManager.GetModule(shipSet.subsystems[i]).name == "empty-subsystem")
			{
				sb.AppendLine(BackendManager.GetDescriptionByCode("empty"));
			}
			else {
				var subsystem = BackendManager.GetModule (shipSet.subsystems [i]);
				// Radar and sightingSystem modules add nothing; any other type adds the "unknown"
				// description.
				switch (BackendManager.GetModuleType(subsystem.moduleTypeId).name)
				{
					case "radar":
						break;

					case "sightingSystem":
						break;

					default:
						sb.AppendLine(string.Format("{0}"
							, BackendManager.GetDescriptionByCode("unknown")));
						break;
				}
			}			
		}
		shipSpecification.text = sb.ToString();
	}
}
