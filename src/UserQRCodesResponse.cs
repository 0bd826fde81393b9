/*
 * Serializable reply that wraps the user's QR code list.
 */
using System;
using System.Collections.Generic;

namespace ZenroLio
{
    [Serializable]
    public class UserQRCodesResponse
    {
        public List<QRCodeVO> userQRCodes;
    }
}
