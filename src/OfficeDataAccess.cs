using System.Collections.Generic;
using System.Data;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DAL.SQLServer.Entity;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.DI;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using System;
using Dynamic;
using System.Linq.Dynamic;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Represents the data access object for office
    /// information.
    /// </summary>
    public class OfficeDataAccess : DALBase, IOfficeDataAccess
    {
        #region constructors
        /// <summary>
        /// Create a new office data access object.
        /// </summary>
        public OfficeDataAccess()
        {
            // Each instance gets its own publisher, so events are published through this object
            // only.
            EventPublisher = new FrameworkEventPublisher();
        }
        #endregion

        #region methods
        /// <summary>
        /// Get the time zone information for the
        /// specified user.
        /// </summary>
        /// <param name="username">
        /// The username to retrieve the time zone for.
        /// </param>
        /// <returns>
        /// The time zone for the specified user.  Never returns
        /// null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error occurring while retrieving time zone information.
        /// </exception>
        public EncoreTimeZone GetTzOffsetByUser(string username)
        {
            // An empty username is rejected before the database is contacted.
            ArgumentValidator.CheckForEmptyString(username, "username");
            EncoreTimeZone tz = null;

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetTimeZoneOffsetByUser"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    cmd.AddOutParameter("@Offset", SqlDbType.Real, 8);

                    DBEncore.ExecuteNonQuery(cmd);

                    // A missing or null output value passes through GetSafeDouble rather than
                    // throwing here.
                    double offset = Utility.GetSafeDouble(cmd.GetParameterValue("Offset"));
                    // Only the offset is returned by the procedure, so the id is set to -1. This
                    // zone cannot be matched against the list from GetTimeZones.
                    tz = new EncoreTimeZone(-1, offset);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve time zone for user " + username, ex);
            }

            return tz;
        }

        /// <summary>
        /// Get the time zone information for the
        /// specified patient.
        /// </summary>
        /// <param name="patientId">
        /// The patient whose time zone is requested.
        /// </param>
        /// <returns>
        /// The time zone for the specified patient.  Never returns
        /// null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error occurring while retrieving time zone information.
        /// </exception>
        public EncoreTimeZone GetTzOffsetByPatient(int patientId)
        {
            ArgumentValidator.CheckForNullReference(patientId, "patientId");
            EncoreTimeZone tz = null;

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetTimeZoneOffsetByPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddOutParameter("@Offset", SqlDbType.Real, 8);

                    DBEncore.ExecuteNonQuery(cmd);

                    double offset = Utility.GetSafeDouble(cmd.GetParameterValue("Offset"));
                    // As with the user lookup, only the offset is known, so the id is set to -1.
                    tz = new EncoreTimeZone(-1, offset);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve time zone for patient " + patientId, ex);
            }

            return tz;
        }

        /// <summary>
        /// Gets all offices that the given user 
        /// has permission to.  
        /// </summary>
        /// <returns>
        /// A list of all offices.  Contains an empty list
        /// of no offices found.  Never returns null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error while retrieving offices.
        /// </exception>
        public List<Office> GetAllOffices()
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetAllOffices"))
                {
                    // The parameterless overload passes the base class Username. The string
                    // overload passes its argument, which hides that property inside its body.
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all offices that the specified user 
        /// has permission to.  
        /// </summary>
        /// <returns>
        /// A list of all offices.  Contains an empty list
        /// of no offices found.  Never returns null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error while retrieving offices.
        /// </exception>
        public List<Office> GetAllOffices(string Username)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetAllOffices"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all offices for a company.  
        /// </summary>
        /// <param name="companyId">
        /// The company whose offices are to be retrieved.
        /// </param>
        /// <returns>
        /// A list of all offices.  Contains an empty list
        /// of no offices found.  Never returns null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error while retrieving offices.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If companyId is null or zero.
        /// </exception>
        public List<Office> GetAllOffices(int companyId)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetAllOffices"))
                {
                    // All the GetAllOffices overloads call the same procedure. Parameters that are
                    // not added here take the procedure's defaults.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all lighweighted office briefs object that the current user has permission to.
        /// </summary>
        /// <param name="companyId">
        /// The company whose offices are to be retrieved.
        /// </param>
        /// <param name="typeFilter">
        /// The type of offices to be retrieved.
        /// </param>
        /// <param name="stateFilter">
        /// The office state filter to apply.
        /// </param>
        /// <param name="officeBriefs">
        /// Collection of office briefs found.
        /// </param>
        /// <param name="missingOrganizationSettings">
        /// Ids of the offices that have no office system settings.
        /// </param>
        public void GetOfficeBriefs(int companyId, OfficeTypes typeFilter, OfficeStateFilter stateFilter, out List<OfficeBrief> officeBriefs, out List<int> missingOrganizationSettings)
        {
            // Both outputs are assigned before the try block, so they hold empty lists even when
            // the method throws.
            officeBriefs = new List<OfficeBrief>();
            missingOrganizationSettings = new List<int>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOfficeBriefs"))
                {

                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, base.Username);
                    // Both enums are narrowed to byte for TinyInt parameters, so their underlying
                    // values must fit in 0 to 255.
                    byte officeTypeFilter = (byte)typeFilter;
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.TinyInt, officeTypeFilter);
                    byte stateFilterParameter = (byte)stateFilter;
                    cmd.AddInParameter("@OfficeStateFilter", SqlDbType.TinyInt, stateFilterParameter);

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            //read the information into Office and add to the list
                            OfficeBrief officeBrief = new OfficeBrief();
                            officeBrief.OfficeId = Utility.GetSafeInt(reader["OfficeID"]);
                            officeBrief.OfficeName = Utility.GetSafeString(reader["OfficeName"]);
                            officeBrief.QuantityOfficeUsers = Utility.GetSafeString(reader["QuantityOfficeUsers"]);
                            officeBrief.InTherapyDataRecalculationQueue = Utility.GetSafeBoolean(reader["IsRecalculating"]);
                            officeBrief.TherapyRecalculationPercentageCompleted = Utility.GetSafeString(reader["PercentComplete"]);
                            officeBriefs.Add(officeBrief);

                            // A null in the joined settings column marks an office with no system
                            // settings row. Its id is still added to officeBriefs as well as to
                            // missingOrganizationSettings.
                            if (reader["OfficeSystemSettings_OfficeID"] == System.DBNull.Value)
                                missingOrganizationSettings.Add(officeBrief.OfficeId);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of office briefs", ex);
            }
            finally
            {
                // A data reader holds its connection open, so Disconnect runs in finally on both
                // success and failure.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Gets all offices for a company based on the 
        /// designated office type.  This method is used
        /// exclusively in converting admin applications
        /// and should be removed when no longer used.
        /// </summary>
        /// <param name="companyId">
        /// The company whose offices are to be retrieved.
        /// </param>
        /// <param name="officeType">
        /// The type of offices to be retrieved
        /// </param>
        /// <returns>
        /// A list of all offices.  Contains an empty list
        /// of no offices found.  Never returns null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error while retrieving offices.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If companyId is null or zero.
        /// </exception>
        public List<Office> GetAllOffices(int companyId, OfficeTypes officeType)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetAllOffices"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    // The office type is sent as Int here but as TinyInt in GetOfficeBriefs for
                    // the same kind of value.
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (int)officeType);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all offices based on the designated 
        /// office type.  This method is used
        /// exclusively in converting admin applications
        /// and should be removed when no longer used.
        /// </summary>
        /// <param name="officeType">
        /// The type of offices to be retrieved
        /// </param>
        /// <returns>
        /// A list of all offices.  Contains an empty list
        /// of no offices found.  Never returns null.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error while retrieving offices.
        /// </exception>
        public List<Office> GetAllOffices(OfficeTypes officeType)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetAllOffices"))
                {
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (int)officeType);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        private void ProcessAllOffices(DataTable dt, List<Office> collection)
        {
            // Time zones are loaded once per call and then matched in memory for each row, instead
            // of querying per office.
            IList<EncoreTimeZone> timeZones = GetTimeZones();

            foreach (DataRow dr in dt.Rows)
            {
                // Enum.Parse on a numeric string accepts any integer, even one that is not a
                // defined OfficeTypes member. It throws only on non-numeric text.
                OfficeTypes type = (OfficeTypes)Enum.Parse(typeof(OfficeTypes),
                    (Utility.GetSafeInt(dr["OfficeTypeID"]).ToString()));

                Office office = new Office(type, Utility.GetSafeString(dr["OfficeName"]));
                office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);
                office.Id = Utility.GetSafeInt(dr["OfficeID"]);
                office.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);

                office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                office.Address.City = Utility.GetSafeString(dr["City"]);
                office.Address.State = Utility.GetSafeString(dr["State"]);
                office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                office.Address.Country = Utility.GetSafeString(dr["Country"]);

                // Only the work phone is mapped in list results. The single-office readers add
                // home, alternate, fax and email as well.
                office.ContactMethods.Add(new ContactMethodData(
                    ContactMethodTypes.Phone, Utility.GetSafeString(dr["WorkPhone"])));

                // SingleOrDefault leaves TimeZone null when the row's TimeZoneID matches none of
                // the loaded zones, including zones dropped for a negative id. It throws if two
                // zones share the id, and the catch in the calling method wraps that as a list
                // failure.
                office.TimeZone = timeZones.SingleOrDefault(
                    tz => (tz.Id == Utility.GetSafeInt(dr["TimeZoneID"])));

                office.HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]);
                
                collection.Add(office);
            }
        }

        /// <summary>
        /// Get the company name for the given id.
        /// </summary>
        /// <param name="companyId">
        /// The company to get the name for.
        /// </param>
        /// <returns>
        /// The name of the company.  An empty string if no
        /// record found.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// If an error occurs while retrieving the name.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If company is null or zero.
        /// </exception>
        public string GetCompanyNameById(int companyId)
        {
            string name = string.Empty;

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetCompanyNameByID"))
                {
                    // The company id is sent as SmallInt, so ids must fit in a 16-bit signed
                    // range.
                    cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    cmd.AddOutParameter("@CompanyName", SqlDbType.NVarChar, 105);

                    DBEncore.ExecuteNonQuery(cmd);

                    // When no company matches, the output is null and GetSafeString supplies the
                    // result. The output size is 105 characters, so longer names are cut off by
                    // ADO.NET.
                    name = Utility.GetSafeString(cmd.GetParameterValue("CompanyName"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not get company name for id:  " + companyId + ".", ex);
            }

            return name;
        }

        /// <summary>
        /// Get the company id for the given office id.
        /// </summary>
        /// <param name="officeId">
        /// The office id to get the company for.
        /// </param>
        /// <returns>
        /// The id of the company.  
        /// </returns>
        /// <exception cref="DataAccessException">
        /// If an error occurs while retrieving the name.
        /// </exception>
        public int GetCompanyIdByOfficeId(int officeId)
        {
            int companyId = 0;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyIdByOffice"))
                {
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    // The company id output is SmallInt, matching the range used by
                    // GetCompanyNameById.
                    cmd.AddOutParameter("@CompanyID", SqlDbType.SmallInt);

                    DBEncore.ExecuteNonQuery(cmd);

                    companyId = Utility.GetSafeInt(cmd.GetParameterValue("CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not get company name for id:  " + officeId + ".", ex);
            }

            return companyId;
        }

        /// <summary>
        /// Retrieves basic information about an office
        /// based on its id.
        /// </summary>
        /// <param name="officeId">
        /// The id of the office to be retrieved
        /// </param>
        /// <returns>
        /// The office retrieved. Returns an empty office if there are no
        /// offices with the specified id.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any errors retrieving the office
        /// </exception>
        public Office GetOfficeInfo(int officeId)
        {
            Office office = null;

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetOfficeByID"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            office = PopulateOffice(dr);
                            // PopulateOffice does not read OfficeID, so the id is taken from the
                            // argument.
                            office.Id = officeId;
                        }
                    }
                }

                //Get the property
                try
                {
                    // User defined fields are only loaded for an office that was found. A missing
                    // office produces a default Office with no extra query.
                    if (office != null)
                    {
                        office.UserDefinedFields = GetUserDefinedFieldValues(UserFieldDefinitionEntity.Office, officeId, Username);
                    }
                    else
                    {
                        office = new Office();
                    }
                }
                catch (System.Exception ex)
                {
                    // This inner wrap is itself caught by the outer catch, so a UDF failure
                    // reaches the caller as two nested DataAccessExceptions.
                    throw new DataAccessException(
                        "Could not retrieve user defined fields for office: " + officeId, ex);
                }

            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve office info " + officeId, ex);
            }

            return office;
        }

        /// <summary>
        /// Retrieves list of OfficeSearchResult object for requested page, pageSize, sortOrders and filters. The search includes 
        /// office Name, address and OfficeID.
        /// </summary>
        /// <param name="filterValue">Search filter.</param>
        /// <param name="officeType">Logged in users office type.</param>
        /// <param name="registered">Use this parameter to restrict search to only Registered or unregistered offices. Null parameter returns all office types.</param>
        /// <param name="page">Requested page for which resulats are to be retrieved.</param>
        /// <param name="resultsPerPage">Page size.</param>
        /// <param name="orderBy">Sort order defined for OfficeName (index=0), OfficeType(index =2), City (index=3), State (index =4), PostalCode(index=5) and OfficeID (index =6).</param>
        /// <param name="sortOrder">Sort order.</param>
        /// <param name="pageCount">Number of pages containing the serach results in this query</param>
        public List<OfficeSearchResult> GetOfficeSearchResults(string filterValue, OfficeTypes officeType, bool? registered,
            int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            List<OfficeSearchResult> result = new List<OfficeSearchResult>();

            try
            {
                using (ISqlCommandWrapper sqlWrapper = DBEncore.CreateCommand("GetOfficeSearchResults"))
                {
                    sqlWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    sqlWrapper.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, (int)officeType);
                    sqlWrapper.AddInParameter("@FilterValue", SqlDbType.NVarChar, filterValue);
                    sqlWrapper.AddInParameter("@Page", SqlDbType.Int, page);
                    sqlWrapper.AddInParameter("@ResultsPerPage", SqlDbType.Int, resultsPerPage);
                    sqlWrapper.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderBy);
                    sqlWrapper.AddInParameter("@SortOrder", SqlDbType.NVarChar, sortOrder);
                    sqlWrapper.AddOutParameter("@PageCount", SqlDbType.Int, 4);
                    // @Registered is added only when a value is given. Leaving it out lets the
                    // procedure return both registered and unregistered offices.
                    if (registered.HasValue)
                        sqlWrapper.AddInParameter("@Registered", SqlDbType.Bit, registered);

                    using (DataTable dt = DBEncore.GetDataTable(sqlWrapper))
                    {
                        OfficeSearchResult officeSearchResult;

                        foreach (DataRow dr in dt.Rows)
                        {
                            officeSearchResult = new OfficeSearchResult();
                            
                            // Each result is tagged with the type read from the row's type column.
                            officeSearchResult.OfficeType = (OfficeTypes)Utility.GetSafeInt(dr["OfficeTypeID"]);
                            officeSearchResult.OfficeName = Utility.GetSafeString(dr["OfficeName"]);
                            officeSearchResult.OfficeID = Utility.GetSafeInt(dr["OfficeID"]);
                            officeSearchResult.IsRegistered = Utility.GetSafeBoolean(dr["Registered"]);
                            officeSearchResult.City = Encore.Utilities.Utility.GetSafeString(dr["City"]);
                            officeSearchResult.State = Encore.Utilities.Utility.GetSafeString(dr["State"]);
                            officeSearchResult.PostalCode = Encore.Utilities.Utility.GetSafeString(dr["PostalCode"]);
                            result.Add(officeSearchResult);
                        }
                    }

                    // The page count output is read only after the whole result set has been
                    // loaded into the table. Output parameters are not populated until the results
                    // have been consumed.
                    pageCount = Utility.GetSafeInt(sqlWrapper.GetParameterValue("PageCount"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve office search results list", ex);
            }

            return result;
        }

        /// <summary>
        /// Retrieves all the infromation about an office
        /// based on its id.
        /// </summary>
        /// <param name="officeId">
        /// The id of the office to be retrieved
        /// </param>
        /// <returns>
        /// Office detail object matching the given office id. A default empty object is returned
        /// if no office with the specified id is found.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any errors retrieving the office info.
        /// </exception>
        public OfficeDetail GetOfficeDetail(int officeId)
        {
            OfficeDetail officeDetail = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetOfficeByID"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    command.AddInParameter("@OfficeID", SqlDbType.Int, officeId);

                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            officeDetail = PopulateOfficeDetail(dr);
                            // PopulateOfficeDetail does not read OfficeID, so the requested id is
                            // assigned here.
                            officeDetail.OfficeId = officeId;
                        }
                        else
                        {
                            officeDetail = new OfficeDetail();
                        }
                        // MarkOld is called on the default empty detail as well as on a found one,
                        // so both come back in the same state.
                        officeDetail.MarkOld();
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve office info " + officeId, ex);
            }
            return officeDetail;
        }

        /// <summary>
        /// Populates the contents of office object using the Datarow object that is passed in.
        /// </summary>
        private Office PopulateOffice(DataRow dr)
        {
            // A non-numeric OfficeTypeID makes Enum.Parse throw. The calling method's catch wraps
            // that error.
            OfficeTypes type = (OfficeTypes)Enum.Parse(typeof(OfficeTypes),
                (Utility.GetSafeInt(dr["OfficeTypeID"]).ToString()));

            Office office = new Office(type, Utility.GetSafeString(dr["OfficeName"]));
            office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);
            office.ParentCompany.Id = Utility.GetSafeInt(dr["CompanyID"]);

            office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
            office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
            office.Address.City = Utility.GetSafeString(dr["City"]);
            office.Address.State = Utility.GetSafeString(dr["State"]);
            office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
            office.Address.Country = Utility.GetSafeString(dr["Country"]);

            office.ContactMethods.Add(new ContactMethodData
            (ContactMethodTypes.HomePhone, Utility.GetSafeString(dr["HomePhone"])));
            office.ContactMethods.Add(new ContactMethodData
                (ContactMethodTypes.AlternatePhone, Utility.GetSafeString(dr["AlternatePhone"])));
            office.ContactMethods.Add(new ContactMethodData
                (ContactMethodTypes.Phone, Utility.GetSafeString(dr["WorkPhone"])));
            office.ContactMethods.Add(new ContactMethodData
                (ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));
            office.ContactMethods.Add(new ContactMethodData
                (ContactMethodTypes.Email, Utility.GetSafeString(dr["Email"])));

            // The offset comes from Modifier as a double, so fractional offsets are kept here.
            EncoreTimeZone tz = new EncoreTimeZone((Utility.GetSafeInt(dr["TimeZoneID"])), Utility.GetSafeDouble(dr["Modifier"]));
            tz.TimeZoneDescription = Utility.GetSafeString(dr["Description"]);
            office.TimeZone = tz;

            office.ExternalId = Utility.GetSafeString(dr["ExternalID"]);
            office.BillTo = Utility.GetSafeString(dr["BillTo"]);
            office.HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]);
            office.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);
            return office;
        }

        /// <summary>
        /// Populates the contents of office detail object using the Datarow object that is passed in.
        /// </summary>
        private OfficeDetail PopulateOfficeDetail(DataRow dr)
        {
            // A non-numeric OfficeTypeID makes Enum.Parse throw. The calling method's catch wraps
            // that error.
            OfficeTypes type = (OfficeTypes)Enum.Parse(typeof(OfficeTypes),
                (Utility.GetSafeInt(dr["OfficeTypeID"]).ToString()));

            // The detail stores TimeZone as an enum cast from the raw id, with no check that the
            // value is defined.
            OfficeDetail officeDetail = new OfficeDetail()
            {
                OfficeType = type,
                OfficeName = Utility.GetSafeString(dr["OfficeName"]),
                Registered = Utility.GetSafeBoolean(dr["Registered"]),
                CompanyId = Utility.GetSafeInt(dr["CompanyID"]),

                AddressStreet1 = Utility.GetSafeString(dr["Address1"]),
                AddressStreet2 = Utility.GetSafeString(dr["Address2"]),
                AddressCity = Utility.GetSafeString(dr["City"]),
                AddressState = Utility.GetSafeString(dr["State"]),
                AddressPostalCode = Utility.GetSafeString(dr["PostalCode"]),
                AddressCountry = Utility.GetSafeString(dr["Country"]),
                
                HomePhone = Utility.GetSafeString(dr["HomePhone"]),
                AlternatePhone = Utility.GetSafeString(dr["AlternatePhone"]),
                WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                Fax = Utility.GetSafeString(dr["Fax"]),
                Email = Utility.GetSafeString(dr["Email"]),

                ContactName = Utility.GetSafeString(dr["ContactName"]),
                Url = Utility.GetSafeString(dr["URL"]),
                TimeZone = (Encore.DataContainers.TimeZone)Utility.GetSafeInt(dr["TimeZoneID"]),
                DSTObserved = Utility.GetSafeBoolean(dr["DSTObserved"]),
                ExternalID = Utility.GetSafeString(dr["ExternalID"]),
                HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]),
            };
            return officeDetail;
        }


        /// <summary>
        /// Retrieves basic office information for a particular user
        /// </summary>
        /// <param name="username">
        /// The user to get the office info for
        /// </param>
        /// <returns>
        /// The office containing the user
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error retrieving the office for the user
        /// </exception>
        public Office GetOfficeInfo(string username)
        {
            Office office = null;

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetOfficeByUser"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            OfficeTypes type = (OfficeTypes)Enum.Parse(typeof(OfficeTypes),
                                (Utility.GetSafeInt(dr["OfficeTypeID"]).ToString()));

                            // The type is parsed before construction because Office takes its type
                            // and name in the constructor.
                            office = new Office(type, Utility.GetSafeString(dr["OfficeName"]));

                            office.Id = Utility.GetSafeInt(dr["OfficeID"]);

                            office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                            office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                            office.Address.City = Utility.GetSafeString(dr["City"]);
                            office.Address.State = Utility.GetSafeString(dr["State"]);
                            office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                            office.Address.Country = Utility.GetSafeString(dr["Country"]);

                            office.ContactMethods.Add(new ContactMethodData
                                (ContactMethodTypes.HomePhone, Utility.GetSafeString(dr["HomePhone"])));
                            office.ContactMethods.Add(new ContactMethodData
                                (ContactMethodTypes.AlternatePhone, Utility.GetSafeString(dr["AlternatePhone"])));
                            office.ContactMethods.Add(new ContactMethodData
                                (ContactMethodTypes.Phone, Utility.GetSafeString(dr["WorkPhone"])));
                            office.ContactMethods.Add(new ContactMethodData
                                (ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));
                            office.ContactMethods.Add(new ContactMethodData
                                (ContactMethodTypes.Email, Utility.GetSafeString(dr["Email"])));

                            // The offset comes from Modifier as a double, so fractional offsets
                            // are kept here.
                            EncoreTimeZone tz = new EncoreTimeZone((Utility.GetSafeInt(dr["TimeZoneID"])), Utility.GetSafeDouble(dr["Modifier"]));
                            tz.TimeZoneDescription = Utility.GetSafeString(dr["Description"]);
                            office.TimeZone = tz;

                            office.ExternalId = Utility.GetSafeString(dr["ExternalID"]);
                            office.HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]);
                        }
                        else
                        {
                            // When no row matches the username, a default Office is returned
                            // instead of null.
                            office = new Office();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve office info for user " + username, ex);
            }

            return office;
        }

        /// <summary>
        /// Retrieves the logo for a specific office
        /// </summary>
        /// <param name="officeId">
        /// The id of the office to retrieve the logo for
        /// </param>
        /// <returns>
        /// The logo for the specified office
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error retrieving the logo.
        /// </exception>
        public object GetOfficeLogo(int officeId)
        {
            object logo = null;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeLogo"))
                {
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    // ExecuteScalar returns the first column of the first row, or null when the
                    // procedure returns no row. Callers receive the raw object.
                    logo = DBEncore.ExecuteScalar(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get office logo", ex);
            }

            return logo;
        }

        /// <summary>
        /// Retrieves the office id for a person's office.
        /// </summary>
        /// <param name="personId">
        /// The person whose office id is to be retrieved.
        /// </param>
        /// <returns>
        /// The id of the person's office.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error while retrieving the office id.
        /// </exception>
        public int GetOfficeIdByPersonId(int personId)
        {
            int officeId;
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetOfficeIdByPerson"))
                {
                    cmd.AddInParameter("@PersonId", SqlDbType.Int, personId);
                    cmd.AddOutParameter("@OfficeId", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    // If the output comes back null, the result depends on GetSafeInt rather than
                    // on an exception.
                    officeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeId"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not get office id for specified person id.", ex);
            }

            return officeId;
        }

        /// <summary>
        /// Gets the guid for an office.
        /// </summary>
        /// <param name="officeId">
        /// The office to get the guid for.
        /// </param>
        /// <returns>
        /// The guid for the office.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any problem getting the guid for the office.
        /// </exception>
        public Guid GetOfficeGuidById(int officeId)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeGuidById"))
                {
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    cmd.AddOutParameter("@OfficeGUID", SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteNonQuery(cmd);

                    Guid officeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("OfficeGUID"));

                    // Returning inside the using still disposes the command before the value
                    // leaves the method.
                    return officeGuid;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get office guid for specified office id.", ex);
            }
        }

        /// <summary>
        /// Gets a list of users for an office.
        /// </summary>
        /// <param name="officeId">
        /// The office to get users for.
        /// </param>
        /// <param name="userStatus">
        /// Indicates to return only Active(value(s) False in database for which Column Deleted is set False in database), or Inactive user (value(s) True in database for which
        /// columns Deleted or HumaneReassigned is set True in database), or All users(value(s) True/False in database for which
        /// columns Deleted,HumaneReassigned are set than True/False or Null)
        /// </param>
        /// <param name="filterRule">
        /// Only users whose role names are contained in this rule are returned.
        /// </param>
        /// <returns>
        /// List of users for the office with the specified user status..
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any problem getting the users.
        /// </exception> 
        public IList<UserPersonProfile> GetUsersByOffice(int officeId, UserStatus userStatus, string filterRule)
        {
            IList<UserPersonProfile> users = new List<UserPersonProfile>();
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetUsersByOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, base.Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    cmd.AddInParameter("@Status", SqlDbType.NVarChar, userStatus.ToString());

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        int lastFoundUserId = -1;
                        int lastFoundUserPreviousId = -1;
                        UserPersonProfile lastFoundUser = null;
                        //Users are sorted on UserID to group roles together
                        while (dr.Read())
                        {
                            lastFoundUserId = Utility.GetSafeInt(dr["UserID"]);
                            EncoreRoleType encoreRoleType = DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles(Utility.GetSafeInt(dr["RoleID"]));

                            // The role name is matched against filterRule as a substring with
                            // string.Contains. A null filterRule throws here, and the outer catch
                            // reports that as a data access failure.
                            if (filterRule.Contains(encoreRoleType.ToString()))
                            {
                                // On the first kept row lastFoundUserPreviousId is -1, so this
                                // branch is never taken before lastFoundUser has been assigned.
                                if (lastFoundUserId == lastFoundUserPreviousId)
                                {
                                    //This is the same user, a diiferent role
                                    lastFoundUser.WhoAmI.Add(EncorePersonRole.Factory(
                                                encoreRoleType, lastFoundUser.WhoAmI));
                                }
                                else
                                {
                                    //This is a new user, create a user and Person and process
                                    Person person = new Person(Utility.GetSafeString(dr["FirstName"]), Utility.GetSafeString(dr["LastName"]));
                                    // Registration status comes only from the first kept row for
                                    // each user.
                                    person.SetRegistrationStatus(Utility.GetSafeBoolean(dr["Registered"]));
                                    person.Id = lastFoundUserId;

                                    // The first kept role is added to the new person directly.
                                    // Later rows add theirs through WhoAmI.
                                    person.Add(EncorePersonRole.Factory(encoreRoleType, person));

                                    // The username column becomes the profile key, and the Person
                                    // built above is attached to it.
                                    lastFoundUser = new UserPersonProfile(Utility.GetSafeString(dr["Username"]), person);

                                    // Inactive is taken only from the first kept row of each user.
                                    // Later rows for the same user only add roles.
                                    lastFoundUser.Inactive = Utility.GetSafeBoolean(dr["Deleted"]);

                                    users.Add(lastFoundUser);
                                }
                                // The previous id only advances on rows that pass the role filter.
                                // A user whose roles all fail the filter is never added.
                                // Filtered-out rows between two kept rows of the same user do not
                                // split that user.
                                lastFoundUserPreviousId = lastFoundUserId;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve list of users for office " + officeId, ex);
            }
            finally
            {
                // Disconnect is needed here because the reader keeps the connection open.
                DBEncore.Disconnect();
            }

            return users;
        }

        /// <summary>
        /// Adds an office to the system.
        /// </summary>
        /// <param name="office">
        /// The office to be added.
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any problem inserting the office.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If the office is null.
        /// </exception>
        public void AddOffice(Office office)
        {
            // A null office is rejected before any command is created.
            ArgumentValidator.CheckForNullReference(office, "office");

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("InsertOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The company comes from the data access object's own CompanyID, not from the
                    // office. The AddOffice(OfficeDetail) overload uses officeDetail.CompanyId
                    // instead.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, office.Name);
                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, office.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, office.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, office.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, office.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, office.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, office.Address.Country);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.TinyInt, (short)office.Type);
                    cmd.AddInParameter("@Registered", SqlDbType.Bit, office.ToBeRegistered);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, office.ContactName);
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@HomePhone", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.HomePhone));
                    cmd.AddInParameter("@AlternatePhone", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.AlternatePhone));
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Phone));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.URL));
                    // The time zone id is narrowed to a byte for a TinyInt parameter. Ids above
                    // 255 would overflow the cast. office.TimeZone must not be null.
                    cmd.AddInParameter("@TimeZoneID", SqlDbType.TinyInt, (byte)office.TimeZone.Id);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, office.ExternalId);
                    cmd.AddInParameter("@BillTo", SqlDbType.NVarChar, office.BillTo);
                    // An empty logo array is stored as a database null rather than as zero bytes.
                    // Logo must not be null, because Length is read unconditionally.
                    if (office.Logo.Length > 0)
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, office.Logo);
                    }
                    else
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, DBNull.Value);
                    }
                    cmd.AddOutParameter("@OfficeID", SqlDbType.Int);
                    cmd.AddOutParameter("@OfficeGUID", SqlDbType.UniqueIdentifier);

                    // When there is no last update time, DBNull is sent, so the procedure receives
                    // an explicit null rather than leaving out the parameter.
                    if (office.LastUpdateTime != null)
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, office.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    //store udf values
                    EntityDataAccess.AddUDFParamToCommand(cmd, office.UserDefinedFields);
                    DBEncore.ExecuteNonQuery(cmd);
                    // The outputs are read only after ExecuteNonQuery. Before that call, office.Id
                    // and office.OfficeGuid still hold their previous values.
                    office.Id = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                    office.OfficeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("OfficeGUID"));
                }

                // The event is published after the insert has run, inside the same try block. A
                // failure while looking up guids or publishing surfaces as "Could not insert
                // office" even though the row was written and office.Id is already set.
                OnOfficeCreated(CompanyID, office.Id);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert office", ex);
            }
        }

        /// <summary>
        /// Adds an office to the system.
        /// </summary>
        /// <param name="officeDetail">
        /// The office to be added.
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any problem inserting the office.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If the office is null.
        /// </exception>
        /// <returns>Office Id for the inserted office</returns>
        public int AddOffice(OfficeDetail officeDetail)
        {
            // A null detail is rejected before any command is created.
            ArgumentValidator.CheckForNullReference(officeDetail, "officeDetail");

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("InsertOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, officeDetail.CompanyId);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, officeDetail.OfficeName);
                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, officeDetail.AddressStreet1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, officeDetail.AddressStreet2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, officeDetail.AddressCity);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, officeDetail.AddressState);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, officeDetail.AddressPostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, officeDetail.AddressCountry);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (short)officeDetail.OfficeType);
                    cmd.AddInParameter("@Registered", SqlDbType.Bit, officeDetail.Registered);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, officeDetail.ContactName);
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, officeDetail.Fax);
                    cmd.AddInParameter("@HomePhone", SqlDbType.NVarChar, officeDetail.HomePhone);
                    cmd.AddInParameter("@AlternatePhone", SqlDbType.NVarChar, officeDetail.AlternatePhone);
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, officeDetail.WorkPhone);
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, officeDetail.Email);
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, officeDetail.Url);
                    // The TimeZone enum value is sent as its integer id. Only the detail overloads
                    // also send DSTObserved.
                    cmd.AddInParameter("@TimeZoneID", SqlDbType.SmallInt, (int)officeDetail.TimeZone);
                    cmd.AddInParameter("@DSTObserved", SqlDbType.Bit, officeDetail.DSTObserved);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, officeDetail.ExternalID);
                    // The output sizes are given explicitly here: 4 bytes for the int and 16 for
                    // the guid.
                    cmd.AddOutParameter("@OfficeID", SqlDbType.Int, 4);
                    cmd.AddOutParameter("@OfficeGUID", SqlDbType.UniqueIdentifier, 16);
                    // An empty logo array is stored as a database null. Logo must not be null.
                    if (officeDetail.Logo.Length > 0)
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, officeDetail.Logo);
                    }
                    else
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, DBNull.Value);
                    }

                    DBEncore.ExecuteNonQuery(cmd);
                    // Only the id output is read here. The guid output is not copied to
                    // officeDetail, and OnOfficeCreated fetches it again by id.
                    officeDetail.OfficeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                }

                OnOfficeCreated(officeDetail.CompanyId, officeDetail.OfficeId);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert office", ex);
            }

            return officeDetail.OfficeId;
        }

        /// <summary>
        /// Updates an existing office.
        /// </summary>
        /// <param name="office">
        /// The office to be updated.
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any problem updating the office.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If the office is null.
        /// </exception>
        public void UpdateOffice(Office office)
        {
            ArgumentValidator.CheckForNullReference(office, "office");

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("UpdateOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, office.Id);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, office.Name);
                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, office.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, office.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, office.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, office.Address.State);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, office.Address.PostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, office.Address.Country);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (short)office.Type);
                    cmd.AddInParameter("@Registered", SqlDbType.Bit, office.ToBeRegistered);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, office.ContactName);
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@HomePhone", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.HomePhone));
                    cmd.AddInParameter("@AlternatePhone", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.AlternatePhone));
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Phone));
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.URL));
                    // office.TimeZone must not be null, or the update fails before anything is
                    // sent.
                    cmd.AddInParameter("@TimeZoneID", SqlDbType.Int, office.TimeZone.Id);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, office.ExternalId);
                    cmd.AddInParameter("@BillTo", SqlDbType.NVarChar, office.BillTo);

                    //store udf values
                    EntityDataAccess.AddUDFParamToCommand(cmd, office.UserDefinedFields);

                    // The logo is replaced on every update. An empty array clears it to null, and
                    // a null Logo throws.
                    if (office.Logo.Length > 0)
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, office.Logo);
                    }
                    else
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, DBNull.Value);
                    }

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update office", ex);
            }

        }

        /// <summary>
        /// Updates an existing office.
        /// </summary>
        /// <param name="officeDetail">
        /// The Office Detail object that captures the details of the office to be updated
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any problem updating the office.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// If the office is null.
        /// </exception>
        public void UpdateOffice(OfficeDetail officeDetail)
        {
            ArgumentValidator.CheckForNullReference(officeDetail, "officeDetail");

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("UpdateOffice"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeDetail.OfficeId);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, officeDetail.OfficeName);
                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, officeDetail.AddressStreet1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, officeDetail.AddressStreet2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, officeDetail.AddressCity);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, officeDetail.AddressState);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, officeDetail.AddressPostalCode);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, officeDetail.AddressCountry);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (short)officeDetail.OfficeType);
                    cmd.AddInParameter("@Registered", SqlDbType.Bit, officeDetail.Registered);
                    cmd.AddInParameter("@ContactName", SqlDbType.NVarChar, officeDetail.ContactName);
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar, officeDetail.Fax);
                    cmd.AddInParameter("@HomePhone", SqlDbType.NVarChar, officeDetail.HomePhone);
                    cmd.AddInParameter("@AlternatePhone", SqlDbType.NVarChar, officeDetail.AlternatePhone);
                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, officeDetail.WorkPhone);
                    cmd.AddInParameter("@Email", SqlDbType.NVarChar, officeDetail.Email);
                    cmd.AddInParameter("@URL", SqlDbType.NVarChar, officeDetail.Url);
                    cmd.AddInParameter("@TimeZoneID", SqlDbType.Int, (int)officeDetail.TimeZone);
                    cmd.AddInParameter("@DSTObserved", SqlDbType.Bit, officeDetail.DSTObserved);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, officeDetail.ExternalID);


                    // The logo is replaced on every update. An empty array clears it to null, and
                    // a null Logo throws.
                    if (officeDetail.Logo.Length > 0)
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, officeDetail.Logo);
                    }
                    else
                    {
                        cmd.AddInParameter("@Logo", SqlDbType.VarBinary, DBNull.Value);
                    }
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not update office", ex);
            }
        }

        /// <summary>
        /// Deletes an office from the system.
        /// </summary>
        /// <param name="officeId">
        /// The office to delete from the system.
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any problem deleting the office.
        /// </exception>
        public void RemoveOffice(int officeId)
        {
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("DeleteOffice"))
                {
                    // The username goes with the delete, so the procedure can apply its own checks
                    // for the caller.
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not delete office " + officeId, ex);
            }
        }

        /// <summary>
        /// Sets the logo for an office
        /// </summary>
        /// <param name="officeId">
        /// The office id to set the logo for
        /// </param>
        /// <param name="logo">
        /// The bytes for the logo
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any error setting the logo.
        /// </exception>
        public void SetOfficeLogo(int officeId, byte[] logo)
        {
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("SetOfficeLogo"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    // The logo is sent as an Image parameter here, while insert and update send it
                    // as VarBinary.
                    cmd.AddInParameter("@Logo", SqlDbType.Image, logo);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not set logo for office " + officeId, ex);

            }

        }

        /// <summary>
        /// Retrieves a list of the available time zones
        /// </summary>
        /// <returns>
        /// The available time zones
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any errors getting the tiem zones.
        /// </exception>
        public IList<EncoreTimeZone> GetTimeZones()
        {
            IList<EncoreTimeZone> timeZones = new List<EncoreTimeZone>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetTimeZones"))
                {
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The zone is built with offset 0, and the offset is then set from
                            // Modifier, which is read as a double here as in PopulateOffice.
                            EncoreTimeZone tz =
                                    new EncoreTimeZone((Utility.GetSafeInt(dr["TimeZoneID"])),0);
                
                            tz.TimeZoneDescription = Utility.GetSafeString(dr["Description"]);
                            tz.TimeZoneOffset = Utility.GetSafeDouble(dr["Modifier"]);
                            
                            // Negative ids are excluded from the list. The user and patient time
                            // zone lookups build zones with id -1, so those can never match an
                            // entry here.
                            if (tz.Id > -1)
                            {
                                timeZones.Add(tz);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of time zones", ex);
            }

            return timeZones;
        }


        /// <summary>
        /// Retrieves basic information about a company
        /// for a particular user
        /// </summary>
        /// <param name="username">
        /// The user to get the company info for
        /// </param>
        /// <returns>
        /// The company the user belongs to
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any error retrieving the office for the user
        /// </exception>
        public Company GetCompanyInfo(string username)
        {
            Company company = null;

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetCompanyInfoByUsername"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];

                            CompanyTypes type = (CompanyTypes)Utility.GetSafeInt(dr["CompanyTypeID"]);
                            // The type is read before construction because Company takes its name
                            // and type in the constructor.
                            company = new Company(Utility.GetSafeString(dr["CompanyName"]), type);
                            company.Id = Utility.GetSafeInt(dr["CompanyID"]);
                            company.AccountWizardCompleted =
                                Utility.GetSafeBoolean(dr["SetupComplete"]);
                            company.BusinessAgreementCompleted =
                                Utility.GetSafeBoolean(dr["BusinessAgreementAccepted"]);
                            company.ServiceAgreementCompleted =
                                Utility.GetSafeBoolean(dr["ServiceAgreementAccepted"]);
                            company.ReSupplyAgreementCompleted =
                                Utility.GetSafeBoolean(dr["ResupplyAgreementAccepted"]);
                            int countryId=Utility.GetSafeInt(dr["CountryID"]);
                            // Country ids are checked against the enum before the cast. The
                            // company type cast above accepts any integer, whether or not it is
                            // defined.
                            if(Enum.IsDefined(typeof(Country),countryId))
                            {
                                company.ShippedToCountry =(Country) countryId;
                            }
                            else
                            {
                                // This exception is thrown inside the try block. The catch below
                                // wraps it again, so callers see it as the InnerException of
                                // "Could not retrieve company info".
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryId);
                            }
                        }
                        else
                        {
                            // When the user has no company row, a default Company is returned
                            // instead of null.
                            company = new Company();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not retrieve company info for user " + username, ex);
            }

            return company;
        }

        /// <summary>
        /// Sets the company and office for a person
        /// </summary>
        /// <param name="person">
        /// The person being setup
        /// </param>
        /// <param name="office">
        /// The office for the person
        /// </param>
        /// <param name="LCID">
        /// The language code for the company.
        /// </param>
        /// <exception cref="DataAccessException">
        /// Any exceptions inserting the company and office info.
        /// </exception>
        public void IsertCoFromWizard(Person person, Office office, int LCID)
        {
            try
            {
                // The company setup runs inside an explicit transaction, so a failure in
                // InsertCompanySetup rolls back everything the procedure wrote.
                DBEncore.BeginTransaction();

                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("InsertCompanySetup"))
                {
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, base.Username);

                    cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, person.FirstName);
                    cmd.AddInParameter("@LastName", SqlDbType.NVarChar, person.LastName);

                    // This reads person.PersonsOffice.ParentCompany, which must be set; the office
                    // argument does not supply the company type.
                    cmd.AddInParameter("@CompanyTypeID", SqlDbType.Int,
                                        (int)person.PersonsOffice.ParentCompany.Type);

                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, office.Id);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.Int, (int)office.Type);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar, office.Name);

                    cmd.AddInParameter("@Address1", SqlDbType.NVarChar, office.Address.Street1);
                    cmd.AddInParameter("@Address2", SqlDbType.NVarChar, office.Address.Street2);
                    cmd.AddInParameter("@City", SqlDbType.NVarChar, office.Address.City);
                    cmd.AddInParameter("@State", SqlDbType.NVarChar, office.Address.State);
                    cmd.AddInParameter("@Country", SqlDbType.NVarChar, office.Address.Country);
                    cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, office.Address.PostalCode);

                    cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar,
                                       office.ContactMethods.GetValue(ContactMethodTypes.Phone));
                    cmd.AddInParameter("@Fax", SqlDbType.NVarChar,
                                       office.ContactMethods.GetValue(ContactMethodTypes.Fax));

                    // The time zone id is narrowed to short for a SmallInt parameter.
                    cmd.AddInParameter("@TimeZoneID", SqlDbType.SmallInt, (short)office.TimeZone.Id);

                    cmd.AddInParameter("@LanguageCode", SqlDbType.Int, LCID);
                    

                    DBEncore.ExecuteNonQuery(cmd);
                }

                DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                // Rollback runs before the wrap-and-throw, so the connection does not keep an open
                // transaction after an error.
                DBEncore.RollbackTransaction();

                throw new DataAccessException(
                    "Could not set insert new company info", ex);
            }
        }
        /// <summary>
        /// Get the office id for the given name.
        /// </summary>
        /// <param name="companyId">
        /// The company containing the office.
        /// </param>
        /// <param name="officeName">
        /// The name of the office.
        /// </param>
        /// <returns>The id of the office.</returns>
        public int GetOfficeIdByName(int companyId, string officeName)
        {
            int officeId;
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetOfficeIdByName"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@OfficeName", SqlDbType.NVarChar,
                                        officeName);

                    cmd.AddOutParameter("@OfficeId", SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    // If no office has that name in the company, the result comes from GetSafeInt
                    // on a null output.
                    officeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeId"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Could not get office id for specified office name.", ex);
            }

            return officeId;
        }

        private IDictionary<string, object> GetUserDefinedFieldValues(UserFieldDefinitionEntity entity, int entityID, string userName)
        {
            // A new custom field data access object is created and disposed for each call.
            using (CustomFieldDataAccess customFieldDA = new CustomFieldDataAccess(null))
            {
                return customFieldDA.GetUserDefinedFieldValues(
                    entity, entityID, userName);
            }
        }

        /// <summary>
        /// Checks whether the ExternalID is unique across all the offices of the given type under given company.
        /// </summary>
        /// <param name="externalID">
        /// External ID
        /// </param>
        /// <param name="officeType">
        /// OfficeType as one of OfficeTypes.
        /// </param>
        /// <param name="companyID">
        /// CompanyID.
        /// </param>
        /// <returns>
        /// Returns true if ExternalID is unique; otherwise returns false.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any problem checking the external id.
        /// </exception>
        public bool IsOfficeExternalIDUnique(string externalID, OfficeTypes officeType, int companyID)
        {
            bool isUnique = false;
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("IsExistingExternalIDByOfficeType"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, externalID);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.NVarChar, (int)officeType);
                    cmd.AddOutParameter("@ExistsFlag", SqlDbType.Bit);
                    // ExecuteScalar is called only so that the procedure runs; its return value is
                    // ignored and the answer comes from the output flag.
                    DBEncore.ExecuteScalar(cmd);
                    bool exists = Utility.GetSafeBoolean(cmd.GetParameterValue("@ExistsFlag"));
                    // The procedure reports whether the id already exists, so uniqueness is its
                    // negation.
                    isUnique = !exists;
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Unable to retrieve external id is unique or not. Company ID is : "
                    + companyID + " External ID is : " + externalID + " Office Type is : " + officeType, ex);
            }

            return isUnique;
        }

        /// <summary>
        /// Gets the office guid for given external id.
        /// </summary>
        /// <param name="externalID">
        /// External ID.
        /// </param>
        /// <param name="officeType">
        /// OfficeType as one of OfficeTypes.
        /// </param>
        /// <param name="companyID">
        /// CompanyID.
        /// </param>
        /// <returns>
        /// Returns the guid of the office with the given external id.
        /// </returns>
        /// <exception cref="DataAccessException">
        /// Any problem retrieving the office guid.
        /// </exception>
        public Guid GetOfficeGuidByExternalID(string externalID, OfficeTypes officeType, int companyID)
        {
            Guid officeGuid = Guid.Empty;
            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetOfficeGUIDByExternalID"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, externalID);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.NVarChar, (int)officeType);
                    cmd.AddOutParameter("@OfficeGUID", SqlDbType.UniqueIdentifier);
                    // The result is taken from the output parameter, not from the scalar return
                    // value.
                    DBEncore.ExecuteScalar(cmd);
                    // When no office matches, the value comes from GetSafeGuid rather than an
                    // exception.
                    officeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("@OfficeGUID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Unable to retrieve office guid. Company ID is : " + companyID +
                    " External ID is : " + externalID + " Office Type is : " + officeType, ex);
            }

            return officeGuid;
        }

        /// <summary>
        /// Retrieves list of OfficeBase object for given office Id, CompanyId, OfficeType and Clinic's registered status. 
        /// </summary>
        /// <param name="companyId">To retreive offices belonging to given company, the company is identified using this parameter.</param>
        /// <param name="officeId">Null parameter will return all office under the given compantId. To retrieve specific office provide office Id here.</param>
        /// <param name="officeType">Indicates the type of office to retrieve in search.</param>
        /// <param name="registered">Use this parameter to restrict search to only Registered or unregistered offices. Null parameter returns all office,i.e., distributors,
        /// homecare offices and clinic.</param>
        /// <returns>List of Office Base object that represents only id,name, office type and registered status.</returns>
        public List<OfficeBase> GetAllOfficesBaseInfo(int companyId, int? officeId, OfficeTypes officeType, bool? registered)
        {
            List<OfficeBase> results = new List<OfficeBase>();

            try
            {
                using (ISqlCommandWrapper cmd =
                    DBEncore.CreateCommand("GetAllOfficesBaseInfo"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    // A null officeId leaves out the parameter, so the procedure returns every
                    // office of the company.
                    if (officeId.HasValue)
                    {
                        cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeId);
                    }
                    // NullOption means no type filter, so the parameter is left out and the
                    // procedure returns all types.
                    if (officeType != OfficeTypes.NullOption)
                    {
                        cmd.AddInParameter("@OfficeTypeID", SqlDbType.NVarChar, (int)officeType);
                    }
                    if (registered.HasValue)
                    {
                        cmd.AddInParameter("@Registered", SqlDbType.Bit, registered);
                    }
                    // Only offices that are not marked deleted are returned.
                    cmd.AddInParameter("@Deleted", SqlDbType.Bit, (int)RecordDeletionStatus.NotDeleted);

                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        OfficeBase office;
                        foreach (DataRow dr in dt.Rows)
                        {
                            office = new OfficeBase();
                            office.Id = Utility.GetSafeInt(dr["OfficeID"]);                            
                            // ToString turns a database null into an empty string instead of
                            // throwing.
                            office.Name = dr["OfficeName"].ToString();
                            // A direct cast keeps any integer, even one that is not a defined
                            // OfficeTypes value.
                            office.Type = (OfficeTypes)Utility.GetSafeInt(dr["OfficeTypeID"]);
                            office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);

                            results.Add(office);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException(
                    "Unable to retrieve office list for drop down menus. Company ID is : " + companyId +
                    " Office Type is : " + officeType, ex);
            }

            return results;
        }

        #region private methods
        /// <summary>
        /// Helper method to call appropriate method to publish office created event.
        /// </summary>
        /// <param name="companyId">Compnay Id.</param>
        /// <param name="officeId">Office ID</param>
        void OnOfficeCreated(int companyId, int officeId)
        {
            // The cast throws if the DI container returns an object that does not implement
            // IAppConfigDataAccess. That error reaches the caller wrapped as an insert failure.
            IAppConfigDataAccess da = (IAppConfigDataAccess)DIContext.GetObject("AppConfigDataAccess");
            
            // The guid is read back from the database by id, which costs an extra round trip per
            // created office. The companyId is resolved to a guid through the AppConfigDataAccess
            // object from the DI container.
            Guid officeGuid = GetOfficeGuidById(officeId);
            Guid companyGuid = da.GetCompanyGuidById(companyId);

            //publish the office created event
            EventPublisher.Publish(new OfficeCreatedEvent(companyGuid, officeGuid));
        }

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Gets/Sets the IEventPublisher attribute.
        /// </summary>
        IEventPublisher EventPublisher { get; set; }

        #endregion

        #region IOfficeDataAccess Members

        /// <summary>
        /// Gets the office ID for the office Guid in the current company for current repository.
        /// </summary>
        /// <param name="officeGuid">Office Guid</param>
        /// <returns>Returns Office ID if found; 0 otherwise</returns>
        public int GetOfficeIDByGuid(System.Guid officeGuid)
        {
            // The result defaults to 0, which is also what an empty guid returns.
            int officeID = 0;

            //If the Office guid is empty, don't even bother calling the database. There might not even BE a
            //database yet.
            if (officeGuid != System.Guid.Empty)
            {
                try
                {
                    using (ISqlCommandWrapper cmd =
                        DBEncore.CreateCommand("GetOfficeIDByGuid"))
                    {
                        // The lookup is limited to the current company, so a guid from another
                        // company gives 0.
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, base.CompanyID);
                        cmd.AddInParameter("@OfficeGUID", SqlDbType.UniqueIdentifier, officeGuid);
                        cmd.AddOutParameter("@OfficeID", SqlDbType.Int);

                        DBEncore.ExecuteNonQuery(cmd);

                        officeID = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                    }
                }
                catch (System.Exception ex)
                {
                    throw new DataAccessException(
                        "Could not get office id for Guid:  " + officeGuid + ". Company ID : " +
                            base.CompanyID, ex);
                }
            }

            return officeID;
        }

        #endregion

        #region IOfficeDataAccess Members


        /// <summary>
        /// Retrieves list of OfficeSearchResult object for requested page, pageSize, sortOrders, filters and the view. The search includes 
        /// office Name, ADT ID, and OfficeID. This is part of the summary search detail view changes.
        /// </summary>
        /// <param name="officeID">Logged in users officeID.</param>
        /// <param name="companyId">Company of the logged in user.</param>
        /// <param name="registered">1 indicates only registered, 0 indicates only not registered office users.</param>
        /// <param name="officeType">Type of logged in user.</param>
        /// <param name="page">Requested page for which results are to be retrieved.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="view">Saved search parameters.</param>
        /// <param name="results">Number of search results.</param>
        public List<OfficeSearchResult> GetOfficeSearchResultsOfSameType(int officeID, int companyId,
               bool registered, OfficeTypes officeType, int page, int pageSize, GridView view, out int results)
        {
            List<OfficeSearchResult> lstOfficeSearchResult = null;

            // Multiple sort expressions are joined with commas into one Dynamic LINQ OrderBy
            // string. A view with no sort expressions gives an empty string, and the OrderBy is
            // skipped.
            string sortExpressions = string.Join(",", view.SortExpressions.ToArray());
            string filterExpressions = view.FilterExpression;

            //Define fields to be always aliased.
            SortedDictionary<string, Field> dicOfficeListViewAlias = new SortedDictionary<string, Field>();
            dicOfficeListViewAlias.Add("OfficeID", new Field("OfficeID"));
            dicOfficeListViewAlias.Add("OfficeName", new Field("OfficeName"));
            dicOfficeListViewAlias.Add("OfficeTypeID", new Field("OfficeTypeID"));
            dicOfficeListViewAlias.Add("City", new Field("ContactInformationTbl.City"));
            dicOfficeListViewAlias.Add("State", new Field("ContactInformationTbl.State"));
            dicOfficeListViewAlias.Add("PostalCode", new Field("ContactInformationTbl.PostalCode"));
            sortExpressions = QueryUtilities.SetOrderByFields(sortExpressions, dicOfficeListViewAlias);
            filterExpressions = QueryUtilities.SetFilterFields(filterExpressions, dicOfficeListViewAlias);

            results = 0;

            // When officeID is zero or negative, no query runs, results stays 0 and the method
            // returns null rather than an empty list.
            if (officeID > 0)
            {
                try
                {
                    // The LINQ to SQL context opens its own connection from the connection string
                    // and is disposed after both queries.
                    using (DBML.EncoreDBDataContext context = new DBML.EncoreDBDataContext(base.DBEncore.ConnectionString))
                    {
                        IQueryable<DBML.OfficeTbl> officeTbl = context.OfficeTbls.AsQueryable<DBML.OfficeTbl>();
                        IQueryable<DBML.ContactInformationTbl> contactInformationTbl = context.ContactInformationTbls.AsQueryable<DBML.ContactInformationTbl>();

                        // Filter and sort are applied to the office table before the join. The
                        // alias map renames City, State and PostalCode to ContactInformationTbl
                        // columns so that Dynamic LINQ can resolve them.
                        if (!string.IsNullOrEmpty(filterExpressions))
                            officeTbl = officeTbl.Where(filterExpressions);

                        if (!string.IsNullOrEmpty(sortExpressions))
                            officeTbl = officeTbl.OrderBy(sortExpressions);

                        // The where clause leaves out the given office itself and keeps the
                        // company's other offices of the same type and registration flag.
                        var query = from office in officeTbl
                                    join ci in contactInformationTbl on office.ContactInformationID equals ci.ContactInformationID
                                    where ci.CompanyID == companyId && office.CompanyID == companyId && office.OfficeID != officeID
                                          && office.OfficeTypeID == (int)officeType && office.Registered == registered
                                    select new OfficeSearchResult
                                    {
                                        OfficeID = office.OfficeID,
                                        OfficeType = (OfficeTypes)office.OfficeTypeID,
                                        City = ci.City,
                                        State = ci.State,
                                        OfficeName = office.OfficeName,
                                        PostalCode = ci.PostalCode
                                    };

                        // Count and the paged query each run as separate SQL statements on the
                        // same context.
                        results = query.Count();
                        // Page is zero-based. For example, page 2 with pageSize 25 skips 50 rows
                        // and takes rows 51 to 75. Count runs before paging, so results holds the
                        // total match count, not the size of the returned page.
                        lstOfficeSearchResult = query.Skip<OfficeSearchResult>(page * pageSize).Take(pageSize).ToList();
                    }
                }
                catch (System.Exception ex)
                {
                    throw new DataAccessException("An exception encountered while executing" +
                        " GetOfficeSearchResultsOfSameType. The office ID is : " + officeID, ex);
                }
            }

            return lstOfficeSearchResult;
        }

        #endregion

        #region IOfficeDataAccess Members

        /// <summary>
        /// Retrieves list of OfficeBrief object.
        /// </summary>
        /// <param name="stateFilter">
        /// Indicates the behavior that decides whether only clinics in Mobile state,forwarded state or all clinics are to be retrieved
        /// </param>
        public List<OfficeBrief> GetOfficeBriefs(OfficeStateFilter stateFilter)
        {
            // Unlike the company overload, this one uses the base CompanyID and does not report
            // offices missing settings.
            List<OfficeBrief> officeBriefs = new List<OfficeBrief>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOfficeBriefs"))
                {

                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, base.CompanyID);
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, base.Username);
                    // An explicit DBNull is sent for the office type, so briefs of every office
                    // type come back.
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.TinyInt, System.DBNull.Value);

                    // The state filter is translated to the procedure's codes: All is 0, forwarded
                    // is 1 and mobile is 2. Any other value throws before the query runs, and the
                    // catch below wraps that error again.
                    switch (stateFilter)
                    {
                        case OfficeStateFilter.All:
                            cmd.AddInParameter("@OfficeStateFilter", SqlDbType.TinyInt, 0);
                            break;
                        case OfficeStateFilter.OnlyForwardedClinic:
                            cmd.AddInParameter("@OfficeStateFilter", SqlDbType.TinyInt, 1);
                            break;
                        case OfficeStateFilter.OnlyMobileClinic:
                            cmd.AddInParameter("@OfficeStateFilter", SqlDbType.TinyInt, 2);
                            break;
                        default:
                            throw new DataAccessException("Uknown Office State filter enocuntered. Office State Filter is : "
                                + stateFilter);
                    }

                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            //read the information into Office and add to the list
                            OfficeBrief officeBrief = new OfficeBrief();
                            officeBrief.OfficeId = Utility.GetSafeInt(reader["OfficeID"]);
                            officeBrief.OfficeName = Utility.GetSafeString(reader["OfficeName"]);
                            officeBrief.QuantityOfficeUsers = Utility.GetSafeString(reader["QuantityOfficeUsers"]);
                            officeBrief.InTherapyDataRecalculationQueue = Utility.GetSafeBoolean(reader["IsRecalculating"]);
                            officeBrief.TherapyRecalculationPercentageCompleted = Utility.GetSafeString(reader["PercentComplete"]);
                            officeBriefs.Add(officeBrief);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of office briefs", ex);
            }
            finally
            {
                // Disconnect is needed here because the reader keeps the connection open.
                DBEncore.Disconnect();
            }

            return officeBriefs;
        }


        #endregion

        #region IOfficeDataAccess Members


        /// <summary>
        /// Retrieves the office type of the given office ID
        /// </summary>
        /// <param name="officeID">Office ID</param>
        /// <returns>The office type</returns>
        public OfficeTypes GetOfficeTypeByID(int officeID)
        {
            // The default enum value is only returned if no exception occurs before parsing
            // completes.
            OfficeTypes officeType = default(OfficeTypes);
            
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeTypeByOfficeID"))
                {
                    cmd.AddInParameter("@OfficeID", SqlDbType.Int, officeID);
                    cmd.AddOutParameter("@OfficeTypeID", SqlDbType.Int);

                    DBEncore.ExecuteNonQuery(cmd);

                    int officeTypeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeTypeID"));
                    // If the output is null, the value comes from GetSafeInt rather than an
                    // exception. Enum.Parse then accepts it even when it is not a defined type.
                    officeType = (OfficeTypes)Enum.Parse(typeof(OfficeTypes), officeTypeId.ToString());
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get office type for office id :" + officeID, ex);
            }

            return officeType;
            
        }

        #endregion
    }
}
