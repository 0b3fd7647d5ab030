/*
 * Builds up a static noise level, clamped to 0..1, from the player ship's over-G events. Whenever
 * noiseDelay seconds have passed, it shifts every NoiseFX by a random unit vector scaled by that
 * level and then resets the level, so a pulse with no events in between gives zero offset.
 */
using UnityEngine;

public class FXCameraNoiseGenerator : MonoBehaviour 
{
	private static float noiseIntensity;
	public NoiseFX[] noiseFXs;
	public float noiseDelay = 0;
	private float startTime;

	public void Start()
	{
		PlayerInput.Instance.spaceShip.OverGEvent += AddIntensity;
	}

	public void OnDestroy()
	{
		PlayerInput.Instance.spaceShip.OverGEvent -= AddIntensity;
	}

	public static void AddIntensity(float intensity)
	{
		noiseIntensity += intensity;
		noiseIntensity = Mathf.Clamp(noiseIntensity, 0, 1);
	}

	public static Vector3 CreateRandomVector()
	{
		return new Vector3(Random.Range(-1, 1f), Random.Range(-1, 1f), Random.Range(-1, 1f)).normalized;
	}

	public void Update()
	{
		if (Time.time > startTime + noiseDelay)
		{
			foreach (NoiseFX noiseFX in noiseFXs){
				noiseFX.SetRandomPosition(CreateRandomVector() * noiseIntensity);
			}

			noiseIntensity = 0;
			startTime = Time.time;
		}
	}


}
