using UnityEngine;

/// <summary>
/// The local player's camera rig (child 0 of the "player/player-camera" prefab): it follows his
/// ship, easing into its turns, and starts the HUD that comes with it.
/// </summary>
public class PlayerCameraController : MonoBehaviour
{
	public HUDController hud;
	public HUDMarkersController hudMarkers;
	public float smooth = 5f;

	Transform m_target;

	/// Needs PlayerInput.Instance, as the HUD does.
	public void Init ()
	{
		m_target = PlayerInput.Instance.spaceShip.transform;
		hud.Init ();
		hud.controlCursor.Init ();
	}

	void LateUpdate ()
	{
		if (m_target == null) {
			return;
		}
		transform.position = m_target.position;
		transform.rotation = Quaternion.Lerp (transform.rotation, m_target.rotation, smooth * Time.deltaTime);
	}
}
