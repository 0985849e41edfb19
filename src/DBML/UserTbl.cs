/*
 * Maps dbo.Users by UserID, which is not database-generated, so inserts must set it.
 */
using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.DBML
{
    [Table(Name = "dbo.Users")]
    public class UserTbl
    {
        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int UserID { get; set; }
    }
}
