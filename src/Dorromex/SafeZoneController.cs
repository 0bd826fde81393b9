/// <summary>
/// Device flags for laying out around a notch or a tablet screen. Both stay false unless the device
/// sets them; on this host neither applies. In the global namespace, where all of its users see it.
/// </summary>
public static class SafeZoneController
{
    public static bool isIPhoneX;
    public static bool isIPad;
}
