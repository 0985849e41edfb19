/*
 * Turns rows from an IDataReader into the export data containers: users, physicians, physician
 * mappings, insurance providers, patient mappings, accessory mappings, equipment, prescription
 * history entries and device settings. The list builders call Read until the reader runs out and
 * return one object per row, so an empty result gives an empty list. The prescription-history and
 * device-setting builders read only the current row, so the caller must position the reader first.
 * Most entity kinds come in a pair: the plain form sets ExternalID, and for equipment also
 * EquipmentGUID, to empty values, while the form ending in 2 reads those columns from the row.
 * Each builder wraps any failure in a DataAccessException that keeps the original as its inner
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Encore.DataContainers;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DataContainers;
using Encore.EDI.DataContainers;
using EncoreRoleType = Encore.DataContainers.Security.EncoreRoleType;
using Encore.EDI.DataContainers.Types.People ;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.Insurance;
using Encore.EDI.DataContainers.Types.Prescription;
using Encore.DataContainers.Prescription;
using Encore.EDI.DataContainers.Types.Interaction ;
using Encore.Exception ;
using Encore.SqlServer.Contract ;
using Encore.Utilities;


namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// Implements the <see cref="Encore.DAL.Interface.EPBulkExport.IEDIExportDataAccess"/> interface.
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Works in two passes. The first pass reads every row into a User and picks how to fill
        /// ExternalID from the schema version. The second pass runs after the reader is used up and
        /// fetches roles for each user through one shared UserDataAccess. Roles are looked up only
        /// after every row has been read.
        /// </summary>
        private static IList<User> PopulateUser2(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            IList<User> ret = new List<User>();

            try
            {
                while (dr.Read())
                {
                    User temp = new User();
                    // The row stores a Deleted flag, so Active is its inverse: Deleted true gives
                    // Active false.
                    temp.Active = !Utility.GetSafeBoolean(dr["Deleted"]);
                    temp.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    temp.LastName = Utility.GetSafeString(dr["LastName"]);
                    temp.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    temp.Title = Utility.GetSafeString(dr["Title"]);
                    // EntityId holds the string form of the PersonGUID column.
                    temp.EntityId = Utility.GetSafeGuid(dr["PersonGUID"]).ToString();
                    temp.UserName = Utility.GetSafeString(dr["UserName"]);
                    temp.LastUpdate = Utility.GetSafeDateTime(dr["DateUpdated"]);
                    temp.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);

                    // Schema 2.1, 2.2 and 2.3 give an empty ExternalID, and the column is not
                    // read. Schema 2.4, or any major version above 2, reads the ExternalID column.
                    // Anything else throws; for example 2.0 or 1.5 falls to the else branch.
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        temp.ExternalID = String.Empty;
                    }
                    else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
                    {
                        temp.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        // This throw is inside the try, so the catch below rewraps it as "Unable
                        // to populate the user." and keeps this exception as the inner one.
                        throw new DataAccessException("Invalid Database schema encountered. DBMajorVersion : " +
                                dbMajorVersion + " DBMinorVersion : " + dbMinorVersion);
                    }
                    ret.Add(temp);
                }
                // A single UserDataAccess serves every role lookup and is disposed once all users
                // have their roles.
                using (UserDataAccess uda = new UserDataAccess())
                {
                    foreach (User user in ret)
                    {
                        // Every user gets a new, non-null role list, even one with no user name,
                        // so callers can enumerate UserRoles without a null check.
                        user.UserRoles = new List<EncoreRoleType>();
                        // GetUserRoles is called only for users with a non-empty UserName. For
                        // example, three rows where one has an empty name make two role lookups.
                        if (!(string.IsNullOrEmpty(user.UserName)))
                        {
                            IList<EncoreRoleType> roles = uda.GetUserRoles(user.UserName);
                            foreach (EncoreRoleType role in roles)
                            {
                                user.UserRoles.Add(role);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // This catches reader errors, the schema-version error and role-lookup errors, and
                // reports them all under one message.
                throw new DataAccessException("Unable to populate the user.", ex);
            }

            return ret;
        }

        /// <summary>
        /// Builds physician mappings without reading an ExternalID column, so the result set does
        /// not need that column, and each mapping's ExternalID is an empty string.
        /// </summary>
        private static IList<PhysicianMapping> PopulatePhysicianMapping(IDataReader dr)
        {
            IList<PhysicianMapping> ret = new List<PhysicianMapping>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(
                        new PhysicianMapping
                        {
                            FirstName = Utility.GetSafeString(dr["FirstName"]),
                            LastName = Utility.GetSafeString(dr["LastName"]),
                            PhysicianGUID = Utility.GetSafeGuid(dr["PhysicianGUID"]),
                            Title = Utility.GetSafeString(dr["Title"]),
                            Upin = Utility.GetSafeString(dr["UPIN"]),
                            PhysicianID = Utility.GetSafeInt(dr["PersonID"]),
                            ExternalID = String.Empty
                        }
                    );
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the physician mapping", ex);
            }

            return ret;
        }

        /// <summary>
        /// Same mapping as PopulatePhysicianMapping, but ExternalID is read from the row, so the
        /// result set must include an ExternalID column.
        /// </summary>
        private static IList<PhysicianMapping> PopulatePhysicianMapping2(IDataReader dr)
        {
            IList<PhysicianMapping> ret = new List<PhysicianMapping>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(
                        new PhysicianMapping
                        {
                            FirstName = Utility.GetSafeString(dr["FirstName"]),
                            LastName = Utility.GetSafeString(dr["LastName"]),
                            PhysicianGUID = Utility.GetSafeGuid(dr["PhysicianGUID"]),
                            Title = Utility.GetSafeString(dr["Title"]),
                            Upin = Utility.GetSafeString(dr["UPIN"]),
                            PhysicianID = Utility.GetSafeInt(dr["PersonID"]),
                            ExternalID = Utility.GetSafeString(dr["ExternalID"]),                           

                        }
                    );
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the physician mapping", ex);
            }

            return ret;
        }

        /// <summary>
        /// Builds full physician records, inverting Deleted into Active. CompanyPhysicianExternalID
        /// is set to an empty string because no ExternalID column is read here.
        /// </summary>
        private static IList<Physician> PopulatePhysician(IDataReader dr)
        {
            IList<Physician> ret = new List<Physician>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(
                        new Physician
                        {
                            Active = !Utility.GetSafeBoolean(dr["Deleted"]),
                            Address1 = Utility.GetSafeString(dr["Address1"]),
                            Address2 = Utility.GetSafeString(dr["Address2"]),
                            City = Utility.GetSafeString(dr["City"]),
                            Country = Utility.GetSafeString(dr["Country"]),
                            Email = Utility.GetSafeString(dr["Email"]),
                            EntityId = Utility.GetSafeGuid(dr["PhysicianGUID"]).ToString(),
                            Fax = Utility.GetSafeString(dr["Fax"]),
                            FirstName = Utility.GetSafeString(dr["FirstName"]),
                            GroupPractice = Utility.GetSafeString(dr["GroupPractice"]),
                            HospitalAffiliation = Utility.GetSafeString(dr["HospitalAffiliation"]),
                            LastName = Utility.GetSafeString(dr["LastName"]),
                            LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]),
                            MiddleName = Utility.GetSafeString(dr["MiddleName"]),
                            PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                            Specialty = Utility.GetSafeString(dr["SpecialtyDescription"]),
                            State = Utility.GetSafeString(dr["State"]),
                            Title = Utility.GetSafeString(dr["Title"]),
                            UniquePhysicianId = Utility.GetSafeString(dr["UPIN"]),
                            Url = Utility.GetSafeString(dr["URL"]),
                            WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                            SpecialtyID = Utility.GetSafeInt(dr["SpecialtyID"]),
                            CompanyPhysicianExternalID = String.Empty
                        }
                    );
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the physician", ex);
            }

            return ret;
        }

        /// <summary>
        /// Matches PopulatePhysician field for field, except that CompanyPhysicianExternalID comes
        /// from the ExternalID column, which the result set must therefore supply.
        /// </summary>
        private static IList<Physician> PopulatePhysician2(IDataReader dr)
        {
            IList<Physician> ret = new List<Physician>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(
                        new Physician
                        {
                            Active = !Utility.GetSafeBoolean(dr["Deleted"]),
                            Address1 = Utility.GetSafeString(dr["Address1"]),
                            Address2 = Utility.GetSafeString(dr["Address2"]),
                            City = Utility.GetSafeString(dr["City"]),
                            Country = Utility.GetSafeString(dr["Country"]),
                            Email = Utility.GetSafeString(dr["Email"]),
                            EntityId = Utility.GetSafeGuid(dr["PhysicianGUID"]).ToString(),
                            Fax = Utility.GetSafeString(dr["Fax"]),
                            FirstName = Utility.GetSafeString(dr["FirstName"]),
                            GroupPractice = Utility.GetSafeString(dr["GroupPractice"]),
                            HospitalAffiliation = Utility.GetSafeString(dr["HospitalAffiliation"]),
                            LastName = Utility.GetSafeString(dr["LastName"]),
                            LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]),
                            MiddleName = Utility.GetSafeString(dr["MiddleName"]),
                            PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                            Specialty = Utility.GetSafeString(dr["SpecialtyDescription"]),
                            State = Utility.GetSafeString(dr["State"]),
                            Title = Utility.GetSafeString(dr["Title"]),
                            UniquePhysicianId = Utility.GetSafeString(dr["UPIN"]),
                            Url = Utility.GetSafeString(dr["URL"]),
                            WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                            SpecialtyID = Utility.GetSafeInt(dr["SpecialtyID"]),
                            CompanyPhysicianExternalID = Utility.GetSafeString(dr["ExternalID"])
                        }
                    );
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the physician", ex);
            }

            return ret;
        }
        /// <summary>
        /// Builds insurance provider records, inverting Deleted into Active. ExternalID is not set
        /// here, so it keeps whatever default the InsuranceProvider type gives it.
        /// </summary>
        private static IList<InsuranceProvider> PopulateInsuranceProvider(IDataReader dr)
        {
            IList<InsuranceProvider> ret = new List<InsuranceProvider>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(new InsuranceProvider
                    {
                        Active = !Utility.GetSafeBoolean(dr["Deleted"]),
                        Address1 = Utility.GetSafeString(dr["Address1"]),
                        Address2 = Utility.GetSafeString(dr["Address2"]),
                        City = Utility.GetSafeString(dr["City"]),
                        ContactName = Utility.GetSafeString(dr["ContactName"]),
                        Country = Utility.GetSafeString(dr["Country"]),
                        Email = Utility.GetSafeString(dr["Email"]),
                        EntityId = Utility.GetSafeGuid(dr["InsuranceProviderGUID"]).ToString(),
                        Fax = Utility.GetSafeString(dr["Fax"]),
                        LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]),
                        Name = Utility.GetSafeString(dr["Name"]),
                        PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                        State = Utility.GetSafeString(dr["State"]),
                        Url = Utility.GetSafeString(dr["URL"]),
                        WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                        PlanName = Utility.GetSafeString(dr["PlanName"])
                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the insurance provider", ex);
            }

            return ret;
        }

        /// <summary>
        /// Matches PopulateInsuranceProvider, with ExternalID also read from the row.
        /// </summary>
        private static IList<InsuranceProvider> PopulateInsuranceProvider2(IDataReader dr)
        {
            IList<InsuranceProvider> ret = new List<InsuranceProvider>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(new InsuranceProvider
                    {
                        Active = !Utility.GetSafeBoolean(dr["Deleted"]),
                        Address1 = Utility.GetSafeString(dr["Address1"]),
                        Address2 = Utility.GetSafeString(dr["Address2"]),
                        City = Utility.GetSafeString(dr["City"]),
                        ContactName = Utility.GetSafeString(dr["ContactName"]),
                        Country = Utility.GetSafeString(dr["Country"]),
                        Email = Utility.GetSafeString(dr["Email"]),
                        EntityId = Utility.GetSafeGuid(dr["InsuranceProviderGUID"]).ToString(),
                        Fax = Utility.GetSafeString(dr["Fax"]),
                        LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]),
                        Name = Utility.GetSafeString(dr["Name"]),
                        PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                        State = Utility.GetSafeString(dr["State"]),
                        Url = Utility.GetSafeString(dr["URL"]),
                        WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                          PlanName = Utility.GetSafeString(dr["PlanName"]),
                        ExternalID = Utility.GetSafeString(dr["ExternalID"])                           
                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the insurance provider", ex);
            }

            return ret;
        }
        /// <summary>
        /// Maps patient rows. FacilityGUID comes from the OfficeGUID column, FacilityPatientID from
        /// PatientUUID, and PatientActive is the inverse of Deleted.
        /// </summary>
        private static IList<PatientMapping> PopulatePatientMapping(IDataReader dr)
        {
            IList<PatientMapping> ret = new List<PatientMapping>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(new PatientMapping
                    {
                        ClinicianGUID = Utility.GetSafeGuid(dr["ClinicianGUID"]),
                        FacilityGUID = Utility.GetSafeGuid(dr["OfficeGUID"]),
                        FacilityPatientID = Utility.GetSafeString(dr["PatientUUID"]),
                        FirstName = Utility.GetSafeString(dr["FirstName"]),
                        LastName = Utility.GetSafeString(dr["LastName"]),
                        MiddleName = Utility.GetSafeString(dr["MiddleName"]),
                        PatientActive = !Utility.GetSafeBoolean(dr["Deleted"]),
                        PatientGUID = Utility.GetSafeGuid(dr["PatientGUID"]),
                        PatientID = Utility.GetSafeInt(dr["PatientID"])
                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the patient mapping", ex);
            }

            return ret;
        }

        /// <summary>
        /// Builds accessory mappings that carry no external identity: ExternalID is empty and
        /// EquipmentGUID is Guid.Empty. The EquipmentTypeID integer is cast straight to
        /// EquipmentType, so a number with no named member still becomes an enum value without
        /// error.
        /// </summary>
        private static IList<AccessoryMapping> PopulateAccessoryMapping(IDataReader dr)
        {
            IList<AccessoryMapping> ret = new List<AccessoryMapping>();
            try
            {
                while (dr.Read())
                {
                    ret.Add(new AccessoryMapping
                    {
                        EquipmentType = (EquipmentType)Utility.GetSafeInt(dr["EquipmentTypeID"]),
                        AccessoryDescription = Utility.GetSafeString(dr["Description"]),
                        ExternalID = String.Empty,
                        EquipmentGUID = Guid.Empty

                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the accessory mapping", ex);
            }

            return ret;
        }

        /// <summary>
        /// Matches PopulateAccessoryMapping, but ExternalID and EquipmentGUID are read from the
        /// row, so both columns must be present.
        /// </summary>
        private static IList<AccessoryMapping> PopulateAccessoryMapping2(IDataReader dr)
        {
            IList<AccessoryMapping> ret = new List<AccessoryMapping>();
            try
            {
                while (dr.Read())
                {
                    ret.Add(new AccessoryMapping
                    {
                        EquipmentType = (EquipmentType)Utility.GetSafeInt(dr["EquipmentTypeID"]),
                        AccessoryDescription = Utility.GetSafeString(dr["Description"]),
                        ExternalID = Utility.GetSafeString(dr["ExternalID"]),
                        EquipmentGUID = Utility.GetSafeGuid(dr["EquipmentGUID"])

                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the accessory mapping", ex);
            }

            return ret;
        }

        /// <summary>
        /// Unlike the person and provider builders, equipment keeps Deleted as it is rather than
        /// turning it into Active. ExternalID is empty and EquipmentGUID is Guid.Empty.
        /// </summary>
        private static IList<Equipment> PopulateEquipment(IDataReader dr)
        {
            IList<Equipment> ret = new List<Equipment>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(new Equipment
                    {
                        EquipmentType = (EquipmentType)Utility.GetSafeInt(dr["EquipmentTypeID"]),
                        Description = Utility.GetSafeString(dr["Description"]),
                        Deleted = Utility.GetSafeBoolean(dr["Deleted"]),
                        ExternalID = String.Empty,
                        EquipmentGUID = Guid.Empty
                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the equipment", ex);
            }

            return ret;
        }

        /// <summary>
        /// Matches PopulateEquipment, with ExternalID and EquipmentGUID taken from the row.
        /// </summary>
        private static IList<Equipment> PopulateEquipment2(IDataReader dr)
        {
            IList<Equipment> ret = new List<Equipment>();

            try
            {
                while (dr.Read())
                {
                    ret.Add(new Equipment
                    {
                        EquipmentType = (EquipmentType)Utility.GetSafeInt(dr["EquipmentTypeID"]),
                        Description = Utility.GetSafeString(dr["Description"]),
                        Deleted = Utility.GetSafeBoolean(dr["Deleted"]),
                        ExternalID = Utility.GetSafeString(dr["ExternalID"]),
                        EquipmentGUID = Utility.GetSafeGuid(dr["EquipmentGUID"])
                    });
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the equipment", ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads only the current row and never calls Read, so the caller drives the loop and
        /// decides when the reader is exhausted.
        /// </summary>
        private static PrescriptionHistoryDT PopulatePrescriptionHistory(IDataReader dr)
        {
            PrescriptionHistoryDT ret = new PrescriptionHistoryDT();

            try
            {
                // PrescriptionTypeID is cast directly to PrescriptionTypes, with no check that the
                // number names a member.
                ret.PrescriptionType = (PrescriptionTypes)Utility.GetSafeInt(dr["PrescriptionTypeID"]);
                ret.PrescriptionId = Utility.GetSafeInt(dr["PrescriptionID"]);
                ret.ActionDate = Utility.GetSafeDateTime(dr["ActionDate"]);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate prescription history object", ex);
            }

            return ret;
        }

        /// <summary>
        /// This is an instance method rather than static because it calls the instance method
        /// MapValueType. Like PopulatePrescriptionHistory, it reads only the row the reader is
        /// already on.
        /// </summary>
        private DeviceSettingsData3DT PopulateDeviceSetting(IDataReader dr)
        {
            DeviceSettingsData3DT ret = new DeviceSettingsData3DT();

            try
            {
                ret.SettingCode = Utility.GetSafeString(dr["SettingCode"]);
                ret.PrescriptionSettingsID = Utility.GetSafeInt(dr["PrescriptionSettingsId"]);
                // The value is kept as the raw column object with no conversion; ValueType, set
                // next, records the .NET type the DataType column says it has.
                ret.SettingValue = dr["Value"]; // object type

                // need to match DataType with Value as in SP - no need in 2.1
                ret.ValueType = MapValueType(Utility.GetSafeString(dr["DataType"]));

            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate device prescription settings", ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads only the row the reader is already on; it never calls Read, so the caller must
        /// advance the reader first. This is the 2.1 form; DataType is a type name or its number.
        /// </summary>
        private DeviceSettingsData2DT PopulateDeviceSetting21(IDataReader dr)
        {
            DeviceSettingsData2DT ret = new DeviceSettingsData2DT();

            try
            {
                // The definition id is read once as an int so it can be compared against the V21
                // high and low codes before it becomes an enum.
                int typeId = Utility.GetSafeInt(dr["PrescriptionSettingsDefinitionID"]);

                // The separate high and low V21 codes are folded into one definition. EpapHighV21
                // and EpapLowV21 both become Epap, so the high/low distinction does not survive in
                // PrescriptionSettingsDefinitionId.
                if (typeId == (int)DeviceSettingType.EpapHighV21 || typeId == (int)DeviceSettingType.EpapLowV21)
                {
                    ret.PrescriptionSettingsDefinitionId = (DeviceSettingType)Utility.GetSafeInt(DeviceSettingType.Epap);
                }
                else if (typeId == (int)DeviceSettingType.IpapHighV21 || typeId == (int)DeviceSettingType.IpapLowV21)
                {
                    // IpapHighV21 and IpapLowV21 likewise both become Ipap.
                    ret.PrescriptionSettingsDefinitionId = (DeviceSettingType)Utility.GetSafeInt(DeviceSettingType.Ipap);
                }
                else
                {
                    // Any other id is cast straight to DeviceSettingType unchanged.
                    ret.PrescriptionSettingsDefinitionId = (DeviceSettingType)typeId;
                }

                ret.PrescriptionId = Utility.GetSafeInt(dr["PrescriptionId"]);
                // SettingValue, like the value in PopulateDeviceSetting, is stored as the raw
                // column object.
                ret.SettingValue = dr["Value"];
                ValueFormatTypes settingType;
                // Enum.TryParse with ignoreCase true accepts a member name in any letter case, and
                // it also accepts numeric text such as "3". The GetSafeInt fallback on the same
                // column is reached only when the text parses as neither.
                ret.SettingType = Enum.TryParse(Utility.GetSafeString(dr["DataType"]), true, out settingType) ? settingType : (ValueFormatTypes)Utility.GetSafeInt(dr["DataType"]);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate device prescription settings", ex);
            }

            return ret;
        }
        /// <summary>
        /// Maps the DataType text to a .NET type after upper-casing it, so "Float", "float" and
        /// "FLOAT" all match. INT and INTEGER give int, STRING gives string, FLOAT gives decimal
        /// rather than double, and BOOL gives bool.
        /// </summary>
        private System.Type MapValueType(string dataType)
        {
            switch (dataType.ToUpper())
            {
                case "INT":
                case "INTEGER":
                    return typeof(int);
                case "STRING":
                    return typeof(string);
                case "FLOAT":
                    return typeof(decimal);
                case "BOOL":
                    return typeof(bool);
            }

            // Any other text throws. When called from PopulateDeviceSetting, that method's catch
            // rewraps it as "Unable to populate device prescription settings" with this exception
            // as the inner one.
            throw new DataAccessException("Invalid valuetype while retrieving Device Settings Data 2 DT.");
        }
    }
}
