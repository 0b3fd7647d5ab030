/*
 * Drives the player's in-flight HUD from the ship that PlayerInput exposes. Init must run once
 * that ship exists: it claims the static Instance, sets gauge maxima, pushes one Update, starts
 * the statistics and message panels, and subscribes the weapon markers to the reload events of one
 * or two weapons. Each frame Update copies shield, hull, throttle, fuel, speed and roll into the
 * widgets, then hands weapon data to the one- or two-weapon routine, and both routines write the
 * shared aim and accuracy markers. When the ship is disabled the whole HUD hierarchy is destroyed,
 * and OnDestroy detaches the weapon handlers that Init attached.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoBehaviour
{
    public CanvasGroup HUDCanvasGroup;

    public Camera hudCamera;

    public HUDControlCursor controlCursor;

    public HUDAngleMarker shield;

    public HUDAngleMarker structure;

    public HUDAngleMarker accuracy;

    public HUDRadialMarker fuel;

    public HUDThrottleButton throttle;

	public HUDWeaponMarker leftWeaponMarker;

    public HUDWeaponMarker rightWeaponMarker;

    public HUDCombatStatistics hudCombatStatistics;

    public HUDMessages hudMessages;

    /// <summary>
    /// Set by the first Init only and cleared by OnDestroy only while it still points at this
    /// instance, so a second HUD never replaces or clears the first.
    /// </summary>
    public static HUDController Instance { get; private set; }

    public Transform shipOrientation;

    public RectTransform weaponAim;

    public Text speed;

    public FXWarp fxWarp;

    #region Unity methods

    /// <summary>
    /// Not a Unity callback; it reads PlayerInput.Instance.spaceShip and its weapons directly, so
    /// both must exist before it is called.
    /// </summary>
    public void Init()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // HUD opacity is a saved player preference; with no saved value the HUD is fully opaque
        // (1).
        HUDCanvasGroup.alpha = PlayerPrefs.GetFloat ("hud-light-intensity", 1f);

        // On a client that is not also hosting, the loading screen is hidden and the screen faded
        // in; each step takes a callback and passes it on to its screen call for the Corousync
        // helper.
        if (GameNetworking.Instance.selfServer == false)
            Corousync.Waterfall(
            new Action<Action>((callback)=> { UIGlobalLoadingScreen.HideScreen (0.1f, callback); }),
            new Action<Action>((callback)=> { UIGlobalScreenFade.FadeTo (0f, 1f, callback); }));

        // Maxima are set before the Update call below, so the gauges first receive current values
        // against the ship's capacities.
        shield.maxValue = PlayerInput.Instance.spaceShip.shieldCapacity;

        structure.maxValue = PlayerInput.Instance.spaceShip.hullArmor;

        // Runs one refresh at once so the widgets show live values before the next frame.
        Update();

        hudCombatStatistics.Init();

        hudMessages.Init();

        // OnSpaceShipDisable removes this subscription itself when it fires.
        PlayerInput.Instance.spaceShip.DisableSpaceObjectEvent += OnSpaceShipDisable;
        HandheldCameraController.Instance.Hide();

        // Only one- and two-weapon ships are wired; with any other count no reload handlers are
        // attached and Update shows no weapon data. The first weapon drives the left marker and
        // the second the right one, and null slots are skipped.
        switch (PlayerInput.Instance.spaceShip.weapons.Count)
        {
            case 1:
                if (PlayerInput.Instance.spaceShip.weapons[0] != null)
                {
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadStartEvent += leftWeaponMarker.ReloaingStart;
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadCompleteEvent += leftWeaponMarker.ReloaingStop;
                }
                // With a single weapon the right marker is hidden.
                rightWeaponMarker.Hide();
			break;
			case 2:
                if (PlayerInput.Instance.spaceShip.weapons[0] != null)
                {
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadStartEvent += leftWeaponMarker.ReloaingStart;
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadCompleteEvent += leftWeaponMarker.ReloaingStop;
                }

                if (PlayerInput.Instance.spaceShip.weapons[1] != null)
                {
                    PlayerInput.Instance.spaceShip.weapons[1].WeaponReloadStartEvent += rightWeaponMarker.ReloaingStart;
                    PlayerInput.Instance.spaceShip.weapons[1].WeaponReloadCompleteEvent += rightWeaponMarker.ReloaingStop;
                }
			break;
		}
	}

	public void Update()
    {
		// Returns quietly while the player input or its ship is missing, for example before Init
		// or after the ship is gone.
		if ( PlayerInput.Instance == null || PlayerInput.Instance.spaceShip == null || PlayerInput.Instance.spaceShip.transform == null)
			return;

        shield.inputValue = PlayerInput.Instance.spaceShip.currentShieldCapacity;

        structure.inputValue = PlayerInput.Instance.spaceShip.currentHullArmor;

        // The physics model's throttle is multiplied by 100 before display, so 0.5 is passed as
        // 50.
        throttle.SetThrottle(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.throttle * 100);

        fuel.inputValue = PlayerInput.Instance.spaceShip.GetFuelTankFilling();

        // Forward speed is the z of the local velocity cast to int, which truncates toward zero:
        // 12.9 shows 12 and -3.7 shows -3.
        speed.text = ((int)PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.GetLocalVelocity().z).ToString();

        // Only the ship's z Euler angle is copied; the indicator's x and y rotation stay zero.
        shipOrientation.localRotation = Quaternion.Euler(new Vector3(0, 0, PlayerInput.Instance.spaceShip.transform.rotation.eulerAngles.z));

        switch (PlayerInput.Instance.spaceShip.weapons.Count)
        {
            case 1:
                UpdateOneWeaponData();
            break;
            case 2:
                UpdateTwoWeaponsData();
            break;    
        }
	}

    #endregion

    /// <summary>
    /// Button hooks that forward straight to PlayerInput.
    /// </summary>
    public void Fire()
    {
        PlayerInput.Instance.Fire();
    }

    public void Switch()
    {
        PlayerInput.Instance.UpdateTarget();
    }

    public void OnBattleMenuButton()
    {
        if ( UIBattleResultsTable.Instance != null )
            UIBattleResultsTable.Instance.Open();
    }

    /// <summary>
    /// Unsubscribes itself from the disabled ship, destroys the markers controller if present, then
    /// destroys the root object of this HUD, which takes this component with it and runs OnDestroy.
    /// </summary>
    public void OnSpaceShipDisable( SpaceObject disabledSpaceObject )
    {
        (disabledSpaceObject as SpaceShip).DisableSpaceObjectEvent -= OnSpaceShipDisable;

        if ( HUDMarkersController.Instance != null && HUDMarkersController.Instance.gameObject != null )
            Destroy(HUDMarkersController.Instance.gameObject);

        Destroy(this.transform.root.gameObject);
    }

    /// <summary>
    /// Pushes heating, charge count and preparation of the only weapon to the left marker, places
    /// the aim marker at the screen point of the turret direction, and shows accuracy as a
    /// percentage whether or not a target is set; a null weapon disables the left marker instead.
    /// </summary>
    public void UpdateOneWeaponData()
    {
        if (PlayerInput.Instance.spaceShip.weapons[0] != null)
        {
            leftWeaponMarker.SetHeating( PlayerInput.Instance.spaceShip.weapons[0].GetCurrentHeating());
        
            leftWeaponMarker.SetChargeCount(PlayerInput.Instance.spaceShip.weapons[0].currentChargeCount);

            leftWeaponMarker.SetPreparation(PlayerInput.Instance.spaceShip.weapons[0].GetPreparation());

            // WorldToScreenPoint treats the turret direction value as a world position; the
            // returned depth is dropped when stored in the Vector2.
            Vector2 viewportPosition = hudCamera.WorldToScreenPoint(PlayerInput.Instance.spaceShip.weapons[0].GetTurretDirection);

            weaponAim.position = viewportPosition;

			accuracy.inputValue = PlayerInput.Instance.spaceShip.weapons[0].GetAccuracy() * 100;
        }
        else
        {
            leftWeaponMarker.Disable();
        }
    }

    /// <summary>
    /// Applies the same per-marker updates to both weapons; the aim marker is placed once for each
    /// present weapon, so when both exist it ends at the second weapon's point.
    /// </summary>
    public void UpdateTwoWeaponsData()
    {
        float accuracyData = 0;

        if (PlayerInput.Instance.spaceShip.weapons[0] != null)
        {
            leftWeaponMarker.SetHeating( PlayerInput.Instance.spaceShip.weapons[0].GetCurrentHeating());
        
            leftWeaponMarker.SetChargeCount(PlayerInput.Instance.spaceShip.weapons[0].currentChargeCount);

            leftWeaponMarker.SetPreparation(PlayerInput.Instance.spaceShip.weapons[0].GetPreparation());

            Vector2 viewportPosition = hudCamera.WorldToScreenPoint(PlayerInput.Instance.spaceShip.weapons[0].GetTurretDirection);

            weaponAim.position = viewportPosition;

			accuracyData += PlayerInput.Instance.spaceShip.weapons[0].GetAccuracy();
        }
        else
        {
            leftWeaponMarker.Disable();
        }

        if (PlayerInput.Instance.spaceShip.weapons[1] != null)
        {
            rightWeaponMarker.SetHeating( PlayerInput.Instance.spaceShip.weapons[1].GetCurrentHeating());

            rightWeaponMarker.SetChargeCount(PlayerInput.Instance.spaceShip.weapons[1].currentChargeCount);

            rightWeaponMarker.SetPreparation(PlayerInput.Instance.spaceShip.weapons[1].GetPreparation());

            Vector2 viewportPosition = hudCamera.WorldToScreenPoint(PlayerInput.Instance.spaceShip.weapons[1].GetTurretDirection);

            weaponAim.position = viewportPosition;

            // accuracyData is still 0 when the first weapon is null or reported 0, and then the
            // second weapon's accuracy is used alone; otherwise the two are averaged, e.g. 0.6 and
            // 0.8 give (0.6 + 0.8) * 0.5 = 0.7, shown as 70.
            if ( accuracyData == 0 )
            {
                accuracyData += PlayerInput.Instance.spaceShip.weapons[1].GetAccuracy();
            }
            else
            {
                accuracyData += PlayerInput.Instance.spaceShip.weapons[1].GetAccuracy();
                accuracyData *= 0.5f;
            }
        }
        else
        {
            rightWeaponMarker.Disable();
        }
        
		// Without a current target the accuracy gauge is forced to 0.
		if (PlayerInput.Instance.spaceShip.currentTarget != null)
		{
            accuracy.inputValue = accuracyData * 100;
		}
		else
		{
			accuracy.inputValue = 0;
		}
    }

    public void OnDestroy()
    {
        // Only the HUD that claimed the singleton releases it.
        if (Instance == this)
        {
            Instance = null;
        }

        // Nothing to detach once the player or its ship is already gone.
        if ( PlayerInput.Instance == null || PlayerInput.Instance.spaceShip == null )
            return;

        // Mirrors the subscriptions made in Init, chosen by the weapons count at destroy time.
        switch (PlayerInput.Instance.spaceShip.weapons.Count)
        {
            case 1:
                if (PlayerInput.Instance.spaceShip.weapons[0] != null)
                {
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadStartEvent -= leftWeaponMarker.ReloaingStart;
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadCompleteEvent -= leftWeaponMarker.ReloaingStop;
                }
            break;
            case 2:
                if (PlayerInput.Instance.spaceShip.weapons[0] != null)
                {
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadStartEvent -= leftWeaponMarker.ReloaingStart;
                    PlayerInput.Instance.spaceShip.weapons[0].WeaponReloadCompleteEvent -= leftWeaponMarker.ReloaingStop;
                }

                if (PlayerInput.Instance.spaceShip.weapons[1] != null)
                {
                    PlayerInput.Instance.spaceShip.weapons[1].WeaponReloadStartEvent -= rightWeaponMarker.ReloaingStart;
                    PlayerInput.Instance.spaceShip.weapons[1].WeaponReloadCompleteEvent -= rightWeaponMarker.ReloaingStop;
                }
            break;
        }
    }
}
