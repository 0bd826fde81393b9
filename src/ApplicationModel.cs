namespace ZenroLio
{
    /// <summary>
    /// Static application state shared across screens.
    /// </summary>
    public class ApplicationModel
    {
        public static AutoLoginStatus autoLoginStatus;
    }
}
