/*
 * Runs the map drawing tool. Each frame it reads pen, eraser, mouse and undo input for a human
 * current player, turns left-button drags into Line objects, and erases saved lines that the
 * eraser path crosses. Finished strokes go to Turns.currPlayer as LineData, and undo and erase act
 * only through that player's LineDatas. The flags _processDrawing and _processErasing are never
 * both true; they gate all mouse handling and set the button colours. SpawnLinesForPlayer clears
 * every displayed line and rebuilds the ones the given player may see.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class DrawingManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so a later instance replaces the reference to an earlier one.
    /// </summary>
    public static DrawingManager instance;

    private const float MIN_DISTANCE_THRESHOLD = 0.5f;

    [Header("Setup")]
    [SerializeField] private Transform _parent;
    [SerializeField] private Transform _parent_panel;
    [SerializeField] private GameObject _contentPanel;
    [SerializeField] private Line _line_prefab;
    [SerializeField] private Button _draw_button;
    [SerializeField] private Button _erase_button;
    [SerializeField] private TextMeshProUGUI _width_text;
    [SerializeField] private FlexibleColorPicker _flexibleColorPicker;

    [Header("DEBUG/INFOS")]
    [SerializeField] private float _width = 0.3f;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Line _activeLine;
    [SerializeField] private List<Line> _spawnedLines = new List<Line>();
    [SerializeField] private bool _processDrawing;
    [SerializeField] private bool _processErasing;

    private Camera _camera;

    private List<Vector2> _erasingPath = new List<Vector2>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        _camera = CameraGO.instance.cam;

        // Overrides the inspector width and colour; strokes actually take their colour from the
        // picker, which is set to red below.
        _width = 0.3f;
        _color = Color.white;

        _width_text.text = _width.ToString();

        if (!PlayerSettings.GetInstance().ShowInfoTile)
        {
            var position = _parent_panel.transform.position;
            position.x = 0;
            _parent_panel.transform.position = position;
        }

        _flexibleColorPicker.SetColor(Color.red);

        SpawnLinesForPlayer(Turns.currPlayer);
    }

    private void Update()
    {
        // During a computer player's turn in a game with humans, all input is ignored and the
        // active stroke reference is dropped without being saved or destroyed.
        if (!MapGO.IsAIOnly && Turns.currPlayer.IsComputer)
        {
            if (_activeLine != null)
            {
                _activeLine = null;
            }
            return;
        }

        if (Input.GetKeyDown(PlayerSettings.GetInstance().SelectPen))
        {
            SetDrawMode();
        }
        else if (Input.GetKeyDown(PlayerSettings.GetInstance().SelectEraser))
        {
            SetEraseMode();
        }


        if (!_processDrawing && !_processErasing)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StopDrawing();
            StopErasing();

            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (_processDrawing)
            {
                StartDrawing();
            }
            else if (_processErasing)
            {
                StartErasing();
            }
        }

        // A right click in pen mode switches straight to eraser mode, which also ends pen mode.
        if (_processDrawing && Input.GetMouseButtonDown(1))
        {
            SetEraseMode();
        }

        if (_processDrawing)
        {
            UpdateDrawing();
        }

        if (_processErasing && Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            UpdateErasing();
        }

        // Releasing the left button saves the stroke in pen mode and always clears the eraser
        // path, so the next erase drag starts a new path.
        if (Input.GetMouseButtonUp(0))
        {
            if (_processDrawing)
            {
                StopDrawing();
            }

            StopErasing();
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                if (_processDrawing || _processErasing)
                {
                    RemovePreviousLine();
                }
            }
        }
    }

    public void SetDrawMode()
    {
        if (Turns.currPlayer.IsComputer)
        {
            return;
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _processDrawing = !_processDrawing;
        _processErasing = false;

        _contentPanel.SetActive(_processDrawing || _processErasing);

        UpdateButtonsColors();
    }

    public void SetEraseMode()
    {
        if (Turns.currPlayer.IsComputer)
        {
            return;
        }

        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        _processErasing = !_processErasing;
        _processDrawing = false;

        _contentPanel.SetActive(_processDrawing || _processErasing);

        UpdateButtonsColors();
    }

    public void IncreaseWidth()
    {
        // Steps of 0.1 clamped to [0.1, 1]; for example 0.3 becomes 0.4, while 1 stays 1 when
        // increased.
        this._width += 0.1f;
        this._width = Mathf.Clamp(this._width, 0.1f, 1f);

        _width_text.text = StaticClass.Truncate(this._width, 1).ToString();
    }

    public void DecreaseWidth()
    {
        this._width -= 0.1f;
        this._width = Mathf.Clamp(this._width, 0.1f, 1f);

        _width_text.text = StaticClass.Truncate(this._width, 1).ToString();
    }

    public bool IsErasingOrDrawing()
    {
        return this._processDrawing || this._processErasing;
    }

    public void SpawnLinesForPlayer(Player p_player)
    {
        // Passing true includes inactive Line objects, so hidden strokes are destroyed as well.
        foreach (Line child in _parent.GetComponentsInChildren<Line>(true))
        {
            Destroy(child.gameObject);
        }
        _spawnedLines.Clear();

        _contentPanel.SetActive(false);
        _processDrawing = false;
        _processErasing = false;

        UpdateButtonsColors();

        if (p_player.IsComputer)
        {
            return;
        }

        var hasCommonAlly = false;
        var isAlliedWith = false;
        // In realtime multiplayer the viewer is the local player, found by matching Nickname to
        // the settings Username; otherwise it is the player whose turn it is. Only the multiplayer
        // branch sets hasCommonAlly, so allies' lines are added only there.
        if (StaticClass.IsRealtimeMultiplayer())
        {
            foreach (Player player in GameData.GetInstance().listOfPlayers)
            {
                if (player.Nickname == PlayerSettings.GetInstance().Username && player.IsAlliedWith(p_player))
                {
                    hasCommonAlly = true;
                    isAlliedWith = true;
                }
            }
        }
        else
        {
            if (Turns.currPlayer.IsAlliedWith(p_player))
            {
                isAlliedWith = true;
            }
        }

        if (!isAlliedWith)
        {
            return;
        }

        foreach (var lineData in p_player.LineDatas)
        {
            var line = Instantiate(_line_prefab, _parent);
            line.GenerateLineFromLineData(lineData);
            _spawnedLines.Add(line);
        }

        if (!hasCommonAlly)
        {
            return;
        }

        // Adds the lines of every other player allied with p_player. For example, with A, B and C
        // allied, viewing A also shows B's and C's drawings.
        foreach (Player ally in GameData.GetInstance().listOfPlayers)
        {
            if (ally == p_player) continue;

            if (p_player.IsAlliedWith(ally))
            {
                foreach (var lineData in ally.LineDatas)
                {
                    var line = Instantiate(_line_prefab, _parent);
                    line.GenerateLineFromLineData(lineData);
                    _spawnedLines.Add(line);
                }
            }
        }
    }

    private void StartDrawing()
    {
        // A click on a UI element starts no stroke; _activeLine stays null, so UpdateDrawing and
        // StopDrawing do nothing.
        if(StaticClass.IsPointerOverUIObject())
        {
            return;
        }

        _activeLine = Instantiate(_line_prefab, _parent);
        // Colour is read from the picker at the start of each stroke, so changing it mid-stroke
        // doesn't affect that stroke.
        _color = _flexibleColorPicker.color;
        _activeLine.Setup(_color, this._width);

        _spawnedLines.Add(_activeLine);
    }

    private void UpdateDrawing()
    {
        if (_activeLine == null) return;

        _activeLine.UpdateLine(_camera.ScreenToWorldPoint(Input.mousePosition));
    }

    private void StopDrawing()
    {
        if (_activeLine == null) return;

        if (_activeLine.IsInvalidLine())
        {
            _spawnedLines.Remove(_activeLine);
            Destroy(_activeLine.gameObject);
            _activeLine = null;
            return;
        }

        // Only strokes with two or more points become LineData of the current player; the Line
        // object stays in _spawnedLines.
        Turns.currPlayer.AddLineData(_activeLine.GenerateLineData(), true);

        _activeLine = null;
    }

    private void RemovePreviousLine()
    {
        if(Turns.currPlayer.LineDatas.Count == 0)
        {
            return;
        }

        Turns.currPlayer.RemoveLineData(Turns.currPlayer.LineDatas.Last(), true);
    }

    private void StartErasing()
    {
        _erasingPath.Clear();
    }

    private void StopErasing()
    {
        _erasingPath.Clear();
    }

    private void UpdateErasing()
    {
        Vector2 mousePosition = _camera.ScreenToWorldPoint(Input.mousePosition);

        // The first sample only starts the path. Later samples are tested and appended only after
        // moving more than 0.5 units, so each test covers one path segment from the previous
        // sample to the mouse.
        if (_erasingPath.Count == 0)
        {
            _erasingPath.Add(mousePosition);
        }
        else if (Vector2.Distance(mousePosition, _erasingPath.Last()) > MIN_DISTANCE_THRESHOLD)
        {
            CheckEraserIntersection(mousePosition);
            _erasingPath.Add(mousePosition);
        }
    }

    private void CheckEraserIntersection(Vector2 p_mousePosition)
    {
        // Lines are collected first and removed after the scan, so LineDatas isn't changed while
        // it is being enumerated.
        List<LineData> linesToDelete = new List<LineData>();

        foreach (LineData line in Turns.currPlayer.LineDatas)
        {
            for (int i = 0; i < line.Points.Length; i++)
            {
                // Points i and i+1 form each stroke segment; the last point has no successor and
                // is skipped by the i < Length - 1 test.
                if (i < line.Points.Length - 1 && AreSegmentsIntersecting(p_mousePosition, 
                    _erasingPath.Last(), new Vector2(line.Points[i][0, 0], line.Points[i][0, 1]), 
                    new Vector2(line.Points[i + 1][0, 0], line.Points[i + 1][0, 1])))
                {
                    linesToDelete.Add(line);
                }
            }
        }

        foreach (LineData line in linesToDelete)
        {
            Turns.currPlayer.RemoveLineData(line, true);
        }
    }

    /// <summary>
    /// True only for a proper crossing, where each segment's ends lie strictly on opposite sides of
    /// the other. For example, (0,0)-(2,2) against (0,2)-(2,0) gives aCrossB 4 and aCrossC -4, then
    /// dCrossE -4 and dCrossF 4, so both products are -16 and the result is true. A touching end or
    /// collinear overlap makes a product 0 and returns false.
    /// </summary>
    public bool AreSegmentsIntersecting(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        // Vector from p1 to p2
        Vector2 a = p2 - p1;
        // Vector from p1 to p3
        Vector2 b = p3 - p1;
        // Vector from p1 to p4
        Vector2 c = p4 - p1;
        
        // Vector from p3 to p4
        Vector2 d = p4 - p3;
        // Vector from p3 to p1
        Vector2 _e = p1 - p3;
        // Vector from p3 to p2
        Vector2 _f = p2 - p3;
        
        // Cross product of a and b
        float aCrossB = CrossProduct2D(a, b);
        // Cross product of a and c
        float aCrossC = CrossProduct2D(a, c);
        // Cross product of d and e
        float dCrossE = CrossProduct2D(d, _e);
        // Cross product of d and f
        float dCrossF = CrossProduct2D(d, _f);
        
        // If signs are different then lines are crossing
        if (aCrossB * aCrossC < 0 && dCrossE * dCrossF < 0)
        {
            return true;
        }

        return false;
    }

    // Function to calculate the 2D cross product of vectors
    private float CrossProduct2D(Vector2 a, Vector2 b)
    {
        // This is the z of the 3D cross product: positive when b lies counter-clockwise from a,
        // negative when clockwise, and zero when parallel.
        return a.x * b.y - a.y * b.x;
    }

    private void UpdateButtonsColors()
    {
        // ColorBlock is a struct, so the colours are copied, edited and assigned back; editing a
        // field of _draw_button.colors in place would not compile.
        var drawNewColors = _draw_button.colors;
        var eraseNewColors = _erase_button.colors;

        if (_processDrawing)
        {
            drawNewColors.normalColor = MainMenu.yellowColor;
            drawNewColors.selectedColor = MainMenu.yellowColor;

            eraseNewColors.normalColor = MainMenu.greyColor;
            eraseNewColors.selectedColor = MainMenu.greyColor;
        }
        else if (_processErasing)
        {
            drawNewColors.normalColor = MainMenu.greyColor;
            drawNewColors.selectedColor = MainMenu.greyColor;

            eraseNewColors.normalColor = MainMenu.yellowColor;
            eraseNewColors.selectedColor = MainMenu.yellowColor;
        }
        else // Disable both
        {
            drawNewColors.normalColor = MainMenu.greyColor;
            drawNewColors.selectedColor = MainMenu.greyColor;

            eraseNewColors.normalColor = MainMenu.greyColor;
            eraseNewColors.selectedColor = MainMenu.greyColor;
        }
        
        _draw_button.colors = drawNewColors;
        _erase_button.colors = eraseNewColors;
    }
}
