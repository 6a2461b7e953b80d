/*
 * Saves a list of tiles to disk with BinaryFormatter and reads it back. Save writes to
 * fileLocation, CreateFileBaseMod to a path it is given, and Load swaps the list for the one
 * stored at fileLocation.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Needed because the whole object, fileLocation included, is handed to BinaryFormatter.
/// </summary>
[System.Serializable]
public class CustomTiles
{
    public List<Tile> ListOfCustomTiles { get; set; }

    public string fileLocation { get; set; }

    public CustomTiles()
    {
        ListOfCustomTiles = new List<Tile>();
    }

    public void CreateFileBaseMod(string path)
    {
        var bf = new BinaryFormatter();
        FileStream file;

        // create the file
        if (File.Exists(path))
            file = File.Open(path, FileMode.Open);
        else
            file = File.Create(path);

        bf.Serialize(file, this);
        file.Close();
    }

    public void Save()
    {
        // A null or empty location writes nothing and gives no error.
        if (string.IsNullOrEmpty(fileLocation))
            return;

        var bf = new BinaryFormatter();
        FileStream file;

        // create the file
        if (File.Exists(fileLocation))
            file = File.Open(fileLocation, FileMode.Open);
        else
            file = File.Create(fileLocation);

        bf.Serialize(file, this);
        file.Close();
    }

    public void Load()
    {
        // With no file, the current list stays as it is.
        if (!File.Exists(fileLocation))
            return;
        
        var file = File.Open(fileLocation, FileMode.Open);
        var bf = new BinaryFormatter();
        bf.Binder = new GameTypesBinder();
        var data = (CustomTiles)bf.Deserialize(file);

        // Only the list is taken from the file, so this object keeps its own fileLocation.
        ListOfCustomTiles = data.ListOfCustomTiles;
        file.Close();
    }
}
