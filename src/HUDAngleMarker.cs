/*
 * Drives a dial gauge. Each frame it clamps inputValue to 0..maxValue, eases a 0..1 fraction
 * toward it, and rotates the pivot between startAngle and endAngle. It also prints the eased value
 * as an integer, optionally with a percent sign. Show fades the canvas group in or out, and the
 * object deactivates itself once alpha falls below 0.1.
 */
using UnityEngine;
using UnityEngine.UI;
public class HUDAngleMarker : MonoBehaviour
{
    public float maxValue = 100.0f;
    public float inputValue;
    public float startAngle;
    public float endAngle;
    public float smoothFactor;

    public Transform valueMarkerPivot;
    public Text valueText;
    public CanvasGroup canvasGroup;
    public float fadeSmoothFactor;                   

    public bool percentValue;

    protected float m_currentValue;

    public bool m_isShow;

    public void Show(bool play)
    {
        if (play)
        {
            gameObject.SetActive(true);
        }
        // Show(false) only sets the flag; Update does the fade and deactivation, and only when a
        // canvas group is assigned.
        m_isShow = play;
    }

	// Update is called once per frame
	public void Update ()
    {
        inputValue = Mathf.Clamp(inputValue, 0.0f, maxValue);

        // Example: maxValue 100 and inputValue 50 ease the fraction toward 0.5. With angles 0 and
        // 180 the pivot heads to 90° and the text heads to 50.
        m_currentValue = Mathf.Lerp(m_currentValue, inputValue / maxValue, smoothFactor * Time.deltaTime);
        valueMarkerPivot.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 
            Mathf.Lerp(startAngle, endAngle, m_currentValue)));

        var format = "{0}";

        if (percentValue)
        {
            format = "{0}%";
        }

        // The text shows the eased value, not inputValue, so it counts toward the new number; the
        // cast truncates.
        valueText.text = string.Format(format, (int)Mathf.Lerp(0.0f, maxValue, m_currentValue));

        if (canvasGroup != null)
        { 
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, m_isShow ? 1.0f : 0.0f, fadeSmoothFactor * Time.deltaTime);

            if (canvasGroup.alpha < 0.1f && !m_isShow)
            {
                gameObject.SetActive(false);
            }
        }
	}
}
