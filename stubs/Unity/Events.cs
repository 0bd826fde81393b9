// Stand-in for Unity (UnityEngine.Events): UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Calls a snapshot of the listeners; one that throws is logged and the rest still run.</summary>
        internal static void Call<TAction>(List<TAction> listeners, Action<TAction> call)
        {
            foreach (var l in listeners.ToArray())
            {
                try { call(l); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.RemoveAll(l => l.Equals(call)); }
        /// <summary>
        /// Unity keeps persistent listeners set in the Inspector and clears only those added from
        /// script; these events have no persistent kind, so every listener goes.
        /// </summary>
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { Call(listeners, l => l()); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.RemoveAll(l => l.Equals(call)); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { Call(listeners, l => l(arg0)); }
    }
}
