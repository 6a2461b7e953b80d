/*
 * Handles a unit GameObject's direct player actions: swapping places with another unit, selecting
 * it, showing its stats, diving or surfacing a submarine, and resupplying an adjacent ally.
 * SwapUnits charges both units' movement and autonomy, exchanges their tiles and entrenchment, and
 * sends RPCs so other clients mirror the result. SelectUnit sets the shared static
 * MapGO.selectedUnitGO and, for human-owned units, drives the paths, stats panel and selection
 * icon. SwapUnits and DiveUndiveSubmarine call SelectUnit to refresh the UI after they change
 * state. Sounds play locally only when a relevant tile is outside fog of war, and a separate RPC
 * asks other clients to play them.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public partial class UnitGO : MonoBehaviour
{
    public void SwapUnits(UnitGO p_swapWithUnitGO) // Unit to be swaped with
    {
        // The sound comes from the partner unit. The flags are tested in order and the first match
        // wins, so a unit that is both a train and motorized plays "Train".
        string movementSound = p_swapWithUnitGO.unit.MovementSound;
        if (p_swapWithUnitGO.unit.IsTrain)
        {
            movementSound = "Train";
        }
        else if (p_swapWithUnitGO.unit.IsDropable)
        {
            movementSound = "Heavy plane";
        }
        else if (p_swapWithUnitGO.unit.IsOnBoat)
        {
            movementSound = "Small boat";
        }
        else if (p_swapWithUnitGO.unit.IsHorsed)
        {
            movementSound = "Horse";
        }
        else if (p_swapWithUnitGO.unit.IsMotorized)
        {
            movementSound = "Motorized";
        }
        else if (p_swapWithUnitGO.unit.IsMechanized)
        {
            movementSound = "Mechanized";
        }

        // The local sound plays if either of the two tiles is visible. The RPC on the next line is
        // sent in every case, with this unit's tile position.
        if (!p_swapWithUnitGO.tileGO.isInFogOfWar || !tileGO.isInFogOfWar)
        {
            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetMovementSound(movementSound));
        }
        Turns.instance.Execute_RPC("RPC_PlaySound", "O", tileGO.tile.PosX, tileGO.tile.PosY, movementSound, "Movement");

        /**Modify the packed unit and update in GO**/
        if (p_swapWithUnitGO.unit.Type == "Plane" || p_swapWithUnitGO.unit.IsDropable || p_swapWithUnitGO.unit.IsOnBoat || p_swapWithUnitGO.unit.Type == "Boat")
        {
            // Planes, drop-capable units, boat-borne units and boats pay a flat 1 each. The others
            // pay the MP cost of the tile they enter, read before the tiles are exchanged. The
            // partner pays for this unit's tile and this unit pays for the partner's tile.
            p_swapWithUnitGO.unit.CurrAutonomy -= 1;
            p_swapWithUnitGO.unit.CurrMP -= 1;

            unit.CurrAutonomy -= 1;
            unit.CurrMP -= 1;
        }
        else
        {
            p_swapWithUnitGO.unit.CurrAutonomy -= tileGO.tile.MPCost;
            p_swapWithUnitGO.unit.CurrMP -= tileGO.tile.MPCost;

            unit.CurrAutonomy -= p_swapWithUnitGO.tileGO.tile.MPCost;
            unit.CurrMP -= p_swapWithUnitGO.tileGO.tile.MPCost;
        }
        // Each unit takes the entrenchment level of the unit whose tile it moves onto, so the
        // level stays with the tile position.
        byte p_swapWithUnitGO_EntrenchmentLevel = unit.EntrenchmentLevel;
        unit.EntrenchmentLevel = p_swapWithUnitGO.unit.EntrenchmentLevel;
        p_swapWithUnitGO.unit.EntrenchmentLevel = p_swapWithUnitGO_EntrenchmentLevel;

        // Make sure we don't put negative stats if we swap units with movement costs > 1 each
        if (p_swapWithUnitGO.unit.CurrAutonomy < 0 || p_swapWithUnitGO.unit.CurrAutonomy > p_swapWithUnitGO.unit.MaxAutonomy)
        {
            // Out-of-range values reset to 0 instead of clamping. For example, CurrMP 1 minus a
            // tile cost of 3 gives -2, which becomes 0.
            p_swapWithUnitGO.unit.CurrAutonomy = 0;
        }
        if (p_swapWithUnitGO.unit.CurrMP < 0 || p_swapWithUnitGO.unit.CurrMP > p_swapWithUnitGO.unit.MaxMP)
        {
            p_swapWithUnitGO.unit.CurrMP = 0;
        }
        if (unit.CurrAutonomy < 0 || unit.CurrAutonomy > unit.MaxAutonomy)
        {
            unit.CurrAutonomy = 0;
        }
        if (unit.CurrMP < 0 || unit.CurrMP > unit.MaxMP)
        {
            unit.CurrMP = 0;
        }
        /**End of modify the unit**/

        Turns.instance.Execute_RPC("RPC_SwapUnits", "O", p_swapWithUnitGO.unit.ID, p_swapWithUnitGO.unit.OwnerName, p_swapWithUnitGO.tileGO.tile.PosX, p_swapWithUnitGO.tileGO.tile.PosY,
            unit.ID, unit.OwnerName, tileGO.tile.PosX, tileGO.tile.PosY);

        // The partner's tile is saved first because p_swapWithUnitGO.tileGO is overwritten two
        // lines later. AssignUnitToTile runs before each tileGO field is updated. The position
        // updates keep each object's own z.
        TileGO tileGO_backup = p_swapWithUnitGO.tileGO;
        p_swapWithUnitGO.AssignUnitToTile(tileGO);
        p_swapWithUnitGO.tileGO = tileGO;
        AssignUnitToTile(tileGO_backup);
        tileGO = tileGO_backup;
        p_swapWithUnitGO.transform.position = new Vector3(p_swapWithUnitGO.tileGO.transform.position.x, p_swapWithUnitGO.tileGO.transform.position.y, p_swapWithUnitGO.transform.position.z);
        transform.position = new Vector3(tileGO.transform.position.x, tileGO.transform.position.y, transform.position.z);

        // Make sure we don't swap units to be able to move them again and so that the icon also disappears
        p_swapWithUnitGO.unit.HasMoved = true;
        // Both units lose defensive and asleep states and are marked as moved, so the swap cannot
        // be repeated to gain extra movement.
        p_swapWithUnitGO.unit.IsDefensive = false;
        p_swapWithUnitGO.unit.NumberOfTimesTheUnitMoved++; // This will help with the movement path when undoing multiple moves
        unit.HasMoved = true;
        unit.IsDefensive = false;
        unit.NumberOfTimesTheUnitMoved++;
        p_swapWithUnitGO.unit.AsleepState = AsleepStates.NONE;
        unit.AsleepState = AsleepStates.NONE;

        // Selection moves to the partner. SelectUnit can return early, for example when paused or
        // when the partner belongs to another realtime player, and then the selection stays
        // unchanged.
        p_swapWithUnitGO.SelectUnit(false);

        SteamManager.UnlockAchievement("Unit swap");
        // Undo is disabled on both units, and each spends one action point.
        p_swapWithUnitGO.canUndo = false; // we don't want the unit to also be undone when we do the undo move manouver
        p_swapWithUnitGO.unit.AddRemoveActionPoints(-1);
        p_swapWithUnitGO.unit.IsDefensive = false;
        unit.AddRemoveActionPoints(-1);
        canUndo = false;
        unit.IsDefensive = false;

        // Both units are synced last, so remote copies receive the final stats after the action
        // points are deducted.
        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", unit, false);
        Turns.instance.Execute_RPC("RPC_SyncUnit", "O", p_swapWithUnitGO.unit, false);
    }

    /// <summary>
    /// Clears all hover-driven UI and restores the default cursor when the pointer leaves the unit.
    /// </summary>
    private void OnMouseExit()
    {
        MapGO.instance.ClearCommanderTiles();

        UIManager.instance.HideTooltip();
        UIManager.instance.hoverUnitUI.Close();
        UIManager.instance.potentialDamagePanel.SetActive(false);

        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    public void SelectUnit(bool p_playAnimation)
    {
        // A time scale of 0 means the game is paused, and selection is ignored.
        if (Time.timeScale == 0)
        {
            return;
        }

        // Selection is refused when the reserve panel already holds a unit, when this unit is dead
        // or has no HP, or while the current selection is still moving.
        if (ReservePanelGO.selectedUnit != null || unit.IsDead || unit.CurrHP <= 0 || (MapGO.selectedUnitGO != null && MapGO.selectedUnitGO.isMoving))
        {
            return;
        }

        Player localPlayer;
        // In realtime multiplayer, only units whose owner nickname matches the local player can be
        // selected.
        if (StaticClass.IsRealtimeMultiplayer() && GameData.GetInstance().FindLocalPlayer(out localPlayer) && unit.OwnerPlayer.Nickname != localPlayer.Nickname)
        {
            return;
        }

        // The previous selection's fog-of-war reveal is removed before the selection switches.
        Destroy(UIManager.instance.unitMovePath); // destroy unit move floating arrows in any case
        if (MapGO.selectedUnitGO != null)
            MapGO.selectedUnitGO.RemoveFogOfWarAroundUnit();

        MapGO.ClearTargetedUnits();

        // The unit becomes selected before the computer-owner check. AI units are therefore
        // selected but get no order-of-battle focus, paths, stats or icon.
        MapGO.selectedUnitGO = this;

        UIManager.instance.hoverUnitUI.Close();

        if (unit.Type == "Plane")
        {
            UIManager.showAirUnit = true;
        }
        else
        {
            UIManager.showAirUnit = false;
        }

        UIManager.instance.ShowHideAirGroundUnit(false);

        if (unit.OwnerPlayer.IsComputer)
        {
            return;
        }

        OrderOfBattleGO.instance.ShowSelectedUnitInOOB();

        UIManager.instance.ShowWaypoints(unit);

        ShowPotentialPaths();
        ShowSelectedUnitStats();

        if (!unit.OwnerPlayer.IsComputer)
        {
            /**Create selectedUnitIcon under the unit**/
            MapGO.instance.selectedUnitIcon.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -6);

            // The high-contrast green is used in winter or when the setting is on. Otherwise the
            // icon is grey.
            if (PlayerSettings.GetInstance().MoreContrastSelectedUnit || tileGO.tile.Season == "Winter")
            {
                MapGO.instance.selectedUnitIcon.GetComponent<SpriteRenderer>().color = new Color(0.1367881f, 0.7075472f, 0.05673729f);
            }
            else
            {
                MapGO.instance.selectedUnitIcon.GetComponent<SpriteRenderer>().color = new Color(152f / 255, 154f / 255, 159f / 255);
            }

            MapGO.instance.selectedUnitIcon.SetActive(true);

            if (p_playAnimation)
            {
                // Pop effect: the icon starts at its large scale and shrinks to normal over 0.1s.
                // Earlier tweens are cancelled so that rapid reselection does not stack
                // animations, and alpha returns to 1.
                MapGO.instance.selectedUnitIcon.transform.localScale = MapGO.instance.selectedUnitIconOriginalScaleBIG;
                LeanTween.cancel(MapGO.instance.selectedUnitIcon);
                LeanTween.scale(MapGO.instance.selectedUnitIcon, MapGO.instance.selectedUnitIconOriginalScale, 0.1f).setEaseOutQuint();

                var currColor = MapGO.instance.selectedUnitIcon.GetComponent<SpriteRenderer>().color;
                currColor.a = 1f;
                LeanTween.color(MapGO.instance.selectedUnitIcon, currColor, 0.1f).setEaseInBack();
            }
            else
            {
                MapGO.instance.selectedUnitIcon.transform.localScale = MapGO.instance.selectedUnitIconOriginalScale;
            }
            /**End of the logic of the selectedUnitIcon under the unit**/
        }
    }

    public void ShowSelectedUnitStats()
    {
        // Stats are hidden for computer units and for owners who are not playing. In realtime
        // multiplayer, while a human is the current player, they are also hidden for units whose
        // owner nickname differs from the local username.
        if (unit.OwnerPlayer.IsComputer || !unit.OwnerPlayer.IsPlaying)
        {
            return;
        }
        // In order to hide unit stats when you don't own unit's country
        if (StaticClass.IsRealtimeMultiplayer() && !Turns.currPlayer.IsComputer && unit.OwnerPlayer.Nickname != PlayerSettings.GetInstance().Username)
        {
            return;
        }

        MapGO.instance.leftSideUI_Panel.SetActive(true);
        MapGO.instance.panelAllStatsSelectedUnit.SetActive(true);
        UIManager.instance.selectedUnitUI.Show(this);
        UIManager.instance.SelectedUnitExtraStatsUI.Show(this);
    }

    /// <summary>
    /// The local toggle, sound and reselection happen in every case. sendRPC only controls whether
    /// the sound and the state change are broadcast.
    /// </summary>
    public void DiveUndiveSubmarine(bool sendRPC)
    {
        if (!unit.IsSubmarine)
        {
            return;
        }

        if (unit.ActionPoints <= 0)
        {
            return;
        }

        // A surfaced submarine cannot dive at or below 15% HP. For example, 15 of 100 gives 0.15
        // and is blocked. It also cannot dive after 3 or more turns under water. Surfacing is
        // never blocked by these two checks.
        if (unit.CurrHP / (float)unit.MaxHP <= 0.15f && !unit.IsSubmerged)
        {
            return;
        }

        if (unit.NumberOfTurnsUnderWater >= 3 && !unit.IsSubmerged)
        {
            return;
        }

        string movementSound = "";

        // The sound is picked from the state before the toggle below.
        if (unit.IsSubmerged)
        {
            movementSound = "Dive";
        }
        else
        {
            movementSound = "Surface";
        }

        if (!tileGO.isInFogOfWar)
        {
            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetMovementSound(movementSound));
        }
        if (sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_PlaySound", "O", tileGO.tile.PosX, tileGO.tile.PosY, movementSound, "Movement");
        }
        unit.IsSubmerged = !unit.IsSubmerged;
        SelectUnit(false);

        if (sendRPC)
        {
            Turns.instance.Execute_RPC("RPC_EmbarkDisembark", "O", unit.ID, unit.OwnerName, "Submarine");
        }
    }

    /// <summary>
    /// Moves ammo and autonomy from this unit to an adjacent ally. This uses one action point and
    /// sets HasAttacked, which blocks any further resupply this turn through the first guard.
    /// </summary>
    public void ResupplyAlly(UnitGO p_unitToResupply)
    {
        // ************* PRE-REQUISITES TO RESUPPLY AN ALLY UNIT
        if (unit.HasAttacked || unit.ActionPoints <= 0)
        {
            return;
        }
        if (p_unitToResupply.unit.IsSubmerged)
        {
            return;
        }
        // Adjacency is checked through the target tile's neighbours list.
        if (!p_unitToResupply.tileGO.tile.neighbours.Contains(tileGO.tile))
        {
            return;
        }
        // Make sure that the attack animation is finished
        MainMenu.stopwatchAttackMovement.Restart();
        // ************* END OF PRE-REQUISITES TO RESUPPLY
        // VFX
        int ammoVFXvalue = 0;
        int autonomyVFXvalue = 0;

        // Disallow undo after this action
        canUndo = false;

        // Ammo moves one point at a time until the target is full or the supplier is empty. For
        // example, a target at 3/10 with a supplier at 4 ends at 7, the supplier at 0, and the
        // text shows "+4".
        while (p_unitToResupply.unit.CurrAmmo < p_unitToResupply.unit.MaxAmmo)
        {
            if (unit.CurrAmmo <= 0)
                break;

            ammoVFXvalue++;
            p_unitToResupply.unit.CurrAmmo++;
            unit.CurrAmmo--;
        }

        // Autonomy only moves while the supplier keeps more than its MaxMP, so it retains a
        // movement reserve. For example, supplier 12 with MaxMP 5 and a target at 2/10 moves 7
        // points: the supplier stops at 5 and the target reaches 9.
        while (p_unitToResupply.unit.CurrAutonomy != p_unitToResupply.unit.MaxAutonomy)
        {
            if (unit.CurrAutonomy <= unit.MaxMP)
                break;

            autonomyVFXvalue++;
            p_unitToResupply.unit.CurrAutonomy++;
            unit.CurrAutonomy--;
        }

        // VFX
        if (ammoVFXvalue > 0)
        {
            // Sound
            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Supply ammo"));

            // The floating text is parented to the target's tile, offset to the right, and
            // destroyed after 2 seconds. Fuel text sits 2 units higher so the two labels don't
            // overlap.
            GameObject ammoVFX = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/Ammo loss Text"), p_unitToResupply.tileGO.transform);
            ammoVFX.GetComponentInChildren<TextMeshPro>().text = "+" + ammoVFXvalue;
            ammoVFX.transform.position = new Vector3(p_unitToResupply.transform.position.x + 3, p_unitToResupply.transform.position.y, -5);
            GameObject.Destroy(ammoVFX, 2);
        }

        if (autonomyVFXvalue > 0)
        {
            // Sound
            SoundManager.instance.unit_Source.PlayOneShot(StaticClass.GetUISound("Supply fuel"));

            GameObject autonomyVFX = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/Fuel loss Text"), p_unitToResupply.tileGO.transform);
            autonomyVFX.GetComponentInChildren<TextMeshPro>().text = "+" + autonomyVFXvalue;
            autonomyVFX.transform.position = new Vector3(p_unitToResupply.transform.position.x + 3, p_unitToResupply.transform.position.y + 2, -5);
            GameObject.Destroy(autonomyVFX, 2);
        }

        unit.HasAttacked = true;
        unit.AddRemoveActionPoints(-1);
        // Refreshes the target's displayed info and clears the targeting highlights.
        p_unitToResupply.UpdateAllUnitsInfo();
        MapGO.ClearTargetedUnits();
    }
}
