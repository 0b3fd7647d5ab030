using UnityEngine;

/// <summary>
/// A part of a bot that AIShipFighter finds among its children and starts with the bot's ship.
/// </summary>
public class AIExtension : MonoBehaviour
{
	protected SpaceShipFighter m_spaceShip;

	public virtual void Init(SpaceShipFighter spaceShip)
	{
		m_spaceShip = spaceShip;
	}
}
