/*
 * Fills one policy slot with its translated name and sprite, and marks it by color and
 * clickability according to the current player's state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PolicySlotGO : MonoBehaviour
{
    public TextMeshProUGUI policyName_text;
    public Image representation_image;
    public Button button;
    public Policy policy;
    [SerializeField]
    Color _active_color;
    [SerializeField]
    Color _tooExpensive_color;
    /// <summary>
    /// The policy field must be assigned first; when neither branch matches, the prefab's color and
    /// interactivity stay as they are.
    /// </summary>
    public void SetUpPolicySlot()
    {
        policyName_text.text = LocalizationManager.Translate("polname-" + policy.Name);
        representation_image.sprite = Resources.Load<Sprite>("UI/Policies/" + policy.Name);
        if (Turns.currPlayer.HasActivePolicy(policy.Type))
        {
            representation_image.color = _active_color;
            // Active slots stay clickable so the policy can be removed.
            button.interactable = true;
        }
        else if (policy.HighCommandPointsCost > Turns.currPlayer.HighCommandPoints)
        {
            representation_image.color = _tooExpensive_color;
            button.interactable = false;
        }
    }
}
