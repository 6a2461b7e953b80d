/*
 * Builds and drives the research panel. Each time the panel is enabled it sets the era header art,
 * shows the current player's research points and rebuilds a grid of year columns, with one slot
 * per unit of the selected filter category and country. Clicking a slot starts research on that
 * unit for one point, or cancels it and refunds one, and the whole grid is then rebuilt from the
 * player's research lists. The static instance lets other components reach the panel, and the grid
 * is cleared whenever the panel is disabled.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TechTreeGO : MonoBehaviour
{
    public static TechTreeGO instance;
    public GameObject yearSlotPrefab;
    public ResearchUnitSlot unitSlotPrefab;
    public Transform parent;
    public TextMeshProUGUI numberOfResearchPoints;
    public GameObject techTreeTooltip;
    public List<Image> categoriesImages;
    public List<GameObject> selectedBackgrounds;

    /// <summary>
    /// SelectFilter matches this by substring against object and Image names, while the slot
    /// builder matches it exactly against Unit.FilterType.
    /// </summary>
    private string _selectedFilter = "FilterInfantry";

    private void Awake()
    {
        instance = this;
        // Goes through SelectFilter, so the default filter's highlight is applied and the grid is
        // built once here, before OnEnable rebuilds it again.
        SelectFilter(_selectedFilter);
    }

    private void OnEnable()
    {
        SetupUnitsHeader();
        numberOfResearchPoints.text = LocalizationManager.Translate("txt-research points") + Turns.currPlayer.NumberOfAvailableResearchPoints;
        RefreshAllSlots();

        SteamManager.SetRichPresenceStatus(SteamStatuses.RESEARCH);
        UIManager.instance.HandleMenuStacking(gameObject);
    }

    private void SetupUnitsHeader()
    {
        string country = Turns.currPlayer.Country;
        foreach (Image image in categoriesImages)
        {
            // Branches are tested in order, so the WWII test takes 1921–1949 before the WWI test
            // is reached, leaving WWI only 1901–1920; the years 1900 and 1950, and any year
            // outside 1750–2099, match nothing and keep the previous sprite.
            if (GameData.GetInstance().map.Date.Year > 1920 && GameData.GetInstance().map.Date.Year < 1950)
            {
                // WWII
                if (country == "Nazi Germany" || country == "Italy" || country == "Soviet Union" || country == "France" || country == "USA" || country == "Great Britain"
                    || country == "Japan" || country == "Hungary" || country == "Romania" || country == "Finland" || country == "Poland"
                    || country == "Spain")
                {
                    // Countries in this list have their own folder, and every path uses the
                    // Image's object name as the sprite file name.
                    image.sprite = Resources.Load<Sprite>("UI/Store headers/WWII/" + country + "/" + image.name);
                }
                else
                {
                    image.sprite = Resources.Load<Sprite>("UI/Store headers/WWII/Generic/" + image.name);
                }
            }
            else if (GameData.GetInstance().map.Date.Year > 1900 && GameData.GetInstance().map.Date.Year < 1939)
            {
                // WWI
                image.sprite = Resources.Load<Sprite>("UI/Store headers/WWI/" + image.name);
            }
            else if (GameData.GetInstance().map.Date.Year > 1950 && GameData.GetInstance().map.Date.Year < 2100)
            {
                // Modern
                image.sprite = Resources.Load<Sprite>("UI/Store headers/Modern/" + image.name);
            }
            else if (GameData.GetInstance().map.Date.Year >= 1750 && GameData.GetInstance().map.Date.Year < 1900)
            {
                // Napoleon
                image.sprite = Resources.Load<Sprite>("UI/Store headers/Napoleon/" + image.name);
            }

            // Hides the header image when no sprite is assigned, for example when Resources.Load
            // found nothing at the path.
            image.enabled = image.sprite != null;
        }
    }

    public void ManageTechTreePanel()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The campaign block only applies to opening the panel; a panel that is already open can
        // still be closed.
        if (GameData.GetInstance().map.IsCampaign && !gameObject.activeSelf)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-not available in campaign"), 2f);
            return;
        }
        
        if (StaticClass.IsRealtimeMultiplayer() && Turns.currPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-not your turn"), 2f);
            return;
        }

        // Computer turns are ignored silently unless the match is AI only.
        if (Turns.currPlayer.IsComputer && !MapGO.IsAIOnly) return;

        if (!PlayerSettings.GetInstance().TechTree)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-disabled research"), 2f);
            return;
        }
        
        // Toggling the active state triggers OnEnable or OnDisable, which build or clear the grid.
        gameObject.SetActive(!gameObject.activeSelf);
    }

    public void SelectFilter(string p_filterName)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedFilter = p_filterName;
        RefreshAllSlots();
        
        
        // Each background or category Image whose name contains the filter string is highlighted,
        // and the rest are reset.
        foreach (GameObject obj in selectedBackgrounds)
        {
            obj.SetActive(obj.name.Contains(p_filterName));
        }

        foreach (Image img in categoriesImages)
        {
            img.color = img.name.Contains(p_filterName) ? MainMenu.blackColor : Color.white;
        }
    }

    private void RefreshAllSlots()
    {
        // Existing columns are cleared first, so rebuilding does not stack duplicate columns.
        DeleteEverything();
        // This default window is used when the date falls in none of the ranges below; endingYear
        // itself never gets a column, so the columns run from 1936 to 1945.
        int startingYear = 1936;
        int endingYear = 1946;
        int step = 1;
        var currentGameDate = GameData.GetInstance().map.Date;
        
        // Find the window we need to show time window
        if (currentGameDate.Year >= 1790 && currentGameDate.Year <= 1820)
        {
            startingYear = 1790;
            endingYear = 1820;
        }
        else if (currentGameDate.Year >= 1861 && currentGameDate.Year <= 1865)
        {
            startingYear = 1861;
            endingYear = 1865;
        }
        else if (currentGameDate.Year >= 1913 && currentGameDate.Year <= 1919)
        {
            startingYear = 1913;
            endingYear = 1919;
        }
        else if (currentGameDate.Year >= 1947 && currentGameDate.Year <= 1991)
        {
            startingYear = 1947;
            endingYear = 1991;
            // Three-year columns: 1947, 1950 and so on up to 1989.
            step = 3;
        }
        else if (currentGameDate.Year >= 2000 & currentGameDate.Year <= 2030)
        {
            startingYear = 2000;
            endingYear = 2030;
            step = 3;
        }

        for (int i = startingYear; i < endingYear; i += step)
        {
            GameObject yearSlot = Instantiate(yearSlotPrefab, parent);
            yearSlot.name = i.ToString();
            yearSlot.GetComponentInChildren<TextMeshProUGUI>().text = i.ToString();

            foreach (Unit u in MapGO.instance.listOfAllUnits)
            {
                // Only units of the selected filter and the current player's country appear, and
                // prototypes are dropped when the settings disable them.
                if (u.FilterType != _selectedFilter || u.Country != Turns.currPlayer.Country) continue;
                if (u.IsPrototype && PlayerSettings.GetInstance().PrototypesDisabled) continue;
                // A unit is shown in column i when its year equals i, or lies in (i − step, i],
                // or, in the first column only, is at or before startingYear; with step 3, column
                // 1950 gets the 1948–1950 units and column 1947 gets every unit up to 1947.
                if (u.ProductionYear != i && (i != startingYear || u.ProductionYear > startingYear)
                    && (u.ProductionYear <= i - step || u.ProductionYear > i)) continue;
                if (u.IsCommander) continue;
                
                ResearchUnitSlot unitResearchSlot = Instantiate(unitSlotPrefab, yearSlot.transform);
                unitResearchSlot.name = u.Name;
                // unitResearchSlot is declared inside the loop body, so each listener captures its
                // own slot.
                unitResearchSlot.button.onClick.AddListener(() => SelectResearch(unitResearchSlot));
                bool isCurrentlyBeingResearched = false;

                if (Turns.currPlayer.CurrentUnitsResearch.ContainsKey(u.Name))
                {
                    isCurrentlyBeingResearched = true;
                    // The stored progress is a fraction that goes straight to the slider and is
                    // multiplied by 100 for the percentage text; the slider is only shown while
                    // the fraction is below 1.
                    unitResearchSlot.progress_slider.value = Turns.currPlayer.CurrentUnitsResearch[u.Name];
                    unitResearchSlot.progress_text.text =
                        StaticClass.Truncate(Turns.currPlayer.CurrentUnitsResearch[u.Name] * 100, 0) + "%";
                    if (Turns.currPlayer.CurrentUnitsResearch[u.Name] < 1)
                    {
                        unitResearchSlot.progress_slider.gameObject.SetActive(true);
                    }
                }

                unitResearchSlot.Setup(u);
                // Units that are neither researched nor in progress show the prefab's child named
                // "To research", which must exist.
                if (!Turns.currPlayer.ListOfUnitsResearched.Contains(u.Name) && !isCurrentlyBeingResearched)
                    unitResearchSlot.transform.Find("To research").gameObject.SetActive(true);
            }
        }

        Canvas.ForceUpdateCanvases();
        numberOfResearchPoints.text = LocalizationManager.Translate("txt-research points") + Turns.currPlayer.NumberOfAvailableResearchPoints;
    }

    private void SelectResearch(ResearchUnitSlot p_researchUnitSlot)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Clicks on units that are already researched are ignored.
        if (Turns.currPlayer.ListOfUnitsResearched.Contains(p_researchUnitSlot.unit.Name)) return;

        // Is it already being researched?
        if (Turns.currPlayer.CurrentUnitsResearch.ContainsKey(p_researchUnitSlot.unit.Name))
        {
            // Clicking an in-progress unit cancels it and refunds exactly one point, whatever
            // progress was made.
            Turns.currPlayer.CurrentUnitsResearch.Remove(p_researchUnitSlot.unit.Name);
            Turns.currPlayer.NumberOfAvailableResearchPoints++;
            RefreshAllSlots();
            UIManager.instance.RefreshTechTreeNotification();
            return;
        }
        // Do we have any points available?
        if (Turns.currPlayer.NumberOfAvailableResearchPoints <= 0) return;

        Unit selectedUnit = new Unit();
        foreach (Unit u in MapGO.instance.listOfAllUnits)
        {
            if (u.Country == Turns.currPlayer.Country && u.FilterType == _selectedFilter && u.Name == p_researchUnitSlot.unit.Name)
            {
                selectedUnit = u;
                break;
            }
        }

        if (selectedUnit == null)
        {
            // This should never happen, but we check just in case.
            Debug.LogError("Couldn't find the unit.");
            return;
        }
        
        // Is any unit in the same category with a lower year that's not researched? 
        foreach (Unit u in MapGO.instance.listOfAllUnits)
        {
            // Research must follow production order within the category: any earlier
            // non-commander, non-prototype unit of the same country and filter that is still
            // unresearched blocks the start, even if that unit is already in progress.
            if (!u.IsCommander && !u.IsPrototype && u.Country == Turns.currPlayer.Country && u.FilterType == _selectedFilter && 
                u.ProductionYear < selectedUnit.ProductionYear && !Turns.currPlayer.ListOfUnitsResearched.Contains(u.Name))
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-need research all previous"), 2f);
                return;
            }
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Start research"));
        // New research starts at progress 0 and costs one point; the grid is then rebuilt so the
        // slot shows its progress.
        Turns.currPlayer.CurrentUnitsResearch.Add(p_researchUnitSlot.unit.Name, 0);
        Turns.currPlayer.NumberOfAvailableResearchPoints--;
        RefreshAllSlots(); 
        UIManager.instance.RefreshTechTreeNotification();
        SteamManager.UnlockAchievement("Start first research");
    }

    private void OnDisable()
    {
        DeleteEverything();
        SteamManager.SetRichPresenceStatus(SteamStatuses.DEFAULT);
    }

    private void DeleteEverything()
    {
        // GetComponentsInChildren includes parent itself, which must survive, hence the check.
        foreach(Transform t in parent.GetComponentsInChildren<Transform>())
        {
            if(t != parent)
                Destroy(t.gameObject);
        }
    }
}
