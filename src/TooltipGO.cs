/*
 * Shows a shared tooltip object while the pointer rests on this UI element and keeps it beside the
 * cursor. Start takes the tooltip from the manager of the active scene, chosen by scene name.
 * OnPointerEnter fills in the text and arms a hover timer, which Update advances until the tooltip
 * appears, while Update also moves it each frame. OnPointerExit and OnDisable hide the tooltip and
 * reset the timer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class TooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Setup")]
    public bool ForceShowTooltip;

    public string localizationKey;

    [HideInInspector]
    public string forcedText;

    RectTransform _canvas_RectTransform;
    RectTransform _tooltipRectTransform;
    GameObject _tooltip;
    TextMeshProUGUI _tooltip_text;

    float _timeAboveTooltip;
    bool _mouseOverTooltip;

    /// <summary>
    /// Any scene other than "Game" or "MainMenu" uses the map editor's tooltip. The canvas rect is
    /// read from the tooltip's direct parent.
    /// </summary>
    void Start()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            _tooltip = UIManager.instance.tooltip;
        }
        else if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            _tooltip = MainMenu.instance.tooltip;
        }
        else
        {
            _tooltip = MapEditorGO.instance.tooltip;
        }

        if (_tooltip)
        {
            _tooltip_text = _tooltip.GetComponentInChildren<TextMeshProUGUI>();
            _tooltipRectTransform = _tooltip.GetComponent<RectTransform>();

            _canvas_RectTransform = _tooltip.transform.parent.gameObject.GetComponent<RectTransform>();
        }
    }

    void Update()
    {
        if (_mouseOverTooltip)
        {
            _timeAboveTooltip += Time.deltaTime;
            // The tooltip appears after 0.75 seconds of hovering, or on the first frame when
            // ForceShowTooltip is set.
            if (_timeAboveTooltip >= 0.75f || ForceShowTooltip)
            {
                _tooltip.SetActive(true);
            }
        }
        else
        {
            // When the element is not hovered and the tooltip is hidden, positioning is skipped.
            if (_tooltip.activeSelf == false)
            {
                _mouseOverTooltip = false;
                _timeAboveTooltip = 0;
                return;
            }
        }

        // The pivot turns toward the screen centre, so the tooltip opens away from the nearest
        // edges. For example, a cursor on the right half gives pivot x 1, and the box extends to
        // the left.
        Vector2 pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1 : 0, Input.mousePosition.y > Screen.height / 2f ? 1 : 0);
        (_tooltip.transform as RectTransform).pivot = pivot;

        Vector2 localCursor = _tooltipRectTransform.anchoredPosition;
        // This check uses the anchored position left from the previous frame, before the line at
        // the end of Update moves the tooltip to the cursor. With a canvas width of 1920, a
        // tooltip width of 400 and an x of 1700, x is clamped to 1520.
        if (localCursor.x + _tooltipRectTransform.rect.width > _canvas_RectTransform.rect.width)
        {
            localCursor.x = _canvas_RectTransform.rect.width - _tooltipRectTransform.rect.width;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = localCursor;
        }
        if (localCursor.y + _tooltipRectTransform.rect.height > _canvas_RectTransform.rect.height)
        {
            localCursor.y = _canvas_RectTransform.rect.height - _tooltipRectTransform.rect.height;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = localCursor;
        }

        _tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    /// <summary>
    /// An early return leaves the timer unarmed, so nothing is shown.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // CHECK USER PREFERENCE
        if (!PlayerSettings.GetInstance().ShowTooltips && !ForceShowTooltip)
        {
            return;
        }
        // make sure the tooltip is suppose to be shown
        if (!gameObject.activeSelf)
        {
            return;
        }
        // is the button a button and is it interactable?
        if (gameObject.TryGetComponent<Button>(out Button button))
        {
            if (!button.interactable)
            {
                return;
            }
        }

        string tooltipText;
        // forcedText takes priority over the localization key whenever it holds non-whitespace
        // text.
        if (!string.IsNullOrWhiteSpace(forcedText))
        {
            tooltipText = forcedText;
        }
        else
        {
            tooltipText = LocalizationManager.Translate(localizationKey);
        }
        if (tooltipText.Contains("~~"))
        {
            tooltipText = tooltipText.Replace("~~", "\n");
        }
        tooltipText = GetDynamicText(tooltipText);

        _tooltip_text.text = tooltipText;
        _mouseOverTooltip = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _mouseOverTooltip = false;
        _tooltip.SetActive(false);
        _timeAboveTooltip = 0;
    }

    /// <summary>
    /// The null check covers an element disabled before Start has assigned the tooltip.
    /// </summary>
    void OnDisable()
    {
        if (_tooltip == null)
        {
            return;
        }
        _mouseOverTooltip = false;
        _tooltip.SetActive(false);
        _timeAboveTooltip = 0;
    }

    /// <summary>
    /// Only the "txt-game speed" key is rebuilt, using the map's days per turn. Even a forced text
    /// is discarded in that case.
    /// </summary>
    string GetDynamicText(string p_originalText)
    {
        // GAME SPEED
        if (localizationKey == "txt-game speed")
        {
            return LocalizationManager.Translate(localizationKey) + ": " + GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn.ToString() + " " + LocalizationManager.Translate("txt-days per turn");
        }

        return p_originalText;
    }
}
