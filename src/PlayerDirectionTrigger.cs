using System;
using UnityEngine;

/// <summary>
/// Activates when the local player's ship points at one of the active space objects under this
/// trigger (within activationAngle degrees); that target is then hidden, so each counts once.
/// </summary>
public class PlayerDirectionTrigger : MonoBehaviour
{
	public float activationAngle = 10f;

	private Action m_callback;
	private SpaceShip m_ship;

	public void Init(Action callback)
	{
		m_callback = callback;
		m_ship = PlayerInput.Instance.spaceShip;
	}

	void Update()
	{
		if (m_ship == null) return;

		foreach (SpaceObject target in GetComponentsInChildren<SpaceObject>()) {
			if (Vector3.Angle(m_ship.transform.forward, target.transform.position - m_ship.transform.position) < activationAngle) {
				target.gameObject.SetActive(false);
				Activate();
			}
		}
	}

	public virtual void Activate()
	{
		if (m_callback != null) m_callback();
	}
}
