using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The battle's own camera, shown while the local player has no ship: after his death it drifts on
/// from the wreck with the ship's last velocity, turned to the attacker.
/// </summary>
public class HandheldCameraController : MonoBehaviour
{
	public static HandheldCameraController Instance { get; private set; }

	Vector3 m_velocity;
	GameObject m_attacker;

	void Awake ()
	{
		Instance = this;
	}

	public void Show (Vector3 position, Vector3 velocity, AttackArgs attackArgs)
	{
		transform.position = position;
		m_velocity = velocity;
		m_attacker = ClientScene.FindLocalObject (attackArgs.attacker);
		gameObject.SetActive (true);
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	void Update ()
	{
		transform.position += m_velocity * Time.deltaTime;
		if (m_attacker != null) {
			transform.LookAt (m_attacker.transform);
		}
	}
}
