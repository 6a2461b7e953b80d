/*
 * Edits the custom country names stored in each active mod. Opening the panel fills the mod
 * dropdown with a none entry plus every active mod, rebuilds one button per country, and sets the
 * presence status; closing it clears the chosen mod and saves the countries of all mods. Each
 * button calls SelectCountry, which stores the name that the rename and remove actions search for
 * across all active mods. Adding needs a non-blank name, a mod picked through SelectModToEdit, and
 * a name not already in any active mod.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CountryEditor : MonoBehaviour
{
    [Header("Setup")]
    public Transform parentListOfCountries;
    public GameObject selectedCountry_Panel;
    [SerializeField]
    private Button _add_Button;
    [SerializeField]
    private Button _delete_Button;
    [SerializeField]
    private GameObject _countrySlot_prefab;
    [SerializeField]
    private TMP_InputField _countryName_Inputfield;
    [SerializeField]
    private TMP_Dropdown _mods_Dropdown;

    private string _selectedCountry;

    private void OnEnable()
    {
        _mods_Dropdown.options.Clear();
        _mods_Dropdown.options.Add(new TMP_Dropdown.OptionData(LocalizationManager.Translate("txt-none")));
        _mods_Dropdown.RefreshShownValue();
        foreach (var mod in MainMenu.activeMods)
        {
            _mods_Dropdown.options.Add(new TMP_Dropdown.OptionData(mod.name));
        }

        RefreshCountryList();
        SteamManager.SetRichPresenceStatus(SteamStatuses.MODDING);
    }

    private void OnDisable()
    {
        MainMenu.selecteMod = null;
        StaticClass.SaveCountriesAllMods();
        UIManager.ShowMessage(LocalizationManager.Translate("info-countries saved"), 2f);
        SteamManager.SetRichPresenceStatus(SteamStatuses.MAIN_MENU);
    }

    private void Update()
    {
        // Add works only while the details panel is open, which CreateNewCountry does.
        _add_Button.interactable = selectedCountry_Panel.activeSelf;
        _delete_Button.interactable = _selectedCountry != null;

        // A right-click clears the selection; because the buttons were set earlier in this Update,
        // delete turns off on the next frame.
        if (Input.GetMouseButton(1))
            _selectedCountry = null;
    }

    public void SaveAll()
    {
        StaticClass.SaveCountriesAllMods();
        UIManager.ShowMessage(LocalizationManager.Translate("info-countries saved"), 2f);
    }

    public void SelectModToEdit()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Index 0 is the translated none entry, and the rest follow the order of
        // MainMenu.activeMods, so the shown text is used as the mod name.
        MainMenu.selecteMod = StaticClass.FindModByName(_mods_Dropdown.options[_mods_Dropdown.value].text);
    }

    public void GenerateCountriesList()
    {
        foreach (var mod in MainMenu.activeMods)
            foreach (var country in mod.customCountries.ListOfCustomCountries)
            {
                var newCountrySlot = Instantiate(_countrySlot_prefab, parentListOfCountries);
                newCountrySlot.name = country;
                newCountrySlot.GetComponentInChildren<TextMeshProUGUI>().text = country;
                // The lambda captures this iteration's own country variable, so each button
                // selects its own name.
                newCountrySlot.GetComponent<Button>().onClick.AddListener(delegate { SelectCountry(country); });
            }
    }

    public void SelectCountry(string country)
    {
        _selectedCountry = country;
        ShowCountryName(_selectedCountry);
    }
    public void ShowCountryName(string p_countryName)
    {
        _countryName_Inputfield.text = p_countryName;
    }

    public void RefreshCountryList()
    {
        foreach (Transform country in parentListOfCountries)
        {
            // Destroy is deferred to the end of the frame, so the old slots still exist while
            // GenerateCountriesList adds the new ones.
            if (country != parentListOfCountries)
                Destroy(country.gameObject);
        }

        GenerateCountriesList();
    }

    public void SetCountryName()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        foreach (var mod in MainMenu.activeMods)
        {
            // Only the first mod holding the selected name is renamed; if no mod has it, nothing
            // changes, yet the selection still takes the typed text.
            int i = mod.customCountries.ListOfCustomCountries.IndexOf(_selectedCountry);
            if (i >= 0)
            {
                mod.customCountries.ListOfCustomCountries[i] = _countryName_Inputfield.text;
                RefreshCountryList();
                break;
            }
        }
        _selectedCountry = _countryName_Inputfield.text;
    }

    public void CreateNewCountry()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // Clearing the selection turns off delete and leaves the field holding a localized default
        // name for the user to edit.
        _selectedCountry = null;
        string name = LocalizationManager.Translate("text-country default name");
        ShowCountryName(name);
        selectedCountry_Panel.SetActive(true);
    }

    public void AddCountryToList()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // exit if no name given
        if (string.IsNullOrWhiteSpace(_countryName_Inputfield.text))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-empty country name"), 2f);
            return;
        }
        
        // exit if no mod selected
        if (MainMenu.selecteMod == null)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-no mod selected"), 2f);
            return;
        }

        // add in the mod
        bool exist = false;
        // Duplicates are checked across every active mod, not only the selected one; the inner
        // break leaves just the current mod's list.
        foreach (var mod in MainMenu.activeMods)
        {
            foreach (var country in mod.customCountries.ListOfCustomCountries)
            {
                if (country == _countryName_Inputfield.text)
                {
                    exist = true;
                    break;
                }
            }
        }
        if (!exist)
        {
            // The new name goes into the selected mod and into the global country list, which is
            // sorted again after each insert.
            MainMenu.selecteMod.customCountries.ListOfCustomCountries.Add(_countryName_Inputfield.text);
            MainMenu.listOfAllCountries.Add(_countryName_Inputfield.text);
            MainMenu.listOfAllCountries.Sort();
        }
        else
        {
            UIManager.ShowMessage(LocalizationManager.Translate("error-country already exist"), 2f);
            return;
        }

        RefreshCountryList();
        _selectedCountry = null;
        MainMenu.instance.tooltip.SetActive(false);
        selectedCountry_Panel.SetActive(false);
    }

    public void RemoveCountry()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        foreach (var mod in MainMenu.activeMods)
        {
            for (var i = 0; i < mod.customCountries.ListOfCustomCountries.Count; i++)
            {
                // Only the first match is removed, searching the mods in activeMods order, and
                // then the method returns.
                if (_selectedCountry == mod.customCountries.ListOfCustomCountries[i])
                {
                    mod.customCountries.ListOfCustomCountries.RemoveAt(i);
                    _selectedCountry = null;
                    RefreshCountryList();
                    return;
                }
            }
        }
    }
}
