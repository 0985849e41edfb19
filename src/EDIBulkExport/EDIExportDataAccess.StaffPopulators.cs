/*
 * Turns the rows of data readers into staff containers for bulk export: clinicians, clinical
 * assistants and users, each as a full record or as a lighter mapping record. Each method calls
 * Read until the reader runs out and builds one object per row. The database schema version the
 * caller passes decides whether ExternalID is read from the row, and any failure is rethrown as
 * DataAccessException. The five full-record methods then make a second pass, with one
 * UserDataAccess, that loads each record's roles by user name. The reader is left open for the
 * caller, and no state is shared between calls.
 */
namespace Encore.DAL.SQLServer.EDIBulkExport
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections;
    using System.Collections.Generic;
    using EDI.DataContainers;
    using EncoreRoleType = Encore.DataContainers.Security.EncoreRoleType;
    using Utilities;
    using DataContainers;
    using EDI.DataContainers.EDIClient;
    using DAL.Interface.EPBulkExport;
    using Encore.DataContainers;
    using Encore.DAL.Serialization;
    using Encore.SqlServer.Contract;
    using Encore.Exception;
    using EDI.DataContainers.Types.People;

    /// <summary>
    /// Class to handle all external API related data access
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Builds one ClinicianMapping per row, carrying names, GUIDs, the integer ClinicianID and,
        /// on newer schemas, ExternalID. An empty reader gives an empty list. It does no role
        /// lookup, so it never opens a UserDataAccess.
        /// </summary>
        static IList<ClinicianMapping> PopulateClinicianMapping(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<ClinicianMapping> clinicianMappingCollection = new List<ClinicianMapping>();
            try
            {
                // Read advances the forward-only reader, so rows the caller has already read are
                // not seen here. The loop stops after the last row and leaves the reader at its
                // end.
                while (dr.Read())
                {
                    ClinicianMapping newClinicianMapping = new ClinicianMapping();
                    newClinicianMapping.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    newClinicianMapping.LastName = Utility.GetSafeString(dr["LastName"]);
                    newClinicianMapping.Title = Utility.GetSafeString(dr["Title"]);
                    newClinicianMapping.ClinicianGUID = Utility.GetSafeGuid(dr["ClinicianGUID"]);
                    newClinicianMapping.OfficeGUID = Utility.GetSafeGuid(dr["OfficeGUID"]);
                    newClinicianMapping.ClinicianID = Utility.GetSafeInt(dr["ClinicianID"]);

                    // For schemas 2.1 to 2.3 ExternalID is set to empty without touching the
                    // reader. For 2.4 and later, or any major above 2 such as 3.0, it is read from
                    // the row. Any other version, such as 2.0 or 1.5, falls through to the throw.
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        newClinicianMapping.ExternalID = string.Empty;
                    }
                    else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                    {
                        newClinicianMapping.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        // The throw happens inside the try, so the catch below wraps it. The
                        // caller receives the outer "Unable to populate" exception, and this
                        // version message is its InnerException.
                        throw new DataAccessException("Unable to populate Clinician Mapping. Invalid Database schema encountered. DBMajorVersion : " + dbMajorVersion + " DBMinorVersion : " + dbMinorVersion); ;
                    }

                    // A row is added only after all its fields are set. If any row throws, the
                    // whole list is dropped and no partial result is returned.
                    clinicianMappingCollection.Add(newClinicianMapping);
                }

            }
            catch (System.Exception ex)
            {
                // Every failure in the loop, including a missing column, a conversion error or the
                // version throw above, reaches the caller as this one exception type with the
                // cause kept inside it.
                throw new DataAccessException("Unable to populate the clinician mapping", ex);
            }


            return clinicianMappingCollection;
        }

        /// <summary>
        /// Builds full Clinician records in two passes. The first reads every row into the list.
        /// The second looks up roles for each clinician by UserName. EntityId comes from the
        /// ClinicianGUID column, where PopulateClinician2 uses PersonGUID. All other columns and
        /// rules are the same in both.
        /// </summary>
        static IList<Clinician> PopulateClinician(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<Clinician> clinicianCollection = new List<Clinician>();
            try
            {
                while (dr.Read())
                {
                    Clinician newClinician = new Clinician();
                    // The column stores a deletion flag, so Active is its negation. A row with
                    // Deleted = true gives Active = false.
                    newClinician.Active = !(Utility.GetSafeBoolean(dr["Deleted"]));
                    newClinician.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    newClinician.LastName = Utility.GetSafeString(dr["LastName"]);
                    newClinician.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    newClinician.Title = Utility.GetSafeString(dr["Title"]);
                    // EntityId is a string, so the GUID is stored in its default text form.
                    newClinician.EntityId = Utility.GetSafeGuid(dr["ClinicianGUID"]).ToString();
                    newClinician.UserName = Utility.GetSafeString(dr["UserName"]);
                    newClinician.LastUpdate = Utility.GetSafeDateTime(dr["DateUpdated"]);
                    newClinician.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);                    

                    // Same version choice as in the mapping methods: 2.1 to 2.3 leave ExternalID
                    // empty, 2.4 and above read the column, and older versions throw.
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        newClinician.ExternalID = string.Empty;
                    }
                    else if (dbMajorVersion >2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4)))
                    {
                        newClinician.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        // This throw is caught by the outer catch and wrapped as "Unable to
                        // populate the clinician."
                        throw new DataAccessException("Unable to populate the clinician mapping. Invlaid Database Schema version encountered. DBVersionMajor :" + dbMajorVersion + " DBMinorVersion : " + dbMinorVersion); ;
                    }

                    clinicianCollection.Add(newClinician);
                }
                // populate the roles....
                using (UserDataAccess userDataAccess = new UserDataAccess())
                {
                    // Roles are loaded only after the reader loop has finished, so no second query
                    // runs while the reader is still being read. A single UserDataAccess serves
                    // every clinician and is disposed when the using block ends.
                    foreach (Clinician clinician in clinicianCollection)
                    {
                        // Each record gets a new empty list before the lookup. A clinician with no
                        // user name, or with no roles, therefore ends up with an empty list rather
                        // than none.
                        clinician.UserRoles = new List<EncoreRoleType>();
                        // Records with a null or empty UserName are skipped, because the roles
                        // lookup is keyed by user name.
                        if (!string.IsNullOrEmpty(clinician.UserName))
                        {
                            // This runs one lookup per record with a user name, so 50 clinicians
                            // with user names cost 50 calls. Roles are copied one at a time into
                            // the record's own list.
                            IList<EncoreRoleType> roleList = userDataAccess.GetUserRoles(clinician.UserName);
                            foreach (EncoreRoleType role in roleList)
                            {
                                clinician.UserRoles.Add(role);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // A failure in the role pass is wrapped the same way as a row failure. The caller
                // then gets no list, even though all rows were read.
                throw new DataAccessException("Unable to populate the clinician.", ex);
            }


            return clinicianCollection;
        }

        /// <summary>
        /// Same two-pass build as PopulateClinician. The only difference is that EntityId is taken
        /// from the PersonGUID column, so the reader must supply PersonGUID rather than
        /// ClinicianGUID.
        /// </summary>
        static IList<Clinician> PopulateClinician2(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<Clinician> clinicianCollection = new List<Clinician>();
            try
            {
                while (dr.Read())
                {
                    Clinician newClinician = new Clinician();
                    newClinician.Active = !(Utility.GetSafeBoolean(dr["Deleted"]));
                    newClinician.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    newClinician.LastName = Utility.GetSafeString(dr["LastName"]);
                    newClinician.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    newClinician.Title = Utility.GetSafeString(dr["Title"]);
                    // The identity comes from the person GUID here; all other fields match the
                    // first variant.
                    newClinician.EntityId = Utility.GetSafeGuid(dr["PersonGUID"]).ToString();
                    newClinician.UserName = Utility.GetSafeString(dr["UserName"]);
                    newClinician.LastUpdate = Utility.GetSafeDateTime(dr["DateUpdated"]);
                    newClinician.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);                    

                    // 2.1 to 2.3 leave ExternalID empty, 2.4 and above read it, and anything else
                    // throws inside the try.
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        newClinician.ExternalID = string.Empty;
                    }
                    else if (dbMajorVersion >2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                    {
                        newClinician.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        throw new DataAccessException("Unable to populate clinicians . Invalid Database schema encountered. DBMajorVersion : " + dbMajorVersion + " DBMinorVersion : " + dbMinorVersion); ;
                    }

                    clinicianCollection.Add(newClinician);
                }
                // populate the roles....
                using (UserDataAccess userDataAccess = new UserDataAccess())
                {
                    // This is the second pass: one roles lookup for each clinician that has a
                    // non-empty UserName. Each list is created fresh, so a record without roles
                    // keeps an empty list.
                    foreach (Clinician clinician in clinicianCollection)
                    {
                        clinician.UserRoles = new List<EncoreRoleType>();
                        if (!string.IsNullOrEmpty(clinician.UserName))
                        {
                            IList<EncoreRoleType> roleList = userDataAccess.GetUserRoles(clinician.UserName);
                            foreach (EncoreRoleType role in roleList)
                            {
                                clinician.UserRoles.Add(role);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the clinician.", ex);
            }


            return clinicianCollection;
        }

        /// <summary>
        /// Builds one ClinicalAssistantMapping per row, with names, the two GUIDs and the integer
        /// ClinicalAssistantID. It does no role lookup.
        /// </summary>
        static IList<ClinicalAssistantMapping> PopulateClinicalAssistantMapping(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<ClinicalAssistantMapping> clinicalAssistantMappingCollection = new List<ClinicalAssistantMapping>();
            try
            {
                while (dr.Read())
                {
                    ClinicalAssistantMapping newClinicalAssistantMapping = new ClinicalAssistantMapping();
                    newClinicalAssistantMapping.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    newClinicalAssistantMapping.LastName = Utility.GetSafeString(dr["LastName"]);
                    newClinicalAssistantMapping.Title = Utility.GetSafeString(dr["Title"]);
                    // The GUID is read from the ClinicianAssistantGUID column, while the ID comes
                    // from ClinicalAssistantID. The reader must expose both names exactly as
                    // written here.
                    newClinicalAssistantMapping.ClinicalAssistantGUID = Utility.GetSafeGuid(dr["ClinicianAssistantGUID"]);
                    newClinicalAssistantMapping.OfficeGUID = Utility.GetSafeGuid(dr["OfficeGUID"]);
                    newClinicalAssistantMapping.ClinicalAssistantID = Utility.GetSafeInt(dr["ClinicalAssistantID"]);

                    // 2.1 to 2.3 set ExternalID to empty, and 2.4 or later, or a major version
                    // above 2, read it from the row.
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        newClinicalAssistantMapping.ExternalID = string.Empty;
                    }
                    else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                    {
                        newClinicalAssistantMapping.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    // The record is added once its fields are set. An exception anywhere in the
                    // loop drops the whole list.
                    clinicalAssistantMappingCollection.Add(newClinicalAssistantMapping);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception from the loop is rethrown with the original as its InnerException.
                throw new DataAccessException("Unable to populate the clinical assistant mapping", ex);
            }


            return clinicalAssistantMappingCollection;
        }

        /// <summary>
        /// Builds full ClinicalAssistant records: first every row, then roles for each record.
        /// EntityId comes from the ClinicianGUID column, and PopulateClinicalAssistant2 uses
        /// PersonGUID instead.
        /// </summary>
        static IList<ClinicalAssistant> PopulateClinicalAssistant(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<ClinicalAssistant> clinicalAssistantCollection = new List<ClinicalAssistant>();

            try
            {
                while (dr.Read())
                {
                    ClinicalAssistant newClinicalAssistant = new ClinicalAssistant();
                    newClinicalAssistant.Active = !(Utility.GetSafeBoolean(dr["Deleted"]));
                    newClinicalAssistant.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    newClinicalAssistant.LastName = Utility.GetSafeString(dr["LastName"]);
                    newClinicalAssistant.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    newClinicalAssistant.Title = Utility.GetSafeString(dr["Title"]);
                    newClinicalAssistant.EntityId = Utility.GetSafeGuid(dr["ClinicianGUID"]).ToString();
                    newClinicalAssistant.UserName = Utility.GetSafeString(dr["UserName"]);
                    newClinicalAssistant.LastUpdate = Utility.GetSafeDateTime(dr["DateUpdated"]);
                    newClinicalAssistant.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);                    

                    // 2.1 to 2.3 give an empty ExternalID, 2.4 and later read the column, and
                    // older versions throw. The throw is caught below and wrapped as "Unable to
                    // populate the clinical assistant."
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        newClinicalAssistant.ExternalID = string.Empty;
                    }
                    else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                    {
                        newClinicalAssistant.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        throw new DataAccessException("Invalid database schema version encountered while populating Clinical Assistant data containers. DBMajorVersion :" + dbMajorVersion + " DBMinorVersion : " + dbMinorVersion);
                    }
                    clinicalAssistantCollection.Add(newClinicalAssistant);
                }

                // populate the roles....
                using (UserDataAccess userDataAccess = new UserDataAccess())
                {
                    // One UserDataAccess is opened after the reader is exhausted and serves every
                    // assistant. Records without a UserName keep the empty list set just below.
                    foreach (ClinicalAssistant clinicalAssistant in clinicalAssistantCollection)
                    {
                        clinicalAssistant.UserRoles = new List<EncoreRoleType>();
                        if (!string.IsNullOrEmpty(clinicalAssistant.UserName))
                        {
                            IList<EncoreRoleType> roleList = userDataAccess.GetUserRoles(clinicalAssistant.UserName);
                            foreach (EncoreRoleType role in roleList)
                            {
                                clinicalAssistant.UserRoles.Add(role);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the clinical assistant.", ex);
            }


            return clinicalAssistantCollection;
        }

        /// <summary>
        /// Same as PopulateClinicalAssistant except that EntityId is taken from the PersonGUID
        /// column. Every other column, the version rule and the role pass match.
        /// </summary>
        static IList<ClinicalAssistant> PopulateClinicalAssistant2(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<ClinicalAssistant> clinicalAssistantCollection = new List<ClinicalAssistant>();

            try
            {
                while (dr.Read())
                {
                    ClinicalAssistant newClinicalAssistant = new ClinicalAssistant();
                    newClinicalAssistant.Active = !(Utility.GetSafeBoolean(dr["Deleted"]));
                    newClinicalAssistant.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    newClinicalAssistant.LastName = Utility.GetSafeString(dr["LastName"]);
                    newClinicalAssistant.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    newClinicalAssistant.Title = Utility.GetSafeString(dr["Title"]);

                    // The identity comes from PersonGUID. A reader built for the first variant,
                    // with ClinicianGUID only, would fail here when the column is looked up.
                    newClinicalAssistant.EntityId = Utility.GetSafeGuid(dr["PersonGUID"]).ToString();
                    newClinicalAssistant.UserName = Utility.GetSafeString(dr["UserName"]);
                    newClinicalAssistant.LastUpdate = Utility.GetSafeDateTime(dr["DateUpdated"]);
                    newClinicalAssistant.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);
                    

                    // For example, version 2.2 leaves ExternalID empty, 2.5 reads it and 1.9
                    // throws.
                    if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                    {
                        newClinicalAssistant.ExternalID = string.Empty;
                    }
                    else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                    {
                        newClinicalAssistant.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                    }
                    else
                    {
                        throw new DataAccessException("Invalid database schema version encountered while retrieving clinical assistant data containers. DBMajor Version : " + dbMajorVersion + " DBMinorVersion :" + dbMinorVersion);
                    }
                    clinicalAssistantCollection.Add(newClinicalAssistant);
                }

                // populate the roles....
                using (UserDataAccess userDataAccess = new UserDataAccess())
                {
                    // Roles are filled per record, one lookup for each non-empty UserName, inside
                    // the same using scope.
                    foreach (ClinicalAssistant clinicalAssistant in clinicalAssistantCollection)
                    {
                        clinicalAssistant.UserRoles = new List<EncoreRoleType>();
                        if (!string.IsNullOrEmpty(clinicalAssistant.UserName))
                        {
                            IList<EncoreRoleType> roleList = userDataAccess.GetUserRoles(clinicalAssistant.UserName);
                            foreach (EncoreRoleType role in roleList)
                            {
                                clinicalAssistant.UserRoles.Add(role);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to populate the clinical assistant.", ex);
            }


            return clinicalAssistantCollection;
        }

        /// <summary>
        /// Builds one UserMapping per row, but skips rows whose UserName matches the literal below.
        /// The returned list can therefore be shorter than the number of rows read.
        /// </summary>
        static IList<UserMapping> PopulateUserMapping(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<UserMapping> UserMappingCollection = new List<UserMapping>();
            try
            {
                while (dr.Read())
                {
                    // The user name is upper-cased before the comparison, so any casing of that
                    // one name is excluded. A skipped row is never parsed further, so its version
                    // check and its other columns are never read.
                    if (Utility.GetSafeString(dr["UserName"]).ToUpper() != "ENCOREADMIN")
                    {
                        UserMapping newUserMapping = new UserMapping();
                        newUserMapping.FirstName = Utility.GetSafeString(dr["FirstName"]);
                        newUserMapping.LastName = Utility.GetSafeString(dr["LastName"]);
                        newUserMapping.Title = Utility.GetSafeString(dr["Title"]);
                        newUserMapping.UserGUID = Utility.GetSafeGuid(dr["UserGUID"]);
                        newUserMapping.OfficeGUID = Utility.GetSafeGuid(dr["OfficeGUID"]);
                        newUserMapping.UserID = Utility.GetSafeInt(dr["UserID"]);

                        // The version rule applies only to rows that pass the name filter: 2.1 to
                        // 2.3 leave ExternalID empty, 2.4 and above read it, and anything else
                        // throws.
                        if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                        {
                            newUserMapping.ExternalID = string.Empty;
                        }
                        else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                        {
                            newUserMapping.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                        }
                        else
                        {
                            throw new DataAccessException("Invalid database schema encountered. DBMajorVersion : " + dbMajorVersion + " DBMinorVersion : " + dbMinorVersion);
                        }

                        // Only rows that pass the filter and the version check reach the list.
                        UserMappingCollection.Add(newUserMapping);
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Failures are wrapped as "Unable to populate the user mapping", with the original
                // kept as InnerException.
                throw new DataAccessException("Unable to populate the user mapping", ex);
            }


            return UserMappingCollection;
        }

        /// <summary>
        /// Builds full User records from rows, skipping the same excluded user name as
        /// PopulateUserMapping, then loads roles for each kept user. EntityId comes from
        /// PersonGUID.
        /// </summary>
        static IList<User> PopulateUser(IDataReader dr, int dbMajorVersion, int dbMinorVersion)
        {
            List<User> UserCollection = new List<User>();
            try
            {
                while (dr.Read())
                {
                    // The filter comes before any field is read. An excluded row gets no record
                    // and no roles lookup.
                    if (Utility.GetSafeString(dr["UserName"]).ToUpper() != "ENCOREADMIN")
                    {
                        User newUser = new User();
                        newUser.Active = !(Utility.GetSafeBoolean(dr["Deleted"]));
                        newUser.FirstName = Utility.GetSafeString(dr["FirstName"]);
                        newUser.LastName = Utility.GetSafeString(dr["LastName"]);
                        newUser.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                        newUser.Title = Utility.GetSafeString(dr["Title"]);
                        // The identity for users comes from the person GUID, as in the second
                        // clinician and assistant variants.
                        newUser.EntityId = Utility.GetSafeGuid(dr["PersonGUID"]).ToString();
                        newUser.UserName = Utility.GetSafeString(dr["UserName"]);
                        newUser.LastUpdate = Utility.GetSafeDateTime(dr["DateUpdated"]);
                        newUser.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);

                        // 2.1 to 2.3 leave ExternalID empty, and 2.4 and above or a major version
                        // above 2 read it. Older schemas throw, and the catch below wraps the
                        // error.
                        if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
                        {
                            newUser.ExternalID = string.Empty;
                        }
                        else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && (dbMinorVersion >= 4 )))
                        {
                            newUser.ExternalID = Utility.GetSafeString(dr["ExternalID"]);
                        }
                        else
                        {
                            throw new DataAccessException("Invalid database schema encountered. DBMajorVersion : " + dbMajorVersion + " DBMinorVersion : " + dbMinorVersion);
                        }

                        UserCollection.Add(newUser);
                    }
                }

                using (UserDataAccess userDataAccess = new UserDataAccess())
                {
                    // The role pass covers only the users kept by the filter. Each gets a fresh
                    // list, which stays empty when UserName is empty.
                    foreach (User user in UserCollection)
                    {
                        user.UserRoles = new List<EncoreRoleType>();
                        if (!string.IsNullOrEmpty(user.UserName))
                        {
                            IList<EncoreRoleType> roleList = userDataAccess.GetUserRoles(user.UserName);
                            foreach (EncoreRoleType role in roleList)
                            {
                                user.UserRoles.Add(role);
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any error from reading rows or loading roles reaches the caller as "Unable to
                // populate the user.", with the cause inside it.
                throw new DataAccessException("Unable to populate the user.", ex);
            }


            // Users come back in reader order, minus the excluded name, each with a non-null
            // UserRoles list.
            return UserCollection;
        }
    }
}
