using UnityEngine;

/// <summary>
/// The local player's controls on his own ship: the HUD's cursor, throttle and buttons (also by
/// SendMessage) reach the ship through it. Each block flag (tutorial, warp) turns one kind off.
/// </summary>
public class PlayerInput : MonoBehaviour
{
	public static PlayerInput Instance { get; private set; }

	public SpaceShipFighter spaceShip;
	public bool blockControl;
	public bool blockThrottle;
	public bool blockForsage;
	public bool blockFire;

	void Awake ()
	{
		Instance = this;
	}

	public void Init ()
	{
		spaceShip = GetComponent<SpaceShipFighter> ();
	}

	public void SetDirection (Vector3 direction)
	{
		if (!blockControl) {
			spaceShip.SetDirection (direction);
		}
	}

	public void SetThrottle (float throttle)
	{
		if (!blockThrottle) {
			spaceShip.SetThrottle (throttle);
		}
	}

	public void SetThrottleForce (float throttle)
	{
		if (!blockThrottle) {
			spaceShip.SetThrottleForce (throttle);
		}
	}

	public void ForsageStart ()
	{
		if (!blockForsage) {
			spaceShip.Forsage ();
		}
	}

	/// Fires fire group 0 (held buttons send this every frame).
	public void Fire ()
	{
		if (!blockFire) {
			spaceShip.ActivateWeapon (0);
		}
	}

	/// Drops the radar's target, so it locks on the next one in view.
	public void UpdateTarget ()
	{
		spaceShip.ResetTarget ();
	}
}
