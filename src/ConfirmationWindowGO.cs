/*
 * Holds references to a confirmation dialog's text and yes/no buttons for other code to fill.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ConfirmationWindowGO : MonoBehaviour
{
    [Header("Setup")]
    public TextMeshProUGUI description_text;
    public Button yes_button;
    public Button no_button;
}
