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
    }
}
