/*
 * Sets a lens flare's brightness each frame from camera distance through flareIntensityCurve,
 * scaled by engineStrength and by a smoothed strength that callers set with
 * SetEngineFlareStrength.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class FXFlareIntensity : MonoBehaviour
{
    public LensFlare lensFlare;
    public AnimationCurve flareIntensityCurve;
	public float engineStrength = 1;
    public float engineFlareStrength;
    public float engineFlareStrengthMinRandom = 0.95f;
    public float engineFlareStrengthMaxRandom = 1.05f;
	
	private Color flameColor;
	private Color particlesColor;
    private float targetEngineStrength;

    public void SetEngineFlareStrength(float strength)
    {
        targetEngineStrength = strength;
    }

    public virtual void Start()
    {
        targetEngineStrength = 1f;
    }

    public virtual void Update()
    {
		// Without a main camera there is no distance to evaluate, so brightness is left unchanged.
		if (Camera.main != null)
		{
            engineFlareStrength = Mathf.Lerp(engineFlareStrength, targetEngineStrength, 10 * Time.deltaTime);

            float dist = Vector3.Distance(transform.position, Camera.main.transform.position);
            // The random factor, 0.95 to 1.05 by default, adds a slight per-frame flicker.
            lensFlare.brightness = flareIntensityCurve.Evaluate(dist) * engineStrength * engineFlareStrength * Random.Range(engineFlareStrengthMinRandom, engineFlareStrengthMaxRandom);
		}
    }
}
