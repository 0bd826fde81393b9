/*
 * Calls static Java methods through Unity's Android bridge, in a form that returns nothing and a
 * form that returns a typed value.
 */
using UnityEngine;

namespace EasyMobile.Internal
{
    internal static class AndroidUtil
    {
        internal static void CallJavaStaticMethod(string className, string method, params object[] args)
        {
            // An instance of the named class is built only to make the static call, and the using
            // block disposes it right after.
            using (AndroidJavaObject obj = new AndroidJavaObject(className))
            {
                obj.CallStatic(method, args);
            }
        }

        internal static T CallJavaStaticMethod<T>(string className, string method, params object[] args)
        {
            using (AndroidJavaObject obj = new AndroidJavaObject(className))
            {
                return obj.CallStatic<T>(method, args);
            }
        }
    }
}
