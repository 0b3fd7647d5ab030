/*
 * While its bot patrols, each frame scans every registered space object for the closest enabled
 * fighter whose group differs from its own ship's, and triggers the bot on it; Init must run
 * first, or Update does nothing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Sets a patrolling bot on the nearest enemy fighter within targetingRange.
/// </summary>
public class AIAutoTargetExtension : AIExtension
{
	public float targetingRange;

	private AIShipFighter m_ai;

	public override void Init(SpaceShipFighter spaceShip)
	{
		base.Init(spaceShip);
		m_ai = spaceShip.GetComponent<AIShipFighter>();
	}

	public void Update()
	{
		if (m_ai == null || m_ai.state != AIShipFighter.AIState.patrol) {
			return;
		}
		SpaceShipFighter nearest = null;
		// Starting at targetingRange keeps only ships strictly closer: with range 500, a ship at
		// exactly 500 is skipped.
		float nearestDistance = targetingRange;
		foreach (DictionaryEntry entry in SpaceObject.spaceObjects) {
			SpaceShipFighter ship = entry.Value as SpaceShipFighter;
			if (ship == null || !ship.enabled || ship.objectGroup == m_spaceShip.objectGroup) {
				continue;
			}
			float distance = Vector3.Distance(transform.position, ship.transform.position);
			if (distance < nearestDistance) {
				nearest = ship;
				nearestDistance = distance;
			}
		}
		if (nearest != null) {
			m_ai.ActivateTrigger(nearest);
		}
	}
}
