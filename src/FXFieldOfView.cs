/*
 * Widens the HUD and game camera field of view while the player's ship is in forsage and eases
 * back otherwise. The static camera trails that value, or eases toward staticActive when
 * overrideStaticCamera is set.
 */
using UnityEngine;

public class FXFieldOfView : MonoBehaviour
{
	public float defaultValue;
	public float activeValue;

    public float staticActive;
    public float staticSmooth;

    public Camera hudCam;
	public Camera gameCam; 
    public Camera staticCamera;
	
    public bool overrideStaticCamera;

	private float m_targetValue;
	private float m_currentValue;
	private float m_staticValue;


    private float m_targetStaticFOV;
	
	public void Start()
	{
		m_currentValue = defaultValue;
		hudCam.fieldOfView = defaultValue;
		gameCam.fieldOfView = defaultValue;
		staticCamera.fieldOfView = defaultValue;

		m_targetValue = defaultValue;
        
        m_targetStaticFOV = defaultValue;
    }
	void Update () 
	{
		if (PlayerInput.Instance.spaceShip.forsage)
		{
			m_targetValue = activeValue;
		}
		else
		{
			m_targetValue = defaultValue;
		}
		
		// staticSmooth also sets the rate of this main easing, so both stages share one speed.
		m_currentValue = Mathf.Lerp(m_currentValue, m_targetValue, staticSmooth * Time.deltaTime);
		
		hudCam.fieldOfView = m_currentValue;
		gameCam.fieldOfView = m_currentValue;
	
		if (overrideStaticCamera)
		{
			m_targetStaticFOV = Mathf.Lerp(m_targetStaticFOV, staticActive, staticSmooth * Time.deltaTime);
        }
		else
		{
            // Lerping toward an already lerped value makes the static camera lag one smoothing
            // stage behind the other cameras.
            m_targetStaticFOV = Mathf.Lerp(m_targetStaticFOV, m_currentValue, staticSmooth * Time.deltaTime);
        }
		
		staticCamera.fieldOfView = m_targetStaticFOV;
	}
}
