/// <summary>
/// An effect that FXController plays and stops; the int is its index in IFXObjects, or the module
/// id when it is hooked to a weapon's WeaponShootEvent.
/// </summary>
public interface IFX
{
	void Play (int inputModuleId);

	void Stop ();
}
