/*
 * Shows a cost panel while the pointer is over one of several resupply boxes, filling its texts
 * from the selected unit according to the box's GameObject name. OnPointerEnter fills and shows
 * the panel, and OnPointerExit hides it and destroys the supply line. While the panel is active,
 * Update keeps it at the cursor and records the shared UIManager tooltip's position, and
 * LateUpdate then moves that tooltip below the recorded point. Awake must run first, since it
 * caches the panel and parent rects that Update reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ResupplyCostGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Setup")]
    public GameObject resupplyCost_Panel;
    [SerializeField]
    private TextMeshProUGUI _HP_text;
    [SerializeField]
    private TextMeshProUGUI _moneyCost_text;
    [SerializeField]
    private TextMeshProUGUI _manpowerCost_text;

    private RectTransform _tooltipRectTransform;
    /// <summary>
    /// Rect of the panel's parent, used as the area the panel is measured against; Awake expects
    /// that parent to have a RectTransform.
    /// </summary>
    private RectTransform _canvas_RectTransform;

    /// <summary>
    /// Written in Update and read in LateUpdate of the same frame.
    /// </summary>
    private Vector3 _tooltipPosition;

    void Awake()
    {
        _tooltipRectTransform = resupplyCost_Panel.GetComponent<RectTransform>();
        _canvas_RectTransform = resupplyCost_Panel.transform.parent.gameObject.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (!resupplyCost_Panel.activeSelf)
        {
            resupplyCost_Panel.SetActive(false);
            return;
        }

        Vector3 mousePosition = Input.mousePosition;

        // The pivot turns toward the screen centre so the panel opens away from the nearer edges:
        // on a screen 1920 wide, a cursor at x 1500 is past 960, so pivot x is 1 and the panel
        // extends left of the cursor.
        var pivotX = mousePosition.x > Screen.width / 2f ? 1f : 0;
        var pivotY = mousePosition.y > Screen.height / 2f ? 1f : 0;
        var pivot = new Vector2(pivotX, pivotY);
        ((RectTransform)resupplyCost_Panel.transform).pivot = pivot;

        Vector2 anchoredPosition = _tooltipRectTransform.anchoredPosition;
        if (anchoredPosition.x + _tooltipRectTransform.rect.width > _canvas_RectTransform.rect.width)
        {
            anchoredPosition.x = _canvas_RectTransform.rect.width - _tooltipRectTransform.rect.width;
            resupplyCost_Panel.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }
        if (anchoredPosition.x + _tooltipRectTransform.rect.height > _canvas_RectTransform.rect.height)
        {
            anchoredPosition.x = _canvas_RectTransform.rect.height - _tooltipRectTransform.rect.height;
            resupplyCost_Panel.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }

        resupplyCost_Panel.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        _tooltipPosition = UIManager.instance.tooltip.transform.position;
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update of the frame, so it works from the point recorded in
        // Update this frame.
        if (!resupplyCost_Panel.activeSelf)
        {
            return;
        }
        if (!UIManager.instance.tooltip.activeSelf)
        {
            return;
        }

        // Places the tooltip one of its own heights below the recorded point, keeping x and z.
        UIManager.instance.tooltip.transform.position = new Vector3(_tooltipPosition.x, _tooltipPosition.y - UIManager.instance.tooltip.GetComponent<RectTransform>().rect.height, _tooltipPosition.z);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // With no selected unit, or one that is still moving, there is no cost to show, so the
        // supply line is removed and the panel stays hidden.
        if ((MapGO.selectedUnitGO == null) || (MapGO.selectedUnitGO.isMoving == true))
        {
            if(UIManager.instance.supplyLine)
            {
                Destroy(UIManager.instance.supplyLine);
            }

            resupplyCost_Panel.SetActive(false);
            return;
        }

        MapGO.selectedUnitGO.CalculateSupplyRoute(true);
        // The percentage goes through Truncate with 0 as its second argument before it is shown.
        float supplyPercent = StaticClass.Truncate(MapGO.selectedUnitGO.unit.SupplyPercentage, 0);

        // Each box is told apart only by its GameObject name, so a box renamed in the scene
        // matches no branch.
        if (name == "Resupply HP Box")
        {
            _HP_text.gameObject.SetActive(true);
            _HP_text.text = "+" + MapGO.selectedUnitGO.unit.GetHealableHP().ToString();
            // The cost is negated to read as a spend: a cost of 50 at 75 percent shows "-50 (75% "
            // plus the translated label and ")".
            _moneyCost_text.text = (-MapGO.selectedUnitGO.unit.GetResupplyHPCost()).ToString() + " (" + supplyPercent.ToString() + "% " + LocalizationManager.Translate("tooltip-resupply rate") + ")";

            // The manpower row appears only when both Manpower and FiniteManpower are on.
            _manpowerCost_text.gameObject.SetActive(PlayerSettings.GetInstance().Manpower && PlayerSettings.GetInstance().FiniteManpower);
            if (_manpowerCost_text.gameObject.activeSelf)
            {
                _manpowerCost_text.text = (-MapGO.selectedUnitGO.unit.GetResupplyManpowerCost(MapGO.selectedUnitGO.unit.GetHealableHP())).ToString() + " (" + supplyPercent.ToString() + "% " + LocalizationManager.Translate("tooltip-resupply rate") + ")";
            }
        }
        else
        {
            // The other boxes show only the money row.
            _HP_text.gameObject.SetActive(false);
            _manpowerCost_text.gameObject.SetActive(false);
            if (name == "Resupply ammo Box")
            {
                _moneyCost_text.text = (-MapGO.selectedUnitGO.unit.GetResupplyAmmoCost()).ToString() + " (" + supplyPercent.ToString() + "% " + LocalizationManager.Translate("tooltip-resupply rate") + ")";
            }
            else if (name == "Resupply fuel Box")
            {

                _moneyCost_text.text = (-MapGO.selectedUnitGO.unit.GetResupplyFuelCost()).ToString() + " (" + supplyPercent.ToString() + "% " + LocalizationManager.Translate("tooltip-resupply rate") + ")";
            }
            else if (name == "Resupply ammo and fuel box")
            {
                _moneyCost_text.text = (-MapGO.selectedUnitGO.unit.GetResupplyAmmoAndFuelCost()).ToString() + " (" + supplyPercent.ToString() + "% " + LocalizationManager.Translate("tooltip-resupply rate") + ")";
            }
        }

        // A name matching no branch still shows the panel, with the money text left over from
        // before.
        resupplyCost_Panel.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the box undoes both effects of entering it.
        if(UIManager.instance.supplyLine)
        {
            Destroy(UIManager.instance.supplyLine);
        }
        resupplyCost_Panel.SetActive(false);
    }
}
