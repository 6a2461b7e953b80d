/*
 * Shows the shared policy tooltip while the pointer is over a slot, filling it with that slot's
 * name, cost and translated description. Start caches the tooltip and canvas from the panel
 * instance, so the panel's Awake must already have run. Each frame the tooltip is visible, its
 * pivot flips toward the screen centre and it follows the cursor.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PolicyTooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    GameObject _tooltip;
    RectTransform _canvas_RectTransform;
    TextMeshProUGUI _policyName_text;
    TextMeshProUGUI _policyCost_text;
    TextMeshProUGUI _policyDescription_text;
    PolicySlotGO _policySlotGO;
    void Start()
    {
        _tooltip = PoliciesGO.instance.tooltip;
        _policySlotGO = GetComponent<PolicySlotGO>();
        _canvas_RectTransform = PoliciesGO.instance.gameObject.transform.parent.transform.GetComponent<RectTransform>();
        // Requires the tooltip to have children with exactly these names.
        _policyName_text = _tooltip.transform.Find("Policy name text").GetComponent<TextMeshProUGUI>();
        _policyCost_text = _tooltip.transform.Find("Policy cost text").GetComponent<TextMeshProUGUI>();
        _policyDescription_text = _tooltip.transform.Find("Description text").GetComponent<TextMeshProUGUI>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.SetActive(true);
        _policyName_text.text = _policySlotGO.policyName_text.text;
        _policyCost_text.text = LocalizationManager.Translate("txt-hq cost") + _policySlotGO.policy.HighCommandPointsCost.ToString();
        _policyDescription_text.text = LocalizationManager.Translate("poldescr-" + _policySlotGO.policy.Name);
        // Rebuilds layout at once so the tooltip is sized to the new text.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltip.GetComponent<RectTransform>());

    }
    public void OnPointerExit(PointerEventData eventData)
    {
        _tooltip.SetActive(false);
    }
    void OnDisable()
    {
        // Also hides the shared tooltip when the slot is disabled or destroyed, for example when
        // the panel closes or the slots are rebuilt.
        _tooltip.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {
        if (!_tooltip.activeSelf)
            return;

        // Choosing the pivot by screen half makes the tooltip extend away from the nearer edges,
        // e.g. a cursor at x 1500 on a 1920-wide screen gets pivot x 1 and extends left.
        Vector2 pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1 : 0, Input.mousePosition.y > Screen.height / 2f ? 1 : 0);
        (_tooltip.transform as RectTransform).pivot = pivot; // Pivot of the tooltip

        // avoid going above the screen
        Vector2 anchoredPosition = _tooltip.transform.GetComponent<RectTransform>().anchoredPosition;
        if (anchoredPosition.x + _tooltip.GetComponent<RectTransform>().rect.width > (_canvas_RectTransform.rect.width))
        {
            // With a canvas 1920 wide and a tooltip 400 wide, an x of 1700 becomes 1520.
            anchoredPosition.x = _canvas_RectTransform.rect.width - _tooltip.GetComponent<RectTransform>().rect.width;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }
        if (anchoredPosition.y + _tooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
        {
            anchoredPosition.y = _canvas_RectTransform.rect.height - _tooltip.GetComponent<RectTransform>().rect.height;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }

        // Sets the world position to the cursor after the clamp, using the pivot chosen above.
        _tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }
}
