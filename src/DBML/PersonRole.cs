/*
 * Maps dbo.PersonRole rows; PersonID and RoleID form the key together, so a person holds each role
 * at most once.
 */
using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.DBML
{
    [Table(Name = "dbo.PersonRole")]
    public class PersonRole
    {
        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int PersonID { get; set; }

        [Column(DbType = "TinyInt NOT NULL", IsPrimaryKey = true)]
        public byte RoleID { get; set; }
    }
}
