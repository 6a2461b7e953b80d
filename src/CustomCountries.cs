/*
 * Holds a list of custom country names and writes the whole object to disk with BinaryFormatter,
 * either at a given path or at its stored fileLocation.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class CustomCountries
{
    public List<string> ListOfCustomCountries { get; set; }

    public string fileLocation { get; set; }

    public CustomCountries()
    {
        ListOfCustomCountries = new List<string>();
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
        // Save writes to fileLocation and returns without writing when it is null or empty;
        // CreateFileBaseMod takes an explicit path instead.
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
}
