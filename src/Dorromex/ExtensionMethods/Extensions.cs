using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Dorromex.ExtensionMethods
{
    public static class Extensions
    {
        /// <summary>
        /// Adds the listener unless that same delegate is already there, so repeated calls don't
        /// stack it. A new lambda is a new delegate each time.
        /// </summary>
        public static void AddListenerOnce(this UnityEvent e, UnityAction action)
        {
            e.RemoveListener(action);
            e.AddListener(action);
        }

        public static void AddListenerOnce<T>(this UnityEvent<T> e, UnityAction<T> action)
        {
            e.RemoveListener(action);
            e.AddListener(action);
        }

        /// <summary>
        /// Runs action after delay seconds, as a coroutine on mb: StopAllCoroutines cancels it,
        /// CancelInvoke doesn't.
        /// </summary>
        public static void Invoke(this MonoBehaviour mb, Action action, float delay)
        {
            mb.StartCoroutine(RunAfter(new Invokation { action = action, waitTime = delay }));
        }

        static IEnumerator RunAfter(Invokation invokation)
        {
            yield return new WaitForSeconds(invokation.waitTime);
            invokation.action();
        }

        /// <summary>
        /// Shuffles the list in place.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        /// <summary>
        /// The Log forms write Debug.Log prefixed with the sender's type; colours are for a
        /// coloured console and are not written.
        /// </summary>
        public static void Log(this object o, string message)
        {
            Debug.Log(o.GetType().Name + ": " + message);
        }

        public static void Log(this object o, string message, Color color)
        {
            o.Log(message);
        }

        public static void Log(this object o, string title, string message, Color titleColor, Color messageColor)
        {
            o.Log(title + " " + message);
        }

        /// <summary>
        /// The text of the value's [Description] attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum e)
        {
            FieldInfo field = e.GetType().GetField(e.ToString());
            DescriptionAttribute attribute = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? e.ToString() : attribute.Description;
        }
    }
}
