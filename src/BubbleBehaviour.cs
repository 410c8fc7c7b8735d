using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class BubbleBehaviour : MonoBehaviour
{
    public TMP_Text bubbleText;
    public RectTransform bubbleImage;
    private void Start()
    {
        AdjustTextSize();
    }
    private void AdjustTextSize()
    {
        Vector2 imageSize = bubbleImage.rect.size;
        // The computed factor is not applied to anything, so text size is unaffected.
        float scaleFactor = Mathf.Min(imageSize.x, imageSize.y) / 5;
    }
}
