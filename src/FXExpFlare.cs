/*
 * Play flashes the flare to full, then Update drains it at 5 per second, so it reaches zero after
 * 0.2 seconds while the base Update eases brightness toward it.
 */
using UnityEngine;

public class FXExpFlare : FXFlareIntensity, IFX
{
	private float flashStrength;
	
    public override void Update()
    {
		if (flashStrength != 0)
		{
			flashStrength -= Time.deltaTime * 5f;
			flashStrength = Mathf.Clamp(flashStrength, 0f, 1f);
			SetEngineFlareStrength(flashStrength);
		}
		
		base.Update();
    }
	
    public void Play(int inputModuleId)
    {
		flashStrength = 1;
    }

    public void Stop()
    {
		flashStrength = 0;
    }
}
