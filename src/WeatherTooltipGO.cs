/*
 * Builds the weather tooltip shown while the pointer is over this element. On pointer enter it
 * replaces the old slots with one WeatherSlotGO for the current turn, followed by one per entry of
 * the map's full forecast. Each slot shows a sprite from UIManager, a turn label and an accuracy.
 * While the tooltip is active, Update keeps it at the mouse, pivoting toward the screen centre and
 * limiting its anchored position to the canvas size.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

[Serializable]
public class WeatherPredictionData
{
    public int turnNumber;
    public DateTime date;
    public WeatherType actualWeather;
    public WeatherType predictedWeather;
    public float predictionAccuracy;
}

public class WeatherSlotGO : MonoBehaviour
{
	[Header("Setup")]
	[SerializeField] private UnityEngine.UI.Image _image;
	[SerializeField] private TextMeshProUGUI _predictionAccuracy_text;
	[SerializeField] private TextMeshProUGUI _turnCount_text;

    public void Setup(WeatherPredictionData p_weatherPredictionData)
    {
		this._image.sprite = UIManager.instance.GetWeatherSprite(p_weatherPredictionData);

		// The current turn gets the current-weather label and no accuracy. Other turns show the
		// translated turn word, a space and the number, for example 5, with accuracy 80 shown as
		// 80%.
		if(p_weatherPredictionData.turnNumber == GameData.GetInstance().map.turnCount)
        {
			this._turnCount_text.text = LocalizationManager.Translate("txt-current weather");
			this._predictionAccuracy_text.text = string.Empty;
			return;
        }

		this._turnCount_text.text = LocalizationManager.Translate("txt-turn") + " " + p_weatherPredictionData.turnNumber;
		this._predictionAccuracy_text.text = p_weatherPredictionData.predictionAccuracy+"%";
    }
}
public class WeatherTooltipGO : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Setup")]
    [SerializeField] private GameObject _tooltip;
    [SerializeField] private Transform _parentForSlots;
    [SerializeField] private WeatherSlotGO _weatherSlot_prefab;

    private RectTransform _canvas_RectTransform;

    private void Start()
    {
        this._canvas_RectTransform = _tooltip.transform.parent.gameObject.GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (!_tooltip.activeSelf)
        {
            return;
        }
        
        // Each axis pivots at 1 when the mouse is past the screen midpoint and at 0 otherwise, so
        // the tooltip extends toward the centre. For example, a mouse near the right edge puts the
        // tooltip's right side at the cursor.
        var pivotX = Input.mousePosition.x > Screen.width  / 2f ? 1 : 0;
        var pivotY = Input.mousePosition.y > Screen.height / 2f ? 1 : 0;
        (_tooltip.transform as RectTransform).pivot = new Vector2(pivotX, pivotY);

        var parentPosition = _tooltip.transform.GetComponent<RectTransform>().anchoredPosition;
        // If the tooltip's right or top edge would pass the canvas size, the anchored x or y is
        // pulled back to canvas size minus tooltip size.
        if (parentPosition.x + _tooltip.GetComponent<RectTransform>().rect.width > _canvas_RectTransform.rect.width)
        {
            parentPosition.x = _canvas_RectTransform.rect.width - _tooltip.GetComponent<RectTransform>().rect.width;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = parentPosition;
        }
        if (parentPosition.y + _tooltip.GetComponent<RectTransform>().rect.height > _canvas_RectTransform.rect.height)
        {
            parentPosition.y = _canvas_RectTransform.rect.height - _tooltip.GetComponent<RectTransform>().rect.height;
            _tooltip.transform.GetComponent<RectTransform>().anchoredPosition = parentPosition;
        }

        _tooltip.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.SetActive(true);

        foreach (WeatherSlotGO child in _parentForSlots.GetComponentsInChildren<WeatherSlotGO>(true))
        {
            Destroy(child.gameObject);
        }

        {
            // The current turn is prepended as its own slot, taken from Turns.isRaining, with
            // prediction equal to the actual weather at 100 accuracy. Its turnNumber equals
            // turnCount, so the slot shows the current-weather label.
            WeatherPredictionData firstSlot = new WeatherPredictionData();
            firstSlot.turnNumber = GameData.GetInstance().map.turnCount;
            firstSlot.actualWeather = Turns.isRaining ? WeatherType.BAD : WeatherType.CLEAR;
            firstSlot.predictedWeather = firstSlot.actualWeather;
            firstSlot.date = GameData.GetInstance().map.Date;
            firstSlot.predictionAccuracy = 100;

            var weatherPredictionData = GameData.GetInstance().map.GetWeatherPredictionData(ForecastType.FULL);
            weatherPredictionData.Insert(0, firstSlot);
            foreach (var weatherData in weatherPredictionData)
            {
                // With weather off in the player settings or on the map, every slot, the current
                // one included, shows clear weather at 100 accuracy.
                if(!PlayerSettings.GetInstance().IsWeather || GameData.GetInstance().map.DisableWeather)
                {
                    weatherData.actualWeather = WeatherType.CLEAR;
                    weatherData.predictedWeather = WeatherType.CLEAR;
                    weatherData.predictionAccuracy = 100;
                }

                Instantiate(_weatherSlot_prefab, _parentForSlots).Setup(weatherData);
            }

            // Recomputes layout now so the tooltip rect reflects the new slots before Update reads
            // its size.
            _tooltip.GetComponent<RectTransform>().ForceUpdateRectTransforms();
            Canvas.ForceUpdateCanvases();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(_tooltip)
        {
            _tooltip.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Hides the tooltip when this object is disabled, since no pointer exit may arrive then;
        // the Unity null check skips a destroyed tooltip.
        if (_tooltip)
        {
            _tooltip.SetActive(false);
        }
    }
}
