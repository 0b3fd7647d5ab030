using UnityEngine;

/// <summary>
/// The hangar's camera. Each screen has a view (a transform placed in the scene) that the camera
/// glides to; the viewers orbit the ship or one of its weapons at a distance (negative: behind the
/// point it looks at), and a drag turns the orbit (CameraRotate).
/// </summary>
public class HangarCamera : MonoBehaviour {
	public Transform defaultView;
	public Transform shipsetsView;
	public Transform shipsView;
	public float moveSpeed = 5f;
	/// <summary>Degrees turned by a drag over the whole screen height.</summary>
	public float rotateSpeed = 180f;

	Transform m_view;
	Transform m_pivot;
	float m_distance;
	Vector3 m_angles;

	public void DefaultCamera() {
		MoveTo(defaultView);
	}

	public void ShipsetsCamera() {
		MoveTo(shipsetsView);
	}

	public void ShipsCamera() {
		MoveTo(shipsView);
	}

	public void ActiveShipCameraOrbit(float distance = -17f) {
		Orbit(ShipPoint(), distance);
	}

	public void ActiveModulesCameraOrbit(float distance = -15f) {
		Orbit(ShipPoint(), distance);
	}

	public void ActiveWeaponCameraOrbit(int slotId, float distance) {
		// A slot of -1 (no weapon chosen) orbits the ship.
		Orbit(slotId < 0 || HangarShipBuilder.loadedShip == null ? ShipPoint() : HangarShipBuilder.loadedShip.weaponMountingPoints[slotId], distance);
	}

	public void OnWeaponSelect(int slotId) {
		ActiveWeaponCameraOrbit(slotId, -5f);
	}

	public void OnMenuStateSwitch(UIMenuController.MenuState state) {
		switch (state) {
			case UIMenuController.MenuState.outfitting:
			case UIMenuController.MenuState.shipModulesList:
			case UIMenuController.MenuState.moduleInfo:
				ActiveModulesCameraOrbit();
				break;
			case UIMenuController.MenuState.shipyard:
			case UIMenuController.MenuState.shipsList:
			case UIMenuController.MenuState.shipsMenu:
				ShipsCamera();
				break;
			case UIMenuController.MenuState.shipViewer:
				ActiveShipCameraOrbit();
				break;
			case UIMenuController.MenuState.weaponViewer:
				// The caller picks the weapon to orbit.
				break;
			default:
				DefaultCamera();
				break;
		}
	}

	/// <summary>
	/// Turns the orbit by the drag (x: pitch, y: yaw, in screen heights); fixed views do not turn.
	/// </summary>
	public void CameraRotate(Vector3 delta) {
		if (m_pivot != null) {
			m_angles += delta * rotateSpeed;
		}
	}

	Transform ShipPoint() {
		return HangarShipBuilder.loadedShip != null ? HangarShipBuilder.loadedShip.transform : HangarShipBuilder.getShipMountingPoint;
	}

	void MoveTo(Transform view) {
		m_view = view;
		m_pivot = null;
	}

	void Orbit(Transform pivot, float distance) {
		// The orbit starts from the way the camera looks now.
		if (m_pivot == null) {
			m_angles = transform.eulerAngles;
		}
		m_view = null;
		m_pivot = pivot;
		m_distance = distance;
	}

	void LateUpdate() {
		Vector3 position;
		Quaternion rotation;
		if (m_pivot != null) {
			rotation = Quaternion.Euler(m_angles);
			position = m_pivot.position + rotation * new Vector3(0f, 0f, m_distance);
		} else if (m_view != null) {
			rotation = m_view.rotation;
			position = m_view.position;
		} else {
			return;
		}
		float t = moveSpeed * Time.deltaTime;
		transform.position = Vector3.Lerp(transform.position, position, t);
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, t);
	}
}
