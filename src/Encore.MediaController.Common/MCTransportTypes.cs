namespace Encore.MediaController.Common
{
    /// <summary>
    /// The media a device can send its data over.
    /// </summary>
    public enum MCTransportTypes
    {
        USBMD,
        Cellular,
        WiFi,
        CFCard
    }
}
