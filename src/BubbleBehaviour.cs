/*
 * On start, sets the text's font size to a fifth of the image rect's shorter side, e.g. 200×100
 * gives 20.
 */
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
        float scaleFactor = Mathf.Min(imageSize.x, imageSize.y) / 5;
        bubbleText.fontSize = scaleFactor;
    }
}
