/*
 * Wobbles the local position, rotation and scale around the values saved in Start, with each
 * channel switched on separately. Each frame, Update samples Perlin noise over time per axis and
 * centres it on zero by subtracting half the intensity. It scales the result by master, adds the
 * inherited randomVector and eases the transform toward that target at rate smooth. With
 * globalMasterControl set, master follows a shared intensity value instead of its own field.
 */
using UnityEngine;

public class FXTransformNoise : NoiseFX {
	
	//--------------------------------------------------------------------
	// usage
	
	public bool usePosition;
	public bool useRotation;
	public bool useScale;
	
	//--------------------------------------------------------------------
	// editor window params for PERLIN NOISE
	
	public Vector3 positionIntensity;
	public Vector3 rotationIntensity;
	public Vector3 scaleIntensity;
	
	public float positionSpeed;
	public float rotationSpeed;
	public float scaleSpeed;
	
	//--------------------------------------------------------------------
	// start values
	
	
	Vector3 m_startPosition;
	/// <summary>
	/// Rotation is saved as Euler angles so per-axis offsets can be added before a quaternion is
	/// rebuilt.
	/// </summary>
	Vector3 m_startRotation;
	Vector3 m_startScale;

	//--------------------------------------------------------------------

	public void Start () {
	
		//save start values
		
		m_startPosition = transform.localPosition;
		m_startRotation = transform.localRotation.eulerAngles;
		m_startScale = transform.localScale;
		
	}
	
	public bool globalMasterControl;
	
	// adjust these to control the 'smoothness' of the camera shake
	public float smooth = 60;
	
	// you can ignore this one, but it is there for layer controlling
	public float master = 1.0f;
	
	/// <summary>
	/// The ease factor is smooth*deltaTime: at 60 and any frame longer than 1/60 second it reaches
	/// 1, and Lerp then jumps straight to the target.
	/// </summary>
	public void Update () {
		
		//use a global 'master' value ?
		
		if( globalMasterControl )
		{
			// This overwrites the inspector value every frame, so master can only be set by hand
			// while the flag is off.
			master = FXGlobalNoiseIntensityController.noiseIntensity;
		}
		
		//--------------------------------------------------------------------
		// position
		
		if( usePosition )
		{
			//calculate offset
			
			Vector3 p = Vector3.zero;
			// PerlinNoise returns roughly 0..1, so each axis lies in about 0..intensity, and
			// subtracting half the intensity centres it. Example: intensity 2 and noise 0.75 give
			// 1.5, an offset of 0.5 times master. The +50 and +100 inputs sample separate
			// stretches of noise so the axes don't move in lockstep.
			p.x = positionIntensity.x*Mathf.PerlinNoise(Time.time*positionSpeed,0.0f);
			p.y = positionIntensity.y*Mathf.PerlinNoise(Time.time*positionSpeed + 50.0f, 0.0f);
			p.z = positionIntensity.z*Mathf.PerlinNoise(Time.time*positionSpeed + 100.0f, 0.0f);
			
			//apply to transform
			
			transform.localPosition = Vector3.Lerp(
			
				transform.localPosition,
			
				m_startPosition + randomVector*0.2f + (p-positionIntensity*0.5f) * master,
			
				smooth*Time.deltaTime
			
			);
		}
		//--------------------------------------------------------------------

		//--------------------------------------------------------------------
		// rotation
		
		if( useRotation )
		{
			//calculate offset
			
			Vector3 r = Vector3.zero;
			// Rotation samples its own noise stretches and adds randomVector at full size, while
			// position adds only 0.2 of it.
			r.x = rotationIntensity.x*Mathf.PerlinNoise(Time.time*rotationSpeed, 0.0f);
			r.y = rotationIntensity.y*Mathf.PerlinNoise(Time.time*rotationSpeed + 150, 0.0f);
			r.z = rotationIntensity.z*Mathf.PerlinNoise(Time.time*rotationSpeed + 200, 0.0f);
			
			//apply to transform
			
			transform.localRotation = Quaternion.Lerp(
			
				transform.localRotation,
			
				Quaternion.Euler(m_startRotation + randomVector + (r-rotationIntensity*0.5f) * master),
			
				smooth*Time.deltaTime
			
			);
		}
		//--------------------------------------------------------------------
		
		//--------------------------------------------------------------------
		// scale
		
		if( useScale )
		{
			//calculate offset
			
			Vector3 r = Vector3.zero;
			// With master 0 the scale target reduces to the start scale plus randomVector.
			r.x = scaleIntensity.x*Mathf.PerlinNoise(Time.time*scaleSpeed, 0.0f);
			r.y = scaleIntensity.y*Mathf.PerlinNoise(Time.time*scaleSpeed + 250, 0.0f);
			r.z = scaleIntensity.z*Mathf.PerlinNoise(Time.time*scaleSpeed + 300, 0.0f);
			
			//apply to transform
			
			transform.localScale = Vector3.Lerp(
			
				transform.localScale,
			
				m_startScale + randomVector + (r-scaleIntensity*0.5f) * master,
			
				smooth*Time.deltaTime
			
			);
		}
		//--------------------------------------------------------------------	
	}
}
