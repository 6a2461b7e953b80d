/*
 * Holds one serializable chat message with sender, text, UTC send time and device identifier, and
 * formats it as a local-time display line.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class ChatMessageData
{
    public string senderNickname;
    public string content;
    public string timeSent;
    public string hardwareID;

    public ChatMessageData()
    {

    }

    public ChatMessageData(string p_senderNickname, string p_content)
    {
        this.senderNickname = p_senderNickname;
        this.content = p_content;
        // Stored in UTC with a fixed pattern so the display method can parse it back with the same
        // pattern, whatever the device's culture.
        this.timeSent = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        this.hardwareID = SystemInfo.deviceUniqueIdentifier;
    }

    public string GenerateMessageContentForUIDisplay()
    {
        try
        {
            // A null or malformed timeSent throws here, so the catch below still shows the
            // message.
            DateTime serverTime = System.DateTime.ParseExact(this.timeSent, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            serverTime = TimeZoneInfo.ConvertTimeFromUtc(serverTime, TimeZoneInfo.Local);
            return serverTime.ToShortTimeString() + " " + this.senderNickname + ": " + this.content;
        }
        catch
        {
            return "TIME_ERROR " + this.senderNickname + ": " + this.content;
        }
    }
}
