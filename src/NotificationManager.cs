/*
 * Builds notification entries for the on-screen list and moves the camera toward a map position.
 * Awake publishes the component through the static instance, and Start moves the notification
 * panel under its target parent. CreateNewUInotification instantiates the regular or important
 * prefab under parent and hides it unless the current human player owns it. It then calls Setup
 * and overwrites the description with a localized sentence chosen by notification type, filling in
 * the sender's country looked up by name, an amount, or a tile read from coordinates in the
 * description. CenterCameraOnMap starts a coroutine that interpolates the camera position over 0.3
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null until this component has awoken, and a second copy in a
    /// scene replaces the reference with itself.
    /// </summary>
    public static NotificationManager instance;

    [Header("Setup")]
    public Transform parent;
    [SerializeField] private Transform _notificationPanel;
    /// <summary>
    /// The notification panel is moved under this transform once, in Start, which runs after every
    /// Awake in the scene.
    /// </summary>
    [SerializeField] private Transform _targetParent;
    /// <summary>
    /// Used when the notification's IsImportant is false.
    /// </summary>
    [SerializeField] private NotificationButtonGO _regularNotification_prefab;
    /// <summary>
    /// Used when the notification's IsImportant is true.
    /// </summary>
    [SerializeField] private NotificationButtonGO _importantNotification_prefab;


    
    void Awake()
    {
        instance= this;

    }

    // Start is called before the first frame update
    void Start()
    {
        // SetParent keeps the world position by default, so the panel keeps its place on screen
        // while it changes parents.
        _notificationPanel.SetParent(_targetParent);
    }

    public void CenterCameraOnMap(Vector3 endPos)
    {
        // The start point is the main camera's position at the moment of the call. A second call
        // while a move is running starts another coroutine, and both then write the position each
        // frame.
        StartCoroutine(CR_LerpFromTo(Camera.main.transform.position, endPos, 0.3f));
    }

    IEnumerator CR_LerpFromTo(Vector3 pos1, Vector3 pos2, float duration)
    {
        // t advances by frame time, so the number of steps depends on frame rate. For example, at
        // 60 fps with duration 0.3, the fraction grows by about 0.056 per frame and the loop ends
        // before the fraction reaches 1.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            // Lerp moves all three components, z included, from pos1 toward pos2.
            CameraGO.instance.transform.position = Vector3.Lerp(pos1, pos2, t / duration);
            // Resumes on the next frame.
            yield return 0;
        }
        // After the loop the position lands exactly on pos2's x and y, with z fixed at -80, even
        // when the last frame's fraction fell short of 1.
        CameraGO.instance.transform.position = new Vector3(pos2.x, pos2.y, -80);
    }

    public void CreateNewUInotification(Notification p_notification)
    {
        NotificationButtonGO newUInotif;
        if (!p_notification.IsImportant)
        {
            newUInotif = GameObject.Instantiate(_regularNotification_prefab, parent);
        } else
        {
            newUInotif = GameObject.Instantiate(_importantNotification_prefab, parent);
        }

        // The entry is still built and filled in when hidden. It is shown only when the current
        // player is human and its Name matches the notification's OwnerName.
        if (Turns.currPlayer.IsComputer || p_notification.OwnerName != Turns.currPlayer.Name)
        {
            newUInotif.gameObject.SetActive(false);
        }
        

        // Any text that Setup writes into description_text is replaced by the type-specific text
        // set below.
        newUInotif.Setup(p_notification);

        // Forces the local scale to 1 whatever scale the prefab or parenting left.
        newUInotif.transform.localScale = Vector3.one;
        
        // The sender is found by name. The alliance, money, unit purchase, unit transfer, and VP
        // annexed, received and ownership-loss branches treat a null npl as a failed lookup and
        // show an ERROR text instead.
        GameData.GetInstance().FindPlayerByName(p_notification.SenderName, out Player npl);
        
        if (p_notification.Type == NotificationTypes.RESEARCH_COMPLETE)
        {
            // The translated prefix comes first and the raw Description follows it.
            newUInotif.description_text.text = LocalizationManager.Translate("notif-new tech") + p_notification.Description;
        }
        else if (p_notification.Type == NotificationTypes.REINFORCEMENTS_PLAYER)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-player got reinforcements");
        }
        else if (p_notification.Type == NotificationTypes.REINFORCEMENTS_ALLIES)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-allies got reinforcements");
        }
        else if (p_notification.Type == NotificationTypes.REINFORCEMENTS_ENEMIES)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-enemy got reinforcements");
        }
        else if (p_notification.Type == NotificationTypes.TERRITORY_GAIN)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-you gained territory");
        }
        else if (p_notification.Type == NotificationTypes.TERRITORY_LOSS)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-you lost territory");
        }
        else if (p_notification.Type == NotificationTypes.COUNTRY_CHANGED)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-your country changed") + StaticClass.GetLocalizedCountry(p_notification.Description);
        }
        else if (p_notification.Type == NotificationTypes.UNIT_REACHED_DESTINATION)
        {
            // The order is reversed here: Description comes first and the translated phrase
            // follows it, as in the other unit branches below.
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-reached destination");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_CANNOT_FIND_PATH)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-no path found");

        }
        else if (p_notification.Type == NotificationTypes.UNIT_AMBUSH)
        {
            newUInotif.description_text.text = LocalizationManager.Translate("notif-you ambushed") + p_notification.Description;
        }
        else if (p_notification.Type == NotificationTypes.UNIT_UNDER_ATTACK)
        {
            // Description must have two parts separated by ';'. For example, "A;B" shows A, the
            // translated phrase, then B. Without a ';' there is no index 1, and the access throws.
            string[] split_colon = p_notification.Description.Split(';');
            newUInotif.description_text.text = split_colon[0] + LocalizationManager.Translate("notif-was attacked") + split_colon[1];
        }
        else if (p_notification.Type == NotificationTypes.UNIT_KILLED)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-was killed");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_DESTROYED)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-was destroyed");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_SHOT_DOWN)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-was shot down");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_SUNK)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-was sunk");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_BLEW_UP)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-detonated");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_SURRENDERED)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-surrendered");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_LOW_HEALTH)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-low health");
        }
        else if (p_notification.Type == NotificationTypes.UNIT_NO_SUPPLIES)
        {
            newUInotif.description_text.text = p_notification.Description + LocalizationManager.Translate("notif-out of supplies");
        }
        else if (p_notification.Type == NotificationTypes.ALLIANCE_INVITATION)
        {
            if (npl != null)
            {
                // The sentence is the sender's localized country, then the phrase, then the
                // sender's localized faction.
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("notif-player invited you in his alliance") + StaticClass.GetLocalizedFaction(npl.Faction);
            } else
            {
                // Untranslated fallback used when the sender lookup gave null, like the other
                // ERROR texts below.
                newUInotif.description_text.text = "ERROR: ALLIANCE PROPOSITION.";
            }
        }
        else if (p_notification.Type == NotificationTypes.ALLIANCE_PROPOSITION_ACCEPTED)
        {
            if (npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("info-alliance proposition accepted");
            } else
            {
                newUInotif.description_text.text = "ERROR: ALLIANCE PROPOSITION ACCEPTED.";
            }
        }
        else if (p_notification.Type == NotificationTypes.ALLIANCE_PROPOSITION_REJECTED)
        {
            if (npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("info-alliance proposition rejected");
            } else
            {
                newUInotif.description_text.text = "ERROR: ALLIANCE PROPOSITION REJECTED.";
            }
        }
        else if (p_notification.Type == NotificationTypes.MONEY_TRANSFER_NEUTRALITY)
        {
            if (npl != null)
            {
                // Amount sits between the translated phrase and the translated funds label.
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("info-sent you money") + p_notification.Amount.ToString() + LocalizationManager.Translate("txt-funds");
            } else
            {
                newUInotif.description_text.text = "ERROR: NEUTRALITY MONEY TRANSFER.";
            }
            
        }
        else if (p_notification.Type == NotificationTypes.UNIT_PURCHASE)
        {
            if (npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("notif-bought from you") + p_notification.Description;
            }
            else
            {
                newUInotif.description_text.text = "ERROR: UNIT PURCHASE.";
            }
        }
        else if (p_notification.Type == NotificationTypes.MONEY_TRANSFER)
        {
            if (npl != null)
            {
                // Only this message inserts a literal space, between the first phrase and the
                // amount. The sender's country ends the sentence.
                newUInotif.description_text.text = LocalizationManager.Translate("notif-received funds 1") + " " + p_notification.Amount.ToString() + LocalizationManager.Translate("notif-received funds 2") + StaticClass.GetLocalizedCountry(npl.Country);
            }
            else
            {
                newUInotif.description_text.text = "ERROR: MONEY PURCHASE.";
            }
        }
        else if (p_notification.Type == NotificationTypes.UNIT_TRANSFER)
        {
            if (npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("notif-transferred you") + p_notification.Description;
            }
            else
            {
                newUInotif.description_text.text = "ERROR: UNIT TRANSFER.";
            }
        }
        else if (p_notification.Type == NotificationTypes.VP_ANNEXED)
        {
            // Description holds tile coordinates as "x:y". For example, "12:7" reads
            // TilesTable[12, 7]. int.Parse throws on a non-numeric part, and coordinates outside
            // the table throw on the index.
            string[] split_colon = p_notification.Description.Split(':');
            int ix = int.Parse(split_colon[0]);
            int iy = int.Parse(split_colon[1]);

            Tile r_tile = GameData.GetInstance().map.TilesTable[ix, iy];

            // A missing tile or sender gives the error text instead of the sentence.
            if (r_tile != null && npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("txt-tile annexed") + r_tile.GetLocalizedDisplayName();
            }
            else
            {
                newUInotif.description_text.text = "ERROR: VP ANNEXED.";
            }
        }
        else if (p_notification.Type == NotificationTypes.VP_RECEIVED)
        {
            // Same "x:y" coordinate parsing as the annexed case.
            string[] split_colon = p_notification.Description.Split(':');
            int ix = int.Parse(split_colon[0]);
            int iy = int.Parse(split_colon[1]);

            Tile r_tile = GameData.GetInstance().map.TilesTable[ix, iy];

            if (r_tile != null && npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("txt-tile transfer received") + r_tile.GetLocalizedDisplayName();
            }
            else
            {
                newUInotif.description_text.text = "ERROR: VP RECEIVED.";
            }
        }
        else if (p_notification.Type == NotificationTypes.VP_OWNERSHIP_LOSS)
        {
            // Same "x:y" coordinate parsing as the annexed case.
            string[] split_colon = p_notification.Description.Split(':');
            int ix = int.Parse(split_colon[0]);
            int iy = int.Parse(split_colon[1]);

            Tile r_tile = GameData.GetInstance().map.TilesTable[ix, iy];

            if (r_tile != null && npl != null)
            {
                newUInotif.description_text.text = StaticClass.GetLocalizedCountry(npl.Country) + LocalizationManager.Translate("txt-tile transfer lost ownership") + r_tile.GetLocalizedDisplayName();
            }
            else
            {
                newUInotif.description_text.text = "ERROR: VP OWNERSHIP LOSS.";
            }
        }
        else if (p_notification.Type == NotificationTypes.VP_LOST)
        {
            // Same "x:y" parsing, but this branch reads only the tile and never the sender.
            string[] split_colon = p_notification.Description.Split(':');
            int ix = int.Parse(split_colon[0]);
            int iy = int.Parse(split_colon[1]);

            Tile r_tile = GameData.GetInstance().map.TilesTable[ix, iy];
            
            // The place name falls back in order: the city name, then the convoy-route label, then
            // the tile name for City-type tiles, then the translated tile type.
            string VPplaceName = "";
            if(!string.IsNullOrEmpty(r_tile.CityName)) //conquered VP must have a cityName, except for airports
            {
                VPplaceName = r_tile.CityName;
            }else if(r_tile.isNavalConvoyRoute)
            {
                VPplaceName = LocalizationManager.Translate("Naval Convoy Route");
            } else if (r_tile.Type == "City") //airports
            {
                // Removing " destroyed" makes a name like "Airfield destroyed" translate through
                // the same key as "Airfield".
                VPplaceName = LocalizationManager.Translate(r_tile.Name.Replace(" destroyed", string.Empty));
            } else
            {
                VPplaceName = LocalizationManager.Translate(r_tile.Type);
            }

            newUInotif.description_text.text = VPplaceName + LocalizationManager.Translate("notif-lost vp");
        }
        else
        {
            // Any type not listed above shows the Description unchanged.
            newUInotif.description_text.text = p_notification.Description;
        }
    }
}
