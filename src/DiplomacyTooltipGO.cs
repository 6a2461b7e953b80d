/*
 * Shows a hover tooltip with a player's diplomatic state. Start gets the tooltip object from the
 * DiplomacyGO singleton, so every instance shares it. Start also gets the tooltip's parent canvas
 * and the Player named like this object's parent. Pointer enter shows the tooltip, clears its
 * three row containers, and fills them with flag-and-name rows for wars, alliances and truces. It
 * then flags a layout rebuild, which LateUpdate performs once. While the tooltip is visible,
 * Update keeps it at the mouse, and pointer exit hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using TMPro;

public class DiplomacyTooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Owned by DiplomacyGO, so entering any instance overwrites the rows another instance built.
    /// </summary>
    private GameObject _tooltip;
    
    private RectTransform _canvas_RectTransform;

    /// <summary>
    /// Looked up by the parent GameObject's name and read by the pointer-enter handler to fill
    /// every row list.
    /// </summary>
    private Player _player;

    /// <summary>
    /// Raised by pointer enter to ask LateUpdate for a forced layout pass.
    /// </summary>
    private bool _rebuildCanvas;
    /// <summary>
    /// Set by the LateUpdate that rebuilt, so the next LateUpdate clears both flags and only one
    /// rebuild happens per pointer enter.
    /// </summary>
    private bool _rebuiltCanvas;

    void Start()
    {
        _tooltip = DiplomacyGO.instance.diplomacyTooltip.gameObject;
        _canvas_RectTransform = _tooltip.transform.parent.gameObject.GetComponent<RectTransform>();

        // The parent object's name is the key for the player lookup.
        GameData.GetInstance().FindPlayerByName(gameObject.transform.parent.gameObject.name, out _player);
    }

    private void Update()
    {
        // Update runs on every instance, but it does work only while the shared tooltip is shown.
        if (!_tooltip.activeSelf)
        {
            return;
        }
        // Each pivot axis flips by screen half. For example, a mouse at (1500, 200) on a 1920x1080
        // screen gives pivot (1, 0), so the tooltip opens leftward and upward from the cursor.
        Vector2 pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1f : 0f, Input.mousePosition.y > Screen.height / 2f ? 1f : 0f);

        (_tooltip.transform as RectTransform).pivot = pivot;
        Vector2 pos = _tooltip.transform.GetComponent<RectTransform>().anchoredPosition;

        // If the tooltip's right edge would pass the canvas width, its anchored x is pulled back
        // so the tooltip ends at the canvas edge.
        if (pos.x + _tooltip.GetComponent<RectTransform>().rect.width > _canvas_RectTransform.rect.width)
        {
            pos.x = _canvas_RectTransform.rect.width - _tooltip.GetComponent<RectTransform>().rect.width;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        if (pos.x + _tooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
        {
            pos.x = _canvas_RectTransform.rect.height - _tooltip.GetComponent<RectTransform>().rect.height;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        // Sets the position to the mouse pixel position, with the pivot chosen above deciding
        // which corner sits under the cursor.
        _tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    private void LateUpdate()
    {
        // Second LateUpdate after a request, so both flags reset.
        if (_rebuiltCanvas)
        {
            _rebuildCanvas = false;
            _rebuiltCanvas = false;
        }
        if (_rebuildCanvas)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltip.GetComponent<RectTransform>());
            _rebuiltCanvas = true;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Shown first; the rows below are then rebuilt from scratch on every entry.
        _tooltip.SetActive(true);
        DiplomacyGO.instance.tooltip_country_text.text = StaticClass.GetLocalizedCountry(_player.Country).Replace(".", "");
        // With includeInactive true, GetComponentsInChildren also returns the parent itself and
        // hidden rows. The parent is skipped, so only the old rows are destroyed.
        foreach (Transform child in DiplomacyGO.instance.tooltip_atWar_parent.GetComponentsInChildren<Transform>(true))
        {
            if (child != DiplomacyGO.instance.tooltip_atWar_parent)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
        foreach (Transform child in DiplomacyGO.instance.tooltip_alliances_parent.GetComponentsInChildren<Transform>(true))
        {
            if (child != DiplomacyGO.instance.tooltip_alliances_parent)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
        foreach (Transform child in DiplomacyGO.instance.tooltip_truces_parent.GetComponentsInChildren<Transform>(true))
        {
            if (child != DiplomacyGO.instance.tooltip_truces_parent)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
        // Names that FindPlayerByName cannot resolve produce no row.
        foreach (string playerName in _player.PlayersAtWar)
        {
            
            if (GameData.GetInstance().FindPlayerByName(playerName, out Player player))
            {
                GameObject country = GameObject.Instantiate(DiplomacyGO.instance.tooltipCountryPrefab, DiplomacyGO.instance.tooltip_atWar_parent);
                
                country.transform.GetComponentInChildren<Image>().sprite = StaticClass.GetFlagSprite(player.Country);
                country.transform.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(player.Country).Replace(".", "");
                country.SetActive(true);
            }
        }
        // Entries equal to the player's own name are skipped.
        foreach (string playerName in _player.AlliedPlayers)
        {
            if (playerName != _player.Name)
            {
                if (GameData.GetInstance().FindPlayerByName(playerName, out Player player))
                {
                    GameObject country = GameObject.Instantiate(DiplomacyGO.instance.tooltipCountryPrefab, DiplomacyGO.instance.tooltip_alliances_parent);
                    
                    country.transform.GetComponentInChildren<Image>().sprite = StaticClass.GetFlagSprite(player.Country);
                    country.transform.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(player.Country).Replace(".", "");
                    country.SetActive(true);
                }
            }
        }
        // Each truce value is appended to the country name. A value of 3 gives "Name : 3 " plus
        // the translated "txt-turns" text.
        foreach (KeyValuePair<string, int> truces in _player.Truces)
        {
            if (truces.Key != _player.Name)
            {
                if (GameData.GetInstance().FindPlayerByName(truces.Key, out Player player))
                {
                    GameObject country = GameObject.Instantiate(DiplomacyGO.instance.tooltipCountryPrefab, DiplomacyGO.instance.tooltip_truces_parent);
                    
                    country.transform.GetComponentInChildren<Image>().sprite = StaticClass.GetFlagSprite(player.Country);
                    country.transform.GetComponentInChildren<TextMeshProUGUI>().text = StaticClass.GetLocalizedCountry(player.Country).Replace(".", "") + " : " + truces.Value + " " + LocalizationManager.Translate("txt-turns");
                    country.SetActive(true);
                }
            }
        }
        // Lets LateUpdate size the tooltip around the newly added rows.
        _rebuildCanvas = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Only hides the tooltip; the rows stay until the next pointer enter clears them.
        _tooltip.SetActive(false);
    }
}
