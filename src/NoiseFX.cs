using UnityEngine;

/// <summary>
/// Base of the shakes that FXCameraNoiseGenerator drives: it hands each one a random offset, sized
/// by the G-load, that the subclass adds to its own motion.
/// </summary>
public class NoiseFX : MonoBehaviour
{
	protected Vector3 randomVector;

	public void SetRandomPosition (Vector3 inputVector)
	{
		randomVector = inputVector;
	}
}
