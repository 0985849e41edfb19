/*
 * Reads and changes the links between the current user's organization and external companies,
 * offices, registered physicians and sleep labs, all through stored procedures in SQL Server. Each
 * public method builds a command from DBEncore and passes the inherited Username so the procedure
 * can scope its work. It then executes the command, maps any rows with the Utility.GetSafe
 * helpers, and rethrows any failure as a DataAccessException that wraps the original. Methods that
 * open a data reader call DBEncore.Disconnect in a finally block. The four
 * SearchActiveAuthorizations overloads funnel into two paged versions, and both share
 * ParseSortDirection and ParseAuthorizationSearchResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Implements IExternalEntityDataAccess on top of DALBase, which supplies DBEncore, Username
    /// and CultureCode; the class holds no fields of its own, so each call stands alone.
    /// </summary>
    public class ExternalEntityDataAccess : DALBase, IExternalEntityDataAccess
    {
        public ExternalEntityDataAccess()
        {
        }

        /// <summary>
        /// Runs InsertCompanyAuthorization with the current Username, a company id, an office id
        /// and an access level. Here the link is created by integer ids, while
        /// DeleteCompanyAuthorization and UpdateAuthorizationAccessLevel later address the same
        /// link by company and office guids.
        /// </summary>
        public void InsertCompanyAuthorization(int authorizedCompanyId, int authorizedOfficeId, int accessLevelId)
        {
            try
            {
                // The using block disposes the command even when execution throws, and the catch
                // below then wraps that exception.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertCompanyAuthorization"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The company id and the access level are sent as SmallInt, while the office
                    // id is sent as Int.
                    command.AddInParameter("@AuthorizedCompanyID", SqlDbType.SmallInt, authorizedCompanyId);
                    command.AddInParameter("@AuthorizedOfficeID", SqlDbType.Int, authorizedOfficeId);
                    command.AddInParameter("@AccessLevelID", SqlDbType.SmallInt, accessLevelId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                // The message carries both ids, and the original exception is kept as the inner
                // exception.
                throw new DataAccessException("Could not insert company authorization for company " + authorizedCompanyId + " and office " + authorizedOfficeId, e);
            }
        }

        /// <summary>
        /// Runs InsertRegisteredPhysicianMapping to pair the physician id with the current
        /// Username; DeleteRegisteredPhysicianMapping takes the same two parameters.
        /// </summary>
        public void InsertRegisteredPhysicianMapping(int physicianID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertRegisteredPhysicianMapping"))
                {
                    command.AddInParameter("@PhysicianID", SqlDbType.Int, physicianID);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert mapping for registered physician " + physicianID, e);
            }
        }

        /// <summary>
        /// Runs InsertRegisteredSleepLabMapping to pair the sleep lab id with the current Username;
        /// DeleteRegisteredSleepLabMapping takes the same two parameters.
        /// </summary>
        public void InsertRegisteredSleepLabMapping(int sleeplabID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertRegisteredSleepLabMapping"))
                {
                    command.AddInParameter("@SleepLabID", SqlDbType.Int, sleeplabID);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert mapping for registered sleep lab " + sleeplabID, e);
            }
        }

        /// <summary>
        /// Resolves a company guid to its integer id through an output parameter instead of a
        /// result set, so ExecuteNonQuery is enough and no reader is opened.
        /// </summary>
        public int GetExternalCompanyIdByGuid(Guid companyGuid)
        {
            // Starts at 0, but every failure path throws, so the caller only ever receives the
            // value read back from the procedure.
            int companyId = 0;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetCompanyIdByGuid"))
                {
                    command.AddInParameter("@CompanyGuid", SqlDbType.UniqueIdentifier, companyGuid);
                    // The output parameter must be added before execution so the procedure has a
                    // slot to fill; it is declared as Int with a size of 4.
                    command.AddOutParameter("@CompanyID", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);

                    // The value is read only after ExecuteNonQuery has returned, and it goes
                    // through Utility.GetSafeInt before it is returned.
                    companyId = Utility.GetSafeInt(command.GetParameterValue("CompanyID"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not get company id for guid " + companyGuid, e);
            }

            return companyId;
        }

        /// <summary>
        /// Searches the companies that match searchText for the current user. The procedure can
        /// return several rows for one company, one per search category, and this loop folds them
        /// into one CompanySearchResult per company.
        /// </summary>
        public IList<CompanySearchResult> GetExternalCompanies(string searchText)
        {
            IList<CompanySearchResult> companies = new List<CompanySearchResult>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetExternalCompanies"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@Value", SqlDbType.NVarChar, searchText);

                    // The reader is disposed when this block ends, before the finally block below
                    // calls Disconnect.
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            // A full Company is built for every row, even when the row later
                            // merges into the previous result and only its search category is
                            // kept.
                            var company = new Company(
                                Utility.GetSafeString(dr["CompanyName"]),
                                (CompanyTypes)Utility.GetSafeInt(dr["CompanyTypeID"]))
                            {
                                Id = Utility.GetSafeInt(dr["CompanyID"]),
                                Guid = Utility.GetSafeGuid(dr["CompanyGuid"]),
                                Address =
                                    {
                                        Street1 = Utility.GetSafeString(dr["Address1"]),
                                        Street2 = Utility.GetSafeString(dr["Address2"]),
                                        City = Utility.GetSafeString(dr["City"]),
                                        State = Utility.GetSafeString(dr["State"]),
                                        PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                                        Country = Utility.GetSafeString(dr["Country"])
                                    }
                            };
                            // Only the work phone is attached as a contact method for a company.
                            company.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, Utility.GetSafeString(dr["WorkPhone"])));
                            company.AccountWizardCompleted = Utility.GetSafeBoolean(dr["SetupComplete"]);
                            // The SearchCategory text of the row is turned into a
                            // CompanySearchCategory by EncodeSearchCategory.
                            var searchCategory = CompanySearchResult.EncodeSearchCategory(Utility.GetSafeString(dr["SearchCategory"]));

                            // Merging compares only against the last result, so grouping depends
                            // on the rows for one company arriving next to each other. For
                            // example, rows (A,X), (A,Y), (B,X) give two results: A with [X,Y] and
                            // B with [X]. Rows (A,X), (B,X), (A,Y) give three results, with A
                            // appearing twice.
                            if (companies.Count > 0 && companies[companies.Count - 1].Company.Guid == company.Guid)
                            {
                                // add the search category to the previous search result
                                if (!companies[companies.Count - 1].SearchCategories.Contains(searchCategory))
                                {
                                    // A category that repeats for the same company is not added
                                    // again, so each result's list holds distinct values.
                                    companies[companies.Count - 1].SearchCategories.Add(searchCategory);
                                }
                            }
                            else
                            {
                                // create a new search result
                                var searchCategoryList = new List<CompanySearchCategory>{searchCategory};
                                // The Company kept is the one built from the first row of a group;
                                // later rows in that group add only their category.
                                var searchResult = new CompanySearchResult(company, searchCategoryList);
                                companies.Add(searchResult);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve external companies", e);
            }
            finally
            {
                // Runs on success and on failure alike, after the reader and the command have been
                // disposed.
                DBEncore.Disconnect();
            }

            return companies;
        }

        /// <summary>
        /// Removes a company authorization by company guid and office guid, together with the
        /// current Username.
        /// </summary>
        public void DeleteCompanyAuthorization(Guid companyGuid, Guid officeGuid)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteCompanyAuthorization"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@AuthorizedCompanyGuid", SqlDbType.UniqueIdentifier, companyGuid);
                    command.AddInParameter("@AuthorizingOfficeGuid", SqlDbType.UniqueIdentifier, officeGuid);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete authorization for company " + companyGuid + " and office " + officeGuid, e);
            }
        }

        /// <summary>
        /// Removes the pairing of the physician id with the current Username.
        /// </summary>
        public void DeleteRegisteredPhysicianMapping(int physicianID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteRegisteredPhysicianMapping"))
                {
                    command.AddInParameter("@PhysicianID", SqlDbType.Int, physicianID);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete mapping for registered physician " + physicianID, e);
            }
        }

        /// <summary>
        /// Removes the pairing of the sleep lab id with the current Username.
        /// </summary>
        public void DeleteRegisteredSleepLabMapping(int sleeplabID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteRegisteredSleepLabMapping"))
                {
                    command.AddInParameter("@SleepLabID", SqlDbType.Int, sleeplabID);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete mapping for registered sleep lab " + sleeplabID, e);
            }
        }

        /// <summary>
        /// Searches offices based on the office type and other optional parameters
        /// </summary>
        /// <param name="officeType">valid OfficeType</param>
        /// <param name="searchType">valid OfficeSearchType</param>
        /// <param name="searchText">string to search on</param>
        /// <returns>List of Office items</returns>
        public List<Office> GetExternalOfficesByFilter(OfficeTypes officeType, OfficeSearchType searchType, string searchText)
        {
            List<Office> offices = new List<Office>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetExternalOfficesByFilter"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The enum value goes through as the OfficeTypeID parameter, declared as
                    // SmallInt.
                    command.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, officeType);
                    // The search type is sent as its enum member name, so renaming an
                    // OfficeSearchType member changes the text the procedure receives.
                    command.AddInParameter("@FilterType", SqlDbType.NVarChar, searchType.ToString());
                    command.AddInParameter("@Value", SqlDbType.NVarChar, searchText);

                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            // The office type comes from the argument, not from the row, so every
                            // returned office carries the type that was asked for.
                            Office office = new Office(officeType, Utility.GetSafeString(dr["OfficeName"]));
                            office.Id = Utility.GetSafeInt(dr["OfficeID"]);
                            // Only the guid and the name of the parent company are filled in from
                            // the row.
                            office.ParentCompany.Guid = Utility.GetSafeGuid(dr["CompanyGuid"]);
                            office.ParentCompany.Name = Utility.GetSafeString(dr["CompanyName"]);
                            office.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                            office.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                            office.Address.City = Utility.GetSafeString(dr["City"]);
                            office.Address.State = Utility.GetSafeString(dr["State"]);
                            office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                            office.Address.Country = Utility.GetSafeString(dr["Country"]);
                            // Each office gets two contact methods, phone first and then fax.
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, Utility.GetSafeString(dr["WorkPhone"])));
                            office.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));
                            offices.Add(office);
                        }
                    }                    
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve external offices", e);
            }
            finally
            {
                // Disconnects after the reader is disposed, whether the read succeeded or threw.
                DBEncore.Disconnect();
            }
            return offices;
        }

        /// <summary>
        /// Changes the access level of an existing company and office link, which is addressed by
        /// guids together with the current Username.
        /// </summary>
        public void UpdateAuthorizationAccessLevel(Guid companyGuid, Guid officeGuid, int accessLevel)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateAuthorizationAccessLevel"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@AuthorizedCompanyGuid", SqlDbType.UniqueIdentifier, companyGuid);
                    command.AddInParameter("@AuthorizingOfficeGuid", SqlDbType.UniqueIdentifier, officeGuid);
                    command.AddInParameter("@AccessLevelID", SqlDbType.SmallInt, accessLevel);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update accesslevel for company " + companyGuid + " and office " + officeGuid, e);
            }
        }

        /// <summary>
        /// Lists physicians for a company id. Each row fills a Person with its name, address and
        /// contact details, and that Person is then wrapped in a Physician whose UniquePhysicianId
        /// comes from the UPIN column.
        /// </summary>
        public IList<Physician> GetExternalRegisteredPhysicians(int companyId)
        {
            IList<Physician> registeredPhysicians = new List<Physician>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetExternalRegisteredPhysicians"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyId);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            Person person = new Person();
                            person.Id = Utility.GetSafeInt(dr["PhysicianID"]);
                            person.FirstName = Utility.GetSafeString(dr["FirstName"]);
                            person.LastName = Utility.GetSafeString(dr["LastName"]);
                            // The Registered column sets the status through SetRegistrationStatus,
                            // not through a property.
                            person.SetRegistrationStatus(Utility.GetSafeBoolean(dr["Registered"]));
                            person.Title = Utility.GetSafeString(dr["Title"]);
                            person.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                            person.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                            person.Address.City = Utility.GetSafeString(dr["City"]);
                            person.Address.State = Utility.GetSafeString(dr["State"]);
                            // Unlike the company and office mappings, no Country column is read
                            // for physicians.
                            person.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                            person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, Utility.GetSafeString(dr["WorkPhone"])));
                            person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));
                            var physician = new Physician(person);
                            physician.UniquePhysicianId = Utility.GetSafeString(dr["UPIN"]);
                            registeredPhysicians.Add(physician);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve authorized physician list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return registeredPhysicians;
        }

        public AuthorizationSearchResult SearchActiveAuthorizations(string searchText)
        {
            // Uses the defaults: order by CompanyID ascending, with the record window running from
            // 0 to 25000.
            return SearchActiveAuthorizations(searchText, "CompanyID", SortDirection.Ascending, 0, 25000);
        }

        public AuthorizationSearchResult SearchActiveAuthorizations(int officeId, string searchText)
        {
            // Uses the same defaults as the overload above, but limits the search to one office.
            return SearchActiveAuthorizations(officeId, searchText, "CompanyID", SortDirection.Ascending, 0, 25000);
        }


        public AuthorizationSearchResult SearchActiveAuthorizations(string searchText, string orderbyField, 
            SortDirection sortDirection, int recordStart, int recordEnd)
        {
            IList<AuthorizationSearchResultItem> authorizations = new List<AuthorizationSearchResultItem>();
            int recordCount = 0;

            try
            {
                // A null or empty text selects GetExternalAuthorizationInfo, which gets no @Value.
                // Any other text, whitespace included, goes to SearchExternalAuthorizations.
                if (string.IsNullOrEmpty(searchText))
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetExternalAuthorizationInfo"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                        command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderbyField);
                        // The SortDirection value is sent as the text "ASC" or "DESC".
                        command.AddInParameter("@SortOrder", SqlDbType.NVarChar, ParseSortDirection(sortDirection));
                        command.AddInParameter("@RecordStart", SqlDbType.Int, recordStart);
                        command.AddInParameter("@RecordEnd", SqlDbType.Int, recordEnd);
                        command.AddInParameter("@Culture", SqlDbType.SmallInt, CultureCode.ToString());
                        // The output parameter is declared before execution so the procedure can
                        // report the total row count alongside the page.
                        command.AddOutParameter("@RecordCount", SqlDbType.Int);

                        using (var dr = DBEncore.GetDataReader(command))
                        {
                            while (dr.Read())
                            {
                                // searchText is passed along so that the search categories are
                                // parsed only in the search branch.
                                var authorizedOffice = ParseAuthorizationSearchResult(dr, searchText);
                                authorizations.Add(authorizedOffice);
                            }
                        }

                        // This is read after the reader's using block has closed. In ADO.NET,
                        // output parameter values are filled in only once the reader is closed, so
                        // reading inside that block would not give the count.
                        recordCount = Utility.GetSafeInt(command.GetParameterValue("@RecordCount"));
                    }
                }
                else
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("SearchExternalAuthorizations"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                        command.AddInParameter("@Value", SqlDbType.NVarChar, searchText);
                        command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderbyField);
                        command.AddInParameter("@SortOrder", SqlDbType.NVarChar, ParseSortDirection(sortDirection));
                        command.AddInParameter("@RecordStart", SqlDbType.Int, recordStart);
                        command.AddInParameter("@RecordEnd", SqlDbType.Int, recordEnd);
                        command.AddInParameter("@Culture", SqlDbType.SmallInt, CultureCode.ToString());
                        command.AddOutParameter("@RecordCount", SqlDbType.Int);

                        using (var dr = DBEncore.GetDataReader(command))
                        {
                            while (dr.Read())
                            {
                                var authorizedOffice = ParseAuthorizationSearchResult(dr, searchText);
                                authorizations.Add(authorizedOffice);
                            }
                        }

                        recordCount = Utility.GetSafeInt(command.GetParameterValue("@RecordCount"));
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve external companies", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            // Pairs the page items with the total count reported by the procedure.
            return new AuthorizationSearchResult(authorizations, recordCount);
        }

        public AuthorizationSearchResult SearchActiveAuthorizations(int officeId, string searchText, string orderbyField,
            SortDirection sortDirection, int recordStart, int recordEnd)
        {
            IList<AuthorizationSearchResultItem> authorizations = new List<AuthorizationSearchResultItem>();
            int recordCount = 0;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SearchExternalAuthorizations"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@OfficeID", SqlDbType.NVarChar, officeId);
                    command.AddInParameter("@Value", SqlDbType.NVarChar, searchText);
                    command.AddInParameter("@OrderBy", SqlDbType.NVarChar, orderbyField);
                    command.AddInParameter("@SortOrder", SqlDbType.NVarChar, ParseSortDirection(sortDirection));
                    command.AddInParameter("@RecordStart", SqlDbType.Int, recordStart);
                    command.AddInParameter("@RecordEnd", SqlDbType.Int, recordEnd);
                    command.AddInParameter("@Culture", SqlDbType.SmallInt, CultureCode.ToString());
                    command.AddOutParameter("@RecordCount", SqlDbType.Int);

                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            var authorizedOffice = ParseAuthorizationSearchResult(dr, searchText);
                            authorizations.Add(authorizedOffice);
                        }
                    }

                    // As in the overload above, the count is read only after the reader has
                    // closed.
                    recordCount = Utility.GetSafeInt(command.GetParameterValue("@RecordCount"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve external companies", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return new AuthorizationSearchResult(authorizations, recordCount);
        }

        /// <summary>
        /// Only Ascending maps to "ASC"; every other value, Descending included, maps to "DESC".
        /// </summary>
        private static string ParseSortDirection(SortDirection sortDirection)
        {
            if (sortDirection == SortDirection.Ascending)
            {
                return "ASC";
            }

            return "DESC";
        }

        /// <summary>
        /// Maps one reader row to a result item. CompanyTypeID and AccessLevelID are each read
        /// twice, once cast to their enum and once kept as the raw integer.
        /// </summary>
        private static AuthorizationSearchResultItem ParseAuthorizationSearchResult(System.Data.IDataRecord dr, string searchText)
        {
            var searchResult = new AuthorizationSearchResultItem
            {
                CompanyName = Utility.GetSafeString(dr["CompanyName"]),
                CompanyType = (CompanyTypes)Utility.GetSafeInt(dr["CompanyTypeID"]),
                CompanyTypeId = Utility.GetSafeInt(dr["CompanyTypeID"]),
                CompanyId = Utility.GetSafeInt(dr["CompanyID"]),
                CompanyGuid = Utility.GetSafeGuid(dr["CompanyGuid"]),
                Address1 = Utility.GetSafeString(dr["Address1"]),
                Address2 = Utility.GetSafeString(dr["Address2"]),
                City = Utility.GetSafeString(dr["City"]),
                State = Utility.GetSafeString(dr["State"]),
                PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                Country = Utility.GetSafeString(dr["Country"]),
                WorkPhone = Utility.GetSafeString(dr["WorkPhone"]),
                SetupComplete = Utility.GetSafeBoolean(dr["SetupComplete"]),
                OfficeGuid = Utility.GetSafeGuid(dr["OfficeGUID"]),
                AccessLevel = (AccessLevelTypes)Utility.GetSafeInt(dr["AccessLevelID"]),
                AccessLevelId = Utility.GetSafeInt(dr["AccessLevelID"]),
                OfficeId = Utility.GetSafeInt(dr["OfficeID"]),
                OfficeName = Utility.GetSafeString(dr["OfficeName"])
            };
            // The SearchCategory column is read only when a search text was given, so calls
            // without text never touch that column.
            if (!string.IsNullOrEmpty(searchText))
            {
                searchResult.SetSearchCategories(Utility.GetSafeString(dr["SearchCategory"]));
            }
            return searchResult;
        }
    }
}
