using UnityEngine;

/// <summary>
/// One connected block of tiles of the same terrain owner on the political map
/// (MapGO.GenerateCountryNames): its country label is placed at the mean of the tiles' positions.
/// </summary>
public class PoliticalArea
{
    public int tilesAmount;
    public Vector3 sumOfAllTilesWorldPositions;
}
