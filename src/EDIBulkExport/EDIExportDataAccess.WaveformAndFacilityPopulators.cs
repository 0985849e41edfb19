/*
 * Reads rows from the Encore database into EDI export data containers for waveform channels,
 * accessory prescriptions, notes, facility and insurance mappings, offices and sleep labs.
 * GetClinicianForCompany is the only member that runs its own query and manages the connection;
 * the static populators take an IDataReader that the caller has already executed. The waveform,
 * prescription and note populators read only the reader's current row, so the caller must call
 * Read first. The facility, insurance, office and sleep lab populators call Read themselves and
 * consume the rest of the result set into a list. Errors inside each try block are rethrown as
 * DataAccessException with the original as the inner exception. The version-aware populators
 * decide from the schema major and minor version whether the ExternalID column exists, while the
 * variants with a "2" suffix always read that column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.EDI.DataContainers;
using Encore.DAL.Serialization;
using Encore.DataContainers;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.Reminder;
using Encore.DAL.Interface.EPBulkExport;
using Encore.Logger;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;
using Zentevik.Obtedex.TherapyDataContainers.Serialization;
using Compression;
using Zentevik.Obtedex.TherapyDataContainers.PTD;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// Provide access to the Encore Database for EDIExport operations.
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region Users

        /// <summary>
        /// Fetch office admin user for a company
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public string GetClinicianForCompany(int companyID)
        {
            // Stays null when the query matches no row, so callers must handle a null return
            // rather than an exception for a company without a matching user.
            string userName = null;
            try
            {
                // Users is joined to Person on both company and ID, so a user only matches a
                // person record in the same company, and then filtered through PersonRole to rows
                // whose role ID is 1. The NOLOCK hints read without taking shared locks, so the
                // result can include uncommitted changes.
                string sql = @"SELECT	Users.UserName
                    FROM	dbo.Users WITH(NOLOCK)
		                INNER JOIN dbo.Person WITH(NOLOCK) ON Users.CompanyID = Person.CompanyID 
										AND Users.UserID = Person.PersonID
		                INNER JOIN dbo.PersonRole WITH(NOLOCK) ON Person.PersonID = PersonRole.PersonID
		                INNER JOIN dbo.[Role] WITH(NOLOCK) ON [Role].RoleID = PersonRole.RoleID
                    WHERE	[Role].RoleID = 1 AND Person.CompanyID = @CompanyID";
                using (ISqlCommandWrapper wrapper = this.DBEncore.CreateCommand(CommandType.Text, sql))
                {
                    // The company ID goes in as a typed parameter instead of being concatenated
                    // into the SQL text.
                    wrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    using (IDataReader dr = this.DBEncore.GetDataReader(wrapper))
                    {
                        // The loop body breaks after the first row, so at most one user name is
                        // returned. With no ORDER BY, the row chosen when several users match
                        // depends on the query plan.
                        while (dr.Read())
                        {
                            userName = Utility.GetSafeString(dr["UserName"]);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including in command creation or the reader, is wrapped with the
                // company ID added to the message.
                throw new DataAccessException("Unable to find office admin users for company " + companyID, ex);
            }
            finally
            {
                // Runs on both success and failure, after the using blocks have already disposed
                // the reader and the command.
                this.DBEncore.Disconnect();
            }
            return userName;
        }

        #endregion

        #region Equipment

        #region DataPoint

        #region Populate

        #endregion

        #endregion

        #region WaveForm

        #region Populate

        /// <summary>
        /// Populated the wave form data
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        static List<Channel> PopulateWaveFormDataList(IDataReader dr)
        {
            // This read sits outside the try block, so a missing column or bad value here reaches
            // the caller without the "Unable to populate the waveform data" wrapping.
            CompressionTypes compType = (CompressionTypes)Utility.GetSafeInt(dr["CompressionTypeID"]);
            // Holds the decompressed bytes together with the version and serialized type that the
            // deserializer needs to interpret them.
            ImEncoreVersioned imEncoreVersioned = new ImEncoreVersioned();
            // Channel
            List<Channel> channel = new List<Channel>();
            try
            {
                // Only the Invalid member is rejected here; any other cast value, including one
                // not defined in the enum, is passed to Decompress to handle.
                if (compType != CompressionTypes.Invalid)
                {
                    // The cast to byte[] requires a non-null WaveFormData column; a DBNull value
                    // throws InvalidCastException, which the catch below wraps.
                    imEncoreVersioned.SerializedData = Compression.Compression.Decompress((byte[])dr["WaveFormData"], compType);
                }
                else
                {
                    // This exception is caught by the catch block of the same method and wrapped
                    // again, so callers see the general populate message with this one as the
                    // inner exception.
                    throw new DataAccessException("Invalid Compression type encountered while exporting WaverForm Data");
                }
                imEncoreVersioned.Version = Utility.GetSafeInt(dr["Version"]);
                imEncoreVersioned.VersionedType = (Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes)Utility.GetSafeInt(dr["SerializedType"]);
                // DeSerializeChannels fills the list passed by ref and reports the outcome as a
                // status rather than throwing, so a non-success status is turned into an exception
                // here.
                Encore.DAL.Serialization.EncoreSerializationStatus status = Zentevik.Obtedex.TherapyDataContainers.Serialization.EncoreTypeSerializer.DeSerializeChannels(imEncoreVersioned, ref channel);
                if (status!=EncoreSerializationStatus.Success)
                {
                    throw new DataAccessException("Unable to deserialize wave form data");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the waveform data", ex);
            }
            // Reached only when decompression and deserialization both succeed.
            return channel;
        }

        /// <summary>
        /// Single-channel counterpart of PopulateWaveFormDataList. It reads the same columns from
        /// the current row but calls DeSerializeChannel, which returns one Channel through an out
        /// parameter.
        /// </summary>
        static Channel PopulateWaveFormDataSingle(IDataReader dr)
        {
            CompressionTypes compType = (CompressionTypes)Utility.GetSafeInt(dr["CompressionTypeID"]);
            ImEncoreVersioned imEncoreVersioned = new ImEncoreVersioned();
            // Channel
            Channel channel;
            try
            {
                if (compType != CompressionTypes.Invalid)
                {
                    imEncoreVersioned.SerializedData = Compression.Compression.Decompress((byte[])dr["WaveFormData"], compType);
                }
                else
                {
                    throw new DataAccessException("Invalid Compression type encountered while exporting WaverForm Data");
                }
                imEncoreVersioned.Version = Utility.GetSafeInt(dr["Version"]);
                imEncoreVersioned.VersionedType = (Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes)Utility.GetSafeInt(dr["SerializedType"]);
                // Every path that does not assign channel through this out parameter throws, which
                // is why channel is definitely assigned at the return.
                Encore.DAL.Serialization.EncoreSerializationStatus status = Zentevik.Obtedex.TherapyDataContainers.Serialization.EncoreTypeSerializer.DeSerializeChannel(imEncoreVersioned, out channel);
                if (status != EncoreSerializationStatus.Success)
                {
                    // Like the list version, this throw is caught below and wrapped again with the
                    // general waveform message.
                    throw new DataAccessException("Unable to deserialize wave form data");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the waveform data", ex);
            }
            return channel;
        }
        /// <summary>
        /// Populated the wave form data
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        static List<Channel> PopulateWaveFormData21(IDataReader dr)
        {
           
            // Unlike the other waveform populators, this one reads a Boolean Compressed column
            // instead of a compression type ID. true selects GZip, and false or a null value
            // (assuming GetSafeBoolean maps it to false) treats the stored bytes as already
            // uncompressed.
            bool compType = Utility.GetSafeBoolean(dr["Compressed"]);
            ImEncoreVersioned imEncoreVersioned = new ImEncoreVersioned();
            // Channel
            List<Channel> channel = new List<Channel>();
            try
            {
                if (compType)
                {
                    imEncoreVersioned.SerializedData = Compression.Compression.Decompress((byte[])dr["WaveFormData"], CompressionTypes.GZip);
                }
                else
                {
                    // Uncompressed data is used as-is; there is no Invalid check here, so every
                    // row reaches the deserializer.
                    imEncoreVersioned.SerializedData = (byte[])dr["WaveFormData"];
                }
               
                imEncoreVersioned.Version = Utility.GetSafeInt(dr["Version"]);
                imEncoreVersioned.VersionedType = (Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes)Utility.GetSafeInt(dr["SerializedType"]);
                // The same status check as the list version follows, so a failed deserialization
                // still ends in the wrapped DataAccessException.
                Encore.DAL.Serialization.EncoreSerializationStatus status = Zentevik.Obtedex.TherapyDataContainers.Serialization.EncoreTypeSerializer.DeSerializeChannels(imEncoreVersioned, ref channel);
                if (status != EncoreSerializationStatus.Success)
                {
                    throw new DataAccessException("Unable to deserialize wave form data");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the waveform data", ex);
            }
            return channel;
        }

        #endregion

        #endregion

        #endregion

        #region Interaction

        #region Populate

        /// <summary>
        /// Populates the given data reader into a Accessory Prescription Data Transfer Object
        /// </summary>
        /// <param name="dr">A valid DataReader</param>
        /// <returns>Accessory Prescription Data Transfer Object</returns>
        private static AccessoryPrescriptionDT PopulateAccessoryPrescription(IDataReader dr)
        {
            // Reads the current row only. This variant is for result sets that carry no
            // EquipmentGUID column, so that field is fixed to Guid.Empty.
            AccessoryPrescriptionDT interactionInfo = new AccessoryPrescriptionDT();

            try
            {
                // Casting an int to an enum does not validate it, so an ID with no matching member
                // passes through as an undefined enum value instead of failing.
                interactionInfo.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                interactionInfo.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                interactionInfo.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                interactionInfo.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);

                interactionInfo.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                interactionInfo.Description = Utility.GetSafeString(dr["Description"]);
                interactionInfo.EquipmentType2 = (EquipmentType)Utility.GetSafeInt(dr["EquipmentTypeID"]);
                interactionInfo.Comments = Utility.GetSafeString(dr["Comments"]);
                interactionInfo.PrescribedBy = Utility.GetSafeGuid(dr["PrescribedByGuid"]);
                interactionInfo.SerialNumber_LotNumber = Utility.GetSafeString(dr["SerialNumber"]);
                // Guid.Empty here tells consumers of this variant apart from
                // PopulateAccessoryPrescription2, which fills the field from the row.
                interactionInfo.EquipmentGUID = Guid.Empty;
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate accessory prescription", ex);
            }

            return interactionInfo;
        }
         /// <summary>
         /// Identical to PopulateAccessoryPrescription except that EquipmentGUID is read from the
         /// row, so the result set must include that column or the lookup throws and is wrapped.
         /// </summary>
         private static AccessoryPrescriptionDT PopulateAccessoryPrescription2(IDataReader dr)
        {
            AccessoryPrescriptionDT interactionInfo = new AccessoryPrescriptionDT();

            try
            {
                interactionInfo.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                interactionInfo.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                interactionInfo.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                interactionInfo.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);

                interactionInfo.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                interactionInfo.Description = Utility.GetSafeString(dr["Description"]);
                interactionInfo.EquipmentType2 = (EquipmentType)Utility.GetSafeInt(dr["EquipmentTypeID"]);
                interactionInfo.Comments = Utility.GetSafeString(dr["Comments"]);
                interactionInfo.PrescribedBy = Utility.GetSafeGuid(dr["PrescribedByGuid"]);
                interactionInfo.SerialNumber_LotNumber = Utility.GetSafeString(dr["SerialNumber"]);
                // The only line that differs from the first variant; any change to the shared
                // column list has to be made in both methods.
                interactionInfo.EquipmentGUID = Utility.GetSafeGuid(dr["EquipmentGUID"]);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate accessory prescription", ex);
            }

            return interactionInfo;
        }
        #endregion

        #endregion

        #region Reminders

        #region Populate

        /// <summary>
        /// Populates the given data reader into a Note Data Transfer Object
        /// </summary>
        /// <param name="dr">A valid DataReader</param>
        /// <returns>Note Data Transfer Object</returns>
        private static NoteDT PopulateNote(IDataReader dr)
        {
            // Reads the current row into a NoteDT; the caller must already have advanced the
            // reader.
            NoteDT noteInfo = new NoteDT();

            try
            {
                noteInfo.NoteType = Utility.GetSafeInt(dr["NoteTypeID"]);
                noteInfo.ToUserGuid = Utility.GetSafeGuid(dr["toUserGuid"]);
                noteInfo.FromUserGuid = Utility.GetSafeGuid(dr["FromUserGuid"]);
                noteInfo.NoteText = Utility.GetSafeString(dr["NoteText"]);
                noteInfo.DateCreated = Utility.GetSafeDateTime(dr["DateCreated"]);
                // The note's GUID column is stored as the string entity ID, matching how the
                // prescription populators fill EntityId.
                noteInfo.EntityID = Utility.GetSafeString(dr["NoteGUID"]);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the note.", ex);
            }
            return noteInfo;
        }

        #endregion

        #endregion

        #region Capabilities

        #region Populate

        #endregion

        #endregion


        #region Office

        /// <summary>
        /// Helper function that populates the Facility Mapping DTO from the Database Provided
        /// </summary>
        /// <param name="dr">Data Reader from which the facility mappings need to be populated</param>
        /// <returns>Facility Mapping DTOs</returns>
        private static IList<FacilityMapping> PopulateFacilityMapping(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            // Consumes all remaining rows. The version check runs inside the loop, so an
            // unsupported version with an empty result set returns an empty list instead of
            // throwing.
            IList<FacilityMapping> facilities = new List<FacilityMapping>();
            try
            {
                while (dr.Read())
                {
                    FacilityMapping facilityMapping = new FacilityMapping();

                    facilityMapping.Name = Utility.GetSafeString(dr["OfficeName"]);
                    facilityMapping.FacilityGUID = Utility.GetSafeGuid(dr["OfficeGUID"]);
                    facilityMapping.FacilityID = Utility.GetSafeInt(dr["OfficeID"]);

                    // ReferringOfficeMapping column doesn't exist in some schema released on the field 
                    if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
                    {
                        facilityMapping.ExternalID = String.Empty;
                    }
                    else if ((dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4)))
                    {
                        facilityMapping.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        // Thrown on the first row for an unsupported version; the catch below
                        // wraps it again with the general mapping message.
                        throw new DataAccessException("Invalid database schema version encountered. Cannot retrieve Facility mappings. " +
                             "DBMajor Version : " + dbMajorVersion +
                             " DBMinorVersion : " + dbMinorVersion);
                    }

                    facilities.Add(facilityMapping);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the faclity mapping", ex);
            }
            return facilities;
        }

        /// <summary>
        /// Variant without version checks that always reads ExternalID, so it needs a result set
        /// that contains that column.
        /// </summary>
        private static IList<FacilityMapping> PopulateFacilityMapping2(IDataReader dr)
        {
            IList<FacilityMapping> facilities = new List<FacilityMapping>();
            try
            {
                while (dr.Read())
                {
                    facilities.Add(new FacilityMapping()
                        {
                            Name = Utility.GetSafeString(dr["OfficeName"]),
                            FacilityGUID = Utility.GetSafeGuid(dr["OfficeGUID"]),
                            FacilityID = Utility.GetSafeInt(dr["OfficeID"]),
                            ExternalID = Utility.GetSafeString(dr["ExternalID"])
                        });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the faclity mapping", ex);
            }
            return facilities;
        }

        /// <summary>
        /// Maps insurance provider rows into the same FacilityMapping shape as offices. The name
        /// joins provider and plan, so "X" and "Y" become "X - Y".
        /// </summary>
        private static IList<FacilityMapping> PopulateFacilityMapping_Insurance(IDataReader dr)
        {
            IList<FacilityMapping> facilities = new List<FacilityMapping>();
            try
            {
                while (dr.Read())
                {
                    facilities.Add(new FacilityMapping()
                        {
                            Name = Utility.GetSafeString(dr["Name"]) + " - " + Utility.GetSafeString(dr["PlanName"]),
                            FacilityGUID = Utility.GetSafeGuid(dr["InsuranceProviderGUID"]),
                            FacilityID = Utility.GetSafeInt(dr["InsuranceProviderID"]),
                            ExternalID = String.Empty
                        });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the faclity mapping", ex);
            }
            return facilities;
        }

        /// <summary>
        /// Same mapping as PopulateFacilityMapping_Insurance except that ExternalID is read from
        /// the row, so that column must be present.
        /// </summary>
        private static IList<FacilityMapping> PopulateFacilityMapping_Insurance2(IDataReader dr)
        {
            IList<FacilityMapping> facilities = new List<FacilityMapping>();
            try
            {
                while (dr.Read())
                {
                    facilities.Add(new FacilityMapping()
                        {
                            Name = Utility.GetSafeString(dr["Name"]) + " - " + Utility.GetSafeString(dr["PlanName"]),
                            FacilityGUID = Utility.GetSafeGuid(dr["InsuranceProviderGUID"]),
                            FacilityID = Utility.GetSafeInt(dr["InsuranceProviderID"]),
                            ExternalID = Utility.GetSafeString(dr["ExternalID"])
                        });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the faclity mapping", ex);
            }
            return facilities;
        }

        /// <summary>
        /// Helper function that populates the office Info Data Transfer Object, from the Database Provided
        /// </summary>
        /// <param name="dr">Data Reader from which the office info needs to be populated</param>
        /// <returns>OfficeInfo Data Transfer Object</returns>
        private static IList<Office> PopulateOffice(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            // Consumes all remaining rows into Office objects, applying the same schema version
            // rule for ExternalID as PopulateFacilityMapping.
            IList<Office> officeInfoDT = new List<Office>();

            try
            {
                while (dr.Read())
                {
                    Office officeDT = new Office();

                    // The stored flag marks deletion, so it is inverted: a Deleted value of true
                    // gives an inactive office.
                    officeDT.Active = !(Utility.GetSafeBoolean(dr["Deleted"]));
                    officeDT.Address1 = Utility.GetSafeString(dr["Address1"]);
                    officeDT.Address2 = Utility.GetSafeString(dr["Address2"]);
                    officeDT.AlternatePhone = Utility.GetSafeString(dr["AlternatePhone"]);
                    officeDT.City = Utility.GetSafeString(dr["City"]);
                    officeDT.ContactName = Utility.GetSafeString(dr["ContactName"]);
                    officeDT.Country = Utility.GetSafeString(dr["Country"]);
                    officeDT.Email = Utility.GetSafeString(dr["EMail"]);
                    // The GUID is stored as its string form (the hyphenated default format), not
                    // as a Guid.
                    officeDT.EntityId = Utility.GetSafeGuid(dr["OfficeGUID"]).ToString();
                    officeDT.Fax = Utility.GetSafeString(dr["Fax"]);
                    officeDT.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                    officeDT.OfficeName = Utility.GetSafeString(dr["OfficeName"]);
                    // As with other enum casts here, an unknown OfficeTypeID is not rejected and
                    // becomes an undefined OfficeType value.
                    officeDT.OfficeType = (OfficeType)Utility.GetSafeInt(dr["OfficeTypeID"]);
                    officeDT.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                    officeDT.State = Utility.GetSafeString(dr["State"]);
                    officeDT.TimeZone = (Encore.EDI.DataContainers.TimeZones)Utility.GetSafeInt(dr["TimeZoneID"]);
                    officeDT.Url = Utility.GetSafeString(dr["URL"]);
                    officeDT.WorkPhone = Utility.GetSafeString(dr["WorkPhone"]);

                    // ReferringOfficeMapping column doesn't exist in some schema released on the field 
                    if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
                    {
                        officeDT.ExternalID = String.Empty;
                    }
                    else if ((dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4)))
                    {
                        officeDT.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        // Wrapped again by the catch below, so the version details appear only in
                        // the inner exception.
                        throw new DataAccessException("Invalid database schema version encountered while populating office data container. " +
                            "DBMajorVersion : " + dbMajorVersion +
                            " DBMinorVersion : " + dbMinorVersion);
                    }

                    officeInfoDT.Add(officeDT);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the office.", ex);
            }
            return officeInfoDT;
        }

        /// <summary>
        /// Builds SleepLab objects from office rows, using the same columns as PopulateOffice
        /// except OfficeTypeID. OfficeName is placed in SleepLabName, and the external ID is always
        /// empty because no version check or ExternalID read is done.
        /// </summary>
        private static IList<SleepLab> PopulateOffice_SleepLab(IDataReader dr)
        {
            IList<SleepLab> officeInfoDT = new List<SleepLab>();

            try
            {
                while (dr.Read())
                {
                    officeInfoDT.Add(new SleepLab()
                    {
                        Active = !(Utility.GetSafeBoolean(dr["Deleted"])),
                        Address1 = Utility.GetSafeString(dr["Address1"]),
                        Address2 = Utility.GetSafeString(dr["Address2"]),
                        AlternatePhone = Utility.GetSafeString(dr["AlternatePhone"]),
                        City = Utility.GetSafeString(dr["City"]),
                        ContactName = Utility.GetSafeString(dr["ContactName"]),
                        Country = Utility.GetSafeString(dr["Country"]),
                        Email = Utility.GetSafeString(dr["EMail"]),
                        EntityId = Utility.GetSafeGuid(dr["OfficeGUID"]).ToString(),
                        Fax = Utility.GetSafeString(dr["Fax"]),
                        LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]),
                        SleepLabName = Utility.GetSafeString(dr["OfficeName"]),
                        PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                        State = Utility.GetSafeString(dr["State"]),
                        TimeZone = (Encore.EDI.DataContainers.TimeZones)Utility.GetSafeInt(dr["TimeZoneID"]),
                        Url = Utility.GetSafeString(dr["URL"]),
                        WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                        CompanySleepLabExternalID = String.Empty
                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the office.", ex);
            }
            return officeInfoDT;
        }

        /// <summary>
        /// Same as PopulateOffice_SleepLab but reads ExternalID into CompanySleepLabExternalID, so
        /// the result set must include that column.
        /// </summary>
        private static IList<SleepLab> PopulateOffice_SleepLab2(IDataReader dr)
        {
            IList<SleepLab> officeInfoDT = new List<SleepLab>();

            try
            {
                while (dr.Read())
                {
                    officeInfoDT.Add(new SleepLab()
                    {
                        Active = !(Utility.GetSafeBoolean(dr["Deleted"])),
                        Address1 = Utility.GetSafeString(dr["Address1"]),
                        Address2 = Utility.GetSafeString(dr["Address2"]),
                        AlternatePhone = Utility.GetSafeString(dr["AlternatePhone"]),
                        City = Utility.GetSafeString(dr["City"]),
                        ContactName = Utility.GetSafeString(dr["ContactName"]),
                        Country = Utility.GetSafeString(dr["Country"]),
                        Email = Utility.GetSafeString(dr["EMail"]),
                        EntityId = Utility.GetSafeGuid(dr["OfficeGUID"]).ToString(),
                        Fax = Utility.GetSafeString(dr["Fax"]),
                        LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]),
                        SleepLabName = Utility.GetSafeString(dr["OfficeName"]),
                        PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                        State = Utility.GetSafeString(dr["State"]),
                        TimeZone = (Encore.EDI.DataContainers.TimeZones)Utility.GetSafeInt(dr["TimeZoneID"]),
                        Url = Utility.GetSafeString(dr["URL"]),
                        WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                        CompanySleepLabExternalID = Utility.GetSafeString(dr["ExternalID"])
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Uses the same message as the office populators, so the inner exception is what
                // tells a sleep lab failure apart from an office failure.
                throw new DataAccessException("Unable to populate the office.", ex);
            }
            return officeInfoDT;
        }

        #endregion
    }
}
