/*
 * Pairs a callback with a delay value, held as plain fields.
 */
using System;
using UnityEngine;

namespace Dorromex.ExtensionMethods
{
    public struct Invokation
    {
        public Action action;
        public float waitTime;
    }
}
