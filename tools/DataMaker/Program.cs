// Writes the official data of StreamingAssets/ (see Tiles.cs, Units.cs, Scenarios.cs, Blobs.cs):
//
//   dotnet run --project tools/DataMaker [OUTPUT_FOLDER]
//
// OUTPUT_FOLDER defaults to Application.streamingAssetsPath (the repo's StreamingAssets/, or
// GAME_STREAMING_ASSETS_PATH). The databases and maps are written by the game's own Save methods;
// every run gives the same files.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string root = Path.GetFullPath(args.Length > 0 ? args[0] : Application.streamingAssetsPath);
        Directory.CreateDirectory(root);
        Console.WriteLine("Writing the official data to " + root);

        List<Tile> tiles = Tiles.Build();
        List<Unit> units = Units.Build();

        // Official units and tiles. The ORIGINAL files are read back as OfficialUnits and
        // OfficialTiles objects (OfficialUnitsORIGINAL.Load, OfficialTilesORIGINAL.Load), so both
        // files of each pair are written by OfficialUnits.Save / OfficialTiles.Save.
        OfficialUnits.GetInstance().ListOfficialUnits = units;
        SaveUnits(Path.Combine(root, "Official units.txt"));
        SaveUnits(Path.Combine(root, "Official units ORIGINAL.txt"));
        OfficialTiles.GetInstance().ListOfOfficialTiles = tiles;
        SaveTiles(Path.Combine(root, "Official tiles.txt"));
        SaveTiles(Path.Combine(root, "Official tiles ORIGINAL.txt"));
        Console.WriteLine("  " + units.Count + " units, " + tiles.Count + " tiles");

        // Quick-game maps.
        string maps = Path.Combine(root, "Maps");
        Directory.CreateDirectory(maps);
        foreach (Scenarios.Spec spec in Scenarios.QuickGameMaps())
            SaveMap(Scenarios.Build(spec, tiles, units), Path.Combine(maps, spec.FileName + ".sav"), root);

        // Campaign scenarios: the folder is wholly generated, so it is rebuilt from scratch.
        string campaign = Path.Combine(root, "Campaign");
        if (Directory.Exists(campaign)) Directory.Delete(campaign, true);
        foreach (var (relativePath, spec) in Scenarios.CampaignMaps())
            SaveMap(Scenarios.Build(spec, tiles, units), Path.Combine(campaign, relativePath), root);

        // Modding templates copied into a new mod (ModPanelGO.CreateMod, ModManagerGO).
        string modding = Path.Combine(root, "Modding");
        Directory.CreateDirectory(modding);
        Write(Path.Combine(modding, "Thumbnail.jpg"), Blobs.Jpeg(64, 64, 255), root);
        Write(Path.Combine(modding, "NATO template.jpg"), Blobs.Jpeg(64, 64, 255), root);
        Write(Path.Combine(modding, "Unit template.png"), Blobs.Png(64, 64, 0, 0, 0, 0), root);
        Write(Path.Combine(modding, "Tile template.png"), Blobs.Png(64, 64, 0, 0, 0, 0), root);
        Write(Path.Combine(modding, "READ ME.rtf"), Blobs.Rtf("Your mod", new[]
        {
            "This folder is your mod. The game reads it from the MODS folder when the mod is active.",
            "Thumbnail.jpg: the picture shown for the mod.",
            "Graphics/Units/<country>/<unit name>.png: unit pictures; NATO template.jpg is a blank picture for NATO symbols (Graphics/Units/NATO).",
            "Graphics/Tiles/<season>/<tile name>.png: tile pictures for Summer, Winter and Desert.",
            "Sounds/Attack and Sounds/Movement: sounds, named as the units' attack and movement sounds.",
            "Custom units, Modified base units, Modified base tiles, Custom countries, Custom heroes: the game's editors write these files.",
        }), root);

        // The guide opened by MainMenu.OpenGuide.
        Write(Path.Combine(root, "Manual.pdf"), Blobs.Pdf(new[]
        {
            "Manual",
            "This is the manual placeholder.",
            "The player's guide is not part of this build.",
        }), root);

        Console.WriteLine("Done.");
        return 0;
    }

    static void SaveUnits(string path)
    {
        // Save opens an existing file without truncating it, so the old file goes first.
        if (File.Exists(path)) File.Delete(path);
        OfficialUnits.filePath = path;
        OfficialUnits.Save();
    }

    static void SaveTiles(string path)
    {
        if (File.Exists(path)) File.Delete(path);
        OfficialTiles.filePath = path;
        OfficialTiles.Save();
    }

    static void SaveMap(GameData gameData, string path, string root)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (File.Exists(path)) File.Delete(path);
        gameData.Save(Path.GetFileNameWithoutExtension(path), new FileInfo(path));
        Report(path, root);
    }

    static void Write(string path, byte[] bytes, string root)
    {
        File.WriteAllBytes(path, bytes);
        Report(path, root);
    }

    static void Report(string path, string root)
    {
        Console.WriteLine("  " + Path.GetRelativePath(root, path) + " (" + new FileInfo(path).Length + " bytes)");
    }
}
