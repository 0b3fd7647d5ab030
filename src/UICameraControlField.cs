/*
 * Turns pointer drags on this UI element into hangar camera rotation. A vertical drag feeds the X
 * axis, inverted, and a horizontal drag feeds Y.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UICameraControlField : MonoBehaviour, IDragHandler
{
    public HangarCamera hangarCamera;

    public void OnDrag(PointerEventData eventData)
    {
        // Dividing by screen height scales the drag: a 108-pixel upward drag on a 1080-pixel
        // screen gives X of -0.1.
        var delta = new Vector3(-eventData.delta.y, eventData.delta.x, 0) / Screen.height;
        hangarCamera.CameraRotate(delta);
    }
}
