/*
 * Fades a two-line upper-cased message group in and out. m_timer chooses the mode. A timestamp
 * from ShowMessageOnce keeps the group visible for fadeTime seconds and then fades it. A 0 from
 * ShowMessage keeps whatever target ShowMessage or HideMessage last set.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDCombatMessage : MonoBehaviour
{

    public Text mainMessage;
    public Text seconMessage;
    public CanvasGroup messageGroup;

    public float fadeTime;


    protected float m_targetAlpha;
    protected float m_currentAlpha;
    /// <summary>
    /// The large negative start makes Update treat the group as an expired timed message, so it
    /// fades to 0 before any call.
    /// </summary>
    protected float m_timer = -99999.0f;

    public void ShowMessageOnce(string mainMessageString, string bottomMessageString)
    {
        mainMessage.text = mainMessageString.ToUpper();
        seconMessage.text = bottomMessageString.ToUpper();
        m_timer = Time.time;
    }

    public void ShowMessage(string mainMessageString, string bottomMessageString)
    {
        mainMessage.text = mainMessageString.ToUpper();
        seconMessage.text = bottomMessageString.ToUpper();
        
        // Zero turns off the timed hide in Update, so the message stays until HideMessage.
        m_timer = 0.0f;  
        m_targetAlpha = 1.0f;
    }

    public void HideMessage()
    {
        m_targetAlpha = 0.0f; 
    }

	public void Update () 
    {
        if (m_timer + fadeTime > Time.time)
        {
            m_targetAlpha = 1.0f;
        }
        else if (m_timer != 0.0f)
        {
            m_targetAlpha = 0.0f;
        }


        // Alpha eases at a fixed rate of 5 per second toward the target.
        messageGroup.alpha = Mathf.Lerp(messageGroup.alpha, m_targetAlpha, 5.0f * Time.deltaTime);
	}
}
