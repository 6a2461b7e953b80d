/*
 * Shows a tooltip panel of the selected hero's bonuses while the pointer is over this object, and
 * moves the panel with the mouse each frame while it is visible. The hero comes from the static
 * selectedHero, which is set from outside; while it is null, hovering shows nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HeroBonusesGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject HeroBonuses_Panel;
    public GameObject HeroBonus_Text;
    public RectTransform canvas_RectTransform;
    /// <summary>
    /// Shared by every instance. The texts are filled only on pointer enter, so a change takes
    /// effect at the next hover, not on a panel that is already open.
    /// </summary>
    public static Hero selectedHero;

    public GameObject softDamageHero_Text;
    public GameObject hardDamageHero_Text;
    public GameObject airDamageHero_Text;
    public GameObject MPHero_Text;
    public GameObject visibilityHero_Text;

    void Update()
    {
        if (!HeroBonuses_Panel.activeSelf)
        {
            return;
        }

        // Picks the pivot by screen quadrant so the panel grows away from the nearer edges. With
        // the mouse in the right half, pivot x is 1 and the panel extends to the left of the
        // cursor.
        var pivotPosition = new Vector2(
            Input.mousePosition.x > Screen.width / 2f ? 1f : 0f,
            Input.mousePosition.y > Screen.height / 2f ? 1f : 0f);

        (HeroBonuses_Panel.transform as RectTransform).pivot = pivotPosition;

        Vector2 anchoredPosition = HeroBonuses_Panel.GetComponent<RectTransform>().anchoredPosition;
        // Pulls the panel back when its right edge would pass the canvas width.
        if (anchoredPosition.x + HeroBonuses_Panel.GetComponent<RectTransform>().rect.width > canvas_RectTransform.rect.width)
        {
            anchoredPosition.x = canvas_RectTransform.rect.width - HeroBonuses_Panel.GetComponent<RectTransform>().rect.width;
            HeroBonuses_Panel.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }
        if (anchoredPosition.x + HeroBonuses_Panel.GetComponent<RectTransform>().rect.height > canvas_RectTransform.rect.height)
        {
            anchoredPosition.x = canvas_RectTransform.rect.height - HeroBonuses_Panel.GetComponent<RectTransform>().rect.height;
            HeroBonuses_Panel.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        }

        // Finally places the panel's pivot at the mouse position in screen space.
        HeroBonuses_Panel.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (selectedHero == null)
        {
            return;
        }
        HeroBonuses_Panel.SetActive(true);

        softDamageHero_Text.GetComponentInChildren<UnityEngine.UI.Text>().text = "+" + selectedHero.SoftDamageBonus;
        hardDamageHero_Text.GetComponentInChildren<UnityEngine.UI.Text>().text = "+" + selectedHero.HardDamageBonus;
        airDamageHero_Text.GetComponentInChildren<UnityEngine.UI.Text>().text = "+" + selectedHero.AirDamageBonus;
        MPHero_Text.GetComponentInChildren<UnityEngine.UI.Text>().text = "+" + selectedHero.MPBonus;
        visibilityHero_Text.GetComponentInChildren<UnityEngine.UI.Text>().text = "+" + selectedHero.VisibilityBonus;


        // A row is shown only when its bonus is above 0, so zero or negative bonuses stay hidden
        // even though their text was filled.
        if (selectedHero.SoftDamageBonus > 0)
            softDamageHero_Text.SetActive(true);
        else
            softDamageHero_Text.SetActive(false);

        if (selectedHero.HardDamageBonus > 0)
            hardDamageHero_Text.SetActive(true);
        else
            hardDamageHero_Text.SetActive(false);

        if (selectedHero.AirDamageBonus > 0)
            airDamageHero_Text.SetActive(true);
        else
            airDamageHero_Text.SetActive(false);

        if (selectedHero.MPBonus > 0)
            MPHero_Text.SetActive(true);
        else
            MPHero_Text.SetActive(false);

        if (selectedHero.VisibilityBonus > 0)
            visibilityHero_Text.SetActive(true);
        else
            visibilityHero_Text.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HeroBonuses_Panel.SetActive(false);
    }
}
