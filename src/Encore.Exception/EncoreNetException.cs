namespace Encore.Exception
{
    /// <summary>
    /// A general failure raised by the framework's own code.
    /// </summary>
    public class EncoreNetException : System.Exception
    {
        public EncoreNetException(string message)
            : base(message)
        {
        }
    }
}
