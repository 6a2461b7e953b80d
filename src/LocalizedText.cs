/// <summary>
/// Puts the translated text for one key onto the TextMeshProUGUI on the same GameObject. In Start
/// it checks for that component and then, as the flags ask, takes the font from
/// SceneTranslator.instance and writes the text. SceneTranslator also calls the Translate overloads
/// on each instance under its UI parent. Both overloads log an error and stop when key is null or
/// the component is missing, and they fetch the component again on every call.
/// hasTextComponentAssigned is set to true on success and never cleared. The text comes from
/// LocalizationManager.Translate, so the active locale must already be built.
/// </summary>
public class LocalizedText : UnityEngine.MonoBehaviour
{
    [UnityEngine.Header("Setup")]
    public bool updateFontOnAwake = false;
    public bool translateOnAwake = false;
    [UnityEngine.Space]
    public string key;

    [UnityEngine.Space]
    [UnityEngine.Header("DEBUG / INFOS")]
    public bool hasTextComponentAssigned = false;
    public TMPro.TextMeshProUGUI textMeshProUGUI;

    private void Start()
    {
        if (!TryGetComponent(out textMeshProUGUI))
        {
            UnityEngine.Debug.LogError("No text component on this object : " + gameObject.name, gameObject);
            return;
        }
        hasTextComponentAssigned = true;
        if (updateFontOnAwake) textMeshProUGUI.font = SceneTranslator.instance.GetActiveFontAsset();
        if (translateOnAwake) Translate();
    }


    public void Translate()
    {
        if(key == null)
        {
            UnityEngine.Debug.LogError("The key for this localized text is null : " + gameObject.name, gameObject);
            return;
        }
        if (!TryGetComponent(out textMeshProUGUI))
        {
            UnityEngine.Debug.LogError("No text component on this object : " + gameObject.name, gameObject);
            return;
        }
        hasTextComponentAssigned = true;

        textMeshProUGUI.text = LocalizationManager.Translate(key);
    }

    public void Translate(TMPro.TMP_FontAsset p_fontAsset)
    {
        if (key == null)
        {
            UnityEngine.Debug.LogError("The key for this localized text is null : " + gameObject.name, gameObject);
            return;
        }
        if (!TryGetComponent(out textMeshProUGUI))
        {
            UnityEngine.Debug.LogError("No text component on this object : " + gameObject.name, gameObject);
            return;
        }
        hasTextComponentAssigned = true;

        textMeshProUGUI.font = p_fontAsset;
        textMeshProUGUI.text = LocalizationManager.Translate(key);
    }
}
