namespace Zentevik.Obtedex.TherapyDataContainers.Exception
{
    /// <summary>
    /// A user-defined-field request that cannot be served.
    /// </summary>
    public class UdfException : System.Exception
    {
        public UdfException(string message)
            : base(message)
        {
        }
    }
}
