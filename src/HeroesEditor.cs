/*
 * Unity UI panel for browsing, creating, editing and removing heroes stored in mods. OnEnable
 * fills the mod and country dropdowns and builds a filtered, name-sorted list of slot buttons,
 * each of which selects its hero into _selectedHero. The field setters write straight into that
 * selected object, Update derives button and image state from it every frame, and a right click
 * clears it. CreateHero starts an unsaved hero, AddNewHero validates it and appends it to
 * MainMenu.selecteMod, and RemoveHero deletes the selected object from whichever active mod holds
 * it. OnDisable saves every mod and destroys the slots.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HeroesEditor : MonoBehaviour
{
    /// <summary>
    /// Both country dropdowns get their options in the same order as MainMenu.listOfAllCountries,
    /// so a dropdown index doubles as an index into that list; the text shown is localized, the
    /// value stored is not.
    /// </summary>
    public TMP_Dropdown  mods_Dropdown, filterType_Dropdown, filterCountry_Dropdown ;
    public TMP_InputField search_inputField;
    public Image hero_Image;
    public GameObject heroImagebackground;
    public Button add_Button, delete_Button;
    public Transform parentForListOfHeroes;
    public GameObject selectedHeroBackground, heroSlotPrefab;

    [Header("Hero editor panel")]
    public TMP_InputField heroName_inputfield;
    public TMP_InputField heroYearStart_inputfield, heroYearStop_inputfield;
    public TMP_Dropdown heroType_Dropdown, heroCountry_Dropdown;

    /// <summary>
    /// The hero being viewed or edited. It may be an object already inside a mod's list, so the
    /// setters change that mod's data in place, or a new object from CreateHero that belongs to no
    /// list until AddNewHero.
    /// </summary>
    Hero _selectedHero;

    #region Native Functions
    void OnEnable()
    {
        _selectedHero = null;
        search_inputField.SetTextWithoutNotify("");
        mods_Dropdown.options.Clear();
        // Entry 0 is a translated placeholder; the rest are active mod names, which
        // SelectModToEdit later looks up by their text.
        mods_Dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("txt-none")));
        foreach (Mod p_mod in MainMenu.activeMods)
        {
            mods_Dropdown.options.Add(new TMP_Dropdown.OptionData(p_mod.name));
        }

        filterCountry_Dropdown.options.Clear();
        heroCountry_Dropdown.options.Clear();
        // Rebuilds MainMenu.listOfAllCountries before the loop reads it, keeping both country
        // dropdowns aligned with it index for index.
        StaticClass.GenerateListOfCountries();
        foreach (string _country in MainMenu.listOfAllCountries)
        {
            filterCountry_Dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(_country)));
            heroCountry_Dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(_country)));
        }

        heroCountry_Dropdown.RefreshShownValue();
        filterCountry_Dropdown.RefreshShownValue();
        mods_Dropdown.RefreshShownValue();
        // Runs after the filter dropdowns are filled, because slot generation reads their current
        // values.
        RefreshHeroesList();
    }

    void OnDisable()
    {
        _selectedHero = null;
        search_inputField.SetTextWithoutNotify("");
        hero_Image.color = new Color(1, 1, 1, 0);
        selectedHeroBackground.SetActive(false);
        // Saving here persists every edit made while the panel was open.
        SaveAll();
        foreach (Transform _child in parentForListOfHeroes)
        {
            if (_child != parentForListOfHeroes)
            {
                // Unity's Destroy takes effect at the end of the frame, so this loop still visits
                // every child.
                Destroy(_child.gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While the right mouse button is held the selection is cleared, and the lines below
        // disable the buttons and hide the image in the same frame.
        if (Input.GetMouseButton(1))
        {
            _selectedHero = null;
        }

        // Recomputed every frame, so other methods only have to change _selectedHero.
        add_Button.interactable = _selectedHero != null;
        delete_Button.interactable = _selectedHero != null;
        heroImagebackground.SetActive(_selectedHero != null);
        selectedHeroBackground.SetActive(_selectedHero != null);
        hero_Image.gameObject.SetActive(_selectedHero != null);
    }
    #endregion

    #region Custom functions
    public void GenerateHeroesSlots()
    {
        // Sorted by Name with the default string comparer before filtering, so the slots appear
        // alphabetically.
        var heroes = StaticClass.GetAllHeroes().OrderBy(hero => hero.Name).ToList();

        parentForListOfHeroes.gameObject.SetActive(false);
        // The country comes from listOfAllCountries at the dropdown index, while the type is the
        // option text itself, which must equal the stored Type exactly; a value of "None" turns
        // that filter off.
        string _selectedCountry = MainMenu.listOfAllCountries[filterCountry_Dropdown.value];
        string _selectedType = filterType_Dropdown.options[filterType_Dropdown.value].text;

        foreach (Hero hero in heroes)
        {
            // Case-insensitive substring match: a search of "ERI" keeps any name containing "eri".
            // A blank or whitespace-only search keeps every hero.
            if (!string.IsNullOrWhiteSpace(search_inputField.text))
            {
                if (!hero.Name.ToLower().Contains(search_inputField.text.ToLower()))
                {
                    continue;
                }
            }

            if (_selectedCountry != "None")
            {
                if (_selectedCountry != hero.Country)
                {
                    continue;
                }
            }

            if (_selectedType != "None")
            {
                if (_selectedType != hero.Type)
                {
                    continue;
                }
            }

            {
                GameObject t_heroSlot = Instantiate(heroSlotPrefab, parentForListOfHeroes) as GameObject;
                t_heroSlot.name = hero.Name;
                t_heroSlot.GetComponentInChildren<TextMeshProUGUI>().text = hero.Name;
                t_heroSlot.transform.localScale = Vector3.one;
                // Each foreach iteration has its own hero variable, so each slot's listener
                // selects the hero that slot was built for.
                t_heroSlot.GetComponent<Button>().onClick.AddListener(delegate { SelectHero(hero); });
            }
        }
        parentForListOfHeroes.gameObject.SetActive(true);
    }

    public void SelectModToEdit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Stores the mod that AddNewHero appends to, found by the dropdown's shown text.
        MainMenu.selecteMod = StaticClass.FindModByName(mods_Dropdown.options[mods_Dropdown.value].text);
    }

    public void SelectHero(Hero p_hero)
    {
        _selectedHero = p_hero;
        hero_Image.color = new Color(1, 1, 1, 0);
        hero_Image.sprite = null;
        hero_Image.color = new Color(1, 1, 1, 1);
        // The image is made opaque and given the hero's sprite before the edit fields are filled.
        hero_Image.sprite = StaticClass.GetModdedHeroSprite(p_hero);
        ShowHeroStats();
    }

    public void ShowHeroStats()
    {
        if (_selectedHero != null)
        {
            this.heroName_inputfield.text = _selectedHero.Name;
            this.heroYearStart_inputfield.text = _selectedHero.YearStartAvailability.ToString();
            this.heroYearStop_inputfield.text = _selectedHero.YearStopAvailability.ToString();
            // SetValueWithoutNotify keeps the country dropdown's change event from firing while
            // values are only being shown; the type dropdown is matched by its option text through
            // SetDropDownValue.
            this.heroCountry_Dropdown.SetValueWithoutNotify(StaticClass.GetIndexByLocalizedName(_selectedHero.Country, MainMenu.listOfAllCountries));
            SetDropDownValue(heroType_Dropdown, _selectedHero.Type);
        }
    }

    public void RefreshHeroesList()
    {
        foreach (Transform _child in parentForListOfHeroes)
        {
            if (_child != parentForListOfHeroes)
            {
                Destroy(_child.gameObject);
            }
        }
        GenerateHeroesSlots();
    }
    #endregion

    #region Dropdow Functions
    /// <summary>
    /// Each setter writes straight into _selectedHero, so it expects a hero to be selected.
    /// </summary>
    public void SetHeroName()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedHero.Name = this.heroName_inputfield.text;
        // Rebuilt because the name is both the slot label and the sort key.
        RefreshHeroesList();
    }

    public void SetHeroCountry()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Stores the unlocalized country at the dropdown's index, not the text shown.
        _selectedHero.Country = MainMenu.listOfAllCountries[this.heroCountry_Dropdown.value];
    }

    public void SetHeroType()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedHero.Type = this.heroType_Dropdown.options[this.heroType_Dropdown.value].text;
    }

    public void SetHeroStartYear()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Int16.Parse throws on empty or non-numeric text and on values outside -32768 to 32767,
        // and then the year is left unchanged.
        _selectedHero.YearStartAvailability = System.Int16.Parse(this.heroYearStart_inputfield.text);
    }

    public void SetHeroStopYear()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        _selectedHero.YearStopAvailability = System.Int16.Parse(this.heroYearStop_inputfield.text);
    }

    #endregion
    public void AddNewHero()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (!AreConditionsOKtoAddNewHero())
        {
            return;
        }

        // The selected object itself is added, then the selection is cleared so later edits go to
        // a new choice.
        MainMenu.selecteMod.moddedHeroes.heroes.Add(_selectedHero);        
        hero_Image.color = new Color(1, 1, 1, 0);
        _selectedHero = null;
        RefreshHeroesList();
        MainMenu.instance.tooltip.SetActive(false);
    }

    public void CreateHero()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // A new Hero has null text fields and zero years, so validation rejects it until the type,
        // the country and both years are set.
        Hero t_hero = new Hero();
        _selectedHero = t_hero;
        hero_Image.color = new Color(1, 1, 1, 0);
        ShowHeroStats();
    }

    public void RemoveHero()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // The image and tooltip are cleared before the search, even when no entry matches.
        hero_Image.color = new Color(1, 1, 1, 0);
        hero_Image.sprite = null;
        StaticClass.HideToolTip();

        foreach (var item in MainMenu.activeMods)
        {
            for (int i = 0; i < item.moddedHeroes.heroes.Count; i++)
            {
                // Matches the selected hero object itself across all active mods and removes only
                // that entry. If nothing matches, the selection stays and the list is not refreshed.
                if (ReferenceEquals(_selectedHero, item.moddedHeroes.heroes[i]))
                {
                    item.moddedHeroes.heroes.RemoveAt(i);
                    _selectedHero = null;
                    RefreshHeroesList();
                    return;
                }
            }
        }
    }

    #region Private Functions
    /// <summary>
    /// Picks the first option whose text equals p_value exactly and falls back to index 0 when none
    /// does. Assigning value, unlike SetValueWithoutNotify, can raise the dropdown's change event.
    /// </summary>
    private void SetDropDownValue(TMP_Dropdown p_dropdown, string p_value)
    {
        for (int i = 0; i < p_dropdown.options.Count; i++)
        {
            if (p_value == p_dropdown.options[i].text)
            {
                p_dropdown.value = i;
                p_dropdown.RefreshShownValue();
                return;
            }
        }
        p_dropdown.value = 0;
        p_dropdown.RefreshShownValue();
    }

    /// <summary>
    /// Checks run in order, and the first failure shows a message and returns false. Years must be
    /// positive with start strictly before stop: 1939 to 1945 passes, while 1945 to 1945 and 1945
    /// to 1939 fail. _selectedHero is read without a null check; the add button is interactable
    /// only while a hero is selected.
    /// </summary>
    bool AreConditionsOKtoAddNewHero()
    {
        if (MainMenu.selecteMod == null)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-no mod selected"), 2f);
            return false;
        }
        if (string.IsNullOrWhiteSpace(_selectedHero.Type))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-hero issue"), 2f);
            return false;
        }
        if (string.IsNullOrWhiteSpace(_selectedHero.Country))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-hero issue"), 2f);
            return false;
        }
        if (_selectedHero.YearStartAvailability == 0 || _selectedHero.YearStartAvailability < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-hero issue"), 2f);
            return false;
        }
        if (_selectedHero.YearStopAvailability == 0 || _selectedHero.YearStopAvailability < 0)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-hero issue"), 2f);
            return false;
        }
        if (_selectedHero.YearStopAvailability < _selectedHero.YearStartAvailability)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-hero issue"), 2f);
            return false;
        }
        if (_selectedHero.YearStartAvailability == _selectedHero.YearStopAvailability)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-hero issue"), 2f);
            return false;
        }
        // Names must be unique within the selected mod only, compared exactly. A hero already in
        // that mod matches its own name, so it cannot be added a second time.
        foreach (Hero _modHero in MainMenu.selecteMod.moddedHeroes.heroes)
        {
            if (_modHero.Name == _selectedHero.Name)
            {
                UIManager.ShowMessage(LocalizationManager.Translate("error-hero already exist"), 2f);
                return false;
            }
        }

        return true;
    }

    public void SaveAll()
    {
        // Persists the heroes of every mod, then shows a notice; OnDisable calls this too.
        StaticClass.SaveHeroesAllMods();
        UIManager.ShowMessage(LocalizationManager.Translate("info-heroes saved"), 2f);
    }
    #endregion

}
