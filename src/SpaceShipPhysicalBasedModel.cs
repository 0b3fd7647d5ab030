/*
 * Flies a ship rigidbody: owner events set a target direction and throttle, and each physics step
 * turns that direction, taken in local space, into pitch, yaw and roll torque plus forward thrust.
 * It then reports an over-G amount back to the owner. LateUpdate caps local angular velocity per
 * axis. Disabling the ship removes drag and stops the physics callbacks, and a text summary of
 * performance figures can be built for fighters.
 */
using UnityEngine;
using System.Text;
using System;

[RequireComponent(typeof (Rigidbody))]
public class SpaceShipPhysicalBasedModel : MonoBehaviour
{
	public SpaceShip owner;
	public Rigidbody rigidBody;

	public AnimationCurve zAxisPower;
	public float engiePower;

	public float pitch;
	public float yaw;
	public float roll;

	public float maxPitch;
	public float maxYaw;
	public float maxRoll;

	public float forsagePower;
	public float forsageTime;

	public bool useAutoHorizont;
	bool autoHorizon;

	public float throttle { get; private set; }
	public Vector3 direction { get; private set; }

	public Vector3 thrustersPower { get; private set; }

	public void Awake()
	{
		owner.DisableSpaceObjectEvent += DisablePhysicalBasedModel;
		owner.SetDirectionEvent += SetDirection;
		owner.SetThrottleEvent += SetThrottle;

		// The auto-horizon player setting defaults to on when no value is stored.
		autoHorizon = PlayerPrefs.GetInt("auto-horizon", 1) == 1;
	}

	public void OnDestroy()
	{
		owner.DisableSpaceObjectEvent -= DisablePhysicalBasedModel;
		owner.SetDirectionEvent -= SetDirection;
		owner.SetThrottleEvent -= SetThrottle;
	}

	public void FixedUpdate()
	{
		SpaceShipPhysicalBasedModelProcessing();
	}

	public Vector3 GetLocalVelocity()
	{
		if (this != null && transform != null && rigidBody != null)
			return transform.InverseTransformDirection(rigidBody.velocity);

		return Vector3.zero;
	}

	public void Init()
	{
		Debug.LogFormat("{0} {1} - {2}: initialization", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

		rigidBody.mass = owner.mass;
		// Aims at the current heading, so the ship holds its course until a direction event
		// arrives.
		SetDirection(transform.forward);
	}

	public void SetDirection(Vector3 inputDirection)
	{
		direction = inputDirection.normalized;
	}

	public void SetThrottle(float inputThrottle)
	{		
		throttle = inputThrottle;
	}

	public void DisablePhysicalBasedModel(SpaceObject owner)
	{
		Debug.LogFormat("{0} {1} - {2}: disable", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);

		rigidBody.angularDrag = 0;
		rigidBody.drag        = 0;

		// A disabled component gets no FixedUpdate or LateUpdate calls, so torque, thrust and spin
		// caps all stop and the body coasts without drag.
		enabled = false;
	}

	private void SpaceShipPhysicalBasedModelProcessing()
	{
		// With the target in local space, a target above the nose gives negative pitch input and x
		// gives yaw; roll input takes the opposite sign of x, with its size taken from zAxisPower
		// at |x|.
		Vector3 inputDirection = transform.InverseTransformDirection(direction);

		float inputPitch = -inputDirection.y;
		float inputYaw = inputDirection.x;
		float inputRoll = -zAxisPower.Evaluate(Mathf.Abs(inputDirection.x)) * Mathf.Sign(inputDirection.x);

		// With positive pitch input, roll is recomputed from half the combined pitch and roll
		// magnitude, keeping its sign.
		if (inputPitch > 0)
			inputRoll = zAxisPower.Evaluate(Mathf.Abs(inputPitch + inputRoll) * 0.5f) * Mathf.Sign(inputRoll);

		float horizontFix = 0;

		if (useAutoHorizont)
		{
			// Maps the z euler angle to -180..180; for example, 350 becomes -10.
			horizontFix = (rigidBody.rotation.eulerAngles.z > 180) ? rigidBody.rotation.eulerAngles.z - 360 : rigidBody.rotation.eulerAngles.z;

			// The gain is -0.004 when facing the target and falls to zero once forward and target
			// differ by length 1, so a bank of -10 adds 0.04 when aligned.
			horizontFix *= -0.004f + 0.004f * (transform.forward - direction).magnitude;
		}

		// horizontFix only has an effect when both useAutoHorizont and the stored setting are on.
		if (autoHorizon)
			thrustersPower = new Vector3(inputPitch * pitch, inputYaw * yaw, (inputRoll + horizontFix) * roll);
		else
			thrustersPower = new Vector3(inputPitch * pitch, inputYaw * yaw, inputRoll * roll);

		rigidBody.AddRelativeTorque(thrustersPower);
		rigidBody.AddRelativeForce(new Vector3(0, 0, engiePower * throttle));

		// Local y velocity scaled by 0.002; for example, 250 becomes 0.5.
		float overG = Mathf.Abs(GetLocalVelocity().y * 0.002f);

		owner.AddOverGFX(overG);
	}

	public void LateUpdate()
	{
		var velocity = transform.InverseTransformDirection(rigidBody.angularVelocity);
		// Limits are stored in thousandths, so maxPitch 1000 caps local x spin at ±1 radian per
		// second.
		velocity.x = Mathf.Clamp(velocity.x, -maxPitch * 0.001f, maxPitch * 0.001f);
		velocity.y = Mathf.Clamp(velocity.y, -maxYaw * 0.001f, maxYaw * 0.001f);
		velocity.z = Mathf.Clamp(velocity.z, -maxRoll * 0.001f, maxRoll * 0.001f);
		rigidBody.angularVelocity = transform.TransformDirection(velocity);
	}

	public string ToSpecificationString()
	{
		StringBuilder stringBuilder = new StringBuilder();

		float aircraftMass = rigidBody.mass;

		// The owner must be a SpaceShipFighter or the cast throws; null weapon and subsystem slots
		// add no mass.
		SpaceShipFighter shipFighter = (SpaceShipFighter)owner;

		for (int i = 0; i < shipFighter.weapons.Count; i++)
		{
			if (shipFighter.weapons[i] == null)
				continue;

			aircraftMass += shipFighter.weapons[i].mass;
		}

		for (int i = 0; i < shipFighter.subsystems.Count; i++)
		{
			if (shipFighter.subsystems[i] == null)
				continue;

			aircraftMass += shipFighter.subsystems[i].mass;
		}

		// Labels come from BackendManager by code, and values are printed with fixed unit
		// suffixes.
		stringBuilder.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("aircraft_performance").ToUpper()));
		stringBuilder.AppendLine(string.Format("{0}: {1}T", BackendManager.GetDescriptionByCode("mass"), aircraftMass));
		stringBuilder.AppendLine(string.Format("{0}: {1}N", BackendManager.GetDescriptionByCode("engine_power"), engiePower));
		stringBuilder.AppendLine(string.Format("{0}: {1}%", BackendManager.GetDescriptionByCode("forsage_power"), forsagePower * 100));
		stringBuilder.AppendLine(string.Format("{0}: {1}SEC", BackendManager.GetDescriptionByCode("forsage_time"), forsageTime));
		stringBuilder.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("thrusters_specific_impulse")));
		stringBuilder.AppendLine(string.Format("{0}: {1}SI", BackendManager.GetDescriptionByCode("roll"), roll));
		stringBuilder.AppendLine(string.Format("{0}: {1}SI", BackendManager.GetDescriptionByCode("pitch"), pitch));
		stringBuilder.AppendLine(string.Format("{0}: {1}SI", BackendManager.GetDescriptionByCode("yaw"), yaw));
		stringBuilder.AppendLine(string.Format("{0}", BackendManager.GetDescriptionByCode("thrusters_power")));
		stringBuilder.AppendLine(string.Format("{0}: {1}N", BackendManager.GetDescriptionByCode("roll"), maxRoll));
		stringBuilder.AppendLine(string.Format("{0}: {1}N", BackendManager.GetDescriptionByCode("pitch"), maxPitch));
		stringBuilder.AppendLine(string.Format("{0}: {1}N", BackendManager.GetDescriptionByCode("yaw"), maxYaw));

		return stringBuilder.ToString();
	}
}
