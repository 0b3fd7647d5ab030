/*
 * Starts or stops the assigned particle system, animation, lens flare and extra effect components
 * together, and does nothing on a server; any of the first three slots left null is skipped.
 */
using UnityEngine;

public sealed class FXController : MonoBehaviour {
	public ParticleSystem FXParticleSystem;
	public Animation	 FXAnimation;
	public LensFlare	 FXFlare;
	public MonoBehaviour[] IFXObjects;
	
	public void Play()
	{
		if (ApplicationManager.Instance.isServer)
			return;

		if(FXParticleSystem != null)
			FXParticleSystem.Play();

		if(FXAnimation != null)
			FXAnimation.Play();

		if(FXFlare != null)
			FXFlare.enabled = true;
		
		// Every entry must implement IFX or the cast throws; Play also receives the entry's index.
		for(int i = 0; i < IFXObjects.Length; i++){
			((IFX)IFXObjects[i]).Play(i);
		}
	}
	
	public void Stop()
	{
		if (ApplicationManager.Instance.isServer)
			return;

		if(FXParticleSystem != null)
			FXParticleSystem.Stop();
		
		if(FXAnimation != null)
			FXAnimation.Stop();
		
		if(FXFlare != null)
			FXFlare.enabled = false;
		
		for(int i = 0; i < IFXObjects.Length; i++){
			((IFX)IFXObjects[i]).Stop();
		}
	}
}
