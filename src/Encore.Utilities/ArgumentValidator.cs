using System;

namespace Encore.Utilities
{
    public static class ArgumentValidator
    {
        /// <summary>
        /// Throws ArgumentNullException when the argument is null (never for a value type).
        /// </summary>
        public static void CheckForNullReference(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void CheckForNullReference<T>(T argument, string argumentName)
        {
            CheckForNullReference((object)argument, argumentName);
        }
    }
}
