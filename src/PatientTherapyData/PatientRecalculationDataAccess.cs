/*
 * Runs stored procedures for a patient recalculation queue and reads and rewrites a patient's
 * stored therapy blobs. Each method builds a command from the inherited DBEncore object, binds
 * parameters, runs it, and maps output parameters or reader rows into RecalculationItem objects,
 * out values or DataTables. The by-patient readers fill DataTables named after the table types
 * that the Update methods send, so one table shape can go out to a caller and come back. Queue
 * reads and queue inserts throw DataAccessException on failure, while the status, delete, update
 * and cleanup methods log and return defaults or false. The reader-based methods call Disconnect
 * in a finally block, and the others do not.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Encore.DataContainers.PatientRecalculation;
using Encore.DAL.Interface.PatientTherapyData;
using Encore.SqlServer.Contract;
using Encore.Exception;
using Encore.Utilities;
using Encore.Logger;
using System.Reflection;


namespace Encore.DAL.SQLServer.PatientTherapyData
{
    /// <summary>
    /// Provides information pertaining to therapy data.
    /// </summary>
    public class PatientRecalculationDataAccess : DALBase, IPatientRecalculationDataAccess
    {

        #region Public methods

        /// <summary>
        /// Instantiates the Therapy Data data access object
        /// </summary>
        public PatientRecalculationDataAccess()
        : base()
        {

        }

        /// <summary>
        /// Gets the next batch of recalculation jobs from the queue
        /// </summary>
        /// <returns>A list of recalculation items. The list will be empty if no recalculation items are found</returns>
        public IList<RecalculationItem> GetPatientRecalculationQueueItems(int getJobs, int priority)
        {
            // The list starts empty and is returned unchanged when the procedure yields no rows. A
            // failure throws before the return, so a caller never receives a partly filled list.
            IList<RecalculationItem> retrievedRecalculationItems = new List<RecalculationItem>();
            // The variable is declared once outside the loop, but each row assigns a fresh
            // instance, so every entry added to the list is a separate object.
            RecalculationItem recalculationItem = null;

            // A failure anywhere in here, whether building the command, executing it or mapping a
            // column, lands in the single catch below and is rethrown wrapped.
            try
            {

                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientRecalculationQueueItems"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@JobCount", SqlDbType.Int, getJobs);
                    // This flag is fixed in code rather than taken from a parameter, so every
                    // caller of this method gets the same filtering.
                    command.AddInParameter("@Versioned", SqlDbType.Bit, 1); // get newest version only
                    // getJobs goes as Int and caps the batch size the procedure returns. priority
                    // goes as TinyInt, the same width used for precedence when items are queued.
                    command.AddInParameter("@Priority", SqlDbType.TinyInt, priority);

                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        // One RecalculationItem is produced per result row, in the order the
                        // procedure returns them. Zero rows leaves the list empty.
                        while (reader.Read())
                        {
                            recalculationItem = new RecalculationItem();

                            // Columns are read by name. A name that is missing from the result set
                            // makes the reader indexer throw, which surfaces as the
                            // DataAccessException below. The same mapping is repeated in
                            // GetStalledRecalculationJobs, so a column change must be made in both
                            // places.
                            recalculationItem.Precedence = Utility.GetSafeInt(reader["Precedence"]);
                            recalculationItem.QueueID = Utility.GetSafeInt64(reader["QueueID"]);
                            recalculationItem.RecalculationAttempt = Utility.GetSafeInt(reader["RecalculationAttempt"]);
                            recalculationItem.RecalculationTypeID = Utility.GetSafeInt(reader["RecalculationTypeID"]);
                            // StartTime and EndTime carry the item's recalculation window. They
                            // are the values AddPatientToRecalculationQueue optionally sends and
                            // InsertFailedPatientRecalculation later passes on.
                            recalculationItem.StartTime = Utility.GetSafeDateTime(reader["StartTime"]);
                            recalculationItem.EndTime = Utility.GetSafeDateTime(reader["EndTime"]);
                            recalculationItem.CompanyID = Utility.GetSafeInt(reader["CompanyID"]);
                            recalculationItem.PatientID = Utility.GetSafeInt(reader["PatientID"]);
                            // Locked is mapped like the other fields; nothing in this method
                            // filters on it.
                            recalculationItem.Locked = Utility.GetSafeBoolean(reader["Locked"]);


                            // The item is added only after every field has been set, so a mapping
                            // exception on a row leaves that row out of the list.
                            retrievedRecalculationItems.Add(recalculationItem);
                        }
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // The original exception is kept as the inner exception, so the database error is
                // still available to whoever catches this.
                throw new DataAccessException("Could not retrieve patient recalculation queue items. ", dataException);
            }
            finally
            {

                // Disconnect runs on both the success and the failure path, after the using blocks
                // have already disposed the reader and the command.
                this.DBEncore.Disconnect();
            }

            // This point is reached only when no exception was thrown, so the list holds every row
            // that was read.
            return retrievedRecalculationItems;
        }

        /// <summary>
        /// Gets the recalculation status for a patient
        /// </summary>
        /// <param name="patientID">The patient</param>
        /// <param name="getPlaceInQueue">Should the place in queue be calculated</param>
        /// <param name="isRecalculating">Out parameter to specify if patient is still in recalc queue</param>
        /// <param name="placeInQueue">Out parameter to specify the place in queue if isRecalculating == true</param>
        /// <param name="isLocked">Out parameter to specify if the recalculation step is locked</param>
        /// <param name="queueId">Out parameter to provide queueId</param>
        public void GetPatientRecalculationStatus(int patientId, bool getPlaceInQueue, out bool isRecalculating, out long placeInQueue, out bool isLocked, out long queueId)
        {
            // All four outputs are set before any work, because the catch below swallows errors. A
            // failed call therefore reports not recalculating, place 0, not locked and queue id 0,
            // which looks the same as a patient who is not in the queue.
            isRecalculating = false;
            placeInQueue = 0;
            isLocked = false;
            queueId = 0;

            // This check sits outside the try, so anything it throws reaches the caller directly
            // instead of being logged.
            ArgumentValidator.CheckForNullReference<int>(patientId, "patientId");

            // Errors are logged and not rethrown, so this method never signals failure to its
            // caller.
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientRecalculationStatus"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    // getPlaceInQueue is passed through as a Bit, and the procedure decides from
                    // it whether to compute a position. When it is false, @PlaceInQueue may carry
                    // whatever the procedure leaves there.
                    command.AddInParameter("@GetPlaceInQueue", SqlDbType.Bit, getPlaceInQueue);
                    // The output parameters must be declared before execution so their values can
                    // be read from the command afterwards.
                    command.AddOutParameter("@IsRecalculating", SqlDbType.Bit);
                    command.AddOutParameter("@PlaceInQueue", SqlDbType.BigInt);
                    command.AddOutParameter("@IsLocked", SqlDbType.Bit);
                    command.AddOutParameter("@QueueID", SqlDbType.BigInt);

                    // The procedure returns its answer only through output parameters, so no
                    // reader is opened.
                    DBEncore.ExecuteNonQuery(command);

                    // retrieve out parameters
                    isRecalculating = Utility.GetSafeBoolean(command.GetParameterValue("@IsRecalculating"));

                    // if recalculating
                    if (isRecalculating)
                    {
                        // These three are read only when the patient is recalculating. For
                        // example, if the procedure returns IsRecalculating = 0 and PlaceInQueue =
                        // 5, placeInQueue stays 0 and the 5 is ignored.
                        placeInQueue = Utility.GetSafeInt64(command.GetParameterValue("@PlaceInQueue"));
                        isLocked = Utility.GetSafeBoolean(command.GetParameterValue("@IsLocked"));
                        queueId = Utility.GetSafeInt64(command.GetParameterValue("@QueueID"));
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // DeclaringType names the class, not this method, so the message text and the
                // patient id are what identify the failing call in the log.
                Log.LogError("Could not get patient recalculation status for patient: " + patientId, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }
        

        /// <summary>
        /// Follows the same steps as GetPatientRecalculationStatus against a separate compliance
        /// procedure. It uses the same defaults, the same IsRecalculating gate on the other
        /// outputs, and the same log-and-swallow handling of errors.
        /// </summary>
        public void GetPatientComplianceRecalculationStatus(int patientId, bool getPlaceInQueue, out bool isRecalculating, out long placeInQueue, out bool isLocked, out long queueId)
        {
            // The defaults are what the caller sees whenever the procedure fails or reports that
            // the patient is not recalculating.
            isRecalculating = false;
            placeInQueue = 0;
            isLocked = false;
            queueId = 0;

            // As in the other status methods, this check runs before the try, so it is not logged.
            ArgumentValidator.CheckForNullReference<int>(patientId, "patientId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientComplianceRecalculationStatus"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    // Same parameter shape as the general status call, so both procedures are read
                    // with identical code.
                    command.AddInParameter("@GetPlaceInQueue", SqlDbType.Bit, getPlaceInQueue);
                    command.AddOutParameter("@IsRecalculating", SqlDbType.Bit);
                    command.AddOutParameter("@PlaceInQueue", SqlDbType.BigInt);
                    command.AddOutParameter("@IsLocked", SqlDbType.Bit);
                    command.AddOutParameter("@QueueID", SqlDbType.BigInt);

                    // Output values become readable only after this call returns.
                    DBEncore.ExecuteNonQuery(command);

                    // retrieve out parameters
                    isRecalculating = Utility.GetSafeBoolean(command.GetParameterValue("@IsRecalculating"));

                    // if recalculating
                    if (isRecalculating)
                    {
                        // These are read only when IsRecalculating came back true; otherwise the
                        // zero defaults stand.
                        placeInQueue = Utility.GetSafeInt64(command.GetParameterValue("@PlaceInQueue"));
                        isLocked = Utility.GetSafeBoolean(command.GetParameterValue("@IsLocked"));
                        queueId = Utility.GetSafeInt64(command.GetParameterValue("@QueueID"));
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // The message text is identical to the one in GetPatientRecalculationStatus, so
                // only the class and the surrounding log context tell the two apart.
                Log.LogError("Could not get patient recalculation status for patient: " + patientId, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }


        /// <summary>
        /// Variant of the status lookup that asks the procedure about a single recalculation type.
        /// It returns the same four outputs with the same defaults and gating.
        /// </summary>
        public void GetPatientRecalculationStatusByType(int patientId, bool getPlaceInQueue, RecalculationTypes recalcType, out bool isRecalculating, out long placeInQueue, out bool isLocked, out long queueId)
        {
            // Defaults stand in for "not recalculating" whenever the procedure fails.
            isRecalculating = false;
            placeInQueue = 0;
            isLocked = false;
            queueId = 0;

            // This check runs before the try, so an exception from it is not logged.
            ArgumentValidator.CheckForNullReference<int>(patientId, "patientId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientRecalculationStatusByType"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    command.AddInParameter("@GetPlaceInQueue", SqlDbType.Bit, getPlaceInQueue);
                    // The enum is cast to its integer value and sent as Int here, while the
                    // queue-adding methods send the same enum as TinyInt.
                    command.AddInParameter("@RecalculationTypeID", SqlDbType.Int, (int)recalcType);
                    command.AddOutParameter("@IsRecalculating", SqlDbType.Bit);
                    command.AddOutParameter("@PlaceInQueue", SqlDbType.BigInt);
                    command.AddOutParameter("@IsLocked", SqlDbType.Bit);
                    command.AddOutParameter("@QueueID", SqlDbType.BigInt);

                    // Only output parameters carry the result, so a non-query execution is enough.
                    DBEncore.ExecuteNonQuery(command);

                    // retrieve out parameters
                    isRecalculating = Utility.GetSafeBoolean(command.GetParameterValue("@IsRecalculating"));

                    // if recalculating
                    if (isRecalculating)
                    {
                        // As in the other status methods, these outputs are read only when the
                        // patient is reported as recalculating.
                        placeInQueue = Utility.GetSafeInt64(command.GetParameterValue("@PlaceInQueue"));
                        isLocked = Utility.GetSafeBoolean(command.GetParameterValue("@IsLocked"));
                        queueId = Utility.GetSafeInt64(command.GetParameterValue("@QueueID"));
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // Failures are logged with the patient id and the caller gets the defaults.
                Log.LogError("Could not get patient recalculation status for patient: " + patientId, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }


        /// <summary>
        /// Gets the recalculation jobs that have been in the queue for greater then 
        /// the specified time (in hours)
        /// </summary>
        /// <returns>A list of recalculation items. The list will be empty if no recalculation items are found</returns>
        public IList<RecalculationItem> GetStalledRecalculationJobs(int timeOutInHours)
        {
            // The list starts empty and is returned as-is when no job exceeds the timeout.
            IList<RecalculationItem> retrievedRecalculationItems = new List<RecalculationItem>();
            RecalculationItem recalculationItem = null;

            // Errors are wrapped and rethrown, as in GetPatientRecalculationQueueItems, so a
            // caller cannot mistake a failure for "no stalled jobs".
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetStalledRecalculationJobs"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@TimeOutInHours", SqlDbType.Int, timeOutInHours);

                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        // Each row becomes one RecalculationItem. The column mapping below must
                        // stay in step with the one in GetPatientRecalculationQueueItems.
                        while (reader.Read())
                        {
                            recalculationItem = new RecalculationItem();

                            // Columns are read by name; a missing column throws and is rethrown as
                            // DataAccessException.
                            recalculationItem.Precedence = Utility.GetSafeInt(reader["Precedence"]);
                            recalculationItem.QueueID = Utility.GetSafeInt64(reader["QueueID"]);
                            recalculationItem.RecalculationAttempt = Utility.GetSafeInt(reader["RecalculationAttempt"]);
                            recalculationItem.RecalculationTypeID = Utility.GetSafeInt(reader["RecalculationTypeID"]);
                            recalculationItem.StartTime = Utility.GetSafeDateTime(reader["StartTime"]);
                            recalculationItem.EndTime = Utility.GetSafeDateTime(reader["EndTime"]);
                            recalculationItem.CompanyID = Utility.GetSafeInt(reader["CompanyID"]);
                            recalculationItem.PatientID = Utility.GetSafeInt(reader["PatientID"]);
                            // Locked is copied as-is; this method returns locked and unlocked
                            // items alike.
                            recalculationItem.Locked = Utility.GetSafeBoolean(reader["Locked"]);

                            // An item is appended only after all nine fields are mapped.
                            retrievedRecalculationItems.Add(recalculationItem);
                        }
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // The inner exception keeps the database error for the caller.
                throw new DataAccessException("Could not retrieve stalled recalculation queue items. ", dataException);
            }
            finally
            {

                // The connection is released on both paths, after the reader and command have been
                // disposed.
                DBEncore.Disconnect();
            }

            // Reached only on success, so the list is complete for the rows returned.
            return retrievedRecalculationItems;
        }

        /// <summary>
        /// Gets the recalculation status for a office
        /// </summary>
        /// <param name="officeId">The office</param>
        /// <param name="isRecalculating">Out parameter to specify if office is still in recalc queue</param>
        /// <param name="percentComplete">Out parameter to specify the percent complete if isRecalculating == true</param>
        public bool GetOfficeRecalculationStatus(int officeId, out bool isRecalculating, out int percentComplete)
        {
            // isSuccess is cleared only in the catch. A true result with isRecalculating false
            // therefore means the procedure ran and said the office is not recalculating.
            bool isSuccess = true;
            isRecalculating = false;
            percentComplete = 0;

            // This check runs before the try, so what it throws is neither logged nor turned into
            // a false result.
            ArgumentValidator.CheckForNullReference<int>(officeId, "officeId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetOfficeRecalculationStatus"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    // Both outputs must be declared before execution so they can be read back.
                    command.AddOutParameter("@IsRecalculating", SqlDbType.Bit);
                    command.AddOutParameter("@PercentComplete", SqlDbType.Int);

                    // Results come back only through the output parameters.
                    DBEncore.ExecuteNonQuery(command);

                    // retrieve out parameters
                    isRecalculating = Utility.GetSafeBoolean(command.GetParameterValue("@IsRecalculating"));

                    // if recalculating
                    if (isRecalculating)
                    {
                        // percentComplete is read only while recalculating. For example,
                        // IsRecalculating = 0 with PercentComplete = 100 still yields
                        // percentComplete = 0.
                        percentComplete = Utility.GetSafeInt(command.GetParameterValue("@PercentComplete"));
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // On failure the out values keep their defaults, so the return value is the only
                // sign that they are not real.
                isSuccess = false;
                Log.LogError("Could not get office recalculation status for office: " + officeId, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }

            // Unlike the patient status methods, this one tells the caller whether the lookup
            // succeeded.
            return isSuccess;
        }


        /// <summary>
        /// Adds the specified patient to the recalculation queue
        /// </summary>
        /// <param name="precedence">The recalculation step precedence</param>
        /// <param name="patientId">The patient to recalculate</param>
        /// <returns>The queueId of the item added to the recalc queue</returns>
        public long AddPatientToRecalculationQueue(int precedence, int patientId, RecalculationTypes type, DateTime? startTime, DateTime? endTime, int? recalculationAttempt)
        {
            // Both checks run outside the try, so anything they throw reaches the caller
            // unwrapped.
            ArgumentValidator.CheckForNullReference<int>(precedence, "precedence");
            ArgumentValidator.CheckForNullReference<int>(patientId, "patientId");

            // queueId holds the id read back from the procedure; a failure throws before the
            // return.
            long queueId = 0;

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("AddPatientToRecalculationQueue"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Precedence and the recalculation type both go as TinyInt, the same widths
                    // used by the office and company variants.
                    command.AddInParameter("@Precedence", SqlDbType.TinyInt, precedence);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    command.AddInParameter("@RecalculationTypeID", SqlDbType.TinyInt, (int)type);
                    // @QueueID is an output that the procedure fills with the id of the queued
                    // row.
                    command.AddOutParameter("@QueueID", SqlDbType.BigInt);

                    // The window is sent only when both ends are present and both pass
                    // IsSqlDateTime. Otherwise neither parameter is added. For example, startTime
                    // set with endTime null sends no time parameters at all, and the procedure's
                    // own handling of absent times applies.
                    if (startTime != null && endTime!=null && Utility.IsSqlDateTime(startTime) && Utility.IsSqlDateTime(endTime))
                    {
                        // The nullable values are passed as objects; the earlier check has already
                        // ruled out null here.
                        command.AddInParameter("@StartTime", SqlDbType.DateTime, startTime);
                        command.AddInParameter("@EndTime", SqlDbType.DateTime, endTime);
                    }

                    // The attempt count is optional and is added only when the caller supplies
                    // one, such as when queuing a retry.
                    if (recalculationAttempt != null)
                    {
                        // It is sent as TinyInt, matching the width
                        // InsertFailedPatientRecalculation uses for the same value.
                        command.AddInParameter("@RecalculationAttempt", SqlDbType.TinyInt, recalculationAttempt);
                    }

                    // Execution must finish before the output parameter can be read.
                    DBEncore.ExecuteNonQuery(command);

                    // retrieve out parameters
                    queueId = Utility.GetSafeInt64(command.GetParameterValue("@QueueID"));
                }
            }
            catch (System.Exception dataException)
            {
                // The patient id goes into the message and the original exception becomes the
                // inner exception.
                throw new DataAccessException("Could not add patient to recalculation queue. PatientID: " + patientId, dataException);
            }

            return queueId;
        }

        /// <summary>
        /// Adds all patients in office to recalculation queue. If any of the patients
        /// are currently in the recalculation queue, they will be moved to the new given
        /// order of precedence.
        /// </summary>
        /// <param name="precedence">The recalculation step precedence</param>
        /// <param name="officeId">The office whose patients are recalculated</param>
        public void AddPatientsByOfficeToRecalculationQueue(int precedence, int officeId, RecalculationTypes type)
        {
            // These checks run outside the try, so their exceptions are not wrapped in
            // DataAccessException.
            ArgumentValidator.CheckForNullReference<int>(precedence, "precedence");
            ArgumentValidator.CheckForNullReference<int>(officeId, "officeId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("AddPatientsByOfficeToRecalculationQueue"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Precedence goes as TinyInt here as well, the same as in the single-patient
                    // and company variants.
                    command.AddInParameter("@Precedence", SqlDbType.TinyInt, precedence);
                    // The office id goes as Int. The procedure expands it to that office's
                    // patients, and no count or ids are returned to the caller.
                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    // The enum's integer value goes as TinyInt.
                    command.AddInParameter("@RecalculationTypeID", SqlDbType.TinyInt, (int)type);

                    // There are no output parameters, so success means only that the procedure ran
                    // without error.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                // Failures are rethrown with the office id, unlike the status methods, which only
                // log.
                throw new DataAccessException("Could not add patients to recalculation queue by office. OfficeID: " + officeId, dataException);
            }
        }

        /// <summary>
        /// Adds all patients in a company to the recalculation queue. If any of the patients
        /// are currently in the recalculation queue, they will be moved to the new given
        /// order of precedence.
        /// </summary>
        /// <param name="precedence">The recalculation step precedence</param>
        /// <param name="companyId">The company whose patients are recalculated</param>
        public void AddPatientsByCompanyToRecalculationQueue(int precedence, int companyId, RecalculationTypes type)
        {
            // These checks run outside the try and are not wrapped.
            ArgumentValidator.CheckForNullReference<int>(precedence, "precedence");
            ArgumentValidator.CheckForNullReference<int>(companyId, "companyId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("AddPatientsByCompanyToRecalculationQueue"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Same TinyInt precedence as the other enqueue methods.
                    command.AddInParameter("@Precedence", SqlDbType.TinyInt, precedence);
                    // The company id is sent as SmallInt here, while DeleteInteraction and
                    // MoveInteractionReminder send their company id as Int.
                    command.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    command.AddInParameter("@RecalculationTypeID", SqlDbType.TinyInt, (int)type);

                    // There are no outputs, so nothing is returned about how many patients were
                    // queued.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                // The company id goes into the message and the original exception is kept as the
                // inner exception.
                throw new DataAccessException("Could not add patients to recalculation queue by company. CompanyID: " + companyId, dataException);
            }
        }

        /// <summary>
        /// Inserts a failed patient recalculation attempt in to the PatientRecalculationFailure table
        /// </summary>
        /// <param name="item">The recalculation item that failed.</param>
        /// <param name="retryQueueId">The queueId of the retry job.</param>
        public void InsertFailedPatientRecalculation(RecalculationItem item, long retryQueueId)
        {
            // Only retryQueueId is checked. A null item throws when its fields are first read
            // inside the try, and that is rethrown as DataAccessException.
            ArgumentValidator.CheckForNullReference<long>(retryQueueId, "retryQueueId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertFailedPatientRecalculation"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@FailedQueueID", SqlDbType.BigInt, item.QueueID);
                    // This links the failure record to the retry job, typically the queueId
                    // returned by AddPatientToRecalculationQueue.
                    command.AddInParameter("@RetryQueueID", SqlDbType.BigInt, retryQueueId);
                    command.AddInParameter("@RecalculationTypeID", SqlDbType.TinyInt, item.RecalculationTypeID);
                    // The attempt count is sent as TinyInt, the same width used when the retry was
                    // queued.
                    command.AddInParameter("@RecalculationAttempt", SqlDbType.TinyInt, item.RecalculationAttempt);
                    command.AddInParameter("@PatientID", SqlDbType.Int, item.PatientID);
                    // Start and end are taken from the failed item as read from the queue.
                    command.AddInParameter("@StartTime", SqlDbType.Date, item.StartTime);
                    command.AddInParameter("@EndTime", SqlDbType.Date, item.EndTime);

                    // CompanyID is sent only when it is positive. A value of 0 or less leaves the
                    // parameter out, and the procedure handles the missing company.
                    if (item.CompanyID > 0)
                    {
                        command.AddInParameter("@CompanyID", SqlDbType.SmallInt, item.CompanyID);
                    }
                    
                    // There are no outputs; the procedure records the failure row.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                // Failures are rethrown with the original exception as the inner exception.
                throw new DataAccessException("Could not insert failed recalculation attempt", dataException);
            }
        }

        /// <summary>
        /// Deletes a recalculation queue item
        /// </summary>
        /// <param name="queueId">The queueId to delete</param>
        public void DeleteRecalculationQueueItem(long queueId)
        {
            // This check runs outside the try, so whatever it throws is not logged.
            ArgumentValidator.CheckForNullReference<long>(queueId, "queueId");

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteRecalculationQueueItem"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@QueueID", SqlDbType.BigInt, queueId);
                    // The procedure gets the single queue id and returns nothing.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                // A failed delete is only logged. The method returns normally, so a caller cannot
                // tell whether the item was removed.
                Log.LogError("Could not delete recalculation queue item: " + queueId, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// Recalculates the compliance score for a specific patient
        /// </summary>
        /// <param name="patientID"></param>
        public void RecalculatePatientSummarizedDataByPatient(int patientId, out int complianceQuickScore, out DateTime? usageAsOfDate)
        {
            // Validation comes before the out values are assigned, so an exception here leaves the
            // method before they are set.
            ArgumentValidator.CheckForNullReference<int>(patientId, "patientId");
            // Defaults: a score of 0 and no date are what the caller gets when the procedure
            // fails.
            complianceQuickScore = 0;
            usageAsOfDate = null;

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("RecalculatePatientSummarizedDataByPatient"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    // Five outputs are declared so the procedure can fill them; this method reads
                    // back two of them.
                    command.AddOutParameter("@BaseDaysCompliance", SqlDbType.SmallInt);
                    command.AddOutParameter("@TotalUsageInSeconds", SqlDbType.Int);
                    command.AddOutParameter("@ComplianceQuickScore", SqlDbType.Int);
                    command.AddOutParameter("@UsageAsOfDate", SqlDbType.Date);
                    command.AddOutParameter("@DateRangeInclusive", SqlDbType.Int);

                    // The procedure does the recalculation; its results arrive only through the
                    // output parameters.
                    DBEncore.ExecuteNonQuery(command);

                    // retrieve out parameters
                    complianceQuickScore = Utility.GetSafeInt(command.GetParameterValue("@ComplianceQuickScore"));
                    // The DBNull check keeps usageAsOfDate null when the procedure produces no
                    // date, instead of passing DBNull to GetSafeDateTime.
                    if (command.GetParameterValue("@UsageAsOfDate") != System.DBNull.Value)
                    {
                        // The Date output is read as a DateTime, so the returned value carries no
                        // time-of-day from the procedure.
                        usageAsOfDate = Utility.GetSafeDateTime(command.GetParameterValue("@UsageAsOfDate"));
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // Errors are logged only, so the caller sees the zero and null defaults without
                // any failure signal.
                Log.LogError("Could not recalculate patient summarized data for patient: " + patientId, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// Unlock recalculation queue items
        /// </summary>
        /// <param name="queueIDs">A Collection of indivual queue IDs to unlock</param>
        /// <returns>True if successful</returns>
        public bool UnlockRecalculationQueueItems(IList<long> queueIds)
        {
            // Cleared only in the catch, so true means the procedure ran.
            bool isSuccess = true;

            try
            {
                // create udt: udtGenBigIDs
                using (DataTable udt = new DataTable("udtQueueIDs"))
                {
                    // A single long column carries the ids; the layout has to fit the server table
                    // type named when the parameter is bound.
                    udt.Columns.Add("ID", typeof(long));

                    // Each id becomes one row, in list order. Duplicate ids produce duplicate
                    // rows. An empty list sends an empty table, and a null list throws here and
                    // returns false.
                    foreach (long id in queueIds)
                    {
                        DataRow r = udt.NewRow();
                        r["ID"] = id;
                        udt.Rows.Add(r);
                    }

                    // The DataTable stays in its using block until after execution, because the
                    // command reads its rows when the procedure runs.
                    using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("UnlockRecalculationQueueItems"))
                    {
                        // The server type name is given here as the second argument; the
                        // DataTable's own name plays no part in the binding.
                        command.AddInParameter("@QueueIDs", "dbo.udtGenBigIDs", udt);
                        DBEncore.ExecuteNonQuery(command);
                    }
                }
            }
            catch (System.Exception dataException)
            {
                // Any failure, including a bad id list, turns into a false result plus a log
                // entry.
                isSuccess = false;
                Log.LogError("Could not unlock recalculation items", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets device sessions by patient
        /// </summary>
        /// <param name="PatientID"></param>
        /// <param name="deviceSessions"></param>
        public bool GetDeviceSessionsByPatient(int PatientID, out DataTable deviceSessions)
        {

            // Cleared only in the catch.
            bool isSuccess = true;
            // The table is built before the try, so the caller receives a table even on failure.
            // Rows read before an exception stay in it while the method returns false.
            deviceSessions = new DataTable("udtDeviceSessions");
            // This layout and the table name correspond to what UpdateDeviceSessions sends as
            // dbo.udtDeviceSessions, so adding or reordering columns here changes what a round
            // trip writes back.
            deviceSessions.Columns.Add("CompanyID", typeof(Int32));
            deviceSessions.Columns.Add("PatientID", typeof(Int32));
            deviceSessions.Columns.Add("StartTime", typeof(DateTime));
            deviceSessions.Columns.Add("EndTime", typeof(DateTime));
            deviceSessions.Columns.Add("AppSessionID", typeof(Int64));
            deviceSessions.Columns.Add("TherapySessionSummaryData", typeof(Byte[]));
            deviceSessions.Columns.Add("CompressionTypeID", typeof(Int32));
            deviceSessions.Columns.Add("Suspect", typeof(bool));


            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDeviceSessionsByPatient"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, PatientID);


                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // Rows with a null summary blob are skipped entirely, so the table can
                            // hold fewer rows than the procedure returned.
                            if (reader["TherapySessionSummaryData"].GetType() != typeof(System.DBNull))
                            {
                                DataRow deviceSessionsRow = deviceSessions.NewRow();
                                deviceSessionsRow["CompanyID"] = Utility.GetSafeInt(reader["CompanyID"]);
                                deviceSessionsRow["PatientID"] = Utility.GetSafeInt(reader["PatientID"]);
                                deviceSessionsRow["StartTime"] = Utility.GetSafeDateTime(reader["StartTime"]);
                                deviceSessionsRow["EndTime"] = Utility.GetSafeDateTime(reader["EndTime"]);
                                deviceSessionsRow["AppSessionID"] = Utility.GetSafeInt64(reader["AppSessionID"]);
                                // A direct cast is used because the null case is already excluded
                                // by the check above.
                                deviceSessionsRow["TherapySessionSummaryData"] = (byte[])reader["TherapySessionSummaryData"];
                                deviceSessionsRow["CompressionTypeID"] = Utility.GetSafeInt(reader["CompressionTypeID"]);
                                // Suspect is read as an integer and then converted, so any
                                // non-zero value becomes true. For example, 1 gives true, 0 gives
                                // false and 2 also gives true.
                                deviceSessionsRow["Suspect"] = Convert.ToBoolean(Utility.GetSafeInt(reader["Suspect"]));
                                deviceSessions.Rows.Add(deviceSessionsRow);
                            }
                        }
                    }
                }

            }
            catch (System.Exception dataException)
            {
                // The out table is not cleared here, so it may hold the rows read before the
                // failure.
                isSuccess = false;
                Log.LogError("Could not get device sessions by patient, PatientID: " + PatientID, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {

                // The connection is released after the reader is disposed, on both paths.
                DBEncore.Disconnect();
            }

            return isSuccess;
        }
        
        /// <summary>
        /// Gets waveforms by patient
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="waveForms"></param>
        public bool GetWaveFormsByPatientID(int patientID, out DataTable waveForms)
        {

            bool isSuccess = true;
            // The table is named after dbo.udtWaveForms, which UpdateWaveForms sends, and it
            // exists even when this method fails.
            waveForms = new DataTable("udtWaveForms");
            waveForms.Columns.Add("CompanyID", typeof(Int32));
            waveForms.Columns.Add("InteractionID", typeof(Int32));
            waveForms.Columns.Add("AppSessionID", typeof(Int64));
            waveForms.Columns.Add("WaveFormData", typeof(Byte[]));
            waveForms.Columns.Add("Version", typeof(Int32));
            waveForms.Columns.Add("SerializedType", typeof(Int32));
            waveForms.Columns.Add("CompressionTypeID", typeof(Int32));
            // This column is typed Byte, and the int from GetSafeInt is converted when it is
            // assigned. A value outside 0 to 255 makes the assignment throw, and the method then
            // returns false.
            waveForms.Columns.Add("PeriodicChannelTypeID", typeof(Byte));


            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetWaveFormsByPatient"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    

                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // Rows without waveform data are left out of the table.
                            if (reader["WaveFormData"].GetType() != typeof(System.DBNull))
                            {
                                DataRow waveFormsRow = waveForms.NewRow();
                                waveFormsRow["CompanyID"] = Utility.GetSafeInt(reader["CompanyID"]);
                                waveFormsRow["InteractionID"] = Utility.GetSafeInt(reader["InteractionID"]);
                                waveFormsRow["AppSessionID"] = Utility.GetSafeInt64(reader["AppSessionID"]);
                                // Cast directly, since a null value is ruled out by the check
                                // above.
                                waveFormsRow["WaveFormData"] = (byte[])reader["WaveFormData"];
                                waveFormsRow["Version"] = Utility.GetSafeInt(reader["Version"]);
                                waveFormsRow["SerializedType"] = Utility.GetSafeInt(reader["SerializedType"]);
                                waveFormsRow["CompressionTypeID"] = Utility.GetSafeInt(reader["CompressionTypeID"]);
                                waveFormsRow["PeriodicChannelTypeID"] = Utility.GetSafeInt(reader["PeriodicChannelTypeID"]);

                                // A row is added only after every column is set, so a failed
                                // conversion leaves that row out.
                                waveForms.Rows.Add(waveFormsRow);
                            }
                        }
                    }
                }

            }
            catch (System.Exception dataException)
            {
                // Any rows read before the failure remain in the out table.
                isSuccess = false;
                Log.LogError("Could not get wave forms by patient, PatientID: " + patientID, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                // Connection cleanup runs on both paths.
                DBEncore.Disconnect();
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets therapy day storage by patient
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="therapyDayStorage"></param>

        public bool GetTherapyDayStorageByPatientID(int patientID, out DataTable therapyDayStorage)
        {

            bool isSuccess = true;
            // The name matches dbo.udtTherapyDayStorage, the type UpdateTherapyDayStorage sends.
            // The table exists whether or not the read succeeds.
            therapyDayStorage = new DataTable("udtTherapyDayStorage");

            therapyDayStorage.Columns.Add("PatientID", typeof(Int32));
            therapyDayStorage.Columns.Add("DayStorageDate", typeof(DateTime));
            therapyDayStorage.Columns.Add("TherapyDayStorageData", typeof(Byte[]));
            therapyDayStorage.Columns.Add("CompressionTypeID", typeof(Int32));
            therapyDayStorage.Columns.Add("Suspect", typeof(bool));

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetTherapyDayStorageByPatient"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);


                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // Days with no stored data are skipped.
                            if(reader["TherapyDayStorageData"].GetType() != typeof(System.DBNull))
                            {
                                DataRow dayStorageRow = therapyDayStorage.NewRow();
                                dayStorageRow["PatientID"] = Utility.GetSafeInt(reader["PatientID"]);
                                dayStorageRow["DayStorageDate"] = Utility.GetSafeDateTime(reader["DayStorageDate"]);
                                // Cast directly, since the null case is filtered out above.
                                dayStorageRow["TherapyDayStorageData"] = (byte[])reader["TherapyDayStorageData"];
                                dayStorageRow["CompressionTypeID"] = Utility.GetSafeInt(reader["CompressionTypeID"]);
                                // Here Suspect goes through GetSafeBoolean, while
                                // GetDeviceSessionsByPatient converts it through an integer first.
                                dayStorageRow["Suspect"] = Utility.GetSafeBoolean(reader["Suspect"]);
                                
                                therapyDayStorage.Rows.Add(dayStorageRow);
                            }
                        }
                    }
                }

            }
            catch (System.Exception dataException)
            {
                // Rows read before the failure stay in the returned table.
                isSuccess = false;
                Log.LogError("Could not get Therapy Day Storage by patient, PatientID: " + patientID, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {

                // The connection is released after the reader is disposed, on both paths.
                DBEncore.Disconnect();
            }

            return isSuccess;
        }
        
        /// <summary>
        /// Gets therapy split day storage by patient
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="therapySplitDayStorage"></param>
        public bool GetTherapySplitDayStorageByPatientID(int patientID, out DataTable therapySplitDayStorage)
        {

            // Cleared only in the catch.
            bool isSuccess = true;
            // The wider column set must match what UpdateTherapySplitDayStorage sends as dbo.udtTherapySplitDayStorage.
            therapySplitDayStorage = new DataTable("udtTherapyDayStorage");

            therapySplitDayStorage.Columns.Add("PatientID", typeof(Int32));
            therapySplitDayStorage.Columns.Add("InteractionID", typeof(Int32));
            therapySplitDayStorage.Columns.Add("DayStorageDate", typeof(DateTime));
            therapySplitDayStorage.Columns.Add("TherapyDayStorageData", typeof(Byte[]));
            therapySplitDayStorage.Columns.Add("Version", typeof(Int32));
            therapySplitDayStorage.Columns.Add("SerializedType", typeof(Int32));
            therapySplitDayStorage.Columns.Add("Usage", typeof(Int32));
            // The metric columns from here down are declared for the outgoing table type but never
            // filled by this method, so every row leaves them as DBNull.
            therapySplitDayStorage.Columns.Add("AHI", typeof(Single));
            therapySplitDayStorage.Columns.Add("LargeLeakMinutes", typeof(Single));
            therapySplitDayStorage.Columns.Add("ClearAirwayApnea", typeof(Single));
            therapySplitDayStorage.Columns.Add("PeriodicBreathingMinutes", typeof(Single));
            therapySplitDayStorage.Columns.Add("CompressionTypeID", typeof(Int32));
            therapySplitDayStorage.Columns.Add("DuplicateTypeID", typeof(Int32));
            therapySplitDayStorage.Columns.Add("UpdateStoredAsDuplicate", typeof(bool));
            therapySplitDayStorage.Columns.Add("BlowerTimeDuration", typeof(Single));
            therapySplitDayStorage.Columns.Add("AverageLeak", typeof(Single));
            therapySplitDayStorage.Columns.Add("AverageCPAP", typeof(Single));
            therapySplitDayStorage.Columns.Add("AverageEPAP", typeof(Single));
            therapySplitDayStorage.Columns.Add("AverageIPAP", typeof(Single));
            therapySplitDayStorage.Columns.Add("NinetyPctCPAP", typeof(Single));
            therapySplitDayStorage.Columns.Add("NinetyPctEPAP", typeof(Single));
            therapySplitDayStorage.Columns.Add("NinetyPctIPAP", typeof(Single));
            therapySplitDayStorage.Columns.Add("AutoCPAPPeakAverage", typeof(Single));

            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetTherapySplitDayStorageByPatient"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);


                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            if (reader["TherapyDayStorageData"].GetType() != typeof(System.DBNull))
                            {
                                DataRow dayStorageRow = therapySplitDayStorage.NewRow();
                                dayStorageRow["PatientID"] = Utility.GetSafeInt(reader["PatientID"]);
                                // InteractionID is set to DBNull explicitly; the procedure's
                                // result is not consulted for it.
                                dayStorageRow["InteractionID"] = System.DBNull.Value;
                                dayStorageRow["DayStorageDate"] = Utility.GetSafeDateTime(reader["DayStorageDate"]);
                                // Version and SerializedType come from the row.
                                dayStorageRow["Version"] = Utility.GetSafeInt(reader["Version"]);
                                dayStorageRow["SerializedType"] = Utility.GetSafeInt(reader["SerializedType"]);
                                // DuplicateTypeID and UpdateStoredAsDuplicate are set to DBNull so
                                // the table can be passed back without any duplicate handling
                                // filled in.
                                dayStorageRow["DuplicateTypeID"] = System.DBNull.Value;
                                dayStorageRow["TherapyDayStorageData"] = (byte[])reader["TherapyDayStorageData"];
                                dayStorageRow["CompressionTypeID"] = Utility.GetSafeInt(reader["CompressionTypeID"]);
                                dayStorageRow["UpdateStoredAsDuplicate"] = System.DBNull.Value;

                                // A row is added only when the blob is present, and only these few
                                // columns hold values.
                                therapySplitDayStorage.Rows.Add(dayStorageRow);
                            }
                        }
                    }
                }

            }
            catch (System.Exception dataException)
            {
                // The out table may hold the rows read before the failure.
                isSuccess = false;
                Log.LogError("Could not get Therapy Split Day Storage by patient, PatientID: " + patientID, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets therapy data repository by patientId
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="therapyDataRespository"></param>
        public bool GetTherapyDataRepositoryByPatientID(int patientID, int companyID, out DataTable therapyDataRespository)
        {
            bool isSuccess = true;
            // The name matches dbo.udtTherapyData, the type UpdateTherapyDataRepository sends.
            therapyDataRespository = new DataTable("udtTherapyData");
            therapyDataRespository.Columns.Add("CompanyID", typeof(Int32));
            therapyDataRespository.Columns.Add("InteractionID", typeof(Int32));
            therapyDataRespository.Columns.Add("Version", typeof(Int32));
            therapyDataRespository.Columns.Add("SerializedType", typeof(Int32));
            therapyDataRespository.Columns.Add("TherapyData", typeof(Byte[]));
            therapyDataRespository.Columns.Add("CompressionTypeID", typeof(Int32));


            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPTDByPatientID"))
                {

                    // Add stored proc parameters
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);


                    // Execute query
                    using (IDataReader reader = this.DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // Interactions without therapy data are skipped.
                            if (reader["TherapyData"].GetType() != typeof(System.DBNull))
                            {
                                DataRow therapyDataRow = therapyDataRespository.NewRow();
                                // CompanyID comes from the caller's argument, not from the
                                // procedure, so every row gets the same value and only patientID
                                // is sent to the procedure.
                                therapyDataRow["CompanyID"] = companyID;
                                therapyDataRow["InteractionID"] = Utility.GetSafeInt(reader["InteractionID"]);
                                therapyDataRow["Version"] = Utility.GetSafeInt(reader["Version"]);
                                therapyDataRow["SerializedType"] = Utility.GetSafeInt(reader["SerializedType"]);
                                // Cast directly, since null is excluded above.
                                therapyDataRow["TherapyData"] = (byte[])reader["TherapyData"];
                                therapyDataRow["CompressionTypeID"] = Utility.GetSafeInt(reader["CompressionTypeID"]);
                                therapyDataRespository.Rows.Add(therapyDataRow);
                            }
                        }
                    }
                }

            }
            catch (System.Exception dataException)
            {
                // Any rows already added remain when the method returns false.
                isSuccess = false;
                Log.LogError("Could not get therapy data by patient, PatientID: " + patientID, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            finally
            {

                // Connection cleanup runs on success and failure.
                DBEncore.Disconnect();
            }

            return isSuccess;
        }


        /// <summary>
        /// Updates the therapy day storage with new serialized data
        /// </summary>
        /// <param name="therapyDayStorage">The DataTable of new therapy day storage data</param>
        public bool UpdateTherapyDayStorage(DataTable therapyDayStorage)
        {
            // Cleared only in the catch; true means the procedure ran.
            bool isSuccess = true;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateTherapyDayStorage"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@TherapyDayStorage", "dbo.udtTherapyDayStorage", therapyDayStorage);
                    // The caller's DataTable is bound whole as a table-valued parameter, so its
                    // columns must fit dbo.udtTherapyDayStorage.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                isSuccess = false;
                // Failures are logged without any detail about the rows; no Disconnect follows in
                // this method.
                Log.LogError("Could not update therapy day storage", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }

        /// <summary>
        /// Updates the therapy split day storage with new serialized data
        /// </summary>
        /// <param name="therapySplitDayStorage">The DataTable of new therapy split day storage data</param>
        public bool UpdateTherapySplitDayStorage(DataTable therapySplitDayStorage)
        {
            // Cleared only in the catch.
            bool isSuccess = true;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateTherapySplitDayStorage"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@TherapyDayStorage", "dbo.udtTherapySplitDayStorage", therapySplitDayStorage);
                    // The table is bound as dbo.udtTherapySplitDayStorage even though
                    // GetTherapySplitDayStorageByPatientID names its table udtTherapyDayStorage;
                    // only this type name, and the column layout, decide the binding.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                isSuccess = false;
                // Failures are logged and reported as false.
                Log.LogError("Could not update therapy split day storage", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }

        /// <summary>
        /// Updates the therapy data repository with new serialized data
        /// </summary>
        /// <param name="therapyDataRepository">The DataTable of new therapy data repository data</param>
        public bool UpdateTherapyDataRepository(DataTable therapyDataRepository)
        {
            // Cleared only in the catch.
            bool isSuccess = true;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateTherapyData"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@TherapyData", "dbo.udtTherapyData", therapyDataRepository);
                    // The table passed here fits the shape that
                    // GetTherapyDataRepositoryByPatientID builds, CompanyID included.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                isSuccess = false;
                // Failures are logged only; the return value is the caller's signal.
                Log.LogError("Could not update therapy data repository", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }

        /// <summary>
        /// Updates wave forms with new serialized data
        /// </summary>
        /// <param name="waveForms">The DataTable of new wave form data</param>
        public bool UpdateWaveForms(DataTable waveForms)
        {
            // Cleared only in the catch.
            bool isSuccess = true;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateWaveForms"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@WaveForms", "dbo.udtWaveForms", waveForms);
                    // The whole table goes as one dbo.udtWaveForms parameter, so a row that fails
                    // on the server affects the entire call.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                isSuccess = false;
                // Failure is logged and reported as false.
                Log.LogError("Could not update wave forms", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }

        /// <summary>
        /// Updates device sessions with new serialized data
        /// </summary>
        /// <param name="deviceSessions">The DataTable of new device session data</param>
        public bool UpdateDeviceSessions(DataTable deviceSessions)
        {
            // Cleared only in the catch.
            bool isSuccess = true;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateDeviceSessions"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@DeviceSessions", "dbo.udtDeviceSessions", deviceSessions);
                    // The caller's table, usually shaped by GetDeviceSessionsByPatient, is bound
                    // as dbo.udtDeviceSessions.
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception dataException)
            {
                isSuccess = false;
                // Failure is logged and reported as false.
                Log.LogError("Could not update device sessioins", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }

        /// <summary>
        /// Soft deletes an interaction and all child tables by marking the
        /// Deleted flag in the PatientClinicInteraction table
        /// </summary>
        /// <param name="interactionGUID"></param>
        /// <param name="userName"></param>
        /// <param name="companyID"></param>
        public bool DeleteInteraction(Guid interactionGUID, string userName, int companyID)
        {
            // Cleared only in the catch, so true means the procedure finished.
            bool isSuccess = true;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteInteraction"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, interactionGUID);
                    // The user name is passed in by the caller, unlike the queue methods, which
                    // use the inherited Username.
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // Nothing is returned from the procedure, so success says nothing about
                    // whether a matching interaction existed.
                    DBEncore.ExecuteNonQuery(command);
                  
                }
            }
            catch (System.Exception dataException)
            {
                isSuccess = false;
                // The interaction GUID is not in the log message, so the exception itself carries
                // the only detail.
                Log.LogError("Could not mark interaction as deleted", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }
        


        /// <summary>
        /// Move a reminder from an deleted interaction to a new interaction
        /// 
        /// </summary>
        /// <param name="oldInteractionGUID">Deleted interactionGUID to search reminders</param>
        /// <param name="newInteractionID">New interactionID to restore the reminder to</param>
        /// <param name="companyID">CompanyID of the patient</param>
        public bool MoveInteractionReminder(Guid oldInteractionGUID, int newInteractionID, int companyID)
        {
            // This starts false and becomes true only after execution returns, the reverse of the
            // other methods, with the same outcome.
            bool isSuccess = false;
            try
            {
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("MoveInteractionReminder"))
                {
                    // Add stored proc parameters
                    command.AddInParameter("@OldInteractionGUID", SqlDbType.UniqueIdentifier, oldInteractionGUID);
                    command.AddInParameter("@NewInteractionID", SqlDbType.NVarChar, newInteractionID);
                    // The company id goes as Int.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    DBEncore.ExecuteNonQuery(command);
                    // Set inside the using block, so it is reached only when ExecuteNonQuery did
                    // not throw.
                    isSuccess = true;
                    
                }
            }
            catch (System.Exception dataException)
            {
                // Both ids are put into the message so the failed move can be traced from the log.
                string message = "Could not move reminder from interactionGuid: {0} to interactionID {1}";
                message = string.Format(message, oldInteractionGUID.ToString(), newInteractionID.ToString());
                Log.LogError(message, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
            return isSuccess;
        }

        /// <summary>
        /// Passes the caller's expiration in days to the cleanup procedure. Failures are logged
        /// only and the method returns nothing.
        /// </summary>
        public void CleanSummarizedDataCache(int summarizedCacheExpirationInDays)
        {
            //Removes entries in the summarized data caches that are older than a given number of days.

            try
            {
                // The procedure name is shared with the parameterless overload below.
                string SprocName = "CleanSummarizedDataCache";
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.StoredProcedure, SprocName))
                {
                    // The caller's value is sent without a range check, so 0 or a negative number
                    // reaches the procedure unchanged.
                    command.AddInParameter("@SummarizedCacheExpirationInDays", SqlDbType.Int, summarizedCacheExpirationInDays);
                    DBEncore.ExecuteNonQuery(command);

                }
            }
            catch (System.Exception dataException)
            {
                // The day count goes into the message so a failing run can be told apart from the
                // default run.
                Log.LogError("Could not run CleanSummarizedDataCache with summarizedCacheExpirationInDays = " + summarizedCacheExpirationInDays, dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// Runs the same cleanup procedure with the day count left to the procedure. Failures are
        /// logged only.
        /// </summary>
        public void CleanSummarizedDataCache()
        {
            //Removes entries in the summarized data caches that are older than a given number of days.
            //Passes no value so the stored procedure uses its own default number of days.
            try
            {
                string SprocName = "CleanSummarizedDataCache";
                // Get data store information
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.StoredProcedure, SprocName))
                {
                    // The parameter is still added, with DBNull as its value, so the procedure
                    // receives NULL for it.
                    command.AddInParameter("@SummarizedCacheExpirationInDays", SqlDbType.Int, System.DBNull.Value);
                    DBEncore.ExecuteNonQuery(command);

                }
            }
            catch (System.Exception dataException)
            {
                // The message carries no day count, which distinguishes this overload's failures
                // in the log.
                Log.LogError("Could not run CleanSummarizedDataCache", dataException, MethodBase.GetCurrentMethod().DeclaringType);
            }
        }


        #endregion Public methods
    }
}
