/*
 * Shows a shared tooltip with a unit's stats and estimated research turns while the pointer is
 * over this object. The GameObject's name selects the unit: Start finds the matching unit for the
 * current player's country and computes the turn count once, OnPointerEnter fills the tooltip's
 * named children from that unit, and Update keeps the tooltip beside the cursor and within the
 * canvas. The tooltip object comes from TechTreeGO.instance, so that instance must be set before
 * this component wakes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class TechTreeTooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// RectTransform of the tooltip's parent, whose rect gives the bounds the tooltip is kept
    /// inside.
    /// </summary>
    private RectTransform _canvas_RectTransform;
    private GameObject _tooltip;
    private Unit _unitBeingResearched;
    /// <summary>
    /// Whole turns needed to research the unit, computed once in Start and shown in the tooltip.
    /// </summary>
    private int _researchTime;
    
    private void Awake()
    {
        _tooltip = TechTreeGO.instance.techTreeTooltip; 
        _canvas_RectTransform = _tooltip.transform.parent.gameObject.GetComponent<RectTransform>();
    }

    private void Start()
    {
        // Because this runs in Start, a name assigned right after Instantiate is already in place
        // when the match is made.
        foreach (Unit unit in MapGO.instance.listOfAllUnits)
        {
            if (gameObject.name == unit.Name && Turns.currPlayer.Country == unit.Country)
            {
                _unitBeingResearched = unit;
                // The turn count is the reciprocal of endingRange, which starts from this 0.2, so
                // a zero month difference gives 5 turns.
                float baseResearchPicker = 0.2f;
                float monthPartOfGuaranteedChange = 0;

                int difference = StaticClass.GetMonthDifference(new DateTime((int)_unitBeingResearched.ProductionYear,
                    (int)_unitBeingResearched.ProductionMonth, 1), GameData.GetInstance().map.Date, false);
                // For a positive difference the three steps below come to 0.2 × (curve − 1), so
                // endingRange becomes 0.2 × researchRate.Evaluate(difference / 72, clamped to
                // 0..1); a curve value of 0.5 gives 0.1, or 10 turns.
                if (difference > 0)
                {
                    // 72 months are guaranteed (6 years)
                    int guaranteedMonthChange = 72;
                    // Find the percentage of how far away we are from the guaranteed month, and change it up to 20% as 1 decimal place (i.e. 0.2) as % to go from 1.0 to 0.8
                    var normalisedChange = Mathf.Clamp01((difference / (float) guaranteedMonthChange));
                    var research = Turns.instance.researchRate.Evaluate(normalisedChange);
                    monthPartOfGuaranteedChange = baseResearchPicker * research;
                    monthPartOfGuaranteedChange = baseResearchPicker - monthPartOfGuaranteedChange;
                    monthPartOfGuaranteedChange *= -1f;
                }
                else if (difference < 0)
                {
                    // A negative difference adds a hundredth per month: −30 months gives 0.2 + 0.3
                    // = 0.5, or 2 turns.
                    monthPartOfGuaranteedChange = Mathf.Abs(difference / 100f);
                }

                // The ending range that we will pick
                float endingRange = baseResearchPicker + monthPartOfGuaranteedChange;
                // Clamped to (0, 1] so the reciprocal stays finite; the 0.001 floor gives 1000
                // turns.
                if (endingRange > 1f)
                {
                    endingRange = 1f;
                }
                else if (endingRange <= 0)
                {
                    endingRange = 0.001f;
                }

                // Navies are more complex
                if (_unitBeingResearched.FilterType == "FilterBoat")
                {
                    // Boats and prototypes each halve endingRange and so double the turns; a boat
                    // prototype quarters it.
                    endingRange /= 2;
                }

                // Prototypes are also more complicated when researching
                if (_unitBeingResearched.IsPrototype)
                {
                    endingRange /= 2;
                }
                
                // Check policies
                // Early mobilization policy - 5% faster production of military units
                if (Turns.currPlayer.HasActivePolicy(Policies.Type.Early_mobilization))
                {
                    // Only the first active mobilization policy in this chain applies, and each
                    // scales endingRange down by its percentage; for example 0.2 becomes 0.19 with
                    // early mobilization.
                    endingRange -= endingRange * (5 / 100f);
                }
                // Partial mobilization policy - 10% faster production of military units
                else if (Turns.currPlayer.HasActivePolicy(Policies.Type.Partial_mobilization))
                {
                    endingRange -= endingRange * (10 / 100f);
                }
                // War economy policy - 15% faster production of military units
                else if (Turns.currPlayer.HasActivePolicy(Policies.Type.War_economy))
                {
                    endingRange -= endingRange * (15 / 100f);
                }
                // Total mobilization policy - 25% faster production of military units
                else if (Turns.currPlayer.HasActivePolicy(Policies.Type.Total_mobilization))
                {
                    endingRange -= endingRange * (25 / 100f);
                }
                
                // Better scientist policy - 30% faster research for all units
                if (Turns.currPlayer.HasActivePolicy(Policies.Type.Better_scientists))
                {
                    // Applies independently of the mobilization chain and multiplies endingRange
                    // by 1.3, which can push it above 1 again.
                    endingRange += endingRange * (30 / 100f);
                }

                // How many turns it takes to research
                _researchTime = (int)Math.Round((double)(1f / endingRange), 1);
                
                // A range above 1 gives 0 here, for example 1.3 → 0.77 → 0.8 → 0, so the count is
                // raised to 1.
                if (_researchTime < 1)
                {
                    _researchTime = 1;
                }

                break;
            }
        }
    }

    private void Update()
    {
        // Repositioning only runs while the tooltip is visible.
        if (!_tooltip.activeSelf) return;
        
        // The pivot corner is picked by screen half, so the tooltip opens away from the nearer
        // edges; in the top-right quarter it sits to the left of and below the cursor.
        Vector2 pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1 : 0,
            Input.mousePosition.y > Screen.height / 2f ? 1 : 0);
        (_tooltip.transform as RectTransform).pivot = pivot;
        
        Vector2 newPosition = _tooltip.transform.GetComponent<RectTransform>().anchoredPosition;
        // These edge checks read the anchoredPosition left from the previous frame, since the
        // cursor position is applied only afterwards.
        if (newPosition.x + _tooltip.GetComponent<RectTransform>().rect.width > _canvas_RectTransform.rect.width)
        {
            newPosition.x = _canvas_RectTransform.rect.width - _tooltip.GetComponent<RectTransform>().rect.width;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = newPosition;
        }
        if(newPosition.y + _tooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
        {
            newPosition.y = _canvas_RectTransform.rect.height - _tooltip.GetComponent<RectTransform>().rect.height;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = newPosition;
        }

        // Places the tooltip's pivot at the cursor.
        _tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.SetActive(true);
        // Current stats are copied into the Base fields before CalculateAndSetUnitPrice runs, and
        // Cost is read from the unit only after that call.
        _unitBeingResearched.BaseAirDamage = _unitBeingResearched.AirDamage;
        _unitBeingResearched.BaseSoftDamage = _unitBeingResearched.SoftDamage;
        _unitBeingResearched.BaseHardDamage = _unitBeingResearched.HardDamage;
        _unitBeingResearched.BaseMaxHP = _unitBeingResearched.MaxHP;
        _unitBeingResearched.BaseMaxMP = _unitBeingResearched.MaxMP;
        _unitBeingResearched.BaseMaxAutonomy = _unitBeingResearched.MaxAutonomy;
        _unitBeingResearched.BaseVisibility = _unitBeingResearched.Visibility;
        _unitBeingResearched.CalculateAndSetUnitPrice();

        // Passing true includes inactive children, so the Research time label hidden for a
        // researched unit can be found and shown again for another unit.
        foreach (Transform t in _tooltip.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == "Name")
            {
                t.GetComponent<TextMeshProUGUI>().text = _unitBeingResearched.Name;
                Canvas.ForceUpdateCanvases();
            }
            
            if (t.name == "Research time")
            {
                if (!Turns.currPlayer.ListOfUnitsResearched.Contains(_unitBeingResearched.Name))
                {
                    t.gameObject.SetActive(true);
                    t.GetComponent<TextMeshProUGUI>().text = LocalizationManager.Translate("txt-turns to research") + _researchTime;
                    // Skips the remaining name checks for this child once its label is set.
                    continue;
                }
                t.gameObject.SetActive(false);
            }

            if (t.name == "Cost")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.Cost.ToString();
            }

            if (t.name == "Upkeep")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.GetUpkeepCost(false).ToString();
            }

            if (t.name == "Soft damage")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.SoftDamage.ToString();
            }

            if (t.name == "Visibility")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.Visibility.ToString();
            }

            if (t.name == "Hard damage")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.HardDamage.ToString();
            }

            if (t.name == "Air damage")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.AirDamage.ToString();
            }

            if (t.name == "Armour")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.Armour.ToString();
            }

            if (t.name == "Fuel")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.MaxAutonomy.ToString();
            }

            if (t.name == "Ammo")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.MaxAmmo.ToString();
            }

            if (t.name == "Range")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.Range.ToString();
            }

            if (t.name == "Movement points")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.MaxMP.ToString();
            }

            if (t.name == "HP")
            {
                t.GetComponentInChildren<TextMeshProUGUI>().text = _unitBeingResearched.MaxHP.ToString();
            }
        }
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        // Unity's overloaded bool check also treats a destroyed tooltip as absent.
        if (_tooltip)
        {
            _tooltip.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Hides the shared tooltip if this object is disabled or destroyed while the pointer is
        // still over it.
        if (_tooltip)
        {
            _tooltip.SetActive(false);
        }
    }
}
