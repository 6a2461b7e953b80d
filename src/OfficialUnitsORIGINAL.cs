/*
 * Keeps a separate lazily created singleton with a units list and its own file path, saved with
 * BinaryFormatter the same way as OfficialUnits.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OfficialUnitsORIGINAL
{
    public static OfficialUnitsORIGINAL GetInstance()
    {
        // The outer test skips the lock once the instance exists; the inner test stops racing
        // threads from each creating one.
        if (_OfficialUnits == null)
        {
            lock (_myLock)
            {
                if (_OfficialUnits == null)
                {
                    _OfficialUnits = new OfficialUnitsORIGINAL();
                }
            }
        }

        return _OfficialUnits;
    }


    public OfficialUnitsORIGINAL()
    {
        units = new List<Unit>();
    }





    public List<Unit> units { get; set; }

    //list of all units needed for builds
    public static string filePath = Application.streamingAssetsPath + "/Official units ORIGINAL.txt";
    public static OfficialUnitsORIGINAL _OfficialUnits = null;
    public static readonly object _myLock = new object();


    public static void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();

        FileStream stream;
        // An existing file is opened without truncation and written from its start; otherwise it
        // is created.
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
        // When the file is missing, units keeps its current contents.
        if (File.Exists(filePath))
        {
            FileStream stream = File.Open(filePath, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            // The file content is cast to OfficialUnits, not to this class, and its
            // ListOfficialUnits becomes units.
            OfficialUnits data = (OfficialUnits)formatter.Deserialize(stream);
            GetInstance().units = data.ListOfficialUnits;
            stream.Close();
        }
    }
}
