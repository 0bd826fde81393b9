/*
 * Static slots that share the current game and an invite game across the app.
 */
using Dorromex.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
    public class MultiplayerModel
    {
        public static MPGameVO game;
        public static MPGameVO inviteGame;
    }
}
