/*
 * Widens this RectTransform to its first child's width plus the parent viewport's width, and
 * offsets that child by half the viewport width, so the content can scroll until either end
 * reaches mid-view. The size is rechecked every frame but only changes when either width changes.
 */
using UnityEngine;

public class CenterScrollContent : MonoBehaviour
{
    private float previousViewWidth;
    private float previousContentWidth;
    private RectTransform content;

    // Start is called before the first frame update
    void Start()
    {
        content = transform.GetChild(0) as RectTransform;
        ResizeIfWidthChanged();
    }

    // Update is called once per frame
    void Update()
    {
        ResizeIfWidthChanged();
    }

    private void ResizeIfWidthChanged()
    {
        var viewWidth = (transform.parent as RectTransform).rect.width;
        if (previousViewWidth == viewWidth && previousContentWidth == content.rect.width) { return; }
        Resize(viewWidth);
    }

    private void Resize(float viewWidth)
    {
        previousViewWidth = viewWidth;

        var rect = transform as RectTransform;
        previousContentWidth = content.rect.width;
        // Example: viewport 800 and content 1200 give a width of 2000, with the content placed at
        // x = 400.
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, content.rect.width + viewWidth);
        content.localPosition = new Vector3(viewWidth / 2, content.localPosition.y, content.localPosition.z);
    }
}
