/*
 * Eases the shared static noiseIntensity toward 0.1 plus the static throttle in fixed steps,
 * clamped to 0..1, so a throttle of 0.5 settles at 0.6.
 */
using UnityEngine;
using PathologicalGames;

public class FXGlobalNoiseIntensityController : MonoBehaviour
{
	public float smooth;

    float startTime;

    public static float noiseIntensity;
    static float m_baseNoiseIntensity = 0.1f;

    public static float throttle;

    static float lastTime;
    static float deltaTime;

	public void FixedUpdate()
	{
        noiseIntensity = Mathf.Lerp(noiseIntensity, m_baseNoiseIntensity + throttle, smooth * Time.deltaTime);
        noiseIntensity = Mathf.Clamp(noiseIntensity, 0f, 1f);
    }
}
