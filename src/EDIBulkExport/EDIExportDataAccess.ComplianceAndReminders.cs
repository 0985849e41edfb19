/*
 * Reads phone-in compliance, compliance VIC, compliance VIC90 and reminder records from SQL Server
 * and returns each set grouped into per-patient lists keyed by patient ID. Each kind has two
 * overloads: one takes a company ID and returns every matching row for that company, and one takes
 * a patient ID list and sends it as a dbo.GenIDs table-valued parameter, filtering by the class's
 * CompanyID property. Every method runs a text query through DBEncore, maps each row with a
 * Populate helper, and groups rows in a dictionary. Failures become a DataAccessException, and
 * DBEncore.Disconnect runs in a finally block. Phone-in compliance first runs a schema probe to
 * pick its query, and both VIC90 methods query only when DoesTableExist reports the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.Reminder;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.DAL.Interface.EPBulkExport;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// Contains methods used to get EDI export specific data, such as reminder, for EP.
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region IEDIExportDAL Members

        #region PhoneInCompliance

        /// <summary>
        /// Gets all the PhoneInCompliance associated with a list of patients 
        /// </summary>
        /// <param name="patientIDS">The list of patient to be processed for EDI bulk export</param>
        /// <returns>Patients keyed by patient ID</returns>        
        public IDictionary<int, IList<PhoneInComplianceDT>> GetPhoneInComplianceInteractions(IList<int> patientIDS)
        {
            // Patient IDs with no matching rows get no key, so callers need TryGetValue or
            // ContainsKey rather than the indexer.
            IDictionary<int, IList<PhoneInComplianceDT>> interactions = new Dictionary<int, IList<PhoneInComplianceDT>>();
            try
            {
                // Stays empty until the schema probe below decides which of the two SELECT texts
                // to run.
                string sql = string.Empty;             
                // Starts at 0, so if the probe returned no row at all the query that reads the
                // four average columns would be chosen.
                int exists = 0;

                // The batch receives @tableColumnsExists as 1 and sets it to 0 when sys.columns
                // has at least one row with one of the four names on an object named
                // PhoneInCompliance. It then selects the value as a single row. OBJECT_NAME
                // matches the name alone, with no schema.
                string sqlTableColumnStoredProcs = @"IF EXISTS (SELECT 1 FROM sys.columns
                                    WHERE OBJECT_NAME(object_id) = 'PhoneInCompliance'
                                    AND name IN ('TherapyHours7DayAvg', 'TherapyHours30DayAvg', 'Sessions4HoursIn7Days','Sessions4HoursIn30Days'))
                                  BEGIN 
                   	                   SET @tableColumnsExists = 0
                                  END
                                    SELECT @tableColumnsExists";
                // The probe is a separate command that runs before the main query. Both go through
                // DBEncore, and Disconnect is called only once, in the finally block.
                using (ISqlCommandWrapper storeProcCmd = DBEncore.CreateCommand(CommandType.Text, sqlTableColumnStoredProcs))
                {
                    // The value 1 is the default the batch returns when none of the four columns
                    // is found.
                    storeProcCmd.AddInParameter("@tableColumnsExists", SqlDbType.Int, 1);                    
                    using (IDataReader reader = DBEncore.GetDataReader(storeProcCmd))
                    {
                        // The batch yields one row. If more rows came back, only the last value
                        // would be kept.
                        while (reader.Read())
                        {
                            exists = Convert.ToInt32(reader.GetInt32(0));
                        }
                    }
                }
                 // A flag of 0 selects the query that also reads the four average columns. Any
                 // other value selects the base query, which returns them as NULL.
                 if (exists == 0)
                 {
                   // The inner join to @PatientIDs limits rows to the listed patients. The join to
                   // PhoneInCompliance matches on both CompanyID and InteractionID, so an
                   // interaction with no PhoneInCompliance row is left out. The scalar subquery
                   // gives NULL for CreatedByPersonGuid when no Person row matches.
                   sql = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
                                    PhoneInCompliance.TotalTherapyHours,
                                    PhoneInCompliance.TotalSessions4Hours,
                                    PhoneInCompliance.TotalBlowerHours,
                                    PhoneInCompliance.Checksum,
                                    PhoneInCompliance.HumidifierSettings,
                                    PhoneInCompliance.TherapyStartDate,
                                    PhoneInCompliance.TherapyHours7DayAvg,
		                            PhoneInCompliance.TherapyHours30DayAvg,
		                            PhoneInCompliance.Sessions4HoursIn7Days,
		                            PhoneInCompliance.Sessions4HoursIn30Days
                                FROM    Interaction WITH (NOLOCK)
                                        INNER JOIN @PatientIDs patientIDtable
						                        ON patientIDtable.ID = Interaction.PatientID
                                        INNER JOIN PhoneInCompliance WITH (NOLOCK) ON Interaction.CompanyID = PhoneInCompliance.CompanyID
                                                                                AND Interaction.InteractionID = PhoneInCompliance.InteractionID
                                WHERE   Interaction.CompanyID = @CompanyID
                                ORDER BY PatientID,InteractionGUID ";
                 }
                 else 
                 {
                      // This query has the same joins, filter and order as the one above but
                      // returns the four average columns as NULL.
                      sql = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
                                    PhoneInCompliance.TotalTherapyHours,
                                    PhoneInCompliance.TotalSessions4Hours,
                                    PhoneInCompliance.TotalBlowerHours,
                                    PhoneInCompliance.Checksum,
                                    PhoneInCompliance.HumidifierSettings,
                                    PhoneInCompliance.TherapyStartDate,
                                    NULL AS TherapyHours7DayAvg, NULL AS TherapyHours30DayAvg, NULL AS Sessions4HoursIn7Days, NULL AS Sessions4HoursIn30Days
                                FROM    Interaction WITH (NOLOCK)
                                        INNER JOIN @PatientIDs patientIDtable
						                        ON patientIDtable.ID = Interaction.PatientID
                                        INNER JOIN PhoneInCompliance WITH (NOLOCK) ON Interaction.CompanyID = PhoneInCompliance.CompanyID
                                                                                AND Interaction.InteractionID = PhoneInCompliance.InteractionID
                                WHERE   Interaction.CompanyID = @CompanyID
                                ORDER BY PatientID,InteractionGUID ";
                 }

               
                {
                    // Builds a DataTable from the patient IDs with a column named ID, which the
                    // SQL joins on as patientIDtable.ID.
                    DataTable dt = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                    // Runs after the probe command has been disposed, using whichever query text
                    // was chosen above.
                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        // Uses the class's CompanyID property. The same value appears in the error
                        // message below.
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        // Passes the DataTable as a table-valued parameter of SQL type dbo.GenIDs.
                        // If an ID appears twice, the join yields identical rows that DISTINCT
                        // collapses.
                        cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", dt);

                        using (IDataReader reader = DBEncore.GetDataReader(cmd))
                        {
                            // Rows come ordered by PatientID and then InteractionGUID, so each
                            // patient's list keeps InteractionGUID order.
                            while (reader.Read())
                            {
                                PhoneInComplianceDT interaction = new PhoneInComplianceDT();
                                // The patient key is read from the raw row, separately from the
                                // mapped object.
                                int patientId = Utility.GetSafeInt(reader["PatientID"]);
                                // PopulatePhoneInCompliance maps the reader's current row,
                                // including the four average columns, which are NULL when the base
                                // query ran.
                                interaction = PopulatePhoneInCompliance(reader);
                                IList<PhoneInComplianceDT> patientInteractions;
                                // Groups rows by patient. For example, rows (7,a), (7,b), (9,c)
                                // give {7: [a, b], 9: [c]}.
                                bool found = interactions.TryGetValue(patientId, out patientInteractions);
                                if (found)
                                {
                                    // Adds to the list already stored for this patient, which is
                                    // the same object TryGetValue returned.
                                    interactions[patientId].Add(interaction);                                    
                                }
                                else
                                {
                                    patientInteractions = new List<PhoneInComplianceDT>();
                                    patientInteractions.Add(interaction);
                                    // Reached only when the key is absent, so this Add through the
                                    // KeyValuePair collection interface never meets a duplicate
                                    // key.
                                    interactions.Add(new KeyValuePair<int, IList<PhoneInComplianceDT>>(patientId, patientInteractions));                                    
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, from the probe, the table build, the query or the mapping, is
                // wrapped with the company ID and rethrown, so no partial dictionary is returned.
                throw new DataAccessException("Unable to retrieve PhoneInCompliance for a list of patients in company  : " + CompanyID, ex);
            }
            finally
            {
                // Runs on success and on failure, after the using blocks have already disposed the
                // readers and commands.
                DBEncore.Disconnect();
            }

            // Reached only when no exception was thrown. With no rows, the dictionary is empty.
            return interactions;
        }
        #endregion PhoneInCompliance

        #region ComplianceVic
        /// <summary>
        /// Gets all the ComplianceVic Intearctions associated with all the patients in the company
        /// </summary>
        /// <param name="companyID">The companyID of the ComplianceVic</param>
        /// <returns>Patients keyed by patient ID</returns>
        public IDictionary<int, IList<ComplianceVICDT>> GetComplianceVICInteractions(int companyID)
        {
            // Stays empty when the company has no ComplianceVIC rows.
            IDictionary<int, IList<ComplianceVICDT>> interactions = new Dictionary<int, IList<ComplianceVICDT>>();
            try
            {
                // No patient filter is used: every interaction of the company with a matching
                // ComplianceVIC row is returned. The join needs both CompanyID and InteractionID
                // to match.
                string sql = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                    ComplianceVIC.DaysMoreThan4Hours,
                                    ComplianceVIC.ProvidedBy,
			                        ComplianceVIC.RecordedBy,
			                        ComplianceVIC.Checkcode,
			                        ComplianceVIC.StartDateFromDevice
                                    FROM    Interaction WITH (NOLOCK)
                                            INNER JOIN ComplianceVIC WITH (NOLOCK) ON Interaction.CompanyID = ComplianceVIC.CompanyID
                                                                                    AND Interaction.InteractionID = ComplianceVIC.InteractionID
                                    WHERE   Interaction.CompanyID = @CompanyID
                                    ORDER BY PatientID, InteractionGUID";

                // A single query. Unlike phone-in compliance, there is no schema probe before it.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // This overload filters by its companyID argument, not by the CompanyID
                    // property.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            // The new instance is replaced by the mapped object two lines below.
                            ComplianceVICDT interaction = new ComplianceVICDT();
                            int patientId = Utility.GetSafeInt(reader["PatientID"]);
                            interaction = PopulateComplianceVIC(reader);
                            IList<ComplianceVICDT> patientInteractions;
                            // Same grouping as the other readers. Rows (3,x), (3,y) give {3: [x,
                            // y]}, in InteractionGUID order.
                            bool found = interactions.TryGetValue(patientId, out patientInteractions);
                            if (found)
                            {
                                interactions[patientId].Add(interaction);
                            }
                            else
                            {
                                patientInteractions = new List<ComplianceVICDT>();
                                patientInteractions.Add(interaction);
                                // Creates the list on a patient's first row. Later rows for that
                                // patient go through the branch above.
                                interactions.Add(new KeyValuePair<int, IList<ComplianceVICDT>>(patientId, patientInteractions));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message carries the argument companyID, the value used in the query.
                throw new DataAccessException("Unable to retrieve Compliance VIC for all patients in the company : " + companyID, ex);
            }
            finally
            {
                // Called whether the read succeeded or threw.
                DBEncore.Disconnect();
            }

            return interactions;
        }

        /// <summary>
        /// Gets all the ComplianceVic Intearctions associated with a list of patients 
        /// </summary>
        /// <param name="patientIDS">The list of patient to be processed for EDI bulk export</param>
        /// <returns>Patients keyed by patient ID</returns>         
        public IDictionary<int, IList<ComplianceVICDT>> GetComplianceVICInteractions(IList<int> patientIDS)
        {
            // Keys are only those patient IDs from the input that have at least one ComplianceVIC
            // row in the company.
            IDictionary<int, IList<ComplianceVICDT>> interactions = new Dictionary<int, IList<ComplianceVICDT>>();
            try
            {

                // The table is built inside the try, so a failure here is also wrapped as a
                // DataAccessException.
                DataTable dt = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                // JOIN here is an inner join. Rows need a listed patient ID, the CompanyID filter
                // and a ComplianceVIC row matching on both CompanyID and InteractionID.
                string sql = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Interaction.CreatedBy),
                                    ComplianceVIC.DaysMoreThan4Hours,
                                    ComplianceVIC.ProvidedBy,
			                        ComplianceVIC.RecordedBy,
			                        ComplianceVIC.Checkcode,
			                        ComplianceVIC.StartDateFromDevice
                                    FROM    Interaction WITH (NOLOCK)
                                            JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                            JOIN ComplianceVIC WITH (NOLOCK) ON Interaction.CompanyID = ComplianceVIC.CompanyID
                                                                                    AND Interaction.InteractionID = ComplianceVIC.InteractionID
                                    WHERE   Interaction.CompanyID = @CompanyID
                                    ORDER BY PatientID, InteractionGUID";

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // The company comes from the CompanyID property, because this overload takes
                    // only patient IDs.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // The table-valued parameter type dbo.GenIDs must match the DataTable's ID
                    // column built above.
                    cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", dt);

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ComplianceVICDT interaction = new ComplianceVICDT();
                            int patientId = Utility.GetSafeInt(reader["PatientID"]);
                            // PopulateComplianceVIC maps the same column list as the company-wide
                            // overload, so both return objects built the same way.
                            interaction = PopulateComplianceVIC(reader);
                            IList<ComplianceVICDT> patientInteractions;
                            // Groups rows per patient in reader order, sorted by PatientID and
                            // then InteractionGUID.
                            bool found = interactions.TryGetValue(patientId, out patientInteractions);
                            if (found)
                            {
                                interactions[patientId].Add(interaction);
                            }
                            else
                            {
                                patientInteractions = new List<ComplianceVICDT>();
                                patientInteractions.Add(interaction);
                                interactions.Add(new KeyValuePair<int, IList<ComplianceVICDT>>(patientId, patientInteractions));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Wraps any failure with the CompanyID property value that was used in the query.
                throw new DataAccessException("Unable to retrieve Compliance VIC for a list of patients in the company : " + CompanyID, ex);
            }
            finally
            {
                // Runs once per call, after both using blocks have closed.
                DBEncore.Disconnect();
            }

            return interactions;
        }
        #endregion ComplianceVic

        #region ComplianceVic90

        /// <summary>
        /// Gets all the ComplianceVic90 Intearctions associated with all the patients in the company
        /// </summary>
        /// <param name="companyID">The companyID of the ComplianceVic</param>
        /// <returns>Patients keyed by patient ID</returns>
        public IDictionary<int, IList<ComplianceVIC90DT>> GetComplianceVIC90Interactions(int companyID)
        {
            // When the table check fails, this empty dictionary is returned without running any
            // query.
            IDictionary<int, IList<ComplianceVIC90DT>> interactions = new Dictionary<int, IList<ComplianceVIC90DT>>();
            // The check sits outside the try block. An exception from DoesTableExist is not
            // wrapped as a DataAccessException, and Disconnect is not called on the path that
            // skips the query.
            if (DoesTableExist("ComplianceVIC90"))
            {
                try
                {
                    // Selects the VIC90 summary columns for every interaction in the company that
                    // has a ComplianceVIC90 row matching on CompanyID and InteractionID.
                    string sql = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                    ComplianceVIC90.CompliantDays,
                                    ComplianceVIC90.DaysWithUsage,
                                    ComplianceVIC90.StartDate,
                                    ComplianceVIC90.EndDate,
                                    ComplianceVIC90.Best30StartDate,
                                    ComplianceVIC90.Best30EndDate,
                                    ComplianceVIC90.Best30CompliantDays,
                                    ComplianceVIC90.AverageTherapyHoursPerDay,
                                    ComplianceVIC90.AverageCode,
                                    ComplianceVIC90.RangeAchieved,
                                    ComplianceVIC90.ProvidedBy,
                                    ComplianceVIC90.RecordedBy,
                                    ComplianceVIC90.VIC90Code
                                    FROM    Interaction WITH (NOLOCK)
                                            JOIN ComplianceVIC90 WITH (NOLOCK) ON Interaction.CompanyID = ComplianceVIC90.CompanyID
                                                                                    AND Interaction.InteractionID = ComplianceVIC90.InteractionID
                                    WHERE   Interaction.CompanyID = @CompanyID
                                    ORDER BY PatientID, InteractionGUID";

                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        // Filters by the companyID argument.
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader reader = DBEncore.GetDataReader(cmd))
                        {
                            // Rows are sorted by PatientID and then InteractionGUID, and each
                            // patient's list keeps that order.
                            while (reader.Read())
                            {
                                ComplianceVIC90DT interaction = new ComplianceVIC90DT();
                                int patientId = Utility.GetSafeInt(reader["PatientID"]);
                                // PopulateComplianceVIC90 maps the current row. The instance
                                // created on the line above is not used.
                                interaction = PopulateComplianceVIC90(reader);
                                IList<ComplianceVIC90DT> patientInteractions;
                                // Groups by patient. A patient seen first adds a new key, and
                                // later rows add to that patient's list.
                                bool found = interactions.TryGetValue(patientId, out patientInteractions);
                                if (found)
                                {
                                    interactions[patientId].Add(interaction);
                                }
                                else
                                {
                                    patientInteractions = new List<ComplianceVIC90DT>();
                                    patientInteractions.Add(interaction);
                                    interactions.Add(new KeyValuePair<int, IList<ComplianceVIC90DT>>(patientId, patientInteractions));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Only failures inside the try are wrapped. The table check above is outside
                    // it.
                    throw new DataAccessException("Unable to retrieve Compliance VIC 90 for company: " + companyID, ex);
                }
                finally
                {
                    // Disconnect runs only when the table exists, because this try block is
                    // reached only in that case.
                    DBEncore.Disconnect();
                }
            }
            // Returns the filled dictionary, or an empty one when the table check failed.
            return interactions;
        }

        /// <summary>
        /// Gets all the ComplianceVic90 Intearctions associated with a list of patients 
        /// </summary>
        /// <param name="patientIDS">The list of patient to be processed for EDI bulk export</param>
        /// <returns>Patients keyed by patient ID</returns>        
        public IDictionary<int, IList<ComplianceVIC90DT>> GetComplianceVIC90Interactions(IList<int> patientIDS)
        {
            // Keys are the listed patients that have VIC90 rows. The dictionary is empty when the
            // table is absent.
            IDictionary<int, IList<ComplianceVIC90DT>> interactions = new Dictionary<int, IList<ComplianceVIC90DT>>();
            // Same guard as the company-wide overload. When it fails, the patient list is never
            // turned into a table.
            if (DoesTableExist("ComplianceVIC90"))
            {
                try
                {
                    // Built only after the table check passes. It becomes the dbo.GenIDs parameter
                    // below.
                    DataTable dt = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                    // Adds an inner join to @PatientIDs on top of the company-wide VIC90 query, so
                    // only listed patients' interactions come back.
                    string sql = @"SELECT  DISTINCT PatientID,
                                    InteractionGUID,
                                    InteractionTypeID,
                                    InteractionTime,
                                    LastUpdateTime,
                                    CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
                                    ComplianceVIC90.CompliantDays,
                                    ComplianceVIC90.DaysWithUsage,
                                    ComplianceVIC90.StartDate,
                                    ComplianceVIC90.EndDate,
                                    ComplianceVIC90.Best30StartDate,
                                    ComplianceVIC90.Best30EndDate,
                                    ComplianceVIC90.Best30CompliantDays,
                                    ComplianceVIC90.AverageTherapyHoursPerDay,
                                    ComplianceVIC90.AverageCode,
                                    ComplianceVIC90.RangeAchieved,
                                    ComplianceVIC90.ProvidedBy,
                                    ComplianceVIC90.RecordedBy,
                                    ComplianceVIC90.VIC90Code
                                    FROM    Interaction WITH (NOLOCK)
                                            JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                            JOIN ComplianceVIC90 WITH (NOLOCK) ON Interaction.CompanyID = ComplianceVIC90.CompanyID
                                                                                    AND Interaction.InteractionID = ComplianceVIC90.InteractionID
                                    WHERE   Interaction.CompanyID = @CompanyID
                                    ORDER BY PatientID, InteractionGUID";

                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                    {
                        // The CompanyID property supplies the company filter for this overload.
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        // Sends the patient table as a structured parameter named @PatientIDs.
                        cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", dt);

                        using (IDataReader reader = DBEncore.GetDataReader(cmd))
                        {
                            while (reader.Read())
                            {
                                ComplianceVIC90DT interaction = new ComplianceVIC90DT();
                                int patientId = Utility.GetSafeInt(reader["PatientID"]);
                                interaction = PopulateComplianceVIC90(reader);
                                IList<ComplianceVIC90DT> patientInteractions;
                                // Finds this patient's list if an earlier row created one.
                                // Otherwise a new list is added under the patient ID.
                                bool found = interactions.TryGetValue(patientId, out patientInteractions);
                                if (found)
                                {
                                    interactions[patientId].Add(interaction);
                                }
                                else
                                {
                                    patientInteractions = new List<ComplianceVIC90DT>();
                                    patientInteractions.Add(interaction);
                                    interactions.Add(new KeyValuePair<int, IList<ComplianceVIC90DT>>(patientId, patientInteractions));
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The error message reports the CompanyID property value.
                    throw new DataAccessException("Unable to retrieve Compliance VIC 90 for a list of patients in company: " + CompanyID, ex);
                }
                finally
                {
                    // Runs on both success and failure of the query, within the table-exists
                    // branch.
                    DBEncore.Disconnect();
                }
            }
            return interactions;
        }
        #endregion ComplianceVic90

        #region Reminder

        /// <summary>
        /// Gets all the Reminders associated with all the patients in the company
        /// </summary>
        /// <param name="companyID">The companyID of the reminders</param>
        /// <returns>Patients keyed by patient ID</returns>
        public IDictionary<int, IList<ReminderDT>> GetReminders(int companyID)
        {
            // Stays empty for a company with no Reminder rows.
            IDictionary<int, IList<ReminderDT>> reminders = new Dictionary<int, IList<ReminderDT>>();
            try
            {
                // Reads Reminder directly, with no Interaction join, filtered only by CompanyID.
                // Deleted is selected but not filtered, so reminders with that flag set are
                // returned too. The creator GUID comes from CreateById, with NULL when no Person
                // row matches.
                string sql = @"SELECT  DISTINCT 
                                    Reminder.PatientID,
                                    Reminder.Completed,
                                    Reminder.CompletedDate,
                                    Reminder.CreationDate,
                                    Reminder.DueDate,
                                    Reminder.LastUpdateTime,
                                    Reminder.ReminderText,
                                    Reminder.ReminderGUID,
                                    Reminder.Duration,
		                            Reminder.Increment,
		                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Reminder.CreateById),
                                    Reminder.Deleted
                            FROM    Reminder WITH (NOLOCK)
		                            WHERE Reminder.CompanyID = @CompanyID
                            ORDER BY PatientID, ReminderGUID";

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // This overload filters by its companyID argument.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        // Rows come sorted by PatientID and then ReminderGUID, so each patient's
                        // reminders keep ReminderGUID order.
                        while (reader.Read())
                        {
                            ReminderDT reminder = new ReminderDT();
                            int patientId = Utility.GetSafeInt(reader["PatientID"]);
                            // PopulateReminder maps the current row. The instance created above is
                            // replaced.
                            reminder = PopulateReminder(reader);
                            IList<ReminderDT> patientReminders;
                            // Groups reminders per patient. For example, rows (4,r1), (4,r2)
                            // become {4: [r1, r2]}.
                            bool found = reminders.TryGetValue(patientId, out patientReminders);
                            if (found)
                            {
                                reminders[patientId].Add(reminder);
                            }
                            else
                            {
                                patientReminders = new List<ReminderDT>();
                                patientReminders.Add(reminder);
                                // Runs only for a patient's first reminder, so the key is always
                                // new here.
                                reminders.Add(new KeyValuePair<int, IList<ReminderDT>>(patientId, patientReminders));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Wraps any failure with the companyID argument.
                throw new DataAccessException("Unable to retrieve  reminders for all patients in the company : " + companyID, ex);
            }
            finally
            {
                // Always runs after the read, successful or not.
                DBEncore.Disconnect();
            }

            return reminders;
        }

        /// <summary>
        /// Gets all the Reminders associated with a list of patients 
        /// </summary>
        /// <param name="patientIDS">The list of patient to be processed for EDI bulk export</param>
        /// <returns>Patients keyed by patient ID</returns>  
        public IDictionary<int, IList<ReminderDT>> GetReminders(IList<int> patientIDS)
        {
            // Keys are only listed patients that have reminders in the company.
            IDictionary<int, IList<ReminderDT>> reminders = new Dictionary<int, IList<ReminderDT>>();
            try
            {
                // Same columns as the company-wide reminder query, with an inner join to
                // @PatientIDs on Reminder.PatientID.
                string sql = @" SELECT  DISTINCT 
                                    Reminder.PatientID,
                                    Reminder.Completed,
                                    Reminder.CompletedDate,
                                    Reminder.CreationDate,
                                    Reminder.DueDate,
                                    Reminder.LastUpdateTime,
                                    Reminder.ReminderText,
                                    Reminder.ReminderGUID,
                                    Reminder.Duration,
		                            Reminder.Increment,
		                            CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID = Reminder.CreateById),
                                    Reminder.Deleted
                            FROM    Reminder WITH (NOLOCK)
                                    INNER JOIN @PatientIDs patientIDtable	ON patientIDtable.ID = Reminder.PatientID
                            WHERE Reminder.CompanyID = @CompanyID
                            ORDER BY PatientID, ReminderGUID";

                // Built after the SQL text here. The order does not matter, because both are first
                // used when the command is created.
                DataTable dt = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // Uses the CompanyID property for the company filter.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // Supplies the patient list as the dbo.GenIDs table-valued parameter.
                    cmd.AddInParameter("@PatientIDs", "dbo.GenIDs", dt);

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ReminderDT reminder = new ReminderDT();
                            int patientId = Utility.GetSafeInt(reader["PatientID"]);
                            reminder = PopulateReminder(reader);
                            IList<ReminderDT> patientReminders;
                            // A patient already in the dictionary gets the reminder appended.
                            // Otherwise a new one-item list is stored.
                            bool found = reminders.TryGetValue(patientId, out patientReminders);
                            if (found)
                            {
                                reminders[patientId].Add(reminder);
                            }
                            else
                            {
                                patientReminders = new List<ReminderDT>();
                                patientReminders.Add(reminder);
                                reminders.Add(new KeyValuePair<int, IList<ReminderDT>>(patientId, patientReminders));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Reports the CompanyID property value in the wrapped exception.
                throw new DataAccessException("Unable to retrieve  reminders for a list of patients in the company : " + CompanyID, ex);
            }
            finally
            {
                // Called on every exit from the try, including after a wrapped exception.
                DBEncore.Disconnect();
            }
            // Returned only after a successful read. It holds one key per listed patient that had
            // reminders.
            return reminders;
        }
        #endregion Reminder

        #endregion IEDITDAL Members
    }
}
