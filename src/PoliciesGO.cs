/*
 * Builds and drives the policy selection panel: each time it is enabled it destroys the old policy
 * slots, creates one slot per policy under the category whose name matches the policy's category,
 * and shows the current player's HQ points. Clicking a slot either adopts the policy by spending
 * HQ points or asks for confirmation and then removes it. After either change the slots are
 * rebuilt. The panel is a single instance exposed through a static field, which the slot tooltips
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PoliciesGO : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can only rely on it from Start onward.
    /// </summary>
    public static PoliciesGO instance;
    public TextMeshProUGUI highCommandPoints_text;
    public PolicySlotGO policiesGO_prefab;
    public Transform policiesSlots_parent;
    public List<Transform> categories;
    public GameObject tooltip;
    /// <summary>
    /// Holds the policy awaiting removal between the confirmation prompt and its callback.
    /// </summary>
    Policy _confirmationPolicy;
    void Awake()
    {
        instance = this;
        // Categories are matched by GameObject name; Economy shows if either Manpower or TechTree
        // is on, and categories with any other name keep their editor state.
        foreach (Transform category in categories)
        {
            if (category.name == "Conscription")
            {
                category.gameObject.SetActive(PlayerSettings.GetInstance().Manpower);
            }
            else if (category.name == "Economy")
            {
                category.gameObject.SetActive(PlayerSettings.GetInstance().Manpower || PlayerSettings.GetInstance().TechTree);
            }
            else if (category.name == "Occupation")
            {
                category.gameObject.SetActive(PlayerSettings.GetInstance().Partisans);
            }
        }
    }
    void OnEnable()
    {
        RefreshPolicies();
        RefreshHighCommandpoints();
        UIManager.instance.HandleMenuStacking(gameObject);
    }
    public void ManagePoliciesPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The checks run in order; on a computer player's turn, outside AI-only games, a closed
        // panel stays closed without a message, while an open one can still close.
        if (!PlayerSettings.GetInstance().Policies)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-disabled policies"), 2f);
        }
        else if (StaticClass.IsRealtimeMultiplayer() && Turns.currPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-not your turn"), 2f);
        }
        else if (!gameObject.activeSelf && Turns.currPlayer.IsComputer && !MapGO.IsAIOnly)
        {
        }
        else
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
    }
    public void OpenPoliciesPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The campaign check only runs while the panel is closed, so a panel that is already open
        // stays open.
        if (Turns.currPlayer.IsComputer && !MapGO.IsAIOnly)
        {
        }
        else if (GameData.GetInstance().map.IsCampaign && !gameObject.activeSelf)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-not available in campaign"), 2f);
        }
        else if (!PlayerSettings.GetInstance().Policies)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-disabled policies"), 2f);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
    public void ClosePoliciesPanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        gameObject.SetActive(false);
    }
    void RefreshPolicies()
    {
        // A policy gets a slot only when its category text equals a category Transform's name, and
        // the slot goes under that category's "Container" child.
        var policies = Policies.GetAllPolicies();
        DeleteAllPoliciesSlots();
        foreach (Transform category in categories)
        {
            foreach (Policy policy in policies)
            {
                if (policy.Category.ToString() == category.name)
                {
                    if (policy.Type == Policies.Type.Winter_soldiers)
                    {
                        if (Turns.currPlayer.Country == "Finland" || Turns.currPlayer.Country == "Sweden" || Turns.currPlayer.Country == "Norway")
                        {
                            // This writes to the policy object itself, so the zero cost is also
                            // what the slot and tooltip show.
                            policy.HighCommandPointsCost = 0;
                        }
                    }
                    var policiesGO_instance = Instantiate(policiesGO_prefab, category.transform.Find("Container"));
                    policiesGO_instance.policy = policy;
                    policiesGO_instance.name = policy.Name;
                    // The lambda captures this iteration's slot, so each button reports its own
                    // slot.
                    policiesGO_instance.button.onClick.AddListener(() => { ClickOnPolicy(policiesGO_instance); });
                    policiesGO_instance.SetUpPolicySlot();
                }
            }
        }
        // Forces an immediate layout pass so the new slots are sized and placed in this frame.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(policiesSlots_parent.GetComponent<RectTransform>());
        RefreshHighCommandpoints();
    }
    public void ClickOnPolicy(PolicySlotGO policySlotGO)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (Turns.currPlayer.HasActivePolicy(policySlotGO.policy.Type))
        {
            _confirmationPolicy = policySlotGO.policy;
            StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-confirmation remove policy") + policySlotGO.policy.Name + " ?", OnConfirmCancelPolicy);
        }
        else if (policySlotGO.policy.HighCommandPointsCost > Turns.currPlayer.HighCommandPoints)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-not enough hq points"), 2f); return;
        }
        else
        {
            // Only reached when the cost fits, e.g. a cost of 30 with 45 points leaves 15;
            // rebuilding the slots then re-colors and disables any that can no longer be afforded.
            Turns.currPlayer.HighCommandPoints -= policySlotGO.policy.HighCommandPointsCost;
            Turns.currPlayer.AddPolicy(policySlotGO.policy, true);
            RefreshPolicies();
            UIManager.instance.RefreshManpower();
            UIManager.instance.RefreshIncomePerTurnUI();
            if (policySlotGO.policy.Type == Policies.Type.Conscription3)
            {
                SteamManager.UnlockAchievement("Scraping the barrel");
            }
            if (policySlotGO.policy.Type == Policies.Type.Forced_labor)
            {
                SteamManager.UnlockAchievement("Tyrant");
            }
        }
    }
    void OnConfirmCancelPolicy()
    {
        Turns.currPlayer.RemovePolicy(_confirmationPolicy, true);
        RefreshPolicies();
        UIManager.instance.RefreshManpower();
        UIManager.instance.RefreshIncomePerTurnUI();
    }
    void DeleteAllPoliciesSlots()
    {
        foreach (Transform category in categories)
        {
            // Passing true includes inactive slots; Destroy only takes effect at the end of the
            // frame.
            var childs = category.GetComponentsInChildren<PolicySlotGO>(true);
            foreach (var child in childs)
            {
                Destroy(child.gameObject);
            }
        }
    }
    void RefreshHighCommandpoints()
    {
        // Shows, for example, "45 / 100", with the cap shown as 200 while Bigger_command_centers
        // is active.
        highCommandPoints_text.text = LocalizationManager.Translate("txt-HQ points") + Turns.currPlayer.HighCommandPoints.ToString() + " / " + (Turns.currPlayer.HasActivePolicy(Policies.Type.Bigger_command_centers) ? "200" : "100");
    }
}
