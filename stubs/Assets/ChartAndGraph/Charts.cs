// Stand-in for the ChartAndGraph engine asset: bar and graph charts whose data is kept, not drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    public enum AxisFormat { Number, Time, Date }

    public struct MaterialTiling { }

    public struct DoubleVector3
    {
        public double y;
    }

    public class CanvasBarChart : MonoBehaviour
    {
        public BarData DataSource { get; } = new BarData();
    }

    // Categories (bars, each with its material), groups, and one value per category and group.
    public class BarData
    {
        readonly List<string> categories = new List<string>();
        readonly List<string> groups = new List<string>();
        readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
        readonly Dictionary<(string, string), double> values = new Dictionary<(string, string), double>();
        public bool AutomaticMaxValue { get; set; }
        public double MinValue { get; set; }
        public int TotalCategories => categories.Count;

        /// <summary>
        /// Both batch calls are empty here, because nothing is drawn; in the asset, EndBatch
        /// applies the batched changes to the chart.
        /// </summary>
        public void StartBatch() { }
        public void EndBatch() { }
        public void ClearCategories() { categories.Clear(); materials.Clear(); values.Clear(); }
        public void ClearGroups() { groups.Clear(); values.Clear(); }
        public void ClearValues() { values.Clear(); }
        public void AddGroup(string name) { groups.Add(name); }
        public void AddCategory(string name, Material material)
        {
            if (categories.Contains(name)) throw new ArgumentException("A category named " + name + " already exists");
            categories.Add(name);
            materials[name] = material;
        }
        public void SetValue(string category, string group, double amount) { values[(category, group)] = amount; }
        public double GetValue(string category, string group) => values.TryGetValue((category, group), out double v) ? v : 0;
    }

    public class GraphChart : MonoBehaviour
    {
        public GraphData DataSource { get; } = new GraphData();
        public bool AutoScrollHorizontally { get; set; }
        public bool AutoScrollVertically { get; set; }
    }

    // Categories of points; a date on the x axis is kept as seconds since 1970-01-01 (UTC).
    public class GraphData
    {
        readonly Dictionary<string, List<DoubleVector3>> points = new Dictionary<string, List<DoubleVector3>>();

        public void StartBatch() { }
        public void EndBatch() { }
        public void Clear() { points.Clear(); }
        public void AddCategory(string category, Material fill, double lineThickness, MaterialTiling lineTiling, Material innerFill, bool strechFill,
            Material pointMaterial, double pointSize, bool maskPoints = false)
        {
            if (points.ContainsKey(category)) throw new ArgumentException("A category named " + category + " already exists");
            points[category] = new List<DoubleVector3>();
        }
        /// <summary>
        /// Only y is kept here, and x (a number or a converted date) and pointSize are dropped,
        /// whereas the asset's points keep their x.
        /// </summary>
        public void AddPointToCategory(string category, double x, double y, double pointSize = -1) => points[category].Add(new DoubleVector3 { y = y });
        public void AddPointToCategory(string category, DateTime x, double y, double pointSize = -1) =>
            AddPointToCategory(category, (x - DateTime.UnixEpoch).TotalSeconds, y, pointSize);
        public int GetPointCount(string category) => points[category].Count;
        public DoubleVector3 GetPoint(string category, int index) => points[category][index];
    }

    public class HorizontalAxis : MonoBehaviour
    {
        public AxisFormat Format { get; set; }
    }

    public class BarAnimation : MonoBehaviour
    {
        /// <summary>
        /// Does nothing here; the asset plays the bar animation.
        /// </summary>
        public void Animate() { }
    }

    public class CategoryLabels : MonoBehaviour { }

    public class ChartItemEffect : MonoBehaviour { }
}
