/*
 * Handles clicks on one notification entry set up through Setup. A left click plays a sound, and
 * for a notification with a nonzero position it centres the camera there and, after a short wait,
 * fades a highlight ring in and out on that spot. Research notifications open the tech tree on the
 * researched filter, and alliance invitations ask for confirmation before ConfirmJoinFaction
 * switches the player's faction and rebuilds fog of war. A right click dismisses the entry through
 * DestroyNotification.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class NotificationButtonGO : MonoBehaviour, IPointerClickHandler
{
    [Header("Setup")]
    public GameObject highlightRingPrefab;
    public TextMeshProUGUI description_text;

    /// <summary>
    /// The live ring, if any; CR_HighlighTile spawns nothing while it exists, so repeated clicks
    /// don't stack rings.
    /// </summary>
    GameObject _ringInstance_object;
    Notification _notification;

    /// <summary>
    /// Must be called before any click, since the handlers read _notification without a null check.
    /// </summary>
    public void Setup(Notification p_notification)
    {
        _notification = p_notification;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A position of exactly (0,0) is treated as none, so such a notification never moves the
        // camera; the camera target uses z -80.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Play click sound
            SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

            // Check if notification has position
            if (_notification.PosX != 0 || _notification.PosY != 0)
            {
                // Center camera on notification position
                NotificationManager.instance.CenterCameraOnMap(new Vector3(_notification.PosX, _notification.PosY, -10 + -70));

                // Highlight tile
                StartCoroutine(CR_HighlighTile(_notification.PosX, _notification.PosY));
            }

            // Specific action
            if (_notification.Type == NotificationTypes.RESEARCH_COMPLETE)
            {
                // Place unit research notification filter
                UIManager.instance.techTree_panel.GetComponent<TechTreeGO>().ManageTechTreePanel();
                UIManager.instance.techTree_panel.GetComponent<TechTreeGO>().SelectFilter(_notification.UnitResearchedFilterType);
            }
            else if (_notification.Type == NotificationTypes.ALLIANCE_INVITATION && GameData.GetInstance().FindPlayerByName(_notification.SenderName, out Player senderPlayer))
            {
                // Prompted only when the sender is found; the localized faction name is appended
                // to the question.
                StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-confirmation join alliance") + StaticClass.GetLocalizedFaction(senderPlayer.Faction), ConfirmJoinFaction);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            DestroyNotification();
        }
    }

    void ConfirmJoinFaction()
    {
        // The sender is looked up again because it may be gone by the time the player confirms.
        if (!GameData.GetInstance().FindPlayerByName(_notification.SenderName, out Player senderPlayer))
        {
            return;
        }

        // Destroy takes effect at the end of the frame, so the rest of this method still runs.
        Destroy(gameObject);

        if (Turns.currPlayer.Faction == senderPlayer.Faction)
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-already in alliance"), 2);
            return;
        }

        Turns.currPlayer.ChangeFaction(senderPlayer.Faction, true, true);

        // Alert requester that it has been accepted
        Notification notif = new Notification(NotificationTypes.ALLIANCE_PROPOSITION_ACCEPTED, _notification.SenderName, 0, 0, Turns.currPlayer.Country + " accepted your alliance proposition.", true);
        // An acceptance notification is built with the sender's name and zero position, and its
        // SenderName is then set to the current player.
        notif.SenderName = Turns.currPlayer.Name;

        // Radar and sonar detections are emptied and fog rebuilt for the new faction: everything
        // is covered first, then cleared around victory points, units and borders, so later
        // clearing is not undone.
        MapGO.radarDetections = new HashSet<TileGO>();
        MapGO.sonarDetections = new HashSet<TileGO>();

        // Reset Fog of War
        MapGO.PlaceFogOfWarEverywhere();
        MapGO.RemoveFogOfWarAroundVictoryPoint();
        MapGO.RemoveFogOfWarAroundUnits();
        MapGO.RemoveBordersFOW();
    }

    /// <summary>
    /// Right-click dismissal; for an alliance invitation it builds a rejection notification the
    /// same way ConfirmJoinFaction builds the acceptance.
    /// </summary>
    public void DestroyNotification()
    {
        // Play cancel sound
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Option select store"));

        // Hide tooltip
        UIManager.instance.HideTooltip();

        // Alert alliance request
        if (_notification.Type == NotificationTypes.ALLIANCE_INVITATION)
        {
            Notification notif = new Notification(NotificationTypes.ALLIANCE_PROPOSITION_REJECTED, _notification.SenderName, 0, 0, Turns.currPlayer.Country + " rejected your alliance proposition.", true);
            notif.SenderName = Turns.currPlayer.Name;
        }

        // Destroy ring
        if (_ringInstance_object != null)
        {
            // The ring is removed here so it doesn't outlive the button, since its fade coroutine
            // runs on this object and stops with it.
            Destroy(_ringInstance_object); 
        }

        // Destroy button
        Destroy(gameObject);
    }

    IEnumerator CR_HighlighTile(float posX, float posY)
    {
        // Wait camera movement
        yield return new WaitForSeconds(0.3f);

        // Check if coroutine is still active
        if (_ringInstance_object != null)
        {
            // A ring that still exists means an earlier highlight is still running.
            yield break;
        }

        // Spawn ring at position
        _ringInstance_object = Instantiate(highlightRingPrefab);
        _ringInstance_object.transform.position = new Vector3(posX, posY, -0.48f);

        // Fade in and fade out
        StartCoroutine(CR_ChangeRingOpacity());
    }

    IEnumerator CR_ChangeRingOpacity()
    {
        // Check if object exist
        if (_ringInstance_object == null)
        {
            yield break;
        }

        // Set opacity at 0
        float t = 0;

        // Fade in
        while (t < 0.5f)
        {
            // t runs from 0 to 0.5 seconds, so normalisedTime goes from 0 to 1; e.g. t 0.25 gives
            // alpha 0.5.
            float normalisedTime = t / 0.5f;
            _ringInstance_object.GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), normalisedTime);
            yield return null;
            t += Time.deltaTime;
        }

        // Ensure that the alpha is set to 1 at the end
        _ringInstance_object.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);

        // Reset time
        t = 0;

        // Fade out
        while (t < 0.5f)
        {
            float normalisedTime = t / 0.5f;
            // Same timing in reverse, from fully opaque to transparent.
            _ringInstance_object.GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), normalisedTime);
            yield return null;
            t += Time.deltaTime;
        }

        // Ensure that the alpha is set to 0 at the end
        _ringInstance_object.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

        // Destroyed after the one-second fade, which leaves the field null so a later click can
        // spawn a new ring.
        Destroy(_ringInstance_object);
    }
}
