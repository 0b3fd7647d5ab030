/*
 * Models a ship's boost fuel, throttle, on-board fire and destruction on top of SpaceObject, and
 * raises an event for each state change. Throttle and direction go to the
 * SpaceShipPhysicalBasedModel. A boost (Forsage) spends fuel once and runs a coroutine that
 * overrides the model's throttle for forsageTime, while CalculateShipProperties refills fuel each
 * time it runs. Incoming damage pushes the rigidbody, merges per-attacker damage into lastAttack
 * and may start a timed fire coroutine that deals hull damage through the network behaviour.
 * Disabling stops all coroutines and, unless forced, destroys the object after a random delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceShip : SpaceObject
{
	public SpaceShip ()
	{
	}

	public event Action DestroyShipEvent;
	public SpaceShipPhysicalBasedModel spaceShipPhysicalBasedModel;

	/// <summary>
	/// Handle of the running boost coroutine, kept so a new boost or SetThrottleForce can stop it
	/// early.
	/// </summary>
	private Coroutine m_forsageProcess;

	/// <summary>
	/// Fire duration in seconds is drawn between these two bounds; the max value also scales damage
	/// impulses.
	/// </summary>
	public const float onBoardFireMinTimeLength = 5f;
	public const float onBoardFireMaxTimeLength = 10f;
	public const float onBoardFireTickTime = 0.5f;

	/// <summary>
	/// Tank capacity: Init fills to it, regeneration clamps to it and GetFuelTankFilling divides by
	/// it.
	/// </summary>
	public float forsageFuel = 0f;
	public float currentFuel { get; protected set; }
	/// <summary>
	/// Fuel spent on each boost activation, not per second.
	/// </summary>
	public float fuelConsumption = 0f;
	public float fuelRegeneration = 0f;
	/// <summary>
	/// A fire starts when a random value in [0,1] exceeds this, so 0.3 gives roughly a 70% chance
	/// per structure hit.
	/// </summary>
	public float onBoardFireResist = 0f;

	public float throttle = 0f;
	public bool forsage = false;

	public event Action<Vector3> SetDirectionEvent;
	public event Action<float> SetThrottleEvent;
	public event Action<bool> ForsageModeEvent;
	public event Action<bool> FireOnBoardEvent;
	public event Action<bool> FireOnBoardNetworkEvent;
	public event Action<float> OverGEvent;

	public bool isFireOnBoard { get; protected set; }

	public ResourceBuildManager.BuildType objectType { get; protected set; }

	public override void Init ()
	{
		// lastAttack must exist before any damage arrives, since OnDamageTaken writes into it;
		// fuel starts full.
		lastAttack = new List<AttackArgs> ();
		currentFuel = forsageFuel;
		base.Init ();
	}

	public void SetDirection (Vector3 inputDirection)
	{
		spaceShipPhysicalBasedModel.SetDirection (inputDirection);
		if (SetDirectionEvent != null) {
			SetDirectionEvent.Invoke (inputDirection);
		}
	}

	public void SetThrottle (float inputThrottle)
	{
		// While a boost runs the throttle is locked; SetThrottleForce is the way to override it.
		if (forsage) {
			return;
		}
		inputThrottle = Mathf.Clamp (inputThrottle, 0f, 1f);
		throttle = inputThrottle;
		if (SetThrottleEvent != null) {
			SetThrottleEvent.Invoke (inputThrottle);
		}
	}

	public void SetThrottleForce (float inputThrottle)
	{
		// Stopping the boost and clearing forsage first is what lets the following SetThrottle
		// pass its forsage check.
		if (m_forsageProcess != null) {
			StopCoroutine (m_forsageProcess);
		}

		forsage = false;
		SetThrottle (inputThrottle);
		if (ForsageModeEvent != null) {
			ForsageModeEvent.Invoke (forsage);
		}
	}

	public void Forsage ()
	{
		// Activation needs at least one full consumption of fuel; e.g. 8 fuel with consumption 10
		// is refused and nothing changes.
		if (currentFuel < fuelConsumption) {
			Debug.LogFormat ("{0} {1} - {2}: can't active forsage mode - not enough fuel, current fuel - {3}, require fuel - {4}", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name, currentFuel, fuelConsumption);
			return;
		}
		currentFuel -= fuelConsumption;

		Debug.LogFormat ("{0} {1} - {2}: forsage mode change {3}", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name, !forsage);
		forsage = true;
		if (ForsageModeEvent != null) {
			ForsageModeEvent.Invoke (forsage);
		}
		SetThrottle (1f);
		// Re-activating during a boost cancels the old coroutine, so the boost timer restarts from
		// now and only one coroutine writes the model's throttle.
		if (m_forsageProcess != null) {
			StopCoroutine (m_forsageProcess);
		}
		m_forsageProcess = StartCoroutine (ForsageProcess (Time.time));
	}

	IEnumerator ForsageProcess (float startTime)
	{
		// Every frame until forsageTime seconds have passed, the model's throttle is forced to
		// forsagePower and an over-G effect of 0.3 is raised; afterwards the boost ends at full
		// throttle.
		while (Time.time < startTime + spaceShipPhysicalBasedModel.forsageTime) {
			AddOverGFX (0.3f);
			spaceShipPhysicalBasedModel.SetThrottle (spaceShipPhysicalBasedModel.forsagePower);
			yield return null;
		}
		Debug.LogFormat ("{0} {1} - {2}: stop forsage mode", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name);
		forsage = false;
		SetThrottle (1f);
		if (ForsageModeEvent != null) {
			ForsageModeEvent.Invoke (forsage);
		}
	}

	public float GetFuelTankFilling ()
	{
		// Fraction of the tank filled, 0 to 1 because fuel is clamped to capacity; with zero
		// capacity this is 0/0 and yields NaN.
		return currentFuel / forsageFuel;
	}

	public void AddOverGFX (float power)
	{
		if (OverGEvent != null) {
			OverGEvent.Invoke (power);
		}
	}

	public override void ForceApplyDamage (float shieldDamage, float structureDamage, AttackArgs attackArgs)
	{
		base.ForceApplyDamage (shieldDamage, structureDamage, attackArgs);
		// The impulse is attackDirection scaled by 10 times damage, applied at attackPoint
		// converted from the model's local space to world space.
		spaceShipPhysicalBasedModel.rigidBody.AddForceAtPosition (attackArgs.attackDirection * onBoardFireMaxTimeLength * attackArgs.damage, spaceShipPhysicalBasedModel.transform.TransformPoint (attackArgs.attackPoint), ForceMode.Impulse);
	}

	AttackArgs ApplyAttackArgs (AttackArgs attackArgs)
	{
		// Entries added here stay one per attacker. A repeat attacker's damage is added to its
		// entry, which moves to the end, so A hitting 5, B hitting 2, then A hitting 3 leaves
		// [B:2, A:8].
		for (int i = 0; i < lastAttack.Count; i++) {
			if (lastAttack [i].attacker == attackArgs.attacker) {
				AttackArgs attackerArgs = lastAttack [i];
				attackerArgs.damage += attackArgs.damage;
				lastAttack.RemoveAt (i);
				lastAttack.Add (attackerArgs);
				return attackerArgs;
			}
		}
		lastAttack.Add (attackArgs);
		return lastAttack [lastAttack.Count - 1];
	}

	protected override void OnDamageTaken (float shieldDamage, float structureDamage, AttackArgs attackArgs)
	{
		base.OnDamageTaken (shieldDamage, structureDamage, attackArgs);
		float damageForce = attackArgs.damage;
		ApplyAttackArgs (attackArgs);
		spaceShipPhysicalBasedModel.rigidBody.AddForceAtPosition (attackArgs.attackDirection * onBoardFireMaxTimeLength * damageForce, spaceShipPhysicalBasedModel.transform.TransformPoint (attackArgs.attackPoint), ForceMode.Impulse);

		// A fire needs nonzero hull damage, a failed resist roll and no fire already burning, so
		// fires do not stack.
		if (structureDamage != 0 && UnityEngine.Random.Range (0f, 1f) > onBoardFireResist && !isFireOnBoard) {
			Debug.LogFormat ("{0} {1} - {2}: fire on board", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name);
			float fireTime = UnityEngine.Random.Range (onBoardFireMinTimeLength, onBoardFireMaxTimeLength);
			StartCoroutine (FireProcess (fireTime));
		}
	}

	protected override void CalculateShipProperties ()
	{
		base.CalculateShipProperties ();
		// Regeneration is per second: with fuelRegeneration 2 and a 0.02 s frame, fuel rises by
		// 0.04, then is clamped to [0, forsageFuel].
		currentFuel += fuelRegeneration * Time.deltaTime;
		currentFuel = Mathf.Clamp (currentFuel, 0f, forsageFuel);
	}

	public void ForceFire (bool fire)
	{
		// Sets the flag and raises FireOnBoardEvent without dealing any damage; FireProcess raises
		// FireOnBoardNetworkEvent instead.
		isFireOnBoard = fire;
		if (FireOnBoardEvent != null) {
			FireOnBoardEvent.Invoke (isFireOnBoard);
		}
	}

	IEnumerator FireProcess (float time)
	{
		float startTime = Time.time;
		isFireOnBoard = true;
		if (FireOnBoardNetworkEvent != null) {
			FireOnBoardNetworkEvent.Invoke (isFireOnBoard);
		}

		// Fire damage is attributed to the last attacker recorded by the base class.
		AttackArgs args = GetLastAttackArgs ();
		while (Time.time < startTime + time) {
			// Each 0.5 s tick deals 5% of hullArmor and reports it through CmdFireDamage with zero
			// shield damage; hullArmor 200 and a 5 s fire give 10 per tick over about 10 ticks,
			// the first one immediate.
			args.damage = ApplyStructureDamage (hullArmor * 0.05f);
			Debug.LogFormat ("{0} {1} - {2}: receive fire damage {3}", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name, args.damage);
			networkBehaviour.CmdFireDamage (0f, args.damage, args);
			yield return new WaitForSeconds (onBoardFireTickTime);
		}
		Debug.LogFormat ("{0} {1} - {2}: fire on board is localized", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name);
		isFireOnBoard = false;
		if (FireOnBoardNetworkEvent != null) {
			FireOnBoardNetworkEvent.Invoke (isFireOnBoard);
		}
	}

	public void ForceDisableSpaceObject ()
	{
		// Guarded by enabled so it runs once; stopping coroutines ends any boost or fire, and this
		// path schedules no destruction.
		if (!enabled) {
			return;
		}
		enabled = false;
		StopAllCoroutines ();
		base.DisableSpaceObject ();
	}

	protected override void DisableSpaceObject ()
	{
		if (!enabled) {
			return;
		}
		enabled = false;
		StopAllCoroutines ();
		base.DisableSpaceObject ();
		// The ship is destroyed after a random 1 to 3 seconds, with DestroyShipEvent raised just
		// before the GameObject is destroyed.
		float destroyTime = UnityEngine.Random.Range (1f, 3f);
		StartCoroutine (DestroyProcess (destroyTime));
	}

	IEnumerator DestroyProcess (float delay)
	{
		yield return new WaitForSeconds (delay);
		DestroyShip ();
		ForceDestroy ();
	}

	public void ForceDestroy ()
	{
		Destroy (gameObject);
	}

	public void DestroyShip ()
	{
		if (DestroyShipEvent != null) {
			DestroyShipEvent.Invoke ();
		}
	}
}
