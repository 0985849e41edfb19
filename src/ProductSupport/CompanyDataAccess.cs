/*
 * Reads and writes company records through named stored procedures on the shared DBEncore
 * connection. Every database call follows the same path: create a command wrapper, add typed
 * parameters, then execute it or read rows into DataContainers objects. Row mapping converts
 * stored values with the Utility GetSafe helpers, and the numeric country code must match the
 * Country enumeration or the read is aborted. Most readers call DBEncore.Disconnect in a finally
 * block once their results are fully buffered. GetAllCompanies is lazy: it collects ids first and
 * then loads each company through GetCompany one by one as the caller enumerates.
 */
namespace Encore.DAL.SQLServer.ProductSupport
{

    using System;
    using System.Collections.Generic;
    using System.Data;
    using DAL.Interface.ProductSupport;
    using Encore.DataContainers;
    using Encore.Exception;
    using SqlServer.Contract;
    using Utilities;
    using Encore.DataContainers.BusinessUnits;
    using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;

    /// <summary>
    ///     Company Data Access Class
    /// </summary>
    public class CompanyDataAccess : DALBase, ICompanyDataAccess
    {
        /// <summary>
        /// Remove Comapny's BiLevel Trial Canidate statues from all assocaited records.
        /// </summary>
        /// <param name="companyID">key to reference the company data row.</param>
        public void RemoveCompaniesBiLevelTrialCanidates(int companyID)
        {
            // Any failure is wrapped in a DataAccessException that keeps the original as its inner
            // exception, so callers only need to handle one exception type.
            try
            {
                // The procedure is run for its side effect only, so no rows or output values are
                // read back.
                using(ISqlCommandWrapper command = this.DBEncore.CreateCommand("RemoveCompanyPatientsBiLevelTrialCandidateStatus"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The caller's user name is sent along with the company id, as the update and
                    // delete calls below also do, so the procedure receives who made the change.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    this.DBEncore.ExecuteNonQuery(command);
                }
            }
            catch(Exception dbEx)
            {
                // This catch takes every exception type, so callers always see a
                // DataAccessException carrying this fixed message.
                string message = "Error removing company's bi-level trial canidates.";
                throw new DataAccessException(message, dbEx);
            }
        }

        /// <summary>
        ///     Get a company by an identifier
        /// </summary>
        /// <param name="companyId">The company identifier</param>
        /// <returns>The company</returns>
        /// <exception>DataAccessException</exception>
        public Company GetCompany(int companyId)
        {
            // Stays null when the procedure returns no row, so an unknown id gives null rather
            // than an exception; callers must check for it.
            Company company = null;

            try
            {
                // Get company
                using (ISqlCommandWrapper getCompanyCommand = this.DBEncore.CreateCommand("GetCompany"))
                {
                    getCompanyCommand.AddInParameter("@CompanyID", SqlDbType.Int, companyId);

                    using (DataTable companyTable = this.DBEncore.GetDataTable(getCompanyCommand))
                    {
                        // Only the first row is used; any further rows the procedure returns are
                        // ignored.
                        if (companyTable.Rows.Count > 0)
                        {
                            DataRow companyData = companyTable.Rows[0];
                            // Name and type go through the constructor; the type id is cast
                            // straight to CompanyTypes without a range check, unlike the country
                            // code below.
                            company = new Company(
                                Utility.GetSafeString(companyData["CompanyName"]),
                                (CompanyTypes)Utility.GetSafeInt(companyData["CompanyTypeID"]));
                            // The remaining scalar columns are copied one by one; the GetSafe
                            // helpers turn each stored value into the target type.
                            company.Id = Utility.GetSafeInt(companyData["CompanyID"]);
                            company.Guid = Utility.GetSafeGuid(companyData["CompanyGuid"]);
                            company.SoldToCompanyId = Utility.GetSafeString(companyData["SoldToCompanyID"]);
                            company.ShipToCompanyId = Utility.GetSafeString(companyData["ShipToCompanyID"]);
                            company.Csr = Utility.GetSafeString(companyData["CsrID"]);
                            company.IsDeleted = Utility.GetSafeBoolean(companyData["Deleted"]);
                            // Address fields are written into the Address object the Company
                            // already exposes, so no new address instance is created here.
                            company.Address.Street1 = Utility.GetSafeString(companyData["Address1"]);
                            company.Address.Street2 = Utility.GetSafeString(companyData["Address2"]);
                            company.Address.City = Utility.GetSafeString(companyData["City"]);
                            company.Address.State = Utility.GetSafeString(companyData["State"]);
                            company.Address.PostalCode = Utility.GetSafeString(companyData["PostalCode"]);
                            company.Address.Country = Utility.GetSafeString(companyData["Country"]);
                            // The stored work phone becomes a single WorkPhone contact method
                            // added to the company's ContactMethods collection.
                            company.ContactMethods.Add(
                                new ContactMethodData(
                                    ContactMethodTypes.WorkPhone,
                                    Utility.GetSafeString(companyData["WorkPhone"])));
                            // The SetupComplete column maps to AccountWizardCompleted, so the
                            // column and property names differ here.
                            company.AccountWizardCompleted = Utility.GetSafeBoolean(companyData["SetupComplete"]);

                            // The numeric CountryID is checked against Country before casting,
                            // because a cast alone would accept any integer without error.
                            var countryCode = Utility.GetSafeInt(companyData["CountryID"]);
                            if (Enum.IsDefined(typeof (Country), countryCode))
                            {
                                company.ShippedToCountry = (Country)countryCode;
                            }
                            else
                            {
                                // An unmapped code fails the whole read instead of returning a
                                // company with an invalid country.
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // Only exceptions derived from SystemException are wrapped here, with the
                // requested id in the message; any other exception type passes to the caller
                // unchanged.
                throw new DataAccessException("Get company with ID = " + companyId + " failed", e);
            }

            // Null when no row matched, otherwise the fully populated company.
            return company;
        }

        /// <summary>
        ///     Get all companies
        /// </summary>
        /// <returns>The companies</returns>
        /// <exception>DataAccessException</exception>
        public IEnumerable<Company> GetAllCompanies()
        {
            // Ids are buffered first so the reader and command are closed before any per-company
            // query runs on the same connection.
            List<int> companyIds = new List<int>();

            try
            {
                // Because this method uses yield return, none of this runs until the caller starts
                // enumerating; a caller that never enumerates triggers no database call at all.
                using (ISqlCommandWrapper getAllCompaniesCommand = this.DBEncore.CreateCommand("GetAllEncoreCompanies"))
                {
                    // Encore company command
                    getAllCompaniesCommand.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);

                    // Only the CompanyID column is read from each row; every other field comes
                    // later from GetCompany.
                    using (IDataReader rsCompany = this.DBEncore.GetDataReader(getAllCompaniesCommand))
                    {
                        while (rsCompany.Read())
                        {
                            int id;
                            // Rows whose id cannot be read as an integer are skipped silently
                            // instead of failing the whole list.
                            if (Utility.TryGetSafeInt(rsCompany["CompanyID"], out id))
                            {
                                companyIds.Add(id);
                            }
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // A failure here is raised on the caller's first MoveNext, not when
                // GetAllCompanies is called.
                throw new DataAccessException("Get all companies failed", e);
            }
            finally
            {
                // Disconnect runs after the id list is complete, before any GetCompany call, so
                // each later lookup starts from a disconnected state.
                this.DBEncore.Disconnect();
            }

            // Companies come back in the order the procedure returned their ids; each one costs a
            // separate GetCompany round trip.
            foreach (int id in companyIds)
            {
                // GetCompany returns null for an id that no longer matches a row, so the sequence
                // can contain null entries, and any error it raises surfaces partway through
                // enumeration.
                yield return this.GetCompany(id);
            }
        }

        /// <summary>
        ///     Search for companies by name
        /// </summary>
        /// <param name="companyName">Name of the company search</param>
        /// <returns>The companies</returns>
        /// <exception>DataAccessException</exception>
        public IEnumerable<CompanySearchView> SearchCompaniesByCompanyName(string companyName)
        {
            // Results are buffered in a list, so the returned sequence is complete and the reader
            // is closed before the caller sees it.
            List<CompanySearchView> companySearchViews = new List<CompanySearchView>();

            try
            {
                // Search company
                using (ISqlCommandWrapper searchCompanyCommand = this.DBEncore.CreateCommand("SearchCompaniesByCompanyName"))
                {
                    // The search text is passed unchanged as a parameter; how it is matched
                    // against company names is decided by the procedure.
                    searchCompanyCommand.AddInParameter("@CompanyName", SqlDbType.NVarChar, companyName);

                    using (IDataReader readCompanySearch = this.DBEncore.GetDataReader(searchCompanyCommand))
                    {
                        // Each row becomes one CompanySearchView; the same column-to-property
                        // mapping is repeated in the other four search methods, so a schema change
                        // must be made in all five.
                        while (readCompanySearch.Read())
                        {
                            CompanySearchView companySearchView = new CompanySearchView();
                            companySearchView.CompanyName = Utility.GetSafeString(readCompanySearch["CompanyName"]);
                            companySearchView.CompanyID = Utility.GetSafeInt(readCompanySearch["CompanyId"]);
                            // The company type id is cast without a range check, so an id missing
                            // from CompanyTypes still produces a value.
                            companySearchView.CompanyType =
                                (CompanyTypes)Utility.GetSafeInt(readCompanySearch["CompanyTypeID"]);
                            companySearchView.SoldToCompanyId = Utility.GetSafeString(readCompanySearch["SoldToCompanyID"]);
                            companySearchView.ShipToCompanyId = Utility.GetSafeString(readCompanySearch["ShipToCompanyID"]);
                            companySearchView.Csr = Utility.GetSafeString(readCompanySearch["CsrID"]);
                            companySearchView.Guid = Utility.GetSafeGuid(readCompanySearch["CompanyGuid"]);
                            companySearchView.IsDeleted = Utility.GetSafeBoolean(readCompanySearch["Deleted"]);
                            companySearchView.Address1 = Utility.GetSafeString(readCompanySearch["Address1"]);
                            companySearchView.Address2 = Utility.GetSafeString(readCompanySearch["Address2"]);
                            companySearchView.City = Utility.GetSafeString(readCompanySearch["City"]);
                            companySearchView.State = Utility.GetSafeString(readCompanySearch["State"]);
                            companySearchView.PostalCode = Utility.GetSafeString(readCompanySearch["PostalCode"]);
                            companySearchView.Country = Utility.GetSafeString(readCompanySearch["Country"]);
                            // The WorkPhone column fills the flat Phone property; the view has no
                            // contact-method collection.
                            companySearchView.Phone = Utility.GetSafeString(readCompanySearch["WorkPhone"]);
                            // ResupplyEnabled and SleepMapperEnabled are carried only in the
                            // search views; GetCompany does not read them.
                            companySearchView.ResupplyEnabled = Utility.GetSafeBoolean(readCompanySearch["ResupplyEnabled"]);
                            companySearchView.SleepMapperEnabled = Utility.GetSafeBoolean(readCompanySearch["SleepMapperEnabled"]);

                            // Same country guard as in GetCompany: the numeric CountryID must be a
                            // defined Country value.
                            var countryCode = Utility.GetSafeInt(readCompanySearch["CountryID"]);
                            if (Enum.IsDefined(typeof(Country), countryCode))
                            {
                                companySearchView.ShippedToCountry = (Country)countryCode;
                            }
                            else
                            {
                                // Throwing inside the loop discards every row already mapped, so
                                // one bad country code makes the whole search fail.
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }

                            // A row is added only after all of its fields, including the country,
                            // have been read without error.
                            companySearchViews.Add(companySearchView);
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // The wrapped message repeats the search text, so the failing input shows up in
                // logs.
                throw new DataAccessException(
                    "Search for companies with names like \"" + companyName + "\" failed",
                    e);
            }
            finally
            {
                // Runs on success and on failure, after the reader has already been disposed by
                // its using block.
                this.DBEncore.Disconnect();
            }

            // An empty list, not null, is returned when nothing matches.
            return companySearchViews;
        }

        /// <summary>
        /// Looks up companies by ship-to number, building rows exactly as the name search does, and
        /// returns a buffered list.
        /// </summary>
        public IEnumerable<CompanySearchView> SearchCompaniesByShipToCompanyID(string shipToCompanyID)
        {
            List<CompanySearchView> companySearchViews = new List<CompanySearchView>();

            try
            {
                // Search company
                using (ISqlCommandWrapper searchCompanyCommand = this.DBEncore.CreateCommand("SearchCompaniesByShipToCompanyID"))
                {
                    // The ship-to number is sent as NVarChar text, matching the string type of
                    // ShipToCompanyId.
                    searchCompanyCommand.AddInParameter("@ShipToCompanyID", SqlDbType.NVarChar, shipToCompanyID);

                    using (IDataReader readCompanySearch = this.DBEncore.GetDataReader(searchCompanyCommand))
                    {
                        // Row mapping is identical to the name search; keep the copies aligned.
                        while (readCompanySearch.Read())
                        {
                            CompanySearchView companySearchView = new CompanySearchView();
                            companySearchView.CompanyName = Utility.GetSafeString(readCompanySearch["CompanyName"]);
                            companySearchView.CompanyID = Utility.GetSafeInt(readCompanySearch["CompanyId"]);
                            companySearchView.CompanyType =
                                (CompanyTypes)Utility.GetSafeInt(readCompanySearch["CompanyTypeID"]);
                            companySearchView.SoldToCompanyId = Utility.GetSafeString(readCompanySearch["SoldToCompanyID"]);
                            companySearchView.ShipToCompanyId = Utility.GetSafeString(readCompanySearch["ShipToCompanyID"]);
                            companySearchView.Csr = Utility.GetSafeString(readCompanySearch["CsrID"]);
                            companySearchView.Guid = Utility.GetSafeGuid(readCompanySearch["CompanyGuid"]);
                            companySearchView.IsDeleted = Utility.GetSafeBoolean(readCompanySearch["Deleted"]);
                            companySearchView.Address1 = Utility.GetSafeString(readCompanySearch["Address1"]);
                            companySearchView.Address2 = Utility.GetSafeString(readCompanySearch["Address2"]);
                            companySearchView.City = Utility.GetSafeString(readCompanySearch["City"]);
                            companySearchView.State = Utility.GetSafeString(readCompanySearch["State"]);
                            companySearchView.PostalCode = Utility.GetSafeString(readCompanySearch["PostalCode"]);
                            companySearchView.Country = Utility.GetSafeString(readCompanySearch["Country"]);
                            companySearchView.Phone = Utility.GetSafeString(readCompanySearch["WorkPhone"]);
                            companySearchView.ResupplyEnabled = Utility.GetSafeBoolean(readCompanySearch["ResupplyEnabled"]);
                            companySearchView.SleepMapperEnabled = Utility.GetSafeBoolean(readCompanySearch["SleepMapperEnabled"]);

                            // Rows with a country code missing from Country abort the search here
                            // as well.
                            var countryCode = Utility.GetSafeInt(readCompanySearch["CountryID"]);
                            if (Enum.IsDefined(typeof(Country), countryCode))
                            {
                                companySearchView.ShippedToCountry = (Country)countryCode;
                            }
                            else
                            {
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }

                            companySearchViews.Add(companySearchView);
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // The message names the ship-to value that was searched for.
                throw new DataAccessException(
                    "Search for companies by ship to # like \"" + shipToCompanyID + "\" failed",
                    e);
            }
            finally
            {
                this.DBEncore.Disconnect();
            }

            // An empty list, not null, is returned when no company has a matching ship-to number.
            return companySearchViews;
        }

        /// <summary>
        /// Looks up companies by sold-to number; apart from the procedure and parameter, it follows
        /// the name search step for step.
        /// </summary>
        public IEnumerable<CompanySearchView> SearchCompaniesBySoldToCompanyID(string soldToCompanyID)
        {
            List<CompanySearchView> companySearchViews = new List<CompanySearchView>();

            try
            {
                // Search company
                using (ISqlCommandWrapper searchCompanyCommand = this.DBEncore.CreateCommand("SearchCompaniesBySoldToCompanyID"))
                {
                    // The sold-to number is sent as NVarChar text, matching the string type of
                    // SoldToCompanyId.
                    searchCompanyCommand.AddInParameter("@SoldToCompanyID", SqlDbType.NVarChar, soldToCompanyID);

                    using (IDataReader readCompanySearch = this.DBEncore.GetDataReader(searchCompanyCommand))
                    {
                        while (readCompanySearch.Read())
                        {
                            CompanySearchView companySearchView = new CompanySearchView();
                            companySearchView.CompanyName = Utility.GetSafeString(readCompanySearch["CompanyName"]);
                            companySearchView.CompanyID = Utility.GetSafeInt(readCompanySearch["CompanyId"]);
                            companySearchView.CompanyType =
                                (CompanyTypes)Utility.GetSafeInt(readCompanySearch["CompanyTypeID"]);
                            companySearchView.SoldToCompanyId = Utility.GetSafeString(readCompanySearch["SoldToCompanyID"]);
                            companySearchView.ShipToCompanyId = Utility.GetSafeString(readCompanySearch["ShipToCompanyID"]);
                            companySearchView.Csr = Utility.GetSafeString(readCompanySearch["CsrID"]);
                            companySearchView.Guid = Utility.GetSafeGuid(readCompanySearch["CompanyGuid"]);
                            companySearchView.IsDeleted = Utility.GetSafeBoolean(readCompanySearch["Deleted"]);
                            companySearchView.Address1 = Utility.GetSafeString(readCompanySearch["Address1"]);
                            companySearchView.Address2 = Utility.GetSafeString(readCompanySearch["Address2"]);
                            companySearchView.City = Utility.GetSafeString(readCompanySearch["City"]);
                            companySearchView.State = Utility.GetSafeString(readCompanySearch["State"]);
                            companySearchView.PostalCode = Utility.GetSafeString(readCompanySearch["PostalCode"]);
                            companySearchView.Country = Utility.GetSafeString(readCompanySearch["Country"]);
                            companySearchView.Phone = Utility.GetSafeString(readCompanySearch["WorkPhone"]);
                            companySearchView.ResupplyEnabled = Utility.GetSafeBoolean(readCompanySearch["ResupplyEnabled"]);
                            companySearchView.SleepMapperEnabled = Utility.GetSafeBoolean(readCompanySearch["SleepMapperEnabled"]);

                            // Same Country guard; one unmapped code fails the entire result.
                            var countryCode = Utility.GetSafeInt(readCompanySearch["CountryID"]);
                            if (Enum.IsDefined(typeof(Country), countryCode))
                            {
                                companySearchView.ShippedToCountry = (Country)countryCode;
                            }
                            else
                            {
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }

                            companySearchViews.Add(companySearchView);
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // The message names the sold-to value that was searched for.
                throw new DataAccessException(
                    "Search for companies by sold to # like \"" + soldToCompanyID + "\" failed",
                    e);
            }
            finally
            {
                this.DBEncore.Disconnect();
            }

            return companySearchViews;
        }

        /// <summary>
        /// Finds companies by a user name given as a parameter, which is separate from the Username
        /// of the current caller used elsewhere in this class.
        /// </summary>
        public IEnumerable<CompanySearchView> SearchCompaniesByUserName(string username)
        {
            List<CompanySearchView> companySearchViews = new List<CompanySearchView>();

            try
            {
                // Search company
                using (ISqlCommandWrapper searchCompanyCommand = this.DBEncore.CreateCommand("SearchCompaniesByUserName"))
                {
                    // The parameter is spelled @UserName here while the other procedures take
                    // @Username.
                    searchCompanyCommand.AddInParameter("@UserName", SqlDbType.NVarChar, username);

                    using (IDataReader readCompanySearch = this.DBEncore.GetDataReader(searchCompanyCommand))
                    {
                        while (readCompanySearch.Read())
                        {
                            CompanySearchView companySearchView = new CompanySearchView();
                            companySearchView.CompanyName = Utility.GetSafeString(readCompanySearch["CompanyName"]);
                            companySearchView.CompanyID = Utility.GetSafeInt(readCompanySearch["CompanyId"]);
                            companySearchView.CompanyType =
                                (CompanyTypes)Utility.GetSafeInt(readCompanySearch["CompanyTypeID"]);
                            companySearchView.SoldToCompanyId = Utility.GetSafeString(readCompanySearch["SoldToCompanyID"]);
                            companySearchView.ShipToCompanyId = Utility.GetSafeString(readCompanySearch["ShipToCompanyID"]);
                            companySearchView.Csr = Utility.GetSafeString(readCompanySearch["CsrID"]);
                            companySearchView.Guid = Utility.GetSafeGuid(readCompanySearch["CompanyGuid"]);
                            companySearchView.IsDeleted = Utility.GetSafeBoolean(readCompanySearch["Deleted"]);
                            companySearchView.Address1 = Utility.GetSafeString(readCompanySearch["Address1"]);
                            companySearchView.Address2 = Utility.GetSafeString(readCompanySearch["Address2"]);
                            companySearchView.City = Utility.GetSafeString(readCompanySearch["City"]);
                            companySearchView.State = Utility.GetSafeString(readCompanySearch["State"]);
                            companySearchView.PostalCode = Utility.GetSafeString(readCompanySearch["PostalCode"]);
                            companySearchView.Country = Utility.GetSafeString(readCompanySearch["Country"]);
                            companySearchView.Phone = Utility.GetSafeString(readCompanySearch["WorkPhone"]);
                            companySearchView.ResupplyEnabled = Utility.GetSafeBoolean(readCompanySearch["ResupplyEnabled"]);
                            companySearchView.SleepMapperEnabled = Utility.GetSafeBoolean(readCompanySearch["SleepMapperEnabled"]);

                            // Same Country guard as in the other searches.
                            var countryCode = Utility.GetSafeInt(readCompanySearch["CountryID"]);
                            if (Enum.IsDefined(typeof(Country), countryCode))
                            {
                                companySearchView.ShippedToCountry = (Country)countryCode;
                            }
                            else
                            {
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }

                            companySearchViews.Add(companySearchView);
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // The message repeats the searched user name.
                throw new DataAccessException(
                    "Search for companies by username like \"" + username + "\" failed",
                    e);
            }
            finally
            {
                this.DBEncore.Disconnect();
            }

            return companySearchViews;
        }

        /// <summary>
        /// Finds companies by office postal code; the rows go through the same mapping as the other
        /// searches.
        /// </summary>
        public IEnumerable<CompanySearchView> SearchCompaniesByOfficePostalCode(string postalCode)
        {
            List<CompanySearchView> companySearchViews = new List<CompanySearchView>();

            try
            {
                // Search company
                using (ISqlCommandWrapper searchCompanyCommand = this.DBEncore.CreateCommand("SearchCompaniesByOfficePostalCode"))
                {
                    // The postal code is passed as text, so codes with leading zeros or letters
                    // stay intact.
                    searchCompanyCommand.AddInParameter("@PostalCode", SqlDbType.NVarChar, postalCode);

                    using (IDataReader readCompanySearch = this.DBEncore.GetDataReader(searchCompanyCommand))
                    {
                        while (readCompanySearch.Read())
                        {
                            CompanySearchView companySearchView = new CompanySearchView();
                            companySearchView.CompanyName = Utility.GetSafeString(readCompanySearch["CompanyName"]);
                            companySearchView.CompanyID = Utility.GetSafeInt(readCompanySearch["CompanyId"]);
                            companySearchView.CompanyType =
                                (CompanyTypes)Utility.GetSafeInt(readCompanySearch["CompanyTypeID"]);
                            companySearchView.SoldToCompanyId = Utility.GetSafeString(readCompanySearch["SoldToCompanyID"]);
                            companySearchView.ShipToCompanyId = Utility.GetSafeString(readCompanySearch["ShipToCompanyID"]);
                            companySearchView.Csr = Utility.GetSafeString(readCompanySearch["CsrID"]);
                            companySearchView.Guid = Utility.GetSafeGuid(readCompanySearch["CompanyGuid"]);
                            companySearchView.IsDeleted = Utility.GetSafeBoolean(readCompanySearch["Deleted"]);
                            companySearchView.Address1 = Utility.GetSafeString(readCompanySearch["Address1"]);
                            companySearchView.Address2 = Utility.GetSafeString(readCompanySearch["Address2"]);
                            companySearchView.City = Utility.GetSafeString(readCompanySearch["City"]);
                            companySearchView.State = Utility.GetSafeString(readCompanySearch["State"]);
                            companySearchView.PostalCode = Utility.GetSafeString(readCompanySearch["PostalCode"]);
                            companySearchView.Country = Utility.GetSafeString(readCompanySearch["Country"]);
                            companySearchView.Phone = Utility.GetSafeString(readCompanySearch["WorkPhone"]);
                            companySearchView.ResupplyEnabled = Utility.GetSafeBoolean(readCompanySearch["ResupplyEnabled"]);
                            companySearchView.SleepMapperEnabled = Utility.GetSafeBoolean(readCompanySearch["SleepMapperEnabled"]);

                            // Same Country guard as in the other searches.
                            var countryCode = Utility.GetSafeInt(readCompanySearch["CountryID"]);
                            if (Enum.IsDefined(typeof(Country), countryCode))
                            {
                                companySearchView.ShippedToCountry = (Country)countryCode;
                            }
                            else
                            {
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }

                            companySearchViews.Add(companySearchView);
                        }
                    }
                }
            }
            catch (SystemException e)
            {
                // The message repeats the searched postal code.
                throw new DataAccessException(
                    "Search for companies by office postal code like \"" + postalCode + "\" failed",
                    e);
            }
            finally
            {
                this.DBEncore.Disconnect();
            }

            // Empty list when no office matches the postal code.
            return companySearchViews;
        }

        /// <summary>
        ///     Update a company
        /// </summary>
        /// <param name="company">The company to update. The identifier must not be empty</param>
        /// <exception>DataAccessException</exception>
        public void UpdateCompany(Company company)
        {
            try
            {
                // Update company
                using (ISqlCommandWrapper updateCompanyCommand = this.DBEncore.CreateCommand("UpdateCompany"))
                {
                    // Name, type, sold-to, ship-to and country are the only values sent; address,
                    // contact and flag changes on the Company object are not written by this call.
                    updateCompanyCommand.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    // The id is sent as its string form while the parameter is declared SmallInt,
                    // so the value is converted when the command runs.
                    updateCompanyCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, company.Id.ToString());
                    updateCompanyCommand.AddInParameter("@CompanyName", SqlDbType.NVarChar, company.Name);
                    // The enum is sent as its integer value, for example a type whose value is 3
                    // is sent as 3.
                    updateCompanyCommand.AddInParameter("@CompanyTypeID", SqlDbType.TinyInt, (int)company.Type);

                    updateCompanyCommand.AddInParameter("@SoldToCompanyID", SqlDbType.NVarChar, company.SoldToCompanyId);
                    updateCompanyCommand.AddInParameter("@ShipToCompanyID", SqlDbType.NVarChar, company.ShipToCompanyId);
                    // The Country enum value is written as the numeric code, the same number
                    // GetCompany reads back from CountryID.
                    updateCompanyCommand.AddInParameter("@CountryNumericCode", SqlDbType.SmallInt, (int)company.ShippedToCountry);

                    this.DBEncore.ExecuteNonQuery(updateCompanyCommand);
                }
            }
            catch (SystemException e)
            {
                // The message does not include the company id, so the inner exception carries the
                // detail.
                throw new DataAccessException("Update company failed", e);
            }
        }

        /// <summary>
        /// activates the specified company.
        /// </summary>
        /// <param name="companyID">The id of the company to activate.</param>
        public void ActivateCompany(int companyID)
        {
            try
            {
                // Update company
                using (ISqlCommandWrapper updateCompanyCommand = this.DBEncore.CreateCommand("UpdateCompany"))
                {
                    // The same UpdateCompany procedure is reused with only the id and the Deleted
                    // flag, so this call changes the active state without sending any other field.
                    updateCompanyCommand.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    updateCompanyCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID.ToString());
                    // False clears the deleted mark, which GetCompany reports back as IsDeleted =
                    // false.
                    updateCompanyCommand.AddInParameter("@Deleted", SqlDbType.Bit, false);

                    this.DBEncore.ExecuteNonQuery(updateCompanyCommand);
                }
            }
            catch (SystemException e)
            {
                throw new DataAccessException("Activation failed for company " + companyID, e);
            }
        }

        /// <summary>
        ///     Deactivates the specified company.
        /// </summary>
        /// <param name="companyID"> The id of the company to deactivate. </param>
        public void DeactivateCompany(int companyID)
        {
            // Mirrors ActivateCompany; the only difference is the Deleted value.
            try
            {
                // Update company
                using (ISqlCommandWrapper updateCompanyCommand = this.DBEncore.CreateCommand("UpdateCompany"))
                {
                    updateCompanyCommand.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    updateCompanyCommand.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID.ToString());
                    // True marks the company deleted; the row is kept and GetCompany then reports
                    // IsDeleted = true.
                    updateCompanyCommand.AddInParameter("@Deleted", SqlDbType.Bit, true);

                    this.DBEncore.ExecuteNonQuery(updateCompanyCommand);
                }
            }
            catch (SystemException e)
            {
                // The message names the company id that could not be deactivated.
                throw new DataAccessException("Deactivation failed for company " + companyID, e);
            }
        }

        /// <summary>
        /// Reads every country row from GetInstanceCountries and maps each one into a CountryData
        /// that links the country to an EncoreInstance.
        /// </summary>
        public IList<CountryData> GetInstanceCountries()
        {
            var result = new List<CountryData>();

            try
            {
                using (ISqlCommandWrapper sqlCommandWrapper = this.DBEncore.CreateCommand("GetInstanceCountries"))
                {
                    using (IDataReader reader = this.DBEncore.GetDataReader(sqlCommandWrapper))
                    {
                        while (reader.Read())
                        {
                            var countryData = new CountryData();
                            // Description and SAP code are trimmed, so padding stored in the
                            // columns does not reach callers.
                            countryData.Description = Utility.GetSafeString(reader["Description"]).Trim();
                            countryData.SAPCountryCode = Utility.GetSafeString(reader["SAPCode"]).Trim();
                            // The NumericCode column must map to Country, just as CountryID does
                            // for companies.
                            var countryCode = Utility.GetSafeInt(reader["NumericCode"]);
                            if (Enum.IsDefined(typeof(Country), countryCode))
                            {
                                countryData.EncoreCountryCode = (Country)countryCode;
                            }
                            else
                            {
                                throw new DataAccessException("Database returned a country code that is not mapping to Country enumeration. The value returned by database is : " + countryCode);
                            }
                            // The instance id is validated against EncoreInstance in the same way;
                            // either failed check aborts the whole list.
                            var instnaceId = Utility.GetSafeInt(reader["InstanceID"]);
                            if (Enum.IsDefined(typeof(EncoreInstance), instnaceId))
                            {
                                countryData.EncoreInstance = (EncoreInstance)instnaceId;
                            }
                            else
                            {
                                throw new DataAccessException("Database returned an instnace id that is not mapping to EncoreInstance enumeration. The value returned by database is : " + instnaceId);
                            }
                            result.Add(countryData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch takes every exception type, including the DataAccessException raised
                // by the checks above, which therefore arrives wrapped inside a second
                // DataAccessException with this message.
                throw new DataAccessException("GetInstanceCountries : Unable to get Instance Countries", ex);
            }
            finally
            {
                // Runs whether or not mapping succeeded, after the reader has been disposed.
                this.DBEncore.Disconnect();
            }

            return result;
        }

        /// <summary>
        /// Gets the date and time format for a CompanyID.
        /// </summary>
        /// <param name="companyID">The company identifier.</param>
        /// <returns>The date time format.</returns>
        public DateTimeFormat GetCountryDateTimeFormatByCompanyID(int companyID)
        {
            // Stays null when the procedure leaves the output parameter unset; the mapper below
            // treats null as the default format.
            int? dateTimeFormatDBValue = null;

            try
            {
                using(
                    var sqlCommandWrapper =
                        this.DBEncore.CreateCommand("[dbo].[GetCountryDateTimeFormatByCompanyID]"))
                {
                    // The id is declared SmallInt here, while the company reads above use Int.
                    sqlCommandWrapper.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);

                    // The result comes back through this TinyInt output parameter instead of a
                    // result set, which is why ExecuteNonQuery is enough.
                    sqlCommandWrapper.AddOutParameter("@DateTimeFormat", SqlDbType.TinyInt);

                    // The output value is only available after the command has executed, so the
                    // read below must follow this call.
                    this.DBEncore.ExecuteNonQuery(sqlCommandWrapper);

                    // The parameter is read by name without the @ prefix; the nullable conversion
                    // keeps a missing value as null rather than zero.
                    dateTimeFormatDBValue =
                        Encore.Utilities.Utility.GetSafeNullableInt(
                            sqlCommandWrapper.GetParameterValue("DateTimeFormat"));
                }
            }
            catch(Exception ex)
            {
                // The message includes the company id; any failure, including a bad output value,
                // is wrapped here.
                throw
                    new Encore.Exception.DataAccessException(
                        string.Format("GetCountryDateTimeFormatByCompanyID for CompanyID {0} failed.", companyID), ex);
            }
            finally
            {
                // Disconnects before the mapping step, which touches no database state.
                this.DBEncore.Disconnect();
            }

            // Mapping happens outside the try, so it never reaches the catch; it cannot fail
            // because every input has a result.
            return this.MapValueToDateTimeFormat(dateTimeFormatDBValue);
        }

        /// <summary>
        /// Maps the Date Time Format database value (integer) to use the therapy DTO enum.
        /// </summary>
        /// <remarks>This is internal and does not need to be on the interface for now.  IF the ProductSupport.CompanyDataAccess gets more functionality that the App Servers uses,,, then consider making this public and part of the interface.</remarks>
        /// <param name="dateTimeFormatDBValue">The date time format database value.</param>
        /// <returns>the enum defined the therapy data DTOs.</returns>
        internal DateTimeFormat MapValueToDateTimeFormat(int? dateTimeFormatDBValue)
        {
            // Null is replaced by 1 before the switch, so a missing value and a stored 1 give the
            // same result.
            switch (dateTimeFormatDBValue ?? 1)
            {
                // 0 is the only value that selects month-first order.
                case 0:
                    return DateTimeFormat.MM_dd_yyyy;
                // 1, and null through the substitution above, select day-first order.
                case 1:
                    return DateTimeFormat.dd_MM_yyyy;
                // 2 selects year-first order.
                case 2:
                    return DateTimeFormat.yyyy_MM_dd;
                // Any other number falls back to day-first order, for example 7 gives dd_MM_yyyy,
                // so an unknown code never raises an error.
                default:
                    return DateTimeFormat.dd_MM_yyyy;
            }
        }
    }
}
