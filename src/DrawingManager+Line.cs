/*
 * Holds one drawn stroke as a LineRenderer plus its own list of 2D points, and converts it to and
 * from LineData. Live drawing feeds positions into UpdateLine, which keeps only points more than
 * 0.25 units from the last one. GenerateLineData packs positions, colour and width into floats and
 * bytes, and GenerateLineFromLineData rebuilds a stroke from such data, with every point placed at
 * z -20.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class Line : MonoBehaviour
{
    private const float MIN_DISTANCE_THRESHOLD = 0.25f;

    [Header("Setup")]
    [SerializeField] private LineRenderer _lineRenderer;

    [Header("DEBUG/INFOS")]
    [SerializeField] private float _width;
    [SerializeField] private Color _color;
    [SerializeField] private List<Vector2> _points;

    public void Setup(Color p_color, float p_width)
    {
        _width = p_width;
        _color = p_color;

        _lineRenderer.widthMultiplier = _width;
        _lineRenderer.material.color = _color;
    }

    public void UpdateLine(Vector2 p_position)
    {
        // The first position of a stroke is always recorded, since there is no earlier point to
        // measure against.
        if (_points == null || _points.Count == 0)
        {
            _points = new List<Vector2>();
            SetPoint(p_position);
            return;
        }

        if (Vector2.Distance(_points.Last(), p_position) > MIN_DISTANCE_THRESHOLD)
        {
            SetPoint(p_position);
        }
    }

    private void SetPoint(Vector2 p_point)
    {
        _points.Add(p_point);

        _lineRenderer.positionCount = _points.Count;
        _lineRenderer.SetPosition(_points.Count - 1, new Vector3(p_point.x, p_point.y, -20f));
    }

    public bool IsInvalidLine()
    {
        // A stroke with zero or one position has no segment to draw; DrawingManager discards such
        // strokes when drawing stops.
        return _lineRenderer.positionCount <= 1;
    }

    public void GenerateLineFromLineData(LineData p_lineData)
    {
        p_lineData.lineObject = gameObject;
        _points = new List<Vector2>();
        // Reverses the packing in GenerateLineData: width 30 becomes 0.3 and colour bytes 255,0,0
        // become 1,0,0, with alpha at the Color constructor's default of 1.
        this._width = p_lineData.Width / 100f;
        this._color = new Color(p_lineData.Color[0] / 255f, p_lineData.Color[1] / 255f, p_lineData.Color[2] / 255f);

        Setup(_color, _width);
        foreach (var pointData in p_lineData.Points)
        {
            var pointVector = new Vector2(pointData[0, 0], pointData[0, 1]);
            _points.Add(pointVector);

            _lineRenderer.positionCount = _points.Count;
            _lineRenderer.SetPosition(_points.Count - 1, new Vector3(pointVector.x, pointVector.y, -20f));
        }
    }

    public LineData GenerateLineData()
    {
        Vector3[] pointsFromLineRenderer = new Vector3[_lineRenderer.positionCount];
        _lineRenderer.GetPositions(pointsFromLineRenderer);

        LineData lineData = new LineData();
        lineData.lineObject = gameObject;
        lineData.Color = new byte[] { (byte)(_color.r * 255), (byte)(_color.g * 255), (byte)(_color.b * 255) };
        // Width is stored as hundredths in a byte, so the 0.1 to 1 range used by DrawingManager
        // maps to roughly 10 to 100, and the cast drops any fraction.
        lineData.Width = (byte)(_width * 100);
        lineData.Points = new float[_lineRenderer.positionCount][,];
        for (int i = 0; i < pointsFromLineRenderer.Length; i++)
        {
            lineData.Points[i] = new float[1, 2];
            lineData.Points[i][0, 0] = pointsFromLineRenderer[i].x;
            lineData.Points[i][0, 1] = pointsFromLineRenderer[i].y;

        }

        return lineData;
    }
}


[Serializable]
public class LineData
{
    /// <summary>
    /// Excluded from serialization; it only links the data back to the GameObject that displays it.
    /// </summary>
    [NonSerialized] public GameObject lineObject;
    public byte Width { get; set; }
    public byte[] Color { get; set; }
    /// <summary>
    /// Each point is a 1 by 2 array holding x at [0,0] and y at [0,1].
    /// </summary>
    public float[][,] Points { get; set; }
}
