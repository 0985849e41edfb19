using System.Configuration;
using System.Data.SqlClient;
using System.Reflection;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in once on a free port, points the configuration's connection
    /// strings at it, and gives each test a fresh database.
    /// </summary>
    public static class StandIn
    {
        private static StandInServer _server;

        public static void Fresh()
        {
            if (_server == null)
            {
                _server = new StandInServer();
                _server.Start();
                foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
                {
                    FieldInfo readOnly = typeof(ConfigurationElement).GetField("readOnly", BindingFlags.Instance | BindingFlags.NonPublic);
                    readOnly.SetValue(settings, false);
                    settings.ConnectionString = settings.ConnectionString.Replace("{port}", _server.Port.ToString());
                }
            }

            _server.Reset();
        }

        /// <summary>
        /// Runs T-SQL text on a catalog, with @p0, @p1, ... bound to the values; returns the first value.
        /// </summary>
        public static object Sql(string connectionName, string text, params object[] values)
        {
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings[connectionName].ConnectionString))
            using (SqlCommand command = new SqlCommand(text, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }

                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public static object Sql(string text, params object[] values)
        {
            return Sql("EncoreDB", text, values);
        }
    }

    /// <summary>
    /// A test that runs against a fresh stand-in database.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected DatabaseTest()
        {
            StandIn.Fresh();
        }
    }
}
