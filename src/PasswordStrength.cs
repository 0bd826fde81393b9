/*
 * Colours a strength meter made of child Image components, painting every bar with the colour for
 * the given score.
 */
using System.Collections.Generic;
using Dorromex.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
    public class PasswordStrength : MonoBehaviour
    {
        List<Image> images;
        List<Color> colors;

        private void Awake()
        {
            colors = new List<Color>()
            {
                Color.red,new Color32(255,162,0,255),Color.yellow,Color.green
            };
            images = new List<Image>(GetComponentsInChildren<Image>());
            images.Reverse();
        }

        /// <summary>
        /// High scores are clamped to the last colour, so 0 gives red, 1 orange, 2 yellow and 7
        /// green; the score must be zero or more.
        /// </summary>
        public void SetValue(int score)
        {
            for (var i = 0; i < images.Count; i++)
            {
                // Every bar gets the same colour; the top score of 4 shares green with 3.
                images[i].color = colors[System.Math.Min(score, colors.Count - 1)];
            }
        }
    }
}
