/// <summary>
/// Translates every LocalizedText under one UI parent and swaps fonts when the language moves into
/// or out of the CNS, CNT, KR and JP group. Awake publishes the component in the static instance,
/// which LocalizedText reads for its font, and Start runs TranslateScene when
/// _translateSceneOnStart is set. TranslateScene compares the language in PlayerSettings with the
/// one it saw last. It picks a new font through GetFontToUse only when that comparison calls for
/// it, and it records the language afterwards.
/// </summary>
public class SceneTranslator : UnityEngine.MonoBehaviour
{
    public static SceneTranslator instance;

    [UnityEngine.Header("Setup")]
    [UnityEngine.SerializeField] private bool _translateSceneOnStart = true;
    [UnityEngine.SerializeField] private UnityEngine.Transform _UI_parent;

    [UnityEngine.SerializeField] private TMPro.TMP_FontAsset _EU_font;
    [UnityEngine.SerializeField] private TMPro.TMP_FontAsset _CN_font;
    [UnityEngine.SerializeField] private TMPro.TMP_FontAsset _JP_font;
    [UnityEngine.SerializeField] private TMPro.TMP_FontAsset _KR_font;

    private LocalizedText[] _localizedTexts;
    private TMPro.TMP_FontAsset _activeFontAsset;
    /// <summary>
    /// Starts at the enum's default value, so the first TranslateScene compares against that value
    /// rather than against an earlier choice.
    /// </summary>
    private GameLanguages _previousGameLanguage;

    private void Awake()
    {
        // With several SceneTranslators loaded, the last one to wake is the one that instance
        // refers to.
        instance = this;
    }

    private void Start()
    {
        if (_translateSceneOnStart) TranslateScene();
    }

    public void TranslateScene()
    {
        GameLanguages currentGameLanguage = PlayerSettings.GetInstance().Language;
        bool fontChanged = false;
        // A font switch happens only when the language differs and either side is CNS, CNT, KR or
        // JP. EN to FR keeps the font, while EN to JP, JP to KR and KR to EN all switch.
        if (_previousGameLanguage != currentGameLanguage)
        {
            fontChanged = currentGameLanguage == GameLanguages.CNS || currentGameLanguage == GameLanguages.CNT || currentGameLanguage == GameLanguages.KR || currentGameLanguage == GameLanguages.JP;
            if (!fontChanged)
            {
                fontChanged = _previousGameLanguage == GameLanguages.CNS || _previousGameLanguage == GameLanguages.CNT || _previousGameLanguage == GameLanguages.KR || _previousGameLanguage == GameLanguages.JP;
            }
        }
        if (fontChanged)
        {
            _activeFontAsset = GetFontToUse(PlayerSettings.GetInstance().Language);
        }
        // Passing true includes inactive children, so hidden panels are translated as well.
        _localizedTexts = _UI_parent.GetComponentsInChildren<LocalizedText>(true);
        for (int i = 0; i < _localizedTexts.Length; i++)
        {
            // Without a switch, each text keeps its existing font and only its text changes.
            if (fontChanged) _localizedTexts[i].Translate(_activeFontAsset);
            else _localizedTexts[i].Translate();
        }
        _previousGameLanguage = PlayerSettings.GetInstance().Language;
    }

    public TMPro.TMP_FontAsset GetActiveFontAsset()
    {
        return _activeFontAsset;
    }

    /// <summary>
    /// NO and CA have no case here and fall to the default, _EU_font.
    /// </summary>
    private TMPro.TMP_FontAsset GetFontToUse(GameLanguages p_gameLanguage)
    {
        switch (p_gameLanguage)
        {
            case GameLanguages.EN: return _EU_font;
            case GameLanguages.FR: return _EU_font;
            case GameLanguages.IT: return _EU_font;
            case GameLanguages.RU: return _EU_font;
            case GameLanguages.DE: return _EU_font;
            case GameLanguages.ES: return _EU_font;
            case GameLanguages.GR: return _EU_font;
            case GameLanguages.NL: return _EU_font;
            case GameLanguages.PL: return _EU_font;
            case GameLanguages.PT: return _EU_font;
            case GameLanguages.FI: return _EU_font;
            case GameLanguages.CZ: return _EU_font;
            case GameLanguages.TR: return _EU_font;
            case GameLanguages.SE: return _EU_font;

            case GameLanguages.CNS: return _CN_font;
            case GameLanguages.CNT: return _CN_font;
            case GameLanguages.JP: return _JP_font;
            case GameLanguages.KR: return _KR_font;
            default: return _EU_font;
        }
    }
}
