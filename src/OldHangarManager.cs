/*
 * Older hangar singleton that reacts to ship-set selection and change events by clearing
 * currentShip and re-running its load step. The load step only signals. It always raises
 * HangarInitEvent, then raises HangarProcessStartEvent when the current set exists and does not
 * hold the empty-ship placeholder. Nothing in this class assigns currentShip. The weapon methods
 * pass currentShip and a slot straight to ResourceBuildManager.
 */
using System;
using System.Linq;
using UnityEngine;

public class OldHangarManager : MonoBehaviour
{
    public Transform ShipMountingPoint;

    public static OldHangarManager Instance { get; private set; }

    /// <summary>
    /// Public and never assigned here. RemoveCurrentShip and the weapon methods act on whatever
    /// value it holds.
    /// </summary>
    public SpaceShipFighter currentShip;

    public static event Action HangarProcessStartEvent;
    public static event Action HangarInitEvent;

    #region Global
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // Both events go to the same handler, so a selection and a change to the ship sets
            // each cause a full refresh.
            UserManager.SelectShipSetEvent += OnShipSelected;
            UserManager.ShipSetsChangeEvent += OnShipSelected;
        }
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;

            UserManager.SelectShipSetEvent -= OnShipSelected;
            UserManager.ShipSetsChangeEvent -= OnShipSelected;
        }
    }

    public void Start()
    {
        // A server loads nothing at start, but the handlers subscribed in Awake stay attached.
        if (ApplicationManager.Instance.isServer)
        {
            return;
        }
        Init();
    }
    #endregion

    public void Init()
    {
        LoadCurrentShipSet();
    }

    #region Ship
    public void LoadCurrentShipSet()
    {
        // Raised before any check, so listeners hear of the init even when no ship set is found.
        if (HangarInitEvent != null)
        {
            HangarInitEvent();
        }

        HttpShipset shipSet = UserManager.Instance.GetCurrentShipSet();

        if (shipSet == null)
        {
            Debug.LogFormat("{0} {1} - {2}: current shipSet is null",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                GetType().Name,
                name);
            return;
        }

        // The empty-ship placeholder ends the load quietly, with no log line and no start event.
        if (BackendManager.GetShip(shipSet.shipId).name == "empty-ship")
        {
            return;
        }

        Debug.LogFormat("{0} {1} - {2}: load user ship to hangar, ship name - {3}",
            DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
            GetType().Name,
            name,
            shipSet.name);

        if(HangarProcessStartEvent != null)
        {
            HangarProcessStartEvent();
        }
    }

    public void RemoveCurrentShip()
    {
        if (currentShip == null)
        {
            Debug.LogFormat("{0} {1} - {2}: current ship is null, can't remove it",
                DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
                GetType().Name,
                name);
            return;
        }

        Debug.LogFormat("{0} {1} - {2}: remove current ship from hangar, ship name - {3}",
            DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
            GetType().Name,
            name,
            currentShip.name);

        Destroy(currentShip.gameObject);
        currentShip = null;
    }

    public void UpdateShipInContainer()
    {
        Debug.LogFormat("{0} {1} - {2}: update ship in hangar slot",
            DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
            GetType().Name,
            name);

        // Goes through Instance rather than this, so the singleton is refreshed even if another
        // copy calls the method.
        Instance.RemoveCurrentShip();
        Instance.LoadCurrentShipSet();
    }
    #endregion

    #region Weapons
    public void SetWeaponToSlot(Weapon weapon, int slotId)
    {
        ResourceBuildManager.Instance.ConnectWeapon(currentShip, weapon, slotId);
    }

    public void RemoveWeaponFromSlot(int slotId)
    {
        ResourceBuildManager.Instance.DisconnectWeapon(currentShip, slotId);
    }

    public void RemoveAllWeaponsFromShip()
    {
        Debug.LogFormat("{0} {1} - {2}: remove all weapons from current ship, name - {3}",
            DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
            GetType().Name,
            name,
            currentShip.name);

        // Visits slots 0 to weaponSlots - 1, so with 3 slots it disconnects 0, 1 and 2.
        // currentShip must be set.
        for (int i = 0; i < currentShip.weaponSlots; i++)
        {
            RemoveWeaponFromSlot(i);
        }
    }
    #endregion

    #region Modules
    /// <summary>
    /// The hangar is rebuilt from the user's current set whatever id arrives.
    /// </summary>
    public void OnShipSelected(string shipId)
    {
        UpdateShipInContainer();
    }

    public void OnShipSetChange(int moduleSlotId, string shipSetId, UIModulesWindow.WindowType wType)
    {
        // Only a change to the user's current set refreshes the hangar. Changes to other sets are
        // ignored.
        if (shipSetId != UserManager.Instance.userInfo.currentShipSetId)
        {
            return;
        }
        UpdateShipInContainer();
    }
    #endregion
}
