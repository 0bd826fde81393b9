/*
 * Static player state shared across the app: the user record, two QR code lists, score and claim
 * counters, and the chosen brand. A forced brand change is undone through ReturnForcedBrand.
 */
using Dorromex.Utils;
using System.Collections.Generic;

namespace ZenroLio
{
    public class PlayerModel
    {
        public static UserVO userDetails;
        public static List<QRCodeVO> userQRCodes;
        public static List<QRCodeVO> availableQRCodes;

        public static int latestScore = 0;
        public static int claimPackAvailable = 0;
        public static int sylezaOver = 1;

        public static Brand brand = Brand.JAGUAR;
        public static Brand previousBrand = Brand.JAGUAR;
        public static bool forcedBrandChange = false;

        /// <summary>
        /// Restores previousBrand only while a forced change is flagged, and clears the flag so a
        /// second call does nothing.
        /// </summary>
        public static void ReturnForcedBrand()
        {
            if (forcedBrandChange)
            {
                forcedBrandChange = false;
                brand = previousBrand;
            }
        }
    }
}
