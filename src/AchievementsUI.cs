/*
 * Shows the player's Steam achievements as a list. OpenMenu refuses to open when Steam isn't
 * running. Otherwise, activating the object triggers OnEnable, which reads each achievement's API
 * name, display name, description and unlock state from SteamUserStats into _achievements. It then
 * rebuilds the list under _transform, with one AchievementElementUI per entry and an
 * unlocked-count label; each element just fills its two texts and picks the locked or unlocked
 * sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Steamworks;

public class AchievementElementUI : MonoBehaviour
{
    [SerializeField] private Image _base_image;
    [SerializeField] private Sprite _locked_sprite;
    [SerializeField] private Sprite _unlocked_sprite;

    [SerializeField] private Text _name_text;
    [SerializeField] private Text _description_text;

    public void Setup(bool p_unlocked, string p_name, string p_description)
    {
        _name_text.text = p_name;
        _description_text.text = p_description;

        if (p_unlocked)
        {
            _base_image.sprite = _unlocked_sprite;
        }
        else
        {
            _base_image.sprite = _locked_sprite;
        }
    }
}

public class AchievementsUI : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private AchievementElementUI _prefab;
    [SerializeField] private Transform _transform;
    [SerializeField] private TextMeshProUGUI _achievements_text;

    private List<AchievementData> _achievements;

    public void OpenMenu()
    {
        // Returning here leaves the object inactive, so OnEnable and its Steam queries don't run
        // without Steam.
        if (!SteamAPI.IsSteamRunning())
        {
            UIManager.ShowMessage("Steam isn't running. Cannot load Steam achievements.", 2);
            return;
        }

        gameObject.SetActive(true);
    }

    public void CloseMenu()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every activation, so the data is re-read from Steam each time the menu opens.
    /// Loading must come first because UpdateAchievementList works on _achievements.
    /// </summary>
    private void OnEnable()
    {
        LoadAchievementData();
        UpdateAchievementList();
    }

    private void LoadAchievementData()
    {
        // A fresh list on each load keeps nothing from an earlier opening; with zero achievements
        // the loop is skipped and the counter reads 0 / 0.
        _achievements = new List<AchievementData>();
        uint achievementCount = SteamUserStats.GetNumAchievements();

        for (uint i = 0; i < achievementCount; i++)
        {
            string achievementName = SteamUserStats.GetAchievementName(i);
            string displayName = SteamUserStats.GetAchievementDisplayAttribute(achievementName, "name");
            string description = SteamUserStats.GetAchievementDisplayAttribute(achievementName, "desc");

            // Get unlock status
            SteamUserStats.GetAchievement(achievementName, out bool isUnlocked);

            _achievements.Add(new AchievementData
            {
                apiName = achievementName,
                displayName = displayName,
                description = description,
                unlocked = isUnlocked
            });
        }
    }

    private void UpdateAchievementList()
    {
        // Clear previous list
        foreach (Transform child in _transform)
        {
            if (child != _transform)
            {
                Destroy(child.gameObject);
            }
        }

        // Sort and display the achievements
        _achievements = _achievements.OrderByDescending(x => !x.unlocked).ToList();

        int unlockedCount = 0;
        foreach (var achievement in _achievements)
        {
            Instantiate(_prefab, _transform).Setup(achievement.unlocked, achievement.displayName, achievement.description);

            if (achievement.unlocked)
            {
                unlockedCount++;
            }
        }

        // Counter is the translated prefix followed by unlocked / total; for example, 3 of 10
        // unlocked gives the prefix then 3 / 10.
        _achievements_text.text = LocalizationManager.Translate("txt-achievements unlocked") + unlockedCount.ToString() + " / " + _achievements.Count().ToString();
    }

    struct AchievementData
    {
        public string apiName;
        public string displayName;
        public string description;
        public bool unlocked;
    }

}
