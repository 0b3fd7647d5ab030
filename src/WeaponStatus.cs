/// <summary>
/// A weapon's firing state: it warms up from notReady through preparation to ready.
/// </summary>
public enum WeaponStatus
{
	notReady,
	preparation,
	ready
}
