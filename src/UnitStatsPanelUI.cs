/*
 * Detailed stats panel for one unit. Open activates the panel and fills the flag, name, XP, rank
 * and per-category kill counts. It rebuilds the history list from the unit's StuffThatHappened
 * entries and shows the attached hero's name and portrait, or hides the portrait when there is no
 * hero. Everything is read from the UnitGO's Unit on each call, and no state is kept between
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UnitStatsPanelUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private Image _flagImage = null;
    [SerializeField]
    private TextMeshProUGUI _historyElement_prefab = null;
    [SerializeField]
    private TextMeshProUGUI _unitName_text = null;
    [SerializeField]
    private Transform _history_parent = null;
    [SerializeField]
    private TextMeshProUGUI _XP_text = null;
    [SerializeField]
    private TextMeshProUGUI _level_text = null;
    [SerializeField]
    private TextMeshProUGUI _infantryKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _tankKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _AAKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _ATKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _ArtilleryKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _fighterKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _lightBombersKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _heavyBombersKills_text = null;
    [SerializeField]
    private TextMeshProUGUI _shipKills_text = null;

    [Header("Hero")]
    [SerializeField]
    private TextMeshProUGUI _heroName_text = null;
    [SerializeField]
    private Image _hero_image = null;

    public void Open(UnitGO p_unitGO)
    {
        gameObject.SetActive(true);
        Unit p_unit = p_unitGO.unit;

        _flagImage.sprite = StaticClass.GetFlagSprite(p_unit.OwnerPlayer.Country);

        _unitName_text.text = p_unit.Name;
        // The localized label is followed directly by the number, so any spacing must come from
        // the translation.
        _XP_text.text = LocalizationManager.Translate("history-xp") + p_unit.XP.ToString();
        _level_text.text = LocalizationManager.Translate("history-rank") + p_unit.Lvl.ToString();

        _infantryKills_text.text = p_unit.InfantryKill.ToString();
        _tankKills_text.text = p_unit.TankKill.ToString();
        _AAKills_text.text = p_unit.AAKill.ToString();
        _ArtilleryKills_text.text = p_unit.ArtilleryKill.ToString();
        _ATKills_text.text = p_unit.AntitankKill.ToString();
        _fighterKills_text.text = p_unit.FighterKill.ToString();
        _lightBombersKills_text.text = p_unit.CASKill.ToString();
        _heavyBombersKills_text.text = p_unit.HeavyBomberKill.ToString();
        _shipKills_text.text = p_unit.BoatKill.ToString();

        // GetComponentsInChildren includes the parent's own Transform, and with true also inactive
        // children, so the parent is skipped and every earlier entry is destroyed. Destroy is
        // deferred to the end of the frame, so old entries still exist while the new ones are
        // added.
        foreach (Transform child in _history_parent.GetComponentsInChildren<Transform>(true))
        {
            if (child != _history_parent)
                Destroy(child.gameObject);
        }

        // One prefab instance is created per history string, in list order. Its scale is reset to
        // 1 after parenting, and layout is forced after each so sizes reflect the new entries
        // immediately.
        foreach (string stuffThatHappened in p_unit.StuffThatHappened)
        {
            TextMeshProUGUI newHistoryElement = Instantiate(_historyElement_prefab, _history_parent);
            newHistoryElement.text = stuffThatHappened;
            newHistoryElement.transform.localScale = new Vector3(1f, 1f, 1f);
            newHistoryElement.GetComponent<RectTransform>().ForceUpdateRectTransforms();
            Canvas.ForceUpdateCanvases();
        }
        _history_parent.GetComponent<RectTransform>().ForceUpdateRectTransforms();
        Canvas.ForceUpdateCanvases();

        if (p_unit.Hero != null)
        {

            _heroName_text.text = p_unit.Hero.Name;
            // The portrait becomes visible at 0.8 alpha. The no-hero branch hides it with alpha 0
            // rather than disabling the image.
            _hero_image.color = new Color(1f, 1f, 1f, 0.8f);
            Sprite heroIconSprite;
            // The portrait lookup falls back in three steps. It tries a country image named after
            // the hero, then StaticClass.GetHeroIconSprite, then a generic image. The folder is
            // Air for Type "Plane", Boat for FilterType "FilterBoat", and otherwise Ground.
            if (p_unit.Type == "Plane")
                heroIconSprite = Resources.Load<Sprite>("Heroes/" + p_unit.OwnerPlayer.Country + "/Air/" + p_unit.Hero.Name);
            else if (p_unit.FilterType == "FilterBoat")
                heroIconSprite = Resources.Load<Sprite>("Heroes/" + p_unit.OwnerPlayer.Country + "/Boat/" + p_unit.Hero.Name);
            else
                heroIconSprite = Resources.Load<Sprite>("Heroes/" + p_unit.OwnerPlayer.Country + "/Ground/" + p_unit.Hero.Name);
            if (!heroIconSprite)
                heroIconSprite = StaticClass.GetHeroIconSprite(p_unit);
            if (!heroIconSprite)
            {
                if (p_unit.Type == "Plane")
                    heroIconSprite = Resources.Load<Sprite>("Heroes/Generic/Air/Air generic");
                else if (p_unit.FilterType == "FilterBoat")
                    heroIconSprite = Resources.Load<Sprite>("Heroes/Generic/Boat/Boat generic");
                else
                    heroIconSprite = Resources.Load<Sprite>("Heroes/Generic/Ground/Ground generic");
            }
            _hero_image.sprite = heroIconSprite;
            // If every fallback fails, the image keeps a null sprite and an error is logged.
            if (!heroIconSprite)
            {
                Debug.LogError("MISSING HERO IMAGE");
            }
        }
        else
        {
            _heroName_text.text = string.Empty;
            _hero_image.color = new Color(1f, 1f, 1f, 0f);
        }
    }
}
