/*
 * Drives the gameplay map camera. At start it places and zooms the orthographic camera from the
 * map size. Each frame it then reads the map-jump keys, mouse drag, scroll or key zoom, keyboard
 * panning and screen-edge scrolling in that order, and clamps the position to limits derived from
 * the map. While a UI panel is open every camera input is skipped, and the first free frame
 * afterwards cancels any drag. Outside the editor the same Update starts or stops a coroutine that
 * fades the current player's idle units in and out, and toggles the cloud layer by zoom level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Photon.Pun;
using TMPro;

public class CameraGO : MonoBehaviour {

    public Camera cam;

    /// <summary>
    /// World units per second of panning per unit of orthographic size, shared by keyboard and edge
    /// scrolling. At size 50 the camera moves 100 units per second.
    /// </summary>
    private float camSpeedMultiplier = 2f;

    /// <summary>
    /// Overwritten by Zooming on every frame it isn't skipped, to 30 or 6 times the player's zoom
    /// setting, so the inspector value only matters until then.
    /// </summary>
    public  float zoomFactor = 3f;
    public  float zoomLerpSpeed = 15f;
    /// <summary>
    /// Bounds for targetZoom during play. These differ from the _minZoomLevel/_maxZoomLevel pair,
    /// which only limits the zoom chosen in Start.
    /// </summary>
    public  int maxZoom = 1000;
    public  int minZoom = 5;
    public GameObject clouds;

    /// <summary>
    /// Set in Awake, so it refers to whichever CameraGO woke last.
    /// </summary>
    public static CameraGO instance;

    #region Private fields

    private Vector2 mouseClickPos;
    private Vector2 mouseCurrentPos;
    /// <summary>
    /// Set while a UI panel blocks input, so the first free frame afterwards can drop a drag begun
    /// before the panel opened.
    /// </summary>
    private bool retablishCamPos = false;

    private float camsize;
    private float camSpeed;

    /// <summary>
    /// Orthographic size the camera eases toward. Zooming moves it by input and clamps it, and the
    /// real size follows it by Lerp.
    /// </summary>
    public float targetZoom;

    /// <summary>
    /// True from the press that starts a drag until the left or middle button is released. It also
    /// becomes false when a UI panel closes or a drawing tool takes over the left button.
    /// </summary>
    public bool panning = false;

    public bool isMouseOnScreen;

    /// <summary>
    /// Start sets the two plus limits from the map size. The two minus limits are never assigned in
    /// this class and keep their serialized value.
    /// </summary>
    public float limitXPLUS;
    public float limitYPLUS;
    public float limitXMINUS;
    public float limitYMINUS;

    /// <summary>
    /// Used only in Start. Map sizes between _minMapSize and _maxMapSize are normalized to 0..1 for
    /// the curves, and the resulting size is clamped between the two zoom levels.
    /// </summary>
    [Header("Camera initial zoom level")]
    [SerializeField] float _minZoomLevel = 5;
    [SerializeField] float _maxZoomLevel = 200;
    [SerializeField] float _minMapSize = 1;
    [SerializeField] float _maxMapSize = 300;

    /// <summary>
    /// Keeps a second blink coroutine from starting. It is set when StartUnitsBlink passes its
    /// checks and cleared only by StopUnitsBlink.
    /// </summary>
    private bool isCRrunning = false;
    private Coroutine blinkCoroutine;

    /// <summary>
    /// Each curve turns a normalized map dimension into a fraction that Start multiplies into the
    /// initial zoom. The width curve is used unless the map is taller than it is wide.
    /// </summary>
    [SerializeField] AnimationCurve _camSize_width;
    [SerializeField] AnimationCurve _camSize_height;
    #endregion

    private void Awake() {
        instance = this;
    }


    // Use this for initialization
    void Start() {
        // With SizeX 100 and SizeY 60 the limits are 520 and 312, and the camera below starts at
        // (200, 150) with z -80.
        this.limitXPLUS = (float)GameData.GetInstance().map.SizeX * 5.2f;
        this.limitYPLUS = (float)GameData.GetInstance().map.SizeY * 5.2f;

        base.gameObject.transform.position = new Vector3((float)(GameData.GetInstance().map.SizeX * 2), (float)GameData.GetInstance().map.SizeY * 2.5f, -80f);

        	// A square map falls through to the else branch and uses the width curve, just like a
        	// wide map.
        	if(GameData.GetInstance().map.SizeX > GameData.GetInstance().map.SizeY){
		// InverseLerp clamps to 0..1. With the defaults 1 and 300, SizeX 150 gives (150 - 1) / 299
		// ≈ 0.5.
		targetZoom = _camSize_width.Evaluate(Mathf.InverseLerp(_minMapSize, _maxMapSize, (float)GameData.GetInstance().map.SizeX));
	}
	else if(GameData.GetInstance().map.SizeY > GameData.GetInstance().map.SizeX){
		targetZoom = _camSize_height.Evaluate(Mathf.InverseLerp(_minMapSize, _maxMapSize, (float)GameData.GetInstance().map.SizeY));
	}
	else{
		targetZoom = _camSize_width.Evaluate(Mathf.InverseLerp(_minMapSize, _maxMapSize, (float)GameData.GetInstance().map.SizeX));
	}

	// The curve value scales the scene camera's current size times _maxZoomLevel. A size of 5 and
	// a curve value of 0.1 give 5 * 200 * 0.1 = 100, which lies inside 5..200. That value becomes
	// both the target and the actual size, so the game opens without a zoom animation.
	targetZoom = Mathf.Clamp(cam.orthographicSize * _maxZoomLevel * targetZoom, _minZoomLevel, _maxZoomLevel);

	cam.orthographicSize = targetZoom;

        Color setCameraColor;
        // If the stored color string does not parse as an HTML color, the camera keeps its
        // existing background.
        if (ColorUtility.TryParseHtmlString(PlayerSettings.GetInstance().CameraBackgroundColor, out setCameraColor)) {
            cam.backgroundColor = setCameraColor;
        }
    }



    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.F12)) {
            StaticClass.MakeScreenshot();
        }

        // The else-if chain handles at most one jump key per frame, with left taking precedence
        // over right, down and up.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().JumpLeftSideMap)) {
            JumpLeftSideMap();
        } else if (Input.GetKeyDown(PlayerSettings.GetInstance().JumpRightSideMap)) {
            JumpRightSideMap();
        } else if (Input.GetKeyDown(PlayerSettings.GetInstance().JumpDownSideMap)) {
            JumpDownSideMap();
        } else if (Input.GetKeyDown(PlayerSettings.GetInstance().JumpUpSideMap)) {
            JumpUpSideMap();
        }
        // Refreshed before the UI check, so isMouseOnScreen stays current even while input is
        // blocked.
        CheckIfMouseIsOnScreen();

        // Returning here skips all movement, zoom, clamping, blinking, the cloud toggle and the
        // MapGO update for as long as the panel is open.
        if (UIManager.isUIOpen) {
            retablishCamPos = true;
            return;
        } else {
            // Cancelling the drag keeps a stale mouseClickPos from jerking the camera once input
            // resumes.
            if (retablishCamPos == true) {
                this.panning = false;
                this.retablishCamPos = false;
            }
        }

        // ------------------------- Check mouse / keyboard input to move camera -----------------

        this.CheckMouseInput();

        this.Zooming();

        this.CheckKeyboardInput();

        // Clamping follows mouse and keyboard movement, so both stay inside the limits. Edge
        // scrolling runs after it and is only clamped on the next frame.
        this.LimitPosition();

        if (PlayerSettings.GetInstance().MoveCameraWithMouseOnEdge && !UIManager.isUIOpen && isMouseOnScreen) {
            MoveCameraWithEdge();
        }

        // Make units blink
        if (!MainMenu.isEditor && Turns.currPlayer != null) {

            // A computer turn, or online another player's turn, stops the blink. The start below
            // then exits at once, because StartUnitsBlink leaves for those players.
            if (Turns.currPlayer.IsComputer || (PhotonNetwork.InRoom && Turns.currPlayer.Nickname != PlayerSettings.GetInstance().Username)) {
                StopUnitsBlink();
            }

            // Below orthographic size 30 units stay steady unless the player chose always-blink.
            // Otherwise a blink loop is started if none is running, and StartUnitsBlink repeats
            // the player and setting checks itself.
            if ((cam.orthographicSize < 30) && !PlayerSettings.GetInstance().UnitsAlwaysBlink) {
                StopUnitsBlink();
            } else if (!isCRrunning) {
                blinkCoroutine = StartCoroutine(StartUnitsBlink());
            }

            // Clouds show only at size 40 or less. The activeSelf checks avoid calling SetActive
            // on every frame.
            if (cam.orthographicSize > 40) {
                if (clouds.activeSelf) {
                    clouds.SetActive(false);
                }
            } else {
                if (cam.orthographicSize <= 40 && !clouds.activeSelf) {
                    clouds.SetActive(true);
                }

            }

            MapGO.instance.UpdateCountryNamesOpacity();
        }
    }

    private void CheckIfMouseIsOnScreen()
    {
        // Viewport coordinates run 0..1 across the camera's view, so any value outside that range
        // means the pointer is outside the game view.
        if (this.cam.ScreenToViewportPoint(Input.mousePosition).x < 0f ||
            this.cam.ScreenToViewportPoint(Input.mousePosition).x > 1f ||
            this.cam.ScreenToViewportPoint(Input.mousePosition).y < 0f ||
            this.cam.ScreenToViewportPoint(Input.mousePosition).y > 1f) {
            isMouseOnScreen = false;
        }
        else
        {
            isMouseOnScreen = true;
        }
    }

    // Move camera if mouse is on the edge of the screen
    private void MoveCameraWithEdge() {
        this.camsize = this.cam.orthographicSize;
        // Speed is twice the orthographic size and the view is twice the size tall, so edge
        // scrolling crosses one screen height per second at any zoom.
        this.camSpeed = this.camsize * camSpeedMultiplier;

        // Edge scrolling uses scaled Time.deltaTime, unlike keyboard panning, so it halts when
        // timeScale is 0.
        var mousePositionInViewPort = this.cam.ScreenToViewportPoint(Input.mousePosition);

        // Bands of 0.5 % at each edge trigger scrolling, and a corner triggers both axes at once.
        if (mousePositionInViewPort.y>= 0.995f) {
            base.transform.position += new Vector3(0, this.camSpeed, 0) * Time.deltaTime;
        }

        if (mousePositionInViewPort.y <= 0.005f) {
            base.transform.position += new Vector3(0, -this.camSpeed, 0) * Time.deltaTime;
        }

        if (mousePositionInViewPort.x >= 0.995f) {
            base.transform.position += new Vector3(this.camSpeed, 0, 0) * Time.deltaTime;
        }

        if (mousePositionInViewPort.x <= 0.005f) {
            base.transform.position += new Vector3(-this.camSpeed, 0, 0) * Time.deltaTime;
        }
    }

    // --------------------------------------------------------------------------
    // -------------------------------------------------- Zooming camera
    // --------------------------------------------------------------------------
    private void Zooming() {
        // Holding Left Control, or pointing at a UI element while the game is not paused, skips
        // zoom for the frame. That includes easing the size toward targetZoom.
        if (Input.GetKey(KeyCode.LeftControl) || (EventSystem.current.IsPointerOverGameObject() && Time.timeScale != 0))
            return;

        // Zoom steps are five times larger above size 45. With a zoom setting of 1 and a scroll of
        // 0.1, targetZoom drops by 3 at size 50 but by 0.6 at size 40.
        if (this.cam.orthographicSize > 45) {
            this.zoomFactor = 30f * PlayerSettings.GetInstance().ZoomFactor;
        } else {
            this.zoomFactor = 6f * PlayerSettings.GetInstance().ZoomFactor;
        }

        float zoom = Input.GetAxis("Mouse ScrollWheel");

        if (PlayerSettings.GetInstance().InvertedMouseSroll) {
            zoom *= -1f;
        }

        // Held zoom keys replace the scroll value, and the inverted-scroll setting, with a fixed
        // 0.01 per frame. With the 6x factor and setting 1, each frame shifts targetZoom by 0.06,
        // and zoom-out wins if both keys are held.
        if (Input.GetKey(PlayerSettings.GetInstance().ZoomOutCamera)) {
            zoom = -0.01f;
        } else if (Input.GetKey(PlayerSettings.GetInstance().ZoomInCamera)) {
            zoom = 0.01f;
        }

        // A positive zoom shrinks the orthographic size, which zooms in.
        this.targetZoom -= zoom * this.zoomFactor;
        this.targetZoom = Mathf.Clamp(this.targetZoom, (float)this.minZoom, (float)this.maxZoom);

        // Lerp with unscaled time keeps the easing working while the game is paused. At 60 frames
        // per second the size closes 25 % of the remaining gap each frame.
        this.cam.orthographicSize = Mathf.Lerp(this.cam.orthographicSize, this.targetZoom, Time.unscaledDeltaTime * this.zoomLerpSpeed);

        // Only on frames with zoom input, the camera drifts toward the world point under the
        // cursor by 8 times the frame time per step.
        if (PlayerSettings.GetInstance().MoveCameraToMousePosWhenZooming && zoom != 0)
            this.cam.transform.position = Vector3.Lerp(this.cam.transform.position, this.cam.ScreenToWorldPoint(Input.mousePosition), Time.unscaledDeltaTime * 8f);

    }

    // --------------------------------------------------------------------------
    // -------------------------------------------------- Check keyboard input
    // --------------------------------------------------------------------------
    private void CheckKeyboardInput() {

        if (UIManager.isUIOpen || Input.GetKey(KeyCode.LeftControl))
            return;

        // Panning keys are ignored while a legacy or TextMeshPro input field has focus, so typing
        // a letter bound to a move key does not move the camera.
        if (EventSystem.current.currentSelectedGameObject) {

            if (EventSystem.current.currentSelectedGameObject.TryGetComponent(out InputField input) || EventSystem.current.currentSelectedGameObject.TryGetComponent(out TMP_InputField inputTMP))
                return;
           
        }
        this.camsize = this.cam.orthographicSize;
        this.camSpeed = this.camsize * camSpeedMultiplier;


        // Move camera with keyboard
        if (Input.GetKey(PlayerSettings.GetInstance().MoveCameraUp)) {
            // Keyboard panning uses unscaled time, so it still works while the game is paused.
            base.transform.position += new Vector3(0, this.camSpeed, 0) * Time.unscaledDeltaTime;
        }

        if (Input.GetKey(PlayerSettings.GetInstance().MoveCameraDown)) {
            base.transform.position += new Vector3(0, -this.camSpeed, 0) * Time.unscaledDeltaTime;
        }

        if (Input.GetKey(PlayerSettings.GetInstance().MoveCameraRight)) {
            base.transform.position += new Vector3(this.camSpeed, 0, 0) * Time.unscaledDeltaTime;
        }

        if (Input.GetKey(PlayerSettings.GetInstance().MoveCameraLeft)) {
            base.transform.position += new Vector3(-this.camSpeed, 0, 0) * Time.unscaledDeltaTime;
        }


    }

    // -------------------------------------------------------------------------
    // Limit the position of the camera
    // -------------------------------------------------------------------------
    private void LimitPosition() {
        // Only x and y are clamped; z is kept as it is.
        base.transform.position = new Vector3(Mathf.Clamp(base.transform.position.x, this.limitXMINUS, this.limitXPLUS),
                                              Mathf.Clamp(base.transform.position.y, this.limitYMINUS, this.limitYPLUS),
                                              base.transform.position.z);
    }

    // ----------------------------------------------------------------
    // ----------------------------------------------- Check mouse input
    // ----------------------------------------------------------------
    private void CheckMouseInput() {
        if (Input.GetKey(KeyCode.LeftControl))
            return;

        // When left click is the pan button and a drawing or erasing tool is active, the left
        // button belongs to the tool, so any drag is cancelled.
        if (!MainMenu.isEditor && DrawingManager.instance.IsErasingOrDrawing() && PlayerSettings.GetInstance().MoveCameraWithLeftClick) {
            this.panning = false;
            return;
        }

        // Start drag if user press middle mouse, hold it and still holding it
        if (!panning) {
            // The pan button is the middle mouse button by default and the left button when the
            // player chose left-click panning. GetMouseButton also reports a button already held,
            // so a drag can begin on any frame the button is down.
            if ((!PlayerSettings.GetInstance().MoveCameraWithLeftClick && Input.GetMouseButton(2)) || (PlayerSettings.GetInstance().MoveCameraWithLeftClick && Input.GetMouseButton(0))) {
                // The grab point is stored in world space, not screen space.
                this.mouseClickPos = (Vector2)this.cam.ScreenToWorldPoint(Input.mousePosition);
                this.panning = true;

            }
        }

        if (panning) {

            this.mouseCurrentPos = this.cam.ScreenToWorldPoint(Input.mousePosition);

            Vector2 deltaMousePos = mouseCurrentPos - mouseClickPos;

            // Moving the camera by the negative delta puts the grabbed world point back under the
            // cursor. If the cursor's world x moved from 10 to 13, the camera shifts by -3, and
            // the same pixel maps to 10 again, so the delta stays zero until the mouse moves.
            base.transform.position += new Vector3(-deltaMousePos.x, -deltaMousePos.y, 0);
        }

        // Drag ended
        if ((Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(2))) {
            // Releasing either button ends the drag, whichever one started it.
            this.panning = false;
        }
    }

    // ----------------------------------------------------------------
    // --------------------------- Make units blink
    // ----------------------------------------------------------------
    IEnumerator StartUnitsBlink() {
        // Each guard leaves before isCRrunning is set, so a rejected start lets Update try again
        // on the next frame.
        if (!PlayerSettings.GetInstance().BlinkInactiveUnits) {
            yield break;
        }

        if (isCRrunning) {
            yield break;
        }

        if (Turns.currPlayer.IsComputer)
            yield break;

        if (PhotonNetwork.InRoom && Turns.currPlayer.Nickname != PlayerSettings.GetInstance().Username)
            yield break;

        this.isCRrunning = true;

        // One fade takes 0.65 seconds of unscaled time, so a full blink cycle lasts about 1.3
        // seconds and continues while the game is paused.
        float flashLength = 0.65f;

        // The loop never ends on its own. StopUnitsBlink stops it, or the flag check inside the
        // unit loop exits it.
        while (true) {

            float i = 0;

            while (i < flashLength) {
                // alpha runs from 0 to just under 1, and lerping from white to transparent white
                // fades the sprites out. The second loop reverses the direction.
                float alpha = i / flashLength;
                // The current player's unit list is read again on every frame, so units that join
                // or change state are picked up mid-blink.
                for (int u = 0; u < Turns.currPlayer.ListOfUnits.Count; u++) {
                    // Units with no action points, units moved at least once, mines and armour
                    // obstacles never blink.
                    if (!(Turns.currPlayer.ListOfUnits[u].ActionPoints == 0 || Turns.currPlayer.ListOfUnits[u].NumberOfTimesTheUnitMoved != 0 || Turns.currPlayer.ListOfUnits[u].IsMine || Turns.currPlayer.ListOfUnits[u].IsArmourObstacle)) {
                        // && binds tighter than ||. A unit qualifies if it has movement points and
                        // either has not moved or is a recon unit, or simply if it has not
                        // attacked yet.
                        if (Turns.currPlayer.ListOfUnits[u].CurrMP != 0 && (!Turns.currPlayer.ListOfUnits[u].HasMoved || Turns.currPlayer.ListOfUnits[u].IsRecon) || !Turns.currPlayer.ListOfUnits[u].HasAttacked) {
                            // Sleeping units, units without a view object or tile, and units on
                            // fogged tiles are skipped.
                            if (Turns.currPlayer.ListOfUnits[u].AsleepState == AsleepStates.NONE && Turns.currPlayer.ListOfUnits[u].unitGO != null && Turns.currPlayer.ListOfUnits[u].unitGO.tileGO != null &&
                                Turns.currPlayer.ListOfUnits[u].unitGO.tileGO.isInFogOfWar == false) {
                                // The flag is checked again after each yield, so clearing it ends
                                // the loop at the next qualifying unit.
                                if (!isCRrunning) {
                                    yield break;
                                }

                                Turns.currPlayer.ListOfUnits[u].unitGO.backgroundSprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), alpha);

                                Turns.currPlayer.ListOfUnits[u].unitGO.unitSprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), alpha);

                            }
                        }
                    }
                }
                yield return null;
                i += (Time.unscaledDeltaTime);
            }

            i = 0;
            // Fades back in over the same 0.65 seconds, using the same unit filter.
            while (i < flashLength) {
                float alpha = i / flashLength;

                for (int u = 0; u < Turns.currPlayer.ListOfUnits.Count; u++) {
                    if (!(Turns.currPlayer.ListOfUnits[u].ActionPoints == 0 || Turns.currPlayer.ListOfUnits[u].NumberOfTimesTheUnitMoved != 0 || Turns.currPlayer.ListOfUnits[u].IsMine || Turns.currPlayer.ListOfUnits[u].IsArmourObstacle)) {
                        if (Turns.currPlayer.ListOfUnits[u].CurrMP != 0 && (!Turns.currPlayer.ListOfUnits[u].HasMoved || Turns.currPlayer.ListOfUnits[u].IsRecon) || !Turns.currPlayer.ListOfUnits[u].HasAttacked) {
                            if (Turns.currPlayer.ListOfUnits[u].AsleepState == AsleepStates.NONE && Turns.currPlayer.ListOfUnits[u].unitGO != null && Turns.currPlayer.ListOfUnits[u].unitGO.tileGO != null &&
                                Turns.currPlayer.ListOfUnits[u].unitGO.tileGO.isInFogOfWar == false) {
                                if (!isCRrunning) {
                                    yield break;
                                }

                                Turns.currPlayer.ListOfUnits[u].unitGO.backgroundSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, alpha);

                                Turns.currPlayer.ListOfUnits[u].unitGO.unitSprite.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, alpha);

                            }
                        }
                    }
                }

                yield return null;

                i += (Time.unscaledDeltaTime);
            }
        }
    }

    // ----------------------------------------------------------------
    // --------------------------- Stop units blink
    // ----------------------------------------------------------------
    void StopUnitsBlink() {
        // With blinking disabled in settings this returns without touching the coroutine or the
        // flag.
        if (!PlayerSettings.GetInstance().BlinkInactiveUnits) {
            return;
        }

        if (isCRrunning && blinkCoroutine != null) {
            StopCoroutine(blinkCoroutine);
        }

        // Without a running loop there is nothing to refresh, so the unit pass is skipped.
        if (!this.isCRrunning)
            return;

        // The running blink loop was stopped above; clearing the flag lets Update start a new one.
        this.isCRrunning = false;

        // The fade may have been cut off partway, so every unit that has a view object gets
        // UpdateAllUnitsInfo called on it.
        for (int u = 0; u < Turns.currPlayer.ListOfUnits.Count; u++) {

            if (Turns.currPlayer.ListOfUnits[u].unitGO) {
                Turns.currPlayer.ListOfUnits[u].unitGO.UpdateAllUnitsInfo();
            }
        }
    }

    // ----------------------------------------------
    // Jump to other side of the map
    // ---------------------------------------------
    private void JumpUpSideMap() {

        // Only one axis is copied from the chosen tile's position. Up takes y from tile [0, SizeY
        // - 1] and down from tile [0, 0], and the clamp keeps the result inside the limits.
        Vector3 p_targetPosition = GameData.GetInstance().map.TilesTable[0, GameData.GetInstance().map.SizeY - 1].tileGO.transform.position;

        this.transform.position = new Vector3(this.transform.position.x, p_targetPosition.y, this.transform.position.z);
        this.LimitPosition();
    }
    private void JumpDownSideMap() {
        Vector3 p_targetPosition = GameData.GetInstance().map.TilesTable[0, 0].tileGO.transform.position;

        this.transform.position = new Vector3(this.transform.position.x, p_targetPosition.y, this.transform.position.z);
        this.LimitPosition();
    }

    private void JumpLeftSideMap() {
        // Left takes x from tile [0, SizeY - 1] and right from tile [SizeX - 1, SizeY - 1]; the
        // camera keeps its y.
        Vector3 p_targetPosition = GameData.GetInstance().map.TilesTable[0, GameData.GetInstance().map.SizeY - 1].tileGO.transform.position;

        this.transform.position = new Vector3(p_targetPosition.x, this.transform.position.y, this.transform.position.z);
        this.LimitPosition();
    }

    private void JumpRightSideMap() {
        Vector3 p_targetPosition = GameData.GetInstance().map.TilesTable[GameData.GetInstance().map.SizeX - 1, GameData.GetInstance().map.SizeY - 1].tileGO.transform.position;

        this.transform.position = new Vector3(p_targetPosition.x, this.transform.position.y, this.transform.position.z);
        this.LimitPosition();

    }

    /// <summary>
    /// z is zeroed so the test uses the point's map position in the z = 0 plane, and the view's
    /// edges count as inside.
    /// </summary>
    public bool IsWithinFOV(Vector3 p_worldPoint)
    {
        var point = p_worldPoint;
        point.z = 0;
        var viewport = cam.WorldToViewportPoint(point);

        return (viewport.x >= 0 && viewport.x <= 1 && viewport.y >= 0 && viewport.y <= 1);
    }

    public void MoveCameraToPosition(Vector3 p_targetPosition)
    {
        // Glides from the current position to the target over 0.3 seconds.
        this.StartCoroutine(this.CR_LerpFromTo(this.transform.position, p_targetPosition, 0.3f));
    }

    IEnumerator CR_LerpFromTo(Vector3 pos1, Vector3 pos2, float duration)
    {
        // Steps advance by scaled Time.deltaTime, unlike the unscaled zoom and keyboard code.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            this.transform.position = Vector3.Lerp(pos1, pos2, t / duration);
            yield return 0;
        }
        // The final snap lands exactly on the target's x and y and resets z to -80, the depth
        // Start uses.
        this.transform.position = new Vector3(pos2.x, pos2.y, -80f);
    }
}
