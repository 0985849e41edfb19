#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DAL.SQLServer.Entity;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Entity.EntitySettingDefinition;
using Encore.DataContainers.People;
using Encore.DataContainers.UserFields;
using Encore.DI;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using EncoreRoleType = Encore.DataContainers.Security.EncoreRoleType;

#endregion

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Implements IAppConfigDataAccess on top of DALBase, whose DBEncore, Username and CompanyID
    /// members are used throughout. An instance caches no query results: every call builds its own
    /// command, and the only state kept between calls is the event publisher and the office data
    /// access assigned in the constructor, which only the entity-settings change notifications at
    /// the end of the class use.
    /// </summary>
    public class AppConfigDataAccess : DALBase, IAppConfigDataAccess
    {

        #region Constructor

        /// <summary>
        ///     AppConfigDataAccess constructor.
        /// </summary>
        public AppConfigDataAccess()
        {
            // The publisher is created here rather than passed in, so every instance sends events
            // through its own FrameworkEventPublisher. Only the two private Publish helpers near
            // the end of the class use it, and only after an entity settings save or reset has
            // already reached the database.
            EventPublisher = new FrameworkEventPublisher();
            // Resolved by the registry name "OfficeDataAccess" and cast at construction, so a
            // missing or differently typed registration fails when this object is built, not later
            // when an office-level setting changes. It is used only by
            // PublishOfficeHomeCareProviderInfoChangedEvent, to turn an office ID into its owning
            // company ID and into the office's GUID.
            OfficeDataAccess = (IOfficeDataAccess) DIContext.GetObject("OfficeDataAccess");
        }

        #endregion Constructor

        /// <summary>
        /// Loads stored setting values for one entity by sending the wanted definition IDs as a
        /// table-valued parameter together with a hierarchy level limit, the entity ID and a flag
        /// derived from getAntecedentValues. Each result row becomes an EntitySetting whose
        /// definition is looked up again by ID in EntitySettingDefinitions, so the returned
        /// definitions are the shared instances, not the objects passed in. An empty input sequence
        /// still runs the procedure, with an empty table.
        /// </summary>
        public EntitySettings GetEntitySettings(IEnumerable<SettingDefinition> settingDefinitionsToGet, EntityHierarchyLevel levelToGetSettingsUpTo,
                                                int entityIDToGetSettingsFor, bool getAntecedentValues)
        {
            try
            {
                var settings = new EntitySettings();

                // The table's single int column named ID must match the dbo.GenIDs table type on
                // the server; ResetEntitySettings builds the same shape. The table has no key, so
                // a definition listed twice becomes two identical ID rows and is sent twice.
                using (var settingIDs = new DataTable("GenIDs"))
                {
                    settingIDs.Columns.Add("ID", typeof(int));

                    foreach (var setting in settingDefinitionsToGet)
                    {
                        settingIDs.Rows.Add(setting.Id);
                    }

                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetEntitySettingsByDefinitions"))
                    {
                        // The hierarchy level enum is passed straight in as a TinyInt value, so
                        // its numeric values must fit in the range 0 to 255 that TinyInt holds.
                        cmd.AddInParameter("@HierarchyLevelID", SqlDbType.TinyInt, levelToGetSettingsUpTo);
                        cmd.AddInParameter("@EntityID", SqlDbType.Int, entityIDToGetSettingsFor);
                        // The flag is inverted on the way out: asking for antecedent values sends
                        // @SupremeSettings as 0, and getAntecedentValues false sends 1. A caller
                        // changing this method must keep that inversion, because the procedure
                        // only ever sees the negated value.
                        cmd.AddInParameter("@SupremeSettings", SqlDbType.Bit, !getAntecedentValues);

                        cmd.AddInParameter("@tblSettingDefinitionIDs", "dbo.GenIDs", settingIDs);

                        using (IDataReader reader = DBEncore.GetDataReader(cmd))
                        {
                            while (reader.Read())
                            {
                                // Each setting is built with false as its first constructor
                                // argument and takes its entity ID and level from the row itself,
                                // not from the method's arguments, so the result records whatever
                                // entity and level the procedure reports for each value. The Level
                                // column is cast directly to EntityHierarchyLevel, so any number
                                // returned becomes an enum value even when no named member matches
                                // it.
                                settings.Add(new EntitySetting(false,
                                                               reader["Value"],
                                                               Utility.GetSafeInt(reader["EntityID"]),
                                                               EntitySettingDefinitions.GetDefinitionById(
                                                                   Utility.GetSafeInt(reader["EntitySettingDefinitionID"])),
                                                               (EntityHierarchyLevel) Utility.GetSafeInt(reader["Level"])));
                            }
                        }
                    }
                }

                return settings;
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve entity settings", ex);
            }
            finally
            {
                // Disconnect runs on success and on failure, after the reader's using block has
                // closed the reader. The other reader-based methods here,
                // GetSystemFieldDefinitions and GetPatientGroup, end the same way, while the
                // methods that use GetDataTable or ExecuteNonQuery do not call Disconnect at all.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Clears the stored values of the given definitions for one entity at one hierarchy level,
        /// then raises the PCM change events for that entity. The definitions sequence is
        /// enumerated twice, once to fill the ID table and again inside OnEntitySettingsChanged, so
        /// a lazily computed sequence is evaluated twice and must yield the same items both times.
        /// </summary>
        public void ResetEntitySettings(IEnumerable<SettingDefinition> definitionsOfSettingsToReset, EntityHierarchyLevel levelOfEntityToResetSettingsFor,
                                        int entityIdToResetSettingsFor)
        {
            try
            {
                using (var settingIDs = new DataTable("GenIDs"))
                {
                    settingIDs.Columns.Add("ID", typeof(int));

                    foreach (var definitionOfSettingToReset in definitionsOfSettingsToReset)
                    {
                        settingIDs.Rows.Add(definitionOfSettingToReset.Id);
                    }

                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ResetEntitySettings"))
                    {
                        cmd.AddInParameter("@tblSettingDefinitionIDs", "dbo.GenIDs", settingIDs);
                        cmd.AddInParameter("@HierarchyLevelID", SqlDbType.TinyInt, levelOfEntityToResetSettingsFor);
                        cmd.AddInParameter("@EntityID", SqlDbType.Int, entityIdToResetSettingsFor);

                        // The reset is a single procedure call for all listed definitions, so
                        // either the whole batch reaches the database or the exception below is
                        // raised and no event is published.
                        DBEncore.ExecuteNonQuery(cmd);
                    }
                }

                // Runs only after ExecuteNonQuery has returned, so no event goes out for a reset
                // that failed in the database. An exception raised while publishing, for example
                // from GetCompanyGuidById, is caught by the same catch block and reported as
                // "Could not reset entity settings" although the reset itself has already been
                // executed.
                OnEntitySettingsChanged(definitionsOfSettingsToReset, levelOfEntityToResetSettingsFor, entityIdToResetSettingsFor);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not reset entity settings", ex);
            }
        }

        /// <summary>
        /// Writes every new or modified setting in one call, using the
        /// dbo.udtEntitySettingValuesNonVariant table type: each row carries level, entity ID and
        /// definition ID plus six typed value columns, and the setting's value goes into exactly
        /// one of them, chosen by the definition's class. Settings that are neither new nor
        /// modified are neither written nor announced. After a successful write the PCM change
        /// events are raised for the saved collection.
        /// </summary>
        public void SaveEntitySettings(EntitySettings entitySettingsToSave)
        {
            try
            {
                // The column names, order and types must match the server table type, and the
                // Rows.Add calls below fill columns by position with nine values each. Adding or
                // reordering a column on either side means changing all six Rows.Add calls in the
                // same order.
                using (var newAndUpdatedSettings = new DataTable("udtEntitySettingValuesNonVariant"))
                {
                    newAndUpdatedSettings.Columns.Add("EntityHierarchyLevelID", typeof(byte));
                    newAndUpdatedSettings.Columns.Add("EntityID", typeof(int));
                    newAndUpdatedSettings.Columns.Add("EntitySettingDefinitionID", typeof(short));
                    newAndUpdatedSettings.Columns.Add("IntValue", typeof(int));
                    newAndUpdatedSettings.Columns.Add("SmallIntValue", typeof(short));
                    newAndUpdatedSettings.Columns.Add("TinyIntValue", typeof(byte));
                    newAndUpdatedSettings.Columns.Add("BitValue", typeof(bool));
                    newAndUpdatedSettings.Columns.Add("StringValue", typeof(string));
                    newAndUpdatedSettings.Columns.Add("DateTimeValue", typeof(DateTime));

                    // The IsNew or WasModified filter skips settings loaded by GetEntitySettings
                    // and left untouched. OnEntitySettingsChanged applies the same filter again
                    // after the write and relies on these flags still being set at that point;
                    // nothing in this method clears them.
                    foreach (var entitySetting in entitySettingsToSave.Where(entitySetting => entitySetting.IsNew || entitySetting.WasModified))
                    {
                        // The runtime class of the definition chooses the value column. For
                        // example an IntSettingDefinition at a level whose numeric value is 2, for
                        // entity 42, definition ID 7 and value 30, becomes the row 2, 42, 7, 30
                        // followed by five nulls. A definition of any other class matches none of
                        // the six branches, and its setting is left out of the table without an
                        // error.
                        if (entitySetting.Definition is IntSettingDefinition)
                        {
                            // Convert.ToByte and Convert.ToInt16 throw OverflowException for a
                            // level above 255 or a definition ID above 32767, and the catch below
                            // reports that as a failed save; the byte and short column types are
                            // what require these conversions. The same three leading values are
                            // built identically in all six branches.
                            newAndUpdatedSettings.Rows.Add(Convert.ToByte(entitySetting.Level), entitySetting.EntityId, Convert.ToInt16(entitySetting.Definition.Id),
                                entitySetting.Value, null, null, null, null, null);
                        }
                        else if (entitySetting.Definition is ShortSettingDefinition)
                        {
                            newAndUpdatedSettings.Rows.Add(Convert.ToByte(entitySetting.Level), entitySetting.EntityId, Convert.ToInt16(entitySetting.Definition.Id),
                                null, entitySetting.Value, null, null, null, null);
                        }
                        else if (entitySetting.Definition is ByteSettingDefinition)
                        {
                            newAndUpdatedSettings.Rows.Add(Convert.ToByte(entitySetting.Level), entitySetting.EntityId, Convert.ToInt16(entitySetting.Definition.Id),
                                null, null, entitySetting.Value, null, null, null);
                        }
                        else if (entitySetting.Definition is BoolSettingDefinition)
                        {
                            newAndUpdatedSettings.Rows.Add(Convert.ToByte(entitySetting.Level), entitySetting.EntityId, Convert.ToInt16(entitySetting.Definition.Id),
                                null, null, null, entitySetting.Value, null, null);
                        }
                        else if (entitySetting.Definition is StringSettingDefinition)
                        {
                            newAndUpdatedSettings.Rows.Add(Convert.ToByte(entitySetting.Level), entitySetting.EntityId, Convert.ToInt16(entitySetting.Definition.Id),
                                null, null, null, null, entitySetting.Value, null);
                        }
                        else if (entitySetting.Definition is DateTimeSettingDefinition)
                        {
                            newAndUpdatedSettings.Rows.Add(Convert.ToByte(entitySetting.Level), entitySetting.EntityId, Convert.ToInt16(entitySetting.Definition.Id),
                                null, null, null, null, null, entitySetting.Value);
                        }
                    }

                    // Returning here when nothing was new or modified skips both the procedure
                    // call and OnEntitySettingsChanged, so saving an unchanged collection does no
                    // database work and publishes nothing. The return still leaves through the
                    // using block, which disposes the table.
                    if (newAndUpdatedSettings.Rows.Count == 0)
                    {
                        return;
                    }

                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("SaveEntitySettings"))
                    {
                        cmd.AddInParameter("@tblEntitySettingValuesNonVariant", "dbo.udtEntitySettingValuesNonVariant", newAndUpdatedSettings);

                        DBEncore.ExecuteNonQuery(cmd);
                    }
                }

                // Events come only after the write has succeeded. An exception thrown while
                // publishing is caught below and reported as "Could not save entity settings" even
                // though the values were already written.
                OnEntitySettingsChanged(entitySettingsToSave);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not save entity settings", ex);
            }
        }

        /// <summary>
        ///     Get the backup settings for a company.
        /// </summary>
        public BackupSettingsData GetCompanyBackupSettings(int companyId)
        {
            // The container exists before the query runs, so when the procedure returns no row the
            // caller gets an object with default values instead of null.
            var backupSettingData = new BackupSettingsData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyBackupSettings"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);

                    using (DataTable dtSettings = DBEncore.GetDataTable(cmd))
                    {
                        // Only the first row is read and any further rows are ignored. The two
                        // enum columns go through Utility.EnumTypeTo with BackupReoccurance.Weekly
                        // and BackupWeekday.Sunday as its second argument.
                        if (dtSettings.Rows.Count > 0)
                        {
                            DataRow dr = dtSettings.Rows[0];
                            backupSettingData.BackupReoccurance = Utility.EnumTypeTo(dr["BackupReoccurance"], BackupReoccurance.Weekly);
                            backupSettingData.BackupTime = Utility.GetSafeDateTime(dr["BackupTime"]);
                            backupSettingData.BackupWeekday = Utility.EnumTypeTo(dr["BackupWeekday"], BackupWeekday.Sunday);
                            backupSettingData.CompanyId = Utility.GetSafeInt(dr["CompanyId"]);
                            backupSettingData.EnableScheduleBackup = Utility.GetSafeBoolean(dr["EnableScheduleBackup"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve backup settings", ex);
            }

            // MarkOld is reached only when no exception was thrown, and it runs whether or not a
            // row was found, so the returned object carries the same loaded state in both cases.
            backupSettingData.MarkOld();
            return backupSettingData;
        }

        /// <summary>
        ///     Get the company Id for a company name.
        /// </summary>
        public int GetCompanyIdByName(string companyName)
        {
            int companyId = 0;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyIDByName"))
                {
                    cmd.AddInParameter("@CompanyName", SqlDbType.NVarChar, companyName);
                    // The output is declared SmallInt, so the IDs this method can return lie in
                    // the short range although the method returns int. The third argument passes
                    // companyId, which is still 0 at this point.
                    cmd.AddOutParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    DBEncore.ExecuteNonQuery(cmd);

                    companyId = Utility.GetSafeInt(cmd.GetParameterValue("CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get company id for name:  " + companyName + ". ", ex);
            }
            return companyId;
        }

        /// <summary>
        ///     Gets the company from CompanyID.
        /// </summary>
        public string GetCompanyName()
        {
            string companyName = string.Empty;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyNameByID"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                    cmd.AddOutParameter("@CompanyName", SqlDbType.NVarChar, 105);

                    DBEncore.ExecuteNonQuery(cmd);

                    companyName = Utility.GetSafeString(cmd.GetParameterValue("CompanyName"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get company name for id:  " + CompanyID + ". ", ex);
            }
            return companyName;
        }

        /// <summary>
        ///     Gets the company GUID from CompanyID.
        /// </summary>
        public Guid GetCompanyGuidById(int companyId)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyGuidById"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    cmd.AddOutParameter("@CompanyGUID", SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteNonQuery(cmd);

                    return Utility.GetSafeGuid(cmd.GetParameterValue("CompanyGUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get company GUID for company with ID:  " + companyId + ". ", ex);
            }
        }

        /// <summary>
        ///     Set the backup settings for a company.
        /// </summary>
        public void SetCompanyBackupSettings(BackupSettingsData backupSettings)
        {
            // The null check sits before the try, so a null argument is reported by
            // ArgumentValidator directly instead of being wrapped in DataAccessException. The
            // other methods here that validate their argument place the check the same way.
            ArgumentValidator.CheckForNullReference(backupSettings, "backupSettings");
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("SetCompanyBackupSettings"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Enums are sent as their integer values through Utility.EnumTypeTo<int>,
                    // matching the enum conversion GetCompanyBackupSettings applies when reading
                    // the same columns.
                    cmd.AddInParameter("@BackupReoccurance", SqlDbType.Int, Utility.EnumTypeTo<int>(backupSettings.BackupReoccurance));
                    // SqlDateTime cannot represent years up to 1752, so such a BackupTime is
                    // replaced by SqlDateTime.MinValue. For example an unset DateTime, whose Year
                    // is 1, fails the check and is sent as SqlDateTime.MinValue, while any value
                    // with Year 1753 or later is converted explicitly and sent as it is.
                    cmd.AddInParameter("@BackupTime", SqlDbType.DateTime,
                        (backupSettings.BackupTime.Year > 1752 ? (SqlDateTime) backupSettings.BackupTime : SqlDateTime.MinValue));
                    cmd.AddInParameter("@BackupWeekday", SqlDbType.Int, Utility.EnumTypeTo<int>(backupSettings.BackupWeekday));
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, backupSettings.CompanyId);
                    cmd.AddInParameter("@EnableScheduleBackup", SqlDbType.Bit, backupSettings.EnableScheduleBackup);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not set backup settings", ex);
            }
        }

        /// <summary>
        ///     Saves the company name into the database.
        /// </summary>
        public void SetCompanyName(string companyName, string companyName2)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateCompany"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyName", SqlDbType.NVarChar, companyName);
                    // A null or empty second name is sent as database NULL rather than as an empty
                    // string, so clearing the field leaves no value rather than a blank one.
                    if (string.IsNullOrEmpty(companyName2))
                    {
                        cmd.AddInParameter("@CompanyName2", SqlDbType.NVarChar, DBNull.Value);
                    }
                    else
                    {
                        cmd.AddInParameter("@CompanyName2", SqlDbType.NVarChar, companyName2);
                    }

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not set company name. ", ex);
            }
        }

        /// <summary>
        ///     Function to retrieve contact type information.
        /// </summary>
        /// <param name="contactID">id of contact type whose information is to be retrieved.</param>
        /// <returns>ContactTypeData object containing the contact type information.</returns>
        public ContactTypeData GetContactType(int contactID)
        {
            var contactType = new ContactTypeData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactType"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ContactID", SqlDbType.Int, contactID);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            contactType.ID = Utility.GetSafeInt(row["PatientContactTypeID"]);
                            contactType.Description = Utility.GetSafeString(row["Description"]);
                            contactType.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                            contactType.ContactTypeGuid = Utility.GetSafeGuid(row["ContactTypeGUID"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve contact type " + contactID, ex);
            }

            return contactType;
        }

        /// <summary>
        ///     Function to retrieve contact type information.
        /// </summary>
        /// <param name="contactID">Contact Type ID.</param>
        /// <param name="username">User name.</param>
        /// <param name="companyID">Company ID.</param>
        /// <returns>ContactTypeData object containing the contact type information.</returns>
        public ContactTypeData GetContactType(int contactID, string username, int companyID)
        {
            var contactType = new ContactTypeData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactType"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ContactID", SqlDbType.Int, contactID);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            contactType.ID = Utility.GetSafeInt(row["PatientContactTypeID"]);
                            contactType.Description = Utility.GetSafeString(row["Description"]);
                            contactType.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                            contactType.ContactTypeGuid = Utility.GetSafeGuid(row["ContactTypeGUID"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve contact type " + contactID, ex);
            }

            return contactType;
        }

        /// <summary>
        ///     Function to add new contact type.
        /// </summary>
        /// <param name="ct">contact type information.</param>
        /// <returns>Id of newly created contact type.</returns>
        public int AddContactType(ContactTypeData ct)
        {
            ArgumentValidator.CheckForNullReference(ct, "ct");

            int contactTypeId = 0;


            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContactType"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    // A caller-supplied GUID is sent only when it is not Guid.Empty; otherwise the
                    // @ContactTypeGUID parameter is not added at all, and the procedure's own
                    // handling of a missing GUID applies.
                    if (!ct.ContactTypeGuid.Equals(Guid.Empty))
                    {
                        cmd.AddInParameter("@ContactTypeGUID", SqlDbType.UniqueIdentifier, ct.ContactTypeGuid);
                    }

                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@ContactTypeDescription", SqlDbType.NVarChar, ct.Description);
                    cmd.AddInParameter("@SortOrder", SqlDbType.Int, ct.SortOrder);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, ct.ExternalId);

                    // The GUID comes back through the separate @ContactTypeGUIDout output because
                    // the @ContactTypeGUID input may be absent. The sizes 4 and 16 are the byte
                    // sizes of an int and a GUID.
                    cmd.AddOutParameter("@ContactTypeID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@ContactTypeGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactTypeId = Utility.GetSafeInt(cmd.GetParameterValue("ContactTypeID"));
                    ct.ContactTypeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("ContactTypeGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert contact type", ex);
            }

            return contactTypeId;
        }

        /// <summary>
        ///     Function to add new contact type.
        /// </summary>
        /// <param name="ct">contact type information.</param>
        /// <param name="username">User name.</param>
        /// <param name="companyID">Company ID.</param>
        /// <returns>Id of newly created contact type.</returns>
        public int AddContactType(ContactTypeData ct, string username, int companyID)
        {
            ArgumentValidator.CheckForNullReference(ct, "ct");

            var contactTypeId = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContactType"))
                {
                    if (!ct.ContactTypeGuid.Equals(Guid.Empty))
                    {
                        cmd.AddInParameter("@ContactTypeGUID", SqlDbType.UniqueIdentifier, ct.ContactTypeGuid);
                    }

                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ContactTypeDescription", SqlDbType.NVarChar, ct.Description);
                    cmd.AddInParameter("@SortOrder", SqlDbType.Int, ct.SortOrder);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, ct.ExternalId);

                    cmd.AddOutParameter("@ContactTypeID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@ContactTypeGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactTypeId = Utility.GetSafeInt(cmd.GetParameterValue("ContactTypeID"));
                    ct.ContactTypeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("ContactTypeGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert contact type", ex);
            }

            return contactTypeId;
        }


        /// <summary>
        ///     Function to remove contact type.
        /// </summary>
        /// <param name="contactID">contact type information.</param>
        public void RemoveContactType(int contactID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteContactType"))
                {
                    cmd.AddInParameter("@ContactID", SqlDbType.Int, contactID);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not delete contact type " + contactID, ex);
            }
        }

        /// <summary>
        ///     Function to update contact type.
        /// </summary>
        /// <param name="ct">contact type information.</param>
        public void SetContactType(ContactTypeData ct)
        {
            ArgumentValidator.CheckForNullReference(ct, "ct");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateContactType"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ContactID", SqlDbType.Int, ct.ID);
                    cmd.AddInParameter("@ContactDescription", SqlDbType.NVarChar, ct.Description);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, ct.ExternalId);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update contact type " + ct.Description, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve contact reason information.
        /// </summary>
        /// <param name="reasonID">id of contact reason whose information is to be retrieved.</param>
        /// <returns>ContactReasonData object containing the contact reason information.</returns>
        public ContactReasonData GetContactReason(int reasonID)
        {
            var contactReason = new ContactReasonData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactReason"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ReasonID", SqlDbType.Int, reasonID);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            contactReason.ID = Utility.GetSafeInt(row["ContactReasonId"]);
                            contactReason.Description = Utility.GetSafeString(row["Description"]);
                            contactReason.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                            contactReason.ContactReasonGuid = Utility.GetSafeGuid(row["ContactReasonGUID"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve contact reason " + reasonID, ex);
            }

            return contactReason;
        }

        /// <summary>
        ///     Function to retrieve contact reason information.
        /// </summary>
        /// <param name="reasonID">Contact Reason ID.</param>
        /// <param name="username">User name.</param>
        /// <param name="companyID">Company ID.</param>
        /// <returns>ContactReasonData object containing the contact reason information.</returns>
        public ContactReasonData GetContactReason(int reasonID, string username, int companyID)
        {
            var contactReason = new ContactReasonData();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactReason"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ReasonID", SqlDbType.Int, reasonID);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            contactReason.ID = Utility.GetSafeInt(row["ContactReasonId"]);
                            contactReason.Description = Utility.GetSafeString(row["Description"]);
                            contactReason.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                            contactReason.ContactReasonGuid = Utility.GetSafeGuid(row["ContactReasonGUID"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve contact reason " + reasonID, ex);
            }

            return contactReason;
        }

        /// <summary>
        ///     Function to add new contact reason.
        /// </summary>
        /// <param name="cr">contact reason information.</param>
        /// <returns>Id of newly created contact reason.</returns>
        public int AddContactReason(ContactReasonData cr)
        {
            ArgumentValidator.CheckForNullReference(cr, "cr");

            int contactReasonId = 0;


            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContactReason"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    if (!cr.ContactReasonGuid.Equals(Guid.Empty))
                    {
                        cmd.AddInParameter("@ContactReasonGUID", SqlDbType.UniqueIdentifier, cr.ContactReasonGuid);
                    }

                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, cr.Description);
                    cmd.AddInParameter("@SortOrder", SqlDbType.Int, cr.SortOrder);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, cr.ExternalId);

                    cmd.AddOutParameter("@ReasonID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@ContactReasonGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactReasonId = Utility.GetSafeInt(cmd.GetParameterValue("ReasonID"));
                    cr.ContactReasonGuid = Utility.GetSafeGuid(cmd.GetParameterValue("ContactReasonGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert contact reason", ex);
            }

            return contactReasonId;
        }

        /// <summary>
        ///     Function to add new contact reason.
        /// </summary>
        /// <param name="cr">contact reason information.</param>
        /// <param name="username">User name.</param>
        /// <param name="companyID">Company ID.</param>
        /// <returns>Id of newly created contact reason.</returns>
        public int AddContactReason(ContactReasonData cr, string username, int companyID)
        {
            ArgumentValidator.CheckForNullReference(cr, "cr");

            int contactReasonId = 0;


            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContactReason"))
                {
                    if (!cr.ContactReasonGuid.Equals(Guid.Empty))
                    {
                        cmd.AddInParameter("@ContactReasonGUID", SqlDbType.UniqueIdentifier, cr.ContactReasonGuid);
                    }


                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, cr.Description);
                    cmd.AddInParameter("@SortOrder", SqlDbType.Int, cr.SortOrder);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, cr.ExternalId);


                    cmd.AddOutParameter("@ReasonID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@ContactReasonGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactReasonId = Utility.GetSafeInt(cmd.GetParameterValue("ReasonID"));

                    cr.ContactReasonGuid = Utility.GetSafeGuid(cmd.GetParameterValue("ContactReasonGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert contact reason", ex);
            }

            return contactReasonId;
        }

        /// <summary>
        ///     Function to remove contact reason.
        /// </summary>
        /// <param name="reasonID">contact reason information.</param>
        public void RemoveContactReason(int reasonID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteContactReason"))
                {
                    cmd.AddInParameter("@ReasonID", SqlDbType.Int, reasonID);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not delete contact reason " + reasonID, ex);
            }
        }

        /// <summary>
        ///     Function to update contact reason.
        /// </summary>
        /// <param name="cr">contact reason information.</param>
        public void SetContactReason(ContactReasonData cr)
        {
            ArgumentValidator.CheckForNullReference(cr, "cr");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateContactReason"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ReasonID", SqlDbType.Int, cr.ID);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, cr.Description);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, cr.ExternalId);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update contact reason " + cr.Description, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve insurance provider information.
        /// </summary>
        /// <param name="providerID">id of insurance provider whose information is to be retrieved.</param>
        /// <returns>InsuranceProviderData object containing the insurance provider information.</returns>
        public InsurancePlan GetInsuranceProvider(int providerID)
        {
            InsurancePlan insurancePlan = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInsuranceProvider"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ProviderID", SqlDbType.Int, providerID);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];

                            insurancePlan = new InsurancePlan(Utility.GetSafeString(row["Name"]));
                            insurancePlan.Name = Utility.GetSafeString(row["PlanName"]);
                            insurancePlan.ProviderId = Utility.GetSafeInt(row["InsuranceProviderID"]);
                            insurancePlan.MaskReplacementMonths = Utility.GetSafeInt(row["MaskReplacementMonths"]);
                            insurancePlan.MaskReplacementRate = Utility.GetSafeString(row["MaskReplacementRate"]);
                            insurancePlan.ContactName = Utility.GetSafeString(row["ContactName"]);

                            insurancePlan.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                            insurancePlan.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                            insurancePlan.Address.City = Utility.GetSafeString(row["City"]);
                            insurancePlan.Address.State = Utility.GetSafeString(row["State"]);
                            insurancePlan.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                            insurancePlan.Address.Country = Utility.GetSafeString(row["Country"]);

                            // The four contact values are added as separate ContactMethodData
                            // entries keyed by type. AddInsuranceProvider and SetInsuranceProvider
                            // read them back with ContactMethods.GetValue for the same four types,
                            // so the Work, Fax, Email and URL keys must stay matched between these
                            // methods.
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(row["WorkPhone"])));
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                            insurancePlan.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                        }
                        else
                        {
                            insurancePlan = new InsurancePlan(string.Empty);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve insurance provider detail " + providerID, ex);
            }

            return insurancePlan;
        }

        /// <summary>
        ///     Function to add new insurance provider.
        /// </summary>
        /// <param name="insurancePlan">insurance provider information.</param>
        public void AddInsuranceProvider(InsurancePlan insurancePlan)
        {
            ArgumentValidator.CheckForNullReference(insurancePlan, "insurancePlan");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertInsuranceProvider"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    if (!insurancePlan.InsurancePlanGuid.Equals(Guid.Empty))
                    {
                        cmd.AddInParameter("@InsuranceProviderGUID", SqlDbType.UniqueIdentifier, insurancePlan.InsurancePlanGuid);
                    }

                    cmd.AddInParameter("@Name", SqlDbType.NVarChar, insurancePlan.ProviderName);
                    cmd.AddInParameter("@PlanName", SqlDbType.NVarChar, insurancePlan.Name);

                    // Zero counts as not set. For example MaskReplacementMonths 0 is sent as NULL,
                    // while 6 is sent as the value 6.
                    if (insurancePlan.MaskReplacementMonths != 0)
                    {
                        cmd.AddInParameter("@MaskReplacementMonths", SqlDbType.NVarChar, insurancePlan.MaskReplacementMonths);
                    }
                    else
                    {
                        cmd.AddInParameter("@MaskReplacementMonths", SqlDbType.NVarChar, DBNull.Value);
                    }

                    // Unlike its neighbouring optional values, an empty rate adds no parameter at
                    // all instead of a NULL one, so the procedure's own default for
                    // @MaskReplacementRate decides what is stored.
                    if (!string.IsNullOrEmpty(insurancePlan.MaskReplacementRate))
                    {
                        cmd.AddInParameter("@MaskReplacementRate", SqlDbType.NVarChar, insurancePlan.MaskReplacementRate);
                    }

                    if (!string.IsNullOrEmpty(insurancePlan.ExternalId))
                    {
                        cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, insurancePlan.ExternalId);
                    }
                    else
                    {
                        cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, DBNull.Value);
                    }

                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, insurancePlan.ContactName);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, insurancePlan.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, insurancePlan.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, insurancePlan.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, insurancePlan.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, insurancePlan.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, insurancePlan.Address.Country);
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, insurancePlan.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, insurancePlan.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, insurancePlan.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, insurancePlan.ContactMethods.GetValue(ContactMethodTypes.URL));

                    if (insurancePlan.LastUpdateTime.HasValue)
                    {
                        cmd.AddInParameter("LastUpdateTime", SqlDbType.DateTime, insurancePlan.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    if (insurancePlan.SortOrder.HasValue)
                    {
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, insurancePlan.SortOrder);
                    }
                    else
                    {
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, DBNull.Value);
                    }

                    // The command and the plan's user-defined fields are handed to
                    // EntityDataAccess.AddUDFParamToCommand before execution, so whatever that
                    // method adds travels in the same procedure call as the plan.
                    EntityDataAccess.AddUDFParamToCommand(cmd, insurancePlan.UserDefinedFields);

                    cmd.AddOutParameter("@ProviderID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@InsuranceProviderGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);

                    // Both outputs are written onto the caller's plan; the method returns nothing,
                    // so the caller reads the new ID and GUID from the object it passed in.
                    insurancePlan.ProviderId = Utility.GetSafeInt(cmd.GetParameterValue("ProviderID"));
                    insurancePlan.InsurancePlanGuid = Utility.GetSafeGuid(cmd.GetParameterValue("InsuranceProviderGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert insurance provider", ex);
            }
        }

        /// <summary>
        ///     Function to update insurance provider.
        /// </summary>
        /// <param name="ip">insurance provider information.</param>
        public void SetInsuranceProvider(InsurancePlan ip)
        {
            ArgumentValidator.CheckForNullReference(ip, "ip");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateInsuranceProvider"))
                {
                    cmd.AddInParameter("@ProviderID", SqlDbType.Int, ip.ProviderId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@Name", SqlDbType.NVarChar, ip.ProviderName);
                    cmd.AddInParameter("@PlanName", SqlDbType.NVarChar, ip.Name);
                    cmd.AddInParameter("@MaskReplacementMonths", SqlDbType.NVarChar, ip.MaskReplacementMonths);
                    cmd.AddInParameter("@MaskReplacementRate", SqlDbType.NVarChar, ip.MaskReplacementRate);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, ip.ContactName);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, ip.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, ip.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, ip.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, ip.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, ip.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, ip.Address.Country);

                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, ip.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, ip.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, ip.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, ip.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, ip.ExternalId);

                    EntityDataAccess.AddUDFParamToCommand(cmd, ip.UserDefinedFields);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update insurance provider " + ip.ProviderId, ex);
            }
        }

        /// <summary>
        ///     Function to remove insurance provider.
        /// </summary>
        /// <param name="providerID">id of insurance provider to be removed.</param>
        public void RemoveInsuranceProvider(int providerID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteInsuranceProvider"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@ProviderID", SqlDbType.Int, providerID);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not delete insurance provider " + providerID, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve physician information.
        /// </summary>
        /// <param name="physicianId">Id of physician whose information is to be retrieved.</param>
        public Physician GetPhysician(int physicianId)
        {
            var physician = new Physician(new Person());
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicianProfile"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PhysicianID", SqlDbType.Int, physicianId);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            // The flag is stored on the person and then reused to choose the
                            // columns. For example a registered physician gets Street1 from
                            // OfficeAddress1 and the Work number from OfficeWorkPhone, while an
                            // unregistered one gets Address1 and WorkPhone; Email and URL are read
                            // from the same columns in both cases, after this branch.
                            var registered = Utility.GetSafeBoolean(row["Registered"]);
                            physician.AssociatedPerson.SetRegistrationStatus(registered);
                            physician.AssociatedPerson.Title = Utility.GetSafeString(row["Title"]);
                            physician.AssociatedPerson.FirstName = Utility.GetSafeString(row["FirstName"]);
                            physician.AssociatedPerson.LastName = Utility.GetSafeString(row["LastName"]);
                            physician.AssociatedPerson.Id = Utility.GetSafeInt(row["ID"]);


                            if (registered) // OFFICE ADDRESS

                            {
                                physician.AssociatedPerson.Address.Street1 = Utility.GetSafeString(row["OfficeAddress1"]);
                                physician.AssociatedPerson.Address.Street2 = Utility.GetSafeString(row["OfficeAddress2"]);
                                physician.AssociatedPerson.Address.City = Utility.GetSafeString(row["OfficeCity"]);
                                physician.AssociatedPerson.Address.State = Utility.GetSafeString(row["OfficeState"]);
                                physician.AssociatedPerson.Address.PostalCode = Utility.GetSafeString(row["OfficePostalCode"]);
                                physician.AssociatedPerson.Address.Country = Utility.GetSafeString(row["OfficeCountry"]);
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(row["OfficeWorkPhone"])));
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["OfficeFax"])));
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(row["OfficeHomePhone"])));
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Alternate, Utility.GetSafeString(row["OfficeAlternatePhone"])));
                            }
                            else
                            {
                                physician.AssociatedPerson.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                                physician.AssociatedPerson.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                                physician.AssociatedPerson.Address.City = Utility.GetSafeString(row["City"]);
                                physician.AssociatedPerson.Address.State = Utility.GetSafeString(row["State"]);
                                physician.AssociatedPerson.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                                physician.AssociatedPerson.Address.Country = Utility.GetSafeString(row["Country"]);
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(row["WorkPhone"])));
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(row["HomePhone"])));
                                physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Alternate, Utility.GetSafeString(row["AlternatePhone"])));
                            }

                            // The group practice's parent company comes from the row's CompanyID,
                            // and SpecialtyID is cast straight to PhysicianSpecialty, so a value
                            // with no named member is kept as an unnamed enum value.
                            physician.GroupPractice.Name = Utility.GetSafeString(row["GroupPractice"]);
                            physician.GroupPractice.ParentCompany.Id = Utility.GetSafeInt(row["CompanyID"]);
                            physician.HospitalAffiliation = Utility.GetSafeString(row["HospitalAffiliation"]);
                            physician.UniquePhysicianId = Utility.GetSafeString(row["Upin"]);
                            physician.PhysicianSpecialtyID = (PhysicianSpecialty)Utility.GetSafeInt(row["SpecialtyID"]);
                            physician.PhysicianSpecialityDesc = Utility.GetSafeString(row["SpecialtyDescription"]);
                            physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                            physician.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve physician", ex);
            }

            return physician;
        }

        /// <summary>
        ///     Retrieves sleep lab profile.
        /// </summary>
        /// <param name="sleepLabID">Sleep Lab id</param>
        public Office GetSleepLab(int sleepLabID)
        {
            return GetSleepLabWithDeletedState(sleepLabID, false);
        }

        public Office GetSleepLabWithDeletedState(int sleepLabID, bool deleted)
        {
            var sleepLab = new Office(OfficeTypes.SleepLab);
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeById"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, sleepLabID);
                    cmd.AddInParameter("@Deleted", SqlDbType.Bit, deleted ? 1 : 0);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            // Only this read sets isRegistered; GetSleepLabByGuid and
                            // GetOfficeByGuid fill an Office without it.
                            sleepLab.isRegistered = Utility.GetSafeBoolean(row["Registered"]);
                            sleepLab.Id = Utility.GetSafeInt(row["OfficeID"]);
                            sleepLab.Name = Utility.GetSafeString(row["OfficeName"]);
                            sleepLab.ContactName = Utility.GetSafeString(row["ContactName"]);
                            sleepLab.ParentCompany.Id = Utility.GetSafeInt(row["CompanyID"]);

                            sleepLab.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                            sleepLab.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                            sleepLab.Address.City = Utility.GetSafeString(row["City"]);
                            sleepLab.Address.State = Utility.GetSafeString(row["State"]);
                            sleepLab.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                            sleepLab.Address.Country = Utility.GetSafeString(row["Country"]);

                            // The WorkPhone column is kept under ContactMethodTypes.Home for
                            // offices, and AddSleepLab, SetSleepLab, GetSleepLabByGuid and
                            // GetOfficeByGuid use Home for the same column, so a read followed by
                            // a save returns the number to WorkPhone. Insurance plans and
                            // physicians use Work for their WorkPhone columns instead.
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(row["WorkPhone"])));
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                            sleepLab.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve sleep lab detail " + sleepLabID, ex);
            }

            return sleepLab;
        }

        public Office GetSleepLabWithDeletedState(int sleepLabID)
        {
            var sleepLab = GetSleepLabWithDeletedState(sleepLabID, false);
            if (null == sleepLab || string.IsNullOrEmpty(sleepLab.Name))
            {
                return GetSleepLabWithDeletedState(sleepLabID, true);
            }

            return sleepLab;
        }

        /// <summary>
        ///     Function to add new sleep lab. Returns new sleep lab id in parameter.
        /// </summary>
        /// <param name="sleepLab">sleep lab information.</param>
        public int AddSleepLab(Office sleepLab)
        {
            ArgumentValidator.CheckForNullReference(sleepLab, "sleepLab");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, sleepLab.Name);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, sleepLab.ContactName);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, (int) OfficeTypes.SleepLab);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, sleepLab.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, sleepLab.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, sleepLab.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, sleepLab.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, sleepLab.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, sleepLab.Address.Country);
                    // The Home entry is sent as @WorkPhone, matching the way the read methods
                    // store that column under Home.
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, sleepLab.ContactMethods.GetValue(ContactMethodTypes.Home));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, sleepLab.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, sleepLab.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, sleepLab.ContactMethods.GetValue(ContactMethodTypes.URL));

                    if (sleepLab.LastUpdateTime.HasValue)
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, sleepLab.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    if (sleepLab.SortOrder.HasValue)
                    {
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, sleepLab.SortOrder);
                    }
                    else
                    {
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, DBNull.Value);
                    }

                    if (!string.IsNullOrEmpty(sleepLab.ExternalId))
                    {
                        cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, sleepLab.ExternalId);
                    }
                    else
                    {
                        cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, DBNull.Value);
                    }

                    EntityDataAccess.AddUDFParamToCommand(cmd, sleepLab.UserDefinedFields);

                    cmd.AddOutParameter("@OfficeID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@OfficeGUID", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);
                    sleepLab.Id = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                    sleepLab.OfficeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("OfficeGUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert sleep lab", ex);
            }
            // The return value is the same ID just written onto sleepLab.Id, so callers may use
            // either.
            return sleepLab.Id;
        }

        /// <summary>
        ///     Function to update sleep lab.
        /// </summary>
        /// <param name="sl">sleep lab information.</param>
        public void SetSleepLab(Office sl)
        {
            ArgumentValidator.CheckForNullReference(sl, "sl");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, sl.Id);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, sl.Name);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, (int) OfficeTypes.SleepLab);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, sl.ContactName);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, sl.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, sl.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, sl.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, sl.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, sl.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, sl.Address.Country);

                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, sl.ContactMethods.GetValue(ContactMethodTypes.Home));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, sl.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, sl.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, sl.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, sl.ExternalId);

                    EntityDataAccess.AddUDFParamToCommand(cmd, sl.UserDefinedFields);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update sleep lab", ex);
            }
        }

        /// <summary>
        ///     Function to remove physician.
        /// </summary>
        /// <param name="physicianID">id of physician to be removed.</param>
        public void RemovePhysician(int physicianID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeletePhysician"))
                {
                    cmd.AddInParameter("@PhysicianID", SqlDbType.Int, physicianID);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not delete physician " + physicianID, ex);
            }
        }

        /// <summary>
        ///     Function to remove sleep lab.
        /// </summary>
        /// <param name="sleepLabID">id of sleep lab to be removed.</param>
        public void RemoveSleepLab(int sleepLabID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteOffice"))
                {
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, sleepLabID);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not delete sleep lab " + sleepLabID, ex);
            }
        }

        /// <summary>
        ///     Function to add new contact reason.
        /// </summary>
        /// <param name="contactReasonDescription">new contact reason description.</param>
        /// <returns>Id of newly created contact reason.</returns>
        public int AddContactReason(string contactReasonDescription)
        {
            int contactReasonId = 0;

            contactReasonId = AddContactReason(contactReasonDescription, Username, CompanyID);

            return contactReasonId;
        }

        /// <summary>
        ///     Function to add new contact reason.
        /// </summary>
        /// <param name="contactReasonDescription">new contact reason description.</param>
        /// <param name="userName">Login user.</param>
        /// <param name="companyId">Current company of user.</param>
        /// <returns>Id of newly created contact reason.</returns>
        public int AddContactReason(string contactReasonDescription, string userName, int companyId)
        {
            var contactReasonId = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContactReason"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, contactReasonDescription);

                    cmd.AddOutParameter("@ReasonID", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactReasonId = Utility.GetSafeInt(cmd.GetParameterValue("ReasonID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert contact reason", ex);
            }

            return contactReasonId;
        }

        /// <summary>
        ///     Function to get contact type by description.
        /// </summary>
        /// <param name="contactTypeDescription">description of contact reason</param>
        /// <returns>Id of contact reason</returns>
        public int GetContactTypeByDescription(string contactTypeDescription)
        {
            Guid contactTypeGUID = Guid.Empty;

            int contactTypeID = 0;

            contactTypeID = GetContactTypeByDescription(contactTypeDescription, Username, CompanyID, out contactTypeGUID);

            return contactTypeID;
        }

        /// <summary>
        ///     Function to get contact type by description.
        /// </summary>
        /// <param name="contactTypeDescription">description of contact reason</param>
        /// <param name="userName">Current User's name</param>
        /// <param name="companyId">Current Users CompanyID</param>
        /// <param name="contactTypeGUID">Out param for Contact Type GUID</param>
        /// <returns>Id of contact reason</returns>
        public int GetContactTypeByDescription(string contactTypeDescription, string userName, int companyId, out Guid contactTypeGUID)
        {
            var contactTypeID = 0;
            contactTypeGUID = Guid.Empty;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactTypeByDescription"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@ContactTypeDescription", SqlDbType.NVarChar, contactTypeDescription);

                    cmd.AddOutParameter("@ContactTypeID", SqlDbType.Int);
                    cmd.AddOutParameter("@ContactTypeGUID", SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteNonQuery(cmd);

                    if (!Convert.IsDBNull(cmd.GetParameterValue("ContactTypeID")))
                    {
                        contactTypeID = Convert.ToInt32(cmd.GetParameterValue("ContactTypeID"));

                        contactTypeGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@ContactTypeGUID"));

                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get contact type by description", ex);
            }

            return contactTypeID;
        }


        /// <summary>
        ///     Function to add new contact type.
        /// </summary>
        /// <param name="contactTypeDescription">new contact type description.</param>
        /// <param name="userName">Username</param>
        /// <param name="companyId">CompanyID</param>
        /// <returns>Id of newly created contact type.</returns>
        public int AddContactType(string contactTypeDescription, string userName, int companyId)
        {
            var contactTypeId = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContactType"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@ContactTypeDescription", SqlDbType.NVarChar, contactTypeDescription);

                    cmd.AddOutParameter("@ContactTypeID", SqlDbType.Int);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactTypeId = Utility.GetSafeInt(cmd.GetParameterValue("ContactTypeID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert contact type", ex);
            }

            return contactTypeId;
        }

        /// <summary>
        ///     Function to add new contact type.
        /// </summary>
        /// <param name="contactTypeDescription">new contact type description.</param>
        /// <returns>Id of newly created contact type.</returns>
        public int AddContactType(string contactTypeDescription)
        {
            return AddContactType(contactTypeDescription, Username, CompanyID);
        }


        /// <summary>
        ///     Function to get contact reason by description.
        /// </summary>
        /// <param name="contactReasonDescription">description of contact reason</param>
        /// <param name="userName">Current User's name</param>
        /// <param name="companyId">Current Users Company id</param>
        /// <param name="contactReasonGUID">Contact Reason GUID OUT Param</param>
        /// <returns>Id of contact reason</returns>
        public int GetContactReasonByDescription(string contactReasonDescription, string userName, int companyId, out Guid contactReasonGUID)
        {
            var contactReasonID = 0;
            contactReasonGUID = Guid.Empty;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactReasonByDescription"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, contactReasonDescription);

                    cmd.AddOutParameter("@ContactReasonID", SqlDbType.Int);
                    cmd.AddOutParameter("@ContactReasonGUID", SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteNonQuery(cmd);
                    contactReasonID = Utility.GetSafeInt(cmd.GetParameterValue("@ContactReasonID"));
                    contactReasonGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@ContactReasonGUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get contact reason by description", ex);
            }

            return contactReasonID;
        }

        /// <summary>
        ///     Function to get contact reason by description.
        /// </summary>
        /// <param name="contactReasonDescription">description of contact reason</param>
        /// <returns>Id of contact reason</returns>
        public int GetContactReasonByDescription(string contactReasonDescription)
        {
            Guid contactReasonGUID = Guid.Empty;

            var contactReasonID = GetContactReasonByDescription(contactReasonDescription, Username, CompanyID, out contactReasonGUID);

            return contactReasonID;
        }

        /// <summary>
        ///     Function to update existing clinician.
        /// </summary>
        /// <param name="profile">clinician profile information.</param>
        public void UpdateUnregisteredClinician(ClinicalUser profile)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdatePhysician"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PhysicianID", SqlDbType.Int, profile.AssociatedPerson.Id);
                    cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, profile.AssociatedPerson.FirstName);
                    cmd.AddInParameter("@LastName", SqlDbType.NVarChar, profile.AssociatedPerson.LastName);
                    cmd.AddInParameter("@Title", SqlDbType.NVarChar, profile.AssociatedPerson.Title);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, profile.AssociatedPerson.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, profile.AssociatedPerson.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, profile.AssociatedPerson.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, profile.AssociatedPerson.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, profile.AssociatedPerson.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, profile.AssociatedPerson.Address.Country);

                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
                    profile.AssociatedPerson.GetPersonRole(EncoreRoleType.Clinician);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update profile for unregistered clinician: " + profile.AssociatedPerson.LastName, ex);
            }
        }


        /// <summary>
        ///     Function to update existing physician profile for unregistered physician.
        /// </summary>
        /// <param name="profile">physician profile information.</param>
        public void UpdateUnregisteredPhysician(Physician profile)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdatePhysician"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PhysicianID", SqlDbType.Int, profile.AssociatedPerson.Id);
                    cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, profile.AssociatedPerson.FirstName);
                    cmd.AddInParameter("@LastName", SqlDbType.NVarChar, profile.AssociatedPerson.LastName);
                    cmd.AddInParameter("@Title", SqlDbType.NVarChar, profile.AssociatedPerson.Title);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, profile.AssociatedPerson.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, profile.AssociatedPerson.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, profile.AssociatedPerson.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, profile.AssociatedPerson.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, profile.AssociatedPerson.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, profile.AssociatedPerson.Address.Country);

                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));

                    // The role fields come from the associated person's role, not from profile
                    // itself. The as cast yields null when that role is not a Physician, and the
                    // next line then throws, which the catch reports as DataAccessException.
                    var physicianRoleInfo = profile.AssociatedPerson.GetPersonRole(EncoreRoleType.Physician) as Physician;

                    cmd.AddInParameter("@HospitalAffiliation", SqlDbType.NVarChar, physicianRoleInfo.HospitalAffiliation);
                    cmd.AddInParameter("@GroupPractice", SqlDbType.NVarChar, physicianRoleInfo.GroupPractice.Name);
                    cmd.AddInParameter("@UPIN", SqlDbType.NVarChar, physicianRoleInfo.UniquePhysicianId);
                    cmd.AddInParameter("@SpecialtyID", SqlDbType.Int, (int) physicianRoleInfo.PhysicianSpecialtyID);
                    cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, physicianRoleInfo.ExternalId);

                    EntityDataAccess.AddUDFParamToCommand(cmd, physicianRoleInfo.UserDefinedFields);

                    cmd.AddOutParameter("@PhysicianUpdated", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update profile for unregistered physician: " + profile.AssociatedPerson.LastName, ex);
            }
        }


        /// <summary>
        ///     Function to update existing physician profile for registered physician.
        /// </summary>
        /// <param name="profile">physician profile information.</param>
        public bool UpdateRegisteredPhysicianListInformation(Physician profile)
        {
            var associatedUserAccountWasUpdated = false;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdatePhysician"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PhysicianID", SqlDbType.Int, profile.AssociatedPerson.Id);
                    cmd.AddInParameter("@Title", SqlDbType.NVarChar, profile.AssociatedPerson.Title);
                    cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, profile.AssociatedPerson.FirstName);
                    cmd.AddInParameter("@LastName", SqlDbType.NVarChar, profile.AssociatedPerson.LastName);

                    var physicianRoleInfo = profile.AssociatedPerson.GetPersonRole(EncoreRoleType.Physician) as Physician;
                    cmd.AddInParameter("@SpecialtyID", SqlDbType.Int, (int) physicianRoleInfo.PhysicianSpecialtyID);
                    cmd.AddInParameter("@UPIN", SqlDbType.NVarChar, physicianRoleInfo.UniquePhysicianId);

                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, profile.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@GroupPractice", SqlDbType.NVarChar, physicianRoleInfo.GroupPractice.Name);
                    cmd.AddInParameter("@HospitalAffiliation", SqlDbType.NVarChar, physicianRoleInfo.HospitalAffiliation);
                    cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, physicianRoleInfo.ExternalId);

                    EntityDataAccess.AddUDFParamToCommand(cmd, physicianRoleInfo.UserDefinedFields);

                    cmd.AddOutParameter("@PhysicianUpdated", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    associatedUserAccountWasUpdated = Utility.GetSafeBoolean(cmd.GetParameterValue("PhysicianUpdated"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update profile information for a registered physician. " +
                                              "The physician ID was : " + profile.AssociatedPerson.Id, ex);
            }

            return associatedUserAccountWasUpdated;
        }


        /// <summary>
        ///     Add an unregistered generic clinician.
        /// </summary>
        /// <param name="clinician">clinician information.</param>
        public void AddUnregisteredClinician(ClinicalUser clinician)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertClinician"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PersonGUID", SqlDbType.UniqueIdentifier, clinician.AssociatedPerson.GUID);
                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, clinician.AssociatedPerson.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, clinician.AssociatedPerson.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, clinician.AssociatedPerson.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, clinician.AssociatedPerson.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, clinician.AssociatedPerson.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, clinician.AssociatedPerson.Address.Country);
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, clinician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, clinician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, clinician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, clinician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Title", SqlDbType.NVarChar, clinician.AssociatedPerson.Title);
                    cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, clinician.AssociatedPerson.FirstName);
                    cmd.AddInParameter("@LastName", SqlDbType.NVarChar, clinician.AssociatedPerson.LastName);
                    if (clinician.AssociatedPerson.LastUpdateTime.HasValue)
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, clinician.AssociatedPerson.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    cmd.AddOutParameter("@ClinicianID", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(cmd);

                    clinician.AssociatedPerson.Id = Utility.GetSafeInt(cmd.GetParameterValue("ClinicianID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not add unregistered clinician " + clinician.AssociatedPerson.LastName, ex);
            }
        }

        /// <summary>
        ///     Function to insert a new unregistered physician record.
        /// </summary>
        /// <param name="physician">physician information.</param>
        public void AddUnregisteredPhysician(Physician physician)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertPhysician"))
                {
                    if (physician.AssociatedPerson.GUID != Guid.Empty)
                    {
                        cmd.AddInParameter("@PersonGUID", SqlDbType.UniqueIdentifier, physician.AssociatedPerson.GUID);
                    }
                    else
                    {
                        cmd.AddInParameter("@PersonGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    }

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, physician.AssociatedPerson.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, physician.AssociatedPerson.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, physician.AssociatedPerson.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, physician.AssociatedPerson.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, physician.AssociatedPerson.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, physician.AssociatedPerson.Address.Country);
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, physician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, physician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, physician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, physician.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Title", SqlDbType.NVarChar, physician.AssociatedPerson.Title);
                    cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, physician.AssociatedPerson.FirstName);
                    cmd.AddInParameter("@LastName", SqlDbType.NVarChar, physician.AssociatedPerson.LastName);
                    // Specialty values at or below zero count as unset: a specialty whose numeric
                    // value is 0 is sent as NULL, while one whose value is 5 is sent as 5.
                    if ((int) physician.PhysicianSpecialtyID > 0)
                    {
                        cmd.AddInParameter("@SpecialtyID", SqlDbType.Int, physician.PhysicianSpecialtyID);
                    }
                    else
                    {
                        cmd.AddInParameter("@SpecialtyID", SqlDbType.Int, DBNull.Value);
                    }

                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (int) OfficeTypes.GroupPractice);

                    // Trimming before the length test means a name made only of spaces is sent as
                    // NULL; HospitalAffiliation and UPIN below follow the same rule, whereas
                    // ExternalId further down uses IsNullOrEmpty and would send such a string
                    // unchanged.
                    if (physician.GroupPractice.Name != null && physician.GroupPractice.Name.Trim().Length > 0)
                    {
                        cmd.AddInParameter("@GroupPractice", SqlDbType.NVarChar, physician.GroupPractice.Name);
                    }
                    else
                    {
                        cmd.AddInParameter("@GroupPractice", SqlDbType.NVarChar, DBNull.Value);
                    }

                    // @RegisteredOffice comes from the group practice's ToBeRegistered flag and is
                    // independent of @Registered, which is always false for the physician added
                    // here.
                    cmd.AddInParameter("@RegisteredOffice", SqlDbType.Bit, physician.GroupPractice.ToBeRegistered);

                    cmd.AddInParameter("@Registered", SqlDbType.Bit, false);

                    if (physician.HospitalAffiliation != null && physician.HospitalAffiliation.Trim().Length > 0)
                    {
                        cmd.AddInParameter("@HospitalAffiliation", SqlDbType.NVarChar, physician.HospitalAffiliation);
                    }
                    else
                    {
                        cmd.AddInParameter("@HospitalAffiliation", SqlDbType.NVarChar, DBNull.Value);
                    }

                    if (physician.UniquePhysicianId != null && physician.UniquePhysicianId.Trim().Length > 0)
                    {
                        cmd.AddInParameter("@UPIN", SqlDbType.NVarChar, physician.UniquePhysicianId);
                    }
                    else
                    {
                        cmd.AddInParameter("@UPIN", SqlDbType.NVarChar, DBNull.Value);
                    }

                    if (physician.AssociatedPerson.LastUpdateTime.HasValue)
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, physician.AssociatedPerson.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    if (physician.AssociatedPerson.DateCreated.HasValue)
                    {
                        cmd.AddInParameter("@DateCreated", SqlDbType.DateTime, physician.AssociatedPerson.DateCreated);
                    }
                    else
                    {
                        cmd.AddInParameter("@DateCreated", SqlDbType.DateTime, DBNull.Value);
                    }

                    if (physician.SortOrder.HasValue)
                    {
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, physician.SortOrder);
                    }
                    else
                    {
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, DBNull.Value);
                    }

                    if (!string.IsNullOrEmpty(physician.ExternalId))
                    {
                        cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, physician.ExternalId);
                    }
                    else
                    {
                        cmd.AddInParameter("@ExternalId", SqlDbType.NVarChar, DBNull.Value);
                    }

                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddOutParameter("@PhysicianID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@PhysicianGUIDout", SqlDbType.UniqueIdentifier, 16);

                    // User-defined fields are attached last, after the output parameters, and are
                    // written in the same procedure call as the physician.
                    EntityDataAccess.AddUDFParamToCommand(cmd, physician.UserDefinedFields);

                    DBEncore.ExecuteNonQuery(cmd);

                    physician.AssociatedPerson.Id = Utility.GetSafeInt(cmd.GetParameterValue("PhysicianID"));
                    physician.AssociatedPerson.GUID = Utility.GetSafeGuid(cmd.GetParameterValue("PhysicianGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not create unregistered physician " + physician.AssociatedPerson.LastName, ex);
            }
        }


        /// <summary>
        ///     Function to transfer physician assignments.
        /// </summary>
        /// <param name="fromPhysicianId">Id of physician from which assignments are to be transferred.</param>
        /// <param name="toPhysicianId">Id of physician to which assignments are to be transferred.</param>
        public void TransferPhysicianAssignments(int fromPhysicianId, int toPhysicianId)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("TransferPhysicianAssignments"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@fromPhysicianId", SqlDbType.Int, fromPhysicianId);
                    cmd.AddInParameter("@toPhysicianId", SqlDbType.Int, toPhysicianId);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not transfer physician assignment", ex);
            }
        }

        /// <summary>
        ///     Function to transfer sleep lab assignment.
        /// </summary>
        /// <param name="fromSleepLabId">Id of sleep lab from which staff assignments and device assignment to be transferred(previously selected).</param>
        /// <param name="toSleepLabId">Id of sleep lab to which staff assignments and device assignment to be transferred(currently selected).</param>
        public void TransferSleepLabAssignments(int fromSleepLabId, int toSleepLabId)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("TransferSleepLabAssignments"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@fromSleepLabId", SqlDbType.Int, fromSleepLabId);
                    cmd.AddInParameter("@toSleepLabId", SqlDbType.Int, toSleepLabId);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not transfer sleep lab assignment", ex);
            }
        }

        /// <summary>
        ///     Checks if a person exists
        /// </summary>
        /// <param name="personGuid">The guid of a person to check if it already exists</param>
        public bool PersonExists(Guid personGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("PersonExists"))
                {
                    cmd.AddInParameter("@PersonGuid", SqlDbType.UniqueIdentifier, personGuid);
                    cmd.AddOutParameter("@PersonExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@PersonExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Person exists failed", ex);
            }

            return returnValue;
        }


        /// <summary>
        ///     Checks if an external id exists already for any person or office in your database
        /// </summary>
        /// <param name="externalID">External ID to compare against</param>
        /// <param name="listTypeID">Which list type are we testign for this external ID returned from the SystemDataAccess class</param>
        /// <param name="userName">LogonUserName this will then verify a users access to see the external ID</param>
        public bool ExternalIDExists(string externalID, int listTypeID, string userName)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ExternalIDExists"))
                {
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, externalID);
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, listTypeID);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    cmd.AddOutParameter("@ExistsFlag", SqlDbType.Int, 4);

                    // we add this because we'll return @ExistsFlag 0 in the if they matched
                    // and the id of the record when not doing an add of a new record
                    // This way if we set it to zero we can tell them not to really match.
                    cmd.AddInParameter("@RecordID", SqlDbType.Int, 0);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@ExistsFlag"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("External Id exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if an external id exists already for a specific company
        /// </summary>
        /// <param name="externalID">External ID to compare against</param>
        /// <param name="listTypeID">Which list type are we testign for this external ID returned from the SystemDataAccess class</param>
        /// <param name="companyID">The company this external Id should belong to</param>
        public bool ExternalIDExists(string externalID, int listTypeID, int companyID)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ExternalIDExists"))
                {
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, externalID);
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, listTypeID);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddOutParameter("@ExistsFlag", SqlDbType.Int, 4);

                    // we add this because we'll return @ExistsFlag 0 in the if they matched
                    // and the id of the record when not doing an add of a new record
                    // This way if we set it to zero we can tell them not to really match.
                    cmd.AddInParameter("@RecordID", SqlDbType.Int, 0);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@ExistsFlag"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("External Id exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Retrieves the external id of a person or office based off the ids
        /// </summary>
        /// <param name="listTypeID">Which list type to look upin</param>
        /// <param name="recordId">The record ID of the listType for example PersonId OfficeId, etc</param>
        public string GetExternalId(int listTypeID, int recordId, string userName)
        {
            string externalId = string.Empty;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("[GetExternalID]"))
                {
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, listTypeID);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    cmd.AddInParameter("@RecordID", SqlDbType.Int, recordId);
                    cmd.AddOutParameter("@ExternalID", SqlDbType.NVarChar);

                    DBEncore.ExecuteNonQuery(cmd);

                    externalId = Utility.GetSafeString(cmd.GetParameterValue("ExternalID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve external Id ", ex);
            }

            return externalId;
        }

        /// <summary>
        ///     Retrieves the GUID based on a company and external id.
        /// </summary>
        /// <param name="listTypeID">Which list type to look upin</param>
        /// <param name="recordID">The record ID of the listType for example PersonId OfficeId, etc</param>
        public Guid GetListTypeGUIDByExternalID(int companyID, int listTypeID, string externalID, out int recordID)
        {
            Guid personGUID = Guid.Empty;
            recordID = 0;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetListTypeGUIDByExternalID"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, listTypeID);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, externalID);

                    cmd.AddOutParameter("@RecordID", SqlDbType.Int);
                    cmd.AddOutParameter("@GUID", SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteNonQuery(cmd);

                    recordID = Utility.GetSafeInt(cmd.GetParameterValue("@RecordID"));
                    personGUID = Utility.GetSafeGuid(cmd.GetParameterValue("@GUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve GUID by external Id ", ex);
            }

            return personGUID;
        }

        /// <summary>
        ///     Checks if an office exists already
        /// </summary>
        /// <param name="officeGuid">The guid of an office to check if it already exists</param>
        public bool OfficeExists(Guid officeGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("OfficeExists"))
                {
                    cmd.AddInParameter("@OfficeGuid", SqlDbType.UniqueIdentifier, officeGuid);
                    cmd.AddOutParameter("@OfficeExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@OfficeExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Office exists failed", ex);
            }

            return returnValue;
        }


        /// <summary>
        ///     Checks if an insurance provider exists already.
        /// </summary>
        /// <param name="insuranceProviderGuid">The guid of an insurance provider to check for</param>
        public bool InsuranceProviderExists(Guid insuranceProviderGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsuranceProviderExists"))
                {
                    cmd.AddInParameter("@InsuranceProviderGuid", SqlDbType.UniqueIdentifier, insuranceProviderGuid);
                    cmd.AddOutParameter("@InsuranceProviderExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@InsuranceProviderExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Insurance provider exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if a guid already exists for the passed in company.
        /// </summary>
        /// <param name="companyId">The companyId to check against</param>
        /// <param name="personGuid">The guid of a person to check for</param>
        public bool CompanyPersonExists(int companyId, Guid personGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesGuidExistByCompany"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@PersonGuid", SqlDbType.UniqueIdentifier, personGuid);
                    cmd.AddOutParameter("@PersonGUIDExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@PersonGUIDExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Company person exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if a guid already exists for the passed in company.
        /// </summary>
        /// <param name="companyId">The companyId to check against</param>
        /// <param name="officeGuid">The guid of an office to check for</param>
        public bool CompanyOfficeExists(int companyId, Guid officeGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesGuidExistByCompany"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@OfficeGuid", SqlDbType.UniqueIdentifier, officeGuid);
                    cmd.AddOutParameter("@OfficeGUIDExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@OfficeGUIDExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Company office exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if a guid already exists for the passed in company.
        /// </summary>
        /// <param name="companyId">The companyId to check against</param>
        /// <param name="insuranceProviderGuid">The guid of an insurance provider to check for</param>
        public bool CompanyInsuranceProviderExists(int companyId, Guid insuranceProviderGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesGuidExistByCompany"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@InsuranceProviderGUID", SqlDbType.UniqueIdentifier, insuranceProviderGuid);
                    cmd.AddOutParameter("@InsuranceProviderGUIDExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@InsuranceProviderGUIDExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Company insurance provider exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if a guid already exists for the passed in company.
        /// </summary>
        /// <param name="companyId">The companyId to check against</param>
        /// <param name="reminderGuid">The guid of a reminder to check for</param>
        public bool CompanyReminderExists(int companyId, Guid reminderGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesGuidExistByCompany"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@ReminderGuid", SqlDbType.UniqueIdentifier, reminderGuid);
                    cmd.AddOutParameter("@ReminderGUIDExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@ReminderGUIDExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Company reminder exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if a guid already exists for the passed in company.
        /// </summary>
        /// <param name="companyId">The companyId to check against</param>
        /// <param name="noteGuid">The guid of a note to check for</param>
        public bool CompanyNoteExists(int companyId, Guid noteGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesGuidExistByCompany"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@NoteGuid", SqlDbType.UniqueIdentifier, noteGuid);
                    cmd.AddOutParameter("@NoteGUIDExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@NoteGUIDExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Company note exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Checks if a guid already exists for the passed in company.
        /// </summary>
        /// <param name="companyId">The companyId to check against</param>
        /// <param name="interactionGuid">The guid of an interaction to check for</param>
        public bool CompanyInteractionExists(int companyId, Guid interactionGuid)
        {
            bool returnValue = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesGuidExistByCompany"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@InteractionGuid", SqlDbType.UniqueIdentifier, interactionGuid);
                    cmd.AddOutParameter("@InteractionGUIDExists", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    int exists = Utility.GetSafeInt(cmd.GetParameterValue("@InteractionGUIDExists"));
                    returnValue = exists > 0;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Company interaction exists failed", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Function to retrieve clinician information from guid.
        /// </summary>
        /// <param name="companyId">The companyId for who the clinician should belong to</param>
        /// <param name="clinician">The clinician instance which we are filling in information based off of the GUID</param>
        public void GetClinicianByGuid(int companyId, ClinicalUser clinician)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetClinicianByGuid"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@ClinicianGuid", SqlDbType.UniqueIdentifier, clinician.AssociatedPerson.GUID);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            var person = new Person(Utility.GetSafeString(row["FirstName"]), Utility.GetSafeString(row["LastName"]));
                            person.SetRegistrationStatus(Utility.GetSafeBoolean(row["Registered"]));
                            person.Id = Utility.GetSafeInt(row["ClinicianID"]);
                            clinician.AssociatedPerson = person;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve clinician for guid " + clinician.AssociatedPerson.GUID, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve physician information from guid.
        /// </summary>
        /// <param name="companyId">The companyId for who the physician should belong to</param>
        /// <param name="physician">The physician instance which we are filling in information based off of the GUID</param>
        public void GetPhysicianByGuid(int companyId, Physician physician)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicianByGuid"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@PhysicianGuid", SqlDbType.UniqueIdentifier, physician.AssociatedPerson.GUID);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            physician.AssociatedPerson.SetRegistrationStatus(Utility.GetSafeBoolean(row["Registered"]));
                            physician.AssociatedPerson.Title = Utility.GetSafeString(row["Title"]);
                            physician.AssociatedPerson.FirstName = Utility.GetSafeString(row["FirstName"]);
                            physician.AssociatedPerson.LastName = Utility.GetSafeString(row["LastName"]);
                            physician.AssociatedPerson.Id = Utility.GetSafeInt(row["ID"]);
                            physician.AssociatedPerson.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                            physician.AssociatedPerson.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                            physician.AssociatedPerson.Address.City = Utility.GetSafeString(row["City"]);
                            physician.AssociatedPerson.Address.State = Utility.GetSafeString(row["State"]);
                            physician.AssociatedPerson.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                            physician.AssociatedPerson.Address.Country = Utility.GetSafeString(row["Country"]);

                            physician.GroupPractice.Name = Utility.GetSafeString(row["GroupPractice"]);
                            physician.GroupPractice.ParentCompany.Id = Utility.GetSafeInt(row["CompanyID"]);
                            physician.HospitalAffiliation = Utility.GetSafeString(row["HospitalAffiliation"]);
                            physician.UniquePhysicianId = Utility.GetSafeString(row["Upin"]);
                            physician.PhysicianSpecialtyID = (PhysicianSpecialty)Utility.GetSafeInt(row["SpecialtyID"]);
                            physician.PhysicianSpecialityDesc = Utility.GetSafeString(row["SpecialtyDescription"]);

                            physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(row["WorkPhone"])));
                            physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                            physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            physician.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve physician by Guid for Guid " + physician.AssociatedPerson.GUID, ex);
            }
        }


        /// <summary>
        ///     Function to retrieve physician specialty by description .
        /// </summary>
        /// <param name="description">description </param>
        /// <returns>int with spec ID</returns>

        public int GetPhysicianSpecialtyIdByDesc(string description)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicianSpecialtyByDescription"))
                {
                    cmd.AddInParameter("@Description ", SqlDbType.NVarChar, description);
                    cmd.AddOutParameter("@SpecialtyID", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    return Utility.GetSafeInt(cmd.GetParameterValue("@SpecialtyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get physician specialty id by description", ex);
            }
        }

        /// <summary>
        ///     Function to retrieve sleep lab information from guid.
        /// </summary>
        /// <param name="companyId">The companyId for whom to return the sleep lab information for from the given guid</param>
        /// <param name="sleepLab">
        ///     The sleepLab instance which we are filling in information based off of the GUID previously
        ///     defined inside
        /// </param>
        public void GetSleepLabByGuid(int companyId, Office sleepLab)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeByGuid"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@OfficeGuid", SqlDbType.UniqueIdentifier, sleepLab.OfficeGuid);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            sleepLab.Id = Utility.GetSafeInt(row["OfficeID"]);
                            sleepLab.Name = Utility.GetSafeString(row["OfficeName"]);
                            sleepLab.ContactName = Utility.GetSafeString(row["ContactName"]);
                            sleepLab.ParentCompany.Id = Utility.GetSafeInt(row["CompanyID"]);

                            sleepLab.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                            sleepLab.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                            sleepLab.Address.City = Utility.GetSafeString(row["City"]);
                            sleepLab.Address.State = Utility.GetSafeString(row["State"]);
                            sleepLab.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                            sleepLab.Address.Country = Utility.GetSafeString(row["Country"]);

                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(row["WorkPhone"])));
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            sleepLab.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve sleep lab by guid for guid " + sleepLab.OfficeGuid, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve insurance provider information from guid.
        /// </summary>
        /// <param name="companyId">The companyId to return the insurance provider for whose guid was defined previously</param>
        /// <param name="insurancePlan">
        ///     The insuranceProvider instance which we are filling in information on based off of the Guid
        ///     passed in
        /// </param>
        public void GetInsuranceProviderByGuid(int companyId, InsurancePlan insurancePlan)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInsuranceProviderByGuid"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@InsuranceProviderGuid", SqlDbType.UniqueIdentifier, insurancePlan.InsurancePlanGuid);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];

                            insurancePlan.ProviderName = Utility.GetSafeString(row["Name"]);
                            insurancePlan.Name = Utility.GetSafeString(row["PlanName"]);
                            insurancePlan.ProviderId = Utility.GetSafeInt(row["InsuranceProviderID"]);
                            insurancePlan.MaskReplacementMonths = Utility.GetSafeInt(row["MaskReplacementMonths"]);
                            insurancePlan.MaskReplacementRate = Utility.GetSafeString(row["MaskReplacementRate"]);
                            insurancePlan.ContactName = Utility.GetSafeString(row["ContactName"]);
                            insurancePlan.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                            insurancePlan.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                            insurancePlan.Address.City = Utility.GetSafeString(row["City"]);
                            insurancePlan.Address.State = Utility.GetSafeString(row["State"]);
                            insurancePlan.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                            insurancePlan.Address.Country = Utility.GetSafeString(row["Country"]);

                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(row["WorkPhone"])));
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            insurancePlan.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve insurance provider by Guid for Guid " + insurancePlan.InsurancePlanGuid, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve office information from guid.
        /// </summary>
        /// <param name="companyId">The company for which we are return the office information from the passed in Guid</param>
        /// <param name="office">The office instance which will have all its data set from the passed in Guid</param>
        public void GetOfficeByGuid(int companyId, Office office)
        {
            ArgumentValidator.CheckForNullReference(office, "office");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeByGuid"))
                {
                    cmd.AddInParameter("@CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@OfficeGuid", SqlDbType.UniqueIdentifier, office.OfficeGuid);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            office.Id = Utility.GetSafeInt(row["OfficeID"]);
                            office.Name = Utility.GetSafeString(row["OfficeName"]);
                            office.ContactName = Utility.GetSafeString(row["ContactName"]);
                            office.ParentCompany.Id = Utility.GetSafeInt(row["CompanyID"]);

                            office.Address.Street1 = Utility.GetSafeString(row["Address1"]);
                            office.Address.Street2 = Utility.GetSafeString(row["Address2"]);
                            office.Address.City = Utility.GetSafeString(row["City"]);
                            office.Address.State = Utility.GetSafeString(row["State"]);
                            office.Address.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                            office.Address.Country = Utility.GetSafeString(row["Country"]);

                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(row["WorkPhone"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(row["Fax"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(row["Email"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.URL, Utility.GetSafeString(row["URL"])));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve office by guid for guid " + office.OfficeGuid, ex);
            }
        }

        /// <summary>
        ///     Function to retrieve the latest companyId that was added to the system.
        /// </summary>
        /// <returns>The last companyId added to the system</returns>
        public int GetLastCompanyId()
        {
            int companyId = 0;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetLastCompanyID"))
                {
                    cmd.AddOutParameter("@CompanyID", SqlDbType.SmallInt);

                    DBEncore.ExecuteNonQuery(cmd);

                    companyId = Utility.GetSafeInt(cmd.GetParameterValue("CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get the latest company id.", ex);
            }

            return companyId;
        }

        /// <summary>
        /// Returns the first column of the first row produced by the procedure, read with
        /// ExecuteScalar and converted through Utility.GetSafeString.
        /// </summary>
        public string GetCurrentDatabaseVersion()
        {
            string returnValue;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCurrentDatabaseVersion"))
                {
                    returnValue = Utility.GetSafeString(DBEncore.ExecuteScalar(cmd));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not check the database version", ex);
            }

            return returnValue;
        }

        public bool GetDatabaseVersion(string version)
        {
            bool returnValue = false;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetDatabaseVersion"))
                {
                    cmd.AddInParameter("@Version", SqlDbType.VarChar, version);
                    cmd.AddOutParameter("@VersionExists", SqlDbType.Bit);

                    DBEncore.ExecuteNonQuery(cmd);

                    returnValue = Utility.GetSafeBoolean(cmd.GetParameterValue("@VersionExists"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not check the database version", ex);
            }

            return returnValue;
        }

        /// <summary>
        ///     Gets all user definedField definitions.
        /// </summary>
        /// <param name="companyID">The companyID to pull user definedfield definitions back for</param>
        /// <returns>A dictionary of user defined fields definitions where each field key points to a field definition instance</returns>
        public IDictionary<string, UserFieldDefinition> GetUserFieldDefinitions(int companyID, UserFieldDefinitionEntity entity)
        {
            using (var customFDA = new CustomFieldDataAccess(null))
            {
                return customFDA.GetUserFieldDefinitions(companyID, entity);
            }
        }

        /// <summary>
        ///     Gets all System User definedField definitions.
        /// </summary>
        /// <param name="companyID">The companyID to pull user definedfield definitions back for</param>
        /// <returns>A list of system field definitions</returns>
        public IList<SystemFieldDefinition> GetSystemFieldDefinitions(int companyID, UserFieldDefinitionEntity entity)
        {
            var systemFds = new List<SystemFieldDefinition>();

            try
            {
                if (companyID > 0)
                {
                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSystemFieldDefinitions"))
                    {
                        cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                        cmd.AddInParameter("@FieldNameSpaceID", SqlDbType.Int, (int) entity);

                        using (IDataReader reader = DBEncore.GetDataReader(cmd))
                        {
                            SystemFieldDefinition sysFieldDef = null;

                            while (reader.Read())
                            {
                                sysFieldDef = new SystemFieldDefinition();
                                // SystemFieldsID is cast straight to SystemFieldDefinitionID,
                                // which UpdateSystemFieldDefinition later sends back as an int
                                // without any lookup.
                                sysFieldDef.DefinitionID = (SystemFieldDefinitionID) Utility.GetSafeInt(reader["SystemFieldsID"]);
                                sysFieldDef.Label = Utility.GetSafeString(reader["UILabel"]);
                                sysFieldDef.IsRequired = Utility.GetSafeBoolean(reader["IsRequired"]);
                                systemFds.Add(sysFieldDef);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("An error encountered while retrieving System Field Definitions for Company : " + companyID +
                                              "  UserFieldDefinitionEntity is : " + entity, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return systemFds;
        }

        /// <summary>
        /// Stores only the IsRequired flag of one system field for the inherited CompanyID and
        /// Username. A null definition or one whose DefinitionID is None does nothing and raises no
        /// error, so callers cannot tell a skipped update from a completed one.
        /// </summary>
        public void UpdateSystemFieldDefinition(SystemFieldDefinition systemFieldDef)
        {
            try
            {
                if (systemFieldDef != null && systemFieldDef.DefinitionID != SystemFieldDefinitionID.None)
                {
                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateSystemFieldDefinition"))
                    {
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        cmd.AddInParameter("@SystemFieldsID", SqlDbType.Int, (int) systemFieldDef.DefinitionID);
                        cmd.AddInParameter("@IsRequired", SqlDbType.Bit, systemFieldDef.IsRequired);
                        cmd.AddInParameter("@UserName", SqlDbType.NVarChar, Username);
                        DBEncore.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to update System Field Definition. The Company ID was : " + CompanyID +
                                              ", System Field ID  was :" + systemFieldDef.DefinitionID + ", System Field Name was : " +
                                              systemFieldDef.Label, ex);
            }
        }

        /// <summary>
        ///     Deletes a user defined field from SYSTEMFIELDSUSER table
        /// </summary>
        /// <param name="companyID">CompanyID</param>
        /// <param name="key">Used for identyfying SystemFieldUser from SYSTEMFIELDSUSER TABLE</param>
        public void DeleteUserFieldDefinition(int companyID, string key)
        {
            using (var customFDA = new CustomFieldDataAccess(null))
            {
                customFDA.DeleteUserFieldDefinition(companyID, key);
            }
        }


        /// <summary>
        ///     Adds a UserField record into SYSTEMFIELDSUSER TABLE
        /// </summary>
        /// <param name="companyID">CompanyID</param>
        /// <param name="ufd">User Field.</param>
        public void AddUserFieldDefinition(int companyID, UserFieldDefinition ufd)
        {
            using (var customFDA = new CustomFieldDataAccess(null))
            {
                customFDA.AddUserFieldDefinition(companyID, ufd);
            }
        }

        /// <summary>
        ///     Updates a User Field
        /// </summary>
        /// <param name="ufdKey">ufd Key for identifying the record that is to be modified</param>
        /// <param name="ufd">UserFieldDefinition object containing modified data</param>
        public void UpdateUserFieldDefinition(string ufdKey, UserFieldDefinition ufd)
        {
            using (var customFDA = new CustomFieldDataAccess(null))
            {
                customFDA.UpdateUserFieldDefinition(ufdKey, ufd);
            }
        }

        /// <summary>
        ///     Sets value for User Defined Field
        /// </summary>
        public void SetUserDefinedFieldValues(string userName, UserFieldDefinitionEntity entity, int personID,
                                              IDictionary<string, object> keyguidValuePairs)
        {
            using (var customFDA = new CustomFieldDataAccess(null))
            {
                customFDA.SetUserDefinedFieldValues(userName, entity, personID, keyguidValuePairs);
            }
        }

        /// <summary>
        ///     Gets The graup information 
        /// </summary>
        /// <param name="groupID">Determines The Rules to be retrived</param>
        public PatientGroup GetPatientGroup(int groupID)
        {
            PatientGroup group = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("dbo.GetPatientGroupsByID"))
                {
                    cmd.AddInParameter("@GroupID", SqlDbType.Int, groupID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        if (reader.Read())
                        {
                            group = new PatientGroup();
                            group.ID = Utility.GetSafeInt(reader["GroupID"]);
                            group.Name = Utility.GetSafeString(reader["GroupName"]);
                            group.IsActive = Utility.GetSafeBoolean(reader["IsActive"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve PatientGroup Information", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return group;
        }

        /// <summary>
        ///     Adds a new group to the system
        /// </summary>
        /// <param name="companyID">CompanyID</param>
        /// <param name="groupInfo">Group information for Iser</param>
        public DBOperationStatus AddPatientGroup(int companyID, PatientGroup groupInfo)
        {
            DBOperationStatus retVal = DBOperationStatus.Failure;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("dbo.InsertPatientGroups"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@GroupName", SqlDbType.NVarChar, groupInfo.Name);

                    DBEncore.ExecuteNonQuery(cmd);
                    retVal = DBOperationStatus.Success;
                }
            }
            catch (SqlException ex)
            {
                // SQL Server error 2601 is the duplicate-key error for a unique index, so an
                // insert that collides with an existing key returns ConstraintViolation, while any
                // other SQL error leaves Failure. Both paths log the error.
                if(ex.Number == 2601)
                    retVal = DBOperationStatus.ConstraintViolation;

                Log.LogError(string.Format("Could not add PatientGroup : {0} ", groupInfo.Name),ex,typeof(AppConfigDataAccess));
            }
            catch(System.Exception ex)
            {
                Log.LogError(string.Format("Could not add PatientGroup : {0} ", groupInfo.Name), ex, typeof(AppConfigDataAccess));
            }

            return retVal;
        }

        /// <summary>
        ///     Updates Patient Group Information
        /// </summary>
        /// <param name="groupInfo"></param>
        public DBOperationStatus UpdatePatientGroup(PatientGroup groupInfo)
        {
            DBOperationStatus retVal = DBOperationStatus.Failure;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("dbo.UpdatePatientGroups"))
                {
                    cmd.AddInParameter("@GroupID", SqlDbType.Int, groupInfo.ID);
                    cmd.AddInParameter("@GroupName", SqlDbType.NVarChar, groupInfo.Name);

                    DBEncore.ExecuteNonQuery(cmd);
                    retVal = DBOperationStatus.Success;
                }
            }
            catch (SqlException ex)
            {
                if(ex.Number == 2601)
                    retVal = DBOperationStatus.ConstraintViolation;

                Log.LogError(string.Format("Could not update PatientGroup ID : {0}  ", groupInfo.ID), ex, typeof(AppConfigDataAccess));
            }
            catch (System.Exception ex)
            {
                Log.LogError(string.Format("Could not update PatientGroup ID : {0}  ", groupInfo.ID), ex, typeof(AppConfigDataAccess));
            }

            return retVal;
        }

        /// <summary>
        ///     Deletes a patient group
        /// </summary>
        /// <param name="groupID">GroupID</param>
        public void DeletePatientGroup(int companyID, int groupID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("dbo.DeletePatientGroups"))
                {
                    cmd.AddInParameter("@GroupID", SqlDbType.Int, groupID);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(string.Format("Could not Delete PatientGroup ID : {0}  ", groupID), ex);
            }
        }

        /// <summary>
        ///     Gets the dependency counts for a sleep lab.
        /// </summary>
        /// <param name="sld">Sleep lab dependencies.</param>
        public SleepLabDependancies GetSleepLabDependencyCounts(SleepLabDependancies sld)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSleepLabDependencyCounts"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, sld.ParentCompanyID);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, sld.ID);
                    cmd.AddOutParameter("@AuthorizedCompaniesCount", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@CompanyUserCount", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@ExternalPatientCount", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(cmd);

                    sld.AuthorizationsCount = Utility.GetSafeInt(cmd.GetParameterValue("AuthorizedCompaniesCount"));
                    sld.UsersCount = Utility.GetSafeInt(cmd.GetParameterValue("companyUserCount"));
                    sld.ExternalPatientsCount = Utility.GetSafeInt(cmd.GetParameterValue("ExternalPatientCount"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get counts for sleeplab dependencies", ex);
            }

            return sld;
        }

        /// <summary>
        /// Runs ExpireAllUserPasswordsByCompany for one company ID in a single call; the method
        /// reads nothing back.
        /// </summary>
        public void ExpireAllUserPasswordsByCompany(int companyID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("ExpireAllUserPasswordsByCompany"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(string.Format("Could not reset user passwords for CompanyID : {0}", companyID), ex);
            }
        }

        /// <summary>
        /// Publishes PCM change events after a reset. The Join keeps each PCM definition that also
        /// appears in definitions, comparing them by SettingDefinition's equality, and is used only
        /// to ask whether that overlap is empty. For example resetting PCMMessage at Office level
        /// for office 9 publishes one office event, while resetting only non-PCM definitions
        /// publishes nothing.
        /// </summary>
        private void OnEntitySettingsChanged(IEnumerable<SettingDefinition> definitions, EntityHierarchyLevel entityHierarchyLevel, int entityId)
        {
            var pcmSettingDefinitions = GetPcmHomeCareProviderSettingDefinitions();

            var changedPcmSettingDefinitions = pcmSettingDefinitions.Join(definitions, definition => definition, definition => definition, (left, right) => left);

            if (!changedPcmSettingDefinitions.Any())
            {
                return;
            }

            // Only Company and Office levels publish; any other hierarchy level falls through the
            // switch, which has no default, and sends nothing even when PCM definitions were
            // reset.
            switch (entityHierarchyLevel)
            {
                case EntityHierarchyLevel.Company:
                    {
                        PublishCompanyHomeCareProviderInfoChangedEvent(entityId);

                        break;
                    }
                case EntityHierarchyLevel.Office:
                    {
                        PublishOfficeHomeCareProviderInfoChangedEvent(entityId);

                        break;
                    }
            }
        }

        /// <summary>
        /// Publishes after a save: it picks the PCM settings out of the saved collection, keeps
        /// those still flagged new or modified, and sends one event per distinct company ID and one
        /// per distinct office ID. For example three changed PCM settings for company 4 and one for
        /// office 9 produce one company event for 4 and one office event for 9.
        /// </summary>
        private void OnEntitySettingsChanged(EntitySettings settings)
        {
            var pcmSettingDefinitions = GetPcmHomeCareProviderSettingDefinitions();

            var pcmSettings = settings.GetSettingsByDefinitions(pcmSettingDefinitions);

            // Distinct folds several changed PCM settings of the same entity into a single event.
            // These queries are lazy and only run when the foreach loops below enumerate them.
            var companyIds = pcmSettings.Where(o => o.Level == EntityHierarchyLevel.Company && (o.IsNew || o.WasModified)).Select(o => o.EntityId).Distinct();

            var officeIds = pcmSettings.Where(o => o.Level == EntityHierarchyLevel.Office && (o.IsNew || o.WasModified)).Select(o => o.EntityId).Distinct();

            foreach (var companyId in companyIds)
            {
                PublishCompanyHomeCareProviderInfoChangedEvent(companyId);
            }
            foreach (var officeId in officeIds)
            {
                PublishOfficeHomeCareProviderInfoChangedEvent(officeId);
            }
        }


        /// <summary>
        /// Fetches the company's GUID with a database call before publishing, since the event is
        /// constructed from the GUID rather than from the numeric ID.
        /// </summary>
        private void PublishCompanyHomeCareProviderInfoChangedEvent(int companyId)
        {
            Guid companyGuid = GetCompanyGuidById(companyId);

            EventPublisher.Publish(new CompanyHomeCareProviderInfoChangedEvent(companyGuid));
        }

        /// <summary>
        /// Needs three lookups per office: the company ID that owns the office, that company's GUID
        /// and the office's own GUID, the first and last through OfficeDataAccess. The event then
        /// carries both GUIDs.
        /// </summary>
        private void PublishOfficeHomeCareProviderInfoChangedEvent(int officeId)
        {
            Guid companyGuid = GetCompanyGuidById(OfficeDataAccess.GetCompanyIdByOfficeId(officeId));

            Guid officeGuid = OfficeDataAccess.GetOfficeGuidById(officeId);

            EventPublisher.Publish(new OfficeHomeCareProviderInfoChangedEvent(companyGuid, officeGuid));
        }

        /// <summary>
        /// Lists the six PCM definitions whose changes trigger the events. As an iterator it yields
        /// them afresh on each enumeration, and adding a definition here makes both
        /// OnEntitySettingsChanged overloads react to it.
        /// </summary>
        private static IEnumerable<SettingDefinition> GetPcmHomeCareProviderSettingDefinitions()
        {
            yield return EntitySettingDefinitions.PCMDisplayName;
            yield return EntitySettingDefinitions.PCMMessage;
            yield return EntitySettingDefinitions.PCMAllowPhoneHelp;
            yield return EntitySettingDefinitions.PCMHelpPhone;
            yield return EntitySettingDefinitions.PCMAllowEmailHelp;
            yield return EntitySettingDefinitions.PCMHelpEmail;
        }

        /// <summary>
        /// Assigned once in the constructor; the private setter means no code outside this class
        /// can replace it.
        /// </summary>
        private IEventPublisher EventPublisher { get; set; }

        /// <summary>
        /// Assigned once in the constructor from DIContext and used only for the office-to-company
        /// and office GUID lookups when publishing office events.
        /// </summary>
        private IOfficeDataAccess OfficeDataAccess { get; set; }
    }
}
