/*
 * Serializable reply that wraps a single multiplayer game record.
 */
using System;
using UnityEngine;

namespace ZenroLio
{
    [Serializable]
    public class MPGameResponseVO
    {
        public MPGameVO game;
    }
}
