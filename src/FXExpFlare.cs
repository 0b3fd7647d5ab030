using UnityEngine;

public class FXExpFlare : FXFlareIntensity, IFX
{
	private float initBrgh;
	
    public override void Update()
    {
		// Runs only while decaying. The frame that clamps to 0 still sends 0 to the flare, then
		// this block goes idle.
		if (initBrgh != 0)
		{
			initBrgh -= Time.deltaTime * 5f;
			initBrgh = Mathf.Clamp(initBrgh, 0f, 1f);
			SetEngineFlareStrength(initBrgh);
		}
		
		base.Update();
    }
	
    public void Play(int inputModuleId)
    {
		// Decays at 5 per second, so a flash lasts 0.2 s.
		initBrgh = 1;
    }

    public void Stop()
    {
		initBrgh = 0;
    }
}
