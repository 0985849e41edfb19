/*
 * An exception that carries the reason a smart card download failed along with its message.
 */
namespace Zentevik.Obtedex.TherapyDataContainers.Exception
{
    /// <summary>
    /// A smart card image that cannot be read.
    /// </summary>
    public class InvalidSmartcardFormatException : System.Exception
    {
        public InvalidSmartcardFormatException(string message, SmartCardDownloadFailureReasons failureReason)
            : base(message)
        {
            FailureReason = failureReason;
        }

        /// <summary>
        /// Unknown (0) is the only reason defined, and it is also the default of this type.
        /// </summary>
        public enum SmartCardDownloadFailureReasons
        {
            Unknown = 0
        }

        /// <summary>
        /// Only the constructor sets this.
        /// </summary>
        public SmartCardDownloadFailureReasons FailureReason { get; private set; }
    }
}
