/*
 * Shows a popup button beside the cursor when a player entry is clicked, labelled and wired to add
 * or remove that nickname as a friend depending on PlayerSettings' Friends list. Either action
 * updates that list and the chat client's friends, refreshes the connected users and hides the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ConnectedPlayerSlotGO : MonoBehaviour, IPointerClickHandler
{
	public Image status_image;

	public TextMeshProUGUI nickname_text;

	[HideInInspector]
	public GameObject addFriend_gameobject;

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clearing first keeps exactly one action on the button each time the popup is reopened.
		addFriend_gameobject.GetComponent<Button>().onClick.RemoveAllListeners();
		if (PlayerSettings.GetInstance().Friends.Contains(nickname_text.text))
		{
			addFriend_gameobject.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.Translate("btn-remove friend");
			addFriend_gameobject.GetComponent<Button>().onClick.AddListener(RemoveFriend);
		}
		else
		{
			addFriend_gameobject.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.Translate("btn-add friend");
			addFriend_gameobject.GetComponent<Button>().onClick.AddListener(AddFriend);
		}
		addFriend_gameobject.SetActive(value: true);
		// Offsets the popup to the right of the cursor by two thirds of its own width.
		addFriend_gameobject.transform.position = new Vector3(Input.mousePosition.x + addFriend_gameobject.GetComponent<RectTransform>().rect.width / 1.5f, Input.mousePosition.y);
	}

	private void LateUpdate()
	{
		// Hides the popup once the cursor moves more than 160 units from its position.
		if (addFriend_gameobject.activeSelf && Vector2.Distance(addFriend_gameobject.transform.position, Input.mousePosition) > 160f)
		{
			addFriend_gameobject.SetActive(value: false);
		}
	}

	public void AddFriend()
	{
		PlayerSettings.GetInstance().Friends.Add(nickname_text.text);

		MultiplayerChat.instance.chatClient.AddFriends(new string[1]
		{
			nickname_text.text
		});

		MultiplayerChat.instance.RefreshConnectedUsers();
		addFriend_gameobject.SetActive(value: false);
	}

	public void RemoveFriend()
	{
		PlayerSettings.GetInstance().Friends.Remove(nickname_text.text);

		MultiplayerChat.instance.chatClient.RemoveFriends(new string[1]
		{
			nickname_text.text
		});

		MultiplayerChat.instance.RefreshConnectedUsers();
		addFriend_gameobject.SetActive(value: false);
	}
}
