/// <summary>
/// A player's ship in a battle and the exp and credit modifiers of its ship and modules.
/// </summary>
public class ClientShip
{
	public HttpShipset shipset;
	public float expMod;
	public float crMod;
}
