/*
 * Init stores the callback and listens for any space object being disabled; the first disabled ai
 * ship unsubscribes the handler, then runs the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// Calls back once a bot's ship is destroyed.
/// </summary>
public class ShipDeathTrigger : MonoBehaviour
{
	private Action m_callback;

	public void Init(Action callback)
	{
		m_callback = callback;
		SpaceObject.StaticDisableSpaceObjectEvent += OnDisableSpaceObject;
	}

	void OnDisableSpaceObject(SpaceObject spaceObject)
	{
		SpaceShip ship = spaceObject as SpaceShip;
		if (ship != null && ship.objectType == ResourceBuildManager.BuildType.ai) {
			// Unsubscribing first means a later ai ship's loss never calls the callback again.
			SpaceObject.StaticDisableSpaceObjectEvent -= OnDisableSpaceObject;
			m_callback();
		}
	}

	void OnDestroy()
	{
		// The event is static, so without this a destroyed trigger would stay subscribed.
		SpaceObject.StaticDisableSpaceObjectEvent -= OnDisableSpaceObject;
	}
}
