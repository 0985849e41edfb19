/*
 * Declares reporting queries over therapy data. It covers billing report rows, patient lookups by
 * interaction or prescription, cross-patient data and statistics as DataSets or DataTables, and
 * the intended leak table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Encore.DAL.Interface.Reporting
{
    public interface ITherapyDataAccess
    {
        IList<CNAMBillingReportData> GetCNAMBillingReportData(int companyID);

        int GetPatientIDByInteraction(int interactionID);

        int GetPatientIDByPrescription(int prescriptionID);

        /// <summary>
        /// offices, orderBy, filterBy and includeInactive are all passed as strings.
        /// </summary>
        DataSet GetCrossPatientData(int companyId, string offices, string orderBy, string filterBy, string includeInactive);

        /// <summary>
        /// Patient IDs go in as a DataTable here but as a List&lt;int&gt; in
        /// GetCrossPatientPhonedInComplianceStatistics.
        /// </summary>
        DataSet GetCrossPatientStatistics(int companyId, DataTable dtPatientIds, string field, DateTime startDate, DateTime endDate, int minimumComplianceHours, bool processAllData);

        DataTable GetCrossPatientPhonedInComplianceData(string userName, int companyId, string offices, string orderBy, string filterBy, string includeInactive);

        DataSet GetCrossPatientPhonedInComplianceStatistics(string userName, int companyId, List<int> patientIds, string field, DateTime startDate, DateTime endDate);

        /// <summary>
        /// Reverse of ITherapyDeviceDataAccess.mapDeviceDataSource.
        /// </summary>
        DeviceDataSource mapDeviceDataSource(DalDeviceDataSource dalDeviceDataSource);

        IDictionary<int, int> GetIntendedLeakTable();
    }
}
