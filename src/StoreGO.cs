/*
 * Runs the unit store panel: it lists the units the current player may buy, or may upgrade an
 * existing unit into, prices them with policy modifiers and optional add-ons, and commits the
 * choice. One of the three OpenPanelIn methods sets upgradeMode, _unitToUpgrade and
 * _eventActionSlotGO before activating the object, because OnEnable reads them; OnDisable clears
 * them and the basket. PopulateAllUnitSlots builds fresh Unit copies from the master list and
 * binds them to pooled slot widgets. BuyAll charges for each basket unit and syncs the player.
 * Upgrade_Button rewrites an existing unit in place and charges only the cost difference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using SimpleFileBrowser;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = System.Random;

/// <summary>
/// Everything here acts on the static Turns.currPlayer. StoreGO.instance points at the most
/// recently awakened panel.
/// </summary>
public class StoreGO : MonoBehaviour
{
	/// <summary>
	/// Runs once per object lifetime. The censored sprite swap is therefore fixed at Awake, and a
	/// later change to MainMenu.censoredGermany does not affect an existing panel.
	/// </summary>
	private void Awake()
	{
		StoreGO.instance = this;
		this.unitsToBuy = new List<Unit>();
		this._availableCountries = new List<string>();
		if (MainMenu.censoredGermany)
		{
			this.unselectedSS_Sprite = this.unselectedCensoredSS_Sprite;
			this.selectedSS_Sprite = this.selectedCensoredSS_Sprite;
		}
		// _allUnits is the master catalogue that every store list is filtered from.
		// PopulateAllUnitSlots mostly builds copies, but it does write a default ProductionMonth
		// back into these entries.
		this._allUnits = StaticClass.GetAllUnits();
        this._unitStoreSlotGOs = new List<UnitStoreSlotGO>();
        // HQ points are only shown in game with the Policies setting on. BuyAll only spends HQ
        // points under the same setting.
        HQPoints_text.gameObject.SetActive(!MainMenu.isEditor && PlayerSettings.GetInstance().Policies);
        turnToProduceBox.SetActive(PlayerSettings.GetInstance().ProductionTakesTime);
        upkeepBox.SetActive(PlayerSettings.GetInstance().Upkeep);
    }

	/// <summary>
	/// Runs every time the panel becomes active. It resets the selection and the basket total,
	/// rebuilds the country dropdown, then sets up headers, buttons and slots in an order that
	/// matters (see below).
	/// </summary>
	private void OnEnable()
	{
		UIManager.isUIOpen = true;
		this.unitsToBuy.Clear();
		this.selectedUnit = null;
		this._selectedStoreSlot = null;
		// Stays zero except in upgrade mode, where it records the upgraded unit's production turns
		// at opening. Upgrade_Button later passes it to GetUpgradeTurnProduction.
		this._productionTimeOnStoreOpening = 0;
		this.basketTotalPrice_Text.text = "";
		// filterType survives between openings, so the last category tab is remembered. Only an
		// empty value falls back to infantry.
		if (this.filterType == "")
		{
			this.filterType = "FilterInfantry";
		}
		this.EmptyAllStatsText();
		// Listeners are removed before the options and value change, so the reset of value to 0
		// below cannot fire SelectCountryFilter half way through setup. The listener is attached
		// again once the list is complete.
		this.filterCountry_Dropdown.onValueChanged.RemoveAllListeners();
		this.filterCountry_Dropdown.options.Clear();
		this._availableCountries.Clear();
		// _availableCountries and the dropdown options are filled in lockstep, so a dropdown index
		// can be used directly as an index into _availableCountries. Index 0 is always the current
		// player's own country.
		this._availableCountries.Add(Turns.currPlayer.Country);
		// The dots are removed only from the displayed localized name. The list keeps the raw
		// country string, which is what unit.Country is compared against.
		this.filterCountry_Dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(Turns.currPlayer.Country).Replace(".", "")));
		// In upgrade mode only the player's own country is added, and ManageUpgradeUI also hides
		// the dropdown.
		if (!this.upgradeMode)
		{
			// The editor offers every other player that has a country set, with no diplomacy
			// checks.
			if (MainMenu.isEditor)
			{
				foreach (Player player in GameData.GetInstance().listOfPlayers)
				{
					if (player.Name != Turns.currPlayer.Name && !string.IsNullOrEmpty(player.Country))
					{
						this._availableCountries.Add(player.Country);
						this.filterCountry_Dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(player.Country).Replace(".", "")));
					}
				}
			}
			else
			{
				foreach (Player player2 in GameData.GetInstance().listOfPlayers)
				{
					// A player's country is offered when it is not at war with the current player
					// and is either allied, in the same faction, or when either side's faction is
					// "Neutral". For example, a neutral player who is not at war with the buyer is
					// listed even without an alliance.
					if (!Turns.currPlayer.PlayersAtWar.Contains(player2.Name) && (Turns.currPlayer.AlliedPlayers.Contains(player2.Name) || player2.Faction == Turns.currPlayer.Faction || Turns.currPlayer.Faction == "Neutral" || player2.Faction == "Neutral") && player2.Name != Turns.currPlayer.Name && !string.IsNullOrEmpty(player2.Country))
					{
						this._availableCountries.Add(player2.Country);
						this.filterCountry_Dropdown.options.Add(new TMP_Dropdown.OptionData(StaticClass.GetLocalizedCountry(player2.Country).Replace(".", "")));
					}
				}
			}
		}
		else if (this._unitToUpgrade != null)
		{
			this._productionTimeOnStoreOpening = this._unitToUpgrade.TurnToProduce;
		}
		this.filterCountry_Dropdown.value = 0;
		this.filterCountry_Dropdown.RefreshShownValue();
		this.filterCountry_Dropdown.onValueChanged.AddListener(delegate(int a)
		{
			this.SelectCountryFilter(this.filterCountry_Dropdown);
		});
		// Store filtering starts on the player's own country, which matches dropdown value 0 set
		// above.
		this._activeCountryDropdownValue = this._availableCountries.ElementAt(0);
		// The order matters. The header uses _activeCountryDropdownValue. ManageUpgradeUI
		// overwrites filterType with the upgraded unit's type, and only then does
		// PopulateAllUnitSlots filter by it.
		this.SetupUnitsHeader();
		this.ManageUpgradeUI();
		this.PopulateAllUnitSlots();
		if (this.upgradeMode)
		{
			// In upgrade mode the stats panel starts by showing the unit being upgraded, before
			// anything is selected.
			this.ShowSelectedUnitStats(this._unitToUpgrade);
		}
		if (SteamAPI.IsSteamRunning())
		{
			SteamFriends.SetRichPresence("status", "Buying units");
		}
		if (!MainMenu.isEditor)
		{
			UIManager.instance.RefreshCoreUnits();
			UIManager.instance.RefreshManpower();
			UIManager.instance.HandleMenuStacking(base.gameObject);
            // The text shows current HQ points over a cap: 200 with the Bigger_command_centers
            // policy, 100 without. BuyAll rebuilds the same string after spending points.
            HQPoints_text.text = LocalizationManager.Translate("txt-HQ points") + ((int)Turns.currPlayer.HighCommandPoints).ToString() + " / " + ((Turns.currPlayer.HasActivePolicy(Policies.Type.Bigger_command_centers)) ? "200" : "100");
		}
	}

	/// <summary>
	/// Leaves the panel in neutral purchase state for the next opening. Nothing in the basket has
	/// been charged yet, so EmptyBasket simply discards it.
	/// </summary>
	private void OnDisable()
	{
		this.upgradeMode = false;
		this._eventActionSlotGO = null;
		this._unitToUpgrade = null;
		this.selectedUnit = null;
		this.EmptyBasket();
		UIManager.isUIOpen = false;
	}

	/// <summary>
	/// Polled every frame. The core-unit button is shown only in a campaign with a unit selected,
	/// and its label follows the selected unit's IsCoreUnit.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.CloseStorePanel();
		}
		if (GameData.GetInstance().map.IsCampaign && this.selectedUnit != null)
		{
			this.coreUnit_Button.SetActive(true);
			this.coreUnit_Button.GetComponentInChildren<TextMeshProUGUI>().text = ((this.selectedUnit.IsCoreUnit) ? LocalizationManager.Translate("btn-remove core unit") : LocalizationManager.Translate("btn-make core unit"));
		}
		else
		{
			this.coreUnit_Button.SetActive(false);
		}
	}

	/// <summary>
	/// OnEnable runs synchronously inside SetActive(true) when the object was inactive, so these
	/// fields must be set first. If the panel is already active, OnEnable does not run again and
	/// the new mode is not applied.
	/// </summary>
	public void OpenPanelInUpgradeMode(Unit p_unit)
	{
		this.upgradeMode = true;
		this._eventActionSlotGO = null;
		this._unitToUpgrade = p_unit;
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Event mode is consumed in the editor by AddToBasket. The first unit added is handed to the
	/// event action slot and the panel closes without going through BuyAll.
	/// </summary>
	public void OpenPanelInEventMode(EventActionSlotGO p_eventActionSlotGO)
	{
		this.upgradeMode = false;
		this._unitToUpgrade = null;
		this._eventActionSlotGO = p_eventActionSlotGO;
		base.gameObject.SetActive(true);
	}

	public void OpenPanelInPurchaseMode()
	{
		this.upgradeMode = false;
		this._unitToUpgrade = null;
		this._eventActionSlotGO = null;
		base.gameObject.SetActive(true);
	}

	public Unit GetUnitToUpgrade()
	{
		return this._unitToUpgrade;
	}

	/// <summary>
	/// The year ranges overlap and the first match wins. In 1935 a listed country such as "Italy"
	/// loads WWII/Italy, and an unlisted country loads WWII/Generic. The WWI branch is only reached
	/// for 1901–1920, since 1921–1949 is caught first. Years 1870–1900 and exactly 1950 match no
	/// branch, so the image keeps its previous sprite.
	/// </summary>
	private void SetupUnitsHeader()
	{
		string country = this._activeCountryDropdownValue;
		foreach (Image image in this.categoriesImages)
		{
			if (GameData.GetInstance().map.Date.Year > 1920 && GameData.GetInstance().map.Date.Year < 1950 && (country == "Nazi Germany" || country == "Italy" || country == "Soviet Union" || country == "France" || country == "USA" || country == "Great Britain" || country == "Japan" || country == "Hungary" || country == "Romania" || country == "Finland" || country == "Poland" || country == "Spain"))
			{
				image.sprite = Resources.Load<Sprite>("UI/Store headers/WWII/" + country + "/" + image.name);
			}
			else if (GameData.GetInstance().map.Date.Year > 1920 && GameData.GetInstance().map.Date.Year < 1950)
			{
				image.sprite = Resources.Load<Sprite>("UI/Store headers/WWII/Generic/" + image.name);
			}
			else if (GameData.GetInstance().map.Date.Year > 1900 && GameData.GetInstance().map.Date.Year < 1939)
			{
				image.sprite = Resources.Load<Sprite>("UI/Store headers/WWI/" + image.name);
			}
			else if (GameData.GetInstance().map.Date.Year > 1950 && GameData.GetInstance().map.Date.Year < 2100)
			{
				image.sprite = Resources.Load<Sprite>("UI/Store headers/Modern/" + image.name);
			}
			else if (GameData.GetInstance().map.Date.Year >= 1500 && GameData.GetInstance().map.Date.Year < 1870)
			{
				image.sprite = Resources.Load<Sprite>("UI/Store headers/Napoleon/" + image.name);
			}
			// Resources.Load returns null when no asset exists at the path. The image is hidden
			// instead of drawing an empty sprite.
			image.enabled = (image.sprite != null);
		}
	}

	/// <summary>
	/// The editor returns before any of this, so the buy button wiring and upgrade layout are only
	/// managed in game.
	/// </summary>
	private void ManageUpgradeUI()
	{
		if (MainMenu.isEditor)
		{
			return;
		}
		this.basketTotalPrice_Text.text = "";
		// Old listeners are removed first, so reopening the panel does not stack BuyAll and
		// Upgrade_Button handlers on the same button.
		this.buy_button.onClick.RemoveAllListeners();
		this.buy_button.onClick.AddListener((this.upgradeMode) ? new UnityAction(this.Upgrade_Button) : new UnityAction(this.BuyAll));
		if (this.upgradeMode)
		{
			this.RefreshUnitCost(this._unitToUpgrade);
			// In upgrade mode the category is forced to the upgraded unit's FilterType. Every
			// other tab's button is made non-interactive, so the player can only pick replacements
			// within the same category. Tabs are matched by their GameObject name containing the
			// filter string.
			this.filterType = this._unitToUpgrade.FilterType;
			using (List<GameObject>.Enumerator enumerator = this.selectedCategories.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject gameObject = enumerator.Current;
					gameObject.SetActive(gameObject.name.Contains(this.filterType));
                    gameObject.transform.parent.GetComponent<Button>().interactable = gameObject.name.Contains(this.filterType);
				}
			}
			using (List<Image>.Enumerator enumerator2 = this.categoriesImages.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Image image = enumerator2.Current;
					// The active category header is tinted MainMenu.blackColor and the others stay
					// white. SelectFilter repeats the same rule.
					image.color = (image.name.Contains(this.filterType) ? MainMenu.blackColor : Color.white);
				}
			}
			this.RefreshUpgradeFromIntoUI();
		}
		else
		{
			using (List<GameObject>.Enumerator enumerator = this.selectedCategories.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject gameObject = enumerator.Current;
					gameObject.SetActive(gameObject.name.Contains(this.filterType));
                    // Purchase mode makes every tab clickable again, undoing the lock a previous
                    // upgrade-mode opening may have left.
                    gameObject.transform.parent.GetComponent<Button>().interactable = true;
                }
			}
			using (List<Image>.Enumerator enumerator2 = this.categoriesImages.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Image image = enumerator2.Current;
					image.color = (image.name.Contains(this.filterType) ? MainMenu.blackColor : Color.white);
				}
			}
		}
		this.upgradeFromUnit.gameObject.SetActive(this.upgradeMode);
		this.upgradeIntoUnit.gameObject.SetActive(this.upgradeMode);
		this.filterCountry_Dropdown.gameObject.SetActive(!this.upgradeMode);
		// The basket area and the country dropdown are only meaningful when buying, so they are
		// hidden while upgrading.
		this.parentForBasket_Transform.transform.parent.gameObject.SetActive(!this.upgradeMode);
		this.RefreshBuyButtonText();
		this.RefreshUpgradeFromIntoUI();
	}

	/// <summary>
	/// Chooses the confirm button label. It is not run in the editor.
	/// </summary>
	private void RefreshBuyButtonText()
	{
		if (MainMenu.isEditor)
		{
			return;
		}
		if (this.upgradeMode)
		{
			if (this.selectedUnit != null)
			{
				// Same name means the same model re-bought with different options, labelled
				// "update". A lower Cost is a downgrade and anything else an upgrade. Cost here
				// already includes the option surcharges chosen in the store.
				if (this.selectedUnit.Name == this._unitToUpgrade.Name)
				{
					this.buy_text.text = LocalizationManager.Translate("btn-update unit");
				}
				else if (this.selectedUnit.Cost < this._unitToUpgrade.Cost)
				{
					this.buy_text.text = LocalizationManager.Translate("btn-downgrade unit");
				}
				else
				{
					this.buy_text.text = LocalizationManager.Translate("btn-upgrade unit");
				}
			}
			else
			{
				this.buy_text.text = LocalizationManager.Translate("btn-upgrade unit");
			}
		}
		else
		{
			this.buy_text.text = LocalizationManager.Translate("btn-buy all units");
		}
	}

	/// <summary>
	/// Shows what the upgrade will cost. It needs selectedUnit to be non-null, which holds for its
	/// callers SelectUnit and SetCoreUnit.
	/// </summary>
	private void RefreshUpgradePrice()
	{
		if (MainMenu.isEditor)
		{
			return;
		}
		if (!this.upgradeMode)
		{
			return;
		}
		// The upgraded unit's cost is recomputed from its current options and policies, so the
		// difference uses today's prices rather than the Cost stored when it was bought.
		this.RefreshUnitCost(this._unitToUpgrade);
		this._unitToUpgrade.CalculateAndSetManpowerCost();
		// A positive difference means the player pays.
		int num = this.selectedUnit.Cost - this._unitToUpgrade.Cost;
		// Efficient_modernization takes 25% off positive differences, truncated toward zero.
		// Example: new 1000, old 600 gives 400, and 400 × 0.75 = 300. A refund is never reduced.
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Efficient_modernization) && num > 0)
		{
			num = Mathf.Clamp((int)(num * 0.75f), 0, num);
		}
		// The sign is inverted for display. Paying 300 shows "-300", and a refund of 200 (num =
		// -200) shows "+200".
		this.basketTotalPrice_Text.text = ((num < 0) ? ("+" + (num * -1).ToString()) : (num * -1).ToString());
		// Red means the player cannot afford it, green a refund, grey an affordable payment.
		if (num > Turns.currPlayer.MoneyAmount)
		{
			this.basketTotalPrice_Text.color = Color.red;
			return;
		}
		if (num < 0)
		{
			this.basketTotalPrice_Text.color = new Color(0.1f, 0.71f, 0.1f);
			return;
		}
		this.basketTotalPrice_Text.color = MainMenu.greyColor;
	}

	/// <summary>
	/// Fills the "from" slot with the existing unit and the "into" slot with the selection. It does
	/// nothing outside upgrade mode or in the editor.
	/// </summary>
	private void RefreshUpgradeFromIntoUI()
	{
		if (!this.upgradeMode)
		{
			return;
		}
		if (MainMenu.isEditor)
		{
			return;
		}
		this.RefreshUnitCost(this._unitToUpgrade);
		this._unitToUpgrade.CalculateAndSetManpowerCost();
		this.upgradeFromUnit.unit = this._unitToUpgrade;
		this.upgradeFromUnit.SetUpSlot(true);
		this.ShowSelectedUnitStats(this.upgradeFromUnit.unit);
		if (this.selectedUnit != null)
		{
			this.upgradeIntoUnit.unit = this.selectedUnit;
		}
		else
		{
			// This placeholder "none" unit costs 0. It is only for display and is never added to
			// any list.
			this.upgradeIntoUnit.unit = new Unit
			{
				Name = LocalizationManager.Translate("txt-none"),
				Cost = 0,
				Country = Turns.currPlayer.Country
			};
		}
		this.upgradeIntoUnit.SetUpSlot(true);
	}

	/// <summary>
	/// The selection is cleared because the previously selected copy will not be in the rebuilt
	/// list for the new category. The click sound and the clearing happen even when there is no
	/// current player.
	/// </summary>
	public void SelectFilter(string p_filter)
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
		this.selectedUnit = null;
		if (Turns.currPlayer == null)
		{
			return;
		}
		this.filterType = p_filter;
		using (List<GameObject>.Enumerator enumerator = this.selectedCategories.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject gameObject = enumerator.Current;
				gameObject.SetActive(gameObject.name.Contains(this.filterType));
			}
		}
		using (List<Image>.Enumerator enumerator2 = this.categoriesImages.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				Image image = enumerator2.Current;
				image.color = (image.name.Contains(this.filterType) ? MainMenu.blackColor : Color.white);
			}
		}
		this.PopulateAllUnitSlots();
		this.EmptyAllStatsText();
	}

	/// <summary>
	/// Rebuilds the store list in three stages: filter the catalogue into _unitsWeAreAllowedToBuy,
	/// create a priced copy of each allowed entry in unitsToBuy, and bind the copies to pooled slot
	/// widgets. It runs again after every basket change, so progressive prices follow the basket.
	/// </summary>
	public void PopulateAllUnitSlots()
	{
		this.EmptyAllUnitSlots();
		if (Turns.currPlayer == null)
		{
			return;
		}
		this._unitsWeAreAllowedToBuy = new List<Unit>();
		foreach (Unit unit in this._allUnits)
		{
			// Keeps catalogue entries of the active filter type. Commanders pass only outside
			// upgrade mode, and in a campaign only in the editor.
			if (!(unit.FilterType != this.filterType) && (!unit.IsCommander || ((!GameData.GetInstance().map.IsCampaign || MainMenu.isEditor) && !this.upgradeMode)))
			{
				// The editor filters by dropdown country alone and skips the partisan, prototype
				// and upgrade checks below.
				if (MainMenu.isEditor)
				{
					if (unit.Country != this._activeCountryDropdownValue)
					{
						continue;
					}
				}
				else
				{
					// Partisans are never offered in game. Prototypes are hidden when the
					// PrototypesDisabled setting is on.
					if (unit.IsPartisans || (unit.IsPrototype && PlayerSettings.GetInstance().PrototypesDisabled))
					{
						continue;
					}
					if (this.upgradeMode)
					{
						// In upgrade mode, immobile units produced 1900–1946 are excluded.
						if (unit.MaxMP == 0 && unit.ProductionYear >= 1900 && unit.ProductionYear <= 1946)
						{
							continue;
						}
						// A candidate must either be the exact same model as the upgraded unit
						// (same Name and Country) or come from the player's own country. So a
						// foreign unit can be refitted as itself but otherwise only upgraded into
						// national units.
						if ((unit.Name != this._unitToUpgrade.Name || unit.Country != this._unitToUpgrade.Country) && unit.Country != Turns.currPlayer.Country)
						{
							continue;
						}
					}
					else if (unit.Country != this._activeCountryDropdownValue || (unit.NoLendLease && unit.Country != Turns.currPlayer.Country))
					{
						continue;
					}
				}
				// A month of 0 is treated as January. This writes into the catalogue entry, so it
				// sticks for later calls.
				if (unit.ProductionMonth == 0)
				{
					unit.ProductionMonth = 1;
				}
				DateTime d;
				// An out-of-range year or month makes the DateTime constructor throw. The unit is
				// then reported and given January 1 of the current map year, so it still passes
				// the date test if its EndUseYear has not passed.
				try
				{
					d = new DateTime((int)unit.ProductionYear, (int)unit.ProductionMonth, 1);
				}
				catch
				{
					UIManager.ShowMessage(LocalizationManager.Translate("error-unit production date") + unit.Name, 2f);
					d = new DateTime(GameData.GetInstance().map.Date.Year, 1, 1);
				}
				// With the tech tree (in game, outside campaigns), availability depends on the
				// owning player's research list instead of the production date. A foreign unit
				// whose country has no player falls back to the current player's research.
				if (!MainMenu.isEditor && PlayerSettings.GetInstance().TechTree && !GameData.GetInstance().map.IsCampaign)
				{
					Player player = Turns.currPlayer;
					if (unit.Country == this._activeCountryDropdownValue)
					{
						GameData.GetInstance().FindPlayerByCountry(this._activeCountryDropdownValue, out player);
					}
					else if (!GameData.GetInstance().FindPlayerByCountry(unit.Country, out player))
					{
						player = Turns.currPlayer;
					}
					if (player.ListOfUnitsResearched.Contains(unit.Name) && GameData.GetInstance().map.Date.Year <= (int)unit.EndUseYear)
					{
						this._unitsWeAreAllowedToBuy.Add(unit);
					}
				}
				else if (d <= GameData.GetInstance().map.Date && GameData.GetInstance().map.Date.Year <= (int)unit.EndUseYear)
				{
					this._unitsWeAreAllowedToBuy.Add(unit);
				}
			}
		}
		this.unitsToBuy = new List<Unit>();
		foreach (Unit unit2 in this._unitsWeAreAllowedToBuy)
		{
			// When upgrading a boat, the candidate must keep the same naval role. Carriers,
			// destroyers and submarines map only to their own kind. Patrol boats may become patrol
			// boats or destroyers. Names containing "light cruiser", "heavy cruiser" or
			// "battleship" (case-insensitive) must stay in that class. Non-boat upgrades and
			// normal purchases skip this test.
			if (!this.upgradeMode || !(this._unitToUpgrade.FilterType == "FilterBoat") || ((!this._unitToUpgrade.IsCarrier || unit2.IsCarrier) && (!this._unitToUpgrade.IsDestroyer || unit2.IsDestroyer) && (!this._unitToUpgrade.IsSubmarine || unit2.IsSubmarine) && (!this._unitToUpgrade.IsPatrolBoat || unit2.IsPatrolBoat || unit2.IsDestroyer) && (!this._unitToUpgrade.Name.ToLower().Contains("light cruiser") || unit2.Name.ToLower().Contains("light cruiser")) && (!this._unitToUpgrade.Name.ToLower().Contains("heavy cruiser") || unit2.Name.ToLower().Contains("heavy cruiser")) && (!this._unitToUpgrade.Name.ToLower().Contains("battleship") || unit2.Name.ToLower().Contains("battleship"))))
			{
				// Each store entry is a new Unit. SetOptionUnit and the basket then change this
				// copy and never the catalogue entry. The Base* fields keep catalogue values so
				// options can be undone, for example Horse restoring MaxMP from BaseMaxMP.
				Unit unit3 = new Unit();
				unit3.Name = unit2.Name;
				unit3.Type = unit2.Type;
				unit3.FilterType = unit2.FilterType;
				unit3.OriginalType = unit2.Type;
				unit3.OwnerPlayer = Turns.currPlayer;
				unit3.OwnerName = Turns.currPlayer.Name;
				unit3.Country = unit2.Country;
				unit3.CommanderTargets = unit2.CommanderTargets;
				unit3.AttackSound = unit2.AttackSound;
				unit3.MovementSound = unit2.MovementSound;
				unit3.AllowedRotation = unit2.AllowedRotation;
				unit3.ID = unit2.ID;
				unit3.ProductionYear = unit2.ProductionYear;
				unit3.ProductionMonth = unit2.ProductionMonth;
				unit3.MaxPurchaseTime = unit2.MaxPurchaseTime;
				unit3.ProgressiveCost = unit2.ProgressiveCost;
				unit3.BaseMaxHP = unit2.MaxHP;
				unit3.BaseSoftDamage = unit2.SoftDamage;
				unit3.BaseHardDamage = unit2.HardDamage;
				unit3.BaseAirDamage = unit2.AirDamage;
				unit3.BaseMaxAutonomy = unit2.MaxAutonomy;
				unit3.BaseMaxMP = unit2.MaxMP;
				unit3.BaseVisibility = unit2.Visibility;
				unit3.TampMaxMP = unit3.BaseMaxMP;
				unit3.TampMP = 0;
				unit3.TampMaxAutonomy = unit3.BaseMaxAutonomy;
				unit3.TampAutonomy = unit3.BaseMaxAutonomy;
				unit3.Visibility = unit2.Visibility;
				unit3.Range = unit2.Range;
				unit3.Armour = unit2.Armour;
				unit3.MaxAutonomy = unit2.MaxAutonomy;
				unit3.CurrHP = unit2.MaxHP;
				unit3.MaxHP = unit2.MaxHP;
				unit3.CurrAmmo = unit2.MaxAmmo;
				unit3.MaxAmmo = unit2.MaxAmmo;
				unit3.CurrMP = unit2.MaxMP;
				unit3.MaxMP = unit2.MaxMP;
				unit3.CanCarryBombs = unit2.CanCarryBombs;
				unit3.CanCarryDropTank = unit2.CanCarryDropTank;
				unit3.CanCarryRockets = unit2.CanCarryRockets;
				unit3.CanCarryTorpedo = unit2.CanCarryTorpedo;
				unit3.CanCarryABomb = unit2.CanCarryABomb;
				unit3.HasBombs = unit2.HasBombs;
				unit3.HasRockets = unit2.HasRockets;
				unit3.HasDropTank = unit2.HasDropTank;
				unit3.HasTorpedo = unit2.HasTorpedo;
				unit3.HasABomb = unit2.HasABomb;
				unit3.IsHorsed = unit2.IsHorsed;
				unit3.IsMotorized = unit2.IsMotorized;
				unit3.IsMechanized = unit2.IsMechanized;
				unit3.IsEliteUnit = unit2.IsEliteUnit;
				unit3.SoftDamage = unit2.SoftDamage;
				unit3.HardDamage = unit2.HardDamage;
				unit3.AirDamage = unit2.AirDamage;
				// A candidate inherits the upgraded unit's core status, so an upgrade keeps a core
				// unit core by default. Freshly bought units start non-core.
				unit3.IsCoreUnit = (this.upgradeMode ? this._unitToUpgrade.IsCoreUnit : false);
				unit3.IsArmouredTrain = unit2.IsArmouredTrain;
				unit3.IsMountaineer = unit2.IsMountaineer;
				unit3.IsDropable = unit2.IsDropable;
				unit3.IsSubmarine = unit2.IsSubmarine;
				unit3.IsCarrier = unit2.IsCarrier;
				unit3.IsCatapultPlane = unit2.IsCatapultPlane;
				unit3.IsDestroyer = unit2.IsDestroyer;
				unit3.CanCatapultPlanes = unit2.CanCatapultPlanes;
				unit3.IsRecon = unit2.IsRecon;
				unit3.IsCommander = unit2.IsCommander;
				unit3.IsSupplyShip = unit2.IsSupplyShip;
				unit3.BuiltByEngineers = unit2.BuiltByEngineers;
				unit3.CanBeRefueledOnCarrier = unit2.CanBeRefueledOnCarrier;
				// Store copies start at level 1 with no XP and in reserve, with no custom name.
				unit3.Lvl = 1;
				unit3.XP = 0;
				unit3.IsReserve = true;
				unit3.CustomName = null;
				unit3.IsParatrooper = unit2.IsParatrooper;
				unit3.HasFlamethrower = unit2.HasFlamethrower;
				unit3.IsPrototype = unit2.IsPrototype;
				unit3.IsMine = unit2.IsMine;
				unit3.IsRADAR = unit2.IsRADAR;
				unit3.HasSonar = unit2.HasSonar;
				unit3.IsSupplyDepot = unit2.IsSupplyDepot;
				unit3.IsPartisans = unit2.IsPartisans;
				unit3.IsMissile = unit2.IsMissile;
				unit3.IsLaunchSite = unit2.IsLaunchSite;
				unit3.IsMineFlail = unit2.IsMineFlail;
				unit3.IsCavalry = unit2.IsCavalry;
				unit3.IsPatrolBoat = unit2.IsPatrolBoat;
				unit3.IsConvoy = unit2.IsConvoy;
				unit3.CustomCost = unit2.CustomCost;
				unit3.CustomManpowerCost = unit2.CustomManpowerCost;
				unit3.CustomTurnProduction = unit2.CustomTurnProduction;
				unit3.CustomUpkeepValue = unit2.CustomUpkeepValue;
				unit3.TileBuilding = unit2.TileBuilding;
				unit3.CoastalBattery = unit2.CoastalBattery;
				unit3.IsPontoonBridge = unit2.IsPontoonBridge;
				unit3.IsArmourObstacle = unit2.IsArmourObstacle;
				unit3.IsEngineers = unit2.IsEngineers;
				unit3.IsAmphibious = unit2.IsAmphibious;
				unit3.NoLendLease = unit2.NoLendLease;
				unit3.NoCapture = unit2.NoCapture;
				unit3.PermanentDeath = unit2.PermanentDeath;
				unit3.ImmuneToWinterDamage = unit2.ImmuneToWinterDamage;
				unit3.CanAttackShips = unit2.CanAttackShips;
				unit3.AIPurchaseChanceOverride = unit2.AIPurchaseChanceOverride;
				// Production turns are set first, then the price from SetUnitPrice, then the
				// manpower cost, all on the finished copy.
				unit3.SetTurnToProduce();
				this.SetUnitPrice(unit3);
				unit3.CalculateAndSetManpowerCost();
				this.unitsToBuy.Add(unit3);
			}
		}
		// A stable sort puts non-commanders before commanders (false before true), each group by
		// ascending cost.
		this.unitsToBuy = (from o in this.unitsToBuy
		orderby o.IsCommander, o.Cost
		select o).ToList<Unit>();
		// The slot pool only grows. Surplus widgets stay hidden after EmptyAllUnitSlots
		// deactivated them at the start.
		if (this._unitStoreSlotGOs.Count < this.unitsToBuy.Count)
		{
			for (int i = this._unitStoreSlotGOs.Count; i < this.unitsToBuy.Count; i++)
			{
				UnitStoreSlotGO unitStoreSlotGO = Object.Instantiate<UnitStoreSlotGO>(this.unitSlotPrefab, this.parentForUnitsSlot_Transform);
				this._unitStoreSlotGOs.Add(unitStoreSlotGO);
			}
		}
		for (int j = 0; j < this.unitsToBuy.Count; j++)
		{
			// The unit and the slot are copied into locals declared inside the loop body. Each
			// delegate then captures this iteration's pair instead of the shared loop variable j.
			Unit storeSlotUnit = this.unitsToBuy[j];
			UnitStoreSlotGO unitStoreSlotGO = this._unitStoreSlotGOs[j];
			// A widget may be reused for a different unit from an earlier rebuild, so its option
			// state is reset before the new unit is assigned.
			this._unitStoreSlotGOs[j].ResetOptions();
			this._unitStoreSlotGOs[j].unit = storeSlotUnit;
			this._unitStoreSlotGOs[j].SetUpSlot(this.upgradeMode);
			this._unitStoreSlotGOs[j].slot_button.onClick.AddListener(delegate()
			{
				this.SelectUnit(storeSlotUnit, unitStoreSlotGO);
			});
			this._unitStoreSlotGOs[j].buy_button.onClick.AddListener(delegate()
			{
				this.AddToBasket(storeSlotUnit);
			});
			// The money and manpower buy buttons both add the same unit to the basket.
			this._unitStoreSlotGOs[j].buyManpower_button.onClick.AddListener(delegate()
			{
				this.AddToBasket(storeSlotUnit);
			});
			this._unitStoreSlotGOs[j].elite_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Veteran");
			});
			this._unitStoreSlotGOs[j].winter_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Winter");
			});
			this._unitStoreSlotGOs[j].mountaineer_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Mountaineer");
			});
			this._unitStoreSlotGOs[j].horse_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Horse");
			});
			this._unitStoreSlotGOs[j].mechanize_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Mechanized");
			});
			this._unitStoreSlotGOs[j].truck_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Motorized");
			});
			this._unitStoreSlotGOs[j].atomBomb_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Atom bomb");
			});
			this._unitStoreSlotGOs[j].dropTank_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Drop tank");
			});
			this._unitStoreSlotGOs[j].bomb_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Bombs");
			});
			this._unitStoreSlotGOs[j].rocket_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Rockets");
			});
			this._unitStoreSlotGOs[j].torpedo_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Torpedo");
			});
			this._unitStoreSlotGOs[j].ideologicalUnit_button.onClick.AddListener(delegate()
			{
				this.SetOptionUnit(unitStoreSlotGO, "Political");
			});
			this._unitStoreSlotGOs[j].gameObject.SetActive(true);
		}
		// Forces a layout pass so newly activated slots are positioned immediately rather than on
		// the next canvas update.
		Canvas.ForceUpdateCanvases();
	}

	/// <summary>
	/// Prices a fresh store copy. Every percentage is taken from num, the base after
	/// CalculateAndSetUnitPrice, so modifiers add up instead of compounding. Example: base 400
	/// infantry with Army_training (+40) and Infantry_focus (−100) ends at 340.
	/// </summary>
	public void SetUnitPrice(Unit p_unit)
	{
		p_unit.CalculateAndSetUnitPrice();
		int num = p_unit.Cost;
		// The lend-lease surcharge applies to foreign units only when buying and without
		// ImportFocus. In upgrade mode foreign prices stay at base.
		if (!Turns.currPlayer.HasActivePolicy(Policies.Type.ImportFocus) && p_unit.Country != Turns.currPlayer.Country && !this.upgradeMode)
		{
			p_unit.Cost += (int)Math.Round(num * Player.UNIT_LEND_LEASE_COST_MODIFIER, MidpointRounding.ToEven);
		}
		// The policy modifiers are skipped in the editor, unlike in RefreshUnitCost.
		if (!MainMenu.isEditor)
		{
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_skirts) && p_unit.Type == "Tank")
			{
				p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Construction_engineering) && p_unit.FilterType == "FilterBuilding")
			{
				p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Army_training))
			{
				p_unit.Cost += (int)Math.Round(num * 0.1f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Camouflage) && p_unit.Type != "Boat" && p_unit.Type != "Plane" && p_unit.FilterType != "FilterBuilding")
			{
				p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Winter_trained) && p_unit.Type != "Boat" && p_unit.Type != "Plane" && p_unit.FilterType != "FilterBuilding" && !p_unit.IsCommander)
			{
				p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Infantry_focus) && p_unit.FilterType == "FilterInfantry")
			{
				p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_focus) && p_unit.Type == "Tank")
			{
				p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Air_focus) && p_unit.Type == "Plane")
			{
				p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Guns_focus) && (p_unit.Type == "Artillery" || p_unit.Type == "AA"))
			{
				p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
			}
			if (Turns.currPlayer.HasActivePolicy(Policies.Type.Naval_focus) && p_unit.Type == "Boat")
			{
				p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
			}
		}
		// Each copy of the same name already in the basket adds ProgressiveCost. With
		// ProgressiveCost 20 and two in the basket, the shown price is base + 40. Basket entries
		// keep the price they had when added.
		if (p_unit.ProgressiveCost > 0)
		{
			int num2 = 0;
			foreach (Unit unit in this.basketList)
			{
				if (unit.Name == p_unit.Name)
				{
					num2++;
				}
			}
			p_unit.Cost += num2 * p_unit.ProgressiveCost;
		}
	}

	/// <summary>
	/// After removal the basket rows, the total and the store list are rebuilt, so progressive
	/// prices shown in the store drop back.
	/// </summary>
	public void RemoveUnitFromBasket(Unit p_unit)
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Unfield unit"));
		this.basketList.Remove(p_unit);
		this.PopulateBasketSlots();
		this.CalculateBasketTotalPrice();
		this.PopulateAllUnitSlots();
	}

	/// <summary>
	/// Validates, prepares and stores a unit in the basket. The unit passed in is the copy shown in
	/// the store slot.
	/// </summary>
	public void AddToBasket(Unit p_unit)
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Option select store"));
		// Only one commander of each name may be in the basket at a time.
		if (p_unit.IsCommander)
		{
			foreach (Unit unit in this.basketList)
			{
				if (unit.Name == p_unit.Name)
				{
					UIManager.ShowMessage(LocalizationManager.Translate("error-unit already in basket"), 2f);
					return;
				}
			}
		}
		// Purchase limits are skipped in the editor. num holds how many of this model the player
		// has already bought.
		if (!MainMenu.isEditor && p_unit.MaxPurchaseTime > 0)
		{
			int num = 0;
			foreach (KeyValuePair<string, int> keyValuePair in Turns.currPlayer.PurchasedUnits)
			{
				if (keyValuePair.Key == p_unit.Name)
				{
					num = keyValuePair.Value;
					break;
				}
			}
			int num2 = 0;
			using (List<Unit>.Enumerator enumerator2 = this.basketList.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					Unit unit2 = enumerator2.Current;
					// num2 counts matching basket entries. The unit is refused once basket count
					// plus purchased count reaches the limit. Example: limit 3, one purchased, two
					// in the basket; at the second match 2 + 1 = 3, so a fourth is refused.
					if (unit2.MaxPurchaseTime > 0 && unit2.Name == p_unit.Name && ++num2 + num >= (int)unit2.MaxPurchaseTime)
					{
						UIManager.ShowMessage(LocalizationManager.Translate("error-unit purchase limit reached") + "(x" + ((int)p_unit.MaxPurchaseTime).ToString() + ").", 2f);
						return;
					}
				}
			}
			using (Dictionary<string, int>.Enumerator enumerator3 = Turns.currPlayer.PurchasedUnits.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					// Also refuses when past purchases alone, or the basket count alone, reach the
					// limit. With an empty basket and 3 of 3 already purchased, this is the check
					// that stops it.
					if (enumerator3.Current.Key == p_unit.Name && (enumerator3.Current.Value >= (int)p_unit.MaxPurchaseTime) | (num2 >= (int)p_unit.MaxPurchaseTime))
					{
						UIManager.ShowMessage(LocalizationManager.Translate("error-unit purchase limit reached") + "(x" + ((int)p_unit.MaxPurchaseTime).ToString() + ").", 2f);
						return;
					}
				}
			}
		}
		// Army_training gives non-building units at level 0 or 1 one extra level by feeding XP one
		// point at a time until Lvl changes.
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Army_training) && p_unit.FilterType != "FilterBuilding" && p_unit.Lvl <= 1)
		{
			byte b = p_unit.Lvl;
			while (p_unit.Lvl < b + 1)
			{
				p_unit.AddXP(1, false, false);
			}
		}
		// Autonomy and HP are refilled because option toggles may have changed their maxima.
		p_unit.CurrAutonomy = p_unit.MaxAutonomy;
		p_unit.CurrHP = p_unit.MaxHP;
		if (p_unit.IsCommander)
		{
			p_unit.IsWinterSpecialized = true;
		}
		// Paratroopers are stored as dropable plane-type units with 8 MaxMP, and CurrMP is filled
		// from that value.
		if (p_unit.IsParatrooper)
		{
			p_unit.Type = "Plane";
			p_unit.IsDropable = true;
			p_unit.MaxMP = 8;
		}
		p_unit.CurrMP = p_unit.MaxMP;
		if (p_unit.IsEliteUnit)
		{
			// Elite units start at morale 75 and the rest at 65.
			p_unit.Morale = 75;
		}
		else
		{
			p_unit.Morale = 65;
		}
		// Units that cannot move start asleep.
		if (p_unit.MaxMP == 0)
		{
			p_unit.AsleepState = AsleepStates.SLEEP;
		}
		else
		{
			p_unit.AsleepState = AsleepStates.NONE;
		}
		// UnityEngine.Random.Range with ints excludes the upper bound. PopulateBasketSlots also
		// uses this ID as the basket row's GameObject name.
		p_unit.ID = UnityEngine.Random.Range(-2147483647, 999999999);
		// After this the store list is rebuilt with new copies, so the slot no longer refers to
		// the basketed unit. Further option clicks do not alter what is already in the basket.
		this.basketList.Add(p_unit);
		this.CalculateBasketTotalPrice();
		this.PopulateAllUnitSlots();
		this.PopulateBasketSlots();
		this.selectedUnit = null;
		if (MainMenu.isEditor)
		{
			StaticClass.HideToolTip();
		}
		else
		{
			UIManager.instance.HideTooltip();
		}
		// In editor event mode the unit goes to the event action instead of being bought, and the
		// panel closes.
		if (MainMenu.isEditor && this._eventActionSlotGO != null)
		{
			this._eventActionSlotGO.GetEventAction().Unit = p_unit;
			this._eventActionSlotGO.OnBoughtUnit();
			this.CloseStorePanel();
		}
	}

	/// <summary>
	/// Clicking a basket row's name adds another copy with the same options. StaticClass.CloneUnit
	/// supplies the copy. Its cost rises by ProgressiveCost for each earlier purchase and each
	/// matching basket entry. Example: cost 300, step 20, one purchased and two in the basket gives
	/// 300 + 60 = 360.
	/// </summary>
	public void DuplicateBasketUnit(Unit p_fromUnit)
	{
		Unit unit = StaticClass.CloneUnit(p_fromUnit, true);
		if (unit.ProgressiveCost != 0)
		{
			int value;
			Turns.currPlayer.PurchasedUnits.TryGetValue(unit.Name, out value);
			int num = value;
			foreach (Unit unit2 in this.basketList)
			{
				if (unit2.Name == unit.Name)
				{
					num++;
				}
			}
			unit.Cost += num * unit.ProgressiveCost;
		}
		this.AddToBasket(unit);
	}

	/// <summary>
	/// Every check runs over the whole basket before anything is charged, so a failed check leaves
	/// money, manpower and HQ points untouched.
	/// </summary>
	public void BuyAll()
	{
		if (this.basketList.Count == 0)
		{
			return;
		}
		if (!MainMenu.isEditor)
		{
			// Reads the total back from the label that CalculateBasketTotalPrice wrote. That total
			// leaves out commanders under Policies, which are checked against HQ points below.
			if (Turns.currPlayer.MoneyAmount - int.Parse(this.basketTotalPrice_Text.text) < 0)
			{
				UIManager.ShowMessage(LocalizationManager.Translate("error-purchase not enough money"), 2f);
				return;
			}
			int num = 0;
			int num2 = 0;
			foreach (Unit unit in this.basketList)
			{
				// Manpower and HQ points are checked cumulatively. Example: 100 HQ points and two
				// commanders at 60 each; the second makes 120 and the purchase is refused.
				if (PlayerSettings.GetInstance().Manpower)
				{
					num += unit.manpowerCost;
					if (Turns.currPlayer.GetAvailableManpower() - num < 0)
					{
						UIManager.ShowMessage(LocalizationManager.Translate("error-purchase not enough manpower"), 2f);
						return;
					}
				}
				if (PlayerSettings.GetInstance().Policies && unit.IsCommander)
				{
					num2 += unit.Cost;
					if ((int)Turns.currPlayer.HighCommandPoints - num2 < 0)
					{
						UIManager.ShowMessage(LocalizationManager.Translate("error-purchase not enough hq points"), 2f);
						return;
					}
				}
			}
		}
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Purchase"));
		foreach (Unit unit2 in this.basketList)
		{
			// In a campaign, a core unit over the core limit is skipped with a message while the
			// rest of the basket is still bought. The limit is checked again for each unit.
			if (GameData.GetInstance().map.IsCampaign && unit2.IsCoreUnit && Turns.currPlayer.CountCurrCoreUnits() >= StaticClass.GetMaxCoreUnitsNumber(Turns.currPlayer))
			{
				UIManager.ShowMessage(LocalizationManager.Translate("error-exceeding core unit limit"), 2f);
			}
			else
			{
				if (unit2.MaxPurchaseTime > 0)
				{
					foreach (KeyValuePair<string, int> keyValuePair in Turns.currPlayer.PurchasedUnits)
					{
						if (keyValuePair.Key == unit2.Name && keyValuePair.Value >= (int)unit2.MaxPurchaseTime)
						{
							UIManager.ShowMessage(LocalizationManager.Translate("error-unit purchase limit reached") + "(x" + ((int)unit2.MaxPurchaseTime).ToString() + ").", 2f);
						}
					}
				}
				// PurchasedUnits counts units per name. The purchase-limit checks and the
				// progressive pricing in DuplicateBasketUnit read it.
				if (Turns.currPlayer.PurchasedUnits.ContainsKey(unit2.Name))
				{
					Turns.currPlayer.PurchasedUnits[unit2.Name]++;
				}
				else
				{
					Turns.currPlayer.PurchasedUnits.Add(unit2.Name, 1);
				}
				// Production turns are recomputed at purchase only when the ProductionTakesTime
				// setting is on.
				if (PlayerSettings.GetInstance().ProductionTakesTime)
				{
					unit2.SetTurnToProduce();
				}
				this.CheckAchievements(unit2);
				Turns.currPlayer.AddUnit(unit2, true);
				if (!MainMenu.isEditor)
				{
					Turns.currPlayer.RemoveManpower(unit2.manpowerCost, false);
					if (unit2.IsCommander && PlayerSettings.GetInstance().Policies)
					{
						Player currPlayer = Turns.currPlayer;
						currPlayer.HighCommandPoints -= (short)unit2.Cost;
					}
					else
					{
						Turns.currPlayer.RemoveMoney(unit2.Cost, true);
					}
					// For a foreign unit, the first player whose country matches receives Cost ×
					// UNIT_LEND_LEASE_COST_MODIFIER in money.
					if (unit2.Country != Turns.currPlayer.Country)
					{
						foreach (Player player in GameData.GetInstance().listOfPlayers)
						{
							if (player.Country == unit2.Country)
							{
								Notification notification = new Notification(NotificationTypes.UNIT_PURCHASE, player.Name, 0f, 0f, unit2.Name, true);
								notification.SenderName = Turns.currPlayer.Name;
								player.AddMoney((int)(unit2.Cost * Player.UNIT_LEND_LEASE_COST_MODIFIER), true);
								if (!Turns.currPlayer.IsComputer && unit2.Country != Turns.currPlayer.Country)
								{
									SteamManager.UnlockAchievement("Parasite");
								}
								break;
							}
						}
					}
				}
			}
		}
		this.EmptyBasket();
		this.PopulateAllUnitSlots();
		this.EmptyAllStatsText();
		if (!MainMenu.isEditor)
		{
			UIManager.instance.RefreshCoreUnits();
			UIManager.instance.RefreshManpower();
			UIManager.instance.RefreshMoneyAmountUI();
			UIManager.instance.RefreshIncomePerTurnUI();
			this.HQPoints_text.text = LocalizationManager.Translate("txt-HQ points") + ((int)Turns.currPlayer.HighCommandPoints).ToString() + " / " + ((Turns.currPlayer.HasActivePolicy(Policies.Type.Bigger_command_centers)) ? "200" : "100");
		}
		// If any reserve unit is ready now (zero production turns, production time off, or
		// editor), the reserve menu is opened or its buttons are rebuilt. One ready unit is
		// enough.
		foreach (Unit unit3 in Turns.currPlayer.ListOfUnits)
		{
			if (unit3.IsReserve && (unit3.TurnToProduce == 0 || !PlayerSettings.GetInstance().ProductionTakesTime || MainMenu.isEditor))
			{
				if (!ReservePanelGO.instance.reservePanel.activeSelf)
				{
					ReservePanelGO.instance.ManageReserveMenu();
				}
				else
				{
					ReservePanelGO.instance.GenerateButtonsList();
				}
				break;
			}
		}
		// CloseStorePanel triggers OnDisable, which resets the mode and the basket. The basket was
		// already emptied above.
		this.CloseStorePanel();
		if (ReservePanelGO.instance.reservePanel.activeSelf)
		{
			ReservePanelGO.instance.GenerateButtonsList();
		}
		ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();
		if (!MainMenu.isEditor)
		{
			// Outside the editor the updated player is sent over the network through
			// Turns.Execute_RPC.
			Turns.instance.Execute_RPC("RPC_SyncPlayer", "O", new object[]
			{
				Turns.currPlayer
			});
		}
	}

	/// <summary>
	/// Only money-paid units are summed. Under Policies commanders cost HQ points and are left out.
	/// BuyAll parses this text back as an integer.
	/// </summary>
	public void CalculateBasketTotalPrice()
	{
		int num = 0;
		foreach (Unit unit in this.basketList)
		{
			if (!unit.IsCommander || !PlayerSettings.GetInstance().Policies)
			{
				num += unit.Cost;
			}
		}
		this.basketTotalPrice_Text.text = num.ToString();
		// The total turns red in game when it exceeds the player's money.
		if (!MainMenu.isEditor && num > Turns.currPlayer.MoneyAmount)
		{
			this.basketTotalPrice_Text.color = Color.red;
			return;
		}
		this.basketTotalPrice_Text.color = MainMenu.greyColor;
	}

	/// <summary>
	/// The dropdown index maps straight into _availableCountries because OnEnable builds both lists
	/// in the same order.
	/// </summary>
	private void SelectCountryFilter(TMP_Dropdown p_dropdown)
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
		this._activeCountryDropdownValue = this._availableCountries.ElementAt(p_dropdown.value);
		this.SetupUnitsHeader();
		this.PopulateAllUnitSlots();
	}

	/// <summary>
	/// Toggles one option on the slot's Unit copy. Each branch adjusts Cost and stats
	/// symmetrically, so toggling twice returns to the start. Afterwards production turns are
	/// recomputed, the slot is refreshed and the unit is selected so the stats panel shows the
	/// change.
	/// </summary>
	public void SetOptionUnit(UnitStoreSlotGO p_unitStoreSlotGO, string p_optionName)
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Option select store"));
		switch (p_optionName)
		{
		case "Veteran":
			// Removing veterancy subtracts the stored veterancyOptionCost, so the refund equals
			// what was charged. XP and level are then reset and HP refilled.
			if (p_unitStoreSlotGO.unit.IsEliteUnit)
			{
				p_unitStoreSlotGO.unit.Cost -= p_unitStoreSlotGO.unit.veterancyOptionCost;
				p_unitStoreSlotGO.unit.XP = 0;
				p_unitStoreSlotGO.unit.Lvl = 1;
				p_unitStoreSlotGO.unit.AddXP(0, false, false);
				p_unitStoreSlotGO.unit.CurrHP = p_unitStoreSlotGO.unit.MaxHP;
				p_unitStoreSlotGO.elite_button.GetComponent<Image>().sprite = this.unselectedElite_Sprite;
			}
			else
			{
				// The surcharge is stored on the unit when it is enabled, and XP is added until
				// level 3.
				p_unitStoreSlotGO.unit.SetVeterancyOptionCost(p_unitStoreSlotGO.unit.GetVeterancyOptionCost());
				p_unitStoreSlotGO.unit.Cost += p_unitStoreSlotGO.unit.veterancyOptionCost;
				while (p_unitStoreSlotGO.unit.Lvl < 3)
				{
					p_unitStoreSlotGO.unit.AddXP(1, false, false);
				}
				p_unitStoreSlotGO.unit.CurrHP = p_unitStoreSlotGO.unit.MaxHP;
				p_unitStoreSlotGO.elite_button.GetComponent<Image>().sprite = this.selectedElite_Sprite;
			}
			p_unitStoreSlotGO.unit.IsEliteUnit = !p_unitStoreSlotGO.unit.IsEliteUnit;
			break;
		// Horse, Motorized and Mechanized are mutually exclusive. Any other active mode is first
		// undone (refund, MaxMP back to BaseMaxMP, Mechanized also losing its armour and soft
		// damage). Then this mode toggles. Example: Horse on a motorized unit gives −100, then +50
		// with MaxMP 4 and MaxAutonomy 80, a net −50.
		case "Horse":
			// MaxAutonomy is always reset to the base first, so only the mode picked last sets it.
			p_unitStoreSlotGO.unit.MaxAutonomy = p_unitStoreSlotGO.unit.BaseMaxAutonomy;
			if (p_unitStoreSlotGO.unit.IsMechanized)
			{
				p_unitStoreSlotGO.unit.Cost -= 200;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.Armour -= 10;
				if (p_unitStoreSlotGO.unit.Type != "Artillery" && p_unitStoreSlotGO.unit.Type != "AA")
				{
					p_unitStoreSlotGO.unit.SoftDamage -= 5;
				}
				p_unitStoreSlotGO.unit.IsMechanized = false;
			}
			else if (p_unitStoreSlotGO.unit.IsMotorized)
			{
				p_unitStoreSlotGO.unit.Cost -= 100;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.IsMotorized = false;
			}
			// Horse itself toggles here: +50, MaxMP 4 and autonomy 80 on, or −50 and base MaxMP
			// off.
			if (p_unitStoreSlotGO.unit.IsHorsed)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.IsHorsed = false;
			}
			else
			{
				p_unitStoreSlotGO.unit.Cost += 50;
				p_unitStoreSlotGO.unit.MaxMP = 4;
				p_unitStoreSlotGO.unit.MaxAutonomy = 80;
				p_unitStoreSlotGO.unit.IsHorsed = true;
			}
			p_unitStoreSlotGO.horse_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsHorsed ? this.selectedHorse_Sprite : this.unselectedHorse_Sprite);
			p_unitStoreSlotGO.truck_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsMotorized ? this.selectedMotorized_Sprite : this.unselectedMotorized_Sprite);
			p_unitStoreSlotGO.mechanize_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsMechanized ? this.selectedMechanized_Sprite : this.unselectedMechanized_Sprite);
			break;
		// Mechanized costs 200 and sets MaxMP 5, +10 armour and autonomy 30. Soft damage gains 5
		// except for artillery and AA.
		case "Mechanized":
			p_unitStoreSlotGO.unit.MaxAutonomy = p_unitStoreSlotGO.unit.BaseMaxAutonomy;
			if (p_unitStoreSlotGO.unit.IsMotorized)
			{
				p_unitStoreSlotGO.unit.Cost -= 100;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.IsMotorized = false;
			}
			else if (p_unitStoreSlotGO.unit.IsHorsed)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.IsHorsed = false;
			}
			if (p_unitStoreSlotGO.unit.IsMechanized)
			{
				p_unitStoreSlotGO.unit.Cost -= 200;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.Armour -= 10;
				if (p_unitStoreSlotGO.unit.Type != "Artillery" && p_unitStoreSlotGO.unit.Type != "AA")
				{
					p_unitStoreSlotGO.unit.SoftDamage -= 5;
				}
				p_unitStoreSlotGO.unit.IsMechanized = false;
			}
			else
			{
				p_unitStoreSlotGO.unit.Cost += 200;
				p_unitStoreSlotGO.unit.MaxMP = 5;
				p_unitStoreSlotGO.unit.Armour += 10;
				if (p_unitStoreSlotGO.unit.Type != "Artillery" && p_unitStoreSlotGO.unit.Type != "AA")
				{
					p_unitStoreSlotGO.unit.SoftDamage += 5;
				}
				p_unitStoreSlotGO.unit.MaxAutonomy = 30;
				p_unitStoreSlotGO.unit.IsMechanized = true;
			}
			p_unitStoreSlotGO.horse_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsHorsed ? this.selectedHorse_Sprite : this.unselectedHorse_Sprite);
			p_unitStoreSlotGO.truck_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsMotorized ? this.selectedMotorized_Sprite : this.unselectedMotorized_Sprite);
			p_unitStoreSlotGO.mechanize_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsMechanized ? this.selectedMechanized_Sprite : this.unselectedMechanized_Sprite);
			break;
		// Motorized costs 100 and sets MaxMP 6 and autonomy 50. It clears Mechanized or Horse
		// first.
		case "Motorized":
			p_unitStoreSlotGO.unit.MaxAutonomy = p_unitStoreSlotGO.unit.BaseMaxAutonomy;
			if (p_unitStoreSlotGO.unit.IsMechanized)
			{
				p_unitStoreSlotGO.unit.Cost -= 200;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.Armour -= 10;
				if (p_unitStoreSlotGO.unit.Type != "Artillery" && p_unitStoreSlotGO.unit.Type != "AA")
				{
					p_unitStoreSlotGO.unit.SoftDamage -= 5;
				}
				p_unitStoreSlotGO.unit.IsMechanized = false;
			}
			else if (p_unitStoreSlotGO.unit.IsHorsed)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.IsHorsed = false;
			}
			if (p_unitStoreSlotGO.unit.IsMotorized)
			{
				p_unitStoreSlotGO.unit.Cost -= 100;
				p_unitStoreSlotGO.unit.MaxMP = p_unitStoreSlotGO.unit.BaseMaxMP;
				p_unitStoreSlotGO.unit.IsMotorized = false;
			}
			else
			{
				p_unitStoreSlotGO.unit.Cost += 100;
				p_unitStoreSlotGO.unit.MaxMP = 6;
				p_unitStoreSlotGO.unit.MaxAutonomy = 50;
				p_unitStoreSlotGO.unit.IsMotorized = true;
			}
			p_unitStoreSlotGO.horse_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsHorsed ? this.selectedHorse_Sprite : this.unselectedHorse_Sprite);
			p_unitStoreSlotGO.truck_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsMotorized ? this.selectedMotorized_Sprite : this.unselectedMotorized_Sprite);
			p_unitStoreSlotGO.mechanize_button.GetComponent<Image>().sprite = (p_unitStoreSlotGO.unit.IsMechanized ? this.selectedMechanized_Sprite : this.unselectedMechanized_Sprite);
			break;
		// Winter specialization costs 50, or nothing when the current player's country is "Soviet
		// Union" or "Finland". RefreshUnitCost uses the same rule.
		case "Winter":
			if (p_unitStoreSlotGO.unit.IsWinterSpecialized)
			{
				if (Turns.currPlayer.Country != "Soviet Union" && Turns.currPlayer.Country != "Finland")
				{
					p_unitStoreSlotGO.unit.Cost -= 50;
				}
				p_unitStoreSlotGO.winter_button.GetComponent<Image>().sprite = this.unselectedWinterSpecialized_Sprite;
			}
			else
			{
				if (Turns.currPlayer.Country != "Soviet Union" && Turns.currPlayer.Country != "Finland")
				{
					p_unitStoreSlotGO.unit.Cost += 50;
				}
				p_unitStoreSlotGO.winter_button.GetComponent<Image>().sprite = this.selectedWinterSpecialized_Sprite;
			}
			p_unitStoreSlotGO.unit.IsWinterSpecialized = !p_unitStoreSlotGO.unit.IsWinterSpecialized;
			break;
		// Mountaineer simply costs 50 either way.
		case "Mountaineer":
			if (p_unitStoreSlotGO.unit.IsMountaineer)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.mountaineer_button.GetComponent<Image>().sprite = this.unselectedMountaineer_Sprite;
			}
			else
			{
				p_unitStoreSlotGO.unit.Cost += 50;
				p_unitStoreSlotGO.mountaineer_button.GetComponent<Image>().sprite = this.selectedMountaineer_Sprite;
			}
			p_unitStoreSlotGO.unit.IsMountaineer = !p_unitStoreSlotGO.unit.IsMountaineer;
			break;
		// Torpedo costs 50, 25% of base autonomy and 1 MP. The 25% is truncated to short, so base
		// 90 loses 22 (22.5 truncated). Removing it gives the same amounts back.
		case "Torpedo":
			if (p_unitStoreSlotGO.unit.HasTorpedo)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.MaxAutonomy += (short)(p_unitStoreSlotGO.unit.BaseMaxAutonomy * 0.25f);
				p_unitStoreSlotGO.unit.MaxMP++;
				p_unitStoreSlotGO.torpedo_button.GetComponent<Image>().sprite = this.unselectedTorpedo_Sprite;
			}
			else
			{
				// CheckAccessories refuses a third loadout. This return skips the refresh and
				// reselection at the end.
				if (!this.CheckAccessories(p_unitStoreSlotGO.unit))
				{
					return;
				}
				p_unitStoreSlotGO.unit.Cost += 50;
				p_unitStoreSlotGO.unit.MaxAutonomy -= (short)(p_unitStoreSlotGO.unit.BaseMaxAutonomy * 0.25f);
				p_unitStoreSlotGO.unit.MaxMP -= 1;
				p_unitStoreSlotGO.torpedo_button.GetComponent<Image>().sprite = this.selectedTorpedo_Sprite;
			}
			p_unitStoreSlotGO.unit.HasTorpedo = !p_unitStoreSlotGO.unit.HasTorpedo;
			break;
		// Rockets cost 50 and add 10 hard and 5 soft damage. They use the same two-loadout limit.
		case "Rockets":
			if (p_unitStoreSlotGO.unit.HasRockets)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.HardDamage -= 10;
				p_unitStoreSlotGO.unit.SoftDamage -= 5;
				p_unitStoreSlotGO.rocket_button.GetComponent<Image>().sprite = this.unselectedRocket_Sprite;
			}
			else
			{
				if (!this.CheckAccessories(p_unitStoreSlotGO.unit))
				{
					return;
				}
				p_unitStoreSlotGO.unit.Cost += 50;
				p_unitStoreSlotGO.unit.HardDamage += 10;
				p_unitStoreSlotGO.unit.SoftDamage += 5;
				p_unitStoreSlotGO.rocket_button.GetComponent<Image>().sprite = this.selectedRocket_Sprite;
			}
			p_unitStoreSlotGO.unit.HasRockets = !p_unitStoreSlotGO.unit.HasRockets;
			break;
		// Bombs cost 50, 25% of base autonomy and 1 MP, and add 10 hard and 10 soft damage.
		// Fighters also lose 25% of base air damage.
		case "Bombs":
			if (p_unitStoreSlotGO.unit.HasBombs)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.MaxAutonomy += (short)(p_unitStoreSlotGO.unit.BaseMaxAutonomy * 0.25f);
				p_unitStoreSlotGO.unit.MaxMP++;
				p_unitStoreSlotGO.unit.HardDamage -= 10;
				p_unitStoreSlotGO.unit.SoftDamage -= 10;
				if (p_unitStoreSlotGO.unit.FilterType == "FilterFighter")
				{
					p_unitStoreSlotGO.unit.AirDamage += (short)(p_unitStoreSlotGO.unit.BaseAirDamage * 0.25f);
				}
				p_unitStoreSlotGO.bomb_button.GetComponent<Image>().sprite = this.unselectedBomb_Sprite;
			}
			else
			{
				if (!this.CheckAccessories(p_unitStoreSlotGO.unit))
				{
					return;
				}
				p_unitStoreSlotGO.unit.Cost += 50;
				p_unitStoreSlotGO.unit.MaxAutonomy -= (short)(p_unitStoreSlotGO.unit.BaseMaxAutonomy * 0.25f);
				p_unitStoreSlotGO.unit.MaxMP -= 1;
				p_unitStoreSlotGO.unit.HardDamage += 10;
				p_unitStoreSlotGO.unit.SoftDamage += 10;
				if (p_unitStoreSlotGO.unit.FilterType == "FilterFighter")
				{
					p_unitStoreSlotGO.unit.AirDamage -= (short)(p_unitStoreSlotGO.unit.BaseAirDamage * 0.25f);
				}
				p_unitStoreSlotGO.bomb_button.GetComponent<Image>().sprite = this.selectedBomb_Sprite;
			}
			p_unitStoreSlotGO.unit.HasBombs = !p_unitStoreSlotGO.unit.HasBombs;
			break;
		// A drop tank costs 50 and 1 MP but adds a flat 30 autonomy.
		case "Drop tank":
			if (p_unitStoreSlotGO.unit.HasDropTank)
			{
				p_unitStoreSlotGO.unit.Cost -= 50;
				p_unitStoreSlotGO.unit.MaxAutonomy -= 30;
				p_unitStoreSlotGO.unit.MaxMP++;
				p_unitStoreSlotGO.dropTank_button.GetComponent<Image>().sprite = this.unselectedDropTank_Sprite;
			}
			else
			{
				if (!this.CheckAccessories(p_unitStoreSlotGO.unit))
				{
					return;
				}
				p_unitStoreSlotGO.unit.Cost += 50;
				p_unitStoreSlotGO.unit.MaxAutonomy += 30;
				p_unitStoreSlotGO.unit.MaxMP -= 1;
				p_unitStoreSlotGO.dropTank_button.GetComponent<Image>().sprite = this.selectedDropTank_Sprite;
			}
			p_unitStoreSlotGO.unit.HasDropTank = !p_unitStoreSlotGO.unit.HasDropTank;
			break;
		// The atom bomb costs 5000 and changes no stats here.
		case "Atom bomb":
			if (p_unitStoreSlotGO.unit.HasABomb)
			{
				p_unitStoreSlotGO.unit.Cost -= 5000;
				p_unitStoreSlotGO.atomBomb_button.GetComponent<Image>().sprite = this.unselectedABomb_Sprite;
			}
			else
			{
				if (!this.CheckAccessories(p_unitStoreSlotGO.unit))
				{
					return;
				}
				p_unitStoreSlotGO.unit.Cost += 5000;
				p_unitStoreSlotGO.atomBomb_button.GetComponent<Image>().sprite = this.selectedABomb_Sprite;
			}
			p_unitStoreSlotGO.unit.HasABomb = !p_unitStoreSlotGO.unit.HasABomb;
			break;
		// The political option costs 200. The button sprite changes only for the two countries
		// checked; other countries still pay the surcharge.
		case "Political":
			if (p_unitStoreSlotGO.unit.IsPoliticalUnit)
			{
				p_unitStoreSlotGO.unit.Cost -= 200;
				if (p_unitStoreSlotGO.unit.Country == "Nazi Germany")
				{
					p_unitStoreSlotGO.ideologicalUnit_button.GetComponent<Image>().sprite = this.unselectedSS_Sprite;
				}
				else if (p_unitStoreSlotGO.unit.Country == "Soviet Union")
				{
					p_unitStoreSlotGO.ideologicalUnit_button.GetComponent<Image>().sprite = this.unselectedGuards_Sprite;
				}
			}
			else
			{
				p_unitStoreSlotGO.unit.Cost += 200;
				if (p_unitStoreSlotGO.unit.Country == "Nazi Germany")
				{
					p_unitStoreSlotGO.ideologicalUnit_button.GetComponent<Image>().sprite = this.selectedSS_Sprite;
				}
				else if (p_unitStoreSlotGO.unit.Country == "Soviet Union")
				{
					p_unitStoreSlotGO.ideologicalUnit_button.GetComponent<Image>().sprite = this.selectedGuards_Sprite;
				}
			}
			p_unitStoreSlotGO.unit.IsPoliticalUnit = !p_unitStoreSlotGO.unit.IsPoliticalUnit;
			break;
		}
		p_unitStoreSlotGO.unit.SetTurnToProduce();
		p_unitStoreSlotGO.RefreshValues();
		this.SelectUnit(p_unitStoreSlotGO.unit, p_unitStoreSlotGO);
	}

	/// <summary>
	/// Checks run in order: selection, purchase limit, affordability, location, core limit. Then
	/// the unit is rewritten in place with the selected model's stats, charged the difference, and
	/// sent to reserve unless it is a garrison. Finally the map and other clients are updated.
	/// </summary>
	private void Upgrade_Button()
	{
		if (MainMenu.isEditor)
		{
			StaticClass.HideToolTip();
		}
		else
		{
			UIManager.instance.HideTooltip();
		}
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
		if (this.selectedUnit == null)
		{
			UIManager.ShowMessage(LocalizationManager.Translate("error-no upgrade into"), 2f);
			return;
		}
		if (this.selectedUnit.MaxPurchaseTime > 0)
		{
			foreach (KeyValuePair<string, int> keyValuePair in Turns.currPlayer.PurchasedUnits)
			{
				// The limit is ignored when refitting the same model. The counters below then add
				// one and remove one of the same name, a net change of zero.
				if (keyValuePair.Key == this.selectedUnit.Name && keyValuePair.Value >= (int)this.selectedUnit.MaxPurchaseTime && keyValuePair.Key != this._unitToUpgrade.Name)
				{
					UIManager.ShowMessage(LocalizationManager.Translate("error-unit purchase limit reached") + "(x" + ((int)this.selectedUnit.MaxPurchaseTime).ToString() + ").", 2f);
					return;
				}
			}
		}
		this.RefreshUnitCost(this._unitToUpgrade);
		this._unitToUpgrade.CalculateAndSetManpowerCost();
		// The old cost is kept in cost so the production time can be computed from it near the
		// end.
		int cost = this._unitToUpgrade.Cost;
		int num = this.selectedUnit.Cost - this._unitToUpgrade.Cost;
		// The manpower difference, like the money difference, is negative for a cheaper model.
		int num2 = this.selectedUnit.manpowerCost - this._unitToUpgrade.manpowerCost;
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Efficient_modernization) && num > 0)
		{
			num = Mathf.Clamp((int)(num * 0.75f), 0, num);
		}
		if (num > Turns.currPlayer.MoneyAmount)
		{
			UIManager.ShowMessage(LocalizationManager.Translate("error-upgrade not enough money"), 2f);
			return;
		}
		if (PlayerSettings.GetInstance().Manpower && num2 > Turns.currPlayer.GetAvailableManpower())
		{
			UIManager.ShowMessage(LocalizationManager.Translate("error-upgrade not enough manpower"), 2f);
			return;
		}
		// Units already on the map must stand next to a suitable tile. Reserve units skip all of
		// these location checks.
		if (!this._unitToUpgrade.IsReserve)
		{
			// Planes need an airport or reinforcement tile nearby. When the selected model is a
			// boat, a harbour or reinforcement tile is needed.
			if (this._unitToUpgrade.Type == "Plane")
			{
				if (!MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Airport") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Reinforcement"))
				{
					UIManager.ShowMessage(LocalizationManager.Translate("info-cannot upgrade plane"), 2f);
					return;
				}
			}
			else if (this.selectedUnit.FilterType == "FilterBoat")
			{
				if (!MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Harbour") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Reinforcement"))
				{
					UIManager.ShowMessage(LocalizationManager.Translate("info-cannot upgrade ship"), 2f);
					return;
				}
			}
			else
			{
				// Other units first need any city, town, village, harbour, factory or
				// reinforcement tile nearby.
				if (!MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "City") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Town") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Village") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Harbour") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Factory") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Reinforcement"))
				{
					UIManager.ShowMessage(LocalizationManager.Translate("info-cannot upgrade ship"), 2f);
					return;
				}
				// Heavy targets need a city, factory or reinforcement tile: armour over 20,
				// artillery with soft damage over 15, or antitank with hard damage over 60.
				// Example: infantry next to a village only, upgrading to a light unit, passes the
				// first check but fails the next one unless the new name contains "Garrison".
				if (this.selectedUnit.Armour > 20 || (this.selectedUnit.FilterType == "FilterArtillery" && this.selectedUnit.SoftDamage > 15) || (this.selectedUnit.FilterType == "FilterAntitank" && this.selectedUnit.HardDamage > 60))
				{
					if (!MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "City") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Factory") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Reinforcement"))
					{
						UIManager.ShowMessage(LocalizationManager.Translate("info-cannot upgrade heavy"), 2f);
						return;
					}
				}
				else if (!this.selectedUnit.Name.Contains("Garrison") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "City") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Factory") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Reinforcement") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "Town") && !MapGO.IsThereACertainTileAround(this._unitToUpgrade.unitGO.tileGO, "BigHarbour"))
				{
					UIManager.ShowMessage(LocalizationManager.Translate("info-cannot upgrade regular"), 2f);
					return;
				}
			}
		}
		// The core limit matters only when the unit gains core status through the upgrade.
		if (this.selectedUnit.IsCoreUnit && !this._unitToUpgrade.IsCoreUnit && Turns.currPlayer.CountCurrCoreUnits() >= StaticClass.GetMaxCoreUnitsNumber(Turns.currPlayer))
		{
			UIManager.ShowMessage(LocalizationManager.Translate("error-exceeding core unit limit"), 2f);
			return;
		}
		// The history entry depends on whether the model changes and how the costs compare.
		if (this._unitToUpgrade.Name == this.selectedUnit.Name)
		{
			if (this._unitToUpgrade.Cost == this.selectedUnit.Cost)
			{
				this._unitToUpgrade.AddToHistory(LocalizationManager.Translate("history-updated"));
			}
			else if (this.selectedUnit.Cost > this._unitToUpgrade.Cost)
			{
				this._unitToUpgrade.AddToHistory(LocalizationManager.Translate("history-upgraded"));
			}
			else
			{
				this._unitToUpgrade.AddToHistory(LocalizationManager.Translate("history-downgraded"));
			}
		}
		else if (this.selectedUnit.Cost > this._unitToUpgrade.Cost)
		{
			this._unitToUpgrade.AddToHistory(LocalizationManager.Translate("history-upgraded to") + this.selectedUnit.Name);
		}
		else
		{
			this._unitToUpgrade.AddToHistory(LocalizationManager.Translate("history-downgraded to") + this.selectedUnit.Name);
		}
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Start research"));
		if (Turns.currPlayer.PurchasedUnits.ContainsKey(this.selectedUnit.Name))
		{
			Dictionary<string, int> purchasedUnits = Turns.currPlayer.PurchasedUnits;
			string name = this.selectedUnit.Name;
			int num3 = purchasedUnits[name];
			purchasedUnits[name] = num3 + 1;
		}
		else
		{
			Turns.currPlayer.PurchasedUnits.Add(this.selectedUnit.Name, 1);
		}
		if (Turns.currPlayer.PurchasedUnits.ContainsKey(this._unitToUpgrade.Name))
		{
			Dictionary<string, int> purchasedUnits2 = Turns.currPlayer.PurchasedUnits;
			string name = this._unitToUpgrade.Name;
			int num3 = purchasedUnits2[name];
			purchasedUnits2[name] = num3 - 1;
		}
		// When the category changes, the unit is removed from the player while still described by
		// its old stats and added back at the end with the new ones.
		bool flag = this._unitToUpgrade.GetUnitCategory() != this.selectedUnit.GetUnitCategory();
		if (flag)
		{
			Turns.currPlayer.RemoveUnit(this._unitToUpgrade, false);
		}
		// Catalogue-stat version of the old model, built from its name and priced. It is passed to
		// GetUpgradeTurnProduction below.
		Unit unit = new Unit
		{
			Name = this._unitToUpgrade.Name,
			Country = this._unitToUpgrade.Country,
			Cost = this._unitToUpgrade.Cost,
			OwnerPlayer = this._unitToUpgrade.OwnerPlayer
		};
		StaticClass.UpdateUnitStatsOnTurnOne(unit, this._allUnits);
		this.RefreshUnitCost(unit);
		Unit unit2 = new Unit
		{
			Name = this.selectedUnit.Name,
			Country = this.selectedUnit.Country,
			Cost = this.selectedUnit.Cost,
			OwnerPlayer = this.selectedUnit.OwnerPlayer
		};
		StaticClass.UpdateUnitStatsOnTurnOne(unit2, this._allUnits);
		this.RefreshUnitCost(unit2);
		// Stats come from selectedUnit, the store copy, so options chosen in the store carry over.
		this._unitToUpgrade.Name = this.selectedUnit.Name;
		this._unitToUpgrade.Armour = this.selectedUnit.Armour;
		this._unitToUpgrade.Country = this.selectedUnit.Country;
		// The Type changes unless the new model is a paratrooper and the unit is on the map, where
		// it keeps its current type. A dropable unit moving to a non-dropable model does take the
		// new type.
		if (!this.selectedUnit.IsParatrooper || !(this._unitToUpgrade.unitGO != null) || (this._unitToUpgrade.IsDropable && !this.selectedUnit.IsDropable))
		{
			this._unitToUpgrade.Type = this.selectedUnit.Type;
		}
		// IsDropable survives only for a unit that is already a paratrooper and keeps drop
		// capability in the new model.
		if (!this._unitToUpgrade.IsParatrooper || (this._unitToUpgrade.IsDropable && !this.selectedUnit.IsDropable))
		{
			this._unitToUpgrade.IsDropable = false;
		}
		this._unitToUpgrade.FilterType = this.selectedUnit.FilterType;
		this._unitToUpgrade.SoftDamage = this.selectedUnit.SoftDamage;
		this._unitToUpgrade.HardDamage = this.selectedUnit.HardDamage;
		this._unitToUpgrade.AirDamage = this.selectedUnit.AirDamage;
		this._unitToUpgrade.AttackSound = this.selectedUnit.AttackSound;
		this._unitToUpgrade.MovementSound = this.selectedUnit.MovementSound;
		this._unitToUpgrade.AllowedRotation = this.selectedUnit.AllowedRotation;
		this._unitToUpgrade.BaseAirDamage = this.selectedUnit.AirDamage;
		this._unitToUpgrade.BaseSoftDamage = this.selectedUnit.SoftDamage;
		this._unitToUpgrade.BaseHardDamage = this.selectedUnit.HardDamage;
		this._unitToUpgrade.Range = this.selectedUnit.Range;
		this._unitToUpgrade.Visibility = this.selectedUnit.Visibility;
		this._unitToUpgrade.BaseVisibility = this.selectedUnit.Visibility;
		this._unitToUpgrade.MaxAmmo = this.selectedUnit.MaxAmmo;
		this._unitToUpgrade.CurrAmmo = this.selectedUnit.MaxAmmo;
		this._unitToUpgrade.CustomCost = this.selectedUnit.CustomCost;
		this._unitToUpgrade.MaxAutonomy = this.selectedUnit.MaxAutonomy;
		this._unitToUpgrade.BaseMaxAutonomy = this.selectedUnit.BaseMaxAutonomy;
		this._unitToUpgrade.MaxMP = this.selectedUnit.MaxMP;
		this._unitToUpgrade.BaseMaxMP = this.selectedUnit.BaseMaxMP;
		// The copies above overwrote hero bonuses, so they are added again to both current and
		// base stats.
		if (this._unitToUpgrade.Hero != null)
		{
			this._unitToUpgrade.SoftDamage += this._unitToUpgrade.Hero.SoftDamageBonus;
			this._unitToUpgrade.BaseSoftDamage += this._unitToUpgrade.Hero.SoftDamageBonus;
			this._unitToUpgrade.HardDamage += this._unitToUpgrade.Hero.HardDamageBonus;
			this._unitToUpgrade.BaseHardDamage += this._unitToUpgrade.Hero.HardDamageBonus;
			this._unitToUpgrade.AirDamage += this._unitToUpgrade.Hero.AirDamageBonus;
			this._unitToUpgrade.BaseAirDamage += this._unitToUpgrade.Hero.AirDamageBonus;
			this._unitToUpgrade.Visibility += this._unitToUpgrade.Hero.VisibilityBonus;
			this._unitToUpgrade.BaseVisibility += this._unitToUpgrade.Hero.VisibilityBonus;
			this._unitToUpgrade.MaxMP += this._unitToUpgrade.Hero.MPBonus;
			this._unitToUpgrade.BaseMaxMP += this._unitToUpgrade.Hero.MPBonus;
		}
		// The HP fraction is preserved. It is applied after AddXP(0) so it uses MaxHP as it stands
		// after that call. Example: 6 of 10 HP into a model with MaxHP 15 gives 9.
		float num4 = (float)this._unitToUpgrade.CurrHP / (float)this._unitToUpgrade.MaxHP;
		this._unitToUpgrade.MaxHP = this.selectedUnit.MaxHP;
		this._unitToUpgrade.BaseMaxHP = this.selectedUnit.BaseMaxHP;
		this._unitToUpgrade.AddXP(0, false, false);
		this._unitToUpgrade.CurrHP = Mathf.Clamp((int)((float)this._unitToUpgrade.MaxHP * num4), 0, this._unitToUpgrade.MaxHP);
		if (this._unitToUpgrade.CurrMP > this._unitToUpgrade.MaxMP)
		{
			this._unitToUpgrade.CurrMP = this._unitToUpgrade.MaxMP;
		}
		if (this._unitToUpgrade.CurrAutonomy > this._unitToUpgrade.MaxAutonomy)
		{
			this._unitToUpgrade.CurrAutonomy = this._unitToUpgrade.MaxAutonomy;
		}
		this._unitToUpgrade.IsMotorized = this.selectedUnit.IsMotorized;
		this._unitToUpgrade.IsMechanized = this.selectedUnit.IsMechanized;
		this._unitToUpgrade.IsHorsed = this.selectedUnit.IsHorsed;
		this._unitToUpgrade.CanCarryABomb = this.selectedUnit.CanCarryABomb;
		this._unitToUpgrade.CanCarryBombs = this.selectedUnit.CanCarryBombs;
		this._unitToUpgrade.CanCarryDropTank = this.selectedUnit.CanCarryDropTank;
		this._unitToUpgrade.CanCarryRockets = this.selectedUnit.CanCarryRockets;
		this._unitToUpgrade.CanCarryTorpedo = this.selectedUnit.CanCarryTorpedo;
		this._unitToUpgrade.HasDropTank = this.selectedUnit.HasDropTank;
		this._unitToUpgrade.HasBombs = this.selectedUnit.HasBombs;
		this._unitToUpgrade.HasRockets = this.selectedUnit.HasRockets;
		this._unitToUpgrade.HasTorpedo = this.selectedUnit.HasTorpedo;
		this._unitToUpgrade.IsArmouredTrain = this.selectedUnit.IsArmouredTrain;
		this._unitToUpgrade.HasABomb = this.selectedUnit.HasABomb;
		this._unitToUpgrade.HasFlamethrower = this.selectedUnit.HasFlamethrower;
		this._unitToUpgrade.IsParatrooper = this.selectedUnit.IsParatrooper;
		this._unitToUpgrade.IsEngineers = this.selectedUnit.IsEngineers;
		this._unitToUpgrade.IsAmphibious = this.selectedUnit.IsAmphibious;
		this._unitToUpgrade.NoLendLease = this.selectedUnit.NoLendLease;
		this._unitToUpgrade.NoCapture = this.selectedUnit.NoCapture;
		this._unitToUpgrade.PermanentDeath = this.selectedUnit.PermanentDeath;
		this._unitToUpgrade.CanAttackShips = this.selectedUnit.CanAttackShips;
		this._unitToUpgrade.ImmuneToWinterDamage = this.selectedUnit.ImmuneToWinterDamage;
		this._unitToUpgrade.IsMountaineer = this.selectedUnit.IsMountaineer;
		this._unitToUpgrade.IsWinterSpecialized = this.selectedUnit.IsWinterSpecialized;
		this._unitToUpgrade.IsSupplyDepot = this.selectedUnit.IsSupplyDepot;
		this._unitToUpgrade.IsSupplyShip = this.selectedUnit.IsSupplyShip;
		this._unitToUpgrade.IsPartisans = this.selectedUnit.IsPartisans;
		this._unitToUpgrade.IsLaunchSite = this.selectedUnit.IsLaunchSite;
		this._unitToUpgrade.IsMissile = this.selectedUnit.IsMissile;
		this._unitToUpgrade.IsMineFlail = this.selectedUnit.IsMineFlail;
		this._unitToUpgrade.IsCavalry = this.selectedUnit.IsCavalry;
		this._unitToUpgrade.IsRecon = this.selectedUnit.IsRecon;
		this._unitToUpgrade.IsCatapultPlane = this.selectedUnit.IsCatapultPlane;
		this._unitToUpgrade.CanCatapultPlanes = this.selectedUnit.CanCatapultPlanes;
		this._unitToUpgrade.CanBeRefueledOnCarrier = this.selectedUnit.CanBeRefueledOnCarrier;
		this._unitToUpgrade.IsPatrolBoat = this.selectedUnit.IsPatrolBoat;
		this._unitToUpgrade.BuiltByEngineers = this.selectedUnit.BuiltByEngineers;
		this._unitToUpgrade.IsPontoonBridge = this.selectedUnit.IsPontoonBridge;
		this._unitToUpgrade.IsConvoy = this.selectedUnit.IsConvoy;
		this._unitToUpgrade.IsPoliticalUnit = this.selectedUnit.IsPoliticalUnit;
		this._unitToUpgrade.manpowerCost = this.selectedUnit.manpowerCost;
		this._unitToUpgrade.IsCoreUnit = this.selectedUnit.IsCoreUnit;
		// flag2 records full health before the veterancy changes, so a unit at full HP is refilled
		// after levelling to 3.
		bool flag2 = this._unitToUpgrade.CurrHP == this._unitToUpgrade.MaxHP;
		if (this._unitToUpgrade.IsEliteUnit)
		{
			this._unitToUpgrade.IsEliteUnit = this.selectedUnit.IsEliteUnit;
			if (this._unitToUpgrade.IsEliteUnit)
			{
				while (this._unitToUpgrade.Lvl < 3)
				{
					this._unitToUpgrade.AddXP(1, false, false);
				}
			}
			if (flag2)
			{
				this._unitToUpgrade.CurrHP = this._unitToUpgrade.MaxHP;
			}
		}
		else
		{
			this._unitToUpgrade.IsEliteUnit = this.selectedUnit.IsEliteUnit;
			if (this._unitToUpgrade.IsEliteUnit)
			{
				while (this._unitToUpgrade.Lvl < 3)
				{
					this._unitToUpgrade.AddXP(1, false, false);
				}
				if (flag2)
				{
					this._unitToUpgrade.CurrHP = this._unitToUpgrade.MaxHP;
				}
			}
		}
		// Charges the manpower difference and the money difference, the latter after the
		// Efficient_modernization reduction.
		Turns.currPlayer.RemoveManpower(num2, false);
		Turns.currPlayer.RemoveMoney(num, true);
		if (this._unitToUpgrade.Country != Turns.currPlayer.Country)
		{
			foreach (Player player in GameData.GetInstance().listOfPlayers)
			{
				if (player.Country == this._unitToUpgrade.Country)
				{
					Notification notification = new Notification(NotificationTypes.UNIT_PURCHASE, player.Name, 0f, 0f, this._unitToUpgrade.Name, true);
					notification.SenderName = Turns.currPlayer.Name;
					// The owning country is paid only on positive differences, times
					// UNIT_LEND_LEASE_COST_MODIFIER. A downgrade pays nothing.
					player.AddMoney((int)(Mathf.Max(num, 0) * Player.UNIT_LEND_LEASE_COST_MODIFIER), true);
					if (this._unitToUpgrade.Country != Turns.currPlayer.Country)
					{
						SteamManager.UnlockAchievement("Parasite");
						break;
					}
					break;
				}
			}
		}
		this._unitToUpgrade.Cost = this.selectedUnit.Cost;
		// The upgraded unit cannot act again this turn.
		this._unitToUpgrade.CurrMP = 0;
		this._unitToUpgrade.HasAttacked = true;
		this._unitToUpgrade.ActionPoints = 0;
		this._unitToUpgrade.HasMoved = true;
		// Horsed, motorized and mechanized units get fixed autonomy caps of 80, 50 and 30.
		// Clamping MaxAutonomy + MaxMP to MaxAutonomy always yields MaxAutonomy when MaxMP is
		// non-negative. Example: max 50 and MP 6 gives 50.
		if (this._unitToUpgrade.IsHorsed)
		{
			this._unitToUpgrade.MaxAutonomy = 80;
			this._unitToUpgrade.CurrAutonomy = (short)Mathf.Clamp((int)(this._unitToUpgrade.MaxAutonomy + this._unitToUpgrade.MaxMP), 0, (int)this._unitToUpgrade.MaxAutonomy);
		}
		else if (this._unitToUpgrade.IsMotorized)
		{
			this._unitToUpgrade.MaxAutonomy = 50;
			this._unitToUpgrade.CurrAutonomy = (short)Mathf.Clamp((int)(this._unitToUpgrade.MaxAutonomy + this._unitToUpgrade.MaxMP), 0, (int)this._unitToUpgrade.MaxAutonomy);
		}
		else if (this._unitToUpgrade.IsMechanized)
		{
			this._unitToUpgrade.MaxAutonomy = 30;
			this._unitToUpgrade.CurrAutonomy = (short)Mathf.Clamp((int)(this._unitToUpgrade.MaxAutonomy + this._unitToUpgrade.MaxMP), 0, (int)this._unitToUpgrade.MaxAutonomy);
		}
		else
		{
			this._unitToUpgrade.CurrAutonomy = (short)Mathf.Clamp((int)(this._unitToUpgrade.MaxAutonomy + this._unitToUpgrade.MaxMP), 0, (int)this._unitToUpgrade.MaxAutonomy);
		}
		MapGO.ClearTargetedUnits();
		MapGO.instance.DestroyPotentialTilesAboveMap();
		// Units whose name lacks "garrison" return to reserve and are rebuilt over time. Garrisons
		// are upgraded in place.
		bool flag3 = !this._unitToUpgrade.GetNameToLower().Contains("garrison");
		if (flag3)
		{
			this._unitToUpgrade.IsReserve = true;
			this._unitToUpgrade.Waypoints = new List<int[]>();
			// Cost is briefly set back to the old value so GetUpgradeTurnProduction sees the
			// pre-upgrade cost. It is restored right after.
			int cost2 = this._unitToUpgrade.Cost;
			this._unitToUpgrade.Cost = cost;
			this._unitToUpgrade.TurnToProduce = this.selectedUnit.GetUpgradeTurnProduction(unit, this._productionTimeOnStoreOpening);
			this._unitToUpgrade.Cost = cost2;
		}
		if (flag)
		{
			Turns.currPlayer.AddUnit(this._unitToUpgrade, false);
		}
		// A non-garrison unit on the map is removed from its tile's air or ground slot. Any unit
		// sharing the tile is re-shown without its two-units indicator, the despawn goes out by
		// RPC and the GameObject is destroyed.
		if (this._unitToUpgrade.unitGO != null)
		{
			if (flag3)
			{
				UnitGO upgradedUnitGO = this._unitToUpgrade.unitGO;
				MapGO.instance.UnselectUnit();
				if (upgradedUnitGO.unit.Type == "Plane")
				{
					if (upgradedUnitGO.tileGO.groundUnitGO != null)
					{
						upgradedUnitGO.tileGO.groundUnitGO.gameObject.SetActive(true);
						upgradedUnitGO.tileGO.groundUnitGO.twoUnitsIndicatorGO.SetActive(false);
					}
					upgradedUnitGO.tileGO.tile.AirUnit = null;
					upgradedUnitGO.tileGO.airUnitGO = null;
				}
				else
				{
					if (upgradedUnitGO.tileGO.airUnitGO != null)
					{
						upgradedUnitGO.tileGO.airUnitGO.gameObject.SetActive(true);
						upgradedUnitGO.tileGO.airUnitGO.twoUnitsIndicatorGO.SetActive(false);
					}
					upgradedUnitGO.tileGO.tile.GroundUnit = null;
					upgradedUnitGO.tileGO.groundUnitGO = null;
				}
				Turns.instance.Execute_RPC("RPC_DespawnUnit", "O", new object[]
				{
					upgradedUnitGO.unit.ID,
					upgradedUnitGO.unit.OwnerName
				});
				Object.Destroy(upgradedUnitGO.gameObject);
			}
			else
			{
				// A garrison stays on the map. Its option icons and box sprites are switched
				// between the core and normal styles to match IsCoreUnit.
				if (this._unitToUpgrade.IsCoreUnit)
				{
					this._unitToUpgrade.unitGO.horse_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.mechanized_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.motorized_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.dropTank_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.bomb_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.ABomb_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.rocket_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.torpedo_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					this._unitToUpgrade.unitGO.mountaineer_GO.GetComponent<SpriteRenderer>().color = MainMenu.blackColor;
					foreach (Transform transform in this._unitToUpgrade.unitGO.GetComponentsInChildren<Transform>(true))
					{
						if (transform.gameObject.name == "Sub container")
						{
							transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Store/Box core");
						}
						if (transform.gameObject.name == "Box PV")
						{
							transform.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Store/HP box core");
						}
					}
				}
				else
				{
					this._unitToUpgrade.unitGO.horse_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					this._unitToUpgrade.unitGO.mechanized_GO.GetComponent<SpriteRenderer>().color = Color.white;
					this._unitToUpgrade.unitGO.motorized_GO.GetComponent<SpriteRenderer>().color = Color.white;
					this._unitToUpgrade.unitGO.dropTank_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					this._unitToUpgrade.unitGO.bomb_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					this._unitToUpgrade.unitGO.ABomb_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					this._unitToUpgrade.unitGO.rocket_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					this._unitToUpgrade.unitGO.torpedo_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					this._unitToUpgrade.unitGO.mountaineer_GO.GetComponent<SpriteRenderer>().color = new Color(0.5960785f, 0.6039216f, 0.6235294f);
					foreach (Transform transform2 in this._unitToUpgrade.unitGO.GetComponentsInChildren<Transform>(true))
					{
						if (transform2.gameObject.name == "Sub container")
						{
							transform2.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Store/Box normal");
						}
						if (transform2.gameObject.name == "Box PV")
						{
							transform2.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Store/HP box normal");
						}
					}
				}
				this._unitToUpgrade.unitGO.ShowPotentialPaths();
				this._unitToUpgrade.unitGO.ShowSelectedUnitStats();
			}
			this._unitToUpgrade.unitGO.canUndo = false;
			this._unitToUpgrade.unitGO.SetSprite();
		}
		// The custom name is cleared and regenerated for the new model.
		this._unitToUpgrade.CustomName = null;
		this._unitToUpgrade.SetUnitCustomName();
		this.CloseStorePanel();
		// The modified unit is sent to other clients.
		Turns.instance.Execute_RPC("RPC_SyncUnit", "O", new object[]
		{
			this._unitToUpgrade,
			true
		});
		UIManager.instance.RefreshCoreUnits();
		UIManager.instance.RefreshManpower();
		UIManager.instance.RefreshMoneyAmountUI();
		UIManager.instance.RefreshIncomePerTurnUI();
		// Only units that went to reserve need the reserve buttons and the deploy notification
		// refreshed.
		if (flag3)
		{
			ReservePanelGO.instance.GenerateButtonsList();
			ReservePanelGO.instance.CheckNotificationForUnitsWeCanDeploy();
		}
	}

	public void CloseStorePanel()
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Blank stat values: "???" for the year and "0" for numbers. It also clears the comparison
	/// column.
	/// </summary>
	private void EmptyAllStatsText()
	{
		this.productionYear.text = LocalizationManager.Translate("txt-used from") + "???";
		this.armour.text = "0";
		this.softDamage.text = "0";
		this.hardDamage.text = "0";
		this.airDamage.text = "0";
		this.ammo.text = "0";
		this.fuel.text = "0";
		this.HP.text = "0";
		this.MP.text = "0";
		this.Range.text = "0";
		this.Visibility.text = "0";
		this.turnProduction.text = "0";
		this.upkeep.text = "0";
		this.EmptyComparisonStats();
	}

	public void EmptyComparisonStats()
	{
		this.armourComparison.text = "";
		this.softDamageComparison.text = "";
		this.hardDamageComparison.text = "";
		this.airDamageComparison.text = "";
		this.ammoComparison.text = "";
		this.fuelComparison.text = "";
		this.HPcomparison.text = "";
		this.MPComparison.text = "";
		this.rangeComparison.text = "";
		this.visibilityComparison.text = "";
		this.turnProductionComparison.text = "";
		this.upkeepComparison.text = "";
	}

	/// <summary>
	/// Rebuilds one basket row per basket unit. Core units use the core prefab. The name button
	/// duplicates the unit and the remove button removes it. The quantity is always "1" because
	/// each basket entry is one unit.
	/// </summary>
	public void PopulateBasketSlots()
	{
		this.EmptyBasketSlots();
		using (List<Unit>.Enumerator enumerator = this.basketList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Unit unit = enumerator.Current;
				GameObject gameObject;
				if (unit.IsCoreUnit)
				{
					gameObject = Object.Instantiate<GameObject>(this.basketSlotCorePrefab, this.parentForBasket_Transform);
				}
				else
				{
					gameObject = Object.Instantiate<GameObject>(this.basketSlotPrefab, this.parentForBasket_Transform);
				}
				gameObject.name = unit.ID.ToString();
				foreach (Transform transform in gameObject.GetComponentsInChildren<Transform>())
				{
					if (transform.name == "Unit name Text")
					{
						transform.gameObject.GetComponent<TextMeshProUGUI>().text = unit.Name;
						transform.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(delegate()
						{
							this.DuplicateBasketUnit(unit);
						});
					}
					if (transform.name == "Unit Basket Slot Quantity Text")
					{
						transform.gameObject.GetComponent<TextMeshProUGUI>().text = "1";
					}
					if (transform.name == "Unit Basket Slot Price Text")
					{
						transform.gameObject.GetComponent<TextMeshProUGUI>().text = unit.Cost.ToString();
					}
					if (transform.name == "Remove Button")
					{
						transform.gameObject.GetComponent<Button>().onClick.AddListener(delegate()
						{
							this.RemoveUnitFromBasket(unit);
						});
					}
				}
				// The scale is reset to 1 after instantiation under the layout parent.
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}

	/// <summary>
	/// Making a unit core costs 100. Mines, missiles and immobile units are refused. It needs
	/// selectedUnit and _selectedStoreSlot to be set, which holds because Update only shows this
	/// button while a unit is selected.
	/// </summary>
	public void SetCoreUnit()
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Option select store"));
		if (this.selectedUnit.IsMine || this.selectedUnit.IsMissile || this.selectedUnit.MaxMP == 0)
		{
			UIManager.ShowMessage(LocalizationManager.Translate("error-cannot be core unit"), 2f);
			return;
		}
		if (this.selectedUnit.IsCoreUnit)
		{
			this.selectedUnit.IsCoreUnit = false;
			this.selectedUnit.Cost -= 100;
			UIManager.ShowMessage(LocalizationManager.Translate("info-no longer core unit"), 2f);
		}
		else
		{
			this.selectedUnit.IsCoreUnit = true;
			this.selectedUnit.Cost += 100;
			UIManager.ShowMessage(LocalizationManager.Translate("info-now a core unit"), 2f);
		}
		if (this.upgradeMode)
		{
			this.upgradeIntoUnit.SetUpSlot(true);
		}
		this._selectedStoreSlot.RefreshValues();
		this.ShowSelectedUnitStats(this.selectedUnit);
		this.RefreshUpgradePrice();
	}

	/// <summary>
	/// The date uses the localized short form when a month is set, otherwise just the year.
	/// </summary>
	public void ShowSelectedUnitStats(Unit unit)
	{
		this.productionYear.text = LocalizationManager.Translate("txt-used from");
		if (unit.ProductionMonth != 0)
		{
			TextMeshProUGUI textMeshProUGUI = this.productionYear;
			string text = textMeshProUGUI.text;
			string text2 = StaticClass.GetLocalizedShortDate(new DateTime((int)unit.ProductionYear, (int)unit.ProductionMonth, 1));
			textMeshProUGUI.text = text + text2;
		}
		else
		{
			TextMeshProUGUI textMeshProUGUI2 = this.productionYear;
			textMeshProUGUI2.text += unit.ProductionYear.ToString();
		}
		this.armour.text = unit.Armour.ToString();
		this.softDamage.text = unit.SoftDamage.ToString();
		this.hardDamage.text = unit.HardDamage.ToString();
		this.airDamage.text = unit.AirDamage.ToString();
		this.ammo.text = unit.MaxAmmo.ToString();
		this.HP.text = unit.MaxHP.ToString();
		this.fuel.text = unit.MaxAutonomy.ToString();
		this.MP.text = unit.MaxMP.ToString();
		this.Range.text = unit.Range.ToString();
		this.Visibility.text = unit.Visibility.ToString();
		this.turnProduction.text = unit.TurnToProduce.ToString();
		// Upkeep is computed on a clone from StaticClass.CloneUnit rather than on the displayed
		// unit.
		this.upkeep.text = StaticClass.CloneUnit(unit, true).GetUpkeepCost(false).ToString();
		// In game the comparison column is blanked whenever new stats are shown.
		if (!MainMenu.isEditor)
		{
			this.HPcomparison.text = "";
			this.armourComparison.text = "";
			this.fuelComparison.text = "";
			this.ammoComparison.text = "";
			this.softDamageComparison.text = "";
			this.hardDamageComparison.text = "";
			this.airDamageComparison.text = "";
			this.rangeComparison.text = "";
			this.visibilityComparison.text = "";
			this.MPComparison.text = "";
			this.turnProductionComparison.text = "";
			this.upkeepComparison.text = "";
		}
	}

	/// <summary>
	/// Allows at most two loadouts. It returns false once exactly two are active. Callers only use
	/// it when adding a loadout, so the count cannot pass two through SetOptionUnit.
	/// </summary>
	private bool CheckAccessories(Unit unit)
	{
		int num = 0;
		if (unit.HasDropTank)
		{
			num++;
		}
		if (unit.HasTorpedo)
		{
			num++;
		}
		if (unit.HasABomb)
		{
			num++;
		}
		if (unit.HasRockets)
		{
			num++;
		}
		if (unit.HasBombs)
		{
			num++;
		}
		if (num == 2)
		{
			UIManager.ShowMessage(LocalizationManager.Translate("error-planes two options max"), 2f);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Making the slot the EventSystem selection keeps it highlighted. The stats, the upgrade
	/// from/into slots, the button label and the price then follow the new selection.
	/// </summary>
	private void SelectUnit(Unit p_unit, UnitStoreSlotGO p_unitStoreSlotGO)
	{
		this.selectedUnit = p_unit;
		this._selectedStoreSlot = p_unitStoreSlotGO;
		EventSystem.current.SetSelectedGameObject(this._selectedStoreSlot.gameObject);
		this.ShowSelectedUnitStats(this.selectedUnit);
		this.RefreshUpgradeFromIntoUI();
		this.RefreshBuyButtonText();
		this.RefreshUpgradePrice();
	}

	/// <summary>
	/// The total label is cleared and the basket replaced by a new empty list.
	/// </summary>
	public void EmptyBasket()
	{
		this.basketTotalPrice_Text.text = "";
		this.basketList = new List<Unit>();
		this.EmptyBasketSlots();
	}

	public void EmptyAllUnitSlots()
	{
		foreach (UnitStoreSlotGO unitStoreSlotGO in this._unitStoreSlotGOs)
		{
			unitStoreSlotGO.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Enumerating a Transform yields its direct children. Object.Destroy is deferred to the end of
	/// the frame, so destroying during the loop does not disturb the enumeration.
	/// </summary>
	public void EmptyBasketSlots()
	{
		foreach (object obj in this.parentForBasket_Transform)
		{
			Transform transform = (Transform)obj;
			if (transform != this.parentForBasket_Transform)
			{
				Object.Destroy(transform.gameObject);
			}
		}
	}

	/// <summary>
	/// Reprices an existing unit from its current options: the same surcharges SetOptionUnit adds,
	/// then the policy modifiers, each taken from num rather than compounded. Example: base 500
	/// motorized gives 600, and Army_training then adds 60 for 660. Veterancy is charged only
	/// outside upgrade mode. No lend-lease or progressive cost applies.
	/// </summary>
	private void RefreshUnitCost(Unit p_unit)
	{
		p_unit.CalculateAndSetUnitPrice();
		if (p_unit.IsPoliticalUnit)
		{
			p_unit.Cost += 200;
		}
		if (p_unit.IsMountaineer)
		{
			p_unit.Cost += 50;
		}
		if (p_unit.IsWinterSpecialized && Turns.currPlayer.Country != "Soviet Union" && Turns.currPlayer.Country != "Finland")
		{
			p_unit.Cost += 50;
		}
		if (p_unit.HasBombs)
		{
			p_unit.Cost += 50;
		}
		if (p_unit.HasTorpedo)
		{
			p_unit.Cost += 50;
		}
		if (p_unit.HasRockets)
		{
			p_unit.Cost += 50;
		}
		if (p_unit.HasDropTank)
		{
			p_unit.Cost += 50;
		}
		if (p_unit.HasABomb)
		{
			p_unit.Cost += 5000;
		}
		if (p_unit.IsHorsed)
		{
			p_unit.Cost += 50;
		}
		if (p_unit.IsMotorized)
		{
			p_unit.Cost += 100;
		}
		if (p_unit.IsMechanized)
		{
			p_unit.Cost += 200;
		}
		if (p_unit.IsEliteUnit && !this.upgradeMode)
		{
			p_unit.Cost += p_unit.GetVeterancyOptionCost();
		}
		int num = p_unit.Cost;
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_skirts) && p_unit.Type == "Tank")
		{
			p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Construction_engineering) && p_unit.FilterType == "FilterBuilding")
		{
			p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Army_training))
		{
			p_unit.Cost += (int)Math.Round(num * 0.1f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Camouflage) && p_unit.Type != "Boat" && p_unit.Type != "Plane" && p_unit.FilterType != "FilterBuilding")
		{
			p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Winter_trained) && p_unit.Type != "Boat" && p_unit.Type != "Plane" && p_unit.FilterType != "FilterBuilding" && !p_unit.IsCommander)
		{
			p_unit.Cost += (int)Math.Round(num * 0.05f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Infantry_focus) && p_unit.FilterType == "FilterInfantry")
		{
			p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Armoured_focus) && p_unit.Type == "Tank")
		{
			p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Air_focus) && p_unit.Type == "Plane")
		{
			p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Guns_focus) && (p_unit.Type == "Artillery" || p_unit.Type == "AA"))
		{
			p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
		}
		if (Turns.currPlayer.HasActivePolicy(Policies.Type.Naval_focus) && p_unit.Type == "Boat")
		{
			p_unit.Cost -= (int)Math.Round(num * 0.25f, MidpointRounding.ToEven);
		}
	}

	/// <summary>
	/// Unlocks Steam achievements for features of a bought unit. It is skipped in the editor.
	/// </summary>
	private void CheckAchievements(Unit unit)
	{
		if (MainMenu.isEditor)
		{
			return;
		}
		if (unit.Name == "Volkssturm")
		{
			SteamManager.UnlockAchievement("Desperate war");
		}
		if (unit.IsHorsed)
		{
			SteamManager.UnlockAchievement("HorseIt");
		}
		if (unit.IsMotorized)
		{
			SteamManager.UnlockAchievement("MotorizeIt");
		}
		if (unit.IsMechanized)
		{
			SteamManager.UnlockAchievement("MechanizeIt");
		}
		if (unit.HasDropTank)
		{
			SteamManager.UnlockAchievement("DropTank");
		}
		if (unit.HasRockets)
		{
			SteamManager.UnlockAchievement("Rockets");
		}
		if (unit.HasTorpedo)
		{
			SteamManager.UnlockAchievement("Torpedo");
		}
		if (unit.HasFlamethrower)
		{
			SteamManager.UnlockAchievement("Flamethrower");
		}
		if (unit.Name == "V1")
		{
			SteamManager.UnlockAchievement("V1");
		}
		// Counts the player's radar units while the bought unit's FilterType is "FilterBuilding".
		// The achievement unlocks once ten are counted and the method returns.
		int num = 0;
		foreach (Unit unit2 in Turns.currPlayer.ListOfUnits)
		{
			if (unit2.IsRADAR && unit.FilterType == "FilterBuilding")
			{
				num++;
				if (num >= 10)
				{
					SteamManager.UnlockAchievement("Sauron's eye");
					return;
				}
			}
		}
	}

	/// <summary>
	/// Set in Awake to the panel most recently awakened.
	/// </summary>
	public static StoreGO instance;

	/// <summary>
	/// True when an existing unit is being upgraded. It changes the filtering, pricing, the
	/// buy-button action and the layout, and OnDisable resets it.
	/// </summary>
	public bool upgradeMode;

	/// <summary>
	/// The store copy last clicked. It is cleared on opening, on filter change and after adding to
	/// the basket.
	/// </summary>
	public Unit selectedUnit;

	[Header("Prefabs")]
	public UnitStoreSlotGO unitSlotPrefab;

	public GameObject basketSlotPrefab;

	public GameObject basketSlotCorePrefab;

	public GameObject turnToProduceBox;

	public GameObject upkeepBox;

	public TextMeshProUGUI HQPoints_text;

	public TextMeshProUGUI productionYear;

	public TextMeshProUGUI HP;

	public TextMeshProUGUI HPcomparison;

	public TextMeshProUGUI armour;

	public TextMeshProUGUI armourComparison;

	public TextMeshProUGUI softDamage;

	public TextMeshProUGUI softDamageComparison;

	public TextMeshProUGUI hardDamage;

	public TextMeshProUGUI hardDamageComparison;

	public TextMeshProUGUI airDamage;

	public TextMeshProUGUI airDamageComparison;

	public TextMeshProUGUI fuel;

	public TextMeshProUGUI fuelComparison;

	public TextMeshProUGUI ammo;

	public TextMeshProUGUI ammoComparison;

	public TextMeshProUGUI MP;

	public TextMeshProUGUI MPComparison;

	public TextMeshProUGUI Range;

	public TextMeshProUGUI rangeComparison;

	public TextMeshProUGUI Visibility;

	public TextMeshProUGUI visibilityComparison;

	public TextMeshProUGUI turnProduction;

	public TextMeshProUGUI turnProductionComparison;

	public TextMeshProUGUI upkeep;

	public TextMeshProUGUI upkeepComparison;

	public Transform parentForBasket_Transform;

	/// <summary>
	/// Units waiting for BuyAll. These exact objects are handed to the player on purchase.
	/// </summary>
	public List<Unit> basketList;

	public TextMeshProUGUI basketTotalPrice_Text;

	public Transform parentForUnitsSlot_Transform;

	/// <summary>
	/// Matched against Unit.FilterType and searched for in tab and header GameObject names.
	/// </summary>
	public string filterType;

	public TMP_Dropdown filterCountry_Dropdown;

	public Sprite unselectedHorse_Sprite;

	public Sprite selectedHorse_Sprite;

	public Sprite unselectedMotorized_Sprite;

	public Sprite selectedMotorized_Sprite;

	public Sprite unselectedMechanized_Sprite;

	public Sprite selectedMechanized_Sprite;

	public Sprite unselectedElite_Sprite;

	public Sprite selectedElite_Sprite;

	public Sprite unselectedDropTank_Sprite;

	public Sprite selectedDropTank_Sprite;

	public Sprite unselectedBomb_Sprite;

	public Sprite selectedBomb_Sprite;

	public Sprite unselectedRocket_Sprite;

	public Sprite selectedRocket_Sprite;

	public Sprite unselectedTorpedo_Sprite;

	public Sprite selectedTorpedo_Sprite;

	public Sprite unselectedMountaineer_Sprite;

	public Sprite selectedMountaineer_Sprite;

	public Sprite unselectedWinterSpecialized_Sprite;

	public Sprite selectedWinterSpecialized_Sprite;

	public Sprite unselectedABomb_Sprite;

	public Sprite selectedABomb_Sprite;

	public Sprite unselectedSS_Sprite;

	public Sprite selectedSS_Sprite;

	public Sprite unselectedCensoredSS_Sprite;

	public Sprite selectedCensoredSS_Sprite;

	public Sprite unselectedGuards_Sprite;

	public Sprite selectedGuards_Sprite;

	public GameObject coreUnit_Button;

	/// <summary>
	/// Priced copies currently bound to the store slots, sorted by commander flag then cost.
	/// </summary>
	public List<Unit> unitsToBuy;

	private List<Unit> _allUnits;

	/// <summary>
	/// Catalogue entries that passed filtering, before copying.
	/// </summary>
	private List<Unit> _unitsWeAreAllowedToBuy;

	/// <summary>
	/// Reusable slot widgets. Index j shows unitsToBuy[j]. The pool only grows.
	/// </summary>
	private List<UnitStoreSlotGO> _unitStoreSlotGOs;

	[Header("Upgrade")]
	public List<GameObject> selectedCategories;

	/// <summary>
	/// Each image's name must contain its category's filter string. SetupUnitsHeader also loads
	/// sprites by these names.
	/// </summary>
	public List<Image> categoriesImages;

	public UnitStoreSlotGO upgradeFromUnit;

	public UnitStoreSlotGO upgradeIntoUnit;

	public Button buy_button;

	public TextMeshProUGUI buy_text;

	/// <summary>
	/// Country whose units the store lists. It is set to index 0 on opening and changed through the
	/// dropdown.
	/// </summary>
	[Header("DEBUG / INFOS")]
	[SerializeField]
	private string _activeCountryDropdownValue;

	/// <summary>
	/// Parallel to the dropdown options. Index 0 is the current player's country.
	/// </summary>
	[SerializeField]
	private List<string> _availableCountries;

	/// <summary>
	/// Slot of the current selection. SetCoreUnit refreshes it.
	/// </summary>
	[SerializeField]
	private UnitStoreSlotGO _selectedStoreSlot;

	/// <summary>
	/// Unit being upgraded. It is null outside upgrade mode.
	/// </summary>
	private Unit _unitToUpgrade;

	/// <summary>
	/// Editor event target that receives the next unit added to the basket.
	/// </summary>
	private EventActionSlotGO _eventActionSlotGO;

	/// <summary>
	/// Production turns the upgraded unit had when the store opened. It is zero outside upgrade
	/// mode.
	/// </summary>
	private byte _productionTimeOnStoreOpening;
}
