namespace ZenroLio
{
    /// <summary>
    /// Payload of the "GameTimer" event; it carries nothing.
    /// </summary>
    public class GameTimerEvent
    {
    }
}
