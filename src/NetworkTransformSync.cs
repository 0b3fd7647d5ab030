using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Places a ship at its spawn point, then carries its position, rotation and velocity from the
/// copy that moves it (the local player's, or the server's for a bot) to the copies whose body is
/// kinematic, which only show it; SpaceObject reads their velocity from networkVelocity.
/// </summary>
public class NetworkTransformSync : NetworkBehaviour
{
	[SyncVar]
	public Vector3 networkPosition;
	[SyncVar]
	public Quaternion networkRotation;
	[SyncVar]
	public Vector3 networkVelocity;

	private Rigidbody m_rigidbody;

	public void Init(Vector3 position, Quaternion rotation)
	{
		m_rigidbody = GetComponent<Rigidbody>();
		networkPosition = position;
		networkRotation = rotation;
		transform.position = position;
		transform.rotation = rotation;
	}

	public void FixedUpdate()
	{
		if (m_rigidbody.isKinematic) {
			transform.position = networkPosition;
			transform.rotation = networkRotation;
		} else if (isServer || isLocalPlayer) {
			CmdMove(transform.position, transform.rotation, m_rigidbody.velocity);
		}
	}

	[Command]
	public void CmdMove(Vector3 position, Quaternion rotation, Vector3 velocity)
	{
		networkPosition = position;
		networkRotation = rotation;
		networkVelocity = velocity;
	}
}
