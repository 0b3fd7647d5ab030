/// <summary>
/// The kind of a battles-server message, carried as a number in messageType.
/// </summary>
public enum BattlesMessageType
{
	Verify,
	Status,
	Join,
	Leave,
	Chat
}
