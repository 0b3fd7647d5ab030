/*
 * Runs a drag-steered aiming cursor. Init centres the cursor and stores the game camera's ray
 * direction through it. Dragging moves the cursor by the pointer delta scaled by screen height and
 * a saved sensitivity, then recomputes the direction and passes it to PlayerInput. Update
 * reprojects the stored direction each frame, so the cursor keeps the same world heading while the
 * camera moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HUDControlCursor : MonoBehaviour, IDragHandler
{
    public Camera hudCamera; 
    public Camera gameCamera;
    public RectTransform cursorImage;

    Vector2 m_cursorTargetPosition;
    Vector3 m_strobeAnchorPoint;
    bool m_isInit;

    float sensivity;

    public void Init()
    {
        m_cursorTargetPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        cursorImage.transform.position = m_cursorTargetPosition;

        var ray = gameCamera.ScreenPointToRay(cursorImage.transform.position);
        m_strobeAnchorPoint = ray.direction;

        // Sensitivity defaults to 0.5 when nothing is saved under this key.
        sensivity = PlayerPrefs.GetFloat("control-sensivity", 0.5f);
    }

    Vector2 mouseDelta;
    public void OnDrag(PointerEventData eventData)
	{
        // While control is blocked, drags are ignored and the aim direction stays unchanged.
        if(PlayerInput.Instance.blockControl)
        {
            return;
        }

	    // Scaling by screen height keeps travel proportional across resolutions: a 10-pixel drag
	    // on a 1080-pixel-high screen at sensitivity 0.5 moves 54 pixels.
	    m_cursorTargetPosition += eventData.delta * Screen.height * 0.01f * sensivity;
        cursorImage.transform.position = m_cursorTargetPosition;

        var strobeRay = gameCamera.ScreenPointToRay(cursorImage.transform.position);
        m_strobeAnchorPoint = strobeRay.direction;

        PlayerInput.Instance.SetDirection(m_strobeAnchorPoint);

        m_isInit = true;
	}

	// Update is called once per frame
	public void Update ()
    {
        m_isInit = true;

        if (m_isInit)
        {
            // The ray direction plus the camera position is a point ahead of the camera, which
            // WorldToScreenPoint maps back to screen pixels.
            m_cursorTargetPosition = gameCamera.WorldToScreenPoint(m_strobeAnchorPoint + gameCamera.transform.position);
            cursorImage.transform.position = m_cursorTargetPosition;
        }

    }
}
