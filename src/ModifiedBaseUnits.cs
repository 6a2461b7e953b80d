using System;
using System.Collections.Generic;

[Serializable]
public class ModifiedBaseUnits
{
    public List<Unit> Units { get; set; }

    /// <summary>
    /// Still created by the constructor and serialized with the object. ConvertToNewSystem copies
    /// its values into Units.
    /// </summary>
    [Obsolete]
    public Dictionary<string, Unit> units { get; set; }

    public string fileLocation { get; set; }

    public ModifiedBaseUnits()
    {
        Units = new List<Unit>();
        units = new Dictionary<string, Unit>(); // Legacy
    }

    // Used when converting the legacy units dictionary into the units list
    public void RemoveDuplicates()
    {
        UnityEngine.Debug.Log("Units count: " + units.Count);
        HashSet<Unit> seenUnits = new HashSet<Unit>();
        List<string> keysToRemove = new List<string>();

        foreach (KeyValuePair<string, Unit> kvp in units)
        {
            Unit unit = kvp.Value;

            // If this unit has been seen before, add its key to the keysToRemove list
            if (seenUnits.Contains(unit))
            {
                keysToRemove.Add(kvp.Key);
            }
            else
            {
                seenUnits.Add(unit);
            }
        }

        UnityEngine.Debug.Log("Keys to remove: " + keysToRemove.Count);

        // Remove the duplicate units from the dictionary
        foreach (string key in keysToRemove)
        {
            units.Remove(key);
        }

        UnityEngine.Debug.Log("Units count after removing duplicates: " + units.Count);
    }

    // Converts the legacy units dictionary into the units list
    public void ConvertToNewSystem()
    {
        // BinaryFormatter does not run the constructor, so a loaded object can have Units null.
        if (Units == null)
        {
            Units = new List<Unit>();
        }
        foreach (var unit in units)
        {
            // Contains uses Unit equality, so a value already in Units is not added again. The
            // dictionary itself is left unchanged.
            if (this.Units.Contains(unit.Value) == false)
            {
                this.Units.Add(unit.Value);
            }
        }
    }

    // Fallback in case a unit has no authorized rotation assigned
    public void CheckInvalidAllowedRotations()
    {
        // Same null guard as ConvertToNewSystem, since loaded objects skip the constructor.
        if (Units == null)
        {
            Units = new List<Unit>();
        }
        foreach (var unit in this.Units)
        {
            unit.SetDefaultAuthorizedRotation();
        }
    }
    /// <summary>
    /// Creates a file and writes the mod data into it.
    /// </summary>
    public void CreateFileBaseMod(string path)
    {
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.FileStream file;
        if (System.IO.File.Exists(path))
        {
            file = System.IO.File.Open(path, System.IO.FileMode.Open);
        }
        else
        {
            file = System.IO.File.Create(path);
        }
        bf.Serialize(file, this);
        file.Close();
    }

    /// <summary>
    /// Saves the file at the location.
    /// </summary>
    public void Save()
    {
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
