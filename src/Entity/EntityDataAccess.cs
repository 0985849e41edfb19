/*
 * Reads company-scoped lists of patients, offices, sleep labs, clinicians, clinical assistants,
 * users, physicians, equipment and insurance providers through stored procedures, and appends one
 * mapped list item per result row to a list the caller supplies. Every read method follows the
 * same path: create a command through DBEncore, add the current Username and the company id
 * (sometimes also an XML list of office guids or a role id), read all rows, map each row's columns
 * onto a new item, and add it to the caller's list. Any exception is wrapped in a
 * DataAccessException, and DBEncore.Disconnect runs in a finally block whether the read succeeds
 * or fails. The caller's list is never cleared, so items added before a failure stay in it. Two
 * static helpers at the end turn a string-keyed dictionary into a key/value DataTable and attach
 * it to a command as a table-valued parameter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlTypes;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Encore.Logger;
using Encore.Exception;
using Encore.Utilities;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DAL.Interface.Entity;
using Encore.SqlServer.Contract;
using Encore.EDI.DataContainers;

namespace Encore.DAL.SQLServer.Entity
{
    /// <summary>
    /// Implements IEntityDataAccess on top of DALBase and declares no fields of its own. The state
    /// it uses is DBEncore for commands and connections and Username for the caller's identity.
    /// Methods come in overload pairs, where the newer item types usually also carry
    /// SerializationVersion and an external id, so a change to one mapping often needs repeating in
    /// its twin.
    /// </summary>
    public class EntityDataAccess : DALBase, IEntityDataAccess
    {

        #region IEntityDataAccess Members

        #region Patient

        /// <summary>
        /// Get the list of patients
        /// </summary>
        /// <param name="patientList"></param>
        public void GetPatientList(int companyId, List<Guid> officeGuids, List<EDI.DataContainers.Types.People.PatientListItem> patientList, EncoreListItemSerializationVersion serializationVersion)
        {
            // The try, catch and finally shape is shared by every read method here: the using
            // blocks dispose the reader and then the command, then the finally block disconnects,
            // so Disconnect always runs after both are released.
            try
            {
                // Starts empty because GetXMLString fills it through its ref argument with an XML
                // document built from the office guids under the element name "Office". The whole
                // filter then reaches the procedure as one value instead of one parameter per
                // office.
                string xmlData = string.Empty;

                // Create a XML doc with a all the office guids
                Utility.GetXMLString("Office", officeGuids, ref xmlData);

                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientEntityList"))
                {
                    // Username is sent on every call here, so the procedure can scope rows to the
                    // calling user as well as to the company.
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    // Sent as an Xml-typed parameter, so the stored procedure receives the
                    // complete office filter in a single argument and can shred it into rows
                    // itself.
                    cmd.AddInParameter("@XMLData", SqlDbType.Xml, xmlData);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        // Each Read advances one row, and each row becomes exactly one
                        // PatientListItem. An empty result set leaves the caller's list unchanged,
                        // and no exception is raised for it.
                        while (reader.Read())
                        {
                            var patient = new EDI.DataContainers.Types.People.PatientListItem();

                            // The caller's serialization version is stamped onto every item, so
                            // all items from one call serialize the same way.
                            patient.SerializationVersion = serializationVersion;
                            // Unlike OfficeGuid below, which is read through GetSafeGuid, this
                            // value is parsed by the Guid constructor. A string that is not in a
                            // GUID format throws a FormatException here, and the catch block turns
                            // it into a DataAccessException that ends the whole read partway
                            // through.
                            patient.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            // The facility-side patient identifier comes from the PatientUUID
                            // column and is kept as a string rather than parsed into a Guid.
                            patient.FacilityPatientId = Utility.GetSafeString(reader["PatientUUID"]);
                            patient.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            patient.LastName = Utility.GetSafeString(reader["LastName"]);
                            patient.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            patient.OfficeGuid = Utility.GetSafeGuid(reader["OfficeGuid"]);
                            // The Deleted flag comes from the row, so deleted patients are
                            // returned with Deleted set instead of being filtered out here.
                            patient.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);

                            // Appending rather than replacing means a caller reusing a list across
                            // calls gets the combined results, including any duplicates.
                            patientList.Add(patient);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                // Every failure, including parse errors in the mapping above and failures from the
                // reader, surfaces as a DataAccessException with the original exception kept as
                // its inner exception.
                throw new Exception.DataAccessException("Could not get list of patients", ex);
            }
            finally
            {
                // Runs on both success and failure, after the using blocks have already disposed
                // the reader and the command.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Get the list of patients
        /// </summary>
        /// <param name="patientList"></param>
        public void GetPatientList(int companyId, List<EDI.DataContainers.Types.People.PatientListItem> patientList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Unfiltered overload: it calls GetPatientEntityListByCompany with only the user and
            // the company, with no office XML. The row mapping below is identical to the filtered
            // overload above.
            try
            {

                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientEntityListByCompany"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var patient = new EDI.DataContainers.Types.People.PatientListItem();

                            patient.SerializationVersion = serializationVersion;
                            // As in the filtered overload, the Guid constructor throws on a
                            // non-GUID string, and that aborts the read through the catch block.
                            patient.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            patient.FacilityPatientId = Utility.GetSafeString(reader["PatientUUID"]);
                            patient.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            patient.LastName = Utility.GetSafeString(reader["LastName"]);
                            patient.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            patient.OfficeGuid = Utility.GetSafeGuid(reader["OfficeGuid"]);
                            patient.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);

                            // Rows are added in the order the procedure returns them, and no
                            // sorting happens here.
                            patientList.Add(patient);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                // Uses the same message as the filtered overload, so the inner exception is the
                // only way to tell which procedure failed.
                throw new Exception.DataAccessException("Could not get list of patients", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        #endregion

        #region Office
        /// <summary>
        /// Get list of Office objects
        /// </summary>
        /// <param name="officeList"></param>
        public void GetOfficeList(int companyId, List<EDI.DataContainers.Types.BusinessUnits.OfficeListItem> officeList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Office rows carry their guid, name, type id, deleted flag and external id. There is
            // no office filter here; only the company and the user scope the read.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var office = new EDI.DataContainers.Types.BusinessUnits.OfficeListItem();

                            office.SerializationVersion = serializationVersion;
                            // The office guid is parsed with the Guid constructor, so a malformed
                            // value aborts the read instead of yielding an empty guid.
                            office.EAGuid = new Guid(Utility.GetSafeString(reader["OfficeGUID"]));
                            office.Name = Utility.GetSafeString(reader["OfficeName"]);
                            // The office type is returned as a raw integer read through
                            // GetSafeInt, not mapped onto an enum here.
                            office.TypeId = Utility.GetSafeInt(reader["OfficeTypeID"]);
                            office.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            // ExternalID is copied as a string, so callers can match offices
                            // against an outside system's ids.
                            office.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            officeList.Add(office);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of offices", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region SleepLab
        /// <summary>
        /// Get list of sleep lab objects
        /// </summary>
        /// <param name="sleepLabList"></param>
        public void GetSleepLabList(int companyId, List<EDI.DataContainers.Types.BusinessUnits.SleepLabListItem> sleepLabList)
        {
            // Both sleep-lab overloads call GetSleepLabEntityList with the same two parameters and
            // differ only in the item type they fill and in which columns they copy.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSleepLabEntityList"))
                {
                    // The parameter is spelled @CompanyID here but @CompanyId elsewhere. The two
                    // sleep-lab overloads must keep the spelling the GetSleepLabEntityList
                    // procedure declares.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var sleepLab = new EDI.DataContainers.Types.BusinessUnits.SleepLabListItem();

                            // The sleep lab's identity and name are read from the OfficeGuid and
                            // OfficeName columns, so these rows share the office column names
                            // rather than having columns of their own.
                            sleepLab.EAGuid = new Guid(Utility.GetSafeString(reader["OfficeGuid"]));
                            sleepLab.Name = Utility.GetSafeString(reader["OfficeName"]);
                            // No Deleted column is read for sleep labs, so every sleep lab
                            // returned is reported as not deleted.
                            sleepLab.Deleted = false;

                            sleepLabList.Add(sleepLab);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of sleep labs", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Get list of sleep lab objects
        /// </summary>
        /// <param name="sleepLabList"></param>
        public void GetSleepLabList(int companyId, List<EDI.DataContainers.Types.BusinessUnits.SleepLabListItem2> sleepLabList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Fills SleepLabListItem2, which adds the serialization version and an external id to
            // the same guid, name and fixed Deleted value as the overload above.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSleepLabEntityList"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var sleepLab = new EDI.DataContainers.Types.BusinessUnits.SleepLabListItem2();
                            sleepLab.SerializationVersion = serializationVersion;
                            // Parsed with the Guid constructor, as in the older overload, so a
                            // malformed OfficeGuid value aborts the whole list.
                            sleepLab.EAGuid = new Guid(Utility.GetSafeString(reader["OfficeGuid"]));
                            sleepLab.Name = Utility.GetSafeString(reader["OfficeName"]);
                            // Fixed at false here too, because the procedure's rows are not
                            // checked for a deleted flag.
                            sleepLab.Deleted = false;
                            sleepLab.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            sleepLabList.Add(sleepLab);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of sleep labs", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        #endregion

        #region Clinician
        /// <summary>
        /// Get the list of clinician
        /// </summary>
        /// <param name="clinicianList"></param>
        public void GetClinicianList(int companyId, List<Guid> officeGuids, List<EDI.DataContainers.Types.People.ClinicianListItem> clinicianList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Office-filtered clinician read: it builds the same "Office" XML filter as the
            // patient read and calls GetClinicianEntityList, not the user procedure used by the
            // overload below.
            try
            {
                // Filled by GetXMLString through ref, as in GetPatientList, before being bound as
                // the @XMLData parameter.
                string xmlData = string.Empty;

                // Create a XML doc with a all the office guids
                Utility.GetXMLString("Office", officeGuids, ref xmlData);

                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetClinicianEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    // The Xml parameter carries every requested office guid in one value, so the
                    // result covers clinicians of those offices only.
                    cmd.AddInParameter("@XMLData", SqlDbType.Xml, xmlData);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var clinician = new EDI.DataContainers.Types.People.ClinicianListItem();

                            clinician.SerializationVersion = serializationVersion;
                            // A clinician's identity comes from PersonGUID and is parsed strictly
                            // with the Guid constructor, while the office link uses GetSafeGuid.
                            clinician.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            clinician.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            clinician.LastName = Utility.GetSafeString(reader["LastName"]);
                            clinician.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            clinician.OfficeGuid = Utility.GetSafeGuid(reader["OfficeGuid"]);
                            // Title and ExternalID are copied as strings, so an empty or missing
                            // value depends only on what GetSafeString returns for the column.
                            clinician.Title = Utility.GetSafeString(reader["Title"]);
                            clinician.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            clinician.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            clinicianList.Add(clinician);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of clinicians", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Get the list of clinician
        /// </summary>
        /// <param name="clinicianList"></param>
        public void GetClinicianList(int companyId, List<EDI.DataContainers.Types.People.ClinicianListItem> clinicianList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Unfiltered clinician read: it uses the shared GetUserEntityList procedure, with a
            // role id selecting clinicians, instead of GetClinicianEntityList. The rows must
            // therefore expose the same column names as the clinician procedure for this mapping
            // to work.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetUserEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    // EncoreRoleType.Clinician is converted by DAToEncoreUserRoleMappingUtility
                    // into the database's role value and sent as a SmallInt. Changing that mapping
                    // changes which users this overload returns.
                    cmd.AddInParameter("@RoleID", SqlDbType.SmallInt, DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles(EncoreRoleType.Clinician));

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var clinician = new EDI.DataContainers.Types.People.ClinicianListItem();

                            clinician.SerializationVersion = serializationVersion;
                            // A non-GUID PersonGUID throws in the Guid constructor and ends the
                            // read through the catch block, leaving the items added so far in the
                            // caller's list.
                            clinician.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            clinician.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            clinician.LastName = Utility.GetSafeString(reader["LastName"]);
                            clinician.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            clinician.OfficeGuid = Utility.GetSafeGuid(reader["OfficeGuid"]);
                            clinician.Title = Utility.GetSafeString(reader["Title"]);
                            clinician.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            clinician.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            // The item type is the same ClinicianListItem as in the filtered
                            // overload, so callers cannot tell from the items which overload
                            // filled them.
                            clinicianList.Add(clinician);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of clinicians", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        #endregion

        #region ClinicalAssistant
        /// <summary>
        /// Get the list of clinical assistants
        /// </summary>
        /// <param name="clinicalAssistantList"></param>
        public void GetClinicalAssistantList(int companyId, List<EDI.DataContainers.Types.People.ClinicalAssistantListItem> clinicalAssistantList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Same procedure and column mapping as the unfiltered clinician read; only the role
            // passed in @RoleID and the item type differ.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetUserEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    // The ClinicalAssistant role is mapped to its database value and sent as a
                    // SmallInt, which is what separates this list from the clinician list.
                    cmd.AddInParameter("@RoleID", SqlDbType.SmallInt, DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles(EncoreRoleType.ClinicalAssistant));

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var clinicalAssistant = new EDI.DataContainers.Types.People.ClinicalAssistantListItem();

                            clinicalAssistant.SerializationVersion = serializationVersion;
                            // Parsed with the Guid constructor like every other PersonGUID here,
                            // so one bad row aborts the whole read.
                            clinicalAssistant.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            clinicalAssistant.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            clinicalAssistant.LastName = Utility.GetSafeString(reader["LastName"]);
                            clinicalAssistant.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            clinicalAssistant.OfficeGuid = Utility.GetSafeGuid(reader["OfficeGuid"]);
                            clinicalAssistant.Title = Utility.GetSafeString(reader["Title"]);
                            clinicalAssistant.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            clinicalAssistant.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            // Assistants are appended without any check against the caller's
                            // existing items.
                            clinicalAssistantList.Add(clinicalAssistant);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of clinical assistants", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region User
        /// <summary>
        /// Get the list of user
        /// </summary>
        /// <param name="userList"></param>
        public void GetUserList(int companyId, List<EDI.DataContainers.Types.People.UserListItem> userList, EncoreListItemSerializationVersion serializationVersion)
        {
            // General user read through GetUserEntityList, with the same columns and mapping as
            // the clinician and clinical-assistant reads.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetUserEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // @RoleID is sent as SQL NULL instead of a mapped role value. This is the only
                    // parameter difference from the two role-specific reads that share this
                    // procedure.
                    cmd.AddInParameter("@RoleID", SqlDbType.SmallInt, DBNull.Value);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var user = new EDI.DataContainers.Types.People.UserListItem();

                            user.SerializationVersion = serializationVersion;
                            // A malformed PersonGUID throws here and is reported as "Could not get
                            // list of users".
                            user.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            user.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            user.LastName = Utility.GetSafeString(reader["LastName"]);
                            user.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            user.OfficeGuid = Utility.GetSafeGuid(reader["OfficeGuid"]);
                            user.Title = Utility.GetSafeString(reader["Title"]);
                            user.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            user.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            // Each row yields one UserListItem, added in the order the procedure
                            // returns them.
                            userList.Add(user);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of users", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region Physician
        /// <summary>
        /// Get list of Physician objects
        /// </summary>
        /// <param name="physicianList"></param>
        public void GetPhysicianList(int companyId, List<EDI.DataContainers.Types.People.PhysicianListItem> physicianList)
        {
            // Older physician read: it fills PhysicianListItem with names and title only, with no
            // serialization version and no external id.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicianEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {

                        while (reader.Read())
                        {
                            var physician = new EDI.DataContainers.Types.People.PhysicianListItem();
                            // The physician's identity is parsed with the Guid constructor, so a
                            // row with a non-GUID value ends the read.
                            physician.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            physician.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            physician.LastName = Utility.GetSafeString(reader["LastName"]);
                            physician.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            physician.Title = Utility.GetSafeString(reader["Title"]);
                            // No Deleted column is read for physicians, so every physician is
                            // reported as not deleted.
                            physician.Deleted = false;

                            physicianList.Add(physician);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of physicians", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Get list of Physician objects
        /// </summary>
        /// <param name="physicianList"></param>
        public void GetPhysicianList(int companyId, List<EDI.DataContainers.Types.People.PhysicianListItem2> physicianList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Calls the same GetPhysicianEntityList procedure as the overload above, but also
            // stamps the version and copies the external id.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicianEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {

                        while (reader.Read())
                        {
                            var physician = new EDI.DataContainers.Types.People.PhysicianListItem2();
                            physician.SerializationVersion = serializationVersion;
                            physician.EAGuid = new Guid(Utility.GetSafeString(reader["PersonGUID"]));
                            physician.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            physician.LastName = Utility.GetSafeString(reader["LastName"]);
                            physician.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            physician.Title = Utility.GetSafeString(reader["Title"]);
                            // Fixed at false, as in the older overload, regardless of the row.
                            physician.Deleted = false;
                            // The row's ExternalID goes into CompanyPhysicianExternalID, a
                            // differently named property from the ExternalID used by the other
                            // item types.
                            physician.CompanyPhysicianExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            physicianList.Add(physician);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of physicians", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region Equipment
        /// <summary>
        /// Get list of Equipment objects
        /// </summary>
        /// <param name="equipmentList"></param>
        public void GetEquipmentList(int companyId, List<EDI.DataContainers.Types.Prescription.EquipmentListItem> equipmentList)
        {
            // Older equipment read: items get a description, a type id and a deleted flag, but no
            // guid and no external id, so items from this overload carry no identity beyond
            // EquipmentTypeId.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetEquipmentEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var equipment = new EDI.DataContainers.Types.Prescription.EquipmentListItem();

                            equipment.Description = Utility.GetSafeString(reader["Description"]);
                            // The equipment type is kept as a raw integer read through GetSafeInt.
                            equipment.EquipmentTypeId = Utility.GetSafeInt(reader["EquipmentTypeID"]);
                            // Deleted comes from the row here, unlike the physician and sleep-lab
                            // reads, which fix it at false.
                            equipment.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);

                            equipmentList.Add(equipment);
                        }
                    }

                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of equipment types", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region Equipment (v2)
        /// <summary>
        /// Get list of Equipment objects
        /// </summary>
        /// <param name="equipmentList"></param>
        public void GetEquipmentList(int companyId, List<EDI.DataContainers.Types.Prescription.EquipmentListItem2> equipmentList, EncoreListItemSerializationVersion serializationVersion)
        {
            // The v2 read uses the same GetEquipmentEntityList procedure but fills
            // EquipmentListItem2, which adds the version, the external id and the equipment guid.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetEquipmentEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var equipment = new EDI.DataContainers.Types.Prescription.EquipmentListItem2();

                            equipment.SerializationVersion = serializationVersion;
                            equipment.Description = Utility.GetSafeString(reader["Description"]);
                            equipment.EquipmentTypeId = Utility.GetSafeInt(reader["EquipmentTypeID"]);
                            equipment.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            equipment.ExternalID = Utility.GetSafeString(reader["ExternalID"]);
                            // The equipment guid goes through GetSafeGuid rather than the Guid
                            // constructor, unlike the person and office ids elsewhere in this
                            // class.
                            equipment.EquipmentGUID = Utility.GetSafeGuid(reader["EquipmentGUID"]);

                            equipmentList.Add(equipment);
                        }
                    }

                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of equipment types", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region Insurance Provider
        /// <summary>
        /// Get list of Insurance Provider objects
        /// </summary>
        /// <param name="insuranceProviderList"></param>
        public void GetInsuranceProviderList(int companyId, List<EDI.DataContainers.Types.Insurance.InsuranceProviderListItem> insuranceProviderList)
        {
            // Insurance provider rows are identified by InsuranceProviderGUID, and each display
            // name combines the provider name with its plan name.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInsuranceProviderEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var insuranceProvider = new EDI.DataContainers.Types.Insurance.InsuranceProviderListItem();

                            // Parsed with the Guid constructor, so a non-GUID value aborts the
                            // whole list.
                            insuranceProvider.EAGuid = new Guid(Utility.GetSafeString(reader["InsuranceProviderGUID"]));
                            insuranceProvider.Name = Utility.GetSafeString(reader["Name"]);
                            // The plan name is appended after " - ". For example, Name "North" and
                            // PlanName "Gold" give "North - Gold", and an empty plan string gives
                            // "North - " with the separator still present.
                            insuranceProvider.Name = insuranceProvider.Name + " - " + Utility.GetSafeString(reader["PlanName"]);
                            insuranceProvider.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);

                            insuranceProviderList.Add(insuranceProvider);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of insurance providers", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Get list of Insurance Provider objects
        /// </summary>
        /// <param name="insuranceProviderList"></param>
        public void GetInsuranceProviderList(int companyId, List<EDI.DataContainers.Types.Insurance.InsuranceProviderListItem2> insuranceProviderList, EncoreListItemSerializationVersion serializationVersion)
        {
            // Same procedure and name building as the overload above, plus the serialization
            // version and the external id for InsuranceProviderListItem2.
            try
            {
                // Dispose command obj when done
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInsuranceProviderEntityList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);

                    // Dispose reader obj when done
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            var insuranceProvider = new EDI.DataContainers.Types.Insurance.InsuranceProviderListItem2();

                            insuranceProvider.SerializationVersion = serializationVersion;
                            insuranceProvider.EAGuid = new Guid(Utility.GetSafeString(reader["InsuranceProviderGUID"]));
                            insuranceProvider.Name = Utility.GetSafeString(reader["Name"]);
                            // Builds the same "Name - PlanName" text as the older overload, so
                            // both item types show identical display names for the same row.
                            insuranceProvider.Name = insuranceProvider.Name + " - " + Utility.GetSafeString(reader["PlanName"]);
                            insuranceProvider.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
                            // ExternalID is copied as a string after the name is built. The order
                            // of these assignments does not affect the result.
                            insuranceProvider.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            insuranceProviderList.Add(insuranceProvider);
                        }
                    }
                } // using cmd
            }
            catch (System.Exception ex)
            {
                throw new Exception.DataAccessException("Could not get list of insurance providers", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }
        #endregion

        #region UDFS

        public static void AddUDFParamToCommand(ISqlCommandWrapper cmd, IDictionary<string, object> udfs)
        {
            // A new table is built on every call, so reusing the same dictionary for several
            // commands creates separate tables.
            DataTable table = PopulateTableFromDictionary(udfs);

            // The table is handed to the command and not disposed here, so it stays usable until
            // the command has run.
            cmd.AddInParameter("@Values", "dbo.udtKeyValuePair", table);
        }

        /// <summary>
        /// Takes a list of user defined fields and creates an ADODataTable.
        /// </summary>
        /// <param name="udfs"></param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private static DataTable PopulateTableFromDictionary(IDictionary<string, object> udfs)
        {
            // Ownership of the returned table passes to the caller, which is why the CA2000
            // dispose warning is suppressed on this method.
            DataTable table = new DataTable("udtKeyValuePair");

            // Both columns are string-typed, matching the key/value type used by the parameter, so
            // every value is stored in a string column whatever its original type.
            DataColumn nameColumn = new DataColumn("Key", typeof(string));
            DataColumn valueColumn = new DataColumn("Value", typeof(string));

            // Key is added before Value, and that column order is the order the table-valued
            // parameter sends them in.
            table.Columns.Add(nameColumn);
            table.Columns.Add(valueColumn);

            // One row is added per dictionary entry, in the dictionary's enumeration order. Keys
            // cannot repeat because they come from a dictionary, and an empty dictionary yields a
            // table with both columns but no rows.
            foreach (var udf in udfs)
            {
                DataRow row = table.NewRow();
                row["Key"] = udf.Key;
                // The value object is assigned directly to the string column, with no conversion
                // done here.
                row["Value"] = udf.Value;

                table.Rows.Add(row);
            }
            // The filled table is returned to AddUDFParamToCommand, which binds it to the command.
            return table;
        }

        #endregion

        #endregion

    }
}
