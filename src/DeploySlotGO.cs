/*
 * Fills a deployment slot's UI from its assigned unit: button colours, name and production-turn
 * text, sprites and trait badges. SetUpSlot must run after unit is set and after Awake has copied
 * the button's ColorBlock. It strips every listener from the slot, transfer, delete and upgrade
 * buttons, so any handlers must be added after it returns; transfer and upgrade buttons are hidden
 * in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DeploySlotGO : MonoBehaviour
{
	public Button slot_button;

	public Button transfer_button;

	public Button delete_button;

	public Button upgrade_button;

	public Image background_image;

	public Image representation_image;

	public Image productionTakesTime_image;

	public Image level_image;

	public Image veteran;

	public Image horse_image;

	public Image truck_image;

	public Image mechanize_image;

	public Image bomb_image;

	public Image rocket_image;

	public Image torpedo_image;

	public Image dropTank_image;

	public Image atomBomb_image;

	public Image mountaineer_image;

	public Image winter_image;

	public Image political_image;

	public Sprite SS_sprite;

	public Sprite guards_sprite;

	public Sprite censoredSS_sprite;

	public Image recon_image;

	public Image flamethrower_image;

	public Image seaplane_image;

	public Image navalAircraft_image;

	public TextMeshProUGUI unitName_text;

	public TextMeshProUGUI productionTime_text;

	public Unit unit;

	/// <summary>
	/// Copy of the slot button's colours taken in Awake; SetUpSlot overwrites the state colours and
	/// multiplier but keeps the other ColorBlock settings.
	/// </summary>
	private ColorBlock _colorBlock;

	private void Awake()
	{
		_colorBlock = slot_button.colors;
	}

	public void SetUpSlot()
	{
		base.name = unit.ID.ToString();
		slot_button.onClick.RemoveAllListeners();
		// Units with TileBuilding set never get a transfer button.
		transfer_button.gameObject.SetActive(!MainMenu.isEditor && !unit.TileBuilding);
		upgrade_button.gameObject.SetActive(!MainMenu.isEditor);
		
		transfer_button.onClick.RemoveAllListeners();
		delete_button.onClick.RemoveAllListeners();
		upgrade_button.onClick.RemoveAllListeners();
		
		// Core units rest yellow and others grey; highlighted, pressed and selected states are
		// yellow either way.
		if (unit.IsCoreUnit)
		{
			_colorBlock.normalColor = MainMenu.yellowColor;
		}
		else
		{
			_colorBlock.normalColor = MainMenu.greyColor;
		}
		_colorBlock.highlightedColor = MainMenu.yellowColor;
		_colorBlock.pressedColor = MainMenu.yellowColor;
		_colorBlock.selectedColor = MainMenu.yellowColor;
		_colorBlock.colorMultiplier = 1f;
		slot_button.colors = _colorBlock;
		
		// The political badge shows only for non-commander political units with more than 1 MP
		// that are neither boats nor non-paratrooper planes; even then only German and Soviet
		// units get a sprite, the German one switching to the censored version when
		// MainMenu.censoredGermany is set.
		if (!unit.IsPoliticalUnit || unit.IsCommander || unit.MaxMP <= 1 || (unit.Type == "Plane" && !unit.IsParatrooper) || unit.Type == "Boat")
		{
			political_image.gameObject.SetActive(value: false);
		}
		else
		{
			political_image.gameObject.SetActive(value: true);
			if (unit.Country == "Nazi Germany")
			{
				if (MainMenu.censoredGermany)
				{
					political_image.sprite = censoredSS_sprite;
				}
				else
				{
					political_image.sprite = SS_sprite;
				}
			}
			else if (unit.Country == "Soviet Union")
			{
				political_image.sprite = guards_sprite;
			}
			else
			{
				political_image.gameObject.SetActive(value: false);
			}
		}
		unitName_text.text = unit.GetUnitName();
		productionTime_text.text = unit.TurnToProduce.ToString();
		// The turn counter shows only when production takes time, the unit's count is nonzero and
		// the editor is not open.
		productionTakesTime_image.gameObject.SetActive(PlayerSettings.GetInstance().ProductionTakesTime && unit.TurnToProduce != 0 && !MainMenu.isEditor);
		if (productionTakesTime_image.gameObject.activeSelf)
		{
			// Counts above 9 get a smaller font, e.g. 12 turns at size 20 and 9 turns at size 32.
			if (unit.TurnToProduce > 9)
			{
				productionTime_text.fontSize = 20f;
			}
			else
			{
				productionTime_text.fontSize = 32f;
			}
		}
		representation_image.sprite = StaticClass.GetUnitSprite(unit);
		background_image.sprite = StaticClass.GetUnitBackground(unit, Turns.currPlayer.Country);
		veteran.gameObject.SetActive(value: false);
		winter_image.gameObject.SetActive(unit.IsWinterSpecialized);
		mountaineer_image.gameObject.SetActive(unit.IsMountaineer);
		mechanize_image.gameObject.SetActive(unit.IsMechanized);
		truck_image.gameObject.SetActive(unit.IsMotorized);
		horse_image.gameObject.SetActive(unit.IsHorsed);
		atomBomb_image.gameObject.SetActive(unit.HasABomb);
		dropTank_image.gameObject.SetActive(unit.HasDropTank);
		bomb_image.gameObject.SetActive(unit.HasBombs);
		rocket_image.gameObject.SetActive(unit.HasRockets);
		torpedo_image.gameObject.SetActive(unit.HasTorpedo);
		recon_image.gameObject.SetActive(unit.IsRecon);
		flamethrower_image.gameObject.SetActive(unit.HasFlamethrower);
		navalAircraft_image.gameObject.SetActive(unit.CanBeRefueledOnCarrier);
		seaplane_image.gameObject.SetActive(unit.IsCatapultPlane || unit.CanCatapultPlanes);
		// The rank badge appears from level 2; its sprite path ends in the level number, e.g.
		// UI/Ranks/Outline/3 for level 3, and it is assigned even while hidden.
		level_image.gameObject.SetActive(unit.Lvl > 1);
		level_image.sprite = Resources.Load<Sprite>("UI/Ranks/Outline/" + unit.Lvl);
	}
}
