using System;
using UnityEngine;

/// <summary>
/// Calls back once the local player's ship fires its afterburner.
/// </summary>
public class ForsageTrigger : MonoBehaviour
{
	private Action m_callback;

	public void Init(Action callback)
	{
		m_callback = callback;
	}

	void Update()
	{
		if (m_callback != null && PlayerInput.Instance.spaceShip.forsage) {
			Action callback = m_callback;
			m_callback = null;
			callback();
		}
	}
}
