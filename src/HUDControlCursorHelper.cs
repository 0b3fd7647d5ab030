using UnityEngine;

/// <summary>
/// Lays a chain of helper sections from the root pivot toward the control cursor, and fades and
/// spreads them with the cursor's distance. Distance is measured as a fraction of screen width and
/// mapped from startDistance..maxDistance to a 0..1 factor. That factor sets the group alpha and
/// pushes each section farther along the pivot's forward axis.
/// </summary>
public class HUDControlCursorHelper : MonoBehaviour
{
    public RectTransform rootPivot;

    public RectTransform controlCursor;

    public RectTransform[] helperSections;

    public CanvasGroup helperCanvasGroup;

    public float offset;
    public float startDistance;
    public float maxDistance;

	// Update is called once per frame
	public void Update () 
    {
        Vector2 delta = controlCursor.position - rootPivot.position;

        if (delta != Vector2.zero)
        {
            // LookRotation turns the pivot's z-axis toward the cursor, the axis the sections are
            // spaced along.
            rootPivot.rotation = Quaternion.LookRotation(delta);
        }

        float distance = Vector2.Distance(controlCursor.position, rootPivot.position) / Screen.width;

        // A negative z, which WorldToScreenPoint gives for points behind the camera, forces the
        // factor to its maximum.
        if (controlCursor.position.z < 0)
        {
            distance = 500;
        }

        // Example: start 0.1, max 0.3 and distance 0.2 give 0.5, so alpha is 0.5.
        float distanceFactor = (distance - startDistance) / (maxDistance - startDistance);

        distanceFactor = Mathf.Clamp(distanceFactor, 0, 1);

        helperCanvasGroup.alpha = distanceFactor;


        for (int i = 0; i < helperSections.Length; i++)
        {
            // Section i sits at z = 250 + offset·i·(factor+0.25) + 100·factor; with factor 0 and
            // offset 20, section 2 sits at 260.
            helperSections[i].localPosition = new Vector3(0, 0, 250 + offset * i * (distanceFactor + 0.25f) + 100 * distanceFactor);
        }

    }
}
