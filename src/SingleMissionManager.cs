using System;
using UnityEngine;

/// <summary>
/// A single-player mission's panel (faded through its CanvasGroup); the mission starts once the
/// local player's ship is in the map.
/// </summary>
public class SingleMissionManager : UIObject
{
	public override void Awake()
	{
		base.Awake();
		SpaceShipFighter.OnLocalPlayerSpawn += OnLocalPlayerSpawn;
	}

	void OnDestroy()
	{
		SpaceShipFighter.OnLocalPlayerSpawn -= OnLocalPlayerSpawn;
	}

	/// A respawn of the ship does not start the mission again.
	void OnLocalPlayerSpawn(SpaceShip ship)
	{
		SpaceShipFighter.OnLocalPlayerSpawn -= OnLocalPlayerSpawn;
		OnMissionStart();
	}

	public virtual void OnMissionStart()
	{
	}

	public void Hide()
	{
		Show(0f);
	}

	public void Hide(float time, Action callback)
	{
		Show(0f, time, callback);
	}
}
