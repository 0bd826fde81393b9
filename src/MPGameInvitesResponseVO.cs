/*
 * Serializable reply that wraps a list of multiplayer game records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenroLio
{
    [Serializable]
    public class MPGameInvitesResponseVO
    {
        public List<MPGameVO> games;
    }
}
