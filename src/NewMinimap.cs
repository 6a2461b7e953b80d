/*
 * Drives a minimap drawn by a second orthographic camera into a RawImage. On Awake it places that
 * camera from the map size held in GameData and picks its starting orthographic size from two
 * animation curves. While the pointer is over the image, Update zooms the minimap camera with the
 * scroll wheel and pans it while a press is held, with step sizes tied to the current zoom. A
 * press released within 0.25 seconds counts as a click: OnPointerUp maps it into the camera's
 * viewport, casts a ray to a plane and starts a coroutine that glides the main camera there. The
 * pointer handlers share the hover and drag flags that Update reads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NewMinimap : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Camera             minimapCamera;
    public RawImage           RawImage;
    public RenderTexture      texture;
    public SpriteRenderer     rectangle;

    /// <summary>
    /// These curves take a map side length, normalised between _minMapSize and _maxMapSize, and
    /// return a factor on _maxZoomLevel times the camera's starting orthographic size; the width
    /// curve serves wide and square maps, the height curve tall ones.
    /// </summary>
    [SerializeField] private AnimationCurve _camSize_width;
    [SerializeField] private AnimationCurve _camSize_height;

    /// <summary>
    /// Set by OnPointerEnter and OnPointerExit; Update only zooms or pans while it is true, and
    /// OnPointerDown only starts a drag while it is true.
    /// </summary>
    bool _isMouseOverMiniMap = false;
    /// <summary>
    /// True from a press made over the minimap until the next release.
    /// </summary>
    bool _dragging;
    //Common variables.
    float _clickDownTime, _clickUpTime;

    //Necessary vars.

    [Header("Camera initial zoom level")]
    [SerializeField]
    float _minZoomLevel = 5.0f;
    /// <summary>
    /// These bounds apply only to the starting size computed in Awake; scroll zoom in Update is
    /// clamped to its own fixed range of 15 to 500.
    /// </summary>
    [SerializeField]
    float _maxZoomLevel = 200.0f;

    /// <summary>
    /// Side lengths that InverseLerp maps to 0 and 1 before a curve is read; sizes outside this
    /// range clamp to those ends, e.g. with the defaults a side of 151 gives (151 - 1) / (300 - 1),
    /// about 0.50.
    /// </summary>
    [SerializeField]
    float _minMapSize = 1.0f;
    [SerializeField]
    float _maxMapSize = 300.0f;

    void Awake()
    {
        // Set Cam pos
        minimapCamera.transform.position = new Vector3(GameData.GetInstance().map.SizeX*2.2f, GameData.GetInstance().map.SizeY * 2.53433f, -100.0f);

        // Calculate zoom level and clamp it
        float t;
        // Picks the curve for the longer side; a square map falls to the last branch, which reads
        // the width curve just like the first.
        if (GameData.GetInstance().map.SizeX > GameData.GetInstance().map.SizeY)
        {
            t = _camSize_width.Evaluate(Mathf.InverseLerp(_minMapSize, _maxMapSize, GameData.GetInstance().map.SizeX));
        }
        else if(GameData.GetInstance().map.SizeY > GameData.GetInstance().map.SizeX)
        {
            t = _camSize_height.Evaluate(Mathf.InverseLerp(_minMapSize, _maxMapSize, GameData.GetInstance().map.SizeY));
        } else
        {
            t = _camSize_width.Evaluate(Mathf.InverseLerp(_minMapSize, _maxMapSize, GameData.GetInstance().map.SizeX));
        }   

        // The curve value scales the camera's inspector orthographic size times _maxZoomLevel, and
        // the result is kept in 5..200 by default; e.g. an inspector size of 1 and a curve value
        // of 0.1 give 1 * 200 * 0.1 = 20.
        t = Mathf.Clamp((minimapCamera.orthographicSize * _maxZoomLevel) * t, _minZoomLevel, _maxZoomLevel);
        minimapCamera.orthographicSize = t;

       // Set MinimapCam visible.
        minimapCamera.gameObject.SetActive(true);

        // Set Size of texture
        RawImage.rectTransform.sizeDelta = new Vector2(64, 64);
        // Zeroing both offsets makes the rect match its anchors exactly, which also sets the
        // sizeDelta assigned just before back to zero.
        RawImage.rectTransform.offsetMax = Vector3.zero;
        RawImage.rectTransform.offsetMin = Vector3.zero;

    }

    /// <summary>
    /// The minimap camera's active state follows this component's enabled state, so it is switched
    /// on here and off in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        // Set MinimapCam visible.
        minimapCamera.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
       // hide MinimapCam.
        minimapCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// The rectangle sprite is resized every frame from the main camera's orthographic size, e.g. a
    /// size of 10 gives 33 by 20.
    /// </summary>
    private void Update()
    {
        // Update rect size
        rectangle.size = new Vector2(Camera.main.orthographicSize * 3.3f, Camera.main.orthographicSize * 2.0f);

        // Mouse Over minimap.
        if (_isMouseOverMiniMap)
        {

            //Change camera zoom level.
            if (Input.GetAxis("Mouse ScrollWheel") != 0f)
            {
                // A positive axis value shrinks the orthographic size; beyond size 45 each step is
                // three times larger, e.g. a value of 0.1 takes size 60 to 58.5 but size 30 only
                // to 29.5, and the result is then kept in 15..500.
                float val = Input.GetAxis("Mouse ScrollWheel");
                // if zoomed out
                if(minimapCamera.orthographicSize > 45)
                {
                    minimapCamera.orthographicSize -= val * 15;
                } else
                {
                    minimapCamera.orthographicSize -= val * 5;
                }
                
                minimapCamera.orthographicSize = Mathf.Clamp(minimapCamera.orthographicSize, 15, 500);
            }

            //Check if we're dragging.
            if (_dragging)
            {
                //currently far zoomed out
                if(minimapCamera.orthographicSize > 40)
                {
                    // Mouse deltas are negated so the view moves against the pointer; speed falls
                    // with zoom: 10 per unit above size 40, 5 horizontally and 10 vertically above
                    // 20, and 2 at 20 or below.
                    minimapCamera.transform.position += new Vector3(
                    Input.GetAxis("Mouse X") * 10
                        * -1,
                    Input.GetAxis("Mouse Y") * 10
                        * -1,
                    0);
                }
                //currently semi
                else if(minimapCamera.orthographicSize > 20)
                {
                    minimapCamera.transform.position += new Vector3(
                    Input.GetAxis("Mouse X") * 5
                        * -1,
                    Input.GetAxis("Mouse Y") * 10
                        * -1,
                    0);
                }
                //currently zoomed in
                else
                {
                    minimapCamera.transform.position += new Vector3(
                    Input.GetAxis("Mouse X") * 2
                        * -1,
                    Input.GetAxis("Mouse Y") * 2
                        * -1,
                    0);
                }
            }
        }
    }

    /// <summary>
    /// The EventSystem calls these handlers for this object's UI rect; they only set the flags and
    /// times that Update and OnPointerUp read.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        _isMouseOverMiniMap = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isMouseOverMiniMap = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A drag only starts for a press made while the pointer is over the minimap; the press
        // time is recorded either way for the click test.
        if (_isMouseOverMiniMap)
            _dragging = true;
        else
            _dragging = false;

        _clickDownTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _dragging = false;

        // Elapsed press time; a release under 0.25 s counts as a click, e.g. down at 3.00 and up
        // at 3.20 gives 0.20.
        _clickUpTime = Time.time - _clickDownTime;//Calculate time between mouseDown and mouseUp.

        //Check if we've clicked on the minimap.
        if (_clickUpTime < 0.25f)
        {
            //Calculate Click pos.
            Vector2 Coordinate;
            // Passing a null camera treats the canvas as Screen Space Overlay; if the screen point
            // cannot be mapped into the rect, the click is ignored.
            if (
                !RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    RawImage.rectTransform,
                    eventData.position,
                    null,
                    out Coordinate)
            )
            {
                return;
            }

            Rect imageSize = RawImage.rectTransform.rect;

            //Convert Coordinates.
            Coordinate.x = Coordinate.x / imageSize.width + RawImage.rectTransform.pivot.x;
            // Local coordinates are relative to the pivot, so dividing by the size and adding the
            // pivot gives viewport coordinates; e.g. with a centre pivot in a 64-wide rect, x = 16
            // gives 16 / 64 + 0.5 = 0.75.
            Coordinate.y = Coordinate.y / imageSize.height + RawImage.rectTransform.pivot.y;

            // Get ray from Click point.
            Ray ray = minimapCamera.ViewportPointToRay(Coordinate);

            // Calculate world position.
            var groundPlane = new Plane(Vector3.up, Vector3.zero);
            float rayDistance;
            groundPlane.Raycast(ray, out rayDistance);
            // Only the x and y of this point are used below; the main camera keeps its own z while
            // it glides.
            Vector3 point = ray.GetPoint(rayDistance);

            // Lerp there.
            StartCoroutine(LerpFromTo(
                Camera.main.transform.position,
                new Vector3(
                    point.x,
                    point.y,
                    Camera.main.transform.position.z
                ),
                .3f));
        }
    }

    /// <summary>
    /// Moves the main camera from pos1 toward pos2 one step per frame for duration seconds, e.g.
    /// 0.3 s at 60 frames per second is about 18 steps; after the loop, z is set to -80 instead of
    /// pos2.z.
    /// </summary>
    IEnumerator LerpFromTo(Vector3 pos1, Vector3 pos2, float duration)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            Camera.main.transform.position = Vector3.Lerp(pos1, pos2, t / duration);
            yield return 0;
        }
        Camera.main.transform.position = new Vector3(pos2.x, pos2.y, -80.0f);
    }
}
