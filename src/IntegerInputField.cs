/*
 * Restricts a TextMeshPro input field on the same GameObject to integer entry. It hooks the
 * field's per-character validation in Start and unhooks it in OnDestroy.
 */
using UnityEngine;
using TMPro;

public class IntegerInputField : MonoBehaviour
{
    private TMP_InputField _inputField;
    private void Start()
    {
        _inputField = GetComponent<TMP_InputField>();
        _inputField.onValidateInput += ValidateIntegerInput;
    }

    private char ValidateIntegerInput(string text, int charIndex, char addedChar)
    {
        // Digits are accepted at any position, but a minus sign only when inserted at index 0.
        // Returning '\0' makes the field drop the typed character.
        if (char.IsDigit(addedChar) || (addedChar == '-' && charIndex == 0))
        {
            return addedChar;
        }

        return '\0';
    }

    private void OnDestroy()
    {
        if (_inputField != null)
        {
            _inputField.onValidateInput -= ValidateIntegerInput;
        }
    }
}
