/*
 * Each frame, sizes this RectTransform to a target container's size plus fixed offsets, clamped
 * between zero and per-axis maximums. Example: target 300x100, offsets 20 and 10, maximums 250 and
 * 200 give (320, 110), stored as (250, 110).
 */
using UnityEngine;

public class UIExternalContentSizeFitter : MonoBehaviour
{
    public RectTransform targetContainer;

    public float horizontalOffset;

    public float verticalOffset;

    public float maxHorizontalOffset;

    public float maxVerticalOffset;

    private RectTransform m_rectTransform;

    public void Start()
    {
        // Cached in Start. Update depends on it and on targetContainer being assigned.
        this.m_rectTransform = base.GetComponent<RectTransform>();
    }

    public void Update()
    {
        Vector2 size = new Vector2(this.targetContainer.sizeDelta.x + this.horizontalOffset, this.targetContainer.sizeDelta.y + this.verticalOffset);
        // The unclamped size is compared here, so a size over a maximum never matches the stored
        // clamped value. In that case the clamp and assignment repeat every frame.
        if (this.m_rectTransform.sizeDelta == size)
        {
            return;
        }
        size.x = Mathf.Clamp(size.x, 0f, this.maxHorizontalOffset);
        size.y = Mathf.Clamp(size.y, 0f, this.maxVerticalOffset);
        this.m_rectTransform.sizeDelta = size;
    }
}
