using UnityEngine;

/// <summary>
/// Afterburner injector.
/// </summary>
public class AfterburnerInjector : Subsystem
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
		// Only the boost above 1 is scaled, so the boost factor is clamped to 0.01..1:
		// forsagePower 2 with boostFactor 0.5 gives (2 - 1) * 1.5 + 1 = 2.5.
		inputOwner.spaceShipPhysicalBasedModel.forsagePower = (inputOwner.spaceShipPhysicalBasedModel.forsagePower - 1) * 
			(1 + Mathf.Clamp(boostFactor, 0.01f, 1f)) + 1;
	}
}
