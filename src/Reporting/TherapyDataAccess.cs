/*
 * Reads therapy-related reporting data from the DBEncore database through stored procedures, and
 * maps the data layer's device source enum onto the therapy container enum. Each query method
 * creates a command wrapper, binds named parameters, runs it, and converts the result into
 * containers, plain ints, DataSets or a DataTable; any exception inside the try is rethrown as
 * DataAccessException with the original as its inner exception. The two methods that stream rows
 * through an IDataReader call DBEncore.Disconnect in a finally block after the reader and command
 * are disposed, so the connection is released whether the read succeeds or fails.
 * mapDeviceDataSource needs no database and throws TherapyDeviceDataException for any source it
 * does not list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Encore.DAL;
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
    /// This class retrieves device data which is then used to build therapy
    /// data containers.
    /// </summary>
    public sealed class TherapyDataAccess : DALBase, ITherapyDataAccess
    {
        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public TherapyDataAccess()
        {
        }

        #endregion

        #region ITherapyDataAccess Members

        /// <summary>
        /// Builds one CNAMBillingReportData per row returned for the company; an empty result gives
        /// an empty list, never null.
        /// </summary>
        public IList<CNAMBillingReportData> GetCNAMBillingReportData(int companyID)
        {
            IList<CNAMBillingReportData> results = new List<CNAMBillingReportData>();

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetCNAMBillingReportData"))
                {
                    wrapper.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);

                    // The reader is disposed before the finally block disconnects, because its
                    // using block ends inside the try.
                    using (System.Data.IDataReader reader = DBEncore.GetDataReader(wrapper))
                    {
                        while (reader.Read())
                        {
                            // Column names differ from property names in several places: for
                            // example, DeviceSerial fills DeviceSerialNumber, ConnectedTime fills
                            // TotalUsage, ModemSerialNumber fills ModemEncoreID, and the column
                            // literally named Compliant? fills Compliant. A renamed or missing
                            // column makes the lookup by name throw, and that failure is wrapped
                            // as DataAccessException.
                            CNAMBillingReportData reportData = new CNAMBillingReportData();
                            reportData.CompanyName = Utility.GetSafeString(reader["CompanyName"]);
                            reportData.DeviceSerialNumber = Utility.GetSafeString(reader["DeviceSerial"]);
                            reportData.ModemEncoreID = Utility.GetSafeString(reader["ModemSerialNumber"]);
                            reportData.PatientLastName = Utility.GetSafeString(reader["PatientLastName"]);
                            reportData.PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]);
                            reportData.PatientDateOfBirth = Utility.GetSafeDateTime(reader["DateOfBirth"]);
                            reportData.SetupDate = Utility.GetSafeDateTime(reader["SetupDate"]);
                            reportData.BillingStartDate = Utility.GetSafeDateTime(reader["BillingDate"]);
                            reportData.CycleStartDate = Utility.GetSafeDateTime(reader["CycleStart"]);
                            reportData.CycleEndDate = Utility.GetSafeDateTime(reader["CycleEnd"]);
                            reportData.TotalUsage = Utility.GetSafeDouble(reader["ConnectedTime"]);
                            // No threshold is applied in this code; the DayWith3OrMore count
                            // arrives ready-made, and ComplianceBillingCycle is stored as
                            // ReimbursementCode.
                            reportData.DaysMeetingUsageThreshold = Utility.GetSafeInt(reader["DayWith3OrMore"]);
                            reportData.Compliant = Utility.GetSafeBoolean(reader["Compliant?"]);
                            reportData.ReimbursementCode = Utility.GetSafeString(reader["ComplianceBillingCycle"]);
                            reportData.ModelNumber = Utility.GetSafeString(reader["DeviceModel"]);
                            results.Add(reportData);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve CNAM Billiing data for " + companyID, ex);
            }
            finally
            {
                // Runs on success and on failure, after the exception has been wrapped, so a
                // thrown DataAccessException still leaves the connection disconnected.
                this.DBEncore.Disconnect();
            }

            return results;
        }

        public int GetPatientIDByInteraction(int interactionID)
        {
            int patientId = 0;

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetPatientIDByInteraction"))
                {
                    wrapper.AddInParameter("@InteractionID", System.Data.SqlDbType.Int, interactionID);
                    wrapper.AddOutParameter("@PatientID", System.Data.SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(wrapper);
                    patientId = Utility.GetSafeInt(wrapper.GetParameterValue("@PatientID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve the PatientId for InteractionId: " + interactionID, ex);
            }

            return patientId;
        }

        /// <summary>
        /// Uses the same pattern as the interaction lookup, keyed by prescription id through
        /// GetPatientIDByPrescription.
        /// </summary>
        public int GetPatientIDByPrescription(int prescriptionID)
        {
            int patientId = 0;

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetPatientIDByPrescription"))
                {
                    wrapper.AddInParameter("@PrescriptionID", System.Data.SqlDbType.Int, prescriptionID);
                    wrapper.AddOutParameter("@PatientID", System.Data.SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(wrapper);
                    patientId = Utility.GetSafeInt(wrapper.GetParameterValue("@PatientID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve the PatientId for PrescriptionId: " + prescriptionID, ex);
            }

            return patientId;
        }

        #region Cross Patient

        /// <summary>
        /// The suppressed dispose analysis concerns the DataSet that is returned; ownership passes
        /// to the caller, who has to dispose it.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public System.Data.DataSet GetCrossPatientData(int companyId, string offices, string orderBy, string filterBy, string includeInactive)
        {
            System.Data.DataSet dsCrossPatientData = new System.Data.DataSet();

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetCrossPatientData"))
                {
                    // The username comes from this.Username, not from an argument, so the results
                    // depend on the Username this instance carries.
                    wrapper.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, this.Username);
                    // companyId is an int but is bound as BigInt, which widens it without loss.
                    wrapper.AddInParameter("@CompanyID", System.Data.SqlDbType.BigInt, companyId);
                    wrapper.AddInParameter("@Offices", System.Data.SqlDbType.NVarChar, offices);
                    wrapper.AddInParameter("@FilterBy", System.Data.SqlDbType.NVarChar, filterBy);
                    wrapper.AddInParameter("@IncludeInactive", System.Data.SqlDbType.NVarChar, includeInactive);
                    wrapper.AddInParameter("@OrderBy", System.Data.SqlDbType.NVarChar, orderBy);
                    dsCrossPatientData = this.DBEncore.GetDataSet(wrapper);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve cross patient data for company " + companyId, ex);
            }

            return dsCrossPatientData;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public System.Data.DataSet GetCrossPatientStatistics(int companyId, System.Data.DataTable dtPatientIds, string field, System.DateTime startDate, System.DateTime endDate, int minimumComplianceHours, bool processAllData)
        {
            System.Data.DataSet dsCrossPatientData = new System.Data.DataSet();

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetCrossPatientStatistics"))
                {
                    // increase the timeout to 10 minutes for new cross-pt reports
                    wrapper.CommandTimeout = 600;

                    // dtPatientIds is sent as a table-valued parameter of the dbo.udtEntitySetting
                    // type, so its columns must match that type's definition in the database.
                    wrapper.AddInParameter("@EntityList", "dbo.udtEntitySetting", dtPatientIds);
                    wrapper.AddInParameter("@CompanyID", System.Data.SqlDbType.BigInt, companyId);
                    // startDate and endDate are bound as SQL DateTime, whose range is narrower
                    // than .NET DateTime, so a value such as DateTime.MinValue fails when the
                    // command runs and surfaces as DataAccessException.
                    wrapper.AddInParameter("@StartTime", System.Data.SqlDbType.DateTime, startDate);
                    wrapper.AddInParameter("@EndTime", System.Data.SqlDbType.DateTime, endDate);
                    // processAllData goes through as a SQL bit, with true becoming 1.
                    wrapper.AddInParameter("@ProcessAllData", System.Data.SqlDbType.Bit, processAllData);
                    dsCrossPatientData = this.DBEncore.GetDataSet(wrapper);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve cross patient statistics for company " + companyId, ex);
            }

            return dsCrossPatientData;
        }

        #region Phoned-in Compliance Cross Patient

        /// <summary>
        /// Returns only the first table of the procedure's result, detached from its DataSet.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public System.Data.DataTable GetCrossPatientPhonedInComplianceData(string userName, int companyId, string offices, string orderBy, string filterBy, string includeInactive)
        {
            System.Data.DataTable dtPhonedInCompliance = new System.Data.DataTable();

            try
            {
                //Call Lookup stored procedure
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetCrossPatientPhonedInComplianceData"))
                {
                    wrapper.AddInParameter("@UserName", System.Data.SqlDbType.NVarChar, userName);
                    wrapper.AddInParameter("@CompanyID", System.Data.SqlDbType.BigInt, companyId);
                    wrapper.AddInParameter("@Offices", System.Data.SqlDbType.NVarChar, offices);
                    wrapper.AddInParameter("@FilterBy", System.Data.SqlDbType.NVarChar, filterBy);
                    wrapper.AddInParameter("@IncludeInactive", System.Data.SqlDbType.NVarChar, includeInactive);
                    wrapper.AddInParameter("@OrderBy", System.Data.SqlDbType.NVarChar, orderBy);
                    using (System.Data.DataSet ds = this.DBEncore.GetDataSet(wrapper))
                    {
                        // A DataTable can belong to only one DataSet, and this DataSet is disposed
                        // by the using block, so the first table is copied into a standalone table
                        // that survives. If the procedure returns no result set, Tables[0] throws
                        // and the error is wrapped.
                        dtPhonedInCompliance = ds.Tables[0].Copy();
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve cross patient phoned-in compliance data for company " + companyId, ex);
            }

            return dtPhonedInCompliance;
        }

        /// <summary>
        /// Sends the patient ids as a table-valued parameter and returns the whole DataSet to the
        /// caller.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public System.Data.DataSet GetCrossPatientPhonedInComplianceStatistics(string userName, int companyId, List<int> patientIds, string field, System.DateTime startDate, System.DateTime endDate)
        {
            System.Data.DataSet dsResults = new System.Data.DataSet();
            // The id table is built before the try, so an exception from GetTableFromIDS reaches
            // the caller unwrapped rather than as DataAccessException.
            System.Data.DataTable dtPatientIds = Utility.GetTableFromIDS(patientIds, "PatientIds", "PatientID");

            try
            {
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetCrossPatientPhonedInComplianceStatistics"))
                {
                    wrapper.AddInParameter("UserName", System.Data.SqlDbType.NVarChar, userName);
                    // dbo.GenIDs is the database table type the ids travel as, so the table built
                    // above must fit its columns.
                    wrapper.AddInParameter("@dtPatientIDs", "dbo.GenIDs", dtPatientIds);
                    wrapper.AddInParameter("@CompanyID", System.Data.SqlDbType.BigInt, companyId);
                    wrapper.AddInParameter("@StartTime", System.Data.SqlDbType.DateTime, startDate);
                    wrapper.AddInParameter("@EndTime", System.Data.SqlDbType.DateTime, endDate);
                    dsResults = this.DBEncore.GetDataSet(wrapper);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve cross patient statistics for company " + companyId, ex);
            }

            return dsResults;
        }

        #endregion

        #endregion

        #region IDataAccess Members

        /// <summary>
        /// Translates a DalDeviceDataSource to the matching DeviceDataSource member, one case per
        /// listed source; every case assigns and the default throws, so UNKNOWN is never returned.
        /// </summary>
        public DeviceDataSource mapDeviceDataSource(DalDeviceDataSource dalDeviceDataSource)
        {
            DeviceDataSource newDeviceDataSource = DeviceDataSource.UNKNOWN;

            DalDeviceDataSource deviceSource = dalDeviceDataSource;

            switch (deviceSource)
            {
                // Names mostly match one to one; the two mixed-case sources here map to upper-case
                // names with underscores.
                case DalDeviceDataSource.DreamStation:
                    newDeviceDataSource = DeviceDataSource.DREAM_STATION;
                    break;
                case DalDeviceDataSource.DreamStation2:
                    newDeviceDataSource = DeviceDataSource.DREAM_STATION2;
                    break;
                case DalDeviceDataSource.E30:
                    newDeviceDataSource = DeviceDataSource.E30;
                    break;
                case DalDeviceDataSource.E30_CCM:
                    newDeviceDataSource = DeviceDataSource.E30_CCM;
                    break;
                case DalDeviceDataSource.E30_PASSIVE:
                    newDeviceDataSource = DeviceDataSource.E30_PASSIVE;
                    break;
                case DalDeviceDataSource.E30_2:
                    newDeviceDataSource = DeviceDataSource.E30_2;
                    break;
                case DalDeviceDataSource.E30_CCM_2:
                    newDeviceDataSource = DeviceDataSource.E30_CCM_2;
                    break;
                case DalDeviceDataSource.E30_PASSIVE2:
                    newDeviceDataSource = DeviceDataSource.E30_PASSIVE2;
                    break;
                case DalDeviceDataSource.E30_3:
                    newDeviceDataSource = DeviceDataSource.E30_3;
                    break;
                case DalDeviceDataSource.E30_4:
                    newDeviceDataSource = DeviceDataSource.E30_4;
                    break;
                case DalDeviceDataSource.E20:
                    newDeviceDataSource = DeviceDataSource.E20;
                    break;
                case DalDeviceDataSource.E20_PASSIVE:
                    newDeviceDataSource = DeviceDataSource.E20_PASSIVE;
                    break;
                case DalDeviceDataSource.E30_GATEWAY:
                    newDeviceDataSource = DeviceDataSource.E30_GATEWAY;
                    break;
                case DalDeviceDataSource.E30_PASSIVE_RAI:
                    newDeviceDataSource = DeviceDataSource.E30_PASSIVE_RAI;
                    break;
                case DalDeviceDataSource.E20_PASSIVE_RAI:
                    newDeviceDataSource = DeviceDataSource.E20_PASSIVE_RAI;
                    break;
                // NONE is a listed source and maps to DeviceDataSource.NONE rather than throwing.
                case DalDeviceDataSource.NONE:
                    newDeviceDataSource = DeviceDataSource.NONE;
                    break;
                case DalDeviceDataSource.DS2:
                    newDeviceDataSource = DeviceDataSource.DS2;
                    break;
                case DalDeviceDataSource.E30_5:
                    newDeviceDataSource = DeviceDataSource.E30_5;
                    break;
                case DalDeviceDataSource.TEST_DREAM_STATION_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_DREAM_STATION_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_DREAM_STATION2_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_DREAM_STATION2_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_E30_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_E30_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_E20_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_E20_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_SLEEPSTYLE_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_SLEEPSTYLE_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_DS2_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_DS2_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.SYSTEM_ONE_60_SERIES:
                    newDeviceDataSource = DeviceDataSource.SYSTEM_ONE_60_SERIES;
                    break;
                case DalDeviceDataSource.ALICE_500:
                    newDeviceDataSource = DeviceDataSource.ALICE_500;
                    break;
                case DalDeviceDataSource.TEST_SYSTEM_ONE_60_SERIES_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_SYSTEM_ONE_60_SERIES_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_ALICE_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_ALICE_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.SYSTEM_ONE_ASV4:
                    newDeviceDataSource = DeviceDataSource.SYSTEM_ONE_ASV4;
                    break;
                case DalDeviceDataSource.SIMPLUS:
                    newDeviceDataSource = DeviceDataSource.SIMPLUS;
                    break;
                case DalDeviceDataSource.SYSTEM_ONE_ASV30:
                    newDeviceDataSource = DeviceDataSource.SYSTEM_ONE_ASV30;
                    break;
                case DalDeviceDataSource.TEST_SYSTEM_ONE_ASV4_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_SYSTEM_ONE_ASV4_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_SIMPLUS_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_SIMPLUS_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.TEST_SYSTEM_ONE_ASV30_MANUAL_ENTRY:
                    newDeviceDataSource = DeviceDataSource.TEST_SYSTEM_ONE_ASV30_MANUAL_ENTRY;
                    break;
                case DalDeviceDataSource.INVACARE_SOLO:
                    newDeviceDataSource = DeviceDataSource.INVACARE_SOLO;
                    break;
                case DalDeviceDataSource.INVACARE_SOLO_RAI:
                    newDeviceDataSource = DeviceDataSource.INVACARE_SOLO_RAI;
                    break;
                // Any DalDeviceDataSource value not listed, including a newly added enum member or
                // an undefined integer cast to the enum, throws TherapyDeviceDataException, so
                // each new source needs its own case here.
                default:
                    throw new TherapyDeviceDataException("DAL - trouble mapping device data source");
            }
            return newDeviceDataSource;
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the intended-leak lookup from the GetIntendedLeakTable procedure, mapping each
        /// row's Pressure to its IntendedLeak; EDIUTherapyDataAccess returns a fixed table of the
        /// same shape instead.
        /// </summary>
        public IDictionary<int, int> GetIntendedLeakTable()
        {
            IDictionary<int, int> intendedLeakMap = new Dictionary<int, int>();
            try
            {

                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand("GetIntendedLeakTable"))
                {
                   
                    using (System.Data.IDataReader reader = DBEncore.GetDataReader(wrapper))
                    {
                        while (reader.Read())
                        {
                            int pressure = Utility.GetSafeInt(reader["Pressure"]);
                            int intendedLeak = Utility.GetSafeInt(reader["IntendedLeak"]);
                            // The indexer, unlike Add, lets a repeated pressure overwrite the
                            // earlier one: rows (40, 17) then (40, 18) leave 40 mapped to 18.
                            intendedLeakMap[pressure] = intendedLeak;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve intended leak table", ex);
            }
            finally
            {
                // Disconnect runs after the reader is disposed, on success and failure alike.
                this.DBEncore.Disconnect();
            }

            // An empty result set yields an empty dictionary, not null.
            return intendedLeakMap;
        }

        #endregion
    }
}
