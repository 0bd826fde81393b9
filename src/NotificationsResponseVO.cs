/*
 * Serializable notifications reply: the list plus an int now value, which becomes lastChecked.
 */
using System;
using System.Collections.Generic;

namespace ZenroLio
{
    [Serializable]
    public class NotificationsResponseVO
    {
        public List<NotificationVO> notifications;
        public int now;
    }
}
