/*
 * Serializable login reply carrying the user plus two QR code lists, the user's own and a general
 * one.
 */
using System;
using System.Collections.Generic;

namespace ZenroLio
{
    [Serializable]
    public class UserLoginResponseVO
    {
        public UserVO user;
        public List<QRCodeVO> userQRCodes;
        public List<QRCodeVO> qrCodes;
    }
}
