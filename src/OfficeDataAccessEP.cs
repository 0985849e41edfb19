/*
 * Reads and writes office, company and time-zone data for the data layer, mostly by running named
 * stored procedures through the DBEncore command wrapper from DALBase, and once through a LINQ to
 * SQL query on EncoreDBDataContext. Each public method builds one command, adds typed input and
 * output parameters, runs it, and maps rows or output values into data-container objects. Any
 * failure is wrapped in a DataAccessException that keeps the original as the inner exception. Many
 * calls are scoped by the inherited Username or CompanyID. Both insert paths end by publishing an
 * OfficeCreatedEvent through OnOfficeCreated.
 */
namespace Encore.DAL.SQLServer
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using Encore.Exception;
	using Encore.SqlServer.Contract;
    using Encore.DAL.Interface;
    using Encore.DAL.SQLServer.Entity;
    using Encore.DAL.SQLServer.DBML;
    using Encore.DataContainers;
    using Encore.DataContainers.BusinessUnits;
    using Encore.DataContainers.People;
    using Encore.DataContainers.Security;
    using Encore.DataContainers.Settings;
    using Encore.DI;
    using Encore.Logger;
    using Encore.Utilities;
    using Encore.DAL.Publisher;
    using Encore.DAL.Publisher.Events;
    using System.Linq;
    using System.Linq.Dynamic;
    using Dynamic;

    /// <summary>
    /// Data access implementation for Office business objects
    /// </summary>
    public class OfficeDataAccessEP : DALBase, IOfficeDataAccess
    {
        /// <summary>
        /// Runs the DALBase constructor first, then gives this instance its own
        /// FrameworkEventPublisher. OnOfficeCreated publishes through that publisher, so both
        /// AddOffice overloads depend on this assignment having run before they are called.
        /// </summary>
        public OfficeDataAccessEP()
            : base()
        {
            this.EventPublisher = new FrameworkEventPublisher();
        }

        /// <summary>
        /// Gets the Time Zone offset by user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <returns></returns>
        public EncoreTimeZone GetTzOffsetByUser(string username)
        {
            // This check runs outside the try block. Whatever it raises reaches the caller as it
            // is, not wrapped in a DataAccessException, and the stored procedure is never reached.
            ArgumentValidator.CheckForEmptyString(username, "username");
            EncoreTimeZone tz = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetTimeZoneOffsetByUser"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, username);
                    // The offset comes back only through this output parameter, so the command is
                    // run with ExecuteNonQuery and no rows are read. Afterwards the value is
                    // fetched from the command by its name without the @ prefix.
                    cmd.AddOutParameter("@Offset", System.Data.SqlDbType.Real, 8);
                    DBEncore.ExecuteNonQuery(cmd);

                    // Only an offset is known here, so the zone is built with id -1. GetTimeZones
                    // keeps only ids of 0 and above, so no entry in that list will ever match this
                    // object by id. GetSafeDouble turns the output into a double; a stored offset
                    // of -5, for example, comes back as -5.0.
                    tz = new EncoreTimeZone(-1, Utility.GetSafeDouble(cmd.GetParameterValue("Offset")));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve time zone for user " + username, ex);
            }

            return tz;
        }

        /// <summary>
        /// Gets the Time Zone offset by Patient.
        /// </summary>
        /// <param name="patientId">The patient id.</param>
        /// <returns></returns>
        public EncoreTimeZone GetTzOffsetByPatient(int patientId)
        {
            // Works like GetTzOffsetByUser but is keyed by patient id. This check also runs before
            // the try, so its outcome is not wrapped.
            ArgumentValidator.CheckForNullReference(patientId, "patientId");

            EncoreTimeZone tz = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetTimeZoneOffsetByPatient"))
                {
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientId);
                    cmd.AddOutParameter("@Offset", System.Data.SqlDbType.Real, 8);
                    DBEncore.ExecuteNonQuery(cmd);

                    // As in the username variant, the zone id is fixed at -1 and only the offset
                    // read from @Offset carries information for callers.
                    tz = new EncoreTimeZone(-1, Utility.GetSafeDouble(cmd.GetParameterValue("Offset")));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve time zone for patient " + patientId.ToString(), ex);
            }

            return tz;
        }
        
        /// <summary>
        /// Gets all the offices.
        /// </summary>
        /// <returns>A collection of Office objects</returns>
        public List<Office> GetAllOffices()
        {
            // The list is created before the try. A successful call whose procedure returns no
            // rows therefore gives an empty list, never null, and this holds for every
            // GetAllOffices overload.
            List<Office> collection = new List<Office>();

            try
            {
                // Sends only the inherited Username. All five GetAllOffices overloads call this
                // same procedure with different parameter sets. Any parameter an overload leaves
                // out is not sent at all, and the procedure is left to handle its absence.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOffices"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);

                    // The rows are copied into the DataTable before ProcessAllOffices runs. That
                    // helper issues a second command (GetTimeZones) on DBEncore while this command
                    // object is still inside its using block.
                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all offices.
        /// </summary>
        /// <param name="Username">The username.</param>
        /// <returns></returns>
        public List<Office> GetAllOffices(string Username)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOffices"))
                {
                    // The method parameter is named Username and hides the inherited Username
                    // property inside this method. The value passed in, not the current user's
                    // name, is what the procedure receives as @Username.
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all offices.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <returns></returns>
        public List<Office> GetAllOffices(int companyId)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOffices"))
                {
                    // Adds an explicit company id as an extra criterion. The inherited Username is
                    // still sent, so both values reach the procedure together.
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets the office briefs.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <param name="typeFilter">The type filter.</param>
        /// <param name="stateFilter">The state filter.</param>
        /// <param name="officeBriefs">The office briefs.</param>
        /// <param name="missingOrganizationSettings">The ids of offices without organization settings.</param>
        public void GetOfficeBriefs(int companyId, OfficeTypes typeFilter, OfficeStateFilter stateFilter,
                                    out List<OfficeBrief> officeBriefs, out List<int> missingOrganizationSettings)
        {
            // Both out lists are assigned new instances before the try. Each call therefore starts
            // from empty lists, and nothing from an earlier call carries over. If the call throws,
            // the caller gets the exception instead of the outputs.
            officeBriefs = new List<OfficeBrief>();
            missingOrganizationSettings = new List<int>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOfficeBriefs"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyId);
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    // The enum values are narrowed to Byte to match the TinyInt parameters. In the
                    // default unchecked context a value above 255 would wrap; 257 would be sent as
                    // 1.
                    Byte officeTypeID = (Byte)typeFilter;
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.TinyInt, officeTypeID);
                    Byte officeStateFilter = (Byte)stateFilter;
                    cmd.AddInParameter("@OfficeStateFilter", System.Data.SqlDbType.TinyInt, officeStateFilter);

                    // A forward-only reader holds the connection until the using block ends. The
                    // finally block then calls Disconnect, and it does so whether the loop
                    // finished normally or an exception was thrown while reading.
                    using (System.Data.IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            OfficeBrief officeBrief = new OfficeBrief();
                            officeBrief.OfficeId = Utility.GetSafeInt(dr["OfficeID"]);
                            officeBrief.OfficeName = Utility.GetSafeString(dr["OfficeName"]);
                            // QuantityOfficeUsers and PercentComplete are kept as strings, exactly
                            // as GetSafeString returns them. They are not parsed into numbers, so
                            // formatting is left to the callers.
                            officeBrief.QuantityOfficeUsers = Utility.GetSafeString(dr["QuantityOfficeUsers"]);
                            officeBrief.InTherapyDataRecalculationQueue = Utility.GetSafeBoolean(dr["IsRecalculating"]);
                            officeBrief.TherapyRecalculationPercentageCompleted = Utility.GetSafeString(dr["PercentComplete"]);
                            officeBriefs.Add(officeBrief);

                            // Only a true database null counts here, because the raw column is
                            // compared with DBNull.Value. Such an office still appears in
                            // officeBriefs and is also listed in missingOrganizationSettings. For
                            // example, rows for offices 4 and 9, with the column null only for 9,
                            // give two briefs and a missing list of [9].
                            if (dr["OfficeSystemSettings_OfficeID"] == DBNull.Value)
                            {
                                missingOrganizationSettings.Add(officeBrief.OfficeId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of office briefs", ex);
            }
            finally
            {
                this.DBEncore.Disconnect();
            }
        }

        public List<OfficeBrief> GetOfficeBriefs(OfficeStateFilter stateFilter)
        {
            var officeBriefs = new List<OfficeBrief>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOfficeBriefs"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.TinyInt, System.DBNull.Value);
                    // Each known filter is sent as its own integer value. Any other value, such as
                    // an out-of-range int cast to OfficeStateFilter, throws here inside the try.
                    // The outer catch then wraps it again as "Could not retrieve list of office
                    // briefs", with this message as the inner exception.
                    switch (stateFilter)
	                {
		                case OfficeStateFilter.All:
                            cmd.AddInParameter("@OfficeStateFilter", System.Data.SqlDbType.TinyInt, (int)OfficeStateFilter.All);
                            break;
                        case OfficeStateFilter.Active:
                            cmd.AddInParameter("@OfficeStateFilter", System.Data.SqlDbType.TinyInt, (int)OfficeStateFilter.Active);
                            break;
                        case OfficeStateFilter.Inactive:
                            cmd.AddInParameter("@OfficeStateFilter", System.Data.SqlDbType.TinyInt, (int)OfficeStateFilter.Inactive);
                            break;
                        default:
                            throw new DataAccessException("Uknown Office State filter enocuntered. Office State Filter is : " + stateFilter.ToString());
		                    
	                }

                    using (System.Data.IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            OfficeBrief officeBrief = new OfficeBrief();
                            officeBrief.OfficeId = Utility.GetSafeInt(dr["OfficeID"]);
                            officeBrief.OfficeName = Utility.GetSafeString(dr["OfficeName"]);
                            officeBrief.QuantityOfficeUsers = Utility.GetSafeString(dr["QuantityOfficeUsers"]);
                            officeBrief.InTherapyDataRecalculationQueue = Utility.GetSafeBoolean(dr["IsRecalculating"]);
                            officeBrief.TherapyRecalculationPercentageCompleted = Utility.GetSafeString(dr["PercentComplete"]);
                            officeBriefs.Add(officeBrief);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of office briefs", ex);
            }
            finally
            {
                this.DBEncore.Disconnect();
            }
            return officeBriefs;
        }

        /// <summary>
        /// Get search results for offices of the same type as the current office.
        /// </summary>
        /// <param name="officeID">Filter items by this value.</param>
        /// <param name="officeType">Should be the same office type as the currently selected office.</param>
        /// <param name="page">The 0 based page index into the large result set.</param>
        /// <param name="pageSize">The size of the page for pagination.</param>
        /// <returns>Office Search Results representing offices of the same type.</returns>
        public List<OfficeSearchResult> GetOfficeSearchResultsOfSameType(int officeID, int companyId, bool registered, OfficeTypes officeType, int page, int pageSize, GridView view, out int results)
        {
            // Stays null rather than empty when officeID is 0 or negative, because the whole query
            // block is skipped. Callers must therefore handle a null list with results set to 0.
            List<OfficeSearchResult> collection = null;

            // These lines and the field map below run outside the try, so a null view surfaces as
            // a NullReferenceException rather than a DataAccessException. The sort expressions are
            // joined with commas into one order string; the list ["City", "OfficeName desc"]
            // becomes "City,OfficeName desc" before the field names are rewritten.
            string sortExpression = string.Join(",", view.SortExpressions.ToArray());
            string filterExpression = view.FilterExpression;

            //Set the fields that we can sort by and filter by. Any unknown values will cause an exception so only choose specified fields.
            SortedDictionary<string, Field> fieldMap = new SortedDictionary<string, Field>();
            // Keys are the names the grid may use; values are member paths on OfficeTbl. City,
            // State and PostalCode go through ContactInformationTbl because the dynamic filter and
            // sort are applied to the office query before the join, so each path must be reachable
            // from an OfficeTbl row. SortedDictionary.Add throws on a repeated key, so each name
            // may appear once.
            fieldMap.Add("OfficeID", new Field("OfficeID"));
            fieldMap.Add("OfficeName", new Field("OfficeName"));
            fieldMap.Add("OfficeTypeID", new Field("OfficeTypeID"));
            fieldMap.Add("City", new Field("ContactInformationTbl.City"));
            fieldMap.Add("State", new Field("ContactInformationTbl.State"));
            fieldMap.Add("PostalCode", new Field("ContactInformationTbl.PostalCode"));

            //Set the name of each filter to search against.
            sortExpression = Dynamic.QueryUtilities.SetOrderByFields(sortExpression, fieldMap);
            filterExpression = Dynamic.QueryUtilities.SetFilterFields(filterExpression, fieldMap);

            // results is an out parameter and must be assigned on every path. Setting it here
            // covers the branch where officeID is not positive and no query runs.
            results = 0;
            if (officeID > 0)
            {
                try
                {
                    // A new data context is opened for each call on the same connection string as
                    // DBEncore and is disposed when the using block ends. Both Count and ToList
                    // must run inside this block, because the query is executed only when they are
                    // called.
                    using (EncoreDBDataContext edc = new EncoreDBDataContext(this.DBEncore.ConnectionString))
                    {
                        IQueryable<OfficeTbl> offices = edc.OfficeTbls.AsQueryable();

                        IQueryable<ContactInformationTbl> contactInformations = edc.ContactInformationTbls.AsQueryable();

                        //Perform Filtering.
                        if (!string.IsNullOrEmpty(filterExpression))
                            offices = offices.Where(filterExpression);

                        //Sorting
                        if (!String.IsNullOrEmpty(sortExpression))
                            offices = offices.OrderBy(sortExpression);

                        // Inner-joins each office to its contact information on
                        // ContactInformationID, so an office with no matching contact row is left
                        // out. The Where clause drops the office passed in. It keeps rows whose
                        // office and contact both belong to companyId and that match the requested
                        // type and registration flag. The Select then builds each
                        // OfficeSearchResult from the joined pair.
                        var selector = offices.Join(contactInformations,
                                                    office => office.ContactInformationID,    //Foreign Key
                                                    ci => ci.ContactInformationID,
                                                    (office, ci) => new
                                                    {
                                                        office,
                                                        ci
                                                    })
                                                    .Where(x => x.office.OfficeID != officeID
                                                                && x.ci.CompanyID == companyId
                                                                && x.office.CompanyID == companyId
                                                                && x.office.OfficeTypeID == (int)officeType
                                                                && x.office.Registered == registered)
                                                    .Select(x => new OfficeSearchResult()
                                                    {
                                                        OfficeID = x.office.OfficeID,
                                                        OfficeType = (OfficeTypes)x.office.OfficeTypeID,
                                                        OfficeName = x.office.OfficeName,
                                                        City = x.ci.City,
                                                        State = x.ci.State,
                                                        PostalCode = x.ci.PostalCode
                                                    });

                        // Count runs as its own query over the full filtered set, before any
                        // paging. results is therefore the total number of matches, not the size
                        // of the page returned.
                        results = selector.Count();

                        // Page is zero-based. With page 2 and pageSize 25, Skip(50).Take(25)
                        // returns matches 51 to 75. A page past the last match gives an empty
                        // list, not null.
                        collection = selector.Skip(page * pageSize)
                                             .Take(pageSize)
                                             .ToList();
                    }
                }
                catch (Exception ex)
                {
                    throw new DataAccessException("An exception encountered while executing GetOfficeSearchResultsOfSameType. The office ID is : " + officeID, ex);
                }
            }
            return collection;
        }

        /// <summary>
        /// Retrieves Office ID by GUID
        /// </summary>
        /// <param name="officeGuid">GUID</param>
        /// <returns>OfficeID</returns>
        public int GetOfficeIDByGuid(Guid officeGuid)
        {
            // For Guid.Empty the method returns 0 without sending any command to the database.
            int officeId = 0;
            if (officeGuid != Guid.Empty)
            {
                try
                {
                    using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeIDByGuid"))
                    {
                        // The GUID is sent together with the inherited CompanyID, not a company id
                        // supplied by the caller.
                        cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, CompanyID);
                        cmd.AddInParameter("@OfficeGUID", System.Data.SqlDbType.UniqueIdentifier, officeGuid);
                        cmd.AddOutParameter("@OfficeID", System.Data.SqlDbType.Int);
                        DBEncore.ExecuteNonQuery(cmd);

                        officeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                    }
                }
                catch (Exception ex)
                {
                    throw new DataAccessException("Could not get office id for Guid:  " + officeGuid + ". Company ID : " + CompanyID , ex);
                }
            }

            return officeId;
        }

        /// <summary>
        /// Gets all the offices.
        /// </summary>
        /// <param name="officeType">OfficeType</param>
        /// <returns>A collection of Office objects</returns>
        public List<Office> GetAllOffices(int companyId, OfficeTypes officeType)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOffices"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyId);
                    // This overload and GetAllOffices(OfficeTypes) are the only GetAllOffices
                    // overloads that send an office type. Both pass the enum's numeric value as an
                    // Int.
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.Int, (int)officeType);
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets all offices.
        /// </summary>
        /// <returns></returns>
        public List<Office> GetAllOffices(OfficeTypes officeType)
        {
            List<Office> collection = new List<Office>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOffices"))
                {
                    // Sends the type and the current user but no company id, so the company scope
                    // comes from the procedure alone.
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.Int, (int)officeType);
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        ProcessAllOffices(dt, collection);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of offices", ex);
            }

            return collection;
        }

        /// <summary>
        /// Gets the type of the office.
        /// </summary>
        /// <param name="officeID">The office id.</param>
        /// <returns></returns>
        public OfficeTypes GetOfficeTypeByID(int officeID)
        {
            OfficeTypes result = OfficeTypes.CinicalsOffice;
            try
            {

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeTypeByOfficeID"))
                {
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeID);
                    cmd.AddOutParameter("@OfficeTypeID", System.Data.SqlDbType.Int);
                    DBEncore.ExecuteNonQuery(cmd);

                    // The integer is turned back into text and parsed. Enum.Parse accepts a
                    // numeric string even when it names no OfficeTypes member, so an unknown id
                    // such as 42 gives (OfficeTypes)42 rather than an exception.
                    int officeType = Utility.GetSafeInt(cmd.GetParameterValue("OfficeTypeID"));
                    result = (OfficeTypes)Enum.Parse(typeof(OfficeTypes), officeType.ToString());
                }

            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get office type for office id :" + officeID, ex);
            }
            return result;

        }

        /// <summary>
        /// Processes the “GetAllOffices”.
        /// </summary>
        /// <param name="dt">The data table</param>
        /// <param name="collection">The collection of all office objects</param>
        private void ProcessAllOffices(System.Data.DataTable dt, List<Office> collection)
        {
            // The full zone list is loaded once per call with its own GetTimeZones command and
            // then matched against each row in memory. A failure there reaches the calling
            // GetAllOffices overload and is wrapped with that overload's message.
            IList<EncoreTimeZone> timeZoneList = GetTimeZones();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                OfficeTypes officeType = (OfficeTypes)Enum.Parse(typeof(OfficeTypes), Utility.GetSafeInt(dr["OfficeTypeID"]).ToString());
                // Unlike PopulateOffice, this mapping copies Id and OfficeGuid from the row
                // itself. Callers therefore get list entries that are fully identified without any
                // further lookups.
                Office office = new Office(officeType, Utility.GetSafeString(dr["OfficeName"]));
                office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);
                office.Id = Utility.GetSafeInt(dr["OfficeID"]);
                office.OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]);

                office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                office.Address.City = Utility.GetSafeString(dr["City"]);
                office.Address.State = Utility.GetSafeString(dr["State"]);
                office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                office.Address.Country = Utility.GetSafeString(dr["Country"]);

                // List entries receive only the work phone in ContactMethods. The home, alternate,
                // fax and email columns are read only by the single-office loaders in this class.
                office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["WorkPhone"])));

                // No matching id leaves TimeZone null. Two list entries with the same id would
                // make SingleOrDefault throw InvalidOperationException. A row whose TimeZoneID is
                // -1 always ends with a null zone, because GetTimeZones drops negative ids.
                // Offices in one call that share a zone all point to the same list instance.
                office.TimeZone = timeZoneList.SingleOrDefault(tz => tz.Id == Utility.GetSafeInt(dr["TimeZoneID"]));
                office.HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]);

                collection.Add(office);
            }
        }

        /// <summary>
        /// Gets company name by company id.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <returns></returns>
        public string GetCompanyNameById(int companyId)
        {
            string companyName = string.Empty;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyNameByID"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.SmallInt, companyId);
                    cmd.AddOutParameter("@CompanyName", System.Data.SqlDbType.NVarChar, 105);
                    DBEncore.ExecuteNonQuery(cmd);

                    // The name is read from the output parameter after ExecuteNonQuery. The
                    // string.Empty starting value is replaced on every call that completes without
                    // an exception.
                    companyName = Utility.GetSafeString(cmd.GetParameterValue("CompanyName"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get company name for id:  " + companyId + ".", ex);
            }

            return companyName;
        }

        /// <summary>
        /// Gets the company id by office id.
        /// </summary>
        /// <param name="officeId">The office id.</param>
        /// <returns></returns>
        public int GetCompanyIdByOfficeId(int officeId)
        {
            int companyId = 0;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyIdByOffice"))
                {
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);
                    cmd.AddOutParameter("@CompanyID", System.Data.SqlDbType.SmallInt);
                    DBEncore.ExecuteNonQuery(cmd);

                    companyId = Utility.GetSafeInt(cmd.GetParameterValue("CompanyID"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get company name for id:  " + officeId + ".", ex);
            }
            return companyId;
        }

        /// <summary>
        /// Gets office info
        /// </summary>
        /// <param name="officeId">office id</param>
        /// <returns>an Office object</returns>
        public Office GetOfficeInfo(int officeId)
        {
            Office office = null;

            try
            {
                // Uses the same GetOfficeByID procedure as GetOfficeDetail, scoped by the
                // inherited Username. If several rows come back, only the first is mapped and the
                // rest are ignored.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeByID"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        // When no row comes back, an empty office is returned.
                        {
                            System.Data.DataRow dr = dt.Rows.Count > 0 ? dt.Rows[0] : null;

                            if (dr != null)
                            {
                                office = PopulateOffice(dr);
                                // PopulateOffice does not read OfficeID, so the id is set from the
                                // argument here.
                                office.Id = officeId;
                            }
                            else
                                office = new Office();
                        }
                    }
                }

                // Populate user-defined fields associated with this office.
                try
                {
                    // User-defined fields are fetched even when no row was found, so an empty
                    // Office still receives whatever is stored for this id. A failure here is
                    // wrapped twice. It becomes "Could not retrieve user defined fields" first,
                    // and then "Could not retrieve office info" in the outer catch.
                    office.UserDefinedFields = GetUserDefinedFieldValues(UserFieldDefinitionEntity.Office, officeId, Username);
                }
                catch (Exception ex)
                {
                    throw new DataAccessException("Could not retrieve user defined fields for office: " + officeId, ex);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve office info " + officeId, ex);
            }
            return office;
        }

        /// <summary>
        /// Gets an office to display on the search form.
        /// </summary>
        /// <param name="filterValue">Filter the results by this value.</param>
        /// <param name="officeType">OfficeType to filter by.</param>
        /// <param name="page">the page number of the search results, 0 based.</param>
        /// <param name="resultsPerPage">the number of results per page of search results.</param>
        /// <param name="pageCount">[OUT] the number of pages available for this search.</param>
        /// <returns></returns>
        public List<OfficeSearchResult> GetOfficeSearchResults(string filterValue, OfficeTypes officeType, bool? registered, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            List<OfficeSearchResult> collection = new List<OfficeSearchResult>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeSearchResults"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    // The office type, filter, paging and ordering values all go straight to the
                    // procedure. orderBy and sortOrder are free text, so the procedure decides
                    // which values it accepts.
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.SmallInt, (int)officeType);
                    cmd.AddInParameter("@FilterValue", System.Data.SqlDbType.NVarChar, filterValue);
                    cmd.AddInParameter("@Page", System.Data.SqlDbType.Int, page);
                    cmd.AddInParameter("@ResultsPerPage", System.Data.SqlDbType.Int, resultsPerPage);
                    cmd.AddInParameter("@OrderBy", System.Data.SqlDbType.NVarChar, orderBy);
                    cmd.AddInParameter("@SortOrder", System.Data.SqlDbType.NVarChar, sortOrder);
                    // @PageCount is an output. It is read only after GetDataTable has consumed the
                    // result set, because SQL Server sends output parameter values after the rows
                    // of a procedure's results.
                    cmd.AddOutParameter("@PageCount", System.Data.SqlDbType.Int, 4);
                    // @Registered is added only when a value is given. With null the parameter is
                    // left out entirely rather than sent as a database null.
                    if (registered.HasValue)
                        cmd.AddInParameter("@Registered", System.Data.SqlDbType.Bit, registered);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            OfficeSearchResult office = new OfficeSearchResult();
                            // Every result is labelled OfficeTypes.Office, whatever the officeType
                            // argument was and whatever the row contains.
                            office.OfficeType = OfficeTypes.Office;
                            office.OfficeName = Utility.GetSafeString(dr["OfficeName"]);
                            office.OfficeID = Utility.GetSafeInt(dr["OfficeID"]);
                            office.IsRegistered = Utility.GetSafeBoolean(dr["Registered"]);
                            office.City = Utility.GetSafeString(dr["City"]);
                            office.State = Utility.GetSafeString(dr["State"]);
                            office.PostalCode = Utility.GetSafeString(dr["PostalCode"]);

                            collection.Add(office);
                        }
                    }

                    pageCount = Utility.GetSafeInt(cmd.GetParameterValue("PageCount"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve office search results list", ex);
            }
            return collection;
        }


        /// <summary>
        /// Reads the same GetOfficeByID row as GetOfficeInfo(int) but maps it into a flat
        /// OfficeDetail and loads no user-defined fields. With no row, an empty OfficeDetail is
        /// returned. MarkOld is called on the result in both cases before it is handed back.
        /// </summary>
        public OfficeDetail GetOfficeDetail(int officeId)
        {
            OfficeDetail office = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeByID"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            System.Data.DataRow dr = dt.Rows[0];
                            office = PopulateOfficeDetail(dr);
                            // PopulateOfficeDetail does not read OfficeID, so the id comes from
                            // the argument.
                            office.OfficeId = officeId;
                        }
                        else
                            office = new OfficeDetail();

                        office.MarkOld();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve office info " + officeId, ex);
            }
            return office;
        }

        /// <summary>
        /// Populates the office.
        /// </summary>
        /// <param name="dr">The DataRow</param>
        /// <returns>An Office object</returns>
        private Office PopulateOffice(System.Data.DataRow dr)
        {
            // Enum.Parse on the numeric string accepts ids that match no named member, so an
            // unknown OfficeTypeID still produces an Office rather than an exception.
            OfficeTypes officeType = (OfficeTypes)Enum.Parse(typeof(OfficeTypes), Utility.GetSafeInt(dr["OfficeTypeID"]).ToString());

            Office office = new Office(officeType, Utility.GetSafeString(dr["OfficeName"]));
            office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);
            office.ParentCompany.Id = Utility.GetSafeInt(dr["CompanyID"]);

            office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
            office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
            office.Address.City = Utility.GetSafeString(dr["City"]);
            office.Address.State = Utility.GetSafeString(dr["State"]);
            office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
            office.Address.Country = Utility.GetSafeString(dr["Country"]);

            // All five contact methods are added for every row, in the order home, alternate,
            // work, fax, email, even when a column is empty.
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(dr["HomePhone"])));
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Alternate, Utility.GetSafeString(dr["AlternatePhone"])));
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["WorkPhone"])));
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));
            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(dr["Email"])));

            // Unlike ProcessAllOffices, the zone is built from the row's own TimeZoneID, Modifier
            // and Description columns. A fresh EncoreTimeZone is created for each office and no
            // GetTimeZones lookup is made.
            EncoreTimeZone timeZone = new EncoreTimeZone(Utility.GetSafeInt(dr["TimeZoneID"]), Utility.GetSafeDouble(dr["Modifier"]));
            timeZone.TimeZoneDescription = Utility.GetSafeString(dr["Description"]);
            office.TimeZone = timeZone;

            office.ExternalId = Utility.GetSafeString(dr["ExternalID"]);
            office.HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]);

            return office;
        }


        /// <summary>
        /// Populates the office detail.
        /// </summary>
        /// <param name="dr">The DataRow</param>
        /// <returns>An OfficeDetail object</returns>
        private OfficeDetail PopulateOfficeDetail(System.Data.DataRow dr)
        {
            OfficeTypes officeType = (OfficeTypes)Enum.Parse(typeof(OfficeTypes), Utility.GetSafeInt(dr["OfficeTypeID"]).ToString());

            // TimeZone is written with its full namespace because the System namespace imported
            // above also defines a TimeZone type. The integer id is cast straight to the enum,
            // with no check that it names a member. Registered and CompanyId are read here, unlike
            // in the username-based GetOfficeInfo.
            OfficeDetail retval = new OfficeDetail()
            {
                OfficeType = officeType,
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
                HasLogo = Utility.GetSafeBoolean(dr["HasLogo"])
            };

            return retval;
        }

        /// <summary>
        /// Gets office info by username
        /// </summary>
        /// <param name="username">username</param>
        /// <returns>an Office object</returns>
        public Office GetOfficeInfo(string username)
        {
            Office office = null;

            try
            {
                // Looks the office up by the username argument, not the inherited Username. Unlike
                // the id-based overload, it reads OfficeID from the row and loads no user-defined
                // fields, Registered flag or CompanyID.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeByUser"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, username);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        // Only the first row is used. When there is none, a blank Office from the
                        // parameterless constructor is returned instead of null.
                        if (dt.Rows.Count > 0)
                        {
                            System.Data.DataRow dr = dt.Rows[0];

                            OfficeTypes officeType = (OfficeTypes)Enum.Parse(typeof(OfficeTypes), Utility.GetSafeInt(dr["OfficeTypeID"]).ToString());

                            office = new Office(officeType, Utility.GetSafeString(dr["OfficeName"]));
                            office.Id = Utility.GetSafeInt(dr["OfficeID"]);

                            office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                            office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                            office.Address.City = Utility.GetSafeString(dr["City"]);
                            office.Address.State = Utility.GetSafeString(dr["State"]);
                            office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                            office.Address.Country = Utility.GetSafeString(dr["Country"]);

                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, Utility.GetSafeString(dr["HomePhone"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Alternate, Utility.GetSafeString(dr["AlternatePhone"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["WorkPhone"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Utility.GetSafeString(dr["Email"])));

                            EncoreTimeZone timeZone = new EncoreTimeZone(Utility.GetSafeInt(dr["TimeZoneID"]), Utility.GetSafeDouble(dr["Modifier"]));
                            timeZone.TimeZoneDescription = Utility.GetSafeString(dr["Description"]);
                            office.TimeZone = timeZone;

                            office.ExternalId = Utility.GetSafeString(dr["ExternalID"]);
                            office.HasLogo = Utility.GetSafeBoolean(dr["HasLogo"]);
                        }
                        else
                            office = new Office();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve office info for user " + username, ex);
            }
            return office;
        }

        /// <summary>
        /// Gets the office logo
        /// </summary>
        /// <param name="officeId">The office id</param>
        /// <returns>a <see cref="byte" /> array</returns>
        public object GetOfficeLogo(int officeId)
        {
            object logo = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeLogo"))
                {
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);

                    // The scalar is returned as an object with no conversion. Callers receive
                    // whatever the wrapper yields, which may be a byte array or a value standing
                    // for no logo, and must handle both.
                    logo = DBEncore.ExecuteScalar(cmd);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get office logo", ex);
            }

            return logo;
        }

        /// <summary>
        /// Gets the office id by person id
        /// </summary>
        /// <param name="personId">The person id</param>
        /// <returns>a <see cref="int" /> value</returns>
        public int GetOfficeIdByPersonId(int personId)
        {
            int officeId;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeIdByPerson"))
                {
                    cmd.AddInParameter("@PersonId", System.Data.SqlDbType.Int, personId);
                    cmd.AddOutParameter("@OfficeId", System.Data.SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(cmd);

                    // officeId is assigned only here. The compiler accepts returning it below
                    // because every failing path throws.
                    officeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeId"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get office id for specified person id.", ex);
            }

            return officeId;
        }

        /// <summary>
        /// Retrieves a Office Guid for a given officeid
        /// </summary>
        /// <returns>OfficeGuid</returns>
        public Guid GetOfficeGuidById(int officeId)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeGuidById"))
                {
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);
                    cmd.AddOutParameter("@OfficeGUID", System.Data.SqlDbType.UniqueIdentifier);
                    DBEncore.ExecuteNonQuery(cmd);

                    // The GUID is returned from inside the using block, so the command is disposed
                    // after the value has been read. OnOfficeCreated relies on this method to
                    // fetch the GUID of an office it has just inserted.
                    return Utility.GetSafeGuid(cmd.GetParameterValue("OfficeGUID"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get office guid for specified office id.", ex);
            }
        }

        /// <summary>
        /// Gets the users by office
        /// </summary>
        /// <param name="officeId">The office id</param>
        /// <param name="userStatus">The user status</param>
        /// <param name="filterRule">Filter by user roles. Specify as comma delimited list. e.g. "Patient,Clinician,Office Administrator"</param>
        /// <returns>a collection of UserPersonProfile objects</returns>
        public IList<UserPersonProfile> GetUsersByOffice(int officeId, UserStatus userStatus, string filterRule)
        {
            IList<UserPersonProfile> collection = new List<UserPersonProfile>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetUsersByOffice"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);
                    // The status is sent by its enum name as text, so renaming a UserStatus member
                    // changes what the procedure receives.
                    cmd.AddInParameter("@Status", System.Data.SqlDbType.NVarChar, userStatus.ToString());

                    using (System.Data.IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // prevUserId groups rows by user, but only adjacent kept rows are
                        // compared, so a user's role rows must arrive together. The value is -1
                        // until the first kept row is seen.
                        int prevUserId = -1;
                        int userId = -1;

                        UserPersonProfile profile = null;

                        while (dr.Read())
                        {
                            userId = Utility.GetSafeInt(dr["UserID"]);
                            // The database RoleID is mapped to an EncoreRoleType before filtering.
                            // Whether a row is kept therefore depends on the mapped role's name.
                            EncoreRoleType roleType = Encore.DataContainers.People.DAToEncoreUserRoleMappingUtility.mapDAtoEAUserRoles(Utility.GetSafeInt(dr["RoleID"]));

                            // This is a substring test on the filter text: a row is kept when the
                            // role name appears anywhere in filterRule, and the delimiter is never
                            // parsed. A null filterRule throws here, and the catch below wraps it.
                            if (filterRule.Contains(roleType.ToString()))
                            {
                                // Example: kept rows (5, roleA), (5, roleB), (8, roleA) give two
                                // profiles, and user 5 holds both roles. A dropped row does not
                                // move prevUserId, so it does not split a group. A kept row of
                                // another user between two rows of user 5 does, and user 5 then
                                // appears as two profiles.
                                if (userId == prevUserId)
                                {
                                    // The extra role is created with WhoAmI as its owner and added
                                    // to the profile built for the previous kept row.
                                    profile.WhoAmI.Add(EncorePersonRole.Factory(roleType, profile.WhoAmI));
                                }
                                else
                                {
                                    Person person = new Person(Utility.GetSafeString(dr["FirstName"]), Utility.GetSafeString(dr["LastName"]));
                                    person.SetRegistrationStatus(Utility.GetSafeBoolean(dr["Registered"]));
                                    person.Id = userId;
                                    person.Add(EncorePersonRole.Factory(roleType, person));

                                    profile = new UserPersonProfile(Utility.GetSafeString(dr["Username"]), person);
                                    // Deleted users are not skipped here; their state is carried
                                    // in Inactive instead.
                                    profile.Inactive = Utility.GetSafeBoolean(dr["Deleted"]);

                                    collection.Add(profile);
                                }

                                prevUserId = userId;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of users for office " + officeId, ex);
            }
            finally
            {
                // Disconnect runs in finally because a reader was used, as in GetOfficeBriefs, so
                // the connection is released whether the loop completed or failed.
                this.DBEncore.Disconnect();
            }

            return collection;
        }

        /// <summary>
        /// Inserts a new office
        /// </summary>
        /// <param name="office">an Office object</param>
        public void AddOffice(Office office)
        {
            ArgumentValidator.CheckForNullReference(office, "office");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertOffice"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    // The company comes from the inherited CompanyID, not from the office. The
                    // same id is later passed to OnOfficeCreated.
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@OfficeName", System.Data.SqlDbType.NVarChar, office.Name);
                    cmd.AddInParameter("@Address1", System.Data.SqlDbType.NVarChar, office.Address.Street1);
                    cmd.AddInParameter("@Address2", System.Data.SqlDbType.NVarChar, office.Address.Street2);
                    cmd.AddInParameter("@City", System.Data.SqlDbType.NVarChar, office.Address.City);
                    cmd.AddInParameter("@State", System.Data.SqlDbType.NVarChar, office.Address.State);
                    cmd.AddInParameter("@PostalCode", System.Data.SqlDbType.NVarChar, office.Address.PostalCode);
                    cmd.AddInParameter("@Country", System.Data.SqlDbType.NVarChar, office.Address.Country);
                    // The office type is narrowed to short to match SmallInt. TimeZoneID below is
                    // narrowed to byte to match TinyInt, so office.TimeZone must be set or a
                    // NullReferenceException is wrapped as "Could not insert office".
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.SmallInt, (short)office.Type);
                    cmd.AddInParameter("@Registered", System.Data.SqlDbType.Bit, office.ToBeRegistered);
                    cmd.AddInParameter("@ContactName", System.Data.SqlDbType.NVarChar, office.ContactName);
                    cmd.AddInParameter("@Fax", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@HomePhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Home));
                    cmd.AddInParameter("@AlternatePhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Alternate));
                    cmd.AddInParameter("@WorkPhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Email", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@TimeZoneID", System.Data.SqlDbType.TinyInt, (byte)office.TimeZone.Id);
                    cmd.AddInParameter("@ExternalID", System.Data.SqlDbType.NVarChar, office.ExternalId);
                    // Logo must not be null, because its Length is read. An empty array is stored
                    // as a database null rather than as a zero-length binary value.
                    if (office.Logo.Length > 0)
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, office.Logo);
                    else
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, System.DBNull.Value);
                    cmd.AddOutParameter("@OfficeID", System.Data.SqlDbType.Int);
                    cmd.AddOutParameter("@OfficeGUID", System.Data.SqlDbType.UniqueIdentifier);
                    // A missing LastUpdateTime is sent as DBNull.Value, so the parameter is always
                    // present. This is the only insert or update in the class that passes
                    // @LastUpdateTime.
                    if (office.LastUpdateTime.HasValue)
                        cmd.AddInParameter("@LastUpdateTime", System.Data.SqlDbType.DateTime, office.LastUpdateTime);
                    else
                        cmd.AddInParameter("@LastUpdateTime", System.Data.SqlDbType.DateTime, System.DBNull.Value);

                    // User-defined field values are added as extra parameters on the same command.
                    // They are written in the same procedure call as the office row.
                    EntityDataAccess.AddUDFParamToCommand(cmd, office.UserDefinedFields);

                    DBEncore.ExecuteNonQuery(cmd);

                    // The generated id and GUID are written back into the caller's object. After
                    // the call, that same Office instance refers to the stored row.
                    office.Id = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                    office.OfficeGuid = Utility.GetSafeGuid(cmd.GetParameterValue("OfficeGUID"));
                }
                // Runs after the command is disposed but still inside the try, so the office row
                // already exists when publishing starts. A failure in OnOfficeCreated, including
                // its GUID lookups, is still reported as "Could not insert office".
                OnOfficeCreated(CompanyID, office.Id);
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not insert office", ex);
            }
        }

        /// <summary>
        /// Inserts a new office
        /// </summary>
        /// <param name="officeDetail">an OfficeDetail object</param>
        /// <returns>a <see cref="System.Int32" /> value</returns>
        public int AddOffice(OfficeDetail officeDetail)
        {
            ArgumentValidator.CheckForNullReference(officeDetail, "officeDetail");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertOffice"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    // Unlike the Office overload, the company id is taken from the object and
                    // DSTObserved is sent. Neither user-defined fields nor LastUpdateTime are
                    // passed.
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, officeDetail.CompanyId);
                    cmd.AddInParameter("@OfficeName", System.Data.SqlDbType.NVarChar, officeDetail.OfficeName);
                    cmd.AddInParameter("@Address1", System.Data.SqlDbType.NVarChar, officeDetail.AddressStreet1);
                    cmd.AddInParameter("@Address2", System.Data.SqlDbType.NVarChar, officeDetail.AddressStreet2);
                    cmd.AddInParameter("@City", System.Data.SqlDbType.NVarChar, officeDetail.AddressCity);
                    cmd.AddInParameter("@State", System.Data.SqlDbType.NVarChar, officeDetail.AddressState);
                    cmd.AddInParameter("@PostalCode", System.Data.SqlDbType.NVarChar, officeDetail.AddressPostalCode);
                    cmd.AddInParameter("@Country", System.Data.SqlDbType.NVarChar, officeDetail.AddressCountry);
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.Int, (short)officeDetail.OfficeType);
                    cmd.AddInParameter("@Registered", System.Data.SqlDbType.Bit, officeDetail.Registered);
                    cmd.AddInParameter("@ContactName", System.Data.SqlDbType.NVarChar, officeDetail.ContactName);
                    cmd.AddInParameter("@Fax", System.Data.SqlDbType.NVarChar, officeDetail.Fax);
                    cmd.AddInParameter("@HomePhone", System.Data.SqlDbType.NVarChar, officeDetail.HomePhone);
                    cmd.AddInParameter("@AlternatePhone", System.Data.SqlDbType.NVarChar, officeDetail.AlternatePhone);
                    cmd.AddInParameter("@WorkPhone", System.Data.SqlDbType.NVarChar, officeDetail.WorkPhone);
                    cmd.AddInParameter("@Email", System.Data.SqlDbType.NVarChar, officeDetail.Email);
                    cmd.AddInParameter("@URL", System.Data.SqlDbType.NVarChar, officeDetail.Url);
                    // The TimeZone enum is sent as its numeric value, without looking up the zone
                    // list.
                    cmd.AddInParameter("@TimeZoneID", System.Data.SqlDbType.TinyInt, (int)officeDetail.TimeZone);
                    cmd.AddInParameter("@DSTObserved", System.Data.SqlDbType.Bit, officeDetail.DSTObserved);
                    cmd.AddInParameter("@ExternalID", System.Data.SqlDbType.NVarChar, officeDetail.ExternalID);
                    cmd.AddOutParameter("@OfficeID", System.Data.SqlDbType.Int, 4);
                    cmd.AddOutParameter("@OfficeGUID", System.Data.SqlDbType.UniqueIdentifier, 16);

                    if (officeDetail.Logo.Length > 0)
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, officeDetail.Logo);
                    else
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, System.DBNull.Value);

                    DBEncore.ExecuteNonQuery(cmd);

                    // Only the id is copied back, and the @OfficeGUID output is never read.
                    // OnOfficeCreated therefore fetches the GUID itself through GetOfficeGuidById.
                    officeDetail.OfficeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeID"));
                }
                OnOfficeCreated(officeDetail.CompanyId, officeDetail.OfficeId);
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not insert office", ex);
            }
            // Returns the id that was written back into officeDetail, so the argument and the
            // return value agree after a successful insert.
            return officeDetail.OfficeId;
        }

        /// <summary>
        /// Updates an existing office
        /// </summary>
        /// <param name="office">an Office object</param>
        public void UpdateOffice(Office office)
        {
            ArgumentValidator.CheckForNullReference(office, "office");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateOffice"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    // The row to update is chosen by office.Id, so the object must carry the id of
                    // a stored office, such as one set by AddOffice or GetOfficeInfo. No company
                    // id or LastUpdateTime is sent, and no event is published after an update.
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, office.Id);
                    cmd.AddInParameter("@OfficeName", System.Data.SqlDbType.NVarChar, office.Name);
                    cmd.AddInParameter("@Address1", System.Data.SqlDbType.NVarChar, office.Address.Street1);
                    cmd.AddInParameter("@Address2", System.Data.SqlDbType.NVarChar, office.Address.Street2);
                    cmd.AddInParameter("@City", System.Data.SqlDbType.NVarChar, office.Address.City);
                    cmd.AddInParameter("@State", System.Data.SqlDbType.NVarChar, office.Address.State);
                    cmd.AddInParameter("@PostalCode", System.Data.SqlDbType.NVarChar, office.Address.PostalCode);
                    cmd.AddInParameter("@Country", System.Data.SqlDbType.NVarChar, office.Address.Country);
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.SmallInt, (short)office.Type);
                    cmd.AddInParameter("@Registered", System.Data.SqlDbType.Bit, office.ToBeRegistered);
                    cmd.AddInParameter("@ContactName", System.Data.SqlDbType.NVarChar, office.ContactName);
                    cmd.AddInParameter("@Fax", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@HomePhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Home));
                    cmd.AddInParameter("@AlternatePhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Alternate));
                    cmd.AddInParameter("@WorkPhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Email", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Email));
                    cmd.AddInParameter("@URL", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.URL));
                    cmd.AddInParameter("@TimeZoneID", System.Data.SqlDbType.Int, office.TimeZone.Id);
                    cmd.AddInParameter("@ExternalID", System.Data.SqlDbType.NVarChar, office.ExternalId);
                    // As on insert, an empty logo is sent as a database null. A null Logo array
                    // throws and is wrapped as "Could not update office".
                    if (office.Logo.Length > 0)
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, office.Logo);
                    else
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, System.DBNull.Value);

                    // User-defined fields are sent with this update; the OfficeDetail overload
                    // does not send them.
                    EntityDataAccess.AddUDFParamToCommand(cmd, office.UserDefinedFields);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not update office", ex);
            }
        }

        /// <summary>
        /// Updates an existing office
        /// </summary>
        /// <param name="officeDetail">an OfficeDetail object</param>
        public void UpdateOffice(OfficeDetail officeDetail)
        {
            ArgumentValidator.CheckForNullReference(officeDetail, "officeDetail");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateOffice"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    // Uses the same procedure as the Office overload but also sends DSTObserved
                    // and leaves out user-defined fields.
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeDetail.OfficeId);
                    cmd.AddInParameter("@OfficeName", System.Data.SqlDbType.NVarChar, officeDetail.OfficeName);
                    cmd.AddInParameter("@Address1", System.Data.SqlDbType.NVarChar, officeDetail.AddressStreet1);
                    cmd.AddInParameter("@Address2", System.Data.SqlDbType.NVarChar, officeDetail.AddressStreet2);
                    cmd.AddInParameter("@City", System.Data.SqlDbType.NVarChar, officeDetail.AddressCity);
                    cmd.AddInParameter("@State", System.Data.SqlDbType.NVarChar, officeDetail.AddressState);
                    cmd.AddInParameter("@PostalCode", System.Data.SqlDbType.NVarChar, officeDetail.AddressPostalCode);
                    cmd.AddInParameter("@Country", System.Data.SqlDbType.NVarChar, officeDetail.AddressCountry);
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.SmallInt, (short)officeDetail.OfficeType);
                    cmd.AddInParameter("@Registered", System.Data.SqlDbType.Bit, officeDetail.Registered);
                    cmd.AddInParameter("@ContactName", System.Data.SqlDbType.NVarChar, officeDetail.ContactName);
                    cmd.AddInParameter("@Fax", System.Data.SqlDbType.NVarChar, officeDetail.Fax);
                    cmd.AddInParameter("@HomePhone", System.Data.SqlDbType.NVarChar, officeDetail.HomePhone);
                    cmd.AddInParameter("@AlternatePhone", System.Data.SqlDbType.NVarChar, officeDetail.AlternatePhone);
                    cmd.AddInParameter("@WorkPhone", System.Data.SqlDbType.NVarChar, officeDetail.WorkPhone);
                    cmd.AddInParameter("@Email", System.Data.SqlDbType.NVarChar, officeDetail.Email);
                    cmd.AddInParameter("@URL", System.Data.SqlDbType.NVarChar, officeDetail.Url);
                    cmd.AddInParameter("@TimeZoneID", System.Data.SqlDbType.Int, (int)officeDetail.TimeZone);
                    cmd.AddInParameter("@DSTObserved", System.Data.SqlDbType.Bit, officeDetail.DSTObserved);
                    cmd.AddInParameter("@ExternalID", System.Data.SqlDbType.NVarChar, officeDetail.ExternalID);
                    if (officeDetail.Logo.Length > 0)
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, officeDetail.Logo);
                    else
                        cmd.AddInParameter("@Logo", System.Data.SqlDbType.VarBinary, System.DBNull.Value);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not update office", ex);
            }
        }

        /// <summary>
        /// Deletes an office
        /// </summary>
        /// <param name="officeId">the office id</param>
        public void RemoveOffice(int officeId)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DeleteOffice"))
                {
                    // Only the office id and the inherited Username are sent. The DeleteOffice
                    // procedure decides what is removed.
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not delete office " + officeId, ex);
            }
        }

        /// <summary>
        /// Sets the office logo
        /// </summary>
        /// <param name="officeId">The office id</param>
        /// <param name="logo">a <see cref="byte" /> array</param>
        public void SetOfficeLogo(int officeId, byte[] logo)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("SetOfficeLogo"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);
                    // The bytes are sent as the Image type here, while insert and update use
                    // VarBinary. The array is passed as given, without the DBNull substitution
                    // used for empty logos elsewhere.
                    cmd.AddInParameter("@Logo", System.Data.SqlDbType.Image, logo);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not set logo for office " + officeId, ex);
            }
        }

        /// <summary>
        /// Retrieves full list of Time Zones
        /// </summary>
        /// <returns>IList</returns>
        public IList<EncoreTimeZone> GetTimeZones()
        {
            // A new list is built on every call. ProcessAllOffices calls this method each time, so
            // the zones are read again for every GetAllOffices call.
            IList<EncoreTimeZone> list = new List<EncoreTimeZone>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetTimeZones"))
                {
                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            EncoreTimeZone timeZone = new EncoreTimeZone(Utility.GetSafeInt(dr["TimeZoneID"]), 0.0);
                            timeZone.TimeZoneDescription = Utility.GetSafeString(dr["Description"]);
                            // Modifier is read as a double and replaces the offset passed to the
                            // constructor above.
                            timeZone.TimeZoneOffset = Utility.GetSafeDouble(dr["Modifier"]);

                            // Only ids of 0 and above are kept, so rows with ids -1, 0 and 5 give
                            // a list holding 0 and 5. Zones created with id -1, as in
                            // GetTzOffsetByUser, never match an entry of this list.
                            if (timeZone.Id > -1)
                                list.Add(timeZone);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve list of time zones", ex);
            }

            return list;
        }

        /// <summary>
        /// Gets company info by username
        /// </summary>
        /// <param name="username">username</param>
        /// <returns>a Company object</returns>
        public Company GetCompanyInfo(string username)
        {
            Company company = null;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCompanyInfoByUsername"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.NVarChar, username);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        // With no row, a default Company is returned instead of null, so callers
                        // test its fields rather than the reference.
                        if (dt.Rows.Count > 0)
                        {
                            System.Data.DataRow dr = dt.Rows[0];
                            // CompanyTypeID is cast straight to CompanyTypes without Enum.Parse. A
                            // number that names no member is kept as that number.
                            CompanyTypes compType = (CompanyTypes)Utility.GetSafeInt(dr["CompanyTypeID"]);
                            company = new Company(Utility.GetSafeString(dr["CompanyName"]), compType);
                            company.Id = Utility.GetSafeInt(dr["CompanyID"]);
                            company.AccountWizardCompleted = Utility.GetSafeBoolean(dr["SetupComplete"]);
                            company.BusinessAgreementCompleted = Utility.GetSafeBoolean(dr["BusinessAgreementAccepted"]);
                            company.ServiceAgreementCompleted = Utility.GetSafeBoolean(dr["ServiceAgreementAccepted"]);
                        }
                        else
                            company = new Company();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not retrieve company info for user " + username, ex);
            }
            return company;
        }

        /// <summary>
        /// Inserts company information from the setup wizard
        /// </summary>
        /// <param name="person">person object</param>
        /// <param name="office">office object</param>
        /// <param name="LCID">the language code</param>
        public void IsertCoFromWizard(Person person, Office office, int LCID)
        {
            try
            {
                // The transaction is opened on DBEncore before the command is created, so
                // InsertCompanySetup runs inside it. It is committed only after the call succeeds,
                // and it is rolled back in the catch before the error is wrapped.
                DBEncore.BeginTransaction();

                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertCompanySetup"))
                {
                    cmd.AddInParameter("@UserName", System.Data.SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@FirstName", System.Data.SqlDbType.NVarChar, person.FirstName);
                    cmd.AddInParameter("@LastName", System.Data.SqlDbType.NVarChar, person.LastName);
                    // The company type comes from the person's office's parent company, not from
                    // the office argument. person.PersonsOffice and its ParentCompany must both be
                    // set; a null there throws, rolls back and is wrapped.
                    cmd.AddInParameter("@CompanyTypeID", System.Data.SqlDbType.SmallInt, (short)person.PersonsOffice.ParentCompany.Type);
                    cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, office.Id);
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.SmallInt, (short)office.Type);
                    cmd.AddInParameter("@OfficeName", System.Data.SqlDbType.NVarChar, office.Name);
                    cmd.AddInParameter("@Address1", System.Data.SqlDbType.NVarChar, office.Address.Street1);
                    cmd.AddInParameter("@Address2", System.Data.SqlDbType.NVarChar, office.Address.Street2);
                    cmd.AddInParameter("@City", System.Data.SqlDbType.NVarChar, office.Address.City);
                    cmd.AddInParameter("@State", System.Data.SqlDbType.NVarChar, office.Address.State);
                    cmd.AddInParameter("@Country", System.Data.SqlDbType.NVarChar, office.Address.Country);
                    cmd.AddInParameter("@PostalCode", System.Data.SqlDbType.NVarChar, office.Address.PostalCode);
                    cmd.AddInParameter("@WorkPhone", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Work));
                    cmd.AddInParameter("@Fax", System.Data.SqlDbType.NVarChar, office.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    cmd.AddInParameter("@TimeZoneID", System.Data.SqlDbType.SmallInt, (short)office.TimeZone.Id);
                    // The LCID is passed through unchanged as the language code, for example 1033
                    // for English (United States).
                    cmd.AddInParameter("@LanguageCode", System.Data.SqlDbType.Int, LCID);

                    DBEncore.ExecuteNonQuery(cmd);
                }
                DBEncore.CommitTransaction();
            }
            catch (Exception ex)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not set insert new company info", ex);
            }
        }

        /// <summary>
        /// Gets the office id by office name
        /// </summary>
        /// <param name="companyId">The company id</param>
        /// <param name="officeName">The office name</param>
        /// <returns>a <see cref="int" /> value</returns>
        public int GetOfficeIdByName(int companyId, string officeName)
        {
            int officeId;

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeIdByName"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyId);
                    cmd.AddInParameter("@OfficeName", System.Data.SqlDbType.NVarChar, officeName);
                    cmd.AddOutParameter("@OfficeId", System.Data.SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    // The id comes only from the @OfficeId output. If several offices share the
                    // name, the procedure decides which id is returned.
                    officeId = Utility.GetSafeInt(cmd.GetParameterValue("OfficeId"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Could not get office id for specified office name.", ex);
            }

            return officeId;
        }

        /// <summary>
        /// Retrieve values for user-defined fields associated with a particular entity ID.  For example 
        /// retrieve user-defined fields for a given patient.
        /// </summary>
        /// <param name="entity">The entity (e.g. patient, device) these user-defined fields fall under.</param>
        /// <param name="entityID">The unique ID of the entity.</param>
        /// <param name="userName">The username of the user requesting the data.</param>
        /// <returns>Dictionary of user-defined field names and values.</returns>
        private IDictionary<string, object> GetUserDefinedFieldValues(UserFieldDefinitionEntity entity, int entityID, string userName)
        {
            // A separate CustomFieldDataAccess is created with a null argument on each call and
            // disposed once the values are returned, so no state is kept between lookups.
            // GetOfficeInfo(int) is the only caller in this class.
            using (CustomFieldDataAccess customFieldDataAccess = new CustomFieldDataAccess(null))
            {
                return customFieldDataAccess.GetUserDefinedFieldValues(entity, entityID, userName);
            }
        }


        /// <summary>
        /// to check the external id for office is unique or not
        /// </summary>
        ///<param name="externalID">The external id of the office</param>
        ///<param name="officeType">The type of the office</param>
        ///<param name="companyID">The company id of the office</param>
        ///<returns>a <see cref="bool" /> value</returns>
        public bool IsOfficeExternalIDUnique(string externalID, OfficeTypes officeType, int companyID)
        {
            bool isUnique = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("IsExistingExternalIDByOfficeType"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ExternalID", System.Data.SqlDbType.NVarChar, externalID);
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.NVarChar, (int)officeType);
                    cmd.AddOutParameter("@ExistsFlag", System.Data.SqlDbType.Bit);

                    // The return value of ExecuteScalar is ignored. The answer is read from the
                    // @ExistsFlag output after execution.
                    DBEncore.ExecuteScalar(cmd);
                    bool exists = Utility.GetSafeBoolean(cmd.GetParameterValue("@ExistsFlag"));
                    // Inverts the flag: an exists value of true from the procedure makes the
                    // method return false, and false makes it return true.
                    isUnique = !exists;
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Unable to retrieve external id is unique or not. Company ID is : " + companyID + " External ID is : " + externalID + " Office Type is : " + officeType, ex);
            }
            return isUnique;
        }

        /// <summary>
        /// To get the office Guid for corresponding External ID
        /// </summary>
        /// <param name="externalID">The external id of the office</param>
        /// <param name="officeType">The type of the office</param>
        /// <param name="companyID">The company id of the office</param>
        /// <returns>Office Guid</returns>
        public Guid GetOfficeGuidByExternalID(string externalID, OfficeTypes officeType, int companyID)
        {
            Guid externalGuid = Guid.Empty;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetOfficeGUIDByExternalID"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyID);
                    cmd.AddInParameter("@ExternalID", System.Data.SqlDbType.NVarChar, externalID);
                    cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.NVarChar, (int)officeType);
                    cmd.AddOutParameter("@OfficeGUID", System.Data.SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteScalar(cmd);
                    // Guid.Empty is the starting value. The output is read after ExecuteScalar,
                    // whose own return value is discarded, and whatever GetSafeGuid produces is
                    // returned.
                    externalGuid = Utility.GetSafeGuid(cmd.GetParameterValue("@OfficeGUID"));
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Unable to retrieve office guid. Company ID is : " + companyID + " External ID is : " + externalID + " Office Type is : " + officeType, ex);
            }
            return externalGuid;
        }

        /// <summary>
        /// This method retrieves a list of offices as per the filter criteria of Company Id , Office type or restriction of Registered , Unregistered.
        /// </summary>
        /// <param name="companyId">The Company Id for which the buisness units to be retrieved </param>
        /// <param name="officeId">The office id, optional</param>
        /// <param name="officeType">The office type </param>
        /// <param name="registered">Boolean - Set true to retieve registered offices , to retrieve list of unregistered officces set to false </param>
        /// <returns></returns>
        public List<OfficeBase> GetAllOfficesBaseInfo(int companyId, Nullable<int> officeId, OfficeTypes officeType, bool? registered)
        {
            List<OfficeBase> collection = new List<OfficeBase>();

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllOfficesBaseInfo"))
                {
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyId);
                    // Each optional filter is added only when it is set. A null officeId,
                    // OfficeTypes.Any or a null registered leaves that parameter out, so the
                    // procedure receives no value for it. For example, (7, null, Any, true) sends
                    // only @CompanyID and @Registered.
                    if(officeId != null)
                        cmd.AddInParameter("@OfficeID", System.Data.SqlDbType.Int, officeId);
                    if (officeType != OfficeTypes.Any)
                        cmd.AddInParameter("@OfficeTypeID", System.Data.SqlDbType.NVarChar, (int)officeType);
                    if (registered != null)
                        cmd.AddInParameter("@Registered", System.Data.SqlDbType.Bit, registered);

                    using (System.Data.DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        foreach (System.Data.DataRow dr in dt.Rows)
                        {
                            OfficeBase office = new OfficeBase();
                            office.Id = Utility.GetSafeInt(dr["OfficeID"]);
                            // The name uses ToString rather than GetSafeString. A database null
                            // still becomes an empty string, because DBNull.ToString returns
                            // string.Empty.
                            office.Name = dr["OfficeName"].ToString();
                            // Type is a direct cast of the numeric id, so a value with no named
                            // OfficeTypes member is kept as its number.
                            office.Type = (OfficeTypes)Utility.GetSafeInt(dr["OfficeTypeID"]);
                            office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);
                            collection.Add(office);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw new DataAccessException("Unable to retrieve office list for drop down menus. Company ID is : " + companyId + " Office Type is : " + officeType, ex);
            }
            return collection;
        }

        /// <summary>
        /// Publishes an OfficeCreatedEvent
        /// </summary>
        /// <param name="companyId">The ID of the company this office belongs to.</param>
        /// <param name="officeId">The ID of the office.</param>
        private void OnOfficeCreated(int companyId, int officeId)
        {
            // The config data access is resolved from the DI container by the name
            // "AppConfigDataAccess" on every call. A missing registration, or an object of another
            // type, fails here after the office has already been inserted.
            var appConfigDA = (IAppConfigDataAccess)Encore.DI.DIContext.GetObject("AppConfigDataAccess");
            // Both GUIDs are looked up again rather than taken from the caller. This costs one
            // extra database call for the office and one through appConfigDA for the company.
            Guid officeGuid = GetOfficeGuidById(officeId);
            Guid companyGuid = appConfigDA.GetCompanyGuidById(companyId);

            // The event carries GUIDs, not integer ids, so subscribers identify the company and
            // office by GUID. It is published on this instance's own publisher, created in the
            // constructor.
            EventPublisher.Publish(new OfficeCreatedEvent(companyGuid, officeGuid));
        }



        #region DAL Base Members

        /// <summary>
        /// Gets or sets the publisher for raising events.
        /// </summary>
        /// <value>The publisher.</value>
        private IEventPublisher EventPublisher { get; set; }

        #endregion

    }
}
