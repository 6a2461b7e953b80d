/*
 * Keeps a unit counter's on-map visuals in step with its Unit data and with whoever is viewing the
 * map. The viewer is Turns.humanPlayer when one is set, otherwise Turns.currPlayer.
 * UpdateAllUnitsInfo is the entry point. It decides whether the counter can be seen, sets sprite
 * tint and alpha, and then calls UpdateCounterValues, UpdateMorale, ManageUnitInfoContainer,
 * CheckPlaneFuel and ManageTwoUnitsIndicator in that order. Last, it may grey the counter out when
 * the unit has nothing left to do. The private bool and value fields remember the last applied UI
 * state, so SetActive, fontSize and text are only touched when something changed. CheckPlaneFuel
 * also writes back into the unit's MP, autonomy and ammo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public partial class UnitGO : MonoBehaviour
{
    #region SpriteRenderers in prefabUnit
    [Header("Sprites")]
    [SerializeField] Sprite _roundCoreIcon_sprite;
    [SerializeField] Sprite _squareCoreIcon_sprite;
    [SerializeField] Sprite _noCoreIcon_sprite;
    #endregion
    #region Spriterenderers
    [Header("Spriterenderer")]
    // SpriteRenderers in prefabUnit
    public SpriteRenderer backgroundSprite;         // Background sprite renderer
    public SpriteRenderer unitSprite;               // Unit sprite renderer
    public SpriteRenderer political_Sprite;          // Political sprite renderer
    [SerializeField] SpriteRenderer coreUnitOutline_sprite;         // Core unit outline sprite renderer
    [SerializeField] SpriteRenderer _levelIcon_spriteRenderer;              // Level icon sprite renderer
    #endregion
    #region Heroes        
    [Header("Heroes")]
    [SerializeField] SpriteRenderer heroIcon_Sprite;
   /// <summary>
   /// Local position used for the hero icon while UIManager.isNATO is true; the next field is used
   /// while it is false.
   /// </summary>
   [SerializeField] Vector3  _heroIconNATOon_position;
    [SerializeField] Vector3 _heroIconNATOoff_position;
    #endregion
    #region TextMeshes
    [Header("Text Meshes")]
    // Text meshes in prefabUnit
    public TextMeshPro range;                       // Range value
    public TextMeshPro movementPoint;               // Movement point value
    public TextMeshPro softAttack;                  // Soft attack value
    public TextMeshPro hardAttack;                  // Hard attack value
    public TextMeshPro airAttack;                   // Air attack value
    public TextMeshPro number_textMesh;             // Category ID value
    public TextMeshPro HP_TextMesh;                 // HP value
    #endregion
    #region Spriterenderers
    [Header("Sprite renderers")]
    // Sprite renderers in prefabUnit
    public SpriteRenderer canAttack_Sprite;         // Attack readiness sprite
    public SpriteRenderer canMove_Sprite;           // Movement readiness sprite
    public SpriteRenderer ammo_Sprite;              // Ammo count sprite
    public SpriteRenderer fuel_Sprite;              // Fuel count sprite
    [SerializeField] SpriteRenderer morale_GO;               // Morale sprite
    [SerializeField] SpriteRenderer twoUnitsIndicator_spriteRenderer;        // Two units indicator sprite
    #endregion
    #region GameObject
    [Header("Gameobjects")]
    public GameObject unitInfoContainer;            // Container for unit info
    public GameObject subContainer_GO;              // Sub container for additional info
    public GameObject horse_GO;                     // Horse icon
    public GameObject motorized_GO;                 // Motorized icon
    public GameObject mechanized_GO;                // Mechanized icon
    public GameObject elite_GO;                     // Elite icon
    public GameObject dropTank_GO;                  // Drop tank icon
    public GameObject bomb_GO;                      // Bomb icon
    public GameObject rocket_GO;                    // Rocket icon
    public GameObject torpedo_GO;                   // Torpedo icon
    public GameObject anchor_GO;                    // Anchor icon
    public GameObject seaplane_GO;                  // Seaplane icon
    public GameObject mountaineer_GO;               // Mountaineer icon
    public GameObject winter_GO;                    // Winter icon
    public GameObject ABomb_GO;                     // Atomic bomb icon
    public GameObject Recon_GO;                     // Reconnaissance icon
    /// <summary>
    /// Activated only when Lvl is above 1, the DisplayUnitsLevelOnCounter setting is on and at
    /// least one damage stat is positive; UpdateCounterValues positions it per unit Type.
    /// </summary>
    [SerializeField] GameObject levelIconGO;                  // Level icon
    /// <summary>
    /// Positioned in world space, not local space, by ManageTwoUnitsIndicator, at an offset from
    /// this counter.
    /// </summary>
    public GameObject twoUnitsIndicatorGO;                // GameObject of indicator when two units are on the same tile
    #endregion
    #region Undo
    [Header("Undo")]
    // Variables for undo action
    public bool canUndo; // Whether undo action is possible
    public short backupHowManyTimesUnitMoved;                   // Backup of how many times the unit moved
    public byte backupHowManyTimesTilesTheUnitMoved;            // Backup of how many times the unit moved tiles
    public byte backupEntrenchmentLevel;                        // Backup of the entrenchment level
    public bool backupHasAttacked;          // Backup of whether the unit has attacked
    public byte prevMP;                     // Previous movement points
    public short prevAutonomy;              // Previous autonomy
    public int prevHP;                      // Previous health points
    public TileGO prevTile;                 // Previous tile
    public List<TileGO> listOfNewlyDiscoveredTiles;        // List of newly discovered tiles when played multiply (tiles from fog of war)
    #endregion
    public Unit unit;                        // Reference to the unit object
    public UnitGO targetedUnitGO;                        // Reference to the targeted unit
    public TileGO tileGO;                   // Reference to the tile the unit is on
    public List<TileGO> listOfpotentialTiles;
    #region movementAndAttackVariables
    /// <summary>
    /// While true, ManageTwoUnitsIndicator hides the indicator and CheckPlaneFuel leaves the
    /// plane's fuel untouched.
    /// </summary>
    public bool isMoving;                   // Whether the unit is currently moving
    public bool isRetreating;
    public bool canOverrun;
    bool overrunning;
    // Movement-related state variables and components
    private Vector3 startPos;                // Start position for movement
    private Vector3 endPos;                  // End position for movement
    private float startTime;                 // Start time for movement
    private float journeyLength;             // Total journey length
    #endregion
    #region pathLine
    // Path variables
    public List<TileGO> currentPath = new();    // Current path for the unit
    public List<TileGO> supplyLine; // Supply line for the unit for convoy and supply lines
    public TileGO goal;                 // Destination tile
    #endregion
    #region AIVariables
    // AI-related variables
    public List<TileGO> AIpathToVP;        // AI path to victory point
    #endregion
    #region rotationVariables
    // Attack variables
    private Transform attackerTransform;     // Transform of the attacking unit
    private Transform defenserTransform;     // Transform of the defending unit
    #endregion
    #region miscellaneous
    public bool showMine;                   // Whether to show mines
    public int HPsavedForRetaliation;      // Saved HP for retaliation
    public byte moraleBackupRetaliation; // Saved morale for retaliation
    /// <summary>
    /// Compared with Time.time in ManageUnitInfoContainer: for the first 0.3 seconds after this
    /// value, the info container is not repositioned.
    /// </summary>
    public float spawnTime;                 // Spawning time
    bool _surrendered;
    bool _captured;
    TileGO tileToOverrun;
    bool _convoyArrived;
    bool _missileArrived;
    #endregion
    #region UI optimisation
    /// <summary>
    /// Last HP fraction read in UpdateCounterValues; it scales the displayed soft, hard and air
    /// attack before rounding.
    /// </summary>
    float _HPperc=1;
    private bool _prevCoreValue = false;
    /// <summary>
    /// Each flag in this region mirrors the UI state last applied, so a show or hide call is made
    /// only when the wanted state differs from the cached one.
    /// </summary>
    private bool _counterValuesShown = true;
    private bool _textObjectsShown = true;
    bool _moraleUIShown=true;
    bool _twoUnitsIndicatorShown = false;
    bool _isFuelUIshown = true;
    /// <summary>
    /// Starts false, so the first ManageUnitInfoContainer call for a human owner's unit activates
    /// the sub container.
    /// </summary>
    bool _isSubcontainerUIshown;
    byte _fuelIconColor = 0; //0-no color, 1 - red, 2 - yellow
    bool _isAmmoUIshown = true;
    byte _ammoIconColor = 0; //0-no color, 1 - red, 2 - yellow
    bool _isCanAttackUIShown = true;
    bool _isCanMoveUIShown = true;
    #endregion

    /// <summary>
    /// Refreshes every visual part of this counter. It stops at once when HP is negative or the
    /// main renderers are gone, so callers may invoke it on units that are being removed.
    /// </summary>
    public void UpdateAllUnitsInfo()
    {
        // A CurrHP of exactly zero still passes this check; only negative HP stops the refresh.
        if (unit.CurrHP < 0 || backgroundSprite == null || unitSprite == null) return;
        bool isUnitAllied = false;
        // An IsMine unit is shown only to a viewer allied with its owner. It can also be revealed
        // when a neighbouring ground unit allied with the viewer can spot it.
        if (unit.IsMine)
        {
            // The viewer is the human player when one exists; otherwise the player whose turn it
            // is decides visibility.
            if(Turns.humanPlayer!=null)
            {
                if (Turns.humanPlayer.IsAlliedWith(unit.OwnerPlayer))
                {
                    isUnitAllied = true;
                }
            }
            else if (Turns.currPlayer.IsAlliedWith(unit.OwnerPlayer))
            {
                isUnitAllied = true;
            }
            if (!isUnitAllied)
            {
                // Boats can be spotted only by an adjacent destroyer; every other type needs
                // adjacent engineers or a mine flail unit.
                bool checkForBoat = unit.Type == "Boat";
                // checking for units allowing to spot the unit, like destroyers
                foreach (Tile t in tileGO.tile.neighbours)
                {
                    if (t.GroundUnit != null)
                    {
                        if (
                            (checkForBoat && t.GroundUnit.IsDestroyer)
                            ||
                            (!checkForBoat && (t.GroundUnit.IsEngineers || t.GroundUnit.IsMineFlail))
                            )
                        {
                            if (Turns.humanPlayer != null)
                            {
                                if (Turns.humanPlayer.IsAlliedWith(t.GroundUnit.OwnerPlayer))
                                {
                                    isUnitAllied = true;
                                }
                            }
                            else if (Turns.currPlayer.IsAlliedWith(t.GroundUnit.OwnerPlayer))
                            {
                                isUnitAllied = true;
                            }
                            // One allied spotter is enough, so the search stops at the first
                            // match.
                            if (isUnitAllied) break;
                        }
                    }
                }
            }
        }
        // Hidden units are made fully transparent (alpha 0) rather than deactivated, so the
        // GameObject and its transform stay live. The info, political, hero, level and core
        // outline children are switched off.
        if (tileGO.isInFogOfWar || (unit.IsMine && !isUnitAllied))
        {
            backgroundSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
            unitSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
            unitInfoContainer.SetActive(false);
            political_Sprite.gameObject.SetActive(false);
            heroIcon_Sprite.gameObject.SetActive(false);
            // The level icon is only managed while the setting is on, matching the condition under
            // which it is activated below.
            if(PlayerSettings.GetInstance().DisplayUnitsLevelOnCounter)
            {
                levelIconGO.SetActive(false);
            }
            if (unit.IsCoreUnit)
            {
                coreUnitOutline_sprite.gameObject.SetActive(false);
            }

        }
        else
        {
            // Submerged units are drawn at 35% alpha so they look translucent but stay visible to
            // a viewer who can see them.
            if (!unit.IsSubmerged)
            {
                backgroundSprite.color = UnityEngine.Color.white;
                unitSprite.color = UnityEngine.Color.white;
                if (unit.IsCoreUnit)
                {
                    coreUnitOutline_sprite.color = UnityEngine.Color.white;
                }
            }
            else
            {
                backgroundSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f);
                unitSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f);
                if (unit.IsCoreUnit)
                {
                    coreUnitOutline_sprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f);
                }
            }
            unitInfoContainer.SetActive(true);

            // The level icon is turned on only for units with some attack value, so non-combat
            // units never show a rank even above level 1.
            if(unit.Lvl > 1 && PlayerSettings.GetInstance().DisplayUnitsLevelOnCounter)
                {
                if(unit.AirDamage >0 || unit.SoftDamage >0 || unit.HardDamage>0)
                {
                    levelIconGO.SetActive(true);
                    
                }
            }
            political_Sprite.gameObject.SetActive(unit.IsPoliticalUnit);
            heroIcon_Sprite.gameObject.SetActive(unit.Hero != null);
            if (unit.IsCoreUnit)
            {
                coreUnitOutline_sprite.gameObject.SetActive(true);
            }
            // The hero icon's position depends on the NATO symbol mode, because the two counter
            // styles lay out their art differently.
            if (heroIcon_Sprite.gameObject.activeSelf)
            {
                if (UIManager.isNATO)
                {
                    heroIcon_Sprite.transform.localPosition = _heroIconNATOon_position;
                }
                else
                {
                    heroIcon_Sprite.transform.localPosition = _heroIconNATOoff_position;
                }
            }
        }
        // Runs after visibility is decided, because these helpers read tileGO.isInFogOfWar and the
        // unit's state but not the colors set above.
        UpdateCounterValues();
        UpdateMorale();
        ManageUnitInfoContainer();
        CheckPlaneFuel();
        ManageTwoUnitsIndicator();
        // The done indicator applies only to human-owned units of the current player on visible
        // tiles. It runs after the visibility branch, so its colors override those set above.
        if (PlayerSettings.GetInstance().UnitIsDoneIndicator && !unit.OwnerPlayer.IsComputer && unit.OwnerName == Turns.currPlayer.Name && !tileGO.isInFogOfWar)
        {
            // A unit counts as done when it has no action points left, is set to sleep or skip, or
            // has attacked while having no movement at all (MaxMP 0).
            if (unit.ActionPoints <= 0 ||
                unit.AsleepState == AsleepStates.SLEEP ||
                unit.AsleepState == AsleepStates.SKIP ||
                (unit.HasAttacked && unit.MaxMP == 0))
            {
                // In realtime multiplayer only the local user's own units are greyed, so another
                // player's finished units keep their normal tint.
                if (!StaticClass.IsRealtimeMultiplayer() || (StaticClass.IsRealtimeMultiplayer() && unit.OwnerPlayer.Nickname == PlayerSettings.GetInstance().Username))
                {
                    // Done units are drawn at half brightness; submerged ones also keep the 35%
                    // alpha.
                    if (unit.IsSubmerged)
                    {
                        backgroundSprite.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.35f);
                        unitSprite.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.35f);
                        if (unit.IsCoreUnit)
                        {
                            coreUnitOutline_sprite.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.35f);
                        }
                    }
                    else
                    {
                        backgroundSprite.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
                        unitSprite.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
                        if (unit.IsCoreUnit)
                        {
                            coreUnitOutline_sprite.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
                        }
                    }
                }
            }
            else if (unit.IsSubmerged)
            {
                backgroundSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f);
                unitSprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f);
                if (unit.IsCoreUnit)
                {
                    coreUnitOutline_sprite.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f);
                }
            }
            else
            {
                backgroundSprite.color = UnityEngine.Color.white;
                unitSprite.color = UnityEngine.Color.white;
                if (unit.IsCoreUnit)
                {
                    coreUnitOutline_sprite.color = UnityEngine.Color.white;
                }
            }
        }
    }
    /// <summary>
    /// Writes HP, level icon and stat texts onto the counter. Each text is reassigned only when its
    /// cached previous value differs, which avoids rebuilding TextMeshPro meshes on every refresh.
    /// </summary>
    private void UpdateCounterValues()
    {
        #region UpdateHealth
        // Read before the stat branch, so the attack figures below always use the current HP
        // fraction.
        _HPperc = unit.GetHPPercent(true);
        if (_prevHPtextValue != unit.CurrHP)
        {
            HP_TextMesh.text = unit.CurrHP.ToString();
            _prevHPtextValue = unit.CurrHP;
        }
        // Core units show their HP in black and other units in grey; the color is rewritten only
        // when the core flag flips.
        if (unit.IsCoreUnit != _prevCoreValue)
        {
            if (unit.IsCoreUnit)
            {
                HP_TextMesh.color = MainMenu.blackColor;
            }
            else
            {
                HP_TextMesh.color = MainMenu.greyColor;
            }
            _prevCoreValue = unit.IsCoreUnit;
        }
        #endregion
        double softDamage;
        double hardDamage;
        double airDamage;
        #region Levels
        if (unit.Lvl > 1 && PlayerSettings.GetInstance().DisplayUnitsLevelOnCounter)
        {
            // The rank sprite is loaded from Resources by level number only when the level
            // changed, because Resources.Load on every refresh would be wasteful.
            if (unit.Lvl != _prevUnitLevel)
            {
                _prevUnitLevel = unit.Lvl;
                _levelIcon_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Ranks/Outline/" + unit.Lvl);
            }
            // Each unit Type has its own local offset for the rank icon, so it sits clear of that
            // type's artwork; unknown types fall back to (-4.25, 0).
            Vector3 localPosition = levelIconGO.transform.localPosition;
            if (unit.Type == "Infantry")
            {
                localPosition.x = -4.3f;
                localPosition.y = 1.75f;
            }
            else if (unit.Type == "Tank")
            {
                localPosition.x=-4.25f;
                localPosition.y=1.3f;
            }
            else if (unit.Type == "Plane")
            {
                localPosition.x = -4.96f;
                localPosition.y = 1.34f;
            }
            else if (unit.Type == "Boat")
            {
                localPosition.x = -4.25f;
                localPosition.y = 2f;
            }
            else if (unit.Type == "Artillery")
            {
                localPosition.x = -4.25f;
                localPosition.y = 0.5f;
            }
            else
            {
                localPosition.x = -4.25f;
                localPosition.y = 0f;
            }
            levelIconGO.transform.localPosition = localPosition;
        }
        #endregion
        // When stats are hidden, the only number a counter may show is its CategoryID with suffix,
        // and only if ShowUnitsNumbersOnCounters is also on.
        if(PlayerSettings.GetInstance().HideUnitsStats)
        {
            if (PlayerSettings.GetInstance().ShowUnitsNumbersOnCounters)
            {
                // A font size of 0 hides the number without deactivating the object. This happens
                // for category 0, for units with no movement, and for counters in fog of war.
                if(unit.CategoryID ==0 || unit.MaxMP==0 || tileGO.isInFogOfWar)
                {
                    number_textMesh.fontSize = 0;
                }
                else
                {
                    // The text is cached on CategoryID alone, so a change of suffix with the same
                    // ID would not rewrite the label.
                    if (_prevSuffixTextValue != unit.CategoryID)
                    {
                        _prevSuffixTextValue = unit.CategoryID;
                        number_textMesh.text = unit.CategoryID.ToString() + unit.GetSuffix();
                    }
                    if (_textObjectsShown == false)
                    {
                        _textObjectsShown = true;
                        number_textMesh.gameObject.SetActive(true);
                    }
                    number_textMesh.fontSize = 16;
                }

            }
        }
        else
        {
            #region updateRange
            if (_prevRangeTextValue != unit.Range)
            {
                _prevRangeTextValue = unit.Range;
                range.text = unit.Range.ToString();
            }
            #endregion
            #region UpdateMP
            if (_prevMPtextValue != unit.MaxMP)
            {
                _prevMPtextValue = unit.MaxMP;
                movementPoint.text = unit.MaxMP.ToString();
            }
            #endregion


            #region UpdateSoftAttq
            // Displayed attack is the base value scaled by the HP fraction, plus the hero's flat
            // bonus, rounded half away from zero. For example, SoftDamage 7 at half HP with a
            // bonus of 1 gives 3.5 + 1 = 4.5, which displays as 5.
            softDamage = Math.Round(unit.SoftDamage * _HPperc + (unit.Hero != null ? unit.Hero.SoftDamageBonus : 0), MidpointRounding.AwayFromZero);
            if (_prevSoftAttackTextValue != softDamage)
            {
                _prevSoftAttackTextValue = softDamage;
                softAttack.text = softDamage.ToString();
            }

            #endregion
            #region UpdateHardAttq

            hardDamage = Math.Round(unit.HardDamage * _HPperc + (unit.Hero != null ? unit.Hero.HardDamageBonus : 0), MidpointRounding.AwayFromZero);

            if (_prevHardAttackTextValue != hardDamage)
            {
                _prevHardAttackTextValue = hardDamage;
                hardAttack.text = hardDamage.ToString();
            }

            #endregion
            #region UpdateAirAttq
            airDamage = Math.Round(unit.AirDamage * _HPperc + (unit.Hero != null ? unit.Hero.AirDamageBonus : 0), MidpointRounding.AwayFromZero);
            if (_prevAirAttackTextValue != airDamage)
            {
                _prevAirAttackTextValue = airDamage;
                airAttack.text = airDamage.ToString();
            }
            #endregion

            // Stats are hidden by shrinking the font to 0 for IsMine units, for counters in fog of
            // war, and for units with no attack and no movement at all.
            if ((unit.IsMine) ||
                (tileGO.isInFogOfWar) ||
                (unit.AirDamage == 0 && unit.SoftDamage == 0 && unit.HardDamage == 0 && unit.MaxMP == 0))
            {
                if (_counterValuesShown)
                {
                    _counterValuesShown = false;
                    range.fontSize = 0;
                    movementPoint.fontSize = 0;
                    softAttack.fontSize = 0;
                    hardAttack.fontSize = 0;
                    airAttack.fontSize = 0;
                }
            }
            else
            {
                // When stats become visible again, the text objects are also reactivated in case
                // they were turned off elsewhere while _textObjectsShown was false.
                if (!_counterValuesShown)
                {
                    _counterValuesShown = true;
                    range.fontSize = 16;
                    movementPoint.fontSize = 16;
                    softAttack.fontSize = 16;
                    hardAttack.fontSize = 16;
                    airAttack.fontSize = 16;
                    if (!_textObjectsShown)
                    {
                        _textObjectsShown = true;
                        range.gameObject.SetActive(true);
                        movementPoint.gameObject.SetActive(true);
                        softAttack.gameObject.SetActive(true);
                        hardAttack.gameObject.SetActive(true);
                        airAttack.gameObject.SetActive(true);
                    }
                }
            }
        }
        
        
    }
    /// <summary>
    /// Shows a colored morale marker when the morale setting is on and the unit can move. Fog of
    /// war or immobile units disable the renderer instead.
    /// </summary>
    void UpdateMorale()
    {
        // Morale sprites on unit counters
        if (PlayerSettings.GetInstance().IsMorale && unit.MaxMP > 0)
        {
            if (tileGO.isInFogOfWar)
            {
                if (_moraleUIShown)
                {
                    _moraleUIShown = false;
                    morale_GO.enabled = false;
                }
            }
            else
            {
                if (!_moraleUIShown)
                {
                    _moraleUIShown = true;
                    morale_GO.enabled = true;
                }

                // The thresholds split morale into four bands: 75 and above is green, 50 to 74 is
                // grey, 26 to 49 is yellow, and 25 or below is red. For example, a morale of 50 is
                // grey and a morale of 25 is red.
                if (unit.Morale >= 75)
                {
                    morale_GO.color = new UnityEngine.Color(0.2f, 0.6f, 0.2f);
                }
                else if (unit.Morale >= 50 && unit.Morale < 75)
                {
                    morale_GO.color = new UnityEngine.Color(0.59f, 0.60f, 0.62f);
                }
                else if (unit.Morale < 50 && unit.Morale > 25)
                {
                    morale_GO.color = new UnityEngine.Color(0.87f, 0.72f, 0.15f);
                }
                else if (unit.Morale <= 25)
                {
                    morale_GO.color = new UnityEngine.Color(0.72f, 0.14f, 0.20f);
                }
            }
        }
        else
        {
            if (_moraleUIShown)
            {
                _moraleUIShown = false;
                morale_GO.enabled = false;
            }
        }
    }

    // Manages when two unit counters are on one tile (one in the air and one on the ground)
    public void ManageTwoUnitsIndicator()
    {
        // A moving unit or a fogged tile never shows the indicator, because the counter is in
        // transit or must not reveal what shares the tile.
        if (isMoving || tileGO.isInFogOfWar)
        {
            if (_twoUnitsIndicatorShown)
            {
                _twoUnitsIndicatorShown = false;
                twoUnitsIndicatorGO.SetActive(false);
            }
            return;
        }

        // Shown only when an air and a ground unit share the tile, and the ground unit is either
        // not IsMine or allied with the viewer (Turns.humanPlayer when one exists, otherwise
        // Turns.currPlayer) outside AI-only games.
        if (tileGO.airUnitGO != null && tileGO.groundUnitGO != null)
        {
            // Besides the air and ground pair, the ground unit must either not be IsMine or be
            // allied with the viewer outside AI-only games. Otherwise the indicator is hidden
            // below.
            if (!tileGO.groundUnitGO.unit.IsMine ||
                (!MapGO.IsAIOnly && (Turns.humanPlayer != null ? Turns.humanPlayer : Turns.currPlayer).IsAlliedWith(tileGO.groundUnitGO.unit.OwnerPlayer)))
            {
                // The flag is set before the sprite is chosen, and this path returns early, so the
                // hide branches after it are skipped.
                _twoUnitsIndicatorShown = true;
                Player player = Turns.humanPlayer != null ? Turns.humanPlayer : Turns.currPlayer;
                // If the air counter is the one being shown, the indicator describes the ground
                // unit beneath it. If not, it describes the air unit, so the sprite always points
                // at the counter that is not drawn.
                if (tileGO.airUnitGO.gameObject.activeSelf)
                {
                    // Relation is tested in a fixed order: same owner name, then at war, then
                    // allied, then neutral. A player who is both at war and allied would therefore
                    // get the enemy sprite.
                    if (player.Name == tileGO.groundUnitGO.unit.OwnerPlayer.Name)
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Own ground");
                    }
                    else if (player.IsAtWarWith(tileGO.groundUnitGO.unit.OwnerPlayer))
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Enemy ground");
                    }
                    else if (player.IsAlliedWith(tileGO.groundUnitGO.unit.OwnerPlayer))
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Ally ground");
                    }
                    else
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Neutral ground");
                    }
                }
                else
                {
                    if (player.Name == tileGO.airUnitGO.unit.OwnerPlayer.Name)
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Own air");
                    }
                    else if (player.IsAtWarWith(tileGO.airUnitGO.unit.OwnerPlayer))
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Enemy air");
                    }
                    else if (player.IsAlliedWith(tileGO.airUnitGO.unit.OwnerPlayer))
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Ally air");
                    }
                    else
                    {
                        twoUnitsIndicator_spriteRenderer.sprite = Resources.Load<Sprite>("UI/Two units indicator/Neutral air");
                    }
                }
                twoUnitsIndicatorGO.SetActive(true);
                // The indicator is placed 1.3 right and 2.5 up from this counter at z -10, with no
                // rotation, in world space.
                twoUnitsIndicatorGO.transform.SetPositionAndRotation(new Vector3(gameObject.transform.position.x + 1.3f, gameObject.transform.position.y + 2.5f, -10f), Quaternion.Euler(Vector3.zero));
                return;
            }
            if (_twoUnitsIndicatorShown)
            {
                _twoUnitsIndicatorShown = false;
                twoUnitsIndicatorGO.SetActive(false);
            }
        }
        else if (_twoUnitsIndicatorShown)
        {
            _twoUnitsIndicatorShown = false;
            twoUnitsIndicatorGO.SetActive(false);
        }
    }

    // manages planes counter rebase when a player waits for enemy turn and the plane runs out of fuel
    private void CheckPlaneFuel()
    {
        if (PlayerSettings.GetInstance().RealisticPlanes)
        {
            return;
        }
        if (unit.CurrHP <= 0 || unit.IsDead || unit.Type != "Plane")
        {
            return;
        }
        if (MapGO.IsThereACertainTileAround(tileGO, "Airport"))
        {
            return;
        }

        // A stranded plane that has not moved gets a third of MaxMP back as both MP and autonomy,
        // and its ammo is emptied. For example, MaxMP 10 gives 10 / 3 = 3 by integer division. The
        // unit's own data is changed, not only the display.
        if (unit.CurrAutonomy <= 0 && !unit.HasMoved && !isMoving)
        {
            unit.CurrMP = (byte)(unit.MaxMP / 3);
            unit.CurrAutonomy = (byte)(unit.MaxMP / 3);
            unit.CurrAmmo = 0;
        }
    }
    /// <summary>
    /// Updates the readiness, fuel and ammo markers, then moves the info container under the
    /// counter. A dead unit returns before anything is touched.
    /// </summary>
    public void ManageUnitInfoContainer()
    {
        if (unit.IsDead)
        {
            return;
        }

        // Manage the "can attack" indicator
        if (unit.OwnerPlayer.IsComputer || !unit.OwnerPlayer.IsPlaying)
        {
            if (_isCanAttackUIShown)
            {
                _isCanAttackUIShown = false;
                canAttack_Sprite.enabled = false;
            }
            if (_isCanMoveUIShown)
            {
                _isCanMoveUIShown = false;
                canMove_Sprite.enabled = false;
            }
        }
        else
        {
            // This flag is set when the unit still has action points and MP and either has not
            // moved yet or is allowed a second move. Recon units always get that second move,
            // other units only with the Careful_planning policy, in both cases while they have
            // moved fewer than 2 times.
            bool didUnitSpendAllMp=false;
            if (unit.ActionPoints > 0 && unit.CurrMP > 0)
            {
                if (unit.IsRecon)
                {
                    if (!unit.HasMoved || (unit.HasMoved && unit.NumberOfTimesTheUnitMoved < 2))
                    {
                        didUnitSpendAllMp = true;
                    }
                }
                else
                {

                    if (!unit.HasMoved || (unit.HasMoved && unit.OwnerPlayer.HasActivePolicy(Policies.Type.Careful_planning) && unit.NumberOfTimesTheUnitMoved < 2))
                    {
                        didUnitSpendAllMp = true;
                    }
                }
            }
            // Green means the unit may still move; dark grey (0.188) means it may not.
            if (didUnitSpendAllMp)
            {
                canMove_Sprite.color = new UnityEngine.Color(0.2f, 0.6f, 0.2f);
            }
            else
            {
                canMove_Sprite.color = new UnityEngine.Color(0.188f, 0.188f, 0.188f);
            }

            bool canAttack = false;
            // Attack readiness needs no attack made this turn, a non-train and non-dropable unit,
            // and at least one round of ammo. Zero action points cancel it afterwards.
            if (!unit.HasAttacked &&
                !unit.IsTrain &&
                unit.CurrAmmo > 0 &&
                !unit.IsDropable)
            {
                canAttack = true;
            }

            if (unit.ActionPoints <= 0)
            {
                canAttack = false;
            }
            // Rain stops planes from attacking unless the owner has the All_weather policy; a null
            // owner also counts as lacking it.
            if (canAttack && Turns.isRaining && unit.Type == "Plane")
            {
                if (unit.OwnerPlayer == null || !unit.OwnerPlayer.HasActivePolicy(Policies.Type.All_weather))
                {
                    canAttack = false;
                }
            }
            if (canAttack)
            {
                canAttack_Sprite.color = new UnityEngine.Color(0.72f, 0.14f, 0.20f);
            }
            else
            {
                canAttack_Sprite.color = new UnityEngine.Color(0.188f, 0.188f, 0.188f);
            }
        }

        // Manage the information container visibility // counter subcontainer
        if (unit.OwnerPlayer.IsComputer || !unit.OwnerPlayer.IsPlaying)
        {
            if (_isSubcontainerUIshown)
            {
                _isSubcontainerUIshown = false;
                subContainer_GO.SetActive(false);
            }
        }
        else
        {
            if (!StaticClass.IsRealtimeMultiplayer() || (Turns.currPlayer.Nickname == PlayerSettings.GetInstance().Username && Turns.currPlayer.Nickname == PlayerSettings.GetInstance().Username))
            {
                if (!_isSubcontainerUIshown)
                {
                    _isSubcontainerUIshown = true;
                    subContainer_GO.SetActive(true);
                }
            }
        }

        // Fuel status is hidden for owners not allied with the human player, unless the game is
        // AI-only.
        if (!MapGO.IsAIOnly && unit.OwnerPlayer != null && !unit.OwnerPlayer.isAlliedWithHumanPlayer)
        {
            if (_isFuelUIshown)
            {
                _isFuelUIshown = false;
                fuel_Sprite.gameObject.SetActive(false);
            }
        }
        else if (unit.CurrAutonomy <= unit.MaxAutonomy * 0.1f && unit.MaxAutonomy > 0)
        {
            _isFuelUIshown = true;
            // The color is written only when the cached color code changes, but the object is
            // reactivated on every call in this band.
            if (_fuelIconColor != 1)
            {
                fuel_Sprite.color = new Color(0.72f, 0.14f, 0.20f);
            }
            fuel_Sprite.gameObject.SetActive(true);
            _fuelIconColor = 1;
        }
        else if (unit.CurrAutonomy <= unit.MaxAutonomy * 0.4f && unit.MaxAutonomy > 0)
        {
            _isFuelUIshown = true;
            if (_fuelIconColor != 2)
            {
                fuel_Sprite.color = new Color(0.87f, 0.72f, 0.15f);
            }
            fuel_Sprite.gameObject.SetActive(true);
            _fuelIconColor = 2;
        }
        else
        {
            if (_isFuelUIshown)
            {
                _isFuelUIshown = false;
                fuel_Sprite.gameObject.SetActive(false);
            }
        }

        // Commanders never show an ammo marker. Outside AI-only games, neither do units owned by
        // anyone other than Turns.humanPlayer.
        if (unit.IsCommander)
        {
            if (_isAmmoUIshown)
            {
                _isAmmoUIshown = false;
                ammo_Sprite.gameObject.SetActive(false);
            }
        }
        else if (!MapGO.IsAIOnly && unit.OwnerPlayer != null && unit.OwnerPlayer != Turns.humanPlayer)
        {
            if (_isAmmoUIshown)
            {
                _isAmmoUIshown = false;
                ammo_Sprite.gameObject.SetActive(false);
            }
        }
        else if (unit.CurrAmmo == 0 && unit.MaxAmmo > 0)
        {
            _isAmmoUIshown = true;
            if (_ammoIconColor != 1)
            {
                ammo_Sprite.color = new Color(0.72f, 0.14f, 0.20f);
            }
            ammo_Sprite.gameObject.SetActive(true);
            _ammoIconColor = 1;
        }
        else if (unit.MaxAmmo > 1 && (unit.CurrAmmo <= unit.MaxAmmo * 0.3f || (unit.CurrAmmo == 1 && unit.MaxAmmo <= 3)))
        {
            _isAmmoUIshown = true;
            if (_ammoIconColor != 2)
            {
                ammo_Sprite.color = new Color(0.87f, 0.72f, 0.15f);
            }
            ammo_Sprite.gameObject.SetActive(true);
            _ammoIconColor = 2;
        }

        else
        {
            if (_isAmmoUIshown)
            {
                _isAmmoUIshown = false;
                ammo_Sprite.gameObject.SetActive(false);
            }
        }
        // For 0.3 seconds after spawnTime the container is left where it is, so a newly spawned
        // counter is not repositioned during that window.
        if (Time.time - spawnTime < 0.3f) return;
        // The container sits 1 left and 2 below the counter at z -2, with rotation reset, in world
        // space.
        unitInfoContainer.transform.SetPositionAndRotation(new Vector3(transform.position.x - 1f, transform.position.y - 2f, -2f), Quaternion.Euler(Vector3.zero));
    }
}
