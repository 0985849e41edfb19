namespace Encore.CoreExceptions
{
    /// <summary>
    /// A failure of the system as a whole (not of one data access call).
    /// </summary>
    public class EncoreSystemException : System.Exception
    {
        public EncoreSystemException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
