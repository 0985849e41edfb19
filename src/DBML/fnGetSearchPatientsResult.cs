using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.DBML
{
    /// <summary>
    /// A row of the table-valued function dbo.fnGetSearchPatients.
    /// </summary>
    public class fnGetSearchPatientsResult
    {
        [Column(DbType = "Int")]
        public int? PatientID { get; set; }
    }
}
