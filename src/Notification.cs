/*
 * Records a game notification for a named player and, when constructed, adds itself to the map's
 * shared Notifications list in GameData unless a matching entry is already there. A match means
 * the same position, description, owner and creation turn; type and importance are not compared.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Notification
{

    // Constructor for notifications.
    public Notification(NotificationTypes p_notificationType, string p_targetPlayerName, float p_PosX = 0, float p_PosY = 0, string p_Description = "", Boolean p_isImportant = true)
    {
        Type = p_notificationType;
        HasBeenShown = false;
        IsImportant = p_isImportant;
        OwnerName = p_targetPlayerName;
        PosX = p_PosX;
        PosY = p_PosY;
        Description = p_Description;
        // The turn is stamped before the duplicate check because it is part of the comparison.
        TurnCreated = GameData.GetInstance().map.turnCount;
        foreach(Notification not in GameData.GetInstance().map.Notifications)
        {
            if (not.PosX == PosX && not.PosY == PosY && not.Description == Description && OwnerName == not.OwnerName && TurnCreated == not.TurnCreated)
            {
                // A duplicate is still a fully built object for the caller; it is just not added
                // to the list.
                return;
            }
        }
        GameData.GetInstance().map.Notifications.Add(this);
       
    }
    public int TurnCreated { get; set; }
    public NotificationTypes Type { get; set; }
    public string OwnerName { get; set; }
    public float Amount { get; set; }
    public string Description { get; set; }
    public string UnitResearchedFilterType { get; set; }
    public string SenderName { get; set; }
    public float PosX { get; set; }
    public float PosY { get; set; }
    public Boolean HasBeenShown { get; set; }
    public Boolean IsImportant { get; set; }

}
