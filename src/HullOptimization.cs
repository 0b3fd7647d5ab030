using UnityEngine;

/// <summary>
/// Hull optimization.
/// </summary>
public class HullOptimization : Subsystem
{
	public float massFactor;

	/// <summary>
	/// Init the specified inputOwner and inputModuleId.
	/// </summary>
	/// <param name="inputOwner">Input owner.</param>
	/// <param name="inputModuleId">Input module identifier.</param>
	public override void Init(SpaceShip inputOwner, int inputModuleId)
	{
		base.Init(inputOwner, inputModuleId);

		// The mass is scaled by 1 - massFactor, kept within 0.01..1, so mass never rises and never
		// drops below 1%: massFactor 0.2 turns 100 into 80.
		inputOwner.mass *= Mathf.Clamp(1 - massFactor, 0.01f, 1f);
	}

}
