/*
 * Loads and stores phone-in compliance interaction records through stored procedures. The two load
 * methods differ only in the procedure and the key they send. Both start from a new empty
 * container, fill it from the first returned row through PopulatePhoneInCompliance, and return it
 * even when no row matches. Save hands the container to InsertPhoneInCompliance, which sends each
 * therapy figure as a parameter and writes the interaction ID returned by the database back into
 * the same container. Each public method wraps any exception in the aliased DataAccessException.
 */
using System;
using System.Data;
using Encore.DataContainers;
using Encore.DAL.Interface;
using Encore.DAL.Interface.PhoneInCompliance;
using Encore.SqlServer.Contract;
using EException = Encore.Exception;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.PhoneInCompliance
{
    /// <summary>
    /// Phone In Compliance DataAccess Class
    /// </summary>
    public class PhoneInComplianceDataAccess 
        : DALBase, IPhoneInComplianceDataAccess, IDataSave<PhoneInComplianceInteractionData>
    {
        /// <summary>
        /// Constructor
        ///</summary>
        public PhoneInComplianceDataAccess()
        {}

        /// <summary>
        /// Load the Modem Phone In Compliance Data based on interaction ID
        /// </summary>
        /// <param name="interactionID"></param>
        /// <returns></returns>
        public PhoneInComplianceInteractionData LoadByInteractionID(int interactionID)
        {
            // Created before the query, so an interaction ID with no match yields an unpopulated
            // container instead of null.
            PhoneInComplianceInteractionData phoneInCompliance = new PhoneInComplianceInteractionData();
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetPhoneInComplianceByInteractionID"))
                {
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    using (DataTable dataTable = DBEncore.GetDataTable(command))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            // Only the first row is copied; any additional rows are ignored.
                            PopulatePhoneInCompliance(dataTable.Rows[0], 
                                phoneInCompliance);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Catches every exception type, including errors raised while mapping columns, and
                // rethrows it with the original as the inner exception.
                throw new EException.DataAccessException(
                    "Could not retrieve PhoneIn Compliance by Interaction ID.", e);
            }

            return phoneInCompliance;
        }

        /// <summary>
        /// Load the Phone In Compliance Data based on patient Id
        /// </summary>
        /// <param name="patientID"></param>
        /// <returns></returns>
        public PhoneInComplianceInteractionData LoadByPatientID(int patientID)
        {
            // Behaves like LoadByInteractionID when nothing is found. If a patient has several
            // interactions, only the first row is read, so which one is returned depends on the
            // row order GetPhoneInComplianceByPatientID produces.
            PhoneInComplianceInteractionData phoneInCompliance = new PhoneInComplianceInteractionData();
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetPhoneInComplianceByPatientID"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (DataTable dataTable = DBEncore.GetDataTable(command))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            PopulatePhoneInCompliance(dataTable.Rows[0], phoneInCompliance);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new EException.DataAccessException(
                    "Could not retrieve PhoneIn Compliance by Patient Id.", e);
            }

            return phoneInCompliance;
        }

        /// <summary>
        /// Saves the Modem Data
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="username"></param>
        public void Save(PhoneInComplianceInteractionData dataContainer, string username)
        {
            try
            {
                // There is no update branch: every call inserts, whether or not the container came
                // from a load.
                InsertPhoneInCompliance(dataContainer, username);
            }
            catch (System.Exception e)
            {
                throw new EException.DataAccessException(
                    "Could not insert phone in compliance data.", e);
            }
        }

        /// <summary>
        /// Populate the PhoneIn Compliance data
        /// </summary>
        /// <param name="dr">The datarow to transfer the data from</param>
        /// <param name="dataContainer">The data container to populate</param>
        private void PopulatePhoneInCompliance(DataRow dr,
            PhoneInComplianceInteractionData dataContainer)
        {
            // Does nothing when either argument is null. Both load methods pass a non-null
            // container, plus a row only after checking that one exists.
            if (dr != null && dataContainer != null)
            {
                dataContainer.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                dataContainer.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                dataContainer.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                dataContainer.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                dataContainer.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                // Several column names differ from the property names, for example CreatedBy,
                // HumidifierSettings, TherapyHours7DayAvg and the Sessions4Hours columns. Renaming
                // either side means updating this mapping and the insert parameters together.
                dataContainer.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);

                dataContainer.TherapyStartDate = Utility.GetSafeDateTime(dr["TherapyStartDate"]); 
                dataContainer.TotalBlowerHours = Utility.GetSafeDouble(dr["TotalBlowerHours"]); 
                dataContainer.TotalSessions4Hours = Utility.GetSafeInt(dr["TotalSessions4Hours"]); 
               dataContainer.TotalTherapyHours = Utility.GetSafeDouble(dr["TotalTherapyHours"]); 
                dataContainer.Checksum = Utility.GetSafeInt(dr["Checksum"]);
                dataContainer.HumidifierSetting = Utility.GetSafeInt(dr["HumidifierSettings"]);
                dataContainer.TherapyHours7DayAverage = Utility.GetSafeDouble(dr["TherapyHours7DayAvg"]); 
                dataContainer.TherapyHours30DayAverage = Utility.GetSafeDouble(dr["TherapyHours30DayAvg"]); 
                dataContainer.SessionsMoreThan4HoursIn7Days = Utility.GetSafeInt(dr["Sessions4HoursIn7Days"]); 
                dataContainer.SessionsMoreThan4HoursIn30Days = Utility.GetSafeInt(dr["Sessions4HoursIn30Days"]); 

                // MarkOld is reached only after every field has been copied. A container whose
                // lookup found no row, or whose mapping threw part way through, is never marked.
                dataContainer.MarkOld();
            }
        }

        /// <summary>
        /// Insert PhoneIn Compliance
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="userName"></param>
        private void InsertPhoneInCompliance(
            PhoneInComplianceInteractionData dataContainer,
            string userName
            )
        {
            // This method has no try/catch of its own; its errors reach Save, which wraps them.
            using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("InsertPhoneInCompliance"))
            {
                command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                command.AddInParameter("@PatientID", SqlDbType.Int, 
                    dataContainer.PatientID);
                command.AddInParameter("@InteractionTypeID", SqlDbType.Int, 
                    dataContainer.InteractionType);
                // A date that Utility.IsSqlDateTime rejects is sent as DBNull instead of the raw
                // DateTime, so such a value is stored as NULL. The same test is applied to
                // TherapyStartDate below.
                command.AddInParameter("@InteractionTime", SqlDbType.DateTime, 
                    Utility.IsSqlDateTime(dataContainer.InteractionTime) ? (object)dataContainer.InteractionTime : DBNull.Value);
                command.AddInParameter("@TotalTherapyHours", SqlDbType.Float, 
                    dataContainer.TotalTherapyHours);
                command.AddInParameter("@TotalSessions4Hours", SqlDbType.Int, 
                    dataContainer.TotalSessions4Hours);
                command.AddInParameter("@Checksum", SqlDbType.Int, 
                    dataContainer.Checksum);
                command.AddInParameter("@HumidifierSettings", SqlDbType.Int, 
                    dataContainer.HumidifierSetting);
                command.AddInParameter("@TotalBlowerHours", SqlDbType.Float, 
                    dataContainer.TotalBlowerHours);
                command.AddInParameter("@TherapyStartDate", SqlDbType.DateTime, 
                    Utility.IsSqlDateTime(dataContainer.TherapyStartDate) ? (object)dataContainer.TherapyStartDate : DBNull.Value);
                command.AddInParameter("@TherapyHours7DayAvg", SqlDbType.Float, 
                    dataContainer.TherapyHours7DayAverage);
                command.AddInParameter("@TherapyHours30DayAvg", SqlDbType.Float, 
                    dataContainer.TherapyHours30DayAverage);
                command.AddInParameter("@Sessions4HoursIn7Days", SqlDbType.Int, 
                    dataContainer.SessionsMoreThan4HoursIn7Days);
                command.AddInParameter("@Sessions4HoursIn30Days", SqlDbType.Int, 
                    dataContainer.SessionsMoreThan4HoursIn30Days);
				// This output parameter receives the new interaction's ID. It has to be declared
				// before execution for the value to come back.
				command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                
                // A creator ID of zero or less is treated as "no creator" and sent as NULL.
                if (dataContainer.CreatedByPersonID > 0)
                {
                    command.AddInParameter("@CreatedBy", SqlDbType.Int, 
                        dataContainer.CreatedByPersonID);
                }
                else
                {
                    // NOTE: Might not be necessary since I believe the database will 
                    //		 default this to NULL automatically.
                    command.AddInParameter("@CreatedBy", SqlDbType.Int, 
                        System.DBNull.Value);
                }

                DBEncore.ExecuteNonQuery(command);
                // Writes the ID from the output parameter back into the caller's container, so the
                // saved object can be used afterwards without reloading. For example, a container
                // passed in with InteractionID 0 comes back holding the ID the procedure assigned.
                dataContainer.InteractionID = Utility.GetSafeInt(command.GetParameterValue("@InteractionID"));
            }
        }
    }
}
