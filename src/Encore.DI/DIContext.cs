using System;
using System.Configuration;

namespace Encore.DI
{
    /// <summary>
    /// Creates the object that the caller's configuration names for a name: an appSettings entry whose
    /// key is the name and whose value is the type's assembly-qualified (or, in this assembly, full) name.
    /// </summary>
    public static class DIContext
    {
        public static object GetObject(string name)
        {
            string typeName = ConfigurationManager.AppSettings[name];
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ConfigurationErrorsException("No type is configured for " + name + ".");
            }

            Type type = Type.GetType(typeName, false) ?? typeof(DIContext).Assembly.GetType(typeName, true);
            return Activator.CreateInstance(type, true);
        }
    }
}
