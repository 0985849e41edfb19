// Stands in for src/Entity/EntityDataAccess.cs, which is not in the build yet: only its UDF helper,
// copied from that file, which UserDataAccess calls. Delete this file (and its Compile Include in
// src/Encore.DAL.SQLServer.csproj) when EntityDataAccess.cs is brought into the build.
using System.Collections.Generic;
using System.Data;
using Encore.SqlServer.Contract;

namespace Encore.DAL.SQLServer.Entity
{
    public class EntityDataAccess : DALBase
    {
        public static void AddUDFParamToCommand(ISqlCommandWrapper cmd, IDictionary<string, object> udfs)
        {
            // The table is built before the parameter is added. A failure while building it leaves
            // the command without @Values.
            DataTable table = PopulateTableFromDictionary(udfs);

            cmd.AddInParameter("@Values", "dbo.udtKeyValuePair", table);
        }

        /// <summary>
        /// Takes a list of user defined fields and creates an ADODataTable.
        /// </summary>
        /// <param name="udfs"></param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static DataTable PopulateTableFromDictionary(IDictionary<string, object> udfs)
        {
            // The table built here is sent as a table-valued parameter, so it must match the
            // server type dbo.udtKeyValuePair. SQL Server matches table-valued parameter columns
            // by position, not by name, so Key must stay first and Value second. Adding, removing
            // or reordering columns breaks every command that uses it.
            DataTable table = new DataTable("udtKeyValuePair");

            DataColumn nameColumn = new DataColumn("Key", typeof(string));
            DataColumn valueColumn = new DataColumn("Value", typeof(string));

            table.Columns.Add(nameColumn);
            table.Columns.Add(valueColumn);

            // Each dictionary entry becomes one row. An empty dictionary still yields a table with
            // both columns and no rows. A null dictionary throws here, before any parameter is
            // added to the command.
            foreach (var udf in udfs)
            {
                DataRow row = table.NewRow();
                row["Key"] = udf.Key;
                // Values arrive as object but the column is typed as string, so the DataTable has
                // to convert each value to a string before it is stored.
                row["Value"] = udf.Value;

                table.Rows.Add(row);
            }
            return table;
        }
    }
}
