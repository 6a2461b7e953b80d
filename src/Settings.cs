/*
 * Binds a settings screen to the PlayerSettings singleton, both ways. Awake calls RefreshSettings,
 * which copies every stored value into its label, slider, toggle or dropdown and reconnects each
 * toggle to a handler. Those handlers and the public slider, button and dropdown handlers write
 * changes back to PlayerSettings. Some of them also apply the change at once: screen mode,
 * resolution, vsync, frame rate, and the music and UI audio sources. Key rebinding has two steps:
 * SetNewKey records which binding to change and raises a static flag, then Update polls the
 * keyboard through ListenForNewKey until a key is pressed. Bindings are matched by reflection, so
 * a button's GameObject name must equal a PlayerSettings property name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Linq;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using System.Reflection;
using System;
//Script used in the settings in main menu and also in  game pause menu
public class Settings : MonoBehaviour
{
    /// <summary>
    /// Each label is rebuilt from a translated caption plus the current value, both by the matching
    /// load method when the screen opens and by the matching handler after a change.
    /// </summary>
    [Header("Texts")]
    [SerializeField] TextMeshProUGUI difficulty_Text,
        winterDamage_Text,
        randomDamageModifier_text,
        vsync_Text,
        zoomSpeed_text,
        unitsSize_text,
        autosavesAmount_text,
        autosavesFrequency_text,
        framerate_text,
        masterVolume_text,
        musicVolume_text,
        unitsVolume_text,
        weatherVolume_text,
        UIvolume_text;

    [Header("Key Binding")]
    public string keyToChangeName;
    public GameObject keyBindingPanel;
    /// <summary>
    /// Key binding buttons. Each button's GameObject name must equal a PlayerSettings property name
    /// for its child text to show the bound key. Null entries in the list are skipped.
    /// </summary>
    public List<Button> keysButtonsElement;


    [Header("Inputfields")]
    public InputField cameraBackgroundColor_inputfield;

    [Header("Sliders")]
    public Slider unitVolume_slider;
    /// <summary>
    /// Several handlers cast these slider values to int, which drops any fraction. So vsync, winter
    /// damage, random damage, autosaves and framerate only make sense with whole-number sliders.
    /// </summary>
    public Slider weatherVolume_slider, UIVolume_slider, musicVolume_slider, zoom_Slider, antiAliasing_Slider, vsync_Slider, unitSize_Slider, winterDamage_Slider, randomDamageModifier_slider, autosavesAmount_slider, autosavesFrequency_slider, framerate_slider;

    [Header("Dropdowns")]
    public TMP_Dropdown resolution_dropdown;

    [Header("Toggles")]
    public Toggle
        showTooltips_Toggle,
        moveCameraWithEdge_Toggle,
        cameraFollowAI_Toggle,
        showTileInfo_Toggle,
        slowAIMode_Toggle,
        complexSupplies_Toggle,
        morale_Toggle,
        quickMovement_Toggle,
        fogOfWar_Toggle,
        infiniteFuelAmmo_Toggle,
        showClouds_Toggle,
        fullscreen_Toggle,
        weather_Toggle,
        historicalFocus_Toggle,
        weatherParticles_toggle,
        moveCameraToMousePosZooming_toggle,
        moreContrast_toggle,
        automaticallyHidePopups_Toggle,
        quick2Respond_Toggle,
        unitSuffix_Toggle,
        techTree_Toggle,
        realisticPlanes_Toggle,
        partisans_Toggle,
        showUnitsStats_Toggle,
        productionTakesTime_Toggle,
        unitIsDoneIndicator_toggle,
        moveCameraWithLeftClick_toggle,
        borders_toggle,
        fastAI_toggle,
        OneMoreTilePlanes_toggle,
        blinkInactiveUnits_toggle,
        overrun_toggle,
        policies_toggle,
        manpower_toggle,
        finiteManpower_toggle,
        colorBlind_toggle,
        connectPublicChat_toggle,
        fastAIAllyOnly_toggle,
        hideBattlePreview_toggle,
        unitsAlwaysBlink_toggle,
        invertedMouseScroll_toggle,
        showUnitsNumberOnCounter_toggle,
        disableVanillaSoundtracks_toggle,
        hideVisualCueForCoreUnits_toggle,
        instantWinter_toggle,
        zoneOfControl_toggle,
        upkeep_toggle,
        displayUnitLevelOnCounter_toggle,
        damageReductionAttackFrequency_toggle,
        censoredGermany_toggle,
        showUnitMovePath_toggle,
        prototypesDisabled_toggle,
        noAAsupportInAirBattles_toggle,
        useNATOiconsByDefault_toggle;
    /// <summary>
    /// SelectSettingsCategory turns on only the panel it is given and turns off every other panel
    /// in this list.
    /// </summary>
    [SerializeField] List<GameObject> _settingsCategoriesPanels;
    /// <summary>
    /// Static, so it is shared by every Settings instance. SetNewKey sets it, and ListenForNewKey
    /// clears it once any key is held.
    /// </summary>
    public static bool listeningForNewKeybind;

    private void Awake()
    {
        // Widgets are filled from stored values once, when this component first loads. The only
        // other call to RefreshSettings is in ConfirmResetSettings, so values changed elsewhere
        // are not shown until then.
        RefreshSettings();
    }

    private void Update()
    {
        // The KeyCode scan runs only while a rebind is pending, so it is skipped on ordinary
        // frames.
        if (listeningForNewKeybind) ListenForNewKey();
    }

    public void ResetSettingsToDefault()
    {
        // Passes ConfirmResetSettings as the confirmation window's callback, so nothing is reset
        // by this method itself.
        StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-are you sure war"), ConfirmResetSettings);
    }

    void ConfirmResetSettings()
    {
        // The reset must come before the refresh. Otherwise the widgets would show the old values,
        // and the toggle handlers, which invert the stored value, would then work from a
        // mismatched state.
        PlayerSettings.ResetValuesToDefault();
        RefreshSettings();
    }
    
    public void SelectSettingsCategory(GameObject p_settingsCategory)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // If the given object is not in the list, the loop hides every panel.
        foreach (var panel in _settingsCategoriesPanels)
        {
            panel.SetActive(panel == p_settingsCategory);
        }
    }

    /// <summary>
    /// Brings every widget in line with PlayerSettings. Toggle listeners are removed before each
    /// isOn assignment so that loading a value does not run a handler that would flip it back.
    /// </summary>
    void RefreshSettings()
    {
        SetVsyncOnGameOpens();
        RefreshDifficultyValue();
        SetVolumeOnGameOpens();
        SetZoomSpeedOnGameOpens();
        SetWinterDamageOnGameOpens();
        SetRandomDamageModifierOnGameOpens();
        SetUnitSizeOnGameOpens();
        SetMaxFramerateOnGameOpens();
        // Refreshes the key button labels from the current bindings through reflection.
        SetKeyBindingsOnGameOpens();
        SetAutosavesAmountOnGameOpens();
        SetAutosavesFrequencyOnGameOpens();

        // An empty or null stored color leaves whatever text the input field already has.
        if (!string.IsNullOrEmpty(PlayerSettings.GetInstance().CameraBackgroundColor))
        {
            // SetTextWithoutNotify fills the field without raising its value-changed event.
            cameraBackgroundColor_inputfield.SetTextWithoutNotify(PlayerSettings.GetInstance().CameraBackgroundColor);
        }

        // The same three steps repeat for every toggle. Removing runtime listeners stops the isOn
        // assignment from calling the handler, which would invert the stored value just loaded. It
        // also stops listeners piling up when RefreshSettings runs again after a reset. The
        // handlers ignore the new bool they receive and simply flip the stored value, so widget
        // and store must start out equal, which this assignment ensures.
        cameraFollowAI_Toggle.onValueChanged.RemoveAllListeners();
        cameraFollowAI_Toggle.isOn = PlayerSettings.GetInstance().FollowAIMoves;
        cameraFollowAI_Toggle.onValueChanged.AddListener(a => SetCameraMovementTracking());

        morale_Toggle.onValueChanged.RemoveAllListeners();
        morale_Toggle.isOn = PlayerSettings.GetInstance().IsMorale;
        morale_Toggle.onValueChanged.AddListener(a => SetMorale());

        complexSupplies_Toggle.onValueChanged.RemoveAllListeners();
        complexSupplies_Toggle.isOn = PlayerSettings.GetInstance().ComplexSupplies;
        complexSupplies_Toggle.onValueChanged.AddListener(a => SetComplexSupplies());

        slowAIMode_Toggle.onValueChanged.RemoveAllListeners();
        slowAIMode_Toggle.isOn = PlayerSettings.GetInstance().IsAISlowMode;
        slowAIMode_Toggle.onValueChanged.AddListener(a => SetAISlowMode());

        showTileInfo_Toggle.onValueChanged.RemoveAllListeners();
        showTileInfo_Toggle.isOn = PlayerSettings.GetInstance().ShowInfoTile;
        showTileInfo_Toggle.onValueChanged.AddListener(a => SetShowInfoTile());

        showTooltips_Toggle.onValueChanged.RemoveAllListeners();
        showTooltips_Toggle.isOn = PlayerSettings.GetInstance().ShowTooltips;
        showTooltips_Toggle.onValueChanged.AddListener(a => SetShowTooltips());

        moveCameraWithEdge_Toggle.onValueChanged.RemoveAllListeners();
        moveCameraWithEdge_Toggle.isOn = PlayerSettings.GetInstance().MoveCameraWithMouseOnEdge;
        moveCameraWithEdge_Toggle.onValueChanged.AddListener(a => SetMoveCameraWithMouseOnEdge());

        quickMovement_Toggle.onValueChanged.RemoveAllListeners();
        quickMovement_Toggle.isOn = PlayerSettings.GetInstance().IsQuickMovement;
        quickMovement_Toggle.onValueChanged.AddListener(a => SetQuickMovement());

        fogOfWar_Toggle.onValueChanged.RemoveAllListeners();
        fogOfWar_Toggle.isOn = PlayerSettings.GetInstance().IsFogOfWar;
        fogOfWar_Toggle.onValueChanged.AddListener(a => SetFogOfWar());

        infiniteFuelAmmo_Toggle.onValueChanged.RemoveAllListeners();
        infiniteFuelAmmo_Toggle.isOn = PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel;
        infiniteFuelAmmo_Toggle.onValueChanged.AddListener(a => SetInfiniteAmmoFuel());

        showClouds_Toggle.onValueChanged.RemoveAllListeners();
        showClouds_Toggle.isOn = PlayerSettings.GetInstance().ShowClouds;
        showClouds_Toggle.onValueChanged.AddListener(a => ShowClouds());

        fullscreen_Toggle.onValueChanged.RemoveAllListeners();
        fullscreen_Toggle.isOn = PlayerSettings.GetInstance().Fullscreen;
        fullscreen_Toggle.onValueChanged.AddListener(a => ManageFullscreen());

        weather_Toggle.onValueChanged.RemoveAllListeners();
        weather_Toggle.isOn = PlayerSettings.GetInstance().IsWeather;
        weather_Toggle.onValueChanged.AddListener(a => SetWeather());

        historicalFocus_Toggle.onValueChanged.RemoveAllListeners();
        historicalFocus_Toggle.isOn = PlayerSettings.GetInstance().ISHistoricalFocus;
        historicalFocus_Toggle.onValueChanged.AddListener(a => SetHistoricalFocuses());

        weatherParticles_toggle.onValueChanged.RemoveAllListeners();
        weatherParticles_toggle.isOn = PlayerSettings.GetInstance().IsWeatherParticles;
        weatherParticles_toggle.onValueChanged.AddListener(a => SetWeatherParticles());
        
        // Listeners are removed before the options are rebuilt and the stored resolution is
        // selected. That way the value assignment in SetResolutionOnGameOpens does not call
        // SetResolution, which would play a click and change the screen resolution.
        resolution_dropdown.onValueChanged.RemoveAllListeners();
        resolution_dropdown.ClearOptions();
        // Sorting by width, then height, then refresh rate puts modes of the same size next to
        // each other. The duplicate check below relies on that.
        Resolution[] resolutions = Screen.resolutions.OrderBy(res => res.width).ThenBy(res => res.height).ThenBy(res => res.refreshRate).ToArray();
        string prevResolution = "";
        for (int i = 0; i < resolutions.Length; i++)
        {
            // Only the previous option is compared. For example, 1920 x 1080 at 60 Hz and at 144
            // Hz sit next to each other after sorting, so they produce one "1920 x 1080" option.
            // prevResolution is empty only on the first pass.
            if (!string.IsNullOrEmpty(prevResolution) && prevResolution == resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString())
            {
                continue;
            }
            else
            {
                prevResolution = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString();
                resolution_dropdown.options.Add(new TMP_Dropdown.OptionData(prevResolution));
            }     
        }
        // The stored resolution is selected before the listener is attached again, so this
        // selection does not re-apply the resolution.
        SetResolutionOnGameOpens();
        resolution_dropdown.onValueChanged.AddListener(a => SetResolution());

        moveCameraToMousePosZooming_toggle.onValueChanged.RemoveAllListeners();
        moveCameraToMousePosZooming_toggle.isOn = PlayerSettings.GetInstance().MoveCameraToMousePosWhenZooming;
        moveCameraToMousePosZooming_toggle.onValueChanged.AddListener(a => SetMoveCameraToMousePosWhenZooming());

        moreContrast_toggle.onValueChanged.RemoveAllListeners();
        moreContrast_toggle.isOn = PlayerSettings.GetInstance().MoreContrastSelectedUnit;
        moreContrast_toggle.onValueChanged.AddListener(a => MoreContrast());

        automaticallyHidePopups_Toggle.onValueChanged.RemoveAllListeners();
        automaticallyHidePopups_Toggle.isOn = PlayerSettings.GetInstance().AutomaticallyHidePopups;
        automaticallyHidePopups_Toggle.onValueChanged.AddListener(a => AutomaticallyHidePopups());

        quick2Respond_Toggle.onValueChanged.RemoveAllListeners();
        quick2Respond_Toggle.isOn = PlayerSettings.GetInstance().Quick2RespondOption;
        quick2Respond_Toggle.onValueChanged.AddListener(a => SetQuick2RespondOption());

        unitSuffix_Toggle.onValueChanged.RemoveAllListeners();
        unitSuffix_Toggle.isOn = PlayerSettings.GetInstance().UnitSuffix;
        unitSuffix_Toggle.onValueChanged.AddListener(a => SetUnitSuffixOption());

        techTree_Toggle.onValueChanged.RemoveAllListeners();
        techTree_Toggle.isOn = PlayerSettings.GetInstance().TechTree;
        techTree_Toggle.onValueChanged.AddListener(a => SetTechTreeOption());

        realisticPlanes_Toggle.onValueChanged.RemoveAllListeners();
        realisticPlanes_Toggle.isOn = PlayerSettings.GetInstance().RealisticPlanes;
        realisticPlanes_Toggle.onValueChanged.AddListener(a => SetRealisticPlanesOption());

        partisans_Toggle.onValueChanged.RemoveAllListeners();
        partisans_Toggle.isOn = PlayerSettings.GetInstance().Partisans;
        partisans_Toggle.onValueChanged.AddListener(a => SetPartisans());

        showUnitsStats_Toggle.onValueChanged.RemoveAllListeners();
        // This toggle is bound to HideUnitsStats, so when it is checked, HideUnitsStats is true.
        showUnitsStats_Toggle.isOn = PlayerSettings.GetInstance().HideUnitsStats;
        showUnitsStats_Toggle.onValueChanged.AddListener(a => SetShowUnitsStats());

        productionTakesTime_Toggle.onValueChanged.RemoveAllListeners();
        productionTakesTime_Toggle.isOn = PlayerSettings.GetInstance().ProductionTakesTime;
        productionTakesTime_Toggle.onValueChanged.AddListener(a => SetProductionTakesTime());

        unitIsDoneIndicator_toggle.onValueChanged.RemoveAllListeners();
        unitIsDoneIndicator_toggle.isOn = PlayerSettings.GetInstance().UnitIsDoneIndicator;
        unitIsDoneIndicator_toggle.onValueChanged.AddListener(a => SetUnitIsDoneIndicator());

        moveCameraWithLeftClick_toggle.onValueChanged.RemoveAllListeners();
        moveCameraWithLeftClick_toggle.isOn = PlayerSettings.GetInstance().MoveCameraWithLeftClick;
        moveCameraWithLeftClick_toggle.onValueChanged.AddListener(a => SetMoveCameraWithLeftClick());

        borders_toggle.onValueChanged.RemoveAllListeners();
        borders_toggle.isOn = PlayerSettings.GetInstance().ShowBorders;
        borders_toggle.onValueChanged.AddListener(a => SetShowBorders());

        fastAI_toggle.onValueChanged.RemoveAllListeners();
        fastAI_toggle.isOn = PlayerSettings.GetInstance().FastAI;
        fastAI_toggle.onValueChanged.AddListener(a => SetFastAI());

        blinkInactiveUnits_toggle.onValueChanged.RemoveAllListeners();
        blinkInactiveUnits_toggle.isOn = PlayerSettings.GetInstance().BlinkInactiveUnits;
        blinkInactiveUnits_toggle.onValueChanged.AddListener(a => SetBlinkInactiveUnits());

        overrun_toggle.onValueChanged.RemoveAllListeners();
        overrun_toggle.isOn = PlayerSettings.GetInstance().Overrun;
        overrun_toggle.onValueChanged.AddListener(a => SetOverrun());

        OneMoreTilePlanes_toggle.onValueChanged.RemoveAllListeners();
        OneMoreTilePlanes_toggle.isOn = PlayerSettings.GetInstance().OneMoreTilePlanes;
        OneMoreTilePlanes_toggle.onValueChanged.AddListener(a => SetOneMoreTilePlanes());

        policies_toggle.onValueChanged.RemoveAllListeners();
        policies_toggle.isOn = PlayerSettings.GetInstance().Policies;
        policies_toggle.onValueChanged.AddListener(a => SetPolicies());

        manpower_toggle.onValueChanged.RemoveAllListeners();
        manpower_toggle.isOn = PlayerSettings.GetInstance().Manpower;
        manpower_toggle.onValueChanged.AddListener(a => SetManpower());

        finiteManpower_toggle.onValueChanged.RemoveAllListeners();
        finiteManpower_toggle.isOn = PlayerSettings.GetInstance().FiniteManpower;
        finiteManpower_toggle.onValueChanged.AddListener(a => SetFiniteManpower());

        colorBlind_toggle.onValueChanged.RemoveAllListeners();
        colorBlind_toggle.isOn = PlayerSettings.GetInstance().ColorBlindMode;
        colorBlind_toggle.onValueChanged.AddListener(a => SetColorBlindMode());

        connectPublicChat_toggle.onValueChanged.RemoveAllListeners();
        // Bound to PublicChatOFF, so when this toggle is checked, PublicChatOFF is true.
        connectPublicChat_toggle.isOn = PlayerSettings.GetInstance().PublicChatOFF;
        connectPublicChat_toggle.onValueChanged.AddListener(a => SetConnectPublicChat());

        fastAIAllyOnly_toggle.onValueChanged.RemoveAllListeners();
        fastAIAllyOnly_toggle.isOn = PlayerSettings.GetInstance().FastAllies;
        fastAIAllyOnly_toggle.onValueChanged.AddListener(a => SetFastAllies());

        hideBattlePreview_toggle.onValueChanged.RemoveAllListeners();
        hideBattlePreview_toggle.isOn = PlayerSettings.GetInstance().HideBattlePreview;
        hideBattlePreview_toggle.onValueChanged.AddListener(a => SetHideBattlePreview());

        unitsAlwaysBlink_toggle.onValueChanged.RemoveAllListeners();
        unitsAlwaysBlink_toggle.isOn = PlayerSettings.GetInstance().UnitsAlwaysBlink;
        unitsAlwaysBlink_toggle.onValueChanged.AddListener(a => SetUnitsAlwaysBlink());

        invertedMouseScroll_toggle.onValueChanged.RemoveAllListeners();
        invertedMouseScroll_toggle.isOn = PlayerSettings.GetInstance().InvertedMouseSroll;
        invertedMouseScroll_toggle.onValueChanged.AddListener(a => SetInvertedMouseScroll());

        showUnitsNumberOnCounter_toggle.onValueChanged.RemoveAllListeners();
        showUnitsNumberOnCounter_toggle.isOn = PlayerSettings.GetInstance().ShowUnitsNumbersOnCounters;
        showUnitsNumberOnCounter_toggle.onValueChanged.AddListener(a => SetShowUnitNumberOnCounters());

        disableVanillaSoundtracks_toggle.onValueChanged.RemoveAllListeners();
        disableVanillaSoundtracks_toggle.isOn = PlayerSettings.GetInstance().DisableVanillaSoundtracks;
        disableVanillaSoundtracks_toggle.onValueChanged.AddListener(a => SetDisableVanillaSoundtracks());

        hideVisualCueForCoreUnits_toggle.onValueChanged.RemoveAllListeners();
        hideVisualCueForCoreUnits_toggle.isOn = PlayerSettings.GetInstance().HideVisualCueCoreUnits;
        hideVisualCueForCoreUnits_toggle.onValueChanged.AddListener(a => SetHideVisualCueForCoreUnits());

        instantWinter_toggle.onValueChanged.RemoveAllListeners();
        // Bound to InstantSeasonChange, which is flipped by SetInstantWinter.
        instantWinter_toggle.isOn = PlayerSettings.GetInstance().InstantSeasonChange;
        instantWinter_toggle.onValueChanged.AddListener(a => SetInstantWinter());

        zoneOfControl_toggle.onValueChanged.RemoveAllListeners();
        zoneOfControl_toggle.isOn = PlayerSettings.GetInstance().ZoneOfControl;
        zoneOfControl_toggle.onValueChanged.AddListener(a => SetZoneOfControl());

        upkeep_toggle.onValueChanged.RemoveAllListeners();
        upkeep_toggle.isOn = PlayerSettings.GetInstance().Upkeep;
        upkeep_toggle.onValueChanged.AddListener(a => SetUpkeep());

        displayUnitLevelOnCounter_toggle.onValueChanged.RemoveAllListeners();
        displayUnitLevelOnCounter_toggle.isOn = PlayerSettings.GetInstance().DisplayUnitsLevelOnCounter;
        displayUnitLevelOnCounter_toggle.onValueChanged.AddListener(a => SetDisplayUnitsLevelOnCounter());


        damageReductionAttackFrequency_toggle.onValueChanged.RemoveAllListeners();
        damageReductionAttackFrequency_toggle.isOn = PlayerSettings.GetInstance().DamageReductionRepeatedAttacks;
        damageReductionAttackFrequency_toggle.onValueChanged.AddListener(a => SetDamageReductionRepeatedAttacks());

        censoredGermany_toggle.onValueChanged.RemoveAllListeners();
        censoredGermany_toggle.isOn = PlayerSettings.GetInstance().CensoredGermany;
        censoredGermany_toggle.onValueChanged.AddListener(a => SetCensoredGermany());

        showUnitMovePath_toggle.onValueChanged.RemoveAllListeners();
        showUnitMovePath_toggle.isOn = PlayerSettings.GetInstance().ShowUnitMovePath;
        showUnitMovePath_toggle.onValueChanged.AddListener(a => SetShowUnitMovePath());

        prototypesDisabled_toggle.onValueChanged.RemoveAllListeners();
        prototypesDisabled_toggle.isOn = PlayerSettings.GetInstance().PrototypesDisabled;
        prototypesDisabled_toggle.onValueChanged.AddListener(a => SetPrototypesDisabled());

        noAAsupportInAirBattles_toggle.onValueChanged.RemoveAllListeners();
        noAAsupportInAirBattles_toggle.isOn = PlayerSettings.GetInstance().NoAAsupportDuringAirFight;
        noAAsupportInAirBattles_toggle.onValueChanged.AddListener(a => SetNoAASupportDuringAirFight());

        useNATOiconsByDefault_toggle.onValueChanged.RemoveAllListeners();
        useNATOiconsByDefault_toggle.isOn = PlayerSettings.GetInstance().UseNATObyDefault;
        useNATOiconsByDefault_toggle.onValueChanged.AddListener(a => SetNATOiconsByDefault());
    }

    void SetResolutionOnGameOpens()
    {
        // A null array means no resolution has been stored yet. The dropdown keeps its current
        // selection.
        if (PlayerSettings.GetInstance().Resolution == null)
        {
            return;
        }
        // Width is stored at [0, 0] and height at [1, 0]. The text is built in the same "width x
        // height" form as the options, so a stored 1600 and 900 matches the option "1600 x 900".
        string resolutionInfo = PlayerSettings.GetInstance().Resolution[0, 0].ToString() + " x " + PlayerSettings.GetInstance().Resolution[1, 0].ToString();
        for (int i = 0; i < resolution_dropdown.options.Count; i++)
        {
            // If the stored size is not offered by the current display, nothing matches and the
            // selection stays as it was.
            if (resolution_dropdown.options[i].text == resolutionInfo)
            {
                resolution_dropdown.value = i;
                break;
            }
        }
    }

    void SetZoomSpeedOnGameOpens()
    {
        // Setting value raises the slider's change event if the value differs. This method only
        // shows the stored factor and does not apply it anywhere.
        zoom_Slider.value = PlayerSettings.GetInstance().ZoomFactor;
        zoomSpeed_text.text = LocalizationManager.Translate("txt-zoom speed") + ": x" + StaticClass.Truncate(PlayerSettings.GetInstance().ZoomFactor, 1);
    }

    void SetVsyncOnGameOpens()
    {
        // Only 0, 1 and 2 have labels. Any other stored value leaves the text unchanged. This
        // method does not set QualitySettings.vSyncCount; only SetVSync does.
        if (PlayerSettings.GetInstance().VsyncValue == 0)
        {
            vsync_Text.text = "No Vsync";
        }
        if (PlayerSettings.GetInstance().VsyncValue == 1)
        {
            vsync_Text.text = "Every V blank";
        }
        if (PlayerSettings.GetInstance().VsyncValue == 2)
        {
            vsync_Text.text = "Every second V blank";
        }
        vsync_Slider.value = PlayerSettings.GetInstance().VsyncValue;
    }

    public void SetVSync()
    {
        // The slider value is cast to int, stored, and then applied directly as Unity's
        // vSyncCount. The labels here are fixed English strings, not translations.
        PlayerSettings.GetInstance().VsyncValue = (int)vsync_Slider.value;
        QualitySettings.vSyncCount = PlayerSettings.GetInstance().VsyncValue;
        if (PlayerSettings.GetInstance().VsyncValue == 0)
        {
            vsync_Text.text = "No Vsync";
        }
        if(PlayerSettings.GetInstance().VsyncValue == 1)
        {
            vsync_Text.text = "Every V blank";
        }
        if(PlayerSettings.GetInstance().VsyncValue == 2)
        {
            vsync_Text.text = "Every second V blank";
        }
    }
    void SetMaxFramerateOnGameOpens()
    {
        // SetValueWithoutNotify is used so loading does not raise the slider's change event.
        // Application.targetFrameRate is not applied here, only in SetFramerate. A stored 60 shows
        // as the translated caption, ": 60 ", then the translated fps suffix.
        framerate_slider.SetValueWithoutNotify(PlayerSettings.GetInstance().MaxFramerate);
        framerate_text.text = LocalizationManager.Translate("txt-framerate") + ": " + PlayerSettings.GetInstance().MaxFramerate.ToString() + " " + LocalizationManager.Translate("txt-fps");
    }

    void SetUnitSizeOnGameOpens()
    {
        // The stored size is passed to Truncate with 2, while the zoom factor in
        // SetZoomSpeedOnGameOpens is passed with 1.
        unitSize_Slider.value = PlayerSettings.GetInstance().UnitSize;
        unitsSize_text.text = LocalizationManager.Translate("txt-units size") + ": x" + StaticClass.Truncate(PlayerSettings.GetInstance().UnitSize, 2);
    }

    void RefreshDifficultyValue()
    {
        // The label comes from PlayerSettings' own localization of the current level, so this
        // reads the level but does not change it.
        difficulty_Text.text = PlayerSettings.GetInstance().GetLocalizedDifficulty(PlayerSettings.GetInstance().DifficultyLevel);
    }

    void SetVolumeOnGameOpens()
    {
        unitVolume_slider.value = PlayerSettings.GetInstance().UnitVolume;
        // The stored volume is multiplied by 100 before Truncate with 0, so a stored 0.75 is
        // passed as 75 and then shown with "%". Only the sliders and labels are set here; the
        // audio sources are not changed.
        unitsVolume_text.text = LocalizationManager.Translate("txt-units volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().UnitVolume*100,0).ToString()+"%";

        weatherVolume_slider.value = PlayerSettings.GetInstance().WeatherVolume;
        weatherVolume_text.text = LocalizationManager.Translate("txt-weather volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().WeatherVolume * 100, 0).ToString()+"%";

        musicVolume_slider.value = PlayerSettings.GetInstance().MusicVolume;
        musicVolume_text.text = LocalizationManager.Translate("txt-music volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().MusicVolume*100,0).ToString()+"%";

        UIVolume_slider.value = PlayerSettings.GetInstance().UIVolume;
        UIvolume_text.text = LocalizationManager.Translate("txt-UI volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().UIVolume * 100, 0).ToString()+"%";
    }

    void SetWinterDamageOnGameOpens()
    {
        winterDamage_Slider.value = PlayerSettings.GetInstance().WinterDamageValue;
        // The label reads the slider after the assignment, so it shows the value as the slider
        // holds it, clamped to the slider's range, rather than the raw stored number.
        winterDamage_Text.text = LocalizationManager.Translate("txt-winter damage modifier") + ": x" + winterDamage_Slider.value;
    }

    public void ChangeWinterDamage()
    {
        // The slider value is cast to int, so a value of 2.6 would be stored as 2.
        PlayerSettings.GetInstance().WinterDamageValue = (int)winterDamage_Slider.value;
        winterDamage_Text.text = LocalizationManager.Translate("txt-winter damage modifier") + ": x" + PlayerSettings.GetInstance().WinterDamageValue;
    }
    
    public void SetCameraBackgroundColor()
    {
        // Each call overwrites the stored color string with whatever text is in the field,
        // including an empty string.
        PlayerSettings.GetInstance().CameraBackgroundColor = cameraBackgroundColor_inputfield.text;
    }

    void SetRandomDamageModifierOnGameOpens()
    {
        randomDamageModifier_slider.value = PlayerSettings.GetInstance().RandomDamageModifier;
        // The stored modifier is shown as a whole percentage, so 15 appears as ": 15%".
        randomDamageModifier_text.text = LocalizationManager.Translate("txt-random damage modifier") + ": " + PlayerSettings.GetInstance().RandomDamageModifier + "%";
    }

    public void SetRandomDamageModifier()
    {
        // The value is cast to int before storing, and the label is rebuilt from the stored value.
        PlayerSettings.GetInstance().RandomDamageModifier = (int)randomDamageModifier_slider.value;
        randomDamageModifier_text.text = LocalizationManager.Translate("txt-random damage modifier") + ": " + PlayerSettings.GetInstance().RandomDamageModifier+"%";
    }

    void SetAutosavesAmountOnGameOpens()
    {
        autosavesAmount_slider.value = PlayerSettings.GetInstance().AutosavesAmount;
        // The number of autosaves is shown without a unit after the translated caption.
        autosavesAmount_text.text = LocalizationManager.Translate("sldr-autosaves amount") + ": " + PlayerSettings.GetInstance().AutosavesAmount;
    }

    public void SetAutosavesAmount()
    {
        // The value is cast to int and stored. Any use of it happens outside this class.
        PlayerSettings.GetInstance().AutosavesAmount = (int)autosavesAmount_slider.value;
        autosavesAmount_text.text = LocalizationManager.Translate("sldr-autosaves amount") + ": " + PlayerSettings.GetInstance().AutosavesAmount;
    }

    void SetAutosavesFrequencyOnGameOpens()
    {
        // The frequency is shown as a bare number, like the amount above.
        autosavesFrequency_slider.value = PlayerSettings.GetInstance().AutosavesFrequency;
        autosavesFrequency_text.text = LocalizationManager.Translate("sldr-autosaves frequency") + ": " + PlayerSettings.GetInstance().AutosavesFrequency;
    }

    public void SetAutosavesFrequency()
    {
        // The value is cast to int and stored. The label is rebuilt from the stored value.
        PlayerSettings.GetInstance().AutosavesFrequency = (int)autosavesFrequency_slider.value;
        autosavesFrequency_text.text = LocalizationManager.Translate("sldr-autosaves frequency") + ": " + PlayerSettings.GetInstance().AutosavesFrequency;
    }

    public void SetUnitSize()
    {
        // Unlike most slider handlers, the unit size is stored as a float with no cast.
        PlayerSettings.GetInstance().UnitSize = unitSize_Slider.value;
        unitsSize_text.text = LocalizationManager.Translate("txt-units size") + ": x" + StaticClass.Truncate(PlayerSettings.GetInstance().UnitSize, 2);
    }

    public void SetInfiniteAmmoFuel()
    {
        // All the boolean handlers follow this pattern: play the UI click, then invert the stored
        // value. They do not read the toggle's new state, so they depend on RefreshSettings having
        // synced toggle and store.
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel = !PlayerSettings.GetInstance().IsInfiniteAmmoAndFuel;
    }

    public void SetUnitSuffixOption()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().UnitSuffix = !PlayerSettings.GetInstance().UnitSuffix;
    }

    public void SetTechTreeOption()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().TechTree = !PlayerSettings.GetInstance().TechTree;
    }

    public void SetRealisticPlanesOption()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().RealisticPlanes = !PlayerSettings.GetInstance().RealisticPlanes;
    }

    public void SetPartisans()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Partisans = !PlayerSettings.GetInstance().Partisans;
    }

    public void SetShowUnitsStats()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().HideUnitsStats = !PlayerSettings.GetInstance().HideUnitsStats;
    }

    public void SetProductionTakesTime()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ProductionTakesTime = !PlayerSettings.GetInstance().ProductionTakesTime;
    }

    public void SetMoveCameraWithLeftClick()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().MoveCameraWithLeftClick = !PlayerSettings.GetInstance().MoveCameraWithLeftClick;
    }

    public void SetShowBorders()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ShowBorders = !PlayerSettings.GetInstance().ShowBorders;
    }

    public void SetFastAI()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().FastAI = !PlayerSettings.GetInstance().FastAI;
        // Fast AI rules out slow mode and fast allies. The other two are cleared both in the store
        // and on their toggles.
        if (PlayerSettings.GetInstance().FastAI)
        {
            PlayerSettings.GetInstance().IsAISlowMode = false;
            // SetIsOnWithoutNotify is required here. A notified change would run SetAISlowMode,
            // which inverts the freshly cleared false back to true.
            slowAIMode_Toggle.SetIsOnWithoutNotify(false);
            PlayerSettings.GetInstance().FastAllies = false;
            fastAIAllyOnly_toggle.SetIsOnWithoutNotify(false);
        }
    }

    public void SetOneMoreTilePlanes()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().OneMoreTilePlanes = !PlayerSettings.GetInstance().OneMoreTilePlanes;
    }

    public void SetPolicies()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Policies = !PlayerSettings.GetInstance().Policies;
    }

    public void SetManpower()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Manpower = !PlayerSettings.GetInstance().Manpower;
    }

    public void SetFiniteManpower()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().FiniteManpower = !PlayerSettings.GetInstance().FiniteManpower;
    }

    public void SetColorBlindMode()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ColorBlindMode = !PlayerSettings.GetInstance().ColorBlindMode;
    }

    public void SetConnectPublicChat()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().PublicChatOFF = !PlayerSettings.GetInstance().PublicChatOFF;
    }

    public void SetFastAllies()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().FastAllies = !PlayerSettings.GetInstance().FastAllies;
        // Fast allies rules out fast AI and slow mode, in the same way as SetFastAI. Turning it
        // off changes nothing else.
        if (PlayerSettings.GetInstance().FastAllies)
        {
            PlayerSettings.GetInstance().FastAI = false;
            // The other toggles are cleared silently so their flip handlers do not run and undo
            // the cleared values.
            fastAI_toggle.SetIsOnWithoutNotify(false);
            PlayerSettings.GetInstance().IsAISlowMode = false;
            slowAIMode_Toggle.SetIsOnWithoutNotify(false);
        }
    }

    public void SetHideBattlePreview()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().HideBattlePreview = !PlayerSettings.GetInstance().HideBattlePreview;
    }

    public void SetUnitsAlwaysBlink()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().UnitsAlwaysBlink = !PlayerSettings.GetInstance().UnitsAlwaysBlink;
    }

    public void SetInvertedMouseScroll()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().InvertedMouseSroll = !PlayerSettings.GetInstance().InvertedMouseSroll;
    }

    public void SetShowUnitNumberOnCounters()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ShowUnitsNumbersOnCounters = !PlayerSettings.GetInstance().ShowUnitsNumbersOnCounters;
    }

    public void SetDisableVanillaSoundtracks()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().DisableVanillaSoundtracks = !PlayerSettings.GetInstance().DisableVanillaSoundtracks;
    }

    public void SetHideVisualCueForCoreUnits()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().HideVisualCueCoreUnits = !PlayerSettings.GetInstance().HideVisualCueCoreUnits;
    }

    public void SetInstantWinter()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().InstantSeasonChange = !PlayerSettings.GetInstance().InstantSeasonChange;
    }

    public void SetZoneOfControl()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ZoneOfControl = !PlayerSettings.GetInstance().ZoneOfControl;
    }

    public void SetUpkeep()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Upkeep = !PlayerSettings.GetInstance().Upkeep;
    }

    public void SetShowUnitMovePath()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ShowUnitMovePath = !PlayerSettings.GetInstance().ShowUnitMovePath;
    }

    public void SetPrototypesDisabled()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().PrototypesDisabled = !PlayerSettings.GetInstance().PrototypesDisabled;
    }

    public void SetNoAASupportDuringAirFight()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().NoAAsupportDuringAirFight = !PlayerSettings.GetInstance().NoAAsupportDuringAirFight;
    }
    
    public void SetNATOiconsByDefault()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().UseNATObyDefault = !PlayerSettings.GetInstance().UseNATObyDefault;
    }

    public void SetDisplayUnitsLevelOnCounter()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().DisplayUnitsLevelOnCounter = !PlayerSettings.GetInstance().DisplayUnitsLevelOnCounter;
    }

    public void SetDamageReductionRepeatedAttacks()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().DamageReductionRepeatedAttacks = !PlayerSettings.GetInstance().DamageReductionRepeatedAttacks;
    }

    public void SetCensoredGermany()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().CensoredGermany = !PlayerSettings.GetInstance().CensoredGermany;
        // The new value is also copied to MainMenu's static field, so MainMenu sees it without
        // reading PlayerSettings.
        MainMenu.censoredGermany = PlayerSettings.GetInstance().CensoredGermany;
    }

    public void SetBlinkInactiveUnits()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().BlinkInactiveUnits = !PlayerSettings.GetInstance().BlinkInactiveUnits;
    }

    public void SetOverrun()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Overrun = !PlayerSettings.GetInstance().Overrun;
    }

    public void SetUnitIsDoneIndicator()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().UnitIsDoneIndicator = !PlayerSettings.GetInstance().UnitIsDoneIndicator;
    }

    public void SetQuick2RespondOption()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Quick2RespondOption = !PlayerSettings.GetInstance().Quick2RespondOption;
    }

    public void ShowClouds()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ShowClouds = !PlayerSettings.GetInstance().ShowClouds;
    }

    public void MoreContrast()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().MoreContrastSelectedUnit = !PlayerSettings.GetInstance().MoreContrastSelectedUnit;
    }

    public void AutomaticallyHidePopups()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().AutomaticallyHidePopups = !PlayerSettings.GetInstance().AutomaticallyHidePopups;
    }

    public void ManageFullscreen()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().Fullscreen = !PlayerSettings.GetInstance().Fullscreen;
        // The new mode takes effect at once: exclusive fullscreen when on, windowed when off.
        if (PlayerSettings.GetInstance().Fullscreen)
        {
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        }
        else
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
        }
    }

    public void SetQuickMovement()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsQuickMovement = !PlayerSettings.GetInstance().IsQuickMovement;
    }

    public void SetHistoricalFocuses()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ISHistoricalFocus = !PlayerSettings.GetInstance().ISHistoricalFocus;
    }

    public void SetResolution()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        string resolutionWidth = "";
        string resolutionHeight = "";
        // The selected option's text, for example "1920 x 1080", is split by counting spaces.
        string resolutionInfo = resolution_dropdown.options[resolution_dropdown.value].text;
        int spaceUsed = 0;

        // This collects characters up to and including the first space, giving "1920 ". int.Parse
        // accepts the trailing space by default.
        foreach (char c in resolutionInfo)
        {
            resolutionWidth += c;
            if (c == ' ')
                break;
        }
        spaceUsed = 0;
        foreach (char c in resolutionInfo)
        {
            // Characters from the second space onward are kept, giving " 1080". The space is
            // counted before the check, so the space itself is included, and int.Parse accepts the
            // leading space.
            if (c == ' ')
            {
                spaceUsed++;
            }
            if (spaceUsed == 2)
            {
                resolutionHeight += c;
            }
        }
        // A new array replaces the stored one. Only [0, 0] for width and [1, 0] for height are
        // filled, matching what SetResolutionOnGameOpens reads.
        PlayerSettings.GetInstance().Resolution = new int[2, 2];
        PlayerSettings.GetInstance().Resolution[0, 0] = int.Parse(resolutionWidth);
        PlayerSettings.GetInstance().Resolution[1, 0] = int.Parse(resolutionHeight);

        // The stored fullscreen flag decides the mode, so changing the resolution keeps the
        // current fullscreen choice.
        if (PlayerSettings.GetInstance().Fullscreen)
        {
            Screen.SetResolution(int.Parse(resolutionWidth), int.Parse(resolutionHeight), FullScreenMode.ExclusiveFullScreen);
        }
        else
        {
            Screen.SetResolution(int.Parse(resolutionWidth), int.Parse(resolutionHeight), FullScreenMode.Windowed);
        }
    }

    public void SetAISlowMode()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsAISlowMode = !PlayerSettings.GetInstance().IsAISlowMode;
        // Slow mode rules out both fast options. Their toggles are cleared without notify so their
        // flip handlers do not turn them back on.
        if (PlayerSettings.GetInstance().IsAISlowMode)
        {
            PlayerSettings.GetInstance().FastAI = false;
            fastAI_toggle.SetIsOnWithoutNotify(false);
            PlayerSettings.GetInstance().FastAllies = false;
            fastAIAllyOnly_toggle.SetIsOnWithoutNotify(false);
        }
    }

    public void SetComplexSupplies()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ComplexSupplies = !PlayerSettings.GetInstance().ComplexSupplies;
    }

    public void SetFogOfWar()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsFogOfWar = !PlayerSettings.GetInstance().IsFogOfWar;
    }

    public void SetShowInfoTile()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ShowInfoTile = !PlayerSettings.GetInstance().ShowInfoTile;
    }

    public void SetMoveCameraWithMouseOnEdge()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().MoveCameraWithMouseOnEdge = !PlayerSettings.GetInstance().MoveCameraWithMouseOnEdge;
    }

    public void SetShowTooltips()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().ShowTooltips = !PlayerSettings.GetInstance().ShowTooltips;
    }

    public void SetMoveCameraToMousePosWhenZooming()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().MoveCameraToMousePosWhenZooming = !PlayerSettings.GetInstance().MoveCameraToMousePosWhenZooming;
    }

    public void SetCameraMovementTracking()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().FollowAIMoves = !PlayerSettings.GetInstance().FollowAIMoves;
    }

    public void SetWeather()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsWeather = !PlayerSettings.GetInstance().IsWeather;
    }

    public void SetWeatherParticles()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsWeatherParticles = !PlayerSettings.GetInstance().IsWeatherParticles;
    }

    public void SetMorale()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        PlayerSettings.GetInstance().IsMorale = !PlayerSettings.GetInstance().IsMorale;
    }

    public void SetHarderDifficulty()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The level never goes above 4. At 3 it becomes 4; at 4 it stays 4. The label is refreshed
        // either way.
        if (PlayerSettings.GetInstance().DifficultyLevel + 1 <= 4)
        {
            PlayerSettings.GetInstance().DifficultyLevel++;
        }
        RefreshDifficultyValue();

    }

    public void SetEasierDifficulty()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // The level never goes below 1. At 2 it becomes 1; at 1 it stays 1.
        if (PlayerSettings.GetInstance().DifficultyLevel - 1 >= 1)
        {
            PlayerSettings.GetInstance().DifficultyLevel--;
        }
        RefreshDifficultyValue();
    }

    public void ChangeMusicVolume()
    {
        PlayerSettings.GetInstance().MusicVolume = musicVolume_slider.value;
        // Music and UI volume are applied to their SoundManager sources immediately. Unit and
        // weather volume are only stored and shown here.
        SoundManager.instance.music_Source.volume = PlayerSettings.GetInstance().MusicVolume;
        musicVolume_text.text = LocalizationManager.Translate("txt-music volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().MusicVolume*100, 0).ToString()+"%";
    }

    public void ChangeUnitVolume()
    {
        PlayerSettings.GetInstance().UnitVolume = unitVolume_slider.value;
        unitsVolume_text.text = LocalizationManager.Translate("txt-units volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().UnitVolume*100, 0).ToString()+"%";
    }

    public void ChangeUIVolume_Slider()
    {
        PlayerSettings.GetInstance().UIVolume = UIVolume_slider.value;
        // The UI source's volume changes right away, so later clicks already play at the new
        // level.
        SoundManager.instance.UI_Source.volume = PlayerSettings.GetInstance().UIVolume;
        UIvolume_text.text = LocalizationManager.Translate("txt-UI volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().UIVolume*100,0).ToString()+"%";
    }

    public void ChangeWeatherVolume()
    {
        // Only the stored value and label change here. No audio source is touched.
        PlayerSettings.GetInstance().WeatherVolume = weatherVolume_slider.value;
        weatherVolume_text.text = LocalizationManager.Translate("txt-weather volume setting") + ": " + StaticClass.Truncate(PlayerSettings.GetInstance().WeatherVolume*100,0).ToString()+"%";
    }

    public void SetFramerate()
    {
        PlayerSettings.GetInstance().MaxFramerate = (int)framerate_slider.value;
        // The new cap is applied at once through Application.targetFrameRate as well as stored.
        Application.targetFrameRate = PlayerSettings.GetInstance().MaxFramerate;
        framerate_text.text = LocalizationManager.Translate("txt-framerate") + ": " + PlayerSettings.GetInstance().MaxFramerate.ToString() + " " + LocalizationManager.Translate("txt-fps");
    }

    public void ChangeMouseZoomSensivity()
    {
        // The float is stored without rounding. Only the label goes through Truncate.
        PlayerSettings.GetInstance().ZoomFactor = zoom_Slider.value;
        zoomSpeed_text.text = LocalizationManager.Translate("txt-zoom speed") + ": x" + StaticClass.Truncate(PlayerSettings.GetInstance().ZoomFactor, 1);
    }

    public void OpenCustomMusicFolder()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Asks the operating system to open the folder under Application.persistentDataPath.
        Process.Start(Application.persistentDataPath + "/Custom musics");
    }

    public void OpenCustomUnitSounds()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Same as OpenCustomMusicFolder, but for the unit sounds folder under the same data path.
        Process.Start(Application.persistentDataPath + "/Custom unit sounds");
    }

    void SetKeyBindingsOnGameOpens()
    {
        // Every button is compared with every public property of PlayerSettings. A button whose
        // name matches no property keeps its current text.
        foreach (Button b in keysButtonsElement)
        {
            foreach (PropertyInfo prop in PlayerSettings.GetInstance().GetType().GetProperties())
            {
                if(b!= null && b.gameObject.name == prop.Name)
                {
                    // The bound value's ToString becomes the text of the first TextMeshProUGUI
                    // found under the button.
                    b.GetComponentInChildren<TextMeshProUGUI>().text = prop.GetValue(PlayerSettings.GetInstance()).ToString();
                }
            }
        }
    }

    public void SetNewKey()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        // Raising the static flag makes Update start polling on the next frames. The name of the
        // button that is currently selected is taken as the binding to change, so this must run
        // from that button's click.
        listeningForNewKeybind = true;
        keyToChangeName = EventSystem.current.currentSelectedGameObject.name;
        foreach (PropertyInfo prop in PlayerSettings.GetInstance().GetType().GetProperties())
        {
            if (prop.Name == keyToChangeName)
            {
                // The old binding is cleared and the labels are redrawn before any key is read, so
                // the button no longer shows the previous key while waiting.
                prop.SetValue(PlayerSettings.GetInstance(), null); 
                SetKeyBindingsOnGameOpens();
                break;
            }
        }

    }

    void ListenForNewKey()
    {
        // KeyCode values are checked in enum order, and the first one held this frame wins. Mouse
        // and joystick buttons are KeyCode members too, so they can also be captured.
        foreach (KeyCode kcode in Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKey(kcode))
            {
                SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
                // The flag is cleared as soon as a key is seen, so Update stops polling after this
                // frame.
                listeningForNewKeybind = false;
                foreach (PropertyInfo prop in PlayerSettings.GetInstance().GetType().GetProperties())
                {
                    if (prop.Name == keyToChangeName)
                    {
                        if (kcode == KeyCode.Escape)//Press escape to unbind
                        {
                            prop.SetValue(PlayerSettings.GetInstance(), null);
                        }
                        else
                        {
                            // Any key except Escape is stored as the boxed KeyCode, so the target
                            // property must accept a KeyCode.
                            prop.SetValue(PlayerSettings.GetInstance(), kcode);
                        }
                        // Labels are redrawn and the method returns, so a single press sets
                        // exactly one binding even if several keys are held.
                        SetKeyBindingsOnGameOpens();
                        return;
                    }
                }
            }
        }
    }
}
