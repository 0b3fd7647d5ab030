using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One hit: built by the charge that hit, sent to the server, kept per attacker by the ship that
/// took it and passed on with kills.
/// </summary>
public struct AttackArgs
{
	public Vector3 attackDirection;
	/// <summary>In the receiver's local space.</summary>
	public Vector3 attackPoint;
	public float damage;
	public NetworkInstanceId receiver;
	public NetworkInstanceId attacker;
}
