/*
 * Keeps its own lazily created singleton holding a tiles list and its own file path in the
 * streaming assets folder, saved with BinaryFormatter in the same way as OfficialTiles.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OfficialTilesORIGINAL
{
    public static OfficialTilesORIGINAL GetInstance()
    {
        // The outer null test avoids taking the lock after creation, and the inner one keeps two
        // racing threads from each creating an instance.
        if (_OfficialTiles == null)
        {
            lock (_myLock)
            {
                if (_OfficialTiles == null)
                {
                    _OfficialTiles = new OfficialTilesORIGINAL();
                }
            }
        }

        return _OfficialTiles;
    }


    public OfficialTilesORIGINAL()
    {
        tiles = new List<Tile>();
    }
    public List<Tile> tiles { get; set; }
    //list of all tiles needed for builds
    public static string filePath = Application.streamingAssetsPath + "/Official tiles ORIGINAL.txt";
    public static OfficialTilesORIGINAL _OfficialTiles = null;
    public static readonly object _myLock = new object();
    public static void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();

        FileStream stream;
        // An existing file is opened without truncation and overwritten from its start; otherwise
        // it is created.
        if (File.Exists(filePath))
        {
            stream = File.Open(filePath, FileMode.Open);
            formatter.Serialize(stream, GetInstance());
        }
        else
        {
            stream = File.Create(filePath);
            formatter.Serialize(stream, GetInstance());
        }
        stream.Close();
    }

    public static void Load()
    {
        // When the file is missing, tiles keeps its current contents.
        if (File.Exists(filePath))
        {
            FileStream stream = File.Open(filePath, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            // The file content is cast to OfficialTiles, not to this class, and its
            // ListOfOfficialTiles becomes tiles.
            OfficialTiles data = (OfficialTiles)formatter.Deserialize(stream);
            GetInstance().tiles = data.ListOfOfficialTiles;
            stream.Close();
        }
    }
}
