using System;
using System.Configuration;
using Encore.DataContainers.Security;

namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// Base of the data-access classes: the caller's user and company, and the databases named by the
    /// connection strings EncoreDB, EncoreCache and EncoreWarehouse of the caller's configuration.
    /// </summary>
    public class DALBase : IDisposable
    {
        private ISqlDbConnection _dbEncore;
        private ISqlDbConnection _dbCache;
        private ISqlDbConnection _dbWarehouse;

        public DALBase()
        {
        }

        public string Username { get; set; }

        public int CompanyID { get; set; }

        /// <summary>
        /// The caller's user id, where a class records who made a change.
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// The caller's culture as a Windows LCID (1033 for en-US), the Culture of the translation tables.
        /// </summary>
        public short CultureCode { get; set; }

        /// <summary>
        /// Which patients the caller's user sees; the reports choose their search type by it.
        /// </summary>
        public PatientAccessFilter PatientAccessFilter { get; set; }

        /// <summary>
        /// Whether reads that may be served by the cache database go there.
        /// </summary>
        public bool GoToCache { get; set; }

        public DateTime LastMyDayAction { get; set; }

        protected ISqlDbConnection DBEncore
        {
            get { return _dbEncore ?? (_dbEncore = Open("EncoreDB")); }
        }

        protected ISqlDbConnection DBCache
        {
            get { return _dbCache ?? (_dbCache = Open("EncoreCache")); }
        }

        protected ISqlDbConnection DBWarehouse
        {
            get { return _dbWarehouse ?? (_dbWarehouse = Open("EncoreWarehouse")); }
        }

        public void Dispose()
        {
            foreach (ISqlDbConnection database in new[] { _dbEncore, _dbCache, _dbWarehouse })
            {
                if (database != null)
                {
                    database.RollbackTransaction();
                    database.Close();
                }
            }
        }

        private static ISqlDbConnection Open(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("No connection string named " + name + " in the configuration.");
            }

            return new SqlDbConnection(settings.ConnectionString);
        }
    }
}
