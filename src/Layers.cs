/// <summary>
/// The physics layers the raycasts and triggers tell apart: ship hulls, and weapons' charges with
/// the ships' near-field triggers, which the radar and the HUD look through.
/// </summary>
public enum Layers
{
	Ship = 9,
	Weapon = 10
}
