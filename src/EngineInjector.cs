using UnityEngine;

/// <summary>
/// Engine injector.
/// </summary>
public class EngineInjector : Subsystem
{
	public float boostFactor;

	/// <summary>
	/// Init the specified inputOwner and inputModuleId.
	/// </summary>
	/// <param name="inputOwner">Input owner.</param>
	/// <param name="inputModuleId">Input module identifier.</param>
	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);
		// The factor is clamped to 0.01..1, so power rises by 1% to 100%: boostFactor 0.3 turns 10
		// into 13.
		inputOwner.spaceShipPhysicalBasedModel.engiePower *= 1 + Mathf.Clamp(boostFactor, 0.01f, 1f);
	}

}
