namespace ZenroLio
{
    /// <summary>
    /// Payload of the "PrematureMatchEnd" event, raised when the server ends a match during play;
    /// it carries nothing.
    /// </summary>
    public class MultiplayerMatchEvent
    {
    }
}
