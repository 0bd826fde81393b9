using System;

namespace ZenroLio
{
    /// <summary>
    /// One notification. unread is "1" when unread; type "mp" is a game invite whose data holds
    /// the game id; icon is "cards", "bell" or "multiplayer".
    /// </summary>
    [Serializable]
    public class NotificationVO
    {
        public string id;
        public string unread;
        public string message;
        public string type;
        public string data;
        public string url;
        public string icon;
        public string updatedString;
    }
}
