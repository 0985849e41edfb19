namespace Encore.Exception
{
    /// <summary>
    /// A failure of the data-access layer, usually with the database error as its inner exception.
    /// </summary>
    public class DataAccessException : System.Exception
    {
        public DataAccessException(string message)
            : base(message)
        {
        }

        public DataAccessException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
