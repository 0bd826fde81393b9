/*
 * Serializable reply that wraps a single user record.
 */
using System;

namespace ZenroLio
{
    [Serializable]
    public class UserResponseVO
    {
        public UserVO user;
    }
}
