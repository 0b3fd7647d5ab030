using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The tutorial's reload control: a press reloads the local player's weapons that are not full,
/// and it calls back once they all are full again.
/// </summary>
public class ReloadTrigger : MonoBehaviour, IPointerDownHandler
{
	private Action m_callback;
	private bool m_pressed;

	public void Init(Action callback)
	{
		m_callback = callback;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (m_callback == null) return;

		m_pressed = true;
		foreach (Weapon weapon in PlayerInput.Instance.spaceShip.weapons) {
			if (weapon != null) weapon.Recharge();
		}
	}

	void Update()
	{
		if (m_pressed && PlayerInput.Instance.spaceShip.weapons.TrueForAll(weapon => weapon == null || weapon.currentChargeCount == weapon.chargeCount)) {
			Action callback = m_callback;
			m_callback = null;
			m_pressed = false;
			callback();
		}
	}
}
