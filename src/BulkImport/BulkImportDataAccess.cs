using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface.BulkImport;
using Encore.DataContainers.BulkImport;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Import;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Compression;


namespace Encore.DAL.SQLServer.BulkImport
{
    /// <summary>
    /// SQL Server implmentation of the Bulk Import Data Access Interface.
    /// </summary>
    public class BulkImportDataAccess : DALBase, IBulkImportDataAccess
    {
        #region Nested Type

        /// <summary>
        /// Negative values are processor queue states, 0 is success and positive values are import
        /// errors.
        /// </summary>
        private enum dalImportStatusCode
        {
            //AutoImportProcessor Statuses
            Queued = -2
          , InProgress = -1
            //Import Statuses
          , Success = 0
          , Error_UTCBias = 1
          , Error_PatientObject = 2
          , Error_FileVersion = 3
          , Error_DuplicatePatientGUID = 4
          , Error_PatientName = 5
          , Error_Demographics = 6
          , Error_Reminders = 7
          , Error_Interactions = 8
          , Error_DataInsert = 9
          , Error_General = 10
          , Error_Physicians = 11
          , Error_Clinicians = 12
          , Error_Facilities = 13
          , Error_PatientInsurance = 14
          , Error_Authentication = 15
          , Error_Role = 16
          , Error_DeviceTypeNotSupported = 17
          , Error_OneOfMoreInteractionsFailedToImport = 18
        }

        #endregion 

        #region Constructors

        public BulkImportDataAccess()
        {
            
        }

        #endregion

        #region 'Public' Methods

        #region Public Ad-hoc Methods

        /// <summary>
        /// Ad-hoc update of all summarized patient data.
        /// </summary>
        /// <param name="patientId"></param> 
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void UpdateAllPatientSummarizedData(int patientId)
        {
            try
            {
                // Uses this instance's Username. The overload below takes the user name from the
                // caller instead.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateAllPatientSummarizedData"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update patient summarized data for " + patientId, ex);
            }
        }

        /// <summary>
        /// Ad-hoc update of all summarized patient data.
        /// </summary>
        /// <param name="patientId"></param> 
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void UpdateAllPatientSummarizedData(int patientId, string username)
        {
            try
            {
                // Same procedure as the overload above, but with the user name supplied by the
                // caller.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateAllPatientSummarizedData"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update patient summarized data for " + patientId, ex);
            }
        }

        #endregion

        #region Bulk Import and EDI Methods

        /// <summary>
        /// Gets the entity mappings for a particular company
        /// </summary>
        /// <param name="companyId">The id of the company that we are getting the entity mappings for</param>
        /// <param name="entityType">The type of entity that we are returning mappings for (i.e. Patient, Clinician)</param>
        /// <param name="entityMappings">A list of entity mappings for the particular company filled out by this method</param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void GetEntityMappings(int companyId, EntityType entityType, ref List<EntityMapping> entityMappings)
        {
            // The caller supplies the list by ref and it must not be null, since rows are added to
            // it directly.
            EntityMapping currEntityMapping = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetImportEntityMappings"))
                {
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    command.AddInParameter("@MappedEntityTypeID", SqlDbType.Int, (int)entityType);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while(reader.Read())
                        {
                            currEntityMapping = new EntityMapping();
                            currEntityMapping.EntityId = Utility.GetSafeString(reader["EntityID"]);
                            currEntityMapping.EntityType = (EntityType) Utility.GetSafeInt(reader["MappedEntityTypeID"]);
                            currEntityMapping.EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"]);

                            // The caller's list is appended to, not replaced, so entries already
                            // in it are kept.
                            entityMappings.Add(currEntityMapping);
                        }
                    }
                }        

            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get entity mappings, CompanyID: " + companyId + ", EntityType: " + entityType, ex);
            }
            finally
            {
                // Runs whether the read succeeded or failed, after the reader has been disposed.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets all patient entity mappings for all edi job's in a particular job set.
        /// </summary>
        /// <param name="ediJobSetID">The ediJobSetID to get patients for.</param>
        /// <param name="entityMappings">Will contain list of patient entity mappings.</param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void GetPatientEntityMappingsByJobSet(int ediJobSetID, out List<EntityMapping> entityMappings)
        {
            // Created before the query so that a job set with no rows gives an empty list rather
            // than null.
            entityMappings = new List<EntityMapping>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientEntityMappingsByEDIJobSet"))
                {
                    cmd.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            entityMappings.Add(new EntityMapping()
                            {
                                EntityId = Utility.GetSafeString(reader["EntityIdentifier"]),
                                EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"]),
                                EntityType = EntityType.Patient
                            });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get patient entity mappings, EDIJobSetID: " + ediJobSetID, ex);
            }
            finally
            {
                // The connection is released on both the success and failure paths.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Adds an entity mapping
        /// </summary>
        /// <param name="username">The user name of the person adding the entity mapping</param>
        /// <param name="companyId">The company that the mapping belongs to</param>s
        /// <param name="entityMapping">The entity mapping to be added</param>
        public int AddEntityMapping(string username, int companyId, EntityMapping entityMapping)
        {
            int entityMappingID = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertImportEntityMapping"))
                {
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    command.AddInParameter("@EntityID", SqlDbType.NVarChar, entityMapping.EntityId);
                    command.AddInParameter("@MappedEntityTypeID", SqlDbType.Int,(int) entityMapping.EntityType);
                    command.AddInParameter("@EncoreAnywhereGUID", SqlDbType.UniqueIdentifier, entityMapping.EAGuid);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    command.AddOutParameter("@ImportEntityMappingID", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    // The new mapping id comes from the output parameter. It stays 0 only if the
                    // call returns no value.
                    entityMappingID = Utility.GetSafeInt(command.GetParameterValue("@ImportEntityMappingID"));
                }

            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not add entity mapping, UserName: " + username +
                                                               ", CompanyID: " + companyId + ", EntityType: " + entityMapping.EntityType +
                                                               ", EntityID: " + entityMapping.EntityId + ", EncoreAnywhereGUID: " +
                                                               entityMapping.EAGuid, ex);
            }

        	return (entityMappingID);
        }

        /// <summary>
        /// Determins if an entity mapping exists already
        /// </summary>
        /// <param name="companyId">The current company</param>
        /// <param name="entityMapping">The entity mapping to determine if the mapping exists already</param>
        /// <returns>Returns true if the entity mapping exists</returns>
        public bool DoesEntityMappingExist(int companyId, EntityMapping entityMapping)
        {
            bool entityMappingExists = false;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DoesEntityMappingExist"))
                {
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    command.AddInParameter("@MappedEntityTypeID", SqlDbType.Int, (int) entityMapping.EntityType);
                    command.AddInParameter("@EntityId", SqlDbType.NVarChar, entityMapping.EntityId);
                    command.AddOutParameter("@Exists", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(command);
                    entityMappingExists = Utility.GetSafeBoolean(command.GetParameterValue("@Exists"));
                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not check if entity mapping exists, CompanyID: " + companyId + ", EntityType: " + entityMapping.EntityType + ", EntityID: " + entityMapping.EntityId, ex);
            }

            return entityMappingExists;
        }

        /// <summary>
        /// Gets the encore anywhere guid for the specified edi entity identifier off the import entity mapping.
        /// </summary>
        /// <param name="companyID">The id of the company.</param>
        /// <param name="entityType">The entity type to search for in the mapping.</param>
        /// <param name="entityID">The entity identifier to get the mapping for.</param>
        /// <returns>The encore anywhere guid for the mapping.</returns>
        public Guid GetImportEntityEncoreAnywhereGUID(int companyID, EntityType entityType, string entityID)
        {
            Guid encoreAnywhereGUID = Guid.Empty;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetImportEntityMappingEncoreAnywhereGUIDByEntityID"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@EntityID", SqlDbType.NVarChar, entityID);
                    cmd.AddInParameter("@MappedEntityTypeID", SqlDbType.Int, (int)entityType);
                    cmd.AddOutParameter("@EncoreAnywhereGUID", SqlDbType.UniqueIdentifier);
                    DBEncore.ExecuteNonQuery(cmd);
                    encoreAnywhereGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@EncoreAnywhereGUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get the Encore anywhere guid from the import entity mapping, CompanyID: " + companyID + ", EntityType: " + entityType + ", EntityID: " + entityID, ex);
            }

            return encoreAnywhereGUID;
        }

        /// <summary>
        /// Gets the encore anywhere id for the specified edi entity identifier off the import entity mapping.
        /// </summary>
        /// <param name="companyID">The id of the company.</param>
        /// <param name="entityType">The entity type to search for in the mapping.</param>
        /// <param name="entityID">The entity identifier to get the mapping for.</param>
        /// <returns>The encore anywhere id for the mapping.</returns>
        public int GetImportEntityEncoreAnywhereID(int companyID, EntityType entityType, string entityID)
        {
            int encoreAnywhereID = 0;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetImportEntityMappingEncoreAnywhereIDByEntityID"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@EntityID", SqlDbType.NVarChar, entityID);
                    cmd.AddInParameter("@MappedEntityTypeID", SqlDbType.Int, (int)entityType);
                    cmd.AddOutParameter("@EncoreAnywhereID", SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(cmd);
                    encoreAnywhereID = Utility.GetSafeInt(cmd.GetParameterValue("@EncoreAnywhereID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get the Encore anywhere id from the import entity mapping, CompanyID: " + companyID + ", EntityType: " + entityType + ", EntityID: " + entityID, ex);
            }

            return encoreAnywhereID;
        }

        /// <summary>
        /// Gets the EDI Job Sets for a given company
        /// </summary>
        /// <param name="companyId">The company that we want to get the EDI Jobs for</param>
        /// <param name="activeOnly">Flag to determine whether or not to only get active job sets.</param>
        /// <returns>A list of EDI Job Sets that pertain to the current company</returns>
        public List<EDIJobSet> GetEDIJobSetsForCompany(int companyId, bool activeOnly)
        {
            List<EDIJobSet> ediJobSets = new List<EDIJobSet>();
            try
            {
                // activeOnly chooses between two procedures that both take the same parameters and
                // return the same columns.
                string procName = activeOnly ? "GetActiveEDIJobSets" : "GetEDIJobSetsForCompany";
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(procName))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            EDIJobSet currJobSet = new EDIJobSet
                                                       {
                                                           Id = Utility.GetSafeInt(reader["EDIJobSetID"]),
                                                           Username = Utility.GetSafeString(reader["Username"]),
                                                           Status = GetEDIJobSetStatus(Utility.GetSafeInt(reader["EDIJobStatusID"])),
                                                           CompanyID = companyId,
                                                           DataSourceName = Utility.GetSafeString(reader["DataSourceName"]),
                                                           EDIVersion = Utility.GetSafeString(reader["EDIVersion"]),
                                                           CreatedDate = Utility.GetSafeDateTime(reader["CreatedDate"]),
                                                           LastUpdatedDate = Utility.GetSafeDateTime(reader["LastUpdate"]),
                                                           MachineId = Utility.GetSafeString(reader["MachineID"]),
                                                           UserNotified = Utility.GetSafeBoolean(reader["UserNotified"]),
                                                           EDIEntityJobCount = Utility.GetSafeInt(reader["EDIEntityJobCount"]),
                                                           DataSourceType = (EDIDataSourceType)Utility.GetSafeInt(reader["EDIDataSourceTypeID"])
                                                       };
                            ediJobSets.Add(currJobSet);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi jobs sets, CompanyID: " + companyId, ex);
            }
            finally
            {
                // The connection is released on both the success and failure paths.
                DBEncore.Disconnect();
            }

            return ediJobSets;
        }

        /// <summary>
        /// Gets the job count of imported jobs and not imported jobs for an edi jobset
        /// </summary>
        /// <param name="jobsetId">The jobsetId that we want to get the information for</param>
        /// <param name="jobsImportedCount">The count of how many edi jobs are in the job set that are considered imported, this value will be filled out by this method</param>
        /// <param name="jobsNotImportedCount">The count of how many edi jobs are in the job set that are not considered imported, this value will be filled out by this method</param>
        public void GetJobStatusCounts(int jobsetId, out int jobsImportedCount, out  int jobsNotImportedCount)
        {
            jobsImportedCount = 0;
            jobsNotImportedCount = 0;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetJobStatusCounts"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, jobsetId);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            // The procedure returns one row per status with a JobCount, so the
                            // counts are summed rather than taken from a single row.
                            EDIJobStatus ediStatus = GetEDIJobStatus(Utility.GetSafeInt(reader["EDIEntityJobStatusID"]));
                            int jobCount = Utility.GetSafeInt(reader["JobCount"]);
                            // Only ImportComplete and ImportCompleteWarnings count as imported.
                            // Every other status, errors and aborts included, goes to the
                            // not-imported total. For example, rows (ImportComplete, 3),
                            // (ImportCompleteWarnings, 2), (ImportError, 4) give 5 imported and 4
                            // not imported.
                            if (ediStatus == EDIJobStatus.ImportComplete
                                || ediStatus == EDIJobStatus.ImportCompleteWarnings)
                            {
                                jobsImportedCount = jobsImportedCount + jobCount;
                            }
                            else
                            {
                                jobsNotImportedCount = jobsNotImportedCount + jobCount;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get job status counts, JobsetID: " + jobsetId, ex);
            }
            finally
            {
                // The connection is released even if a row fails to convert.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets the job set info for a given job set id
        /// </summary>
        /// <param name="ediJobSetId">The edi job set</param>
        /// <returns>Returns the job set info for a given job set id.  Will be null if the job set was not found.</returns>
        public EDIJobSet GetJobSetInfo(int ediJobSetId)
        {
            EDIJobSet ediJobSet = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIJobSetInfo"))
                {
                    command.AddInParameter("@JobSetID", SqlDbType.Int, ediJobSetId);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        // Only the first row is read, and the result stays null when the job set
                        // is not found.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            ediJobSet = new EDIJobSet
                            {
                                Id = Utility.GetSafeInt(dr["EDIJobSetID"]),
                                Username = Utility.GetSafeString(dr["Username"]),
                                Status = GetEDIJobSetStatus(Utility.GetSafeInt(dr["EDIJobStatusID"])),
                                CompanyID = Utility.GetSafeInt(dr["CompanyID"]),
                                DataSourceName = Utility.GetSafeString(dr["DataSourceName"]),
                                EDIVersion = Utility.GetSafeString(dr["EDIVersion"]),
                                MachineId = Utility.GetSafeString(dr["MachineID"]),
                                UserNotified = Utility.GetSafeBoolean(dr["UserNotified"]),
                                EDIEntityJobCount = Utility.GetSafeInt(dr["EDIEntityJobCount"]),
                                DataSourceType = (EDIDataSourceType)Utility.GetSafeInt(dr["EDIDataSourceTypeID"])
                            };
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi job sets info, EDIJobSetID: " + ediJobSetId, ex);
            }

            return ediJobSet;
        }

        /// <summary>
        /// Gets the job set info for a given job set id and machine id
        /// </summary>
        /// <param name="ediJobSetId">The edi job set</param>
        /// <param name="machineID">The machine id to check for.</param>
        /// <returns>Returns the job set info for a given job set id and machineID.  Will be null if the job set was not found.</returns>
        public EDIJobSet GetJobSetInfo(int ediJobSetId, string machineID)
        {
            EDIJobSet ediJobSet = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIJobSetInfoByMachineID"))
                {
                    command.AddInParameter("@JobSetID", SqlDbType.Int, ediJobSetId);
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineID);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        // Only the first row is read. The result stays null when no set matches
                        // both the id and the machine id.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            ediJobSet = new EDIJobSet
                            {
                                Id = Utility.GetSafeInt(dr["EDIJobSetID"]),
                                Username = Utility.GetSafeString(dr["Username"]),
                                Status = GetEDIJobSetStatus(Utility.GetSafeInt(dr["EDIJobStatusID"])),
                                CompanyID = Utility.GetSafeInt(dr["CompanyID"]),
                                DataSourceName = Utility.GetSafeString(dr["DataSourceName"]),
                                EDIVersion = Utility.GetSafeString(dr["EDIVersion"]),
                                MachineId = Utility.GetSafeString(dr["MachineID"]),
                                UserNotified = Utility.GetSafeBoolean(dr["UserNotified"]),
                                EDIEntityJobCount = Utility.GetSafeInt(dr["EDIEntityJobCount"]),
                                DataSourceType = (EDIDataSourceType)Utility.GetSafeInt(dr["EDIDataSourceTypeID"])
                            };
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi job sets info, EDIJobSetID: " + ediJobSetId + ", MachineID: " + machineID, ex);
            }

            return ediJobSet;
        }

        /// <summary>
        /// Gets all the stale EDI Job Sets that havent been updated for the given days.
        /// </summary>
        /// <param name="daysOfStaleness"></param>
        /// <returns>A list of stale EDI job sets</returns>
        public List<EDIJobSet> GetStaleEDIJobSets(int daysOfStaleness)
        {
            List<EDIJobSet> ediJobSets = new List<EDIJobSet>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetStaleEDIJobSets"))
                {
                    command.AddInParameter("@DaysOfStaleness", SqlDbType.Int, daysOfStaleness);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            EDIJobSet currJobSet = new EDIJobSet
                            {
                                Id = Utility.GetSafeInt(reader["EDIJobSetID"]),
                                Username = Utility.GetSafeString(reader["Username"]),
                                Status = GetEDIJobSetStatus(Utility.GetSafeInt(reader["EDIJobStatusID"])),
                                CompanyID = Utility.GetSafeInt(reader["CompanyID"]),
                                DataSourceName = Utility.GetSafeString(reader["DataSourceName"]),
                                EDIVersion = Utility.GetSafeString(reader["EDIVersion"]),
                                MachineId = Utility.GetSafeString(reader["MachineID"]),
                                UserNotified = Utility.GetSafeBoolean(reader["UserNotified"]),
                                EDIEntityJobCount = Utility.GetSafeInt(reader["EDIEntityJobCount"]),
                                DataSourceType = (EDIDataSourceType)Utility.GetSafeInt(reader["EDIDataSourceTypeID"])
                            };

                            ediJobSets.Add(currJobSet);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get stale edi job sets, DaysOfStaleness: " + daysOfStaleness, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return ediJobSets;
        }

        /// <summary>
        /// Inserts an EDI Job Set
        /// </summary>
        /// <param name="companyId">The company that the job set pertains to</param>
        /// <param name="ediJobSet">The job set that we are wanting to insert</param>
        public void AddEDIJobSet(int companyId, EDIJobSet ediJobSet)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertEDIJobSet"))
                {
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@MachineId", SqlDbType.NVarChar, ediJobSet.MachineId);
                    cmd.AddInParameter("@DataSourceName", SqlDbType.NVarChar, ediJobSet.DataSourceName);
                    cmd.AddInParameter("@EDIVersion", SqlDbType.NVarChar, ediJobSet.EDIVersion);
                    cmd.AddInParameter("@EDIDataSourceTypeID", SqlDbType.Int, (int) ediJobSet.DataSourceType);
                    cmd.AddOutParameter("@EDIJobSetId", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    // The new id is read back from the output parameter into the caller's object.
                    // If the insert fails, the exception is wrapped and Id keeps its previous
                    // value.
                    ediJobSet.Id = Utility.GetSafeInt(cmd.GetParameterValue("@EDIJobSetID"));
                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not add edi job set, CompanyID: " + companyId, ex);
            }
        }

        /// <summary>
        /// Gets the edi patient jobs that are currently being worked on for on currently active jobset that was last run on the machineID specified
        /// </summary>
        /// <param name="machineId">The machine id that we are getting the active run for</param>
        /// <param name="ediPatientJobs">The edi patient jobs that are importing currently for the machine</param>
        public void GetEDIPatientJobs(string machineId, out List<EDIPatientJob> ediPatientJobs)
        {
            // Created up front so that no matching jobs gives an empty list.
            ediPatientJobs = new List<EDIPatientJob>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIPatientJobsForActiveJobSetsByMachineId"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineId);
                    // The query is scoped to this instance's CompanyID, not to a parameter.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            ediPatientJobs.Add(new EDIPatientJob()
                                                   {
                                                       Id = Utility.GetSafeInt(reader["EDIEntityJobID"]),
                                                       SetId = Utility.GetSafeInt(reader["EDIJobSetID"]),
                                                       EntityId = Utility.GetSafeString(reader["EncoreProGUID"]),
                                                       Status = GetEDIJobStatus(Utility.GetSafeInt(reader["EDIEntityJobStatusID"])),
                                                       FacilityPatientId = Utility.GetSafeString(reader["PatientUUID"]),
                                                       FirstName = Utility.GetSafeString(reader["FirstName"]),
                                                       MiddleName = Utility.GetSafeString(reader["MiddleName"]),
                                                       LastName = Utility.GetSafeString(reader["LastName"]),
                                                       LastUpdate = Utility.GetSafeDateTime(reader["LastUpdate"]),
                                                       EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"])
                                                   });
                        }
                    }
                }

            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get active edi jobs sets for machine, MachineID: " + machineId, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets all active edi patient jobs
        /// </summary>
        /// <param name="ediPatientJobs">The edi patient jobs that are importing currently</param>
        public void GetEDIPatientJobs(out List<EDIPatientJob> ediPatientJobs)
        {
            // Created up front so that no active jobs gives an empty list.
            ediPatientJobs = new List<EDIPatientJob>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIPatientJobsForActiveJobSetsBYCompanyID"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The query is scoped to this instance's CompanyID.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            ediPatientJobs.Add(new EDIPatientJob()
                            {
                                Id = Utility.GetSafeInt(reader["EDIEntityJobID"]),
                                SetId = Utility.GetSafeInt(reader["EDIJobSetID"]),
                                EntityId = Utility.GetSafeString(reader["EncoreProGUID"]),
                                Status = GetEDIJobStatus(Utility.GetSafeInt(reader["EDIEntityJobStatusID"])),
                                FacilityPatientId = Utility.GetSafeString(reader["PatientUUID"]),
                                FirstName = Utility.GetSafeString(reader["FirstName"]),
                                MiddleName = Utility.GetSafeString(reader["MiddleName"]),
                                LastName = Utility.GetSafeString(reader["LastName"]),
                                LastUpdate = Utility.GetSafeDateTime(reader["LastUpdate"]),
                                EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"])
                            });
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get active edi jobs sets for company", ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets a list of edi jobs that are waiting on compliance to be registered
        /// </summary>
        /// <param name="ediJobSetId">The edi job set id that we are checking for.</param>
        /// <param name="machineId">TheMachine Id that we want to check for.</param>
        /// <param name="ediJobs">The list of edi jobs pending compliance will be filled out.</param>
        ///  <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void GetEDIJobsPendingCompliance(int ediJobSetId, string machineId, out List<EDIJob> ediJobs)
        {
            EDIJob currEDIJob = null;
            // Created up front so that no pending jobs gives an empty list.
            ediJobs = new List<EDIJob>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIJobsPendingCompliance"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetId);
                    command.AddInParameter("@MachineId", SqlDbType.NVarChar, machineId);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            currEDIJob = new EDIJob();
                            currEDIJob.Id = Utility.GetSafeInt(reader["EDIEntityJobID"]);
                            currEDIJob.SetId = Utility.GetSafeInt(reader["EDIJobSetID"]);
                            currEDIJob.EntityId = Utility.GetSafeString(reader["EntityIdentifier"]);
                            currEDIJob.Status = GetEDIJobStatus(Utility.GetSafeInt(reader["EDIEntityJobStatusID"]));

                            ediJobs.Add(currEDIJob);
                        }
                    }

                }   
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get active edi jobs sets for company, EDIJobSetID: " + ediJobSetId
                    + ", MachineID: " + machineId, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Sets the status of an edi job
        /// </summary>
        /// <param name="ediJobId"> The edi job id to set the status for </param>
        /// <param name="ediJobStatus">The edi job status</param>
        /// <param name="machineId"> The machine id that we are using to set the status </param>
        ///  <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void SetEDIJobStatus(int ediJobId, EDIJobStatus ediJobStatus, string machineId)
        {
            // Converted before the try block so that the stored code can appear in the error
            // message.
            byte tempEdiJobStatus = GetEDIJobStatusDBID(ediJobStatus);
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SetEDIJobStatus"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediJobId);
                    command.AddInParameter("@EDIEntityJobStatusID", SqlDbType.TinyInt, tempEdiJobStatus);
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not set edi job status JobID: " + ediJobId + ", JobStatus: " + tempEdiJobStatus + ", MachineID: " + machineId, ex);
            }
        }

        /// <summary>
        /// Sets the status of an edi job
        /// </summary>
        /// <param name="ediJobId"> The edi job id to set the status for </param>
        /// <param name="ediJobStatus">The edi job status</param>
        ///  <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void SetEDIJobStatus(int ediJobId, EDIJobStatus ediJobStatus)
        {
            // Converted before the try block so that the code can appear in the error message.
            byte tempEdiJobStatus = GetEDIJobStatusDBID(ediJobStatus);
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SetEDIJobStatusByJobID"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediJobId);
                    command.AddInParameter("@EDIEntityJobStatusID", SqlDbType.TinyInt, tempEdiJobStatus);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not set edi job status JobID: " + ediJobId + ", JobStatus: " + tempEdiJobStatus, ex);
            }
        }

        /// <summary>
        /// Sets the status of an edi job set
        /// </summary>
        /// <param name="ediJobSetId"> The edi job set id to set the status for </param>
        /// <param name="ediJobSetStatus">The edi job set status</param>
        /// <param name="machineId"> The machine id that we are using to set the status </param>
        ///  <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void SetEDIJobSetStatus(int ediJobSetId, EDIJobSetStatus ediJobSetStatus, string machineId)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SetEDIJobSetStatus"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetId);
                    command.AddInParameter("@EDIJobSetStatusID", SqlDbType.TinyInt,
                                           GetEDIJobSetStatusDBID(ediJobSetStatus));
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not set edi job set status, EDIJobSetID: " + ediJobSetId +
                                                                ", EDIJobSetStatus: " + ediJobSetStatus + ", MachineID: " + machineId, ex);
            }
        }

        /// <summary>
        /// Sets the status of an edi job set
        /// </summary>
        /// <param name="ediJobSetId"> The edi job set id to set the status for </param>
        /// <param name="ediJobSetStatus">The edi job set status</param>
        ///  <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void SetEDIJobSetStatus(int ediJobSetId, EDIJobSetStatus ediJobSetStatus)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SetEDIJobSetStatusByJobSetID"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetId);
                    command.AddInParameter("@EDIJobSetStatusID", SqlDbType.TinyInt,
                                           GetEDIJobSetStatusDBID(ediJobSetStatus));
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not set edi job set status, EDIJobSetID: " + ediJobSetId 
                    + ", EDIJobSetStatus: " + ediJobSetStatus, ex);
            }
        }

        /// <summary>
        /// Sets the priority for an edi entity job
        /// </summary>
        /// <param name="ediEntityJobID">The id of the edi entity job</param> 
        /// <param name="priority">The priority to set for the ediEntityJobID</param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void SetEDIEntityJobPriority(int ediEntityJobID, int priority)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SetEDIEntityJobPriority"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    // @Priority is a TinyInt, so the value must fall within 0 to 255 for the call
                    // to succeed.
                    command.AddInParameter("@Priority", SqlDbType.TinyInt, priority);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not set edi entity job priority, EDIEntityJobID: " + ediEntityJobID + ", Priority: " + priority, ex);
            }
        }

        /// <summary>
        /// Gets the edi job status for a specified job
        /// </summary>
        /// <param name="ediJobId">the edi job id to get the status for</param>
        /// <param name="machineId">The machine id that for which we are requesting the edi job status</param>
        /// <param name="ediJobStatus">Will be filled out with the EDIJobstatus (refer to EDIJobStatus enumeration for possible return values)</param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void GetEDIJobStatus(int ediJobId, string machineId, out EDIJobStatus ediJobStatus)
        {
            // Set first so that the out parameter is assigned on every path before the call.
            ediJobStatus = default(EDIJobStatus);

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIEntityJobStatus"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediJobId);
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineId);
                    command.AddOutParameter("@EDIJobStatus", SqlDbType.TinyInt, 1);
                    command.AddOutParameter("@EDIJobSetID", SqlDbType.Int, 1);
                    DBEncore.ExecuteNonQuery(command);
                    ediJobStatus = GetEDIJobStatus(Utility.GetSafeInt(command.GetParameterValue("EDIJobStatus")));

                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi job status JobID: " + ediJobId +", MachineID: " + machineId, ex);
            }
        }

        /// <summary>
        /// Gets the edi job status for a specified job
        /// </summary>
        /// <param name="ediJobId">the edi job id to get the status for</param>
        /// <param name="ediJobStatus">Will be filled out with the EDIJobstatus (refer to EDIJobStatus enumeration for possible return values). </param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void GetEDIJobStatus(int ediJobId, out EDIJobStatus ediJobStatus)
        {
            // Set first so that the out parameter is assigned before the call.
            ediJobStatus = default(EDIJobStatus);

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIEntiyiJobStatusByJobId"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediJobId);
                    command.AddOutParameter("@EDIJobStatus", SqlDbType.TinyInt, 1);
                    DBEncore.ExecuteNonQuery(command);
                    ediJobStatus = GetEDIJobStatus(Utility.GetSafeInt(command.GetParameterValue("EDIJobStatus")));

                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi job status JobID: " + ediJobId, ex);
            }
        }

        /// <summary>
        /// Gets the edi job status and jobset for a specified job
        /// </summary>
        /// <param name="ediJobId">The edi job id of the job</param>
        /// <param name="machineId">The machine id we are checking the job status for</param>
        /// <param name="ediJobStatus">Will be filled out with the status for the specified job (refer to EDIJobStatus enumeration for possible return values)</param>
        /// <param name="ediJobSetID">Will filled out with the job set that the job pertains to</param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void GetEDIJobStatus(int ediJobId, string machineId, out EDIJobStatus ediJobStatus, out int ediJobSetID)
        {
            // ediJobSetID is assigned only after the call succeeds. On failure the method throws,
            // so the out value is never observed.
            ediJobStatus = default(EDIJobStatus);

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIEntityJobStatus"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediJobId);
                    command.AddInParameter("@MachineID", SqlDbType.NVarChar, machineId);
                    command.AddOutParameter("@EDIJobStatus", SqlDbType.TinyInt, 1);
                    command.AddOutParameter("@EDIJobSetID", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    ediJobStatus = GetEDIJobStatus(Utility.GetSafeInt(command.GetParameterValue("EDIJobStatus")));
                    // This is the job set that the job belongs to, taken from the second output
                    // parameter.
                    ediJobSetID = Utility.GetSafeInt(command.GetParameterValue("EDIJobSetID"));
                }    
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi job status JobID: " + ediJobId + ", MachineID: " + machineId, ex);
            }
        }

        /// <summary>
        /// Gets the EDI data source type for the specified EDI import job.
        /// </summary>
        /// <param name="ediEntityJobID"></param>
        /// <returns>The data source type to execute the EDI bulk import.</returns>
        public EDIDataSourceType GetEDIJobSetDataSourceTypeByEntityJobID(int ediEntityJobID)
        {
            // na is the result if the procedure returns nothing that maps to another type.
            EDIDataSourceType ediImportType = EDIDataSourceType.na;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIJobSetDataSourceTypeByEntityJobID"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    command.AddOutParameter("@EDIDataSourceTypeID", SqlDbType.TinyInt, 4);
                    DBEncore.ExecuteNonQuery(command);
                    ediImportType = (EDIDataSourceType)Utility.GetSafeInt(command.GetParameterValue("@EDIDataSourceTypeID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get edi import data source type for JobID: " + ediEntityJobID, ex);
            }
            return ediImportType;
        }

        /// <summary>
        /// Gets the EDI job set that is currently being mapped for the specified company.
        /// </summary>
        /// <param name="companyId">The id of the company to get the active mapping job set for.</param>
        /// <param name="ediJobSet">The edi job set returned for the specified company.</param>
        public void GetEDIMappingJobSet(int companyId, out EDIJobSet ediJobSet)
        {
            ediJobSet = null;

            try
            {
                //params
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetEDIMappingJobSet"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The query is scoped by the companyId argument, which also fills the
                    // returned set's CompanyID.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        // Only the first row is read. ediJobSet stays null when the company has no
                        // mapping job set.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            ediJobSet = new EDIJobSet();
                            ediJobSet.Id = Utility.GetSafeInt(dr["EDIJobSetID"]);
                            ediJobSet.Username = Utility.GetSafeString(dr["Username"]);
                            ediJobSet.Status = GetEDIJobSetStatus(Utility.GetSafeInt(dr["EDIJobStatusID"]));
                            ediJobSet.DataSourceName = Utility.GetSafeString(dr["DataSourceName"]);
                            ediJobSet.EDIVersion = Utility.GetSafeString(dr["EDIVersion"]);
                            ediJobSet.MachineId = Utility.GetSafeString(dr["MachineId"]);
                            ediJobSet.UserNotified = Utility.GetSafeBoolean(dr["UserNotified"]);
                            ediJobSet.EDIEntityJobCount = Utility.GetSafeInt(dr["EDIEntityJobCount"]);
                            ediJobSet.DataSourceType = (EDIDataSourceType)Utility.GetSafeInt(dr["EDIDataSourceTypeID"]);
                            // CompanyID is filled from the argument, not from the row.
                            ediJobSet.CompanyID = companyId;
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi mapping job set, CompanyID: " + companyId, ex);
            }
        }

        /// <summary>
        /// Gets the patient entity mappings for the specified EDI job set.
        /// </summary>
        /// <param name="ediJobSetId">The edi job set to get the patient mappings for.</param>
        /// <param name="patientMappings">The patient mappings for the specified job set.</param>
        public void GetPatientMappings(int ediJobSetId, out List<EntityMapping> patientMappings)
        {
            EntityMapping currEntityMapping = null;
            // Created up front so that a job set with no mappings gives an empty list.
            patientMappings = new List<EntityMapping>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsMappingsByJobSet"))
                {
                    cmd.AddInParameter("@JobSetID", SqlDbType.Int, ediJobSetId);
                    // The mappings are scoped to this instance's CompanyID as well as the job set.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            currEntityMapping = new EntityMapping();
                            currEntityMapping.EntityId = Utility.GetSafeString(reader["EntityID"]);
                            currEntityMapping.EntityType = (EntityType)Utility.GetSafeInt(reader["MappedEntityTypeID"]);
                            currEntityMapping.EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"]);

                            patientMappings.Add(currEntityMapping);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get patient mappings, EDIJobSetID: " + ediJobSetId, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets the reminder entity mappings for the specified EDI patient.
        /// </summary>
        /// <param name="eaPatientGuid">The guid of the patient to get the reminder mappings for.</param>
        /// <param name="reminderMappings">The reminder mappings for the specified patient.</param>
        public void GetReminderMappings(Guid eaPatientGuid, out List<EntityMapping> reminderMappings)
        {
            EntityMapping currEntityMapping = null;
            // Created up front so that a patient with no reminder mappings gives an empty list.
            reminderMappings = new List<EntityMapping>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetReminderMappingsByPatient"))
                {
                    cmd.AddInParameter("@PatientGuid", SqlDbType.UniqueIdentifier, eaPatientGuid);
                    // The mappings are scoped to this instance's CompanyID.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            currEntityMapping = new EntityMapping();
                            currEntityMapping.EntityId = Utility.GetSafeString(reader["EntityID"]);
                            currEntityMapping.EntityType = (EntityType)Utility.GetSafeInt(reader["MappedEntityTypeID"]);
                            currEntityMapping.EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"]);

                            reminderMappings.Add(currEntityMapping);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get reminder mappings, eaPatientGUID: " + eaPatientGuid, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets the compliance interaction entity mappings for the specified EDI patient.
        /// </summary>
        /// <param name="eaPatientGuid">The guid of the patient to get the interaction mappings for.</param>
        /// <param name="interactionMappings">The interaction mappings for the specified patient.</param>
        public void GetInteractionMappings(Guid eaPatientGuid, out List<EntityMapping> interactionMappings)
        {
            EntityMapping currEntityMapping = null;
            // Created up front so that a patient with no interaction mappings gives an empty list.
            interactionMappings = new List<EntityMapping>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInteractionMappingsByPatient"))
                {
                    cmd.AddInParameter("@PatientGuid", SqlDbType.UniqueIdentifier, eaPatientGuid);
                    // The mappings are scoped to this instance's CompanyID.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            currEntityMapping = new EntityMapping();
                            currEntityMapping.EntityId = Utility.GetSafeString(reader["EntityID"]);
                            currEntityMapping.EntityType = (EntityType)Utility.GetSafeInt(reader["MappedEntityTypeID"]);
                            currEntityMapping.EAGuid = Utility.GetSafeGuid(reader["EncoreAnywhereGUID"]);

                            interactionMappings.Add(currEntityMapping);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get interaction mappings, eaPatientGUID: " + eaPatientGuid, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
        }

        #region Edi Compliance Import Methods
        /// <summary>
        /// Inserts  patient compliance data
        /// </summary>
        /// <param name="ediEntityJobID">The edi entity job id that the patient compliance data belongs to</param>
        /// <param name="complianceData">The file containg the compliance data</param>
        /// <param name="dataSourceType">The type of import, file based or queue based</param>
        /// <param name="compression">The compression type determines how to decompress the compliance data</param>
        public void InsertEDIComplianceImportJob(int ediEntityJobID, byte[] complianceData, EDIDataSourceType dataSourceType, Compression.CompressionTypes compression)
        {
            try
            {
                // The payload is inserted only after confirming that the entity job belongs to
                // this instance's CompanyID. Otherwise a DataAccessException is raised and nothing
                // is written.
                if(DoesEDIEntityJobExist(base.CompanyID, ediEntityJobID))
                {
                    EDIComplianceImportJobType importJobType = EDIComplianceImportJobType.na;
                    // Maps the data source type to the matching compliance import job type. Any
                    // type other than FileBased or QueueBased leaves importJobType as na, and the
                    // row is still inserted with that value.
                    switch (dataSourceType)
                    {
                        case EDIDataSourceType.FileBased:
                            importJobType = EDIComplianceImportJobType.FileBased;
                            break;
                        case EDIDataSourceType.QueueBased:
                            importJobType = EDIComplianceImportJobType.QueueBased;
                            break;

                        default:
                            break;
                    }

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertEDIComplianceImportJob"))
                    {
                        command.AddInParameter("@CompanyID", SqlDbType.Int, base.CompanyID);
                        command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                        command.AddInParameter("@ComplianceData", SqlDbType.Image, complianceData);
                        command.AddInParameter("@UserName", SqlDbType.NVarChar, base.Username);
                        command.AddInParameter("@EDIComplianceImportJobTypeID", SqlDbType.TinyInt, (int)importJobType);
                        // The compression type is stored with the data so that readers know how to
                        // decompress ComplianceData later.
                        command.AddInParameter("@CompressionType", SqlDbType.TinyInt, (int)compression);
                        DBEncore.ExecuteNonQuery(command);
                    }
                }
                else
                {
                    throw new Encore.Exception.DataAccessException("The edi entity job, EDIEntityJobID: " + ediEntityJobID 
                        + " does not exist for the company, CompanyID: " + base.CompanyID);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not insert patient compliance data, EDIEntityJobID: " + ediEntityJobID, ex);
            }
        }

        /// <summary>
        /// Returns the counf ot high priority jobs for the edi entity's job set
        /// </summary>
        /// <param name="ediEntityJobID">The entity job id is to get the count for</param>
        /// <returns>The count of high priority items</returns>
        public int GetEDIHighPriorityJobCountForJobSet(int ediEntityJobID)
        {
            int count = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIHighPriorityJobCountForJobSet"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    // The count is limited to this instance's CompanyID.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, base.CompanyID);
                    command.AddOutParameter("@JobCount", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    count = Utility.GetSafeInt(command.GetParameterValue("@JobCount"));

                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException(
                    "Count not get the high priority job count, EDIEntityJobID: " + ediEntityJobID, ex);
            }

            return count;
        }

        /// <summary>
        /// Gets the edi compliance import job information
        /// </summary>
        /// <param name="ediEntityJobID">The edi entity job id</param>
        /// <returns>The ediimportjob</returns>
        public EDIComplianceImportJob GetEDIComplianceImportJob(int ediEntityJobID)
        {
            EDIComplianceImportJob job = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIComplianceImportJob"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        // Only the first row is used. When no row is found the method returns
                        // null.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];
                            object tempComplianceData = dr["ComplianceData"];
                            // A NULL ComplianceData column becomes a null array rather than a
                            // failed cast from DBNull.
                            byte[] complianceData = tempComplianceData.GetType() == typeof(DBNull) ? null : (byte[])tempComplianceData;
                            job = new EDIComplianceImportJob
                                        {
                                            EDIEntityJobID = ediEntityJobID,
                                            EDIJobSetID = Utility.GetSafeInt(dr["EDIJobSetID"]),
                                            CompanyID = Utility.GetSafeInt(dr["CompanyID"]),
                                            EntityIdentifier = Utility.GetSafeString(dr["EntityIdentifier"]),
                                            ComplianceData = complianceData,
                                            UserName = Utility.GetSafeString(dr["UserName"]),
                                            AllInteractionDataSuccessful = Utility.GetSafeBoolean(dr["AllInteractionDataSuccessful"]),
                                            ImportJobType = (EDIComplianceImportJobType)Utility.GetSafeInt(dr["EDIComplianceImportJobTypeID"]),
                                            Compression = (Compression.CompressionTypes)Utility.GetSafeInt(dr["CompressionTypeID"])
                                        };
                        }
                    }
                }

            // The return sits inside the try block, so any failure while building the job is
            // wrapped in a DataAccessException.
            return job;
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get import job patient data, EDIEntityJobID: " + ediEntityJobID, ex);
            }
        }

        #endregion

        #region Edi Patient Creation Methods

        /// <summary>
        /// Inserts patient demographic data for a specified edi job set
        /// </summary>
        /// <param name="ediEntityJobSetID">The edi entity job set id that the patient demographic data belongs to</param>
        /// <param name="patientData">The file containing the patient demographic data</param>
        /// <param name="compression">The compression type determines how to decompress the patient data</param>
        public void InsertEDIPatientCreationJob(int ediEntityJobSetID, byte[] patientData, Compression.CompressionTypes compression)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertEDIPatientCreationJob"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, base.CompanyID);
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediEntityJobSetID);
                    command.AddInParameter("@PatientData", SqlDbType.Image, patientData);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, base.Username);
                    command.AddInParameter("@CompressionType", SqlDbType.TinyInt, (int)compression);
                    DBEncore.ExecuteNonQuery(command);
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not insert patient demographic data, EDIEntityJobSetID: " + ediEntityJobSetID, ex);
            }
        }

        #endregion

        #region Imported Patient Compliance Interaction Methods

        /// <summary>
        /// Inserts a Import Patient Compliance Interaction.
        /// </summary>
        /// <param name="companyID">The id of the Company</param>
        /// <param name="userName">The user name</param>
        /// <param name="entityID">The entity id</param>
        public void InsertImportComplianceInteractionStatus(int companyID, string userName, string entityID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertImportComplianceInteractionStatus"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@EntityID", SqlDbType.NVarChar, entityID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not insert the compliance interaction status, CompanyID: " + companyID +
                                                               ", UserName: " + userName + ", EntityID" + entityID, ex);
            }
        }

        /// <summary>
        /// Updates the Import Patient Compliance Interaction.
        /// </summary>
        /// <param name="companyID">The id of the Company</param>
        /// <param name="entityID">The entity id</param>
        public void UpdateImportComplianceInteractionStatus(int companyID, string entityID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateImportComplianceInteractionStatus"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@EntityID", SqlDbType.NVarChar, entityID);
                    // Always marks the interaction as complete. There is no path that sets it back
                    // to false.
                    command.AddInParameter("@ComplianceComplete", SqlDbType.Bit, true);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not update the compliance interaction status, CompanyID: " + companyID +
                                                               ", EntityID: " + entityID, ex);
            }
        }

        /// <summary>
        /// Determines whether or not there is a compliance interaction that has been completed.
        /// </summary>
        /// <param name="companyId">The company id</param>
        /// <param name="entityID">The entity ID</param>
        /// <returns>Returns true if a compliance interaction is complete.</returns>
        public bool IsImportComplianceInteractionComplete(int companyId, string entityID)
        {
            bool ComplianceComplete = false;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("IsImportComplianceInteractionComplete"))
                {
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    command.AddInParameter("@EntityId", SqlDbType.NVarChar, entityID);
                    command.AddOutParameter("@ComplianceCompleted", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(command);
                    ComplianceComplete = Utility.GetSafeBoolean(command.GetParameterValue("@ComplianceCompleted"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not check if import compliance interaction is complete, CompanyID: " + companyId +
                                                               ", EntityID: " + entityID, ex);
            }

            return ComplianceComplete;
        }

        #endregion

        /// <summary>
        /// Adds an EDI Patient Entity Job.
        /// </summary>
        /// <param name="companyId">The id of the company.</param>
        /// <param name="ediJobSetID">The edi job set that the edi entity job belongs to.</param>
        /// <param name="entityIdentifier">The EDI entity identifier off the patients data (i.e. facility establised ID)</param> 
        /// <param name="userName">The user account that is wanting to add the edi entity job.</param>
        /// <param name="patientContainer"> The patient container that have the demographic information for the edi entity job</param>  
        /// <returns>The newly added EDI Entity JOb id</returns>
        public int AddEDIPatientEntityJob(int companyId, int ediJobSetID, string entityIdentifier, string userName, Encore.EDI.DataContainers.Types.People.PatientDT patientContainer)
        {
            int ediEntityJobID = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertEDIEntityJob"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetID);
                    command.AddInParameter("@EDIEntityTypeID", SqlDbType.Int, 7);
                    command.AddInParameter("@EntityIdentifier", SqlDbType.NVarChar, entityIdentifier);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@FirstName", SqlDbType.NVarChar, patientContainer.FirstName);
                    command.AddInParameter("@MiddleName", SqlDbType.NVarChar, patientContainer.MiddleName);
                    command.AddInParameter("@LastName", SqlDbType.NVarChar, patientContainer.LastName);
                    command.AddInParameter("@PatientUUID", SqlDbType.NVarChar, patientContainer.FaclityPatientID);
                    command.AddOutParameter("@EDIEntityJobID", SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(command);
                    // The new entity job id comes from the output parameter.
                    ediEntityJobID = Utility.GetSafeInt(command.GetParameterValue("@EDIEntityJobID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not add EDI Entity Job, "
                              + "CompanyID:" + companyId
                              + ", EDIJobSetID: " + ediJobSetID
                              + ", EntityIdentifier: " + entityIdentifier
                              + ", UserName: " + userName
                              + ", FirstName: " + patientContainer.FirstName
                              + ", MiddleName: " + patientContainer.MiddleName
                              + ", LastName: " + patientContainer.LastName
                              + ", FacilityPatientID: " + patientContainer.FaclityPatientID,
                              ex);
            }

            return ediEntityJobID;
        }

        /// <summary>
        /// Gets the number of incomplete compliance interactions for an edi import patient via PatientGUID.
        /// </summary>
        /// <param name="companyID">The Company ID</param>
        /// <param name="patientGUID">The patient guid, should be the Encore Anywhere Guid.</param>
        /// <returns>The number of incomplete compliance interactions for the specified patient.</returns>
        public int GetIncompleteComplianceCountForEDIImportPatient(int companyID, Guid patientGUID)
        {
            int incompleteComplianceCount = 0;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetIncompleteComplianceCountForEDIImportPatient"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patientGUID);
                    command.AddOutParameter("@InCompleteComplianceCount", SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(command);
                    incompleteComplianceCount = Utility.GetSafeInt(command.GetParameterValue("@InCompleteComplianceCount"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get imcomplete compliance count for edi import patient, CompanyID: " + companyID + ", PatientGUID: " + patientGUID.ToString(), ex);
            }

            return incompleteComplianceCount;
        }

        /// <summary>
        /// Gets the number of patients that are missing compliances for a job set.
        /// </summary>
        /// <param name="companyID">The Company ID</param>
        /// <param name="jobSetID">The Job Set id value</param>
        /// <returns>The number of patients that have missing compliances for a given job set.</returns>
        public int GetPatientsPendingComplianceCountbyJobSet(int companyID, int jobSetID)
        {
            int patientCount = 0;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientsPendingComplianceCountbyJobSet"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, jobSetID);
                    command.AddOutParameter("@PatientsPendingComplianceCount", SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(command);
                    patientCount = Utility.GetSafeInt(command.GetParameterValue("@PatientsPendingComplianceCount"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get patients pending compliance count by JobSet: " + jobSetID + ", CompanyID: " + companyID, ex);
            }

            return patientCount;
        }

        /// <summary>
        /// Gets a list of job sets that need marked completed
        /// </summary>
        /// <returns>The list of job sets that need marked as complete</returns>
        public List<int> GetJobSetsThatNeedMarkedAsCompleted()
        {
            List<int> jobSetIDs = new List<int>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetJobSetsThatNeedMarkedAsCompleted"))
                {
                    // The procedure takes no parameters and returns one EDIJobSetID per row.
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            jobSetIDs.Add(Utility.GetSafeInt(reader["EDIJobSetID"]));
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get job sets that need marked as completed", ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }
            return jobSetIDs;
        }

        /// <summary>
        /// Gets the EDIJobSet patient demographics transfer count
        /// </summary>
        /// <param name="ediJobSetID">The id of the edi job set to get the transfer count</param>
        /// <param name="processedDemoCount"> The count of demo's crossed over to the clients machine</param>
        public void GetEDIJobSetPatientDemographicsTransferCount(int ediJobSetID, out int processedDemoCount)
        {
            processedDemoCount = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIJobSetPatientDemographicsTransferCount"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetID);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        // The count stays 0 when the procedure returns no row.
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];
                            processedDemoCount = Utility.GetSafeInt(dr["ProcessedDemoCount"]);
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get job patient demographics transfer count for EDIJobSetID" + ediJobSetID, ex);
            }   
        }

        /// <summary>
        /// Deletes an edi compliance import job
        /// </summary>
        /// <param name="ediEntityJobID"> The edi entity job id that will be deleted for a company</param>
        /// <param name="userName"> The user name that the deletion occured under </param>
        /// <exception cref="DataAccessException">DataAccessException containing additional info if an error occurred.</exception>
        public void DeleteEDIComplianceImportJob(int ediEntityJobID, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteEDIComplianceImportJob"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not delete compliance import job, EDI Entity Job ID: " + ediEntityJobID + ", UserName: " + userName, ex);
            }
        }

        /// <summary>
        /// Deletes an edi compliance interaction stub based on the interactionID
        /// </summary>
        /// <param name="interactionID">The interaction ID for which the compliance interaction will be deleted </param>
        /// <param name="userName">The username Wwho preformed the delete</param>
        /// <param name="companyId">The company ID of the company the interaction pertains to</param>
        public void DeleteEDIComplianceInteractionStub(int interactionID, string userName, int companyId)
        {

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteEDIComplianceInteractionStub"))
                {
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not mark the compliance interaction stub as deleted , Interaction ID: " + interactionID + ", UserName: " + userName, ex);
            }
        }

        /// <summary>
        /// Sets the edi entity job interaction data success flag
        /// </summary>
        /// <param name="ediEntityJobID"> The edi entity job id check for </param>
        /// <param name="success"> True or false of whether the interaction has been successfully imported </param>
        public void SetEDIEntityJobInteractionDataSuccess(int ediEntityJobID, bool success)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SetEDIEntityJobInteractionDataSuccess"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    command.AddInParameter("@Success", SqlDbType.Bit, success);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not set the EDI entity job interaction data as success, EDI Entity Job ID: " + ediEntityJobID + ", Success: " + success, ex);
            }
        }

        /// <summary>
        /// Updates the edi job set user notified flag.
        /// </summary>
        /// <param name="ediJobSetID">the edi job set ID</param>
        /// <param name="userNotified">The user notified flag.</param>
        /// <param name="userName">The username of the person who is updating the job set</param>
        public void UpdateEDIJobSetUserNotifiedFlag(int ediJobSetID, bool userNotified, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateEDIJobSetUserNotifiedFlag"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetID);
                    command.AddInParameter("@UserNotified", SqlDbType.Bit, userNotified);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not update the user notified flag, EDIJobSetID: " + ediJobSetID + ", UserNotified: " + userNotified.ToString() + ", UserName: " + userName, ex);
            }
        }

        /// <summary>
        /// Clears the specified edi entity job, which means that everything that was inserted into the database by a 
        /// successful import will be removed and the anon user status will be cleared off the patient
        /// </summary>
        /// <param name="ediEntityJobID">The id of the edi entity job</param>
        public void ClearEDIEntityJob(int ediEntityJobID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("ClearEDIEntityJob"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, Username);
                    // Additional validation of the tenant.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not clear edi entity job, EDIEntityJobID: " + ediEntityJobID, ex);
            }
        }

        /// <summary>
        /// Clears the specified list of edi entity jobs by ids, which means that everything that was inserted into the database by a 
        /// successful import will be removed and the anon user status will be cleared off the patient for each job id set.
        /// </summary>
        /// <param name="ediEntityJobdIds">The list of edi entity jobIds to clear</param>
        public void ClearEDIEntityJobs(List<int> ediEntityJobdIds)
        {
            string xmlDoc = String.Empty;
            // The ids are serialized into one XML document so that all jobs are cleared in a
            // single call. The same string is reused in the error message.
            Utility.GetXMLString("EDIEntityJobID", ediEntityJobdIds, ref xmlDoc);

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("ClearEDIEntityJobs"))
                {
                    command.AddInParameter("@XMLData", SqlDbType.Xml, xmlDoc);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, Username);
                    // Additional validation of the tenant.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not clear edi entity jobs, EDIEntityJobIDs: " + xmlDoc, ex);
            }
        }

        /// <summary>
        /// Determines whether or not an edi entity job already exists
        /// </summary>
        /// <param name="companyId">The id of the company that we are checking for</param>
        /// <param name="ediEntityJobID"> The edi entity job id that we are checking for </param>
        public bool DoesEDIEntityJobExist(int companyId, int ediEntityJobID)
        {
            bool exists = false;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DoesEDIEntityJobExist"))
                {
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    command.AddOutParameter("@Exists", SqlDbType.Bit, 4);
                    DBEncore.ExecuteNonQuery(command);
                    exists = Utility.GetSafeBoolean(command.GetParameterValue("@Exists"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not check if edi entity job exists, CompanyID: " + companyId 
                    + ", EDIEntityJobID: " + ediEntityJobID, ex);
            }

            return exists;
        }

        /// <summary>
        /// Determines whether or not an edi entity job already exists
        /// </summary>
        /// <param name="companyId">The id of the company that we are checking for</param>
        /// <param name="ediJobSetID">The edi job set id that the job belongs in</param>
        /// <param name="entityID">The entity identifier of the job</param>
        /// <returns>Whether or not the entity job exists</returns>
        public bool DoesEDIEntityJobExistByEntityID(int companyId, int ediJobSetID, string entityID)
        {
            bool exists = false;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DoesEDIEntityJobExistByEntityID"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetID);
                    command.AddInParameter("@EntityID", SqlDbType.NVarChar, entityID);
                    command.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    command.AddOutParameter("@Exists", SqlDbType.Bit, 4);
                    DBEncore.ExecuteNonQuery(command);
                    exists = Utility.GetSafeBoolean(command.GetParameterValue("@Exists"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not check if edi entity job exists, CompanyID: " + companyId 
                    + ", ediJobSetID: " + ediJobSetID + ", EntityID: " + entityID, ex);
            }

            return exists;
        }

        /// <summary>
        /// Updates the edi entity job count
        /// </summary>
        /// <param name="ediJobSetID">The edi job set id that needs to be updated</param>
        /// <param name="ediEntityJobCount">The edi entity job count number</param>
        /// <param name="userName">The username who triggered the update</param>
        /// <param name="companyId"></param>
        public void UpdateEDIJobSetEDIEntityJobCount(int ediJobSetID, int ediEntityJobCount, string userName, int companyId)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateEDIJobSetEDIEntityJobCount"))
                {
                    command.AddInParameter("@EDIJobSetID", SqlDbType.Int, ediJobSetID);
                    command.AddInParameter("@EDIEntityJobCount", SqlDbType.Int, ediEntityJobCount);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not update the edi entity job count, EDIJobSetID: " + ediJobSetID + ", EDIEntityJobCount: " + ediEntityJobCount + ", UserName: " + userName, ex);
            }
        }

        #region Helper Region

        /// <summary>
        /// Gets the EDI job status
        /// </summary>
        /// <param name="jobStatus">Byte value that we are wanting to convert into an EDIJobStatus value</param>
        /// <returns>A EDI job status based off the 8-bit value stored in the database</returns>
        private static EDIJobStatus GetEDIJobStatus(int jobStatus)
        {
            // Turns a stored job status code into EDIJobStatus. It must stay the exact inverse of
            // GetEDIJobStatusDBID; for example, 11 maps to ImportCompleteWarnings and back. A code
            // outside 1 to 11 gives default(EDIJobStatus) and does not throw.
            EDIJobStatus status = default(EDIJobStatus);
            switch (jobStatus)
            {
                case 1:
                    status = EDIJobStatus.NotImported;
                    break;
                case 2:
                    status = EDIJobStatus.Importing;
                    break;
                case 3:
                    status = EDIJobStatus.PendingCompliance;
                    break;
                case 4:
                    status = EDIJobStatus.ReceivedCompliance;
                    break;
                case 5:
                    status = EDIJobStatus.InstructionsDownloaded;
                    break;
                case 6:
                    status = EDIJobStatus.ImportError;
                    break;
                case 7:
                    status = EDIJobStatus.ImportComplete;
                    break;
                case 8:
                    status = EDIJobStatus.ImportAborted;
                    break;
                case 9:
                    status = EDIJobStatus.ManuallyCleared;
                    break;
                case 10:
                    status = EDIJobStatus.ManuallyCleanedUp;
                    break;
                case 11:
                    status = EDIJobStatus.ImportCompleteWarnings;
                    break;
                default:
                    status = default(EDIJobStatus);
                    break;

            }

            return status;
        }

        /// <summary>
        /// Gets the EDI job set status
        /// </summary>
        /// <param name="jobStatus">Byte value that we are wanting to convert into an EDIJobStatus value</param>
        /// <returns>A EDI job set status based off the 8-bit value stored in the database</returns>
        public static EDIJobSetStatus GetEDIJobSetStatus(int jobStatus)
        {
            // Job set codes are not the same numbering as job codes. Code 3 is taken by
            // Importing_NOT_USED_BYJAVA, so the later set statuses sit one higher than their job
            // counterparts. For example, PendingCompliance is 4 for a set but 3 for a job. This
            // switch must stay in step with GetEDIJobSetStatusDBID.
            EDIJobSetStatus status = default(EDIJobSetStatus);
            switch (jobStatus)
            {
                case 1:
                    status = EDIJobSetStatus.NotImported;
                    break;
                case 2:
                    status = EDIJobSetStatus.Importing;
                    break;
                case 3:
                    status = EDIJobSetStatus.Importing_NOT_USED_BYJAVA;
                    break;
                case 4:
                    status = EDIJobSetStatus.PendingCompliance;
                    break;
                case 5:
                    status = EDIJobSetStatus.ReceivedCompliance;
                    break;
                case 6:
                    status = EDIJobSetStatus.InstructionsDownloaded;
                    break;
                case 7:
                    status = EDIJobSetStatus.Error;
                    break;
                case 8:
                    status = EDIJobSetStatus.ImportComplete;
                    break;
                case 9:
                    status = EDIJobSetStatus.ImportAborted;
                    break;
                case 10:
                    status = EDIJobSetStatus.ImportCompleteWarnings;
                    break;
                default:
                    status = default(EDIJobSetStatus);
                    break;

            }

            return status;
        }

        /// <summary>
        /// Gets the EDI job status DB ID
        /// </summary>
        /// <param name="jobstatus">The edi job status that we are wanting to convert into and 8-Bit value</param>
        /// <returns>An 8-bit value to store in the database</returns>
        public static byte GetEDIJobStatusDBID(EDIJobStatus jobstatus)
        {
            // Turns EDIJobStatus into the stored code, the inverse of GetEDIJobStatus. A status
            // not listed here becomes 0, and 0 has no case in GetEDIJobStatus, so it reads back as
            // default(EDIJobStatus).
            byte tempJobStatus = 0;
            switch (jobstatus)
            {
                case EDIJobStatus.NotImported:
                    tempJobStatus = 1;
                    break;
                case EDIJobStatus.Importing:
                    tempJobStatus = 2;
                    break;
                case EDIJobStatus.PendingCompliance:
                    tempJobStatus = 3;
                    break;
                case EDIJobStatus.ReceivedCompliance:
                    tempJobStatus = 4;
                    break;
                case EDIJobStatus.InstructionsDownloaded:
                    tempJobStatus = 5;
                    break;
                case EDIJobStatus.ImportError:
                    tempJobStatus = 6;
                    break;
                case EDIJobStatus.ImportComplete:
                    tempJobStatus = 7;
                    break;
                case EDIJobStatus.ImportAborted:
                    tempJobStatus = 8;
                    break;
                case EDIJobStatus.ManuallyCleared:
                    tempJobStatus = 9;
                    break;
                case EDIJobStatus.ManuallyCleanedUp:
                    tempJobStatus = 10;
                    break;
                case EDIJobStatus.ImportCompleteWarnings:
                    tempJobStatus = 11;
                    break;
                default:
                    tempJobStatus = 0;
                    break;
            }

            return tempJobStatus;
        }

        /// <summary>
        /// Gets the EDI job set status DB ID
        /// </summary>
        /// <param name="jobstatus">The edi job set status that we are wanting to convert into an 8-bit value</param>
        /// <returns>An 8-bit value to store in the database</returns>
        private static int GetEDIJobSetStatusDBID(EDIJobSetStatus jobstatus)
        {
            // Turns EDIJobSetStatus into the stored code, the inverse of GetEDIJobSetStatus.
            // Unlisted statuses become 0, which reads back as default(EDIJobSetStatus).
            int tempJobStatus = 0;
            switch (jobstatus)
            {
                case EDIJobSetStatus.NotImported:
                    tempJobStatus = 1;
                    break;
                case EDIJobSetStatus.Importing:
                    tempJobStatus = 2;
                    break;
                case EDIJobSetStatus.Importing_NOT_USED_BYJAVA:
                    tempJobStatus = 3;
                    break;
                case EDIJobSetStatus.PendingCompliance:
                    tempJobStatus = 4;
                    break;
                case EDIJobSetStatus.ReceivedCompliance:
                    tempJobStatus = 5;
                    break;
                case EDIJobSetStatus.InstructionsDownloaded:
                    tempJobStatus = 6;
                    break;
                case EDIJobSetStatus.Error:
                    tempJobStatus = 7;
                    break;
                case EDIJobSetStatus.ImportComplete:
                    tempJobStatus = 8;
                    break;
                case EDIJobSetStatus.ImportAborted:
                    tempJobStatus = 9;
                    break;
                case EDIJobSetStatus.ImportCompleteWarnings:
                    tempJobStatus = 10;
                    break;
                default:
                    tempJobStatus = 0;
                    break;
            }

            return tempJobStatus;
        }

        #endregion

        /// <summary>
        /// This method retrieves a list of edi entity jobs that havent been updated within the amount of time passed in.
        /// </summary>
        /// <param name="stalledTime">How long has to have passed before the import job is considered stalled</param>
        /// <returns>A list of import jobs that have been stalled</returns>
        public IList<int> GetStalledEDIEntityJobs(TimeSpan stalledTime)
        {
            IList<int> stalledEDIJobIDs = new List<int>(); ;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetStalledEDIEntityJobs"))
                {
                    // TotalMinutes is truncated by the int cast, so partial minutes are dropped.
                    // For example, 90 seconds is sent as 1 and 30 seconds as 0.
                    command.AddInParameter("@StalledMinutes", SqlDbType.Int, (int)stalledTime.TotalMinutes);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            int jobID = Utility.GetSafeInt(reader["ImportJobID"]);

                            // Rows whose id is zero or negative are skipped, so only positive job
                            // ids are returned.
                            if (jobID > 0)
                            {
                               stalledEDIJobIDs.Add(jobID);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get list of stalled EDI Entity jobs, StalledTime: " + stalledTime, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return stalledEDIJobIDs;
        }

        /// <summary>
        /// This method retrieves a list of edi entity jobs that havent been updated within the amount of time passed in.
        /// </summary>
        /// <param name="stalledTime">How long has to have passed before the import job is considered stalled</param>
        /// <param name="ediEntityJobStatus">Status of the job to check for</param>
        /// <returns>A list of jobs that have been stalled</returns>
        public IList<int> GetStalledEDIEntityJobs(TimeSpan stalledTime, EDIJobStatus ediEntityJobStatus)
        {
            IList<int> stalledEDIJobIDs = new List<int>(); ;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetStalledEDIEntityJobs"))
                {
                    // The cast truncates to whole minutes, the same as the one-argument overload.
                    // For example, 2.9 minutes becomes 2.
                    command.AddInParameter("@StalledMinutes", SqlDbType.Int, (int)stalledTime.TotalMinutes);
                    command.AddInParameter("@EDIEntityJobStatus", SqlDbType.TinyInt, GetEDIJobStatusDBID(ediEntityJobStatus));
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            int jobID = Utility.GetSafeInt(reader["ImportJobID"]);

                            // Only positive job ids are added to the result.
                            if (jobID > 0)
                            {
                                stalledEDIJobIDs.Add(jobID);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get list of stalled EDI Entity jobs, StalledTime: " + stalledTime, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return stalledEDIJobIDs;
        }

        /// <summary>
        /// Returns the list of edi jobs that are stored in the pending compliance import table
        /// </summary>
        /// <param name="count">The amount of jobs that we want to attempt to fetch.</param>
        /// <param name="getHighPriority">Flag to determine if we want high priority or normal priority jobs</param>
        /// <returns>The requested amount of edi jobs</returns>
        public IList<int> GetEDIComplianceImportJobs(int count, bool getHighPriority)
        {
            IList<int> jobIDs = new List<int>();

            try
            {
                // Chooses which priority queue to fetch from. Both procedures take @JobCount as
                // the maximum number of ids to return.
                string procName = getHighPriority ? "GetEDIHighPriorityComplianceImportJobs" : "GetEDINormalPriorityComplianceImportJobs";

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(procName))
                {
                    // count is an upper bound, so fewer ids may come back.
                    command.AddInParameter("@JobCount", SqlDbType.Int, count);
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            int id = Utility.GetSafeInt(reader["JobID"]);
                            jobIDs.Add(id);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get next import job, Count: " + count + ", HighPriority: " + getHighPriority, ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return jobIDs;
        }

        /// <summary>
        /// Recovers stalled edi patient creation jobs
        /// </summary>
        /// <param name="stallTime">How long the job has to be running for before we consider it stalled</param>
        /// <returns>The count of how many create patient creation jobs have been recovered</returns>
        public int RecoverStalledEDIPatientCreationJobs(TimeSpan stallTime)
        {
            int recoveredJobs = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("RecoverStalledEDIPatientCreationJobs"))
                {
                    // The stall time is sent in whole minutes after truncation. For example, 59
                    // seconds becomes 0.
                    cmd.AddInParameter("@StalledMinutes", SqlDbType.Int, (int)stallTime.TotalMinutes);
                    cmd.AddOutParameter("@RowsAffected", SqlDbType.Int, 4);
                    
                    DBEncore.ExecuteNonQuery(cmd);

                    // The count of recovered jobs is whatever the procedure reports in
                    // @RowsAffected.
                    recoveredJobs = Utility.GetSafeInt(cmd.GetParameterValue("@RowsAffected"));
                }
            }
            catch(System.Exception ex)
            {
                throw new DataAccessException("Could not recover EDI Patient Cration Jobs.", ex);
            }

            return recoveredJobs;
        }

        /// <summary>
        /// Gets the edi patient creation jobs
        /// </summary>
        /// <param name="requestedAmount">How many jobs are being requested</param>
        /// <returns>Returns a list of patient creation jobs that have been fetched</returns>
        public IList<EDIPatientCreationJob> GetEDIPatientCreationJobs(int requestedAmount)
        {
            IList<EDIPatientCreationJob> ediPatientCreationJobs = new List<EDIPatientCreationJob>();
            EDIPatientCreationJob jobObj = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetEDIPatientCreationJobs"))
                {
                    // requestedAmount is an upper bound on the number of jobs returned.
                    cmd.AddInParameter("@JobCount", SqlDbType.Int, requestedAmount);

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            object tempPatientData = reader["PatientData"];
                            // A NULL PatientData column becomes a null array, so jobs without data
                            // are still returned.
                            byte[] patientData = tempPatientData.GetType() == typeof(DBNull) ? null : (byte[])tempPatientData;
                            jobObj = new EDIPatientCreationJob()
                            {
                                EDIPatientCreationJobID =
                                    Utility.GetSafeInt(reader["EDIPatientCreationJobID"]),
                                EDIJobSetID = Utility.GetSafeInt(reader["EDIJobSetID"]),
                                CompanyID = Utility.GetSafeInt(reader["CompanyID"]),
                                PatientData = patientData,
                                UserName = Utility.GetSafeString(reader["UserName"]),
                                Compression = (Compression.CompressionTypes)Utility.GetSafeInt(reader["CompressionTypeID"])
                            };

                            ediPatientCreationJobs.Add(jobObj);
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                throw new DataAccessException("Could not get patient demographic data", ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return ediPatientCreationJobs;
        }

        /// <summary>
        /// Deletes an  edi patient creation job
        /// </summary>
        /// <param name="ediPatientCreationJobID">The edi patient creation job id that will be deleted</param>
        /// <param name="userName"> The user name that preformed the delete </param>
        public void DeleteEDIPatientCreationJob(int ediPatientCreationJobID, string userName)
        {

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteEDIPatientCreationJob"))
                {
                    command.AddInParameter("@EDIPatientCreationJobID", SqlDbType.Int, ediPatientCreationJobID);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not delete patient creation job, ediPatientCreationJobID: " + ediPatientCreationJobID + ", UserName: " + userName, ex);
            }
        }

        /// <summary>
        /// This procedure reveals the pass/fall status o the interation text after edi import of a patient is complete
        /// </summary>
        /// <param name="companyID">the company ID the patient which interaction text status is requested is a part of </param>
        /// <param name="ediEntityJobID">the interation text status is requested for whhich edi entity job id  </param>
        /// <returns>the status as to whether the import for this interaction succeeded completely or not and also whether if failed the user imported the data anyway</returns>

        public bool GetEDIInteractionStatus(int companyID, int ediEntityJobID)
        {
            // This value is replaced by the output parameter once the call succeeds, and a failure
            // throws.
            bool allInteractionDataSuccessful = true;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEDIInteractionStatus"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@EDIEntityJobID", SqlDbType.Int, ediEntityJobID);
                    command.AddOutParameter("@AllInteractionDataSuccessful", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(command);
                    allInteractionDataSuccessful = Utility.GetSafeBoolean(command.GetParameterValue("@AllInteractionDataSuccessful"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get edi interaction status for, CompanyID: " + companyID + ", EDIEntityJobID: " + ediEntityJobID, ex);
            }

            return allInteractionDataSuccessful;
        }
        #endregion
    }
}
#endregion
