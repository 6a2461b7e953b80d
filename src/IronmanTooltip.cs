/*
 * Shows a hover tooltip that marks, for each ironman condition, whether the current game meets it.
 * When the pointer enters, it asks GameData which conditions fail, paints twelve images with the
 * valid or invalid sprite and color, shows the tooltip and rebuilds its layout at once. While the
 * tooltip is shown, Update turns its pivot toward the cursor's screen quadrant and moves it to the
 * cursor. Pointer exit or disabling this component hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IronmanTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Setup")]
    [SerializeField] private GameObject _tooltip;
    [SerializeField] private RectTransform _canvas_RectTransform;
    [SerializeField] private Sprite _valid_sprite;
    [SerializeField] private Sprite _invalid_sprite;
    [SerializeField] private Color _valid_color;
    [SerializeField] private Color _invalid_color;

    [SerializeField] private Image _fow_image;
    [SerializeField] private Image _zoc_image;
    [SerializeField] private Image _historicalFocus_image;
    [SerializeField] private Image _upkeep_image;
    [SerializeField] private Image _supplies_image;
    [SerializeField] private Image _production_image;
    [SerializeField] private Image _infiniteAmmoFuel_image;
    [SerializeField] private Image _difficulty_image;
    [SerializeField] private Image _mods_image;
    [SerializeField] private Image _officialScenario_image;
    [SerializeField] private Image _weather_image;
    [SerializeField] private Image _scenarioSetup_image;

    /// <summary>
    /// Cached in Awake, so _tooltip must be assigned before this component wakes.
    /// </summary>
    private RectTransform _tooltipRectTransform;

    private void Awake()
    {
        _tooltipRectTransform = _tooltip.GetComponent<RectTransform>();
    }

    private void Update()
    {
        // A hidden tooltip skips all positioning work.
        if (!_tooltip.activeSelf)
        {
            return;
        }

        // The pivot picks which corner sits at the cursor, so the box grows away from the nearer
        // edge: at x=1500 on a 1920-wide screen, pivot x is 1 and the tooltip extends left.
        Vector2 pivot = new Vector2(
            Input.mousePosition.x > Screen.width / 2f ? 1 : 0,
            Input.mousePosition.y > Screen.height / 2f ? 1 : 0
        );

        (_tooltip.transform as RectTransform).pivot = pivot;

        // This is a copy of the anchored position, so a change only applies once written back.
        var pos = _tooltipRectTransform.anchoredPosition;
        if (pos.x + _tooltip.GetComponent<RectTransform>().rect.width > _canvas_RectTransform.rect.width)
        {
            pos.x = (_canvas_RectTransform.rect.width - _tooltip.GetComponent<RectTransform>().rect.width);
            _tooltipRectTransform.anchoredPosition = pos;
        }
        if (pos.x + _tooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
        {
            pos.x = (_canvas_RectTransform.rect.height - _tooltip.GetComponent<RectTransform>().rect.height);
            _tooltipRectTransform.anchoredPosition = pos;
        }

        // This runs after the edge checks, so each frame the final placement follows the cursor.
        _tooltip.transform.position = new Vector2(
            Input.mousePosition.x,
            Input.mousePosition.y
        );
    }

    public void OnPointerEnter(PointerEventData p_eventData)
    {
        // Images are painted before activation, so the first visible frame already shows the
        // current state.
        RefreshValidations();

        _tooltip.SetActive(true);

        // The immediate rebuild sizes the tooltip to its content now, so the rect sizes Update
        // reads are not a frame late.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltipRectTransform);
        Canvas.ForceUpdateCanvases();
    }

    public void OnPointerExit(PointerEventData p_eventData)
    {
        _tooltip.SetActive(false);
    }

    private void RefreshValidations()
    {
        List<InvalidIronManReasons> invalidReasonsSet;
        // Only the out list is used. A reason missing from it marks that image valid.
        GameData.GetInstance().IsIronManModeON(out invalidReasonsSet);

        UpdateImage(_fow_image, !invalidReasonsSet.Contains(InvalidIronManReasons.FOW));
        UpdateImage(_zoc_image, !invalidReasonsSet.Contains(InvalidIronManReasons.ZOC));
        UpdateImage(_upkeep_image, !invalidReasonsSet.Contains(InvalidIronManReasons.UPKEEP));
        UpdateImage(_historicalFocus_image, !invalidReasonsSet.Contains(InvalidIronManReasons.HISTORICAL_FOCUS));
        UpdateImage(_supplies_image, !invalidReasonsSet.Contains(InvalidIronManReasons.REALISTIC_SUPPLIES));
        UpdateImage(_production_image, !invalidReasonsSet.Contains(InvalidIronManReasons.PRODUCTION_TAKES_TIME));
        UpdateImage(_infiniteAmmoFuel_image, !invalidReasonsSet.Contains(InvalidIronManReasons.INFINITE_AMMO_FUEL));
        UpdateImage(_difficulty_image, !invalidReasonsSet.Contains(InvalidIronManReasons.DIFFICULTY));
        UpdateImage(_mods_image, !invalidReasonsSet.Contains(InvalidIronManReasons.MODS));
        UpdateImage(_officialScenario_image, !invalidReasonsSet.Contains(InvalidIronManReasons.OFFICIAL_MAP));
        UpdateImage(_weather_image, !invalidReasonsSet.Contains(InvalidIronManReasons.WEATHER));
        UpdateImage(_scenarioSetup_image, !invalidReasonsSet.Contains(InvalidIronManReasons.SCENARIO_SETUP));
    }

    private void UpdateImage(Image p_image, bool p_isValid)
    {
        // Sprite and color change together, so both pairs of serialized fields need values.
        p_image.sprite = p_isValid ? _valid_sprite : _invalid_sprite;
        p_image.color = p_isValid ? _valid_color : _invalid_color;
    }

    private void OnDisable()
    {
        // This hides the tooltip even when no pointer exit arrives, such as when the panel is
        // closed while hovered.
        _tooltip.SetActive(false);
    }
}
