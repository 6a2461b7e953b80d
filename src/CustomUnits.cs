/*
 * Holds a serializable list of custom units and writes the whole object to a file with
 * BinaryFormatter, either at a given path or at the stored fileLocation. Two repair passes adjust
 * the units: one fills missing commander target filters, the other calls
 * SetDefaultAuthorizedRotation on each unit.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]

public class CustomUnits
{
    public string fileLocation { get; set; }

    public List<Unit> ListOfCustomUnits { get; set; }

    public CustomUnits()
    {
        ListOfCustomUnits = new List<Unit>();
    }

    /// <summary>
    /// Writes to the given path without changing fileLocation, so a later Save still targets the
    /// stored location.
    /// </summary>
    public void CreateFileBaseMod(string path)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;

        if (File.Exists(path))
        {
            file = File.Open(path, FileMode.Open);
        }
        else
        {
            file = File.Create(path);
        }

        bf.Serialize(file, this);
        file.Close();
    }

    public void Save()
    {
        // With no stored location, Save does nothing rather than creating a file.
        if (string.IsNullOrEmpty(fileLocation)) return;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;

        if (File.Exists(fileLocation))
        {
            file = File.Open(fileLocation, FileMode.Open);
        }
        else
        {
            file = File.Create(fileLocation);
        }

        bf.Serialize(file, this);
        file.Close();
    }

    public void CheckInvalidCommanders()
    {
        // A null list is replaced with an empty one before iterating, so the loop never meets
        // null.
        if (ListOfCustomUnits == null)
            ListOfCustomUnits = new List<Unit>();

        foreach (Unit currUnit in ListOfCustomUnits)
        {
            // Only commanders without targets are filled; targets are filter names joined into one
            // string chosen by FilterType, with the Plane type checked last, so FilterInfantry
            // gives "FilterInfantryFilterArtilleryFilterAntitank". Any other case stays null.
            if (currUnit.IsCommander && currUnit.CommanderTargets == null)
            {
                if (currUnit.FilterType == "FilterBoat")
                    currUnit.CommanderTargets = "FilterBoat";
                else if (currUnit.FilterType == "FilterInfantry")
                    currUnit.CommanderTargets = "FilterInfantry" + "FilterArtillery" + "FilterAntitank";
                else if (currUnit.FilterType == "FilterTank")
                    currUnit.CommanderTargets = "FilterTank" + "FilterArtillery" + "FilterAntitank";
                else if (currUnit.Type == "Plane")
                    currUnit.CommanderTargets = 
                        "FilterAA" + "FilterFighter" + "FilterCAS" + "FilterBomber";
            }
        }
    }

    public void CheckInvalidAllowedRotations()
    {
        foreach (Unit currUnit in this.ListOfCustomUnits)
        {
            currUnit.SetDefaultAuthorizedRotation();
        }
    }
}
