/*
 * Shows one unit in a research list. Setup stores the Unit and fills its name, background and
 * sprite. The public slider, progress text and button are left for other code to drive.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResearchUnitSlot : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI unitName_text = null;
    public TextMeshProUGUI progress_text = null;
    public Button button = null;
    public Slider progress_slider = null;
    [SerializeField]
    private Image unitBackground_image = null;
    [SerializeField]
    private Image unitRepresentation_image = null;
    public Unit unit;

    public void Setup(Unit p_unit)
    {
        unit = p_unit;
        unitName_text.text = unit.Name;
        unitBackground_image.sprite = StaticClass.GetUnitBackground(unit, null);
        unitRepresentation_image.sprite = StaticClass.GetUnitSprite(unit);

        // The progress label is white when the slider is at or below 0.45 and black above it. This
        // check runs only here, using the slider value at Setup time.
        if (progress_slider.value <= 0.45f)
        {
            progress_text.color = Color.white;
        }
        else
        {
            progress_text.color = Color.black;
        }
    }
}
