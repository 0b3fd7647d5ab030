using System;
using UnityEngine;

/// <summary>
/// Calls back once the local player's radar has locked a target.
/// </summary>
public class LockTargetTrigger : MonoBehaviour
{
	private Action m_callback;

	public void Init(Action callback)
	{
		m_callback = callback;
	}

	void Update()
	{
		if (m_callback != null && PlayerInput.Instance.spaceShip.GetRadar().currentTarget != null) {
			Action callback = m_callback;
			m_callback = null;
			callback();
		}
	}
}
