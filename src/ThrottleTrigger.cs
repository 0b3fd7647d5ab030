using System;
using UnityEngine;

/// <summary>
/// Calls back once the local player's ship runs at the given throttle or more.
/// </summary>
public class ThrottleTrigger : MonoBehaviour
{
	public float throttle = 0.99f;

	private Action m_callback;

	public void Init(Action callback)
	{
		m_callback = callback;
	}

	void Update()
	{
		if (m_callback != null && PlayerInput.Instance.spaceShip.throttle >= throttle) {
			Action callback = m_callback;
			m_callback = null;
			callback();
		}
	}
}
