/*
 * Loads each .sav file under the Campaign and Maps streaming-asset folders into the shared
 * GameData instance, in sorted path order, then reads that map's size and tile table.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BigChangesOnAllFiles : MonoBehaviour
{
	public void DoAllBigChanges()
	{
		// Seeding from the clock's ticks, cast to int, gives different random values on each run.
		Random.InitState((int)DateTime.Now.Ticks);

		var files = Directory.GetFiles(Application.streamingAssetsPath + "/Campaign", "*.*", SearchOption.AllDirectories).ToList()
			.Concat(Directory.GetFiles(Application.streamingAssetsPath + "/Maps", "*.*", SearchOption.AllDirectories)).ToList();
		files.Sort();

		foreach (var file in files)
		{
			var fileInfo = new FileInfo(file);

			// The comparison is case-sensitive, so a file ending in .SAV is skipped.
			if (fileInfo.Extension != ".sav")
				continue;

			GameData.GetInstance().Load(fileInfo.FullName);

			var xMax = GameData.GetInstance().map.SizeX;
			var yMax = GameData.GetInstance().map.SizeY;
			var tiles = GameData.GetInstance().map.TilesTable;

			for (var x = 0; x < xMax; x++)
				for (var y = 0; y < yMax; y++)
				{
				}
		}

		print("Done!");
	}

	private bool DoesUnitExist(Unit p_unit)
	{
		// A match needs both the name and the country to be equal.
		foreach (var unit in OfficialUnits.GetInstance().ListOfficialUnits)
			if (unit.Name == p_unit.Name && unit.Country == p_unit.Country)
				return true;
		return false;
	}
}
