using System;

namespace Encore.Utilities
{
    /// <summary>
    /// Checks of method arguments that throw the matching ArgumentException.
    /// </summary>
    public static class ArgumentValidator
    {
        public static void CheckForEmptyString(string value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }

            if (value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", paramName);
            }
        }

        public static void CheckForNullReference(object value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// The same check for a value of any type; a value type is never null.
        /// </summary>
        public static void CheckForNullReference<T>(T value, string paramName)
        {
            CheckForNullReference((object)value, paramName);
        }
    }
}
