/*
 * Delegate signatures for UI callbacks; only the notification callback passes data, a
 * NotificationVO.
 */
namespace ZenroLio {
    /// <summary>
    /// Event Signature
    /// </summary>
    public delegate void BarButtonCallback();
	public delegate void NotificationClickCallback( NotificationVO notifiation );
	public delegate void PinClickHandler();
	public delegate void PulseButtonClick();
}
