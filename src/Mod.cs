/// <summary>
/// Groups one mod's name, install folder and its custom and modified content sets; the constructor
/// starts every set empty and LoadMod tidies them after loading.
/// </summary>
public class Mod
{
    public string name;
    public string installLocation;
    public CustomUnits customUnits;
    public CustomTiles customTiles;
    public CustomCountries customCountries;
    public ModifiedBaseUnits modifiedBaseUnits;
    public ModifiedBaseTiles modifiedBaseTiles;
    public ModdedHeroes moddedHeroes;

    public Mod(string p_modName)
    {
        name = p_modName;
        customUnits = new();
        customTiles = new();
        customCountries = new();
        modifiedBaseUnits = new();
        modifiedBaseTiles = new();
        moddedHeroes = new();
    }

    /// <summary>
    /// Recreates modifiedBaseUnits when it is null so the cleanup calls below have a set to work
    /// on; the other sets are used as they are.
    /// </summary>
    public void LoadMod()
    {
        if (modifiedBaseUnits == null)
        {
            modifiedBaseUnits = new();
        }

        modifiedBaseUnits.RemoveDuplicates();
        modifiedBaseUnits.ConvertToNewSystem();
        modifiedBaseUnits.CheckInvalidAllowedRotations();
        customUnits.CheckInvalidCommanders();
        customUnits.CheckInvalidAllowedRotations();
    }
}
