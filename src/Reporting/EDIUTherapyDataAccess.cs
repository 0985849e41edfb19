/*
 * Satisfies ITherapyDataAccess for EDIU while doing real work in only two methods:
 * GetPatientIDByInteraction runs a stored procedure on the DBEncore connection, and
 * GetIntendedLeakTable builds a fixed dictionary in memory. Every other method throws
 * NotImplementedException as soon as it is called, whatever its arguments, so code holding this
 * class through the interface must not reach those members. The class keeps no state of its own,
 * and each call stands alone.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Encore.DAL.Interface.Reporting;
using Encore.DataContainers;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;
using Zentevik.Obtedex.TherapyDataContainers.Exception;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;

namespace Encore.DAL.SQLServer.Reporting
{
    /// <summary>
    /// Therapy data access used for EDIU; most members are not supported.
    /// </summary>
    public sealed class EDIUTherapyDataAccess : DALBase, ITherapyDataAccess
    {
        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public EDIUTherapyDataAccess()
        {
        }

        #endregion

        #region ITherapyDataAccess Members

        /// <summary>
        /// Not needed for EDIU.
        /// </summary>
        public IList<CNAMBillingReportData> GetCNAMBillingReportData(int companyID)
        {
            // Calling this always throws, so the billing report cannot be produced through this
            // class.
            throw new NotImplementedException("Not needed for EDIU.");
        }

        /// <summary>
        /// The suppressions silence the unused-parameter analysis for each argument, since this
        /// overload ignores all of them and only throws.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "patientId")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "startDate")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "tzOffset")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "endDate")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "downloadDateTimes")]
        public TherapySessions GetTherapyData(int patientId, DateTime startDate, DateTime endDate,
                                              double tzOffset,
                                              IDictionary<DateTime, DateTime> downloadDateTimes) 
        {
            throw new NotImplementedException("GetTherapyData not implemented.");
        }

        /// <summary>
        /// Like the overload above, the interaction-based overload ignores its three arguments and
        /// throws on every call.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "tzOffset")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "interactionID")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "downloadDateTimes")]
        public TherapySessions GetTherapyData(
            int        interactionID,
            double     tzOffset,
            IDictionary<DateTime, DateTime> downloadDateTimes) 
        {
            throw new NotImplementedException("GetTherapyData not implemented.");
        }

        public int GetPatientIDByInteraction(int interactionID)
        {
            int patientId = 0;

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetPatientIDByInteraction"))
                {
                    wrapper.AddInParameter("@InteractionID", System.Data.SqlDbType.Int, interactionID);
                    // The output parameter is 4 bytes wide to hold an int; ExecuteNonQuery is
                    // enough because no rows are read.
                    wrapper.AddOutParameter("@PatientID", System.Data.SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(wrapper);
                    // Reading after ExecuteNonQuery matters, because the output parameter only
                    // carries the procedure's value once the command has run.
                    patientId = Utility.GetSafeInt(wrapper.GetParameterValue("@PatientID"));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the try, including one from creating the command, is rethrown as
                // DataAccessException with the interaction id in the message and the cause kept as
                // inner exception.
                throw new DataAccessException(
                    "Could not retrieve the PatientId for InteractionId: " + interactionID, ex);
            }

            return patientId;
        }

        /// <summary>
        /// Not implemented at this time.
        /// </summary>
        public int GetPatientIDByPrescription(int prescriptionID)
        {
            // Unlike the interaction lookup, the prescription lookup is not supported here and
            // throws on every call.
            throw new NotImplementedException("GetPatientIDByPrescription not implemented.");
        }

        #region Cross Patient

        /// <summary>
        /// Not implemented for EDIU at this time.
        /// </summary>
        public System.Data.DataSet GetCrossPatientData(int companyId, string offices, string orderBy, string filterBy, string includeInactive)
        {
            // The cross-patient members all throw, so cross-patient reports cannot be built from
            // this class.
            throw new NotImplementedException("GetCrossPatientData not implemented.");
        }

        /// <summary>
        /// Not implemented for EDIU at this time.
        /// </summary>
        public System.Data.DataSet GetCrossPatientStatistics(int companyId, System.Data.DataTable dtPatientIds, string field, System.DateTime startDate, System.DateTime endDate, int minimumComplianceHours, bool processAllData)
        {
            throw new NotImplementedException("GetCrossPatientStatistics not implemented.");
        }

        #region Phoned-in Compliance Cross Patient

        /// <summary>
        /// Not implemented for EDIU at this time.
        /// </summary>
        public System.Data.DataTable GetCrossPatientPhonedInComplianceData(string userName, int companyId, string offices, string orderBy, string filterBy, string includeInactive)
        {
            // The phoned-in compliance pair likewise throws before looking at any argument.
            throw new NotImplementedException("GetCrossPatientPhonedInComplianceData not implemented.");
        }

        /// <summary>
        /// Not implemented for EDIU at this time.
        /// </summary>
        public System.Data.DataSet GetCrossPatientPhonedInComplianceStatistics(string userName, int companyId, List<int> patientIds, string field, System.DateTime startDate, System.DateTime endDate)
        {
            throw new NotImplementedException("GetCrossPatientPhonedInComplianceStatistics not implemented.");
        }

        #endregion

        #endregion

        #region IDataAccess Members

        /// <summary>
        /// Not implemented.
        /// </summary>
        public DeviceDataSource mapDeviceDataSource(DalDeviceDataSource dalDeviceDataSource)
        {
            // Device source mapping throws here, unlike the switch-based mapping in
            // TherapyDataAccess.
            throw new NotImplementedException("mapDeviceDataSource not implemented.");
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a new dictionary built from the same fixed 73 pairs on every call, so a caller
        /// may change its copy without affecting later calls. Keys run from 40 to 400 in steps of
        /// 5, and the values never decrease, going from 17 up to 53. Only those keys exist: looking
        /// up 75 gives 23, while 42 is absent, so the indexer throws KeyNotFoundException and
        /// TryGetValue returns false.
        /// </summary>
        public IDictionary<int, int> GetIntendedLeakTable()
        {
            Dictionary<int, int> intendedLeakTable = new Dictionary<int, int>();

            // Keys must stay distinct, because Add throws ArgumentException on a repeated key;
            // values may repeat, as 70 and 75 both map to 23.
            intendedLeakTable.Add(40, 17);
            intendedLeakTable.Add(45, 18);
            intendedLeakTable.Add(50, 19);
            intendedLeakTable.Add(55, 20);
            intendedLeakTable.Add(60, 21);
            intendedLeakTable.Add(65, 22);
            intendedLeakTable.Add(70, 23);
            intendedLeakTable.Add(75, 23);
            intendedLeakTable.Add(80, 24);
            intendedLeakTable.Add(85, 25);
            intendedLeakTable.Add(90, 25);
            intendedLeakTable.Add(95, 26);
            intendedLeakTable.Add(100, 27);
            intendedLeakTable.Add(105, 27);
            intendedLeakTable.Add(110, 28);
            intendedLeakTable.Add(115, 29);
            intendedLeakTable.Add(120, 29);
            intendedLeakTable.Add(125, 30);
            intendedLeakTable.Add(130, 30);
            intendedLeakTable.Add(135, 31);
            intendedLeakTable.Add(140, 32);
            intendedLeakTable.Add(145, 32);
            intendedLeakTable.Add(150, 33);
            intendedLeakTable.Add(155, 33);
            intendedLeakTable.Add(160, 34);
            intendedLeakTable.Add(165, 34);
            intendedLeakTable.Add(170, 35);
            intendedLeakTable.Add(175, 35);
            intendedLeakTable.Add(180, 36);
            intendedLeakTable.Add(185, 36);
            intendedLeakTable.Add(190, 37);
            intendedLeakTable.Add(195, 37);
            intendedLeakTable.Add(200, 38);
            intendedLeakTable.Add(205, 38);
            intendedLeakTable.Add(210, 39);
            intendedLeakTable.Add(215, 39);
            intendedLeakTable.Add(220, 40);
            intendedLeakTable.Add(225, 40);
            intendedLeakTable.Add(230, 41);
            intendedLeakTable.Add(235, 41);
            intendedLeakTable.Add(240, 41);
            intendedLeakTable.Add(245, 42);
            intendedLeakTable.Add(250, 42);
            intendedLeakTable.Add(255, 43);
            intendedLeakTable.Add(260, 43);
            intendedLeakTable.Add(265, 43);
            intendedLeakTable.Add(270, 44);
            intendedLeakTable.Add(275, 44);
            intendedLeakTable.Add(280, 45);
            intendedLeakTable.Add(285, 45);
            intendedLeakTable.Add(290, 45);
            intendedLeakTable.Add(295, 46);
            intendedLeakTable.Add(300, 46);
            intendedLeakTable.Add(305, 47);
            intendedLeakTable.Add(310, 47);
            intendedLeakTable.Add(315, 47);
            intendedLeakTable.Add(320, 48);
            intendedLeakTable.Add(325, 48);
            intendedLeakTable.Add(330, 48);
            intendedLeakTable.Add(335, 49);
            intendedLeakTable.Add(340, 49);
            intendedLeakTable.Add(345, 49);
            intendedLeakTable.Add(350, 50);
            intendedLeakTable.Add(355, 50);
            intendedLeakTable.Add(360, 51);
            intendedLeakTable.Add(365, 51);
            intendedLeakTable.Add(370, 51);
            intendedLeakTable.Add(375, 52);
            intendedLeakTable.Add(380, 52);
            intendedLeakTable.Add(385, 52);
            intendedLeakTable.Add(390, 53);
            intendedLeakTable.Add(395, 53);
            intendedLeakTable.Add(400, 53);

            // The result has the same shape as the Pressure-to-IntendedLeak map that
            // TherapyDataAccess reads from its GetIntendedLeakTable procedure.
            return intendedLeakTable;
        }

        #endregion
    } // End of class EDIUTherapyDataAccess
} // End of namespace Encore.DAL.SQLServer.Reporting
