/*
 * Shows a shared manpower tooltip while the pointer is over this element. On enter it fills six
 * text fields with the current player's maximum, fielded and available manpower, the growth, and
 * the ground, air and naval forces. It then shows the tooltip only when the current player is not
 * computer-controlled or MapGO.IsAIOnly is set. While the tooltip is active, Update flips its
 * pivot toward the screen centre, clamps it against the canvas and moves it to the mouse, and
 * exiting or disabling hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ManpowerTooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI maxManpower_text;
    public TextMeshProUGUI availableManpower_text;
    public TextMeshProUGUI currentManpower_text;
    public TextMeshProUGUI groundForces_text;
    public TextMeshProUGUI airForces_text;
    public TextMeshProUGUI navalForces_text;
    
    private GameObject _tooltip;
    private RectTransform _tooltipRectTransform;
    private RectTransform _canvas_RectTransform;

    private void Start()
    {
        // The tooltip comes from UIManager, and its parent's RectTransform serves as the canvas
        // bounds, so UIManager.instance must exist by the time Start runs.
        _tooltip = UIManager.instance.manpower_tooltip;
        _tooltipRectTransform = _tooltip.GetComponent<RectTransform>();
        _canvas_RectTransform = _tooltip.transform.parent.gameObject.GetComponent<RectTransform>();
    }

    private void Update()
    {
        //Manage Pivot
        if (!_tooltip.activeSelf) return;
        // Each pivot axis is 1 when the mouse is past the middle of the screen, so the tooltip
        // opens toward the centre; on a 1920-wide screen a mouse at x 1500 gives pivot x 1 and the
        // box extends left.
        Vector2 tooltipPivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1f : 0f, Input.mousePosition.y > Screen.height / 2f ? 1f : 0f);
        (_tooltip.transform as RectTransform).pivot = tooltipPivot;
        
        //Manage Tooltip position
        Vector2 _tooltipAnchoredPosition = _tooltipRectTransform.anchoredPosition;
        // Pulls the tooltip left so its right edge meets the canvas edge; with a canvas of 1920
        // and a width of 400, x 1700 becomes 1520.
        if (_tooltipAnchoredPosition.x + _tooltipRectTransform.rect.width > _canvas_RectTransform.rect.width)
        {
            _tooltipAnchoredPosition.x = _canvas_RectTransform.rect.width - _tooltipRectTransform.rect.width;
            _tooltipRectTransform.anchoredPosition = _tooltipAnchoredPosition;
        }
        if (_tooltipAnchoredPosition.x + _tooltipRectTransform.rect.height > _canvas_RectTransform.rect.height)
        {
            _tooltipAnchoredPosition.x = _canvas_RectTransform.rect.height - _tooltipRectTransform.rect.height;
            _tooltipRectTransform.anchoredPosition = _tooltipAnchoredPosition;
        }
        _tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        bool isAIOnly = MapGO.IsAIOnly;
        bool isCurrPlayerAI = Turns.currPlayer.IsComputer;
        bool isCurrPlayerAtWar = Turns.currPlayer.PlayersAtWar.Count > 0;
        
        UpdateManpowerText(maxManpower_text, "txt-max manpower", Turns.currPlayer.CalculateMaxManpower());
        // The no-war text is appended to the maximum line only when the player is at war with no
        // one.
        if (!isCurrPlayerAtWar) maxManpower_text.text += LocalizationManager.Translate("txt-manpower no war penalty");
        
        UpdateManpowerText(currentManpower_text, "txt-fielded manpower", Turns.currPlayer.GetFieldedManpower());
        
        UpdateManpowerText(availableManpower_text, "txt-available manpower", Turns.currPlayer.GetAvailableManpower());
        availableManpower_text.text += "  (";
        int manpowerGrowth = Turns.currPlayer.GetManpowerGrowth();
        // Zero or positive growth gets a leading "+", and negative values are passed to the
        // formatter unchanged.
        availableManpower_text.text += (manpowerGrowth >= 0 ? "+" + StaticClass.GetManpowerForUI(manpowerGrowth) : StaticClass.GetManpowerForUI(manpowerGrowth));
        availableManpower_text.text += ")";
        
        UpdateManpowerText(groundForces_text, "txt-ground forces", Turns.currPlayer.GroundForces);
        UpdateManpowerText(airForces_text, "txt-air forces", Turns.currPlayer.AirForces);
        UpdateManpowerText(navalForces_text, "txt-naval forces", Turns.currPlayer.NavalForces);
        // The texts are filled before this check, so they are prepared even when the tooltip stays
        // hidden.
        _tooltip.SetActive(!isCurrPlayerAI || isAIOnly);
        
        // Forcing the layout rebuild sizes the tooltip to the new text in this frame, so the next
        // Update clamps with the current width and height.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltipRectTransform);
        Canvas.ForceUpdateCanvases();
    }
    
    private void UpdateManpowerText(TextMeshProUGUI p_text, string p_localizationKey, int p_value)
    {
        p_text.text = LocalizationManager.Translate(p_localizationKey) + StaticClass.GetManpowerForUI(p_value);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Unity's null check skips the hide when the tooltip was never cached or has been
        // destroyed.
        if (_tooltip) _tooltip.SetActive(false);
    }
    
    private void OnDisable()
    {
        // Hiding on disable stops the tooltip from staying visible when this element is disabled
        // while hovered.
        if (_tooltip) _tooltip.SetActive(false);
    }
}
