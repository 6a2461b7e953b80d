/*
 * Fills and positions the money tooltip that UIManager holds while the pointer is over this
 * element. On enter it recalculates the current player's income, writes base income, the no-war
 * penalty, destroyed-tile loss, total upkeep and final income, and sums unit upkeep per filter
 * type into ten labels. Update then keeps the tooltip at the mouse with a pivot that depends on
 * the screen quadrant, and pointer exit or disabling hides it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using TMPro;
using UnityEngine.EventSystems;

public class MoneyTooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[Header("Setup")]
	[SerializeField]
	private GameObject upkeepPart = null;

	[SerializeField]
	private TextMeshProUGUI baseIncome_text = null;

	[SerializeField]
	private TextMeshProUGUI noWar_text = null;

	[SerializeField]
	private TextMeshProUGUI destroyedCost_text = null;

	[SerializeField]
	private TextMeshProUGUI upkeepCost_text = null;

	[SerializeField]
	private TextMeshProUGUI finalIncomeValue_text = null;

	[SerializeField]
	private TextMeshProUGUI infantryUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI antitankUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI antiairUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI artilleryUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI tanksUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI fightersUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI CASbombersUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI heavyBombersUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI shipsUpkeep_text = null;

	[SerializeField]
	private TextMeshProUGUI buildingsUpkeep_text = null;

	/// <summary>
	/// The tooltip object comes from UIManager in Start, so Start must run before any pointer event
	/// here.
	/// </summary>
	private GameObject _tooltip;

	/// <summary>
	/// The tooltip's parent, used as the bounds when clamping.
	/// </summary>
	private RectTransform _canvas_RectTransform;

	private void Start()
	{
		_tooltip = UIManager.instance.money_tooltip;
		_canvas_RectTransform = _tooltip.transform.parent.gameObject.GetComponent<RectTransform>();
	}

	private void Update()
	{
		if (!_tooltip.activeSelf)
		{
			return;
		}
		// The pivot flips toward the screen centre so the box grows away from the nearest edge:
		// mouse at x 1500 on a 1920-wide screen gives pivot x 1, and the box extends left.
		Vector2 pivot = new Vector2((Input.mousePosition.x > (float)Screen.width / 2f) ? 1f : 0f, (Input.mousePosition.y > (float)Screen.height / 2f) ? 1f : 0f);
		(_tooltip.transform as RectTransform).pivot = pivot;
		Vector2 anchoredPosition = _tooltip.transform.GetComponent<RectTransform>().anchoredPosition;
		// Pulls the tooltip back when its anchored x plus its width passes the parent's width.
		if (anchoredPosition.x + _tooltip.GetComponent<RectTransform>().rect.width > _canvas_RectTransform.rect.width)
		{
			anchoredPosition.x = _canvas_RectTransform.rect.width - _tooltip.GetComponent<RectTransform>().rect.width;
			_tooltip.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
		}
		if (anchoredPosition.x + _tooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
		{
			anchoredPosition.x = _canvas_RectTransform.rect.height - _tooltip.GetComponent<RectTransform>().rect.height;
			_tooltip.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
		}
		_tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Upkeep rows are shown only when the Upkeep setting is on.
		upkeepPart.SetActive(PlayerSettings.GetInstance().Upkeep);
		upkeepCost_text.gameObject.SetActive(PlayerSettings.GetInstance().Upkeep);
		bool isAIOnly = MapGO.IsAIOnly;
		bool isComputer = Turns.currPlayer.IsComputer;
		bool isAtWar = Turns.currPlayer.PlayersAtWar.Count > 0;
		// Hidden on an AI player's turn unless the whole game is AI-only.
		_tooltip.SetActive(!isComputer || isAIOnly);
		// Recalculated first so every figure below reflects the current state.
		Turns.currPlayer.CalculateTurnIncome();
		// A plus sign is added only for positive values; zero and negatives print as they are.
		if (Turns.currPlayer.baseIncome > 0)
		{
			baseIncome_text.text = LocalizationManager.Translate("txt-base income") + "+" + Turns.currPlayer.baseIncome;
		}
		else
		{
			baseIncome_text.text = LocalizationManager.Translate("txt-base income") + Turns.currPlayer.baseIncome;
		}
		noWar_text.gameObject.SetActive(!isAtWar);
		if (!isAtWar)
		{
			// With no war the line shows minus half the base income, e.g. base 100 shows -50.
			noWar_text.text = LocalizationManager.Translate("txt-no war income penalty") + " " + (-Turns.currPlayer.baseIncome / 2);
		}
		// Shown only when the loss is nonzero, and the value is negated for display.
		destroyedCost_text.gameObject.SetActive(Turns.currPlayer.tilesDestroyedIncomeLoss != 0);
		destroyedCost_text.text = LocalizationManager.Translate("txt-destroyed tiles") + Turns.currPlayer.tilesDestroyedIncomeLoss * -1;
		upkeepCost_text.text = LocalizationManager.Translate("txt-units upkeep") + Turns.currPlayer.upkeepCost * -1;
		// All ten displayed keys start at zero so each lookup below succeeds even with no unit of
		// that type; any other filter type is summed but never shown.
		Dictionary<string, int> dictionary = new Dictionary<string, int>
		{
			{ "FilterInfantry", 0 },
			{ "FilterAntitank", 0 },
			{ "FilterAA", 0 },
			{ "FilterArtillery", 0 },
			{ "FilterTank", 0 },
			{ "FilterFighter", 0 },
			{ "FilterCAS", 0 },
			{ "FilterBomber", 0 },
			{ "FilterBoat", 0 },
			{ "FilterBuilding", 0 }
		};
		foreach (Unit unit in Turns.currPlayer.ListOfUnits)
		{
			if (!dictionary.ContainsKey(unit.FilterType))
			{
				dictionary.Add(unit.FilterType, unit.GetUpkeepCost(true));
			}
			else
			{
				dictionary[unit.FilterType] += unit.GetUpkeepCost(true);
			}
		}
		if (Turns.currPlayer.turnIncome > 0)
		{
			finalIncomeValue_text.text = LocalizationManager.Translate("txt-current income") + "+" + Turns.currPlayer.turnIncome;
		}
		else
		{
			finalIncomeValue_text.text = LocalizationManager.Translate("txt-current income") + Turns.currPlayer.turnIncome;
		}
		// Keys are copied to a list so values can be reassigned in the loop. Sums are negated as
		// costs, and for the Neutral faction divided by 3, e.g. 30 becomes -10.
		foreach (string item in dictionary.Keys.ToList())
		{
			dictionary[item] *= -1;
			if (Turns.currPlayer.Faction == "Neutral")
			{
				dictionary[item] /= 3;
			}
		}
		infantryUpkeep_text.text = dictionary["FilterInfantry"].ToString();
		antitankUpkeep_text.text = dictionary["FilterAntitank"].ToString();
		antiairUpkeep_text.text = dictionary["FilterAA"].ToString();
		artilleryUpkeep_text.text = dictionary["FilterArtillery"].ToString();
		tanksUpkeep_text.text = dictionary["FilterTank"].ToString();
		fightersUpkeep_text.text = dictionary["FilterFighter"].ToString();
		CASbombersUpkeep_text.text = dictionary["FilterCAS"].ToString();
		heavyBombersUpkeep_text.text = dictionary["FilterBomber"].ToString();
		shipsUpkeep_text.text = dictionary["FilterBoat"].ToString();
		buildingsUpkeep_text.text = dictionary["FilterBuilding"].ToString();
		// Forces layout now so the tooltip's size is current when Update clamps it.
		_tooltip.GetComponent<RectTransform>().ForceUpdateRectTransforms();
		Canvas.ForceUpdateCanvases();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Unity's bool conversion is false for a destroyed object, so an exit after the tooltip is
		// gone does nothing.
		if ((bool)_tooltip)
		{
			_tooltip.SetActive(false);
		}
	}

	private void OnDisable()
	{
		// Hides the tooltip when this element is disabled while hovered, since no exit event would
		// follow.
		if ((bool)_tooltip)
		{
			_tooltip.SetActive(false);
		}
	}
}
