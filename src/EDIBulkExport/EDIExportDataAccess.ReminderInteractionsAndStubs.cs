/*
 * Reads the data a bulk export needs for reminder interactions, compliance inactive days,
 * compliance interaction stubs and device prescriptions, either for a whole company or for a given
 * list of patients. Each result is grouped into a dictionary keyed by patient ID. Each method runs
 * a SQL text command through DBEncore and reads the rows with a data reader, adding each row to
 * its patient's list and creating that list the first time the patient appears. A query failure is
 * rethrown as a DataAccessException with the company ID in its message, and DBEncore.Disconnect
 * runs in a finally block after each query. The list overloads send the patient IDs as a
 * dbo.GenIDs table-valued parameter and filter by the instance's CompanyID member, while device
 * prescriptions choose one of two queries and builders from the database version.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.Prescription;
using Encore.EDI.DataContainers.Types.Reminder;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.DAL.Interface.EPBulkExport;
using Encore.Utilities;

#endregion

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// This class retrieves information needed to send inforamtion associated with a patient. It retrieves information like therapy,
    /// schedule , reminder, compliance interactions, device prescriptions, physicians and demogrpahics.
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Returns list of reminders for each patient having reminders
        /// </summary>
        /// <remarks>
        /// No change is needed for exisitng 2.1.x folders
        /// </remarks>
        /// <param name="companyID">The <see cref="System.Int32"/></param>
        /// <returns>The <see cref="IDictionary{int, IList{ReminderInteractionDT}}"/></returns>
        public IDictionary<int, IList<ReminderInteractionDT>> GetReminderInteractions(int companyID)
        {
            // The map starts empty and only gains a key when a row for that patient is read, so
            // patients without reminders are absent and a company with no matching rows yields an
            // empty dictionary rather than null.
            IDictionary<int, IList<ReminderInteractionDT>> patientReminderMap = new Dictionary<int, IList<ReminderInteractionDT>>();
            try
            {
                // DISTINCT collapses rows that repeat the same patient, interaction, reminder and
                // creator. The inner join to InteractionTypes keeps only interactions whose type
                // ID has a row there. Reminders with Deleted set are dropped by the join
                // condition. CreatedByPersonGuid comes back NULL when no Person row matches.
                // Because rows are appended in read order, ordering by PatientID then
                // InteractionGUID leaves each patient's list in InteractionGUID order.
                const string sqlStr =   @"SELECT  DISTINCT Interaction.PatientID,
			                                        Interaction.InteractionGUID,
			                                        Reminder.ReminderGUID,
			                                        CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Reminder.CreateById)
                        			                
                                            FROM    dbo.Interaction WITH (NOLOCK)
                                                    INNER JOIN dbo.InteractionTypes WITH (NOLOCK)
                                                            ON dbo.Interaction.InteractionTypeID = dbo.InteractionTypes.InteractionTypeID
			                                        INNER JOIN dbo.InteractionReminders WITH (NOLOCK)
					                                        ON dbo.InteractionReminders.InteractionID = dbo.Interaction.InteractionID
			                                        INNER JOIN dbo.Reminder WITH (NOLOCK)
					                                        ON dbo.InteractionReminders.ReminderID = dbo.Reminder.ReminderID
							                        AND dbo.Reminder.Deleted = 0
	                                        WHERE Interaction.CompanyID = @CompanyID
                                            ORDER BY Interaction.PatientID,InteractionGUID"
                                            ;

                // The command and reader are disposed by these using blocks inside the try, so
                // both are closed before the finally block calls Disconnect.
                using (ISqlCommandWrapper cmdRec = DBEncore.CreateCommand(CommandType.Text, sqlStr))
                {
                    cmdRec.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmdRec))
                    {
                        while (reader.Read())
                        {
                            ReminderInteractionDT reminderInteraction = new ReminderInteractionDT();

                            int patientID = Utility.GetSafeInt(reader["PatientID"]);

                            // PopulateReminderInteraction reads the reader's current row, so it
                            // must run before the next Read advances the cursor.
                            reminderInteraction = PopulateReminderInteraction(reader);

                            IList<ReminderInteractionDT> reminderInteractions;
                            // Grouping example: rows for patients 7, 7, 9 give a new list for 7,
                            // an append to that list, then a new list for 9, ending as {7: [a, b],
                            // 9: [c]}.
                            bool found = patientReminderMap.TryGetValue(patientID, out reminderInteractions);
                            if (found)
                            {
                                // The indexer returns the same list object that TryGetValue just
                                // placed in reminderInteractions, so appending through either
                                // reference has the same effect.
                                patientReminderMap[patientID].Add(reminderInteraction);
                            }
                            else
                            {
                                reminderInteractions = new List<ReminderInteractionDT>();
                                reminderInteractions.Add(reminderInteraction);
                                // Adding a KeyValuePair through the dictionary throws if the key
                                // already exists, but the TryGetValue check above means this
                                // branch only runs for a new patient ID.
                                patientReminderMap.Add(new KeyValuePair<int, IList<ReminderInteractionDT>>(patientID, reminderInteractions));
                            }
                        }
                    }
                }

            }
            catch (System.Exception exception)
            {
                // Any exception from the query, the reader or PopulateReminderInteraction is
                // wrapped here, and the original exception is kept as the inner exception.
                throw new DataAccessException("Unable to retrieve  reminder interactions for all the patients in the company : " + companyID, exception);
            }
            finally
            {
                // Runs on both success and failure, after the reader and command have already been
                // disposed.
                DBEncore.Disconnect();
            }

            return patientReminderMap;
        }

        /// <summary>
        /// Returns the reminder interactions for the supplied list of patientIDs
        /// </summary>
        /// <remarks>
        /// No change is needed for exisitng 2.1.x folders
        /// </remarks>
        /// <param name="patientIDS">The <see cref="IList{int}"/></param>
        /// <returns>The <see cref="IDictionary{int, IList{ReminderInteractionDT}}"/></returns>
        public IDictionary<int, IList<ReminderInteractionDT>> GetReminderInteractions(IList<int> patientIDS)
        {
            // As in the company overload, patients from the list that have no matching reminders
            // get no key in the returned map.
            IDictionary<int, IList<ReminderInteractionDT>> patientReminderMap = new Dictionary<int, IList<ReminderInteractionDT>>();
            try
            {
                // This is the company query with one extra inner join to the @PatientIDs table
                // parameter, so only listed patients return rows. If the table holds an ID twice,
                // the joined rows repeat and DISTINCT collapses them.
                const string sqlStr =   @"SELECT  DISTINCT Interaction.PatientID,
		                                        Interaction.InteractionGUID,
		                                        Reminder.ReminderGUID,
		                                        CreatedByPersonGuid = (SELECT PersonGUID FROM Person WHERE Person.PersonID= Reminder.CreateById)
                        			                
                                            FROM    dbo.Interaction WITH (NOLOCK)
                                                    INNER JOIN dbo.InteractionTypes WITH (NOLOCK)
                                                            ON dbo.Interaction.InteractionTypeID = dbo.InteractionTypes.InteractionTypeID
                                                    INNER JOIN @PatientIDs patientIDtable
					                                        ON patientIDtable.ID = Interaction.PatientID
		                                        INNER JOIN dbo.InteractionReminders WITH (NOLOCK)
				                                        ON dbo.InteractionReminders.InteractionID = dbo.Interaction.InteractionID
		                                        INNER JOIN dbo.Reminder WITH (NOLOCK)
				                                        ON dbo.InteractionReminders.ReminderID = dbo.Reminder.ReminderID
						                                AND dbo.Reminder.Deleted = 0
                                            WHERE Interaction.CompanyID = @CompanyID
                                            ORDER BY Interaction.PatientID,InteractionGUID";
                                                

                // Builds the DataTable sent as the table-valued parameter, with an ID column the
                // query joins on. If the table has no rows, the inner join returns nothing and an
                // empty dictionary comes back.
                DataTable patientIDsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                using (ISqlCommandWrapper cmdRec = DBEncore.CreateCommand(CommandType.Text, sqlStr))
                {
                    // This uses the instance's CompanyID member rather than a parameter, so a
                    // listed patient whose rows carry another company ID is filtered out.
                    cmdRec.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // This overload passes the DataTable as a structured parameter of type
                    // dbo.GenIDs, so the table's columns must match that type's layout.
                    cmdRec.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDsTable);
                    using (IDataReader reader = DBEncore.GetDataReader(cmdRec))
                    {
                        while (reader.Read())
                        {
                            ReminderInteractionDT reminderInteraction = new ReminderInteractionDT();

                            int patientID = Utility.GetSafeInt(reader["PatientID"]);

                            reminderInteraction = PopulateReminderInteraction(reader);

                            IList<ReminderInteractionDT> reminderInteractions;
                            bool found = patientReminderMap.TryGetValue(patientID, out reminderInteractions);
                            if (found)
                            {
                                patientReminderMap[patientID].Add(reminderInteraction);
                            }
                            else
                            {
                                reminderInteractions = new List<ReminderInteractionDT>();
                                reminderInteractions.Add(reminderInteraction);
                                patientReminderMap.Add(new KeyValuePair<int, IList<ReminderInteractionDT>>(patientID, reminderInteractions));
                            }
                        }
                    }
                }

            }
            catch (System.Exception exception)
            {
                // The message reports the instance's CompanyID member, the same value the query
                // filtered on.
                throw new DataAccessException("Unable to retrieve  reminder interactions for a list of patients in the company : " + CompanyID, exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patientReminderMap;
        }

        /// <summary>
        /// Gets the compliance inactive days.
        /// </summary>
        /// <remarks>
        /// No change is needed for exisitng 2.1.x folders
        /// </remarks>
        /// <param name="companyID">The company ID.</param>
        /// <returns></returns>
        public IDictionary<int, IList<DateTime>> GetComplianceInactiveDays(int companyID)
        {
            // Each patient's list holds the dates found for that patient, and patients with no
            // inactive days do not appear as keys.
            IDictionary<int, IList<DateTime>> patientComplianceInactiveDaysMap =
                new Dictionary<int, IList<DateTime>>();

            try
            {
                // DISTINCT removes repeated patient and date pairs. Only PatientID is ordered, so
                // this query sets no order for the dates within one patient's list.
                const string sqlStr =   @"SELECT DISTINCT PatientID,
					                InactiveDayDate
	                                FROM [dbo].[PatientComplianceInactiveDays] WITH (NOLOCK)
	                                WHERE CompanyID = @CompanyID
	                                ORDER BY PatientID";

                using (
                    ISqlCommandWrapper cmdComplianceInactiveDays = DBEncore.CreateCommand(
                        CommandType.Text, sqlStr))
                {
                    cmdComplianceInactiveDays.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdComplianceInactiveDays))
                    {
                        while (reader.Read())
                        {
                            DateTime date = DateTime.MinValue;
                            int patientID = Utility.GetSafeInt(reader["PatientID"]);
                            date = Utility.GetSafeDateTime(reader["InactiveDayDate"]);

                            IList<DateTime> patientInactiveDays;
                            // This uses the same group-by-patient pattern as the reminder methods:
                            // append to an existing list, or create the list on the patient's
                            // first row.
                            bool found = patientComplianceInactiveDaysMap.TryGetValue(
                                patientID, out patientInactiveDays);
                            if (found)
                            {
                                patientComplianceInactiveDaysMap[patientID].Add(date);
                            }
                            else
                            {
                                patientInactiveDays = new List<DateTime>();
                                patientInactiveDays.Add(date);

                                patientComplianceInactiveDaysMap.Add(
                                    new KeyValuePair<int, IList<DateTime>>(
                                        patientID, patientInactiveDays));
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // The company ID in the message is the argument the query was filtered on.
                throw new DataAccessException(
                    "Unable to retrieve compliance inactive days for company : " + companyID,
                    exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return patientComplianceInactiveDaysMap;
        }

        /// <summary>
        /// Gets the compliance inactive days.
        /// </summary>
        /// <remarks>
        /// No change is needed for exisitng 2.1.x folders
        /// </remarks>
        /// <param name="patientIDS">The patient IDS.</param>
        /// <returns></returns>
        public IDictionary<int, IList<DateTime>> GetComplianceInactiveDays(IList<int> patientIDS)
        {
            // The result shape is the same as the company overload, limited to patients in the
            // supplied list.
            IDictionary<int, IList<DateTime>> patientComplianceInactiveDaysMap =
                new Dictionary<int, IList<DateTime>>();

            try
            {
                // The inner join to @PatientIDs limits the company's inactive days to the listed
                // patients, and ordering is again by PatientID only.
                const string sqlStr =   @"SELECT DISTINCT PatientID,
					                InactiveDayDate
	                                FROM [dbo].[PatientComplianceInactiveDays] WITH (NOLOCK)
                                    INNER JOIN @PatientIDs patientIDtable
					                ON patientIDtable.ID = PatientComplianceInactiveDays.PatientID
                                    WHERE CompanyID = @CompanyID
                                    ORDER BY PatientID";

                // The ID column name here is what the query's join on patientIDtable.ID depends
                // on.
                DataTable patientIDsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                using (
                    ISqlCommandWrapper cmdComplianceInactiveDays = DBEncore.CreateCommand(
                        CommandType.Text, sqlStr))
                {
                    // This filters by the instance's CompanyID member, not by a method argument.
                    cmdComplianceInactiveDays.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // This sends the patient list as a dbo.GenIDs table-valued parameter, the same
                    // way as the reminder list overload.
                    cmdComplianceInactiveDays.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDsTable);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdComplianceInactiveDays))
                    {
                        while (reader.Read())
                        {
                            DateTime date = DateTime.MinValue;
                            int patientID = Utility.GetSafeInt(reader["PatientID"]);
                            date = Utility.GetSafeDateTime(reader["InactiveDayDate"]);

                            IList<DateTime> patientInactiveDays;
                            bool found = patientComplianceInactiveDaysMap.TryGetValue(
                                patientID, out patientInactiveDays);
                            if (found)
                            {
                                patientComplianceInactiveDaysMap[patientID].Add(date);
                            }
                            else
                            {
                                patientInactiveDays = new List<DateTime>();
                                patientInactiveDays.Add(date);

                                patientComplianceInactiveDaysMap.Add(
                                    new KeyValuePair<int, IList<DateTime>>(
                                        patientID, patientInactiveDays));
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new DataAccessException(
                    "Unable to retrieve compliance inactive days for company : " + CompanyID,
                    exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return patientComplianceInactiveDaysMap;
        }

        /// <summary>
        /// Gets the compliance interactions.
        /// </summary>
        /// <remarks>
        /// No change is needed for exisitng 2.1.x folders
        /// </remarks>
        /// <param name="companyID">The company ID.</param>
        /// <returns></returns>
        public IDictionary<int, IList<InteractionBaseDT>> GetInteractionStubs(int companyID)
        {
            // Each value lists the patient's qualifying interactions as InteractionBaseDT stubs.
            IDictionary<int, IList<InteractionBaseDT>> patientComplianceStubListMap =
                new Dictionary<int, IList<InteractionBaseDT>>();
            try
            {
                // Only interactions with type ID 1 that are not deleted and have at least one
                // Download row are returned. With no DISTINCT, an interaction joined to several
                // Download rows produces one row, and so one stub, per Download row. Ordering by
                // PatientID then InteractionGUID fixes the order inside each patient's list.
                const string sqlStr =   @"SELECT PatientID,
			                                        InteractionGUID,
			                                        InteractionTypeID,
			                                        InteractionTime,
			                                        LastUpdateTime,
			                                        CreatedByPersonGuid = (SELECT PERSONGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy)
                                              FROM Interaction WITH (NOLOCK)
                                                   INNER JOIN Download WITH (NOLOCK) ON Interaction.InteractionID = Download.InteractionID
                                              WHERE Interaction.CompanyID = @CompanyID
				                                    AND Interaction.InteractionTypeID = 1
                                                        AND Interaction.Deleted = 0
                                             ORDER BY PatientID, InteractionGUID ";



                using (ISqlCommandWrapper cmdRec = DBEncore.CreateCommand(CommandType.Text, sqlStr))
                {
                    cmdRec.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmdRec))
                    {
                        while (reader.Read())
                        {
                            int patientID = Utility.GetSafeInt(reader["PatientID"]);

                            InteractionBaseDT complianceStub = new InteractionBaseDT();
                            // PopulateComplianceStub reads the columns selected above from the
                            // current row, so a column change in the query must match that method.
                            complianceStub = PopulateComplianceStub(reader);

                            IList<InteractionBaseDT> patientComplianceStubList;

                            // Rows are grouped by patient with the same append-or-create pattern
                            // used above.
                            bool found = patientComplianceStubListMap.TryGetValue(
                                patientID, out patientComplianceStubList);
                            if (found)
                            {
                                patientComplianceStubListMap[patientID].Add(complianceStub);
                            }
                            else
                            {
                                patientComplianceStubList = new List<InteractionBaseDT>();
                                patientComplianceStubList.Add(complianceStub);

                                patientComplianceStubListMap.Add(new KeyValuePair<int, IList<InteractionBaseDT>>(patientID, patientComplianceStubList));
                            }
                        }
                    }
                }

            }
            catch (System.Exception exception)
            {
                // Failures from the query or from PopulateComplianceStub are wrapped with the
                // company ID and the original exception.
                throw new DataAccessException("Unable to retireve compliance stubs for all patients in company :" + companyID, exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patientComplianceStubListMap;
        }



        /// <summary>
        /// Gets the compliance interactions.
        /// </summary>
        /// <remarks>
        /// No change is needed for exisitng 2.1.x folders
        /// </remarks>
        /// <param name="patientIDS">The patient IDS.</param>
        /// <returns></returns>
        public IDictionary<int, IList<InteractionBaseDT>> GetInteractionStubs(IList<int> patientIDS)
        {
            // This returns the same stub map as the company overload, restricted to the supplied
            // patient IDs.
            IDictionary<int, IList<InteractionBaseDT>> patientComplianceStubListMap =
                new Dictionary<int, IList<InteractionBaseDT>>();
            try
            {
                // This is the company stub query with an inner join to @PatientIDs, and the Person
                // lookup here is also read WITH (NOLOCK).
                const string sqlStr =   @"SELECT PatientID,
			                                        InteractionGUID,
			                                        InteractionTypeID,
			                                        InteractionTime,
			                                        LastUpdateTime,
			                                        CreatedByPersonGuid = (SELECT PERSONGUID FROM Person WITH (NOLOCK) WHERE Person.PersonID = Interaction.CreatedBy)
	                        FROM Interaction WITH (NOLOCK)
	                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                  INNER JOIN Download WITH (NOLOCK) ON Interaction.InteractionID = Download.InteractionID
	                        WHERE Interaction.CompanyID = @CompanyID
			                        AND Interaction.InteractionTypeID = 1
                                    AND Interaction.Deleted = 0
                         ORDER BY PatientID, InteractionGUID ";


                // The DataTable built here becomes the @PatientIDs table parameter that the query
                // joins on by its ID column.
                DataTable patientIDsTable = Utility.GetTableFromIDS(patientIDS, "Patients", "ID");

                using (ISqlCommandWrapper cmdRec = DBEncore.CreateCommand(CommandType.Text, sqlStr))
                {
                    // The company filter comes from the instance's CompanyID member.
                    cmdRec.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdRec.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDsTable);
                    using (IDataReader reader = DBEncore.GetDataReader(cmdRec))
                    {
                        while (reader.Read())
                        {
                            int patientID = Utility.GetSafeInt(reader["PatientID"]);

                            InteractionBaseDT complianceStub = new InteractionBaseDT();
                            complianceStub = PopulateComplianceStub(reader);

                            IList<InteractionBaseDT> patientComplianceStubList;

                            bool found = patientComplianceStubListMap.TryGetValue(
                                patientID, out patientComplianceStubList);
                            if (found)
                            {
                                patientComplianceStubListMap[patientID].Add(complianceStub);
                            }
                            else
                            {
                                patientComplianceStubList = new List<InteractionBaseDT>();
                                patientComplianceStubList.Add(complianceStub);

                                patientComplianceStubListMap.Add(new KeyValuePair<int, IList<InteractionBaseDT>>(patientID, patientComplianceStubList));
                            }
                        }
                    }
                }

            }
            catch (System.Exception exception)
            {
                // The message names the instance's CompanyID member, which is the value the query
                // used.
                throw new DataAccessException("Unable to retireve compliance stubs for all patients in company :" + CompanyID, exception);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return patientComplianceStubListMap;
        }

        /// <summary>
        /// GetDevicePrescriptions BULK
        /// </summary>
        /// <remarks>
        /// Database CurrentVersion context should be 2.1.3. (or)
        /// Database CurrentVersion context should be 2.1.4 or later.
        /// </remarks>
        /// <param name="companyID">The company id.</param>
        /// <param name="dbMajorVersion">The database major version.</param>
        /// <param name="dbMinorVersion">The database minor version.</param>
        /// <returns></returns>
        public IDictionary<int, IList<InteractionBaseDT>> GetDevicePrescriptions(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // This empty map is replaced by the populate result in either supported branch. For an
            // unsupported version the method throws before returning it.
            IDictionary<int, IList<InteractionBaseDT>> patientDevicePrescriptionListMap = new Dictionary<int, IList<InteractionBaseDT>>();
            // Versions 2.1 to 2.3 take the older column set handled by the "21" populate and build
            // methods. For example, 2.3 runs here, 2.4 or 3.0 run the next branch, and 2.0 or 1.x
            // reach the throw.
            if (dbMajorVersion == 2 && dbMinorVersion >= 1 && dbMinorVersion <= 3)
            { 
                try
                {
                    // The older query returns DeviceID and UnitModeID. Its inner join to Person
                    // requires the patient to exist as a Person in the same company. Deleted
                    // prescriptions are not filtered out; their Deleted flag is returned for the
                    // builder to see.
                    const string sqlStr =      @"SELECT	
		                            Interaction.PatientID,
		                            Interaction.InteractionGUID,
		                            Interaction.InteractionTypeID,
		                            Interaction.InteractionTime,
		                            Interaction.LastUpdateTime,
		                            CreatedByPersonGuid = (SELECT Person.PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
		                            Devices.DeviceID,
		                            Prescriptions.UnitModeID,
		                            Prescriptions.Comments,
		                            PrescribedByPersonGuid = (SELECT Person2.PersonGUID FROM Person Person2 WHERE Person2.PersonID = Prescriptions.PrescribedBy),
		                            Prescriptions.PrescriptionID,
		                            Prescriptions.SerialNumber,
		                            Prescriptions.UnitModelNumber,
		                            Prescriptions.Deleted,
		                            Prescriptions.CheckSum
	                            FROM    Prescriptions WITH (NOLOCK)
			                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions.CompanyID = Interaction.CompanyID
								                                          AND Prescriptions.InteractionID = Interaction.InteractionID
			                            INNER JOIN Person WITH (NOLOCK) ON Person.CompanyID = Interaction.CompanyID
							                                         AND Person.PersonID = Interaction.PatientID
			                            INNER JOIN Devices WITH (NOLOCK) ON Prescriptions.DeviceID = Devices.DeviceID
	                            WHERE   Interaction.CompanyID = @CompanyID
	                            ORDER BY Interaction.PatientID, Interaction.InteractionGUID ";

                    using (ISqlCommandWrapper cmdDevicePrescriptions = DBEncore.CreateCommand(CommandType.Text, sqlStr))
                    {
                        cmdDevicePrescriptions.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader reader = DBEncore.GetDataReader(cmdDevicePrescriptions))
                        {
                            // PopulateBaseDevicePrescriptions21 consumes the whole reader and
                            // returns the grouped map, which replaces the empty one.
                            patientDevicePrescriptionListMap = PopulateBaseDevicePrescriptions21(reader);
                        }
                    }

                    // This runs inside the try, so a failure while building is wrapped in the same
                    // DataAccessException as a failure in the query. The finally below calls
                    // DBEncore.Disconnect once building has finished.
                    BuildDevicePrescriptions21(ref patientDevicePrescriptionListMap, companyID);
                }
                catch (System.Exception exception)
                {
                    throw new DataAccessException("Unable to retireve base prescription information for all patients in company :" + companyID, exception);
                }
                finally
                {
                    // Disconnect runs after BuildDevicePrescriptions21 has completed or failed,
                    // because the build call sits inside this try.
                    DBEncore.Disconnect();
                }
                
            }
            else if (dbMajorVersion == 2 && dbMinorVersion >= 4 || dbMajorVersion > 2)
            {
                // This branch is reached when the major version is 2 and the minor version is at
                // least 4, or when the major version is above 2, because && binds tighter than ||.
                try
                {
                    // Compared with the older query, this one returns DeviceCode instead of
                    // DeviceID and has no UnitModeID. It adds PrescriptionStateID and the circuit
                    // type description, which is NULL when no CircuitTypes row matches the left
                    // outer join. There is no Person join, so prescriptions are not limited to
                    // patients with a Person row.
                    const string sqlStr =      @"SELECT	
		                            Interaction.PatientID,
		                            Interaction.InteractionGUID,
		                            Interaction.InteractionTypeID,
		                            Interaction.InteractionTime,
		                            Interaction.LastUpdateTime,
		                            CreatedByPersonGuid = (SELECT Person.PersonGUID FROM Person WHERE Person.PersonID = Interaction.CreatedBy),
		                            Devices.DeviceCode,
		                            Prescriptions.Comments,
		                            PrescribedByPersonGuid = (SELECT Person2.PersonGUID FROM Person Person2 WHERE Person2.PersonID = Prescriptions.PrescribedBy),
		                            Prescriptions.PrescriptionID,
		                            Prescriptions.SerialNumber,
		                            Prescriptions.UnitModelNumber,
		                            Prescriptions.Deleted,
		                            Prescriptions.CheckSum,
                                    CircuitType = CircuitTypes.Description,
                                    Prescriptions.PrescriptionStateID                                    
	                            FROM    Prescriptions WITH (NOLOCK)
			                            INNER JOIN Interaction WITH (NOLOCK) ON Prescriptions.CompanyID = Interaction.CompanyID
								                                          AND Prescriptions.InteractionID = Interaction.InteractionID
			                            INNER JOIN Devices WITH (NOLOCK) ON Prescriptions.DeviceID = Devices.DeviceID
                                        LEFT OUTER JOIN CircuitTypes WITH (NOLOCK) ON Prescriptions.CircuitTypeID = CircuitTypes.CircuitTypeID
	                            WHERE   Interaction.CompanyID = @CompanyID
	                            ORDER BY Interaction.PatientID, Interaction.InteractionGUID ";

                    using (ISqlCommandWrapper cmdDevicePrescriptions = DBEncore.CreateCommand(CommandType.Text, sqlStr))
                    {                        
                        cmdDevicePrescriptions.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                        using (IDataReader reader = DBEncore.GetDataReader(cmdDevicePrescriptions))
                        {
                            // PopulateBaseDevicePrescriptions expects this newer column set and
                            // returns the map grouped by patient.
                            patientDevicePrescriptionListMap = PopulateBaseDevicePrescriptions(reader);
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    // Only failures from the query and from PopulateBaseDevicePrescriptions are
                    // wrapped here, since the build step below sits outside this try.
                    throw new DataAccessException("Unable to retireve base prescription information for all patients in company :" + companyID, exception);
                }
                finally
                {
                    DBEncore.Disconnect();
                }

                // In this branch the build runs after the finally block, so Disconnect has already
                // been called and an exception from BuildDevicePrescriptions is not wrapped in
                // DataAccessException. Passing the map by ref lets the builder change or replace
                // it.
                BuildDevicePrescriptions(ref patientDevicePrescriptionListMap, companyID);
            }
            else
                throw new DataAccessException("Unsupported database version: " + dbMajorVersion + "." + dbMinorVersion);

            // For a supported version this is the map produced by the chosen populate method,
            // after the matching build step.
            return patientDevicePrescriptionListMap;            
        }
    }
}
