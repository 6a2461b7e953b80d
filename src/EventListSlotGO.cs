/*
 * Holds references to one event row's name label, warning icon, and select, clone and delete
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EventListSlotGO : MonoBehaviour
{
    public TextMeshProUGUI eventName_text;
    public Image warning_image;
    public Button select_button;
    public Button clone_button;
    public Button delete_button;
}
