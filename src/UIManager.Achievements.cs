/*
 * Drives the core-unit panel and the top-bar readouts for the player who holds the turn, and
 * handles the end-of-scenario and exit paths. ManageCoreUnitsPanel opens the panel by building
 * slot objects under coreUnitsParent and closes it by destroying them. Each slot's button calls
 * back into CenterCameraOnCoreUnit with its unit ID. The money, income and manpower refreshers all
 * read Turns.currPlayer, and in realtime multiplayer they hide values from a local user who is not
 * allied with that player. CheckAchievements unlocks achievements and may post a leaderboard
 * score, gated by IsLegitVictory, while GoToMainMenu and QuitGame close the Photon and chat
 * connections before leaving.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class UIManager : MonoBehaviour
{
	/// <summary>
	/// Toggles the core-unit panel for the player whose turn it is. Opening it builds fresh slots
	/// and closing it destroys them, so slots exist only while the panel is shown. The click sound
	/// plays before the computer check, so a press during an AI turn is heard but changes nothing.
	/// </summary>
	public void ManageCoreUnitsPanel()
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

		if (Turns.currPlayer.IsComputer)
			return;

		coreUnitsPanel.SetActive(!coreUnitsPanel.activeSelf);
		// activeSelf is read after SetActive, so it already reflects the new state.
		if (coreUnitsPanel.activeSelf)
			GenerateCoreUnitsSlots();
		else
			ClearAllCoreUnitsSlots();
	}

	/// <summary>
	/// Destroys every slot under coreUnitsParent. The true argument also returns inactive children,
	/// and the search includes coreUnitsParent itself, so the parent is skipped along with the
	/// header text object. Unity defers Destroy to the end of the frame, so removed slots still
	/// exist until then.
	/// </summary>
	void ClearAllCoreUnitsSlots()
	{
		foreach (Transform t in coreUnitsParent.GetComponentsInChildren<Transform>(true))
			if (t != coreUnitsParent && t.name != "Core units text")
				Destroy(t.gameObject);
	}

	/// <summary>
	/// Builds one clickable slot for each core unit of the current player. It clears old slots
	/// first, so calling it again while the panel is open does not duplicate entries.
	/// </summary>
	public void GenerateCoreUnitsSlots()
	{
		ClearAllCoreUnitsSlots();
		// Counts only the slots actually created and feeds the height check below. The reorder
		// below replaces the player's ListOfUnits with a new sorted list, so every other reader
		// sees the new order. Units are sorted by highest Cost first, then by lowest XP among
		// equal costs. For example, (300, XP 50), (300, XP 10), (200, XP 0) becomes (300, 10),
		// (300, 50), (200, 0).
		int nrOfCoreUnits = 0;

		// Order: First by cost, then by XP
		Turns.currPlayer.ListOfUnits = Turns.currPlayer.ListOfUnits.OrderByDescending(x => x.Cost).ThenBy(x => x.XP).ToList();

		// Each iteration has its own unit variable, so each button's listener captures the unit
		// its slot was built for.
		foreach (var unit in Turns.currPlayer.ListOfUnits)
		{
			// Non-core units and reserve units get no slot and do not count toward the panel
			// height.
			if (!unit.IsCoreUnit || unit.IsReserve)
				continue;

			nrOfCoreUnits++;

			GameObject coreUnitGO = Instantiate(coreUnitPrefab, coreUnitsParent);
			// The slot is named after the unit ID, and the same ID keys the click handler.
			coreUnitGO.name = unit.ID.ToString();

			coreUnitGO.transform.Find("Unit background").GetComponent<Image>().sprite = StaticClass.GetUnitBackground(unit, null);
			// The representation image is nested inside the background object, so it is found in
			// two steps.
			coreUnitGO.transform.Find("Unit background").transform.Find("Unit representation").GetComponent<Image>().sprite = StaticClass.GetUnitSprite(unit);

			// A null or empty custom name falls back to the unit's Name.
			if (unit.CustomName == null || unit.CustomName == "")
				coreUnitGO.transform.Find("Unit name").GetComponent<Text>().text = unit.Name;
			else
				coreUnitGO.transform.Find("Unit name").GetComponent<Text>().text = unit.CustomName;

			// At click center camera on clicked Core Unit
			coreUnitGO.GetComponent<Button>().onClick.AddListener(() => { CenterCameraOnCoreUnit(unit.ID); });

			// The panel may grow while the slots, plus one spare slot height, fit on screen. With
			// a slot height of 50 and a screen height of 1080, 20 slots give 1000 < 1030 and the
			// fitter stays on. At 21 slots, 1050 fails, so the fitter is disabled and the panel
			// stops resizing.
			if (coreUnitPrefab.GetComponent<RectTransform>().rect.height * nrOfCoreUnits < Screen.height - coreUnitPrefab.GetComponent<RectTransform>().rect.height)
			{
				coreUnitsPanel.GetComponent<ContentSizeFitter>().enabled = true;
				// The forced rebuild and canvas update apply the new size within this frame
				// instead of waiting for the next layout pass.
				LayoutRebuilder.ForceRebuildLayoutImmediate(coreUnitsParent.GetComponent<RectTransform>());
				Canvas.ForceUpdateCanvases();
			}
			else
				coreUnitsPanel.GetComponent<ContentSizeFitter>().enabled = false;

		}
	}

	/// <summary>
	/// Looks up a unit by ID in the current player's list and brings the camera to it. If no unit
	/// matches, for example because the turn passed to another player after the slot was built,
	/// only the click sound plays.
	/// </summary>
	void CenterCameraOnCoreUnit(int unit_ID)
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

		foreach (var unit in Turns.currPlayer.ListOfUnits)
		{
			if (unit.ID == unit_ID)
			{
				// The unit is selected before CenterCameraOnUnit is called, and that call takes no
				// unit argument. The break stops at the first ID match.
				unit.unitGO.SelectUnit(true);
				CenterCameraOnUnit();
				break;
			}
		}
	}

	// Updates money amount in topbar
	public void RefreshMoneyAmountUI()
	{
		#region Multiplayer

		if (StaticClass.IsRealtimeMultiplayer())
		{
			Player p;
			// The local user is found by Username among GameData's players. A user who is not
			// found, or who is not allied with the player holding the turn, sees ??? and the
			// core-unit text is hidden.
			if (GameData.GetInstance().FindPlayerByNickname(PlayerSettings.GetInstance().Username, out p) && p.isAlliedWithCurrentPlayer)
			{
				playerMoneyAmount_Text.text = Turns.currPlayer.MoneyAmount.ToString();
				coreUnit_Text.gameObject.SetActive(true);
			}
			else
			{
				playerMoneyAmount_Text.text = "???";
				coreUnit_Text.gameObject.SetActive(false);
			}

			// Returning here keeps the singleplayer visibility rule below from applying in
			// multiplayer.
			return;
		}// Multiplayer

		#endregion

		// The amount shows in AI-only games, when there is no human player, or when the current
		// player shares the human's faction and is either human or a computer outside Neutral. For
		// example, with a human on Axis, a computer Axis ally shows its money. With a human on
		// Neutral, a computer Neutral player shows ???.
		if (MapGO.IsAIOnly || Turns.humanPlayer == null || (Turns.currPlayer.Faction == Turns.humanPlayer.Faction && (!Turns.currPlayer.IsComputer || Turns.currPlayer.Faction != "Neutral")))
		{
			playerMoneyAmount_Text.text = Turns.currPlayer.MoneyAmount.ToString();
			coreUnit_Text.gameObject.SetActive(true);
		}
		else
		{
			playerMoneyAmount_Text.text = "???";
			// Unlike the multiplayer branch, this branch keeps the core-unit text active while the
			// amount is hidden.
			coreUnit_Text.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Recalculates the current player's income before showing it, so the text always reflects the
	/// latest state.
	/// </summary>
	public void RefreshIncomePerTurnUI()
	{
		Turns.currPlayer.CalculateTurnIncome();

		int curr = Turns.currPlayer.turnIncome;

		// Zero and positive values get an explicit plus sign, while negative values already carry
		// a minus from ToString. So 150 shows as (+150), 0 as (+0) and -40 as (-40).
		if (curr >= 0)
			playerIncomePerTurn_text.text = "(+" + curr.ToString() + ")";
		else if (curr < 0)
			playerIncomePerTurn_text.text = "(" + curr.ToString() + ")";
	}

	/// <summary>
	/// Shows the current player's available manpower using the same visibility rules as the money
	/// readout. It also unlocks the achievement keyed "Krieg ist verloren" when a human player's
	/// manpower reaches zero.
	/// </summary>
	public void RefreshManpower()
	{
		// In the editor, or with the Manpower setting off, the text is left unchanged.
		if (MainMenu.isEditor)
			return;

		if (!PlayerSettings.GetInstance().Manpower)
			return;

		int curr = Turns.currPlayer.GetAvailableManpower();

		#region Multiplayer

		if (StaticClass.IsRealtimeMultiplayer())
		{
			Player p;
			if (GameData.GetInstance().FindPlayerByNickname(PlayerSettings.GetInstance().Username, out p) && p.isAlliedWithCurrentPlayer)
			{
				manpower_Text.text = StaticClass.GetManpowerForUI(curr);

				// In multiplayer, the achievement also requires that the player holding the turn
				// is the local user, matched by Nickname against Username. Without that check, an
				// allied player's zero manpower would unlock it on this machine.
				if (curr == 0 && Turns.currPlayer.Nickname == PlayerSettings.GetInstance().Username && !Turns.currPlayer.IsComputer)
				{
					SteamManager.UnlockAchievement("Krieg ist verloren");
				}
			}
			else
			{
				manpower_Text.text = "???";
				return;
			}
		}
		#endregion
		else if (MapGO.IsAIOnly || Turns.humanPlayer == null || (Turns.currPlayer.Faction == Turns.humanPlayer.Faction && (!Turns.currPlayer.IsComputer || Turns.currPlayer.Faction != "Neutral")))
		{
			// In singleplayer, any human player whose manpower shows zero unlocks the achievement.
			manpower_Text.text = StaticClass.GetManpowerForUI(curr); 

			if(curr == 0 && !Turns.currPlayer.IsComputer)
			{
				SteamManager.UnlockAchievement("Krieg ist verloren");
			}
		}
		else
		{
			manpower_Text.text = "???";
		}
	}

	/// <summary>
	/// Runs the achievement and leaderboard checks, but only in Iron Man mode. In a campaign it
	/// awards rank achievements to every human player. Otherwise it maps the scenario name and the
	/// human player's side to one identifier, which serves as both the achievement key and the
	/// leaderboard name.
	/// </summary>
	void CheckAchievements()
    {
		// Check only for Iron Man mode
		List<InvalidIronManReasons> reasons;
		// The list of reasons is not used here. Any reason Iron Man mode is off skips all
		// achievements and leaderboard posting.
		if (!GameData.GetInstance().IsIronManModeON(out reasons))
			return;

		// Campaign rank achievement
		if (GameData.GetInstance().map.IsCampaign)
        {
			// Computer players are skipped, but every human player in the list is checked.
			foreach (var player in GameData.GetInstance().listOfPlayers)
			{
				if (player.IsComputer)
					continue;

				// The thresholds are cumulative, not exclusive. A player of Rank 12 unlocks
				// Commander 2, 5 and 10 in one pass.
				if (player.Rank >= 2)
					SteamManager.UnlockAchievement("Commander 2");
				if (player.Rank >= 5)
					SteamManager.UnlockAchievement("Commander 5");
				if (player.Rank >= 10)
					SteamManager.UnlockAchievement("Commander 10");
				if (player.Rank >= 15)
					SteamManager.UnlockAchievement("Commander 15");
				if (player.Rank >= 20)
					SteamManager.UnlockAchievement("Commander 20");
			}
        }
		else
        {
			// The identifier stays empty when no scenario or side matches, and an empty identifier
			// means no leaderboard post.
			string scenarioIdentifierForLeaderboard = string.Empty;

			// Tutorial Achievement
			if (GameData.GetInstance().map.ScenarioName.ToLower().Contains("tutorial"))
		    {
				// The tutorial is matched case-insensitively by substring and split by the human
				// player's Country rather than Faction. Any other country gets neither entry.
				if (Turns.humanPlayer.Country == "Nazi Germany")
				{
					SteamManager.UnlockAchievement("Tutorial Axis");
					scenarioIdentifierForLeaderboard = "Tutorial Axis";
				}
				else if (Turns.humanPlayer.Country == "Soviet Union")
				{
					SteamManager.UnlockAchievement("Tutorial Allies");
					scenarioIdentifierForLeaderboard = "Tutorial Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Spanish Civil War : 17th July 1936")
			{
				// For the scenarios matched by exact name, Axis gets the Axis entry, and Allies
				// and Communists share the Allies entry. Any other faction, such as Neutral, sets
				// nothing.
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Spanish Civil War Axis");
					scenarioIdentifierForLeaderboard = "Spanish Civil War Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Spanish Civil War Allies");
					scenarioIdentifierForLeaderboard = "Spanish Civil War Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Winter War : 30th November 1939")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Winter War Axis");
					scenarioIdentifierForLeaderboard = "Winter War Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Winter War Allies");
					scenarioIdentifierForLeaderboard = "Winter War Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Continuation War : 25th June 1941")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Continuation War 1941 Axis");
					scenarioIdentifierForLeaderboard = "Continuation War 1941 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Continuation War 1941 Allies");
					scenarioIdentifierForLeaderboard = "Continuation War 1941 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Continuation War : 10th June 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Continuation War 1944 Axis");
					scenarioIdentifierForLeaderboard = "Continuation War 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Continuation War 1944 Allies");
					scenarioIdentifierForLeaderboard = "Continuation War 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Fall Gelb : 10th May 1940")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("France 1940 Axis");
					scenarioIdentifierForLeaderboard = "France 1940 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("France 1940 Allies");
					scenarioIdentifierForLeaderboard = "France 1940 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Invasion of Greece : 6th April 1941")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					scenarioIdentifierForLeaderboard = "Greece 1941 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					scenarioIdentifierForLeaderboard = "Greece 1941 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Stalingrad 42")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Stalingrad 1942 Axis");
					scenarioIdentifierForLeaderboard = "Stalingrad 1942 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Stalingrad 1942 Allies");
					scenarioIdentifierForLeaderboard = "Stalingrad 1942 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Stalingrad 43")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Stalingrad 1943 Axis");
					scenarioIdentifierForLeaderboard = "Stalingrad 1943 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Stalingrad 1943 Allies");
					scenarioIdentifierForLeaderboard = "Stalingrad 1943 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Poland : 1st September 1939")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Poland 1939 Axis");
					scenarioIdentifierForLeaderboard = "Poland 1939 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Poland 1939 Allies");
					scenarioIdentifierForLeaderboard = "Poland 1939 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Poland : 12th January 1945")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Poland 1945 Axis");
					scenarioIdentifierForLeaderboard = "Poland 1945 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Poland 1945 Allies");
					scenarioIdentifierForLeaderboard = "Poland 1945 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Eastern Front : 22nd June 1941")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Eastern Front 1941 Axis");
					scenarioIdentifierForLeaderboard = "Eastern Front 1941 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Eastern Front 1941 Allies");
					scenarioIdentifierForLeaderboard = "Eastern Front 1941 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Eastern Front : 4th July 1943")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Eastern Front 1943 Axis");
					scenarioIdentifierForLeaderboard = "Eastern Front 1943 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Eastern Front 1943 Allies");
					scenarioIdentifierForLeaderboard = "Eastern Front 1943 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Eastern Front : 23rd June 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Eastern Front 1944 Axis");
					scenarioIdentifierForLeaderboard = "Eastern Front 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Eastern Front 1944 Allies");
					scenarioIdentifierForLeaderboard = "Eastern Front 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Final months of the Afrikakorps" && Turns.humanPlayer.Faction == "Allies")
			{
				// These scenarios put the faction in the branch condition and match only Allies
				// and Axis. A Communists player on them falls through the remaining name checks
				// and ends with no identifier.
				SteamManager.UnlockAchievement("Afrikakorps Allies");
				scenarioIdentifierForLeaderboard = "Afrikakorps Allies";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Final months of the Afrikakorps" && Turns.humanPlayer.Faction == "Axis")
			{
				SteamManager.UnlockAchievement("Afrikakorps Axis");
				scenarioIdentifierForLeaderboard = "Afrikakorps Axis";
			}
			else if (GameData.GetInstance().map.ScenarioName == "North Africa 1942" && Turns.humanPlayer.Faction == "Allies")
			{
				SteamManager.UnlockAchievement("North Africa 1942 Allies");
				scenarioIdentifierForLeaderboard = "North Africa 1942 Allies";
			}
			else if (GameData.GetInstance().map.ScenarioName == "North Africa 1942" && Turns.humanPlayer.Faction == "Axis")
			{
				SteamManager.UnlockAchievement("North Africa 1942 Axis");
				scenarioIdentifierForLeaderboard = "North Africa 1942 Axis";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : July 1937" && Turns.humanPlayer.Faction == "Axis")
			{
				SteamManager.UnlockAchievement("Pacific 1937 Axis");
				scenarioIdentifierForLeaderboard = "Pacific 1937 Axis";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : July 1937" && Turns.humanPlayer.Faction == "Allies")
			{
				SteamManager.UnlockAchievement("Pacific 1937 Allies");
				scenarioIdentifierForLeaderboard = "Pacific 1937 Allies";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : December 1941" && Turns.humanPlayer.Faction == "Axis")
			{
				SteamManager.UnlockAchievement("Pacific 1941 Axis");
				scenarioIdentifierForLeaderboard = "Pacific 1941 Axis";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : December 1941" && Turns.humanPlayer.Faction == "Allies")
			{
				SteamManager.UnlockAchievement("Pacific 1941 Allies");
				scenarioIdentifierForLeaderboard = "Pacific 1941 Allies";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : June 1942" && Turns.humanPlayer.Faction == "Axis")
			{
				SteamManager.UnlockAchievement("Pacific 1942 Axis");
				scenarioIdentifierForLeaderboard = "Pacific 1942 Axis";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : June 1942" && Turns.humanPlayer.Faction == "Allies")
			{
				SteamManager.UnlockAchievement("Pacific 1942 Allies");
				scenarioIdentifierForLeaderboard = "Pacific 1942 Allies";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : August 1945" && Turns.humanPlayer.Faction == "Axis")
			{
				SteamManager.UnlockAchievement("Pacific 1945 Axis");
				scenarioIdentifierForLeaderboard = "Pacific 1945 Axis";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Pacific theatre : August 1945" && Turns.humanPlayer.Faction == "Allies")
			{
				SteamManager.UnlockAchievement("Pacific 1945 Allies");
				scenarioIdentifierForLeaderboard = "Pacific 1945 Allies";
			}
			else if (GameData.GetInstance().map.ScenarioName == "Europe : 1st September 1939")
			{
				if(Turns.humanPlayer.Faction == "Axis")
                {
					SteamManager.UnlockAchievement("Europe 1939 Axis");
					scenarioIdentifierForLeaderboard = "Europe 1939 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
                {
					SteamManager.UnlockAchievement("Europe 1939 Allies");
					scenarioIdentifierForLeaderboard = "Europe 1939 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Europe : 22nd June 1941")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Europe 1941 Axis");
					scenarioIdentifierForLeaderboard = "Europe 1941 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Europe 1941 Allies");
					scenarioIdentifierForLeaderboard = "Europe 1941 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Europe : 8th November 1942")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Europe 1942 Axis");
					scenarioIdentifierForLeaderboard = "Europe 1942 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Europe 1942 Allies");
					scenarioIdentifierForLeaderboard = "Europe 1942 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Europe : 5th July 1943")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Europe 1943 Axis");
					scenarioIdentifierForLeaderboard = "Europe 1943 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Europe 1943 Allies");
					scenarioIdentifierForLeaderboard = "Europe 1943 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Europe : 6th June 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Europe 1944 Axis");
					scenarioIdentifierForLeaderboard = "Europe 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Europe 1944 Allies");
					scenarioIdentifierForLeaderboard = "Europe 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Europe : 1st March 1945")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Europe 1945 Axis");
					scenarioIdentifierForLeaderboard = "Europe 1945 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Europe 1945 Allies");
					scenarioIdentifierForLeaderboard = "Europe 1945 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Crimean campaign : 18th October 1941")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					scenarioIdentifierForLeaderboard = "Crimea 1941 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					scenarioIdentifierForLeaderboard = "Crimea 1941 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Crimean offensive : 8th April 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					scenarioIdentifierForLeaderboard = "Crimea 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					scenarioIdentifierForLeaderboard = "Crimea 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Operation Husky : 9th July 1943")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Italy 1943 Axis");
					scenarioIdentifierForLeaderboard = "Italy 1943 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Italy 1943 Allies");
					scenarioIdentifierForLeaderboard = "Italy 1943 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Operation Overlord : 6th June 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Overlord 1944 Axis");
					scenarioIdentifierForLeaderboard = "Overlord 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Overlord 1944 Allies");
					scenarioIdentifierForLeaderboard = "Overlord 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Battle of Anzio : 21st January 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Anzio 1944 Axis");
					scenarioIdentifierForLeaderboard = "Anzio 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Anzio 1944 Allies");
					scenarioIdentifierForLeaderboard = "Anzio 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Ardennes : 16th December 1944")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Bulge 1944 Axis");
					scenarioIdentifierForLeaderboard = "Bulge 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Bulge 1944 Allies");
					scenarioIdentifierForLeaderboard = "Bulge 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Battle of Courland '44")
			{
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Courland 1944 Axis");
					scenarioIdentifierForLeaderboard = "Courland 1944 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Courland 1944 Allies");
					scenarioIdentifierForLeaderboard = "Courland 1944 Allies";
				}
			}
			else if (GameData.GetInstance().map.ScenarioName == "Battle of Berlin : 16th April 1945" || GameData.GetInstance().map.ScenarioName == "Battle of Berlin : 11th April 1945")
			{
				// Both start dates of the Berlin scenario share one achievement and one
				// leaderboard.
				if (Turns.humanPlayer.Faction == "Axis")
				{
					SteamManager.UnlockAchievement("Berlin 1945 Axis");
					scenarioIdentifierForLeaderboard = "Berlin 1945 Axis";
				}
				else if (Turns.humanPlayer.Faction == "Allies" || Turns.humanPlayer.Faction == "Communists")
				{
					SteamManager.UnlockAchievement("Berlin 1945 Allies");
					scenarioIdentifierForLeaderboard = "Berlin 1945 Allies";
				}
			}

			if (!string.IsNullOrEmpty(scenarioIdentifierForLeaderboard))
			{
				// A score is posted only for a matched scenario that also passes IsLegitVictory.
				if (IsLegitVictory())
				{
					// A NumberOfTurnsToWin of 0 removes the turn limit. With a limit of 20, a win
					// on turn 18 posts a score and a win on turn 25 does not. The posted value is
					// the turn count.
					if (GameData.GetInstance().map.NumberOfTurnsToWin == 0 || GameData.GetInstance().map.turnCount <= GameData.GetInstance().map.NumberOfTurnsToWin)
					{
						SteamManager.instance.SetLeaderboard(GameData.GetInstance().map.turnCount, scenarioIdentifierForLeaderboard, LeaderboardActions.KEEP_BEST);
					}
				}
					
			}
		}
	}

	/// <summary>
	/// Rejects wins that are too quick or that come from a map with no real opposition. A game of
	/// five turns or fewer fails, as does a human player with nobody in PlayersAtWar. Otherwise the
	/// game must contain more than one non-Neutral faction.
	/// </summary>
	bool IsLegitVictory()
	{
		// Loop counter
		if (GameData.GetInstance().map.turnCount <= 5)
			return false;

		// Neutral Powers in Singleplayer
		if (Turns.humanPlayer != null && Turns.humanPlayer.PlayersAtWar.Count == 0)
			return false;

		// More than one faction on map
		List<string> factionsOnMap = new List<string>();
		// Collects distinct factions, ignoring Neutral. Players on Axis, Axis, Allies and Neutral
		// give two factions and pass, while Axis, Axis and Neutral give one and fail.
		foreach (Player p in GameData.GetInstance().listOfPlayers)
		{
			if (p.Faction == "Neutral")
				continue;

			if (!factionsOnMap.Contains(p.Faction))
				factionsOnMap.Add(p.Faction);
		}
		return factionsOnMap.Count() > 1;
	}

	/// <summary>
	/// Leaves the match and loads the main menu scene. The _quittingToMainMenu flag makes repeated
	/// clicks after the first one return at once, so the teardown and scene load run a single time.
	/// </summary>
	public void GoToMainMenu()
	{
		if (_quittingToMainMenu)
			return;

		_quittingToMainMenu = true;

		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
		// Sound settings are saved before the scene changes.
		SoundManager.instance.SavingSoundSettings();

		if (StaticClass.IsRealtimeMultiplayer())
		{
			PhotonNetwork.LeaveRoom(true);
			PhotonNetwork.Disconnect();
		}

		// timeScale is reset to 1 so the menu does not inherit a paused or sped-up game clock.
		Time.timeScale = 1;
		MultiplayerChat.instance.Disconnect();

		// Loading runs in a coroutine so that it happens over several frames.
		StartCoroutine(CR_QuitToMainMenu());
	}

	/// <summary>
	/// Loads the scene at build index 0 asynchronously and waits one frame at a time until it is
	/// done. It then waits for Resources.UnloadUnusedAssets, which frees assets nothing references
	/// any more.
	/// </summary>
	IEnumerator CR_QuitToMainMenu()
    {
		var loadMainMenu = SceneManager.LoadSceneAsync(0);

		while (!loadMainMenu.isDone)
			yield return null;

		yield return Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Closes the Photon room and chat the same way GoToMainMenu does, then exits the application.
	/// Unity ignores Application.Quit inside the editor. There is no repeat guard and no timeScale
	/// reset here.
	/// </summary>
	public void QuitGame()
	{
		SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

		if (StaticClass.IsRealtimeMultiplayer())
		{
			PhotonNetwork.LeaveRoom(true);
			PhotonNetwork.Disconnect();
		}

		MultiplayerChat.instance.Disconnect();

		Application.Quit();
	}
}
