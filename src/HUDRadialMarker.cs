/*
 * Gauge that eases a value clamped to 0–1 into an image's fill and colour and fades its canvas
 * group in or out. Show(true) activates the object first, because Update does not run while it is
 * inactive; once hidden and below 0.1 alpha it deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDRadialMarker : MonoBehaviour
{
    public float inputValue;

    public float smoothFactor;

    public float fadeSmoothFactor;

    public Color startColor;

    public Color endColor;

    public Image image;

    public CanvasGroup canvasGroup;

    protected float m_currentValue;

    public bool m_isShow;

    public void Show( bool show )
    {
        if (show)
            this.gameObject.SetActive(true);

        m_isShow = show;
    }

    public void Update()
    {
        inputValue = Mathf.Clamp(inputValue, 0, 1);

        // Closes the fraction smoothFactor * deltaTime of the gap each frame: with 5 at 60 fps,
        // about 8% of the way toward the input.
        m_currentValue = Mathf.Lerp(m_currentValue, inputValue, smoothFactor * Time.deltaTime);

        image.fillAmount = m_currentValue;

        image.color = Color.Lerp(startColor, endColor, m_currentValue);

        if (canvasGroup != null)
        {

            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, m_isShow ? 1f : 0f, fadeSmoothFactor * Time.deltaTime);


            if (canvasGroup.alpha < 0.1f && m_isShow == false)
            {

                gameObject.SetActive(false);

            }
        }
    }
}
