/*
 * Shows per-player statistics in a panel, either as a bar chart of one running total or as a line
 * graph of one per-turn value, and only one chart group is visible at a time. Both generators read
 * the player list from GameData and give each player a category named after its country, with a
 * count suffix when a country repeats. Each category is coloured from the centre pixel of that
 * country's counter sprite, found by GetBackgroundForColour. The bar chart reassigns GameData's
 * shared player list in sorted order, so the graph chart later walks players in that order.
 */
using ChartAndGraph;
using System.Linq;
using TMPro;
using UnityEngine;

public class GraphPanelGO : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the panel that woke last, so other code can reach the panel without holding
    /// a reference.
    /// </summary>
    public static GraphPanelGO instance;
    public GameObject graphPanel;

    [Header("Bar chart")]
    public CanvasBarChart canvasBarChart;
    public CategoryLabels categoryLabels;

    [Header("Text")]
    public TextMeshProUGUI graphTitle_text;

    [Header("Graph chart")]
    public Material baseGraph_material;
    public Material baseGraphPoint_material;
    public GraphChart graphChart;

    [Header("Highlight")]
    public ChartItemEffect lineOver, pointOver;

    [Header("Toggles parent groups")]
    public Transform barChartGroup, graphChartGroup;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Toggles the panel. When it opens, it draws the units killed bar chart if barChartGroup is
    /// assigned and the army size graph otherwise; closing it draws nothing.
    /// </summary>
    public void ManageGraphPanel()
    {
        graphPanel.SetActive(!graphPanel.activeSelf);

        if (graphPanel.activeSelf)
        {
            if (barChartGroup)
            {
                GenerateBarChart("Units killed");
            }
            else
            {
                GenerateGraphChart("Army size");
            }
        }
    }

    /// <summary>
    /// Picks the chart from whichever one is showing: an active bar chart means the graph is drawn
    /// next, so repeated calls alternate between units killed and army size.
    /// </summary>
    public void SwitchGraphBarChart()
    {
        if (canvasBarChart.gameObject.activeSelf)
        {
            GenerateGraphChart("Army size");
        }
        else
        {
            GenerateBarChart("Units killed");
        }
    }

    /// <summary>
    /// The stat name picks both the sort key and the bar value. A name outside the five handled
    /// ones leaves the order unchanged and gives every bar 0.
    /// </summary>
    public void GenerateBarChart(string p_statName)
    {
        Shader shader = Shader.Find("Unlit/Color");

        graphTitle_text.text = p_statName;

        // Clears categories, groups and values so no bars from an earlier call remain.
        canvasBarChart.DataSource.ClearCategories();
        canvasBarChart.DataSource.ClearGroups();
        canvasBarChart.DataSource.ClearValues();

        canvasBarChart.gameObject.SetActive(true);
        barChartGroup.gameObject.SetActive(true);
        graphChartGroup.gameObject.SetActive(false);
        graphChart.gameObject.SetActive(false);

        // Changes made between StartBatch and EndBatch are applied together. The axis maximum
        // follows the data while the minimum is pinned at 0.
        canvasBarChart.DataSource.StartBatch();
        canvasBarChart.DataSource.AutomaticMaxValue = true;
        canvasBarChart.DataSource.MinValue = 0;

        // Every bar sits in the single group All, so each player is one category holding one
        // value.
        canvasBarChart.DataSource.AddGroup("All");
        if (p_statName == "Units killed")
        {
            // Sorts descending so bars run from highest to lowest. OrderByDescending is stable, so
            // tied players keep their earlier relative order.
            GameData.GetInstance().listOfPlayers = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalUnitsDestroyed).ToList();
        }
        else if (p_statName == "Units lost")
        {
            GameData.GetInstance().listOfPlayers = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalUnitsLost).ToList();
        }
        else if (p_statName == "Units fielded")
        {
            GameData.GetInstance().listOfPlayers = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalUnitsBought).ToList();
        }
        else if (p_statName == "Money spent")
        {
            GameData.GetInstance().listOfPlayers = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalMoneySpent).ToList();
        }
        else if (p_statName == "Money earned")
        {
            GameData.GetInstance().listOfPlayers = GameData.GetInstance().listOfPlayers.OrderByDescending(x => x.TotalMoneyEarned).ToList();
        }
        // Makes category names unique per country: with two France players, the first bar is
        // France and the second France2.
        System.Collections.Generic.Dictionary<string, int> barNameCountCorrespondences = new System.Collections.Generic.Dictionary<string, int>();
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            Material material = new Material(shader);

            Sprite backgroundForColour = GetBackgroundForColour(player.Country);
            // The colour is the pixel at the centre of the sprite's whole texture, and GetPixel
            // needs that texture to be readable.
            material.color = backgroundForColour.texture.GetPixel(backgroundForColour.texture.width / 2, backgroundForColour.texture.height / 2);

            string barName;
            if (barNameCountCorrespondences.ContainsKey(player.Country))
            {
                barNameCountCorrespondences[player.Country]++;
                barName = player.Country + barNameCountCorrespondences[player.Country].ToString();
            }
            else
            {
                barNameCountCorrespondences.Add(player.Country, 1);
                barName = player.Country;
            }

            canvasBarChart.DataSource.AddCategory(barName, material);

            float stat = 0;
            if (p_statName == "Units killed")
            {
                stat = player.TotalUnitsDestroyed;
            }
            else if (p_statName == "Units lost")
            {
                stat = player.TotalUnitsLost;
            }
            else if (p_statName == "Units fielded")
            {
                stat = player.TotalUnitsBought;
            }
            else if (p_statName == "Money spent")
            {
                stat = player.TotalMoneySpent;
            }
            else if (p_statName == "Money earned")
            {
                stat = player.TotalMoneyEarned;
            }

            canvasBarChart.DataSource.SetValue(barName, "All", stat);
        }

        canvasBarChart.DataSource.EndBatch();

        // Starts the BarAnimation on the chart object once every value is in place.
        canvasBarChart.GetComponent<BarAnimation>().Animate();
    }

    /// <summary>
    /// Draws one line per player with one point per entry in that player's Stats, and clears the
    /// title. A name outside the nine handled ones plots every point at 0.
    /// </summary>
    public void GenerateGraphChart(string p_statName)
    {
        graphTitle_text.text = string.Empty;

        graphChart.DataSource.Clear();

        graphChartGroup.gameObject.SetActive(true);
        graphChart.gameObject.SetActive(true);
        canvasBarChart.gameObject.SetActive(false);
        barChartGroup.gameObject.SetActive(false);

        graphChart.DataSource.StartBatch();
        // Auto scroll is on only while the batch is being filled and is switched off after
        // EndBatch.
        graphChart.AutoScrollHorizontally = true;
        graphChart.AutoScrollVertically = true;
        // When days pass each turn, the x axis shows dates; otherwise it shows the turn key as a
        // plain number.
        if (GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn > 0)
        {
            graphChart.GetComponent<HorizontalAxis>().Format = AxisFormat.Date;
        }
        else
        {
            graphChart.GetComponent<HorizontalAxis>().Format = AxisFormat.Number;
        }

        System.Collections.Generic.Dictionary<string, int> countryCountCorrespondences = new System.Collections.Generic.Dictionary<string, int>();
        foreach (Player player in GameData.GetInstance().listOfPlayers)
        {
            // Each player gets three materials. Points take the country colour, the area takes
            // that colour darkened by 0.15 per channel at full alpha, and the line takes it at
            // half alpha. For example, a centre pixel of (0.8, 0.5, 0.2) gives an area colour of
            // (0.65, 0.35, 0.05).
            Material baseGraph_material_points_instance = new Material(baseGraphPoint_material);
            Material baseGraph_material_line_instance = new Material(baseGraph_material);
            Material baseGraph_material_area_instance = new Material(baseGraph_material);

            Sprite backgroundForColour = GetBackgroundForColour(player.Country);
            baseGraph_material_points_instance.color = backgroundForColour.texture.GetPixel(backgroundForColour.texture.width / 2, backgroundForColour.texture.height / 2);

            baseGraph_material_area_instance.color = new Color(baseGraph_material_points_instance.color.r - 0.15f, baseGraph_material_points_instance.color.g - 0.15f, baseGraph_material_points_instance.color.b - 0.15f, 1f);

            baseGraph_material_line_instance.color = new Color(baseGraph_material_points_instance.color.r, baseGraph_material_points_instance.color.g, baseGraph_material_points_instance.color.b, 0.5f);

            // Uses the same suffix naming as the bar chart, so a repeated country gets the same
            // category names in both charts.
            string countryName;
            if (countryCountCorrespondences.ContainsKey(player.Country))
            {
                countryCountCorrespondences[player.Country]++;
                countryName = player.Country + countryCountCorrespondences[player.Country].ToString();
            }
            else
            {
                countryCountCorrespondences.Add(player.Country, 1);
                countryName = player.Country;
            }
            graphChart.DataSource.AddCategory(countryName, baseGraph_material_area_instance, 2.57f, new MaterialTiling(), baseGraph_material_line_instance, true, baseGraph_material_points_instance, 11.22f, false);

            // Each Stats key is used as a turn index, and each entry becomes one point.
            foreach (System.Collections.Generic.KeyValuePair<ushort, Statistic> item in player.Stats)
            {
                double stat = 0;
                if (p_statName == "Army size")
                {
                    stat = item.Value.NumberOfUnits;
                }
                else if (p_statName == "Controlled Victory Points")
                {
                    stat = item.Value.VPsAmount;
                }
                else if (p_statName == "Infantry amount")
                {
                    stat = item.Value.InfantryNumber;
                }
                else if (p_statName == "Planes amount")
                {
                    stat = item.Value.PlanesNumber;
                }
                else if (p_statName == "Tanks amount")
                {
                    stat = item.Value.TanksNumber;
                }
                else if (p_statName == "Artillery amount")
                {
                    stat = item.Value.ArtilleryNumber;
                }
                else if (p_statName == "Ships amount")
                {
                    stat = item.Value.ShipsNumber;
                }
                else if (p_statName == "Income")
                {
                    stat = item.Value.IncomeAmount;
                }
                else if (p_statName == "Fielded manpower")
                {
                    stat = item.Value.ManpowerAmount;
                }

                if (GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn > 0)
                {
                    // Turns the key into a date by stepping back from the map's current Date. With
                    // 7 days per turn, turnCount 10 and key 8, the point lands 14 days before
                    // Date.
                    graphChart.DataSource.AddPointToCategory(countryName, GameData.GetInstance().map.Date.AddDays(-GameData.GetInstance().map.NumberOfDaysThatGoesByPerTurn * (GameData.GetInstance().map.turnCount - item.Key)), stat);
                }
                else
                {
                    graphChart.DataSource.AddPointToCategory(countryName, item.Key, stat);
                }
            }
        }

        graphChart.DataSource.EndBatch();

        graphChart.AutoScrollHorizontally = false;
        graphChart.AutoScrollVertically = false;
    }

    /// <summary>
    /// Scans MainMenu.moddedUnitsGraphics first for a sprite whose name contains both the country
    /// and Counter full square, so modded graphics take precedence. Otherwise it loads the sprite
    /// from Resources, which gives null if no such asset exists.
    /// </summary>
    Sprite GetBackgroundForColour(string p_country)
    {
        foreach (Sprite sprite in MainMenu.moddedUnitsGraphics)
        {
            if (sprite.name.Contains(p_country) && sprite.name.Contains("Counter full square"))
            {
                return sprite;
            }
        }

        return Resources.Load<Sprite>("Units/" + p_country + "/Counter full square");
    }
}
