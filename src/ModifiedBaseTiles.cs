/*
 * Holds tiles keyed by string, plus a file path, and writes the whole object to disk with
 * BinaryFormatter, either to a path given by the caller or to the stored fileLocation.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// BinaryFormatter accepts only serializable types, so this attribute is required, and every Tile
/// in the dictionary must be serializable too.
/// </summary>
[Serializable]
public class ModifiedBaseTiles
{
    public Dictionary<string, Tile> tiles { get; set; }

    public string fileLocation { get; set; }

    public ModifiedBaseTiles()
    {
        // The dictionary starts empty, so lookups and inserts work right after construction.
        tiles = new Dictionary<string, Tile>();
    }

    /// <summary>
    /// Creates a file and writes the mod data into it.
    /// </summary>
    public void CreateFileBaseMod(string path)
    {
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.FileStream file;
        // An existing file is opened rather than created again; otherwise a new file is made.
        if (System.IO.File.Exists(path))
        {
            file = System.IO.File.Open(path, System.IO.FileMode.Open);
        }
        else
        {
            file = System.IO.File.Create(path);
        }
        // Everything is written, including fileLocation.
        bf.Serialize(file, this);
        file.Close();
    }

    /// <summary>
    /// Saves the file at the location.
    /// </summary>
    public void Save()
    {
        // With no stored location, Save does nothing and gives no error.
        if (String.IsNullOrEmpty(fileLocation))
        {
            return;
        }

        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.FileStream file;
        if (System.IO.File.Exists(fileLocation))
        {
            file = System.IO.File.Open(fileLocation, System.IO.FileMode.Open);
        }
        else
        {
            file = System.IO.File.Create(fileLocation);
        }
        bf.Serialize(file, this);
        file.Close();
    }
}
