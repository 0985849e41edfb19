namespace Zentevik.Obtedex.TherapyDataContainers.Exception
{
    /// <summary>
    /// A therapy device value that cannot be mapped or stored.
    /// </summary>
    public class TherapyDeviceDataException : System.Exception
    {
        public TherapyDeviceDataException(string message)
            : base(message)
        {
        }
    }
}
