/*
 * Holds a label and a button for a list slot, which other code fills and wires.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SimpleSlotUI : MonoBehaviour
{
    public TextMeshProUGUI textComponent = null;
    public Button button = null;
}
