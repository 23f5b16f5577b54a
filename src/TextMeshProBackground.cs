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
            // A sibling of the label, not a child: UI children draw over their parent.
            Background.transform.SetParent(transform.parent, false);

            
            var image = Background.AddComponent<Image>();
            image.color = backgroundColor;
            // The background does not take raycasts, so it never blocks UI clicks.
            image.raycastTarget = false;

            
            backgroundRect = Background.GetComponent<RectTransform>();
            // Just before the label among its siblings, so it renders first and the text covers it.
            backgroundRect.SetSiblingIndex(transform.GetSiblingIndex());
    }

    // As a sibling the background does not follow the label's active state or removal by itself.
    void OnEnable()
    {
        if (Background != null) Background.SetActive(true);
    }

    void OnDisable()
    {
        if (Background != null) Background.SetActive(false);
    }

    void OnDestroy()
    {
        Destroy(Background);
    }

    void Update()
    {
            
            Vector2 textSize = textMeshProUgui.textBounds.size;

            float width = textSize.x + PaddingLeft + PaddingRight;
            float height = textSize.y + PaddingTop + PaddingBottom;

            
            backgroundRect.sizeDelta = new Vector2(width, height);
            // Follows the label, offset to balance uneven padding. For example, Top 10 and Bottom 4
            // move it up by 3.
            backgroundRect.localPosition = transform.localPosition + new Vector3((PaddingRight-PaddingLeft)/2, (PaddingTop-PaddingBottom)/2, 0);
            
    }
}
