/*
 * Flips a TMP input field between masked Password and plain Standard content types. Each flip sets
 * the matching visibility sprite on an icon image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PasswordInputfieldUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField]
    private TMP_InputField _inputfield = null;
    [SerializeField]
    private Image _visibility_image = null;
    [SerializeField]
    private Sprite _visible_sprite = null;
    [SerializeField]
    private Sprite _hidden_sprite = null;
    public void ChangePasswordVisibility()
    {
        if (_inputfield.contentType == TMP_InputField.ContentType.Password)
        {
            _inputfield.contentType = TMP_InputField.ContentType.Standard;
            _visibility_image.sprite = _visible_sprite;
        }
        else
        {
            _inputfield.contentType = TMP_InputField.ContentType.Password;
            _visibility_image.sprite = _hidden_sprite;
        }

        // Emptying and then restoring the same text makes the field redisplay its value under the
        // new content type. Characters therefore switch between masked and visible at once.
        string storedInputfieldValue = _inputfield.text;
        _inputfield.text = string.Empty;
        _inputfield.text = storedInputfieldValue;
    }
}
