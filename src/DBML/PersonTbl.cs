/*
 * Maps dbo.Person by its key alone; SQL Server assigns PersonID on insert.
 */
using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.DBML
{
    [Table(Name = "dbo.Person")]
    public class PersonTbl
    {
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int PersonID { get; set; }
    }
}
