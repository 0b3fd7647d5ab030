/// <summary>
/// The network form of an HttpShipset: the ship and the module id of each slot.
/// </summary>
public struct NetworkShipset
{
	public string shipId;
	public string[] weapons;
	public string[] subsystems;
}
