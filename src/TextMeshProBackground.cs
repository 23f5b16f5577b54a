using UnityEngine;
using TMPro;
using UnityEngine.UI;
/// <summary>
/// Draws a tinted Image behind the label, resized every frame to the text bounds plus padding.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class TextMeshProBackground : MonoBehaviour
{
    [SerializeField]private float PaddingTop;
    [SerializeField] private float PaddingBottom;
    [SerializeField] private float PaddingLeft;
    [SerializeField] private float PaddingRight;
    [SerializeField] private Color backgroundColor = new Color(0, 0, 0, 0.5f);

    private GameObject Background;
    private RectTransform backgroundRect;
    private TextMeshProUGUI textMeshProUgui;

    void Start()
    {
        textMeshProUgui = GetComponent<TextMeshProUGUI>();

            
            Background = new GameObject("Background");
            // Passing false keeps local layout, so the background sits on the label.
            Background.transform.SetParent(transform, false);

            
            var image = Background.AddComponent<Image>();
            image.color = backgroundColor;
            // The background does not take raycasts, so it never blocks UI clicks.
            image.raycastTarget = false;

            
            backgroundRect = Background.GetComponent<RectTransform>();
            // As first sibling it renders before the label's other children.
            backgroundRect.SetAsFirstSibling();
    }

    void Update()
    {
            
            Vector2 textSize = textMeshProUgui.textBounds.size;

            float width = textSize.x + PaddingLeft + PaddingRight;
            float height = textSize.y + PaddingTop + PaddingBottom;

            
            backgroundRect.sizeDelta = new Vector2(width, height);
            // Offsets the centre to balance uneven padding. For example, Top 10 and Bottom 4 move
            // it up by 3.
            backgroundRect.anchoredPosition = new Vector2((PaddingRight-PaddingLeft)/2, (PaddingTop-PaddingBottom)/2);
            
    }
}
