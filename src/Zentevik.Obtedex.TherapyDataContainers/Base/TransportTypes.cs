namespace Zentevik.Obtedex.TherapyDataContainers.Base
{
    /// <summary>
    /// How a device's data was carried off the device.
    /// </summary>
    public enum TransportTypes
    {
        Unknown = 0,
        USB,
        SerialCable,
        Cellular,
        EncoreAnywhere,
        ExpressCard,
        BluetoothUSB,
        Ethernet,
        Serial,
        SmartCard,
        RoHIAPI
    }
}
