/*
 * Runs the game's text chat over Photon Chat. It connects under a Steam, saved or random guest
 * name, subscribes to one channel, publishes JSON-encoded messages and shows received ones as
 * coloured UI text. Unity's lifecycle drives it: Awake stores the static instance, OnEnable
 * connects, Update pumps chatClient.Service and tracks typing, and OnDisable disconnects and
 * clears the view. Photon callbacks tie the rest together: reaching the front end subscribes to
 * the current channel, every subscription change rebuilds the connected-users list, and a
 * disconnect starts a coroutine that reconnects once per second. In realtime multiplayer the room
 * name replaces the selected channel.
 */
using Photon.Chat;
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Steamworks;

public class MultiplayerChat : MonoBehaviour, IChatClientListener
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened chat replaces any earlier one.
    /// </summary>
    public static MultiplayerChat instance;
    private readonly string appID = "YOUR_PHOTON_CHAT_APP_ID";
    /// <summary>
    /// Passed to Subscribe as the number of past messages to fetch, so joining a channel replays up
    /// to 50 earlier messages through OnGetMessages.
    /// </summary>
    private const int HISTORY_SIZE = 50;

    /// <summary>
    /// Recomputed every Update as whether the message input field is the selected UI object; it is
    /// static so other code can read it without a reference.
    /// </summary>
    public static bool isTyping = false;

    public ChatClient chatClient;

    [Header("Inputfield")]
    [SerializeField]
    private TMP_InputField message_inputfield;
    [SerializeField]
    private TMP_Dropdown channel_dropdown;

    [Header("Prefabs")]
    [SerializeField]
    private TextMeshProUGUI message_prefab;
    [SerializeField]
    private ConnectedPlayerSlotGO playerOnline_prefab;

    [Header("Transform")]
    [SerializeField]
    private Transform messages_parent;
    [SerializeField]
    private Transform connectedUsers_parent;

    [Header("Rect transform")]
    [SerializeField]
    private RectTransform message_rectTransform;

    [Header("Gameobjects")]
    public GameObject notification;
    public GameObject friendManagement_gameobject;

    [Header("Colors")]
    [SerializeField]
    private Color _mention_color;
    [SerializeField]
    private Color _admin_color;
    [SerializeField]
    private Color _localClient_color;
    [SerializeField]
    private Color _regular_color;

    /// <summary>
    /// Senders in this list get the admin text colour, a yellow notification and a yellow name, and
    /// they head the connected-users list.
    /// </summary>
    public static List<string> adminUsernames = new List<string>()
    {
        { "ExampleAdmin01" },
        { "ExampleAdmin02" },
        { "ExampleAdmin03" }
    };

    /// <summary>
    /// Checked against the local username before sending and against each incoming message's
    /// hardwareID before display.
    /// </summary>
    protected HashSet<string> _bannedPeople = new HashSet<string>()
    {
        { "15e2d0dcd6b1bb6a4d788a708ed0ed28" },
        { "3d0a3f794615182d1a5a8ca82647acee" },
        { "fd7466cd5d2f8e1e2481e6d52f143f9d" },
        { "04fa90f1608e39c27e37d66cbb533cc049dec089" },
        { "519576348893d23ea8eb504b518aa5f7" },
        { "26fcec20294cf01bc8fca3475d502ba7" },
        { "cfeca8d7c0fcac443bbb36b1d74df54d" },
        { "2ab4a9218b901d62f9d6288f03479047985fc778" },
        { "b51ab2ff4d2162470eeca496a612cdce" },
        { "741e6fa78907a3b3fdc061cd5797348e" },
    };

    private string _localPlayerUsername;
    /// <summary>
    /// Keeps Reconnect from starting a second coroutine; it is cleared when the coroutine ends or
    /// OnConnected fires.
    /// </summary>
    private bool _isReconnectCRRunning;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Selects the saved channel in the dropdown without firing its change event, so
        // ChooseChannel does not run at startup.
        channel_dropdown.SetValueWithoutNotify(StaticClass.GetIndexByName(channel_dropdown, PlayerSettings.GetInstance().ChatChannel));
    }

    private void OnEnable()
    {
        // Each enable builds a new ChatClient and connects again.
        ConnectChat();
        friendManagement_gameobject.SetActive(false);
    }

    private void OnDisable()
    {
        chatClient.Disconnect();
        ClearMessages();
        friendManagement_gameobject.SetActive(false);
        // Input holding only the escape character (char 27), or only whitespace, is emptied;
        // anything else stays for the next time the chat opens.
        if (message_inputfield.text == "" + (char)27)
        {
            message_inputfield.SetTextWithoutNotify("");
        }

        if (string.IsNullOrWhiteSpace(message_inputfield.text))
        {
            message_inputfield.SetTextWithoutNotify("");
        }
    }

    private void Update()
    {
        // Photon Chat delivers its callbacks only from Service, so without this call per frame no
        // connection, subscription or message event would arrive.
        chatClient.Service();

        isTyping = (EventSystem.current.currentSelectedGameObject == message_inputfield.gameObject);

        // GetKey fires on every frame the key is held, not only on the press.
        if (Input.GetKey(KeyCode.Escape))
        {
            friendManagement_gameobject.SetActive(false);
            if (message_inputfield.text == "" + (char)27)
            {
                message_inputfield.SetTextWithoutNotify("");
            }

            if (string.IsNullOrWhiteSpace(message_inputfield.text))
            {
                message_inputfield.SetTextWithoutNotify("");
            }
        }

        // The send and notification steps below run only while the input field has focus.
        if (!isTyping)
        {
            return;
        }

        // Return sends only in the main menu; elsewhere sending goes through the button.
        if (MainMenu.isMainMenu && Input.GetKeyDown(KeyCode.Return))
        {
            SendMessage_button();
        }

        // Starting to type counts as reading, so the unread indicator is hidden.
        if (notification.activeInHierarchy)
        {
            if (isTyping)
            {
                notification.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Initializes chat with settings.
    /// </summary>
    public void ConnectChat()
    {
        // Name selection: the Steam persona name if Steam is running, otherwise the saved
        // username, otherwise "Guest" plus a random number. Range(0, 9999) on ints excludes 9999,
        // giving names from "Guest0" to "Guest9998". Any exception, such as Steam not being
        // initialised, also falls back to a guest name.
        try
        {
            if (!SteamAPI.IsSteamRunning())
            {
                if (string.IsNullOrEmpty(PlayerSettings.GetInstance().Username))
                {
                    _localPlayerUsername = "Guest" + UnityEngine.Random.Range(0, 9999);
                }
                else
                {
                    _localPlayerUsername = PlayerSettings.GetInstance().Username;
                }
            }
            else
            {
                _localPlayerUsername = Steamworks.SteamFriends.GetPersonaName();
            }
        }
        catch
        {
            _localPlayerUsername = "Guest" + UnityEngine.Random.Range(0, 9999);
        }

        // A new client is built on each call with this component as its listener, and Update
        // services whichever client was built last.
        chatClient = new ChatClient(this);
        chatClient.ChatRegion = "EU";

        string version = "7.7.15a";

        // The chosen name becomes the Photon user ID, and the status is set to Online as part of
        // connecting.
        chatClient.ConnectAndSetStatus(appID, version, new AuthenticationValues(_localPlayerUsername), ChatUserStatus.Online);
    }

    /// <summary>
    /// Change chat channel.
    /// </summary>
    public void ChooseChannel(TMP_Dropdown p_TMP_Dropdown)
    {
        // The channel cannot change in realtime multiplayer or an online map game, because the
        // room fixes it there.
        if (StaticClass.IsRealtimeMultiplayer())
        {
            return;
        }
        if (GameData.GetInstance() != null && GameData.GetInstance().map != null)
        {
            if (GameData.GetInstance().map.IsOnlineGame)
            {
                return;
            }
        }

        // Order matters: the old channel name is read from settings to leave it before the setting
        // is overwritten with the new one and subscribed.
        ClearMessages();

        LeaveChannel(PlayerSettings.GetInstance().ChatChannel);

        // The visible option text is used directly as the Photon channel name.
        PlayerSettings.GetInstance().ChatChannel = p_TMP_Dropdown.options[p_TMP_Dropdown.value].text;

        SubscribeToChannel(PlayerSettings.GetInstance().ChatChannel);
    }

    private void ClearMessages()
    {
        // Clear existing messages
        Transform[] existingMessages = messages_parent.GetComponentsInChildren<Transform>(true);
        // Passing true to GetComponentsInChildren also returns inactive children, and the result
        // includes messages_parent itself, which is skipped.
        foreach (var message in existingMessages)
        {
            if (message == messages_parent) // Do not delete the parent itself
            {
                continue;
            }
            Destroy(message.gameObject);
        }
    }

    public void JoinChannel(string p_channel)
    {
        // With public chat muted, only the saved channel is refused; any other channel, such as a
        // room channel, is still joined.
        if (PlayerSettings.GetInstance().PublicChatOFF)
        {
            if (p_channel == PlayerSettings.GetInstance().ChatChannel)
            {
                return;
            }
        }
        SubscribeToChannel(p_channel);
    }

    public void LeaveChannel(string p_channel)
    {
        chatClient.Unsubscribe(new string[]
        {
            p_channel
        });
    }

    /// <summary>
    /// Send message.
    /// </summary>
    public void SendMessage_button()
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));

        // If Photon is connected but chat is not, a reconnect starts and the typed text stays in
        // the field to be sent later.
        if (PhotonNetwork.IsConnected)
        {
            if (chatClient.State == ChatState.Disconnected)
            {
                // Failed
                UIManager.ShowMessage(LocalizationManager.Translate("info-chat reconnect"), 2f);
                Reconnect();
                return;
            }
        }
        if (string.IsNullOrWhiteSpace(message_inputfield.text))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(PlayerSettings.GetInstance().Password) || string.IsNullOrWhiteSpace(PlayerSettings.GetInstance().Username))
        {
            if (message_inputfield.text.Contains("http://") || message_inputfield.text.Contains("https://"))
            {
                UIManager.ShowMessage(LocalizationManager.Translate("info-chat anti spam"), 2f);
                return;
            }
        }

        string l_channelName;
        // Realtime multiplayer sends to the room's channel; otherwise it sends to the saved public
        // channel, after first offering to unmute it.
        if (StaticClass.IsRealtimeMultiplayer())
        {
            l_channelName = PhotonNetwork.CurrentRoom.Name;
        }
        else
        {
            if (PlayerSettings.GetInstance().PublicChatOFF)
            {
                StaticClass.ShowConfirmationWindow(LocalizationManager.Translate("info-chat disabled"), TurnOFFPublicChatAndSubscribe);
                return;
            }
            l_channelName = PlayerSettings.GetInstance().ChatChannel;
        }

        // Script checks for the English channel. Cyrillic and Hangul are always refused.
        // Ideographs fall in both the Chinese and Japanese ranges, so the player's language only
        // decides which notice appears: "漢" (U+6F22) shows the Japanese notice for a
        // Japanese-language player and the Chinese notice for everyone else. Kana-only text always
        // gets the Japanese notice.
        if (l_channelName == "English")
        {
            string messageContent = message_inputfield.text;
            if (ContainsRussianCharacters(messageContent))
            {
                UIManager.ShowMessage("Пожалуйста, используйте «русский» канал для отправки сообщений на русском языке.", 2f);
                return;
            }
            if (ContainsKoreanCharacters(messageContent))
            {
                UIManager.ShowMessage("한국어로 메시지를 보내시려면 '한국어' 채널을 이용해주세요.", 2f);
                return;
            }
            if (PlayerSettings.GetInstance().Language == GameLanguages.CNS)
            {
                if (ContainsChineseCharacters(messageContent))
                {
                    UIManager.ShowMessage("请使用“中文”频道发送中文消息。", 2f);
                    return;
                }
            }
            else if (PlayerSettings.GetInstance().Language == GameLanguages.JP)
            {
                if (ContainsJapaneseCharacters(messageContent))
                {
                    UIManager.ShowMessage("日本語でメッセージを送信するには「日本語」チャンネルを使用してください。", 2f);
                    return;
                }
            }

            // Whatever the game language, Chinese or Japanese characters are not allowed in the English channel
            if (ContainsChineseCharacters(messageContent))
            {
                UIManager.ShowMessage("请使用“中文”频道发送中文消息。", 2f);
                return;
            }
            if (ContainsJapaneseCharacters(messageContent))
            {
                UIManager.ShowMessage("日本語でメッセージを送信するには「日本語」チャンネルを使用してください。", 2f);
                return;
            }
        }

        // The ban check runs last, so a banned player still sees the earlier channel and link
        // notices.
        if (_bannedPeople.Contains(_localPlayerUsername))
        {
            UIManager.ShowMessage(LocalizationManager.Translate("info-banned from chat"), 2f);
            return;
        }

        // The payload is ChatMessageData as JSON, and OnGetMessages parses it back with
        // JsonUtility.FromJson.
        chatClient.PublishMessage(l_channelName, JsonUtility.ToJson(new ChatMessageData(_localPlayerUsername, message_inputfield.text)));

        message_inputfield.SetTextWithoutNotify("");
        // Clearing the selection and then reselecting the field keeps keyboard focus on it, so the
        // player can type the next message straight away.
        if (isTyping)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(message_inputfield.gameObject);
        }
        notification.SetActive(false);
    }

    /// <summary>
    /// Clears PublicChatOFF and reconnects; OnChatStateChange then subscribes to the saved channel
    /// once the front end is reached.
    /// </summary>
    public void TurnOFFPublicChatAndSubscribe()
    {
        PlayerSettings.GetInstance().PublicChatOFF = false;
        ConnectChat();
    }

    /// <summary>
    /// Subscribe or unsubscribe to a channel.
    /// </summary>
    public void OnChatStateChange(ChatState state)
    {
        // Subscribes only when the client has no public channels yet, so reaching the front end
        // again does not add a second channel. In realtime multiplayer the saved public channel is
        // left and the room name is used.
        if (state == ChatState.ConnectedToFrontEnd)
        {
            if (chatClient.PublicChannels.Keys.ToArray().Length == 0)
            {
                string l_channelCondition;
                if (StaticClass.IsRealtimeMultiplayer())
                {
                    LeaveChannel(PlayerSettings.GetInstance().ChatChannel);
                    l_channelCondition = PhotonNetwork.CurrentRoom.Name;
                }
                else
                {
                    l_channelCondition = PlayerSettings.GetInstance().ChatChannel;
                }
                SubscribeToChannel(l_channelCondition);
            }
        }
        else if (state == ChatState.Disconnected)
        {
            // On disconnect, every channel the client knows of is unsubscribed so that no stale
            // channels remain.
            string[] subscribedChannels = chatClient.PublicChannels.Keys.ToArray();
            chatClient.Unsubscribe(subscribedChannels);
        }
    }

    /// <summary>
    /// Get all messages from photon
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages) 
    {
        // Filters, in order: the saved channel while muted, any channel during an online map game
        // outside the main menu, and any channel other than the saved one unless in realtime
        // multiplayer.
        if (channelName == PlayerSettings.GetInstance().ChatChannel)
        {
            if (PlayerSettings.GetInstance().PublicChatOFF)
            {
                return;
            }
        }
        if (GameData.GetInstance().map != null && GameData.GetInstance().map.IsOnlineGame && !MainMenu.isMainMenu)
        {
            return;
        }

        if (channelName != PlayerSettings.GetInstance().ChatChannel && !StaticClass.IsRealtimeMultiplayer())
        {
            return;
        }

        // senders and messages are parallel arrays, so index i pairs a sender with its payload.
        for (int i = 0; i < senders.Length; i++)
        {
            ChatMessageData data = JsonUtility.FromJson<ChatMessageData>(messages[i].ToString());

            if (_bannedPeople.Contains(data.hardwareID))
            {
                Debug.LogError("Hiding banned message: " + data.hardwareID + " : " + messages[i].ToString());
                continue;
            }

            // Each message is a new text object under messages_parent, named after the sender's
            // hardwareID.
            TextMeshProUGUI newMessage = Instantiate(message_prefab, messages_parent);
            newMessage.text = data.GenerateMessageContentForUIDisplay();
            newMessage.name = data.hardwareID;

            string decodedMessage = messages[i].ToString();

            // Colour precedence is admin, then the player's own message, then a mention; other
            // messages keep the prefab colour. An admin who mentions the player is therefore shown
            // in admin colour.
            if (adminUsernames.Contains(senders[i]))
            {
                newMessage.color = _admin_color;
            }
            else if (senders[i] == _localPlayerUsername)
            {
                newMessage.color = _localClient_color;
            }
            else if (decodedMessage.Contains("@" + _localPlayerUsername))
            {
                newMessage.color = _mention_color;
            }
            // Only other players' messages light the indicator, and the last message in the batch
            // sets its final colour and visibility.
            if (senders[i] != _localPlayerUsername)
            {
                notification.SetActive(true);
                if (!isTyping && decodedMessage.Contains("@" + _localPlayerUsername))
                {
                    // Mention texts are stored in ChatMentions, so the same text arriving again,
                    // such as from history after a resubscribe, gives no second toast.
                    if (!PlayerSettings.GetInstance().ChatMentions.Contains(decodedMessage))
                    {
                        PlayerSettings.GetInstance().CheckNeedRefreshChatMentions();
                        UIManager.ShowMessage(((string)senders[i]).ToString() + LocalizationManager.Translate("info-chat mention"), 2f);
                        notification.GetComponent<Image>().color = _mention_color;
                        PlayerSettings.GetInstance().ChatMentions.Add(decodedMessage);
                    }
                }
                else if (adminUsernames.Contains(senders[i]))
                {
                    notification.GetComponent<Image>().color = MainMenu.yellowColor;
                }
                else if (PlayerSettings.GetInstance().Friends.Contains(senders[i]))
                {
                    // This blue marks friends and matches the friend status colour used in
                    // RefreshConnectedUsers.
                    notification.GetComponent<Image>().color = new Color(0.14f, 0.58f, 0.76f);
                }
                else
                {
                    notification.GetComponent<Image>().color = Color.red;
                }
            }
            else
            {
                notification.SetActive(false);
            }
        }
        // Forces layout to rebuild now, so the message list takes the size of the new entries this
        // frame rather than the next.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(message_rectTransform);
    }

    private void SubscribeToChannel(string p_channel)
    {
        // Starts from message id 0 and asks for HISTORY_SIZE past messages. PublishSubscribers
        // makes the channel keep its subscriber list and raise join and leave events, which
        // RefreshConnectedUsers and OnUserSubscribed rely on.
        chatClient.Subscribe(p_channel, 0, HISTORY_SIZE, new ChannelCreationOptions()
            {
                PublishSubscribers = true
            });
    }

    public void RefreshConnectedUsers()
    {
        // During an online map game the list is left unchanged.
        if (GameData.GetInstance().map != null)
        {
            if (GameData.GetInstance().map.IsOnlineGame)
            {
                return;
            }
        }

        // Clear
        Transform[] existingSlots = connectedUsers_parent.GetComponentsInChildren<Transform>();
        // This call omits the includeInactive argument, so only active slots are returned; the
        // parent itself is skipped.
        foreach (Transform slot in existingSlots)
        {
            if (slot == connectedUsers_parent) // Do not delete the parent itself
            {
                continue;
            }
            Destroy(slot.gameObject);
        }

        // When muted, the list stays empty, with no friends shown either.
        if (PlayerSettings.GetInstance().PublicChatOFF)
        {
            return;
        }

        List<string> subscribers = new List<string>();
        List<string> friends = new List<string>();
        List<string> unknownUsers = new List<string>();
        List<string> guests = new List<string>();

        // Outside realtime multiplayer only the saved channel is listed; in realtime multiplayer
        // every subscribed channel is.
        foreach (var chatChannel in chatClient.PublicChannels)
        {
            if (chatChannel.Key != PlayerSettings.GetInstance().ChatChannel && !StaticClass.IsRealtimeMultiplayer())
            {
                continue;
            }
            foreach (var subscriber in chatChannel.Value.Subscribers)
            {
                // The local player is never listed.
                if (subscriber == _localPlayerUsername)
                {
                    continue; // Can't instantiate twice the same object with the same name assigned
                }
                // Each subscriber lands in one group: admin, friend, any name containing "Guest",
                // or other.
                if (adminUsernames.Contains(subscriber))
                {
                    subscribers.Add(subscriber);
                }
                else if (PlayerSettings.GetInstance().Friends.Contains(subscriber))
                {
                    friends.Add(subscriber);
                }
                else if (subscriber.Contains("Guest"))
                {
                    guests.Add(subscriber);
                }
                else
                {
                    unknownUsers.Add(subscriber);
                }
            }
        }

        // Final order: admins in the order found, then friends, other users and guests, each group
        // sorted by name.
        subscribers.AddRange(friends.OrderBy(x => x));
        subscribers.AddRange(unknownUsers.OrderBy(x => x));
        subscribers.AddRange(guests.OrderBy(x => x));

        foreach (var subscriber in subscribers)
        {
            // Add
            ConnectedPlayerSlotGO slot = Instantiate(playerOnline_prefab, connectedUsers_parent);
            slot.name = subscriber;
            slot.nickname_text.text = subscriber;
            slot.addFriend_gameobject = friendManagement_gameobject;

            // Admin names are yellow; the status dot is blue for friends and green for everyone
            // else online.
            if (adminUsernames.Contains(subscriber))
            {
                slot.nickname_text.color = MainMenu.yellowColor;
            }

            if (PlayerSettings.GetInstance().Friends.Contains(subscriber))
            {
                slot.status_image.color = new Color(0.14f, 0.58f, 0.76f);
            }
            else
            {
                slot.status_image.color = MainMenu.greenColor;
            }
        }

        // Friends missing from the online list are added with a red status to show them as
        // offline.
        foreach (var friend in PlayerSettings.GetInstance().Friends)
        {
            if (!subscribers.Contains(friend))
            {
                // Add offline users
                ConnectedPlayerSlotGO slot = Instantiate(playerOnline_prefab, connectedUsers_parent);
                slot.name = friend;
                slot.nickname_text.text = friend;
                slot.addFriend_gameobject = friendManagement_gameobject;
                slot.status_image.color = MainMenu.redColor;
            }
        }
    }

    public void Reconnect()
    {
        if (!_isReconnectCRRunning)
        {
            // Only one reconnect loop runs at a time.
            StartCoroutine(ReconnectCoroutine());
        }
    }

    public void Disconnect()
    {
        chatClient?.Disconnect();
    }

    private IEnumerator ReconnectCoroutine()
    {
        _isReconnectCRRunning = true;

        // Connects, then retries every second while the state is still Disconnected. Each attempt
        // builds a new client, so the loop checks the newest one.
        ConnectChat();
        while (chatClient.State == ChatState.Disconnected)
        {
            Debug.Log("Reconnecting chat ...");
            yield return new WaitForSeconds(1);
            ConnectChat();
        }

        _isReconnectCRRunning = false;
    }

    /// <summary>
    /// Empty, as IChatClientListener requires this callback.
    /// </summary>
    public void DebugReturn(DebugLevel level, string message)
    {

    }

    /// <summary>
    /// Empty, so private messages are ignored.
    /// </summary>
    public void OnPrivateMessage(string sender, object message, string channelName)
    {

    }

    /// <summary>
    /// Status updates arrive for names registered through AddFriends in OnConnected; only the
    /// Online status is announced, and none while public chat is muted.
    /// </summary>
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        if (PlayerSettings.GetInstance().PublicChatOFF)
        {
            return;
        }
        if (status == ChatUserStatus.Online)
        {
            UIManager.ShowMessage(user + LocalizationManager.Translate("info-friend online"), 2f);
        }
    }

    /// <summary>
    /// Every change in subscriptions rebuilds the connected-users list.
    /// </summary>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        RefreshConnectedUsers();
    }

    public void OnUnsubscribed(string[] channels)
    {
        RefreshConnectedUsers();
    }

    public void OnUserSubscribed(string channel, string user)
    {
        RefreshConnectedUsers();
    }

    public void OnUserUnsubscribed(string channel, string user)
    {
        RefreshConnectedUsers();
    }

    public void OnConnected()
    {
        // Registers friends with the chat service so that their status changes reach
        // OnStatusUpdate.
        chatClient.AddFriends(PlayerSettings.GetInstance().Friends.ToArray());

        ClearMessages();

        // Clears the flag so that a later disconnect can start a new reconnect.
        _isReconnectCRRunning = false;
    }

    public void OnDisconnected()
    {
        // Any disconnect, including one that OnDisable or OnApplicationQuit asked for, goes
        // through Reconnect.
        Reconnect();
    }

    /// <summary>
    /// Each Contains method returns true on the first matching character; an empty string returns
    /// false.
    /// </summary>
    public bool ContainsChineseCharacters(string p_text)
    {
        foreach (char c in p_text)
        {
            if (IsChineseCharacter(c))
            {
                return true;
            }
        }
        return false;
    }

    public bool ContainsRussianCharacters(string p_text)
    {
        foreach (char c in p_text)
        {
            if (IsRussianCharacter(c))
            {
                return true;
            }
        }
        return false;
    }

    public bool ContainsJapaneseCharacters(string p_text)
    {
        foreach (char c in p_text)
        {
            if (IsJapaneseCharacter(c))
            {
                return true;
            }
        }
        return false;
    }

    public bool ContainsKoreanCharacters(string p_text)
    {
        foreach (char c in p_text)
        {
            if (IsKoreanCharacter(c))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsChineseCharacter(char c)
    {
        // This is the CJK Unified Ideographs block, U+4E00 to U+9FFF.
        return c >= '\u4E00' && c <= '\u9FFF';
    }

    private bool IsRussianCharacter(char c)
    {
        // This covers the Cyrillic letters from А to я, U+0410 to U+044F; Ё and ё lie outside it.
        return c >= '\u0410' && c <= '\u044F';
    }

    private bool IsJapaneseCharacter(char c)
    {
        // The kanji range is the same as IsChineseCharacter's, so text with kanji counts as both
        // Chinese and Japanese.
        return (c >= '\u30A0' && c <= '\u30FF') || // Katakana
               (c >= '\u3040' && c <= '\u309F') || // Hiragana
               (c >= '\u4E00' && c <= '\u9FFF');   // Kanji
    }

    private bool IsKoreanCharacter(char c)
    {
        // This is the Hangul Syllables block; lone jamo characters outside it are not matched.
        return c >= '\uAC00' && c <= '\uD7A3';
    }

    private void OnApplicationQuit()
    {
        // Disconnects so the chat service sees the player leave when the application closes.
        chatClient.Disconnect();
    }
}
