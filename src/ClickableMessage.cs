/*
 * Turns plain web addresses in the attached TextMeshPro text into styled, clickable links and
 * opens the one that is clicked. Start calls FormatLink once, which wraps each address in a link
 * tag whose ID is the address itself. OnPointerClick later finds the link under the cursor and
 * passes that ID to the system URL opener.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

public class ClickableMessage : MonoBehaviour, IPointerClickHandler
{
    #region VARIABLES AND PROPERTIES

    [SerializeField] private TextMeshProUGUI _text = default;
    private string _linkColorHex = "#0096FF";

    #endregion

    #region PUBLIC METHODS
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // A null camera matches a screen-space overlay canvas, and -1 means the cursor is over
            // no link.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(_text, Input.mousePosition, null);
            if (linkIndex > -1)
            {
                TMP_LinkInfo linkInfo = _text.textInfo.linkInfo[linkIndex];
                string linkID = linkInfo.GetLinkID();
                Application.OpenURL(linkID);
            }
        }
    }

    #endregion

    #region OVERRIDE METHODS

    void Start()
    {
        FormatLink();

    }

    #endregion

    #region PRIVATE METHODS

    void FormatLink()
    {
        if (ContainsLink(_text.text) == false)
        {
            return;
        }

        string linkStyle = "<color=" + _linkColorHex + "><u><b>{0}</b></u></color>";
        string formattedMessage = Regex.Replace(_text.text, @"(https?://\S+)", match =>
        {
            string link = match.Groups[0].Value;
            // The whole regex match serves as both the link ID and the underlined bold visible
            // text.
            return "<link=" + link + ">" + string.Format(linkStyle, link) + "</link>";
        });
        _text.text = formattedMessage;
    }

    bool ContainsLink(string p_message)
    {
        return p_message.Contains("http://") || p_message.Contains("https://");
    }

    #endregion
}
