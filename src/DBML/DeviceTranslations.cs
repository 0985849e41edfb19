/*
 * LINQ to SQL fills this class from dbo.DeviceTranslations, one row per device and culture. Two
 * associations expose the patient-detail view rows that share its DeviceID.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Encore.DAL.SQLServer.DBML
{
    /// <summary>
    /// A device's description in one culture (dbo.DeviceTranslations).
    /// </summary>
    [Table(Name = "dbo.DeviceTranslations")]
    public class DeviceTranslations
    {
        private EntitySet<vPatientDetail> _vPatientDetails;

        private EntitySet<vPatientDetail_ExternalOnly> _vPatientDetail_ExternalOnlies;

        public DeviceTranslations()
        {
            // Both sets are created in the constructor, so the getters never return null. Their
            // callbacks set or clear each row's DeviceTranslations as the row joins or leaves a
            // set.
            _vPatientDetails = new EntitySet<vPatientDetail>(detail => detail.DeviceTranslations = this, detail => detail.DeviceTranslations = null);
            _vPatientDetail_ExternalOnlies = new EntitySet<vPatientDetail_ExternalOnly>(detail => detail.DeviceTranslations = this, detail => detail.DeviceTranslations = null);
        }

        [Column(DbType = "SmallInt NOT NULL", IsPrimaryKey = true)]
        public short DeviceID { get; set; }

        /// <summary>
        /// DeviceID and Culture form the key together. The associations join on DeviceID alone, so
        /// a view row matches this device's translation in every culture.
        /// </summary>
        [Column(DbType = "SmallInt NOT NULL", IsPrimaryKey = true)]
        public short Culture { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string DeviceDescription { get; set; }

        [Association(Name = "DeviceTranslations_vPatientDetail", Storage = "_vPatientDetails", ThisKey = "DeviceID", OtherKey = "DeviceID")]
        public EntitySet<vPatientDetail> vPatientDetails
        {
            get
            {
                return _vPatientDetails;
            }
            set
            {
                // Assign swaps the contents, not the instance, so the attach and detach callbacks
                // keep working.
                _vPatientDetails.Assign(value);
            }
        }

        /// <summary>
        /// This association follows the same DeviceID-only join and callback rules as
        /// vPatientDetails.
        /// </summary>
        [Association(Name = "DeviceTranslations_vPatientDetail_ExternalOnly", Storage = "_vPatientDetail_ExternalOnlies", ThisKey = "DeviceID", OtherKey = "DeviceID")]
        public EntitySet<vPatientDetail_ExternalOnly> vPatientDetail_ExternalOnlies
        {
            get
            {
                return _vPatientDetail_ExternalOnlies;
            }
            set
            {
                _vPatientDetail_ExternalOnlies.Assign(value);
            }
        }
    }
}
