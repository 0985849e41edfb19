/*
 * LINQ to SQL fills this class from dbo.ContactInformation by its Column attributes. OfficeTbls is
 * filled through the association on ContactInformationID.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.DBML
{
    /// <summary>
    /// The contact record an office points to (dbo.ContactInformation): only the columns the office search reads.
    /// </summary>
    [Table(Name = "dbo.ContactInformation")]
    public class ContactInformationTbl
    {
        private EntitySet<OfficeTbl> _OfficeTbls;

        public ContactInformationTbl()
        {
            // The attach callback points each added office's ContactInformationTbl at this row,
            // and the detach callback clears it, so both ends of the link stay in step.
            _OfficeTbls = new EntitySet<OfficeTbl>(office => office.ContactInformationTbl = this, office => office.ContactInformationTbl = null);
        }

        /// <summary>
        /// SQL Server assigns this identity on insert, so any value set before submitting is not
        /// written.
        /// </summary>
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ContactInformationID { get; set; }

        [Column(DbType = "SmallInt NOT NULL")]
        public short CompanyID { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string City { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string State { get; set; }

        [Column(DbType = "NVarChar(20)")]
        public string PostalCode { get; set; }

        [Association(Name = "ContactInformationTbl_OfficeTbl", Storage = "_OfficeTbls", ThisKey = "ContactInformationID", OtherKey = "ContactInformationID")]
        public EntitySet<OfficeTbl> OfficeTbls
        {
            get
            {
                return _OfficeTbls;
            }
            set
            {
                // Assign replaces the set's contents but keeps this EntitySet instance, so its
                // callbacks stay attached.
                _OfficeTbls.Assign(value);
            }
        }
    }
}
