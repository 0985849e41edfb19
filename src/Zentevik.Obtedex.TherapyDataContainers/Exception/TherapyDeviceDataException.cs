namespace Zentevik.Obtedex.TherapyDataContainers.Exception
{
    public class TherapyDeviceDataException : System.Exception
    {
        public TherapyDeviceDataException(string message)
            : base(message)
        {
        }
    }
}
