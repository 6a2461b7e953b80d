/*
 * Builds one store slot for the `unit` field. `ResetOptions` clears click listeners, shows every
 * option button, stripe and purchase-limit text again, and puts unselected sprites back on the
 * toggle buttons. `SetUpSlot` then mostly hides what the unit's stats, the current player's
 * country, the map year and the player settings rule out, fills in texts and images, and tints the
 * slot by affordability. State is read from `StoreGO.instance` (basket, upgrade mode, sprites),
 * `Turns.currPlayer`, `PlayerSettings` and `GameData`. Because `SetUpSlot` almost only switches
 * things off, a reused slot needs `ResetOptions` first or earlier hides carry over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UnitStoreSlotGO : MonoBehaviour
{
  public Button slot_button;
  public Button buy_button;
  public Button buyManpower_button;
  public Image limitReached_image;
  public Image tooExpensive_image;
  public Image background_image;
  public Image representation_image;
  public Image HQcost_image;
  public Image HQcostManpower_image;
  public Image cost_image;
  public Image costManpower_image;
	public Button elite_button;
	public Button horse_button;
	public Button truck_button;
	public Button mechanize_button;
	public Button bomb_button;
	public Button rocket_button;
	public Button torpedo_button;
	public Button dropTank_button;
	public Button atomBomb_button;
	public Button mountaineer_button;
	public Button winter_button;
	public Button ideologicalUnit_button;
	public GameObject recon_option;
	public GameObject flamethrower_option;
	public GameObject seaplane_option;
	public GameObject navalAircraft_option;
	public GameObject droppable_option;
	public GameObject permanentDeath_option;
	public GameObject prototype_option;
	public GameObject carrier_option;
	public GameObject radar_option;
	public GameObject sonar_option;
  public TextMeshProUGUI unitName_text;
  public TextMeshProUGUI price_text;
  public TextMeshProUGUI priceManpower_text;
  public TextMeshProUGUI manpowerCost_text;
  public TextMeshProUGUI unitPurchaseLimit_text;
  public TextMeshProUGUI unitPurchaseLimitAmount_text;
  /// <summary>
  /// Must be assigned before `SetUpSlot`. The slot also writes back to it: `SetUpSlot` can set
  /// `IsWinterSpecialized`, and `RefreshMaxPurchase` can have `StoreGO` reprice it.
  /// </summary>
  public Unit unit;
  
  /// <summary>
  /// Listeners are removed so that wiring done after setup does not stack handlers when the slot is
  /// reused. The buy buttons themselves are not re-shown here.
  /// </summary>
  public void ResetOptions()
  {
    slot_button.onClick.RemoveAllListeners();
    buy_button.onClick.RemoveAllListeners();
    buyManpower_button.onClick.RemoveAllListeners();
    
    //We default to ON and turn off based on Unit info
    elite_button.gameObject.SetActive(true);
		mountaineer_button.gameObject.SetActive(true);
		winter_button.gameObject.SetActive(true);
		horse_button.gameObject.SetActive(true);
		truck_button.gameObject.SetActive(true);
		mechanize_button.gameObject.SetActive(true);
		dropTank_button.gameObject.SetActive(true);
		bomb_button.gameObject.SetActive(true);
		atomBomb_button.gameObject.SetActive(true);
		torpedo_button.gameObject.SetActive(true);
		rocket_button.gameObject.SetActive(true);
    recon_option.SetActive(true);
		flamethrower_option.SetActive(true);
		seaplane_option.SetActive(true);
		navalAircraft_option.SetActive(true);
		droppable_option.SetActive(true);
		permanentDeath_option.SetActive(true);
		prototype_option.SetActive(true);
		carrier_option.SetActive(true);
		radar_option.SetActive(true);
    sonar_option.SetActive(true);
    ideologicalUnit_button.gameObject.SetActive(true);
		unitPurchaseLimitAmount_text.gameObject.SetActive(true);
		
		//we ensure to default states
    elite_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedElite_Sprite;
    elite_button.onClick.RemoveAllListeners();
    horse_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedHorse_Sprite;
    horse_button.onClick.RemoveAllListeners();
    truck_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedMotorized_Sprite;
    truck_button.onClick.RemoveAllListeners();
    mechanize_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedMechanized_Sprite;
    mechanize_button.onClick.RemoveAllListeners();
    bomb_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedBomb_Sprite;
    bomb_button.onClick.RemoveAllListeners();
    rocket_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedRocket_Sprite;
    rocket_button.onClick.RemoveAllListeners();
    torpedo_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedTorpedo_Sprite;
    torpedo_button.onClick.RemoveAllListeners();
    dropTank_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedDropTank_Sprite;
    dropTank_button.onClick.RemoveAllListeners();
    atomBomb_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedABomb_Sprite;
    atomBomb_button.onClick.RemoveAllListeners();
    mountaineer_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedMountaineer_Sprite;
    mountaineer_button.onClick.RemoveAllListeners();
    winter_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedWinterSpecialized_Sprite;
    winter_button.onClick.RemoveAllListeners();
    ideologicalUnit_button.onClick.RemoveAllListeners();
		if(limitReached_image.gameObject.activeSelf)
		{
		  limitReached_image.gameObject.SetActive(false);
		}
  }
  
  /// <summary>
  /// Two upgrade flags are used. The parameter drives the elite hide, the purchase-limit check and
  /// the final buy-button state in the neutral branch. `StoreGO.instance.upgradeMode` drives the
  /// early buy-button state, the upgrade-slot overrides, the winter auto-assign and which colour
  /// branch runs.
  /// </summary>
  public void SetUpSlot(bool p_isUpgradeMode)
  {
    // Renames the GameObject after the unit.
    name = unit.Name;
    //Manpower or cash buttons
		if (PlayerSettings.GetInstance().Manpower)
		{
      buy_button.gameObject.SetActive(false);
   	}
		else
		{
		  buyManpower_button.gameObject.SetActive(false);
		}
    
  	//Disable buy buttons in upgrade mode
		buy_button.interactable = (!StoreGO.instance.upgradeMode);
	  buyManpower_button.interactable = (!StoreGO.instance.upgradeMode);
		
		//Ideological unit
		if (unit.IsCommander || unit.MaxMP <= 1 || unit.Type == "Plane" && !unit.IsParatrooper || unit.Type == "Boat")
		{
			ideologicalUnit_button.gameObject.SetActive(false);
		}
		else if (unit.Country == "Nazi Germany" && Turns.currPlayer.Country == "Nazi Germany")
		{
			ideologicalUnit_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedSS_Sprite;
		}
		else if (unit.Country == "Soviet Union" && Turns.currPlayer.Country == "Soviet Union")
		{
			ideologicalUnit_button.GetComponent<Image>().sprite = StoreGO.instance.unselectedGuards_Sprite;
		}
		else
		{
			ideologicalUnit_button.gameObject.SetActive(false);
		}
		
		//Update display texts
		unitName_text.text = unit.Name;
    price_text.text = unit.Cost.ToString();
    priceManpower_text.text = unit.Cost.ToString();
		// A zero cost prints a bare "0". Any other cost is divided by 1000, passed to
		// `StaticClass.Truncate` with 2, and shown with a " k" suffix, so the figure reads in
		// thousands.
		if (unit.manpowerCost == 0)
		{
			manpowerCost_text.text = "0";
		}
		else
		{
			manpowerCost_text.text = StaticClass.Truncate(unit.manpowerCost / 1000f, 2).ToString() + " k";
		}

    //Update display images
    representation_image.sprite = StaticClass.GetUnitSprite(unit);
    background_image.sprite = StaticClass.GetUnitBackground(unit, Turns.currPlayer.Country);
    
    //HighCommand display images.
    HQcostManpower_image.gameObject.SetActive(unit.IsCommander && PlayerSettings.GetInstance().Policies);
    HQcost_image.gameObject.SetActive(unit.IsCommander && PlayerSettings.GetInstance().Policies);
		costManpower_image.gameObject.SetActive(!HQcostManpower_image.gameObject.activeSelf);
		cost_image.gameObject.SetActive(!HQcost_image.gameObject.activeSelf);
    
    //Units that have a limit on purchases
    if (unit.MaxPurchaseTime > 0)
    {
      unitPurchaseLimitAmount_text.gameObject.SetActive(true);
      int counter = 0;
      if (Turns.currPlayer.PurchasedUnits.ContainsKey(unit.Name))
      {
        counter += Turns.currPlayer.PurchasedUnits[unit.Name];
      }
      foreach(Unit u in StoreGO.instance.basketList)
      {
        if (u.MaxPurchaseTime > 0 && u.Name == unit.Name)
        {
          counter += 1;
        }
      }
      unitPurchaseLimitAmount_text.text = counter.ToString() + "/" + unit.MaxPurchaseTime.ToString();
    }
    else
    {
    	unitPurchaseLimitAmount_text.gameObject.SetActive(false);
    }
    
    //Disallow options
    if (unit.IsMissile || unit.IsArmouredTrain || unit.MaxMP == 0 || unit.IsCommander || unit.IsConvoy || p_isUpgradeMode)
    {
      elite_button.gameObject.SetActive(false);
    }
    if (unit.MaxMP == 0 || unit.Type == "Boat" || unit.IsCommander || unit.Type == "Plane" && !unit.IsParatrooper)
    {
      winter_button.gameObject.SetActive(false);
    }
    //Mountaineers
    if (unit.MaxMP == 0 || unit.IsCommander || unit.IsCavalry)
    {
      mountaineer_button.gameObject.SetActive(false);
    }
    else if (unit.FilterType != "FilterInfantry")
    {
      if (unit.FilterType == "FilterArtillery")
      {
        if (unit.SoftDamage >= 15)
        {
          mountaineer_button.gameObject.SetActive(false);
        }
      }
      else if (unit.FilterType == "FilterAntitank")
      {
        if (unit.HardDamage >= 60)
        {
          mountaineer_button.gameObject.SetActive(false);
        }
      }
      //we disable mountaineers from all tanks and units like railways and fortresses
      else
      {
        mountaineer_button.gameObject.SetActive(false);
      }
    }
    
    //Mechanize Option
    int currentYear = GameData.GetInstance().map.Date.Year;
    string currentCountry = Turns.currPlayer.Country;
    if (currentYear < 1939)
    {
      mechanize_button.gameObject.SetActive(false);
    }
    else
    {
			if (currentCountry == "Nazi Germany")
			{
				mechanize_button.gameObject.SetActive(currentYear >= 1939);
			}
			else if (currentCountry == "USA")
			{
				mechanize_button.gameObject.SetActive(currentYear >= 1940);
			}
			else if (currentCountry == "Great Britain")
			{
				mechanize_button.gameObject.SetActive(currentYear >= 1941);
			}
			else if (currentCountry == "France")
			{
				mechanize_button.gameObject.SetActive(currentYear >= 1943);
			}
			else if (currentCountry == "Soviet Union" || 
				currentCountry == "Australia" || 
				currentCountry == "Canada" ||
				currentCountry == "New Zealand")
			{
				mechanize_button.gameObject.SetActive(currentYear >= 1942);
			}
			else if (currentCountry == "Japan" || 
				currentCountry == "Italy" || 
				currentCountry == "Hungary" ||
				currentCountry == "Finland" ||
				currentCountry == "Romania" ||
				currentCountry == "Bulgaria" || 
				currentCountry == "China" || 
				currentCountry == "Slovakia" ||
				currentCountry == "Croatia")
			{
				mechanize_button.gameObject.SetActive(currentYear >= 1943);
			}
			else if (currentYear < 1946)
			{
				mechanize_button.gameObject.SetActive(false);
			}
			
			//we disable mechanize depending on units type
			if (unit.MaxMP == 0 || unit.IsCavalry)
			{
				mechanize_button.gameObject.SetActive(false);
			}
			else if (unit.IsCommander || unit.Type == "Plane" || unit.FilterType == "FilterBoat")
			{
				mechanize_button.gameObject.SetActive(false);
			}
			else if (unit.FilterType == "FilterInfantry" && unit.MaxMP == 0 || unit.FilterType != "FilterInfantry" && unit.Armour > 0)
			{
				mechanize_button.gameObject.SetActive(false);
			}
			else if (unit.FilterType == "FilterArtillery" && unit.MaxMP > 1)
			{
				mechanize_button.gameObject.SetActive(false);
			}
			else if (unit.FilterType == "FilterInfantry" && unit.Armour > 0)
			{
				mechanize_button.gameObject.SetActive(false);
			}
		}
		
    //Truck Option
    if (GameData.GetInstance().map.Date.Year < 1920 || unit.MaxMP == 0)
    {
      truck_button.gameObject.SetActive(false);
    }
    else if (unit.IsCavalry)
    {
      truck_button.gameObject.SetActive(false);
    }
    else if (unit.IsCommander || unit.Type == "Plane" || unit.FilterType == "FilterBoat")
		{
			truck_button.gameObject.SetActive(false);
		}
		else if (unit.FilterType == "FilterInfantry" && unit.MaxMP == 0 || unit.FilterType != "FilterInfantry" && unit.Armour > 0)
		{
			truck_button.gameObject.SetActive(false);
		}
		else if (unit.FilterType == "FilterArtillery" && unit.MaxMP > 1)
		{
			truck_button.gameObject.SetActive(false);
		}
		else if (unit.FilterType == "FilterInfantry" && unit.Armour > 0)
		{
			truck_button.gameObject.SetActive(false);
		}
    
    //Horsed Option
    if (GameData.GetInstance().map.Date.Year >= 1980)
    {
      horse_button.gameObject.SetActive(false);
    }
    else if (unit.MaxMP == 0)
    {
      horse_button.gameObject.SetActive(false);
    }
    else if (unit.IsCavalry)
    {
      horse_button.gameObject.SetActive(false);
    }
    else if (unit.FilterType == "FilterInfantry" && GameData.GetInstance().map.Date.Year >= 1700)
    {
      horse_button.gameObject.SetActive(false);
    }
    else if (unit.HardDamage > 70)
    {
    	horse_button.gameObject.SetActive(false);
    }
    else if (unit.FilterType == "FilterArtillery" && unit.SoftDamage > 20 && GameData.GetInstance().map.Date.Year > 1935 && unit.Range > 1)
    {
      horse_button.gameObject.SetActive(false);
    }
    else if (unit.Armour > 0 || unit.IsCommander || unit.Type == "Plane" || unit.FilterType == "FilterBoat")
    {
      horse_button.gameObject.SetActive(false);
    }
    else if (unit.FilterType == "FilterArtillery" && unit.MaxMP > 1)
    {
     	horse_button.gameObject.SetActive(false);
    }
    else if (unit.FilterType == "FilterInfantry" && unit.Armour > 0)
    {
      horse_button.gameObject.SetActive(false);
    }
		
		//Hide unavailable weapons
    //atomic bomb
    if (!unit.CanCarryABomb)
    {
      atomBomb_button.gameObject.SetActive(false);
    }
    //drop tanks
    if (!unit.CanCarryDropTank)
    {
      dropTank_button.gameObject.SetActive(false);
    }
    //bombs
    if (!unit.CanCarryBombs)
    {
      bomb_button.gameObject.SetActive(false);
    }
    //rockets
    if (!IsRocketAvailable())
    {
      rocket_button.gameObject.SetActive(false);
    }
    //torpedo
    if (!unit.CanCarryTorpedo)
    {
      torpedo_button.gameObject.SetActive(false);
    }
    
    //Hide category stripes
    if (!unit.IsRecon)
	  {
      recon_option.SetActive(false);
	  }
	  if (!unit.HasFlamethrower)
	  {
	    flamethrower_option.SetActive(false);
	  }
	  if (!unit.CanBeRefueledOnCarrier)
	  {
	    navalAircraft_option.SetActive(false);
	  }
	  if (!unit.IsParatrooper)
	  {
	    droppable_option.SetActive(false);
	  }
	  if (!unit.PermanentDeath)
	  {
	    permanentDeath_option.SetActive(false);
	  }
	  if (!unit.IsPrototype)
	  {
	    prototype_option.SetActive(false);
	  }
	  if (!unit.IsCarrier)
	  {
	    carrier_option.SetActive(false);
	  }
	  if (!unit.IsRADAR)
	  {
	    radar_option.SetActive(false);
	  }
	  if (!unit.HasSonar)
	  {
	    sonar_option.SetActive(false);
	  }

		//Show the seaplane stripe if the unit is a seaplane OR it has CanCatapultPlanes like a carrier
    if (!unit.IsCatapultPlane && !unit.CanCatapultPlanes)
	  {
	    seaplane_option.SetActive(false);
	  }

		
    // Runs after all the hiding above because, for the unit being upgraded or selected, it
    // overwrites visibility with the options that unit already has.
    SetUpUpgradeSlot();
    
    // Updates the limit badge and may reprice the unit, which also rewrites the price texts set
    // earlier.
    RefreshMaxPurchase(p_isUpgradeMode);
		
		//Auto assign winter specialized for Finland and units immune to winter damage
    if (!StoreGO.instance.upgradeMode && winter_button.gameObject.activeSelf)
    {
      if (Turns.currPlayer.Country == "Finland" || unit.ImmuneToWinterDamage)
      {
      	unit.IsWinterSpecialized = true;
      	winter_button.GetComponent<Image>().sprite = StoreGO.instance.selectedWinterSpecialized_Sprite;
      }
		}
		
		//Set up buttons display
		ColorBlock cb = slot_button.colors;
		if (!StoreGO.instance.upgradeMode && !MainMenu.isEditor)
		{
			bool a_canAfford;
			//HighCommand has it's own pricing
      if (unit.IsCommander && PlayerSettings.GetInstance().Policies)
      {
        a_canAfford = unit.Cost <= Turns.currPlayer.HighCommandPoints;
      }
      else
      {
        a_canAfford = unit.Cost <= Turns.currPlayer.MoneyAmount;
      }
      tooExpensive_image.gameObject.SetActive(!a_canAfford);
      buy_button.interactable = a_canAfford;
      buyManpower_button.interactable = a_canAfford;
      if (a_canAfford)
			{
				representation_image.color = Color.white;
				background_image.color = Color.white;
				cb.normalColor = MainMenu.greyColor;
    		cb.highlightedColor = MainMenu.yellowColor;
    		cb.selectedColor = MainMenu.yellowColor;
    		cb.pressedColor = MainMenu.greyColor;
			}
			else
			{
        // When unaffordable, the unit art is dimmed to 70% brightness and the slot button takes
        // red tints.
        representation_image.color = new Color(0.7f, 0.7f, 0.7f, 1f);
        background_image.color = new Color(0.7f, 0.7f, 0.7f, 1f);
        cb.normalColor = new Color(0.6792453f, 0.05000966f, 0f, 1f);
    		cb.highlightedColor = new Color(1f, 0f, 0f, 1f);
    		cb.selectedColor = new Color(0.6792453f, 0.05000966f, 0f, 1f);
    		cb.pressedColor = new Color(0.6792453f, 0.05000966f, 0f, 1f);
			}
		}
		else
		{
      representation_image.color = Color.white;
      background_image.color = Color.white;
			cb.normalColor = MainMenu.greyColor;
			cb.highlightedColor = MainMenu.yellowColor;
			cb.selectedColor = MainMenu.yellowColor;
			cb.pressedColor = MainMenu.greyColor;
			//Disable buy buttons on upgrade mode
			buy_button.interactable = !p_isUpgradeMode;
			buyManpower_button.interactable = !p_isUpgradeMode;
      tooExpensive_image.gameObject.SetActive(false);
		}
		slot_button.colors = cb;
  }
  
  /// <summary>
  /// Hides the badge first, then shows it when the basket alone already holds `MaxPurchaseTime`
  /// copies; that path returns early and skips the progressive repricing. For example, with a limit
  /// of 2 the badge appears on the second basket match. Otherwise the badge also appears when
  /// earlier purchases reach the limit, unless upgrade mode is on and this slot is the unit being
  /// upgraded.
  /// </summary>
  public void RefreshMaxPurchase(bool p_isUpgradeMode)
  {
    limitReached_image.gameObject.SetActive(false);
    // This text always shows the limit over itself; the running count lives in
    // `unitPurchaseLimitAmount_text`, set by `SetUpSlot`.
    unitPurchaseLimit_text.text = unit.MaxPurchaseTime.ToString() + "/" + unit.MaxPurchaseTime.ToString();
    if (unit.MaxPurchaseTime  > 0)
    {
      int count = 0;
      foreach (var b_item in StoreGO.instance.basketList)
      {
        if (b_item.MaxPurchaseTime > 0 && b_item.Name == unit.Name)
        {
          count++;
          if (count >= unit.MaxPurchaseTime)
          {
            limitReached_image.gameObject.SetActive(true);
            return;
          }
        }
      }
      int quantity;
      if (Turns.currPlayer.PurchasedUnits.TryGetValue(unit.Name, out quantity))
      {
        if (quantity >= unit.MaxPurchaseTime)
        {
          if (!p_isUpgradeMode || p_isUpgradeMode && StoreGO.instance.GetUnitToUpgrade().Name != unit.Name)
          {
            limitReached_image.gameObject.SetActive(true);
          }
        }
      }
    }
    // A nonzero `ProgressiveCost` makes `StoreGO` recompute the unit's price, which is then copied
    // into both price texts.
    if (unit.ProgressiveCost != 0)
    {
      StoreGO.instance.SetUnitPrice(unit);
      RefreshValues();
    }
  }
  public void RefreshValues()
  {
    price_text.text = unit.Cost.ToString();
    priceManpower_text.text = unit.Cost.ToString();
  }
  
  /// <summary>
  /// Does nothing outside upgrade mode or for any slot other than the unit being upgraded or the
  /// selected unit. Each covered option is shown only if the unit already has it, with the selected
  /// sprite. The ideological sprite is set only for German or Soviet units, and the seaplane, naval
  /// aircraft, carrier, radar, sonar and prototype stripes are left as they were.
  /// </summary>
  private void SetUpUpgradeSlot()
  {
    if (!StoreGO.instance.upgradeMode)
    {
      return;
    }
    if (unit != StoreGO.instance.GetUnitToUpgrade() && unit != StoreGO.instance.selectedUnit)
    {
      return;
    }
    elite_button.gameObject.SetActive(unit.IsEliteUnit);
		mountaineer_button.gameObject.SetActive(unit.IsMountaineer);
		winter_button.gameObject.SetActive(unit.IsWinterSpecialized);
		horse_button.gameObject.SetActive(unit.IsHorsed);
		truck_button.gameObject.SetActive(unit.IsMotorized);
		mechanize_button.gameObject.SetActive(unit.IsMechanized);
		dropTank_button.gameObject.SetActive(unit.HasDropTank);
		bomb_button.gameObject.SetActive(unit.HasBombs);
		atomBomb_button.gameObject.SetActive(unit.HasABomb);
		torpedo_button.gameObject.SetActive(unit.HasTorpedo);
		rocket_button.gameObject.SetActive(unit.HasRockets);
		recon_option.SetActive(unit.IsRecon);
		droppable_option.SetActive(unit.IsParatrooper);
		permanentDeath_option.SetActive(unit.PermanentDeath);
		flamethrower_option.SetActive(unit.HasFlamethrower);
    ideologicalUnit_button.gameObject.SetActive(unit.IsPoliticalUnit);
		
		elite_button.GetComponent<Image>().sprite = unit.IsEliteUnit ? StoreGO.instance.selectedElite_Sprite : StoreGO.instance.unselectedElite_Sprite;
    mountaineer_button.GetComponent<Image>().sprite = unit.IsMountaineer ? StoreGO.instance.selectedMountaineer_Sprite : StoreGO.instance.unselectedMountaineer_Sprite;
    winter_button.GetComponent<Image>().sprite = unit.IsWinterSpecialized ? StoreGO.instance.selectedWinterSpecialized_Sprite : StoreGO.instance.unselectedWinterSpecialized_Sprite;
    horse_button.GetComponent<Image>().sprite = unit.IsHorsed ? StoreGO.instance.selectedHorse_Sprite : StoreGO.instance.unselectedHorse_Sprite;
    truck_button.GetComponent<Image>().sprite = unit.IsMotorized ? StoreGO.instance.selectedMotorized_Sprite : StoreGO.instance.unselectedMotorized_Sprite;
    mechanize_button.GetComponent<Image>().sprite = unit.IsMechanized ? StoreGO.instance.selectedMechanized_Sprite : StoreGO.instance.unselectedMechanized_Sprite;
    dropTank_button.GetComponent<Image>().sprite = unit.HasDropTank ? StoreGO.instance.selectedDropTank_Sprite : StoreGO.instance.unselectedDropTank_Sprite;
    rocket_button.GetComponent<Image>().sprite = unit.HasRockets ? StoreGO.instance.selectedRocket_Sprite : StoreGO.instance.unselectedRocket_Sprite;
    torpedo_button.GetComponent<Image>().sprite = unit.HasTorpedo ? StoreGO.instance.selectedTorpedo_Sprite : StoreGO.instance.unselectedTorpedo_Sprite;
    bomb_button.GetComponent<Image>().sprite = unit.HasBombs ? StoreGO.instance.selectedBomb_Sprite : StoreGO.instance.unselectedBomb_Sprite;
    atomBomb_button.GetComponent<Image>().sprite = unit.HasABomb ? StoreGO.instance.selectedABomb_Sprite : StoreGO.instance.unselectedABomb_Sprite;
    if (unit.Country == "Nazi Germany")
    {
      ideologicalUnit_button.GetComponent<Image>().sprite = unit.IsPoliticalUnit ? StoreGO.instance.selectedSS_Sprite : StoreGO.instance.unselectedSS_Sprite;
    }
    else if (unit.Country == "Soviet Union")
    {
      ideologicalUnit_button.GetComponent<Image>().sprite = unit.IsPoliticalUnit ? StoreGO.instance.selectedGuards_Sprite : StoreGO.instance.unselectedGuards_Sprite;
    }
  }
  
  /// <summary>
  /// Requires `CanCarryRockets`. After that the year decides: the Soviet Union from 1942, Nazi
  /// Germany from 1943, every other country from 1944.
  /// </summary>
  private bool IsRocketAvailable()
  {
    if (!unit.CanCarryRockets)
    {
      return false;
    }
    int currentYear = GameData.GetInstance().map.Date.Year;
    string currentCountry = Turns.currPlayer.Country;
		if (currentCountry == "Soviet Union")
    {
      return currentYear >= 1942;
    }
    if (currentCountry == "Nazi Germany")
    {
      return currentYear >= 1943;
    }
    return currentYear >= 1944;
  }
}
