/*
 * Serializable QR code record with a field-by-field copy helper and a short display string.
 */
using System;
using UnityEngine;

namespace ZenroLio { 
    [Serializable]
    public class QRCodeVO
    {
        public string hash;
        public string code;
        public string label;
        public int locationX;
        public int locationY;
        public int points;

        /// <summary>
        /// Overwrites every field of this instance from another one; passing null throws.
        /// </summary>
        public void Copy(QRCodeVO from) {
            this.hash = from.hash;
            this.code = from.code;
            this.label = from.label;
            this.locationX = from.locationX;
            this.locationY = from.locationY;
            this.points = from.points;
        }

        /// <summary>
        /// Builds two lines, label and then points, each ending in a newline; label "Cafe" with 50
        /// points gives "Description: Cafe\nPoints: 50\n".
        /// </summary>
        public string ToPrettyString()
        {
            string prettyString = "";

            prettyString += "Description: " + label + "\n";
            prettyString += "Points: " + points + "\n";
            return prettyString;
        }
    }
}
