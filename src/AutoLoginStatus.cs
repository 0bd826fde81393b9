/*
 * Possible results of an automatic login, including one that needs registration.
 */
using Facebook.Unity;
namespace ZenroLio
{
    public enum AutoLoginStatus
    {
        None,
        Success,
        Failed,
        RegistrationRequired,
    }
}
