/*
 * Holds one process-wide list of Tile objects, created lazily by GetInstance, and persists it with
 * BinaryFormatter to a file in the streaming assets folder. Save writes the current instance. Load
 * replaces only the list on the existing instance, so references held to that instance stay valid.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OfficialTiles
{
    public static OfficialTiles GetInstance()
    {
        // Double-checked locking: the outer test skips the lock once the instance exists, and the
        // inner test stops two threads that both saw null from each creating one.
        if (_OfficialTiles == null)
        {
            lock (_myLock)
            {
                if (_OfficialTiles == null)
                {
                    _OfficialTiles = new OfficialTiles();
                }
            }
        }

        return _OfficialTiles;
    }

    public OfficialTiles()
    {
        ListOfOfficialTiles = new List<Tile>();
       
    }

    public List<Tile> ListOfOfficialTiles { get; set; }
    //list of all tiles needed for builds
    public static string filePath = Application.streamingAssetsPath + "/Official tiles.txt";
    public static OfficialTiles _OfficialTiles = null;
    public static readonly object _myLock = new object();

    public static void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();

        FileStream stream;
        // An existing file is opened without truncation and written from its start; otherwise a
        // new file is created.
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
        // When the file is missing, the current list stays unchanged.
        if (File.Exists(filePath))
        {
            FileStream stream = File.Open(filePath, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            OfficialTiles data = (OfficialTiles)formatter.Deserialize(stream);
            // Only the list is taken from the deserialised object; the singleton itself is not
            // replaced.
            GetInstance().ListOfOfficialTiles = data.ListOfOfficialTiles;
            stream.Close();
        }
    }
}
