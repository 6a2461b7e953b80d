// Stand-in for the FlexibleColorPicker engine asset: the chosen colour, kept.
using UnityEngine;

public class FlexibleColorPicker : MonoBehaviour
{
    public Color color { get; set; } = Color.white;

    public void SetColor(Color color) { this.color = color; }
}
