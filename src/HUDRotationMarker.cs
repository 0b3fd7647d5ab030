/*
 * Spins a marker at rotationSpeed degrees per second about its forward axis and fades its canvas
 * group; after Show(false) it fades and deactivates itself once alpha falls below 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDRotationMarker : MonoBehaviour
{
    public float rotationSpeed;

    public float fadeSmoothFactor;

    public CanvasGroup canvasGroup;

    public Transform rotationMarker;

    public bool m_isShow;

    public void Show( bool play )
    {
        if (play)
            this.gameObject.SetActive(true);

        m_isShow = play;
    }

    public void Update()
    {
        rotationMarker.Rotate (Vector3.forward * rotationSpeed * Time.deltaTime);

        if (canvasGroup != null)
        {
            canvasGroup.alpha = Mathf.Lerp( canvasGroup.alpha, m_isShow ? 1f : 0f, fadeSmoothFactor * Time.deltaTime );

            if ( canvasGroup.alpha < 0.1f && m_isShow == false)
            {
                gameObject.SetActive( false );
            }
        }
    }
}
