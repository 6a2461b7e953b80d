/*
 * Runs a Unity screen for browsing and editing tiles, both official ones and those held by the
 * active mods. OnEnable fills the season and mod dropdowns and builds a list of buttons; each
 * button calls SelectTile, and ShowTileStats then loads the tile into the input fields. The Set*
 * handlers write field values directly into the selected Tile object, and CopyTile and PastTile
 * move property values between tiles by reflection. Each frame, Update refreshes button states and
 * compares a JSON snapshot of the selected tile, so an edited tile is recorded in the chosen mod's
 * modifiedBaseTiles. OnDisable clears the chosen mod and triggers the save routines.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TileEditor : MonoBehaviour
{
  [Header("Setup")]
  public Transform      parentForListOfTiles;
  public Image          tileRepresentation_Image;
  public TextMeshProUGUI totalNumberOfTiles;
  public GameObject     selectedTileBackground;
  public Button         add_Button;
  public Button         addOfficial_Button;
  public Button         delete_Button;
  public Button         copy_button;
  public Button         paste_button;
  public GameObject     tileSlotPrefab;
  public TMP_InputField research_InputField;

  [Header("Filters")]
  public TMP_Dropdown mods_Dropdown;
  /// <summary>
  /// The index of this dropdown is used as an index into _availableSeasons, so its options must
  /// stay in the same order as that list.
  /// </summary>
  public TMP_Dropdown biomeFilter_Dropdown;

  [Header("Tile properties")]
  public TMP_Dropdown tileType_Dropdown;
  /// <summary>
  /// Filled from _availableSeasons like the biome filter; its index is read back through that list,
  /// not through the translated option text.
  /// </summary>
  public TMP_Dropdown tileSeason_Dropdown;
  public TMP_Dropdown tileMapEditorCategory_Dropdown;
  public TMP_InputField tileName_InputField;
  public TMP_InputField moneyProductionPerTurn_InputField;
  public TMP_InputField occupiedMoneyProductionPerTurn_InputField;
  public TMP_InputField captureMoneyReward_InputField;
  public TMP_InputField damageModifier_InputField;
  public TMP_InputField movementPointCost_InputField;
  public TMP_InputField manpower_InputField;
  public TMP_InputField occupiedManpower_InputField;
  public Toggle         bridge_toggle;
  public Toggle         railroad_toggle;
  public Toggle         capturable_toggle;
  public Toggle         reinforcement_toggle;
  public Scrollbar      verticalScrollbar;

  /// <summary>
  /// Holds the clipboard tile that CopyTile builds; PastTile reads it, and paste is enabled only
  /// while it and a selection both exist.
  /// </summary>
  private Tile _copiedTile;

  /// <summary>
  /// Holds the one tile being edited. It is the tile object itself, so every Set* handler changes
  /// whatever list or dictionary holds that object.
  /// </summary>
  private Tile _selectedTile;

  /// <summary>
  /// Holds the JSON snapshot of _selectedTile from the previous frame. It is null when no earlier
  /// snapshot exists to compare against.
  /// </summary>
  private string _prevSelectedUnitCheckSum;

  /// <summary>
  /// The index order (Summer 0, Winter 1, Desert 2) is shared by both season dropdowns, and the
  /// untranslated strings are what Tile.Season holds.
  /// </summary>
  private List<string> _availableSeasons;

  private void OnEnable()
  {
    this._availableSeasons = new() { "Summer", "Winter", "Desert" };
    this.mods_Dropdown.options.Clear();
    this.mods_Dropdown.options.Add(new(LocalizationManager.Translate("txt-none")));
    this.mods_Dropdown.RefreshShownValue();

    this.tileSeason_Dropdown.options.Clear();

    foreach (var season in this._availableSeasons)
    {
      this.tileSeason_Dropdown.options.Add(new(LocalizationManager.Translate(season)));
    }

    this.tileSeason_Dropdown.RefreshShownValue();

    this.biomeFilter_Dropdown.options.Clear();

    foreach (var season in this._availableSeasons)
    {
      this.biomeFilter_Dropdown.options.Add(new(LocalizationManager.Translate(season)));
    }

    this.biomeFilter_Dropdown.RefreshShownValue();

    foreach (Mod mod in MainMenu.activeMods)
    {
      this.mods_Dropdown.options.Add(new(mod.name));
    }

    this.RefreshTotalTiles();
    this.RefreshTilesList();
    SteamManager.SetRichPresenceStatus(SteamStatuses.MODDING);
  }

  private void OnDisable()
  {
    // Cleared so the editor starts with no mod chosen the next time it opens.
    MainMenu.selecteMod = null;
    OfficialTiles.Save();
    StaticClass.SaveTilesAllMods();
    UIManager.ShowMessage(LocalizationManager.Translate("info-tiles saved"), 2f);
    SteamManager.SetRichPresenceStatus(SteamStatuses.MAIN_MENU);
  }

  private void Update()
  {
    // Holding the right mouse button clears the selection on every frame it is held.
    if (Input.GetMouseButton(1))
      this._selectedTile = null;

    this.paste_button.interactable  = this._selectedTile != null && this._copiedTile != null;
    this.copy_button.interactable   = this._selectedTile != null;
    this.add_Button.interactable    = this._selectedTile != null;
    this.delete_Button.interactable = this._selectedTile != null;

    this.selectedTileBackground.SetActive(this._selectedTile != null);
    // The scrollbar is shown only while the selection background is shown, which means only while
    // a tile is selected.
    this.verticalScrollbar.gameObject.SetActive(this.selectedTileBackground.activeSelf);

    this.CheckSelectedTileChanges();
  }


  /// <summary>
  /// Marks the selected tile as a modified base tile for the chosen mod once its serialized form
  /// changes. The first frame after a selection only takes a snapshot. A later frame whose snapshot
  /// differs writes the tile under the key Name + Season, for example "Forest" + "Winter" =
  /// "ForestWinter".
  /// </summary>
  private void CheckSelectedTileChanges()
  {
    if (this._selectedTile == null)
    {
      // Resetting the snapshot here keeps the next selection's first snapshot from being compared
      // with a stale one.
      this._prevSelectedUnitCheckSum             = null;
      this.tileRepresentation_Image.color = new (1, 1, 1, 0);

      return;
    }

    if (MainMenu.selecteMod == null)
    {
      this._prevSelectedUnitCheckSum = null;

      return;
    }

    var currentTileChecksum = JsonConvert.SerializeObject(this._selectedTile);
    if (this._prevSelectedUnitCheckSum   != null
    && this._prevSelectedUnitCheckSum != currentTileChecksum)
    {
      // The key is built from the current values, so after a rename or a season change the tile is
      // stored under the new key and any entry under the old key stays in place.
      if (MainMenu.selecteMod.modifiedBaseTiles.tiles.ContainsKey(this._selectedTile.Name
                                                                + this._selectedTile.Season))
      {
        // Stores a reference to the tile itself, so later edits also show through this dictionary
        // entry.
        MainMenu.selecteMod.modifiedBaseTiles.tiles[this._selectedTile.Name
                                                  + this._selectedTile.Season]
          = this._selectedTile;
      }
      else
      {
        MainMenu.selecteMod.modifiedBaseTiles.tiles.Add(this._selectedTile.Name
                                                      + this._selectedTile.Season,
                                                        this._selectedTile);
      }
    }

    this._prevSelectedUnitCheckSum = currentTileChecksum;
  }

  public void SaveAll()
  {
    StaticClass.SaveTilesAllMods();
    UIManager.ShowMessage(LocalizationManager.Translate("info-tiles saved"), 2f);
  }

  public void SelectModToEdit()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    // The "none" option's translated text is also passed to FindModByName; what that lookup
    // returns is decided there.
    MainMenu.selecteMod = StaticClass.FindModByName(this.mods_Dropdown.options[this.mods_Dropdown.value]
                                                        .text);
  }

  /// <summary>
  /// Adds the official tile count to the custom tile count of each active mod, for example 40 + 5 +
  /// 3 = 48, and appends the number straight after the translated label. Entries in
  /// modifiedBaseTiles are not counted.
  /// </summary>
  private void RefreshTotalTiles()
  {
    var count = OfficialTiles.GetInstance()
                             .ListOfOfficialTiles.Count;

    foreach (Mod mod in MainMenu.activeMods)
    {
      count += mod.customTiles.ListOfCustomTiles.Count();
    }

    this.totalNumberOfTiles.text = LocalizationManager.Translate("txt-total tiles") + count;
  }

  public void ResearchUnit()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this.RefreshTilesList();
  }

  /// <summary>
  /// Adds one button per tile to the list, sorted by name. A tile gets a button only if its Season
  /// equals the biome filter's season and, when the search box holds text, its name contains that
  /// text, ignoring case.
  /// </summary>
  public void GenerateTileList()
  {
    foreach (var tile in StaticClass.GetAllTiles()
                                    .OrderBy(x => x.Name))
    {
      if (this.research_InputField.text != "")
      {
        if (tile.Name.ToLower()
                     .Contains(this.research_InputField.text.ToLower())
         && tile.Season == this._availableSeasons[this.biomeFilter_Dropdown.value])
        {
          var spawnedButton = Instantiate(this.tileSlotPrefab,
                                          this.parentForListOfTiles);
          spawnedButton.name = tile.Name;
          spawnedButton.GetComponentInChildren<TextMeshProUGUI>()
                       .text = tile.Name;
          spawnedButton.GetComponent<Button>()
                       .onClick.AddListener(() => { this.SelectTile(tile); });
        }
      }
      else if (tile.Season == this._availableSeasons[this.biomeFilter_Dropdown.value])
      {
        var spawnedButton = Instantiate(this.tileSlotPrefab,
                                        this.parentForListOfTiles);
        spawnedButton.name = tile.Name;
        spawnedButton.GetComponentInChildren<TextMeshProUGUI>()
                     .text = tile.Name;
        spawnedButton.GetComponent<Button>()
                     .onClick.AddListener(() => { this.SelectTile(tile); });
      }
    }
  }

  /// <summary>
  /// Selects p_tile only if some tile in the full list has the same name and the season shown by
  /// the biome filter. If none matches, the preview is hidden and the previous selection stays.
  /// </summary>
  public void SelectTile(Tile p_tile)
  {
    this.tileRepresentation_Image.color = new(1, 1, 1, 0);
    this.tileRepresentation_Image.sprite = null;

    foreach (var t in StaticClass.GetAllTiles())
    {
      if (t.Name == p_tile.Name
       && t.Season == this._availableSeasons[this.biomeFilter_Dropdown.value])
      {
        this._selectedTile = p_tile;
        this.ShowTileStats();

        return;
      }
    }
  }

  /// <summary>
  /// Copies the selected tile into the widgets with the WithoutNotify setters, so filling the
  /// fields does not fire their change events. For the Type and map category dropdowns, the index
  /// is found by matching the option text. The loops do not break, so the last matching option
  /// wins, and index 0 is shown when nothing matches. These dropdowns only change the displayed
  /// value; Type and FilterType on the tile are left as they were.
  /// </summary>
  public void ShowTileStats()
  {
    if (this._selectedTile == null) return;
    var found = false;
    this.tileName_InputField.SetTextWithoutNotify(this._selectedTile.Name);
    this.moneyProductionPerTurn_InputField.SetTextWithoutNotify(this._selectedTile
                                                                   .MoneyProductionPerTurn
                                                                   .ToString());
    this.occupiedMoneyProductionPerTurn_InputField
        .SetTextWithoutNotify(this._selectedTile.OccupiedMoneyProductionPerTurn.ToString());
    this.captureMoneyReward_InputField.SetTextWithoutNotify(this._selectedTile.MoneyReward
                                                                .ToString());
    // The field shows the signed value. SetTileDamageModifier stores the text as typed, sign
    // included.
    this.damageModifier_InputField.SetTextWithoutNotify(this._selectedTile.DamageModificator
                                                             .ToString());
    this.movementPointCost_InputField.SetTextWithoutNotify(this._selectedTile.MPCost.ToString());
    this.manpower_InputField.SetTextWithoutNotify(this._selectedTile.Manpower.ToString());
    this.occupiedManpower_InputField.SetTextWithoutNotify(this._selectedTile.OccupiedManpower.ToString());

    for (var i = 0; i < this.tileType_Dropdown.options.Count; i++)
    {
      if (this._selectedTile.Type == this.tileType_Dropdown.options[i]
                                          .text)
      {
        found = true;
        this.tileType_Dropdown.SetValueWithoutNotify(i);
      }
    }

    if (!found)
    {
      this.tileType_Dropdown.SetValueWithoutNotify(0);
      this.tileType_Dropdown.RefreshShownValue();
    }

    found = false;

    // The season is matched against _availableSeasons rather than the option text, because the
    // options hold translated names.
    for (var i = 0; i < this._availableSeasons.Count; i++)
    {
      if (this._selectedTile.Season == this._availableSeasons[i])
      {
        found = true;
        this.tileSeason_Dropdown.SetValueWithoutNotify(i);
      }
    }

    if (!found)
    {
      this.tileSeason_Dropdown.SetValueWithoutNotify(0);
      this.tileSeason_Dropdown.RefreshShownValue();
    }

    found = false;

    for (var i = 0; i < this.tileMapEditorCategory_Dropdown.options.Count; i++)
    {
      if (this._selectedTile.FilterType == this.tileMapEditorCategory_Dropdown.options[i]
                                                .text)
      {
        found = true;
        this.tileMapEditorCategory_Dropdown.SetValueWithoutNotify(i);
      }
    }

    if (!found)
    {
      this.tileMapEditorCategory_Dropdown.SetValueWithoutNotify(0);
      this.tileMapEditorCategory_Dropdown.RefreshShownValue();
    }

    this.bridge_toggle.SetIsOnWithoutNotify(this._selectedTile.Bridge);
    this.railroad_toggle.SetIsOnWithoutNotify(this._selectedTile.Railroad);
    this.capturable_toggle.SetIsOnWithoutNotify(this._selectedTile.Capturable);
    this.reinforcement_toggle.SetIsOnWithoutNotify(this._selectedTile.IsReinforcementTile);
    this.tileRepresentation_Image.color  = new(1, 1, 1, 1);
    this.tileRepresentation_Image.sprite = StaticClass.GetTileSprite(this._selectedTile);
  }

  public void RefreshTilesList()
  {
    // Destroy only takes effect at the end of the frame, so the old buttons still exist while
    // GenerateTileList adds the new ones.
    foreach (Transform child in this.parentForListOfTiles)
    {
      if (child != this.parentForListOfTiles)
      {
        Destroy(child.gameObject);
      }
    }

    this.GenerateTileList();
  }

  public void SetTileName()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._selectedTile.Name = this.tileName_InputField.text;
  }

  /// <summary>
  /// Each numeric setter below stores 0 for empty or whitespace text and otherwise parses the text
  /// into the property's type. Parse throws on text that is not a number or does not fit; for
  /// example, "40000" overflows a short, and "300" or "-1" does not fit a byte. All of them expect
  /// a selected tile.
  /// </summary>
  public void SetTileProductionPerTurn()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.moneyProductionPerTurn_InputField.text))
    {
      this._selectedTile.MoneyProductionPerTurn = 0;

      return;
    }

    this._selectedTile.MoneyProductionPerTurn = short.Parse(this.moneyProductionPerTurn_InputField.text);
  }

  public void SetTileOccupiedProductionPerTurn()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.occupiedMoneyProductionPerTurn_InputField.text))
    {
      this._selectedTile.OccupiedMoneyProductionPerTurn = 0;

      return;
    }

    this._selectedTile.OccupiedMoneyProductionPerTurn
      = short.Parse(this.occupiedMoneyProductionPerTurn_InputField.text);
  }

  public void SetTileDamageModifier()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.damageModifier_InputField.text))
    {
      this._selectedTile.DamageModificator = 0;

      return;
    }

    this._selectedTile.DamageModificator = short.Parse(this.damageModifier_InputField.text);
  }

  public void SetTileMovemenCost()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.movementPointCost_InputField.text))
    {
      this._selectedTile.MPCost = 0;

      return;
    }

    this._selectedTile.MPCost = byte.Parse(this.movementPointCost_InputField.text);
  }

  public void SetManpower()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.manpower_InputField.text))
    {
      this._selectedTile.Manpower = 0;

      return;
    }

    this._selectedTile.Manpower = int.Parse(this.manpower_InputField.text);
  }

  public void SetOccupiedManpower()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.occupiedManpower_InputField.text))
    {
      this._selectedTile.OccupiedManpower = 0;

      return;
    }

    this._selectedTile.OccupiedManpower = int.Parse(this.occupiedManpower_InputField.text);
  }

  public void SetTileCaptureMoneyReward()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (string.IsNullOrWhiteSpace(this.captureMoneyReward_InputField.text))
    {
      this._selectedTile.MoneyReward = 0;

      return;
    }

    this._selectedTile.MoneyReward = short.Parse(this.captureMoneyReward_InputField.text);
  }

  public void SetTileSeason()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    // Maps the dropdown index back to the untranslated season, then reloads the sprite because
    // GetTileSprite is given the tile after its season has changed.
    this._selectedTile.Season           = this._availableSeasons[this.tileSeason_Dropdown.value];
    this.tileRepresentation_Image.sprite = StaticClass.GetTileSprite(this._selectedTile);
  }

  public void SetTileType()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    // Stores the option's display text as the type, which is the same text ShowTileStats matches
    // against.
    this._selectedTile.Type = this.tileType_Dropdown.options[this.tileType_Dropdown.value]
                                 .text;
  }

  public void SetMapEditorCategory()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._selectedTile.FilterType = this.tileMapEditorCategory_Dropdown.options[this.tileMapEditorCategory_Dropdown
                                                                                   .value]
                                        .text;
  }

  /// <summary>
  /// The four toggle handlers flip the stored flag instead of reading the toggle. They stay in step
  /// with the UI only because ShowTileStats set each toggle from the tile beforehand.
  /// </summary>
  public void SetBridge()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._selectedTile.Bridge = !this._selectedTile.Bridge;
  }

  public void SetRailroad()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._selectedTile.Railroad = !this._selectedTile.Railroad;
  }

  public void SetCapturable()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._selectedTile.Capturable = !this._selectedTile.Capturable;
  }

  public void SetReinforcement()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._selectedTile.IsReinforcementTile = !this._selectedTile.IsReinforcementTile;
  }

  /// <summary>
  /// Starts a new Summer tile as the selection. It is not placed in any list until AddTile or
  /// AddOfficialTile runs. The preview is hidden after ShowTileStats has made it visible.
  /// </summary>
  public void CreateNewTile()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    var tile = new Tile();
    tile.Season                            = "Summer";
    this._selectedTile                     = tile;
    this.ShowTileStats();
    this.tileRepresentation_Image.color = new(1, 1, 1, 0);
  }

  /// <summary>
  /// Adds the selected tile to the chosen mod's custom tiles. It rejects the tile when Type or
  /// FilterType is null, when no mod is chosen, or when any active mod already has a custom tile
  /// with the same Name and Season. Official tiles are not part of this name check.
  /// </summary>
  public void AddTile()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    if (this._selectedTile.Type == null)
    {
      UIManager.ShowMessage(LocalizationManager.Translate("error-tile issue"), 2f);

      return;
    }

    if (this._selectedTile.FilterType == null)
    {
      UIManager.ShowMessage(LocalizationManager.Translate("error-tile issue"), 2f);

      return;
    }

    if (MainMenu.selecteMod == null)
    {
      UIManager.ShowMessage(LocalizationManager.Translate("error-no mod selected"), 2f);

      return;
    }

    foreach (Mod mod in MainMenu.activeMods)
    {
      foreach (var t in mod.customTiles.ListOfCustomTiles)
      {
        if (t.Name == this._selectedTile.Name
         && t.Season == this._selectedTile.Season)
        {
          UIManager.ShowMessage(LocalizationManager.Translate("error-tile already exist"), 2f);

          return;
        }
      }
    }

    this._selectedTile.IsOfficial = false;
    MainMenu.selecteMod.customTiles.ListOfCustomTiles.Add(this._selectedTile);
    this.tileRepresentation_Image.color = new(1, 1, 1, 0);
    this.RefreshTilesList();
    // The selection is cleared after the list rebuild, and the next frame's checksum step then
    // resets its snapshot.
    this._selectedTile = null;
    this.RefreshTotalTiles();
  }

  /// <summary>
  /// Adds the selected tile to the official list. Unlike AddTile, it makes no Type, FilterType, mod
  /// or duplicate check and plays no click.
  /// </summary>
  public void AddOfficialTile()
  {
    this._selectedTile.IsOfficial = true;
    OfficialTiles.GetInstance()
                 .ListOfOfficialTiles.Add(this._selectedTile);
    this.tileRepresentation_Image.color = new(1, 1, 1, 0);
    this.RefreshTilesList();
    this._selectedTile = null;
    this.RefreshTotalTiles();
  }

  /// <summary>
  /// Official tiles are matched by Name and Season in the official list. Custom tiles are matched
  /// the same way in each active mod's list, and the break removes at most one entry per mod.
  /// </summary>
  public void RemoveTile()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this.tileRepresentation_Image.color  = new(1, 1, 1, 0);
    this.tileRepresentation_Image.sprite = null;

    if (this._selectedTile.IsOfficial)
    {
      for (var i = 0; i < OfficialTiles.GetInstance()
                                       .ListOfOfficialTiles.Count;
           i++)
      {
        if (this._selectedTile.Name
         == OfficialTiles.GetInstance()
                         .ListOfOfficialTiles[i]
                         .Name
         && this._selectedTile.Season
         == OfficialTiles.GetInstance()
                         .ListOfOfficialTiles[i]
                         .Season)
        {
          OfficialTiles.GetInstance()
                       .ListOfOfficialTiles.RemoveAt(i);
        }
      }
    }
    else
    {
      foreach (Mod mod in MainMenu.activeMods)
      {
        for (var i = 0; i < mod.customTiles.ListOfCustomTiles.Count; i++)
        {
          if (this._selectedTile.Name   == mod.customTiles.ListOfCustomTiles[i].Name
           && this._selectedTile.Season == mod.customTiles.ListOfCustomTiles[i]
                                              .Season)
          {
            mod.customTiles.ListOfCustomTiles.RemoveAt(i);

            break;
          }
        }
      }
    }

    this._selectedTile = null;
    this.RefreshTilesList();
    this.RefreshTotalTiles();
    StaticClass.HideToolTip();
  }

  /// <summary>
  /// Builds a shallow clipboard copy. Every public property of the selected tile is copied to a new
  /// Tile when a property with the same name and type exists there, so a property holding a
  /// reference type shares its object with the original. The copy is always marked non-official.
  /// </summary>
  public void CopyTile()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
    this._copiedTile = new();

    var selectedTileProperties = this._selectedTile.GetType()
                                     .GetProperties();

    var copyTileProperties = this._copiedTile.GetType()
                                 .GetProperties();

    foreach (var selectedTilePropertyInfo in selectedTileProperties)
    {
      foreach (var copyUnitPropertyInfo in copyTileProperties)
      {
        if (selectedTilePropertyInfo.Name == copyUnitPropertyInfo.Name
         && selectedTilePropertyInfo.PropertyType == copyUnitPropertyInfo.PropertyType)
        {
          copyUnitPropertyInfo.SetValue(this._copiedTile,
                                        selectedTilePropertyInfo.GetValue(this._selectedTile));

          break;
        }
      }
    }

    this._copiedTile.IsOfficial = false;
  }

  /// <summary>
  /// Writes every matching property of the clipboard tile onto the selected tile, including Name,
  /// Season and IsOfficial. The selected object takes on the copy's identity, and pasting onto an
  /// official tile makes it non-official. The next frame's checksum step then sees the change.
  /// </summary>
  public void PastTile()
  {
    SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

    var selectedTileProperties = this._selectedTile.GetType()
                                     .GetProperties();

    var copyTileProperties = this._copiedTile.GetType()
                                 .GetProperties();

    this._copiedTile.IsOfficial = false;

    foreach (var copiedUnitPropertyInfo in copyTileProperties)
    {
      foreach (var selectedUnitPropertyInfo in selectedTileProperties)
      {
        if (selectedUnitPropertyInfo.Name == copiedUnitPropertyInfo.Name
         && selectedUnitPropertyInfo.PropertyType == copiedUnitPropertyInfo.PropertyType)
        {
          selectedUnitPropertyInfo.SetValue(this._selectedTile,
                                            copiedUnitPropertyInfo.GetValue(this._copiedTile));

          break;
        }
      }
    }

    // Reloads the fields so that they show the pasted values.
    this.ShowTileStats();
  }
}
