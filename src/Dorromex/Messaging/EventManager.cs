using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Dorromex.Messaging
{
    /// <summary>
    /// String-keyed event bus. Every listener on a name gets each payload triggered on that name,
    /// synchronously, in the order the listeners started listening.
    /// </summary>
    public static class EventManager
    {
        static readonly Dictionary<string, Delegate> events = new Dictionary<string, Delegate>();

        public static void StartListening<T>(string eventName, UnityAction<T> listener)
        {
            Delegate listeners;
            events.TryGetValue(eventName, out listeners);
            events[eventName] = Delegate.Combine(listeners, listener);
        }

        /// <summary>
        /// A name nobody listens on (or a null name, e.g. an unset Menu.previousScreen) does nothing.
        /// </summary>
        public static void TriggerEvent<T>(string eventName, T data)
        {
            Delegate listeners;
            if (eventName != null && events.TryGetValue(eventName, out listeners))
            {
                ((UnityAction<T>)listeners)(data);
            }
        }
    }
}
