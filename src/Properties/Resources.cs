using System.IO;
using System.Reflection;

namespace Encore.DAL.SQLServer.Properties
{
    /// <summary>
    /// The sample files embedded in this assembly, as text.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The schema of the sample patient search (SamplePatientSearchSchema.xsd).
        /// </summary>
        internal static string SamplePatientSearchSchema
        {
            get { return Read("SamplePatientSearchSchema.xsd"); }
        }

        /// <summary>
        /// The sample patient search rows (SamplePatientSearch.xml).
        /// </summary>
        internal static string SamplePatientSearch
        {
            get { return Read("SamplePatientSearch.xml"); }
        }

        private static string Read(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Encore.DAL.SQLServer.Properties." + name))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
