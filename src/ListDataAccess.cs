/*
 * Loads lookup and pick lists from SQL Server stored procedures and turns each result row into a
 * list item, a physician, an office or a reminder group for the caller. Each method follows the
 * same pattern. It asks DBEncore for a command named after a stored procedure and adds parameters,
 * usually the inherited Username or CompanyID and sometimes an id passed in by the caller. It then
 * walks the result rows and maps columns by name. Any exception raised along the way is rethrown
 * as a DataAccessException that keeps the original as its inner exception, and the reading methods
 * call DBEncore.Disconnect in a finally block. SetListItem is the one method that writes, sending
 * a single list item back through an update procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.People;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.DataContainers.Communications;

namespace Encore.DAL.SQLServer
{
	/// <summary>
	/// The connection object DBEncore and the Username and CompanyID values sent as procedure
	/// parameters come from DALBase, not from method arguments. The results of most methods
	/// therefore depend on whatever values the instance holds at the moment a method runs.
	/// </summary>
	public class ListDataAccess : DALBase, IListDataAccess
   {
        /// <summary>
        /// Does no work of its own; everything a query needs is read from DALBase state at call
        /// time.
        /// </summary>
        public ListDataAccess()
	    {

	    }

        /// <summary>
        /// Returns one item per insurance provider row, keyed by InsuranceProviderID. The display
        /// text joins the provider name and the plan name when a plan is present.
        /// </summary>
        public IList<GenericListItem> GetInsuranceProviders()
        {
            // The list is created before the try, so a result set with no rows gives an empty list
            // rather than null.
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                // The using blocks dispose the reader and then the command before the finally
                // block calls Disconnect, so the reader is already closed when the connection is
                // released.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInsuranceProviders"))
                {
                    // Only the inherited Username is sent; no company id is passed to this
                    // procedure from here.
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            var providerName = Utility.GetSafeString(dr["Name"]);
                            var planName = Utility.GetSafeString(dr["PlanName"]);
                            // A hyphen and the plan name are added only when PlanName is
                            // non-empty. For example, Name "North" with PlanName "Basic" gives
                            // "North-Basic", while an empty PlanName leaves "North" with no
                            // trailing hyphen.
                            if (!string.IsNullOrEmpty(planName))
                            {
                                providerName = providerName + "-" + planName;
                            }
                            // InsuranceProviderID becomes DataID, so callers select by the numeric
                            // id and show the joined name.
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["InsuranceProviderID"]), DataValue = providerName };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve insurance provider list", e);
            }
            finally
            {
                // Runs on both the success path and the error path, after the DataAccessException
                // has been thrown, so the connection is released either way.
                DBEncore.Disconnect();
            }

            // Reached only when no exception occurred. On an error the caller receives a
            // DataAccessException and never sees a partly filled list.
            return retVal;
        }

        /// <summary>
        /// Returns the patient contact types as id and description pairs, taken from the
        /// PatientContactTypeID and Description columns.
        /// </summary>
        public IList<GenericListItem> GetContactTypeList()
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactTypeList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["PatientContactTypeID"]), DataValue = Utility.GetSafeString(dr["Description"]) };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve patient contact type list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Has the same shape as GetContactTypeList. Only the procedure name, the id column
        /// (ContactReasonID) and the error message differ.
        /// </summary>
        public IList<GenericListItem> GetContactReasonList()
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactReasonList"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["ContactReasonID"]), DataValue = Utility.GetSafeString(dr["Description"]) };

                            retVal.Add(item);
                        }
                    }
                }

            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve contact reason list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Builds full Physician objects for the username passed in, not the inherited Username.
        /// Each row's Registered flag decides which address and phone columns are copied onto the
        /// person.
        /// </summary>
        public IList<Physician> GetAllPhysiciansForCompanyList(string username)
        {
            IList<Physician> retVal = new List<Physician>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAuthorizedPhysicians"))
                {
                    // This is the only method in the class that sends the caller's username
                    // argument; every other method that sets @Username uses the inherited
                    // property.
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            Person person = new Person();
                            // The status is set first, ahead of the IsRegistered test further down
                            // that chooses which columns fill the person's address and the group
                            // practice name.
                            person.SetRegistrationStatus(Utility.GetSafeBoolean(dr["Registered"]));
                            person.Id = Utility.GetSafeInt(dr["PhysicianID"]);
                            person.FirstName = Utility.GetSafeString(dr["FirstName"]);
                            person.LastName = Utility.GetSafeString(dr["LastName"]);
                            person.GUID = Utility.GetSafeGuid(dr["PersonGUID"]);
                            // Only the company name is copied into PersonsOffice.ParentCompany;
                            // this result supplies no company id to the person.
                            person.PersonsOffice.ParentCompany.Name = Utility.GetSafeString(dr["CompanyName"]);

                            // The physician is built from the person filled so far. The address
                            // and contact methods are added afterwards through the same person
                            // variable.
                            Physician physician = new Physician(person);
                            physician.UniquePhysicianId = Utility.GetSafeString(dr["UPIN"]);

                            // The group practice always receives the Office* address, work phone
                            // and fax, whatever the Registered flag says. Only the person's own
                            // address and the group practice name depend on that flag.
                            physician.GroupPractice.Address.Street1 = Utility.GetSafeString(dr["OfficeAddress1"]);
                            physician.GroupPractice.Address.City = Utility.GetSafeString(dr["OfficeCity"]);
                            physician.GroupPractice.Address.State = Utility.GetSafeString(dr["OfficeState"]);
                            physician.GroupPractice.Address.PostalCode = Utility.GetSafeString(dr["OfficePostalCode"]);
                            physician.GroupPractice.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["OfficeWorkPhone"])));
                            physician.GroupPractice.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["OfficeFax"])));

                            // The integer is cast straight to PhysicianSpecialty. C# does not
                            // range-check enum casts, so any stored id gives a value of the enum
                            // type.
                            physician.PhysicianSpecialtyID = (PhysicianSpecialty)Utility.GetSafeInt(dr["SpecialtyID"]);
                            physician.PhysicianSpecialityDesc = Utility.GetSafeString(dr["SpecialtyDescription"]);
                            physician.ExternalId = Utility.GetSafeString(dr["ExternalID"]);

                            // Registered rows give the person the same Office* columns the group
                            // practice already received. For example, a registered row with
                            // OfficeCity "Ely" and City "Ware" sets person.Address.City to "Ely".
                            if (person.IsRegistered)
                            {
                                person.Address.Street1 = Utility.GetSafeString(dr["OfficeAddress1"]);
                                person.Address.City = Utility.GetSafeString(dr["OfficeCity"]);
                                person.Address.State = Utility.GetSafeString(dr["OfficeState"]);
                                person.Address.PostalCode = Utility.GetSafeString(dr["OfficePostalCode"]);
                                person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["OfficeWorkPhone"])));
                                person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["OfficeFax"])));

                                // For registered rows the group practice name comes from
                                // OfficeName.
                                physician.GroupPractice.Name = Utility.GetSafeString(dr["OfficeName"]);
                            }
                            else
                            {
                                // Unregistered rows use the person's own Address1, City, State,
                                // PostalCode, WorkPhone and Fax columns. In the example above, an
                                // unregistered row would set person.Address.City to "Ware".
                                person.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                                person.Address.City = Utility.GetSafeString(dr["City"]);
                                person.Address.State = Utility.GetSafeString(dr["State"]);
                                person.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                                person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["WorkPhone"])));
                                person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));

                                // For unregistered rows the group practice name comes from the
                                // GroupPractice column instead of OfficeName.
                                physician.GroupPractice.Name = Utility.GetSafeString(dr["GroupPractice"]);
                            }

                            retVal.Add(physician);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve authorized physician list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns clinicians as "Last, First" labels keyed by ClinicianID. Separators are removed
        /// when either part of the name is missing.
        /// </summary>
        public IList<GenericListItem> GetClinicians()
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetClinicians"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string firstName = Utility.GetSafeString(dr["FirstName"]);
                            string lastName = Utility.GetSafeString(dr["LastName"]);
                            // The comma-separated label is always built first and is only cleaned
                            // up afterwards if a part is empty.
                            string value = string.Format("{0}, {1}", lastName, firstName);
                            // With LastName "Ames" and an empty FirstName, the label starts as
                            // "Ames, ". The regex drops the comma, leaving "Ames ", and Trim gives
                            // "Ames". With both parts empty, ", " ends as an empty string. On this
                            // path every comma or semicolon inside the names is removed too; when
                            // both names are present the label keeps its characters untouched.
                            if (string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName))
                            {
                                // A new Regex is built for each row that reaches this branch. The
                                // character class matches a single semicolon or comma, and each
                                // match is replaced with nothing.
                                Regex rgx = new Regex("[;,]");
                                value = rgx.Replace(value, string.Empty);
                                value = value.Trim();
                            }

                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["ClinicianID"]), DataValue = value };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve clinician list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns sleep-lab offices as OfficeID and OfficeName pairs. The return type is the
        /// concrete List rather than IList.
        /// </summary>
        public List<GenericListItem> GetSleepLabs()
        {
            List<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSleepLabs"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The office type is sent as the integer value of OfficeTypes.SleepLab,
                    // declared SmallInt. GetCompleteSleepLabs sends the same two parameters to the
                    // same procedure.
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, (int)Encore.DataContainers.OfficeTypes.SleepLab);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string name = Utility.GetSafeString(dr["OfficeName"]);
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["OfficeID"]), DataValue = name };
                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve sleep lab list", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Runs the same procedure with the same parameters as GetSleepLabs. Each row is mapped
        /// into an Office carrying the company name, the registration flag and the city, state and
        /// postal code, not just an id and a name.
        /// </summary>
        public List<Office> GetCompleteSleepLabs()
        {
            List<Office> retVal = new List<Office>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetSleepLabs"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@OfficeTypeID", SqlDbType.SmallInt, (int)Encore.DataContainers.OfficeTypes.SleepLab);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            // Each office is constructed with OfficeTypes.SleepLab, matching the
                            // type sent as @OfficeTypeID.
                            Office office = new Office(OfficeTypes.SleepLab);
                            office.Name = Utility.GetSafeString(dr["OfficeName"]);
                            office.ParentCompany.Name = Utility.GetSafeString(dr["CompanyName"]);
                            office.Id = Utility.GetSafeInt(dr["OfficeID"]);
                            // The Registered column goes into ToBeRegistered. Street1 is not
                            // filled from this result, so only city, state and postal code
                            // describe the location.
                            office.ToBeRegistered = Utility.GetSafeBoolean(dr["Registered"]);
                            office.Address.City = Utility.GetSafeString(dr["City"]);
                            office.Address.State = Utility.GetSafeString(dr["State"]);
                            office.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);

                            retVal.Add(office);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve sleep lab list", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            // A failed read never reaches this return, so callers get either the full list or an
            // exception.
            return retVal;
        }

        /// <summary>
        /// Builds Physician objects from the GetPhysicians procedure, sending the inherited
        /// Username and CompanyID. Unlike GetAllPhysiciansForCompanyList, it reads the personal
        /// address columns for every row, including Address2 and Country, and sets no group
        /// practice data.
        /// </summary>
        public List<Physician> GetCompletePhysicians()
        {
            List<Physician> retVal = new List<Physician>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicians"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // CompanyID is declared SmallInt here and in the parameterless GetPhysicians.
                    // GetPhysicians(int) declares the same parameter as Int.
                    cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            Person person = new Person(Utility.GetSafeString(dr["FirstName"]), Utility.GetSafeString(dr["LastName"]));
                            person.Id = Utility.GetSafeInt(dr["PhysicianID"]);
                            person.Address.City = Utility.GetSafeString(dr["City"]);
                            person.Address.Street1 = Utility.GetSafeString(dr["Address1"]);
                            person.Address.Street2 = Utility.GetSafeString(dr["Address2"]);
                            person.Address.State = Utility.GetSafeString(dr["State"]);
                            person.Address.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                            person.Address.Country = Utility.GetSafeString(dr["Country"]);
                            // The WorkPhone column is stored as a Work contact method here, as
                            // GetAllPhysiciansForCompanyList also does for the same kind of
                            // column.
                            person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Work, Utility.GetSafeString(dr["WorkPhone"])));
                            person.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Utility.GetSafeString(dr["Fax"])));

                            Physician physician = new Physician(person);

                            // The specialty id is cast to PhysicianSpecialty without a range
                            // check, as in GetAllPhysiciansForCompanyList.
                            physician.PhysicianSpecialtyID = (PhysicianSpecialty)Utility.GetSafeInt(dr["SpecialtyID"]);
                            physician.PhysicianSpecialityDesc = Utility.GetSafeString(dr["SpecialtyDescription"]);
                            // The registration status is applied to the person after the Physician
                            // has been constructed. Nothing in this method branches on it, so it
                            // does not affect which columns were read.
                            person.SetRegistrationStatus(Utility.GetSafeBoolean(dr["Registered"]));

                            retVal.Add(physician);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve physician list", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return retVal;
        }

        /// <summary>
        /// Returns the physicians for the inherited company as display labels keyed by PhysicianID,
        /// for use where only a name and an id are needed.
        /// </summary>
        public IList<GenericListItem> GetPhysicians()
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicians"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            // The empty starting value is always replaced by one of the two
                            // branches below.
                            string value = string.Empty;
                            // Title decides the format. With LastName "Ames", FirstName "Jo" and
                            // Title "MD" the label is "Ames, Jo\t(MD)", with a tab before the
                            // parenthesised title. With an empty Title it is "Ames, Jo".
                            if (!string.IsNullOrEmpty(Utility.GetSafeString(dr["Title"])))
                            {
                                value = string.Format(
                                    "{0}, {1}\t({2})",
                                    Utility.GetSafeString(dr["LastName"]),
                                    Utility.GetSafeString(dr["FirstName"]),
                                    Utility.GetSafeString(dr["Title"]));
                            }
                            else
                            {
                                value = string.Format(
                                    "{0}, {1}",
                                    Utility.GetSafeString(dr["LastName"]),
                                    Utility.GetSafeString(dr["FirstName"]));
                            }


                            // PhysicianID becomes DataID, the same id that GetCompletePhysicians
                            // puts in person.Id.
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["PhysicianID"]), DataValue = value };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve physician list", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Builds the same labels as the parameterless overload, but for the given companyId. It
        /// keeps only rows whose CompanyID column equals that id.
        /// </summary>
        public IList<GenericListItem> GetPhysicians(int companyId)
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPhysicians"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Here the company id is sent as Int, taken from the argument rather than the
                    // inherited CompanyID.
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            // Rows are also filtered after reading. If the procedure returns rows
                            // for other companies, they are dropped here; for example, with
                            // companyId 7 a row whose CompanyID reads as 0 is skipped.
                            if (companyId == Utility.GetSafeInt(dr["CompanyID"]))
                            {
                                string value = string.Empty;
                                // The Title column is read once for this test and again for the
                                // formatted label. The format matches the parameterless overload.
                                if (!string.IsNullOrEmpty(Utility.GetSafeString(dr["Title"])))
                                {
                                    value = string.Format(
                                        "{0}, {1}\t({2})",
                                        Utility.GetSafeString(dr["LastName"]),
                                        Utility.GetSafeString(dr["FirstName"]),
                                        Utility.GetSafeString(dr["Title"]));
                                }
                                else
                                {
                                    value = string.Format(
                                        "{0}, {1}",
                                        Utility.GetSafeString(dr["LastName"]),
                                        Utility.GetSafeString(dr["FirstName"]));
                                }


                                GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["PhysicianID"]), DataValue = value };

                                retVal.Add(item);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve physician list.", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns genders as GenderID and Description pairs. No parameters are added, so nothing
        /// from the instance, neither Username nor CompanyID, reaches the procedure.
        /// </summary>
        public IList<GenericListItem> GetGenderList()
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetGenderList"))
                {
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string value = Utility.GetSafeString(dr["Description"]);
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["GenderID"]), DataValue = value };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve gender list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns marital statuses as MaritalStatusID and Description pairs. Like GetGenderList,
        /// it sends no parameters.
        /// </summary>
        public IList<GenericListItem> GetMaritalStatusList()
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetMaritalStatusList"))
                {
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string value = Utility.GetSafeString(dr["Description"]);
                            GenericListItem item = new GenericListItem { DataID = Utility.GetSafeInt(dr["MaritalStatusID"]), DataValue = value };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve marital status list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns the patients linked to the given user id, keyed by PatientID. Each label is
        /// "Last, First\t(UUID)".
        /// </summary>
        public IList<GenericListItem> GetPatientsByUser(int uid)
        {
            IList<GenericListItem> retVal = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientsByUserID"))
                {
                    // The caller's uid is the only parameter sent; Username and CompanyID are not
                    // used here.
                    cmd.AddInParameter("@UserID", SqlDbType.Int, uid);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            // Unlike the physician labels, the parenthesised part is always added.
                            // An empty PatientUUID therefore gives "Last, First\t()".
                            GenericListItem item = new GenericListItem
                            {
                                DataID = Utility.GetSafeInt(dr["PatientID"]),
                                DataValue = string.Format(
                                    "{0}, {1}\t({2})",
                                    Utility.GetSafeString(dr["LastName"]),
                                    Utility.GetSafeString(dr["FirstName"]),
                                    Utility.GetSafeString(dr["PatientUUID"]))
                            };

                            retVal.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve patients for uid: " + uid, e);
            }
            finally
            {
                // Runs whether or not the read failed. The error message above includes the uid
                // that was requested.
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns the company's masks as EncorePair values of EquipmentID and Description, using
        /// the shared GetAllEquipment procedure.
        /// </summary>
        public IList<EncorePair<int, string>> GetAllMasks(int companyId)
        {
            IList<EncorePair<int, string>> retVal = new List<EncorePair<int, string>>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllEquipment"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    // EquipmentTypeID selects the kind of equipment. The enum value is passed
                    // directly, without an int cast, and is declared TinyInt. GetAllHumidifiers
                    // and GetAllAccessories differ from this method only in this value and in the
                    // error text.
                    cmd.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Mask);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            int id = Utility.GetSafeInt(dr["EquipmentID"]);
                            string value = Utility.GetSafeString(dr["Description"]);
                            EncorePair<int, string> maskItem = new EncorePair<int, string>(id, value);

                            retVal.Add(maskItem);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // As in the other methods, the original exception is kept as the inner exception.
                throw new DataAccessException("Could not retrieve a list of masks.", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Works like GetAllMasks but sends EquipmentType.Humidifier as the equipment type.
        /// </summary>
        public IList<EncorePair<int, string>> GetAllHumidifiers(int companyID)
        {
            IList<EncorePair<int, string>> retVal = new List<EncorePair<int, string>>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllEquipment"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Humidifier);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            int id = Utility.GetSafeInt(dr["EquipmentID"]);
                            string value = Utility.GetSafeString(dr["Description"]);
                            EncorePair<int, string> humidifierItem = new EncorePair<int, string>(id, value);

                            retVal.Add(humidifierItem);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve the list of humidifiers.", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Works like GetAllMasks but sends EquipmentType.Accessory as the equipment type.
        /// </summary>
        public IList<EncorePair<int, string>> GetAllAccessories(int companyID)
        {
            IList<EncorePair<int, string>> retVal = new List<EncorePair<int, string>>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetAllEquipment"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmd.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Accessory);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            int id = Utility.GetSafeInt(dr["EquipmentID"]);
                            string value = Utility.GetSafeString(dr["Description"]);
                            EncorePair<int, string> accessoryItem = new EncorePair<int, string>(id, value);

                            retVal.Add(accessoryItem);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve the list of accessories.", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Returns the items of one list type for the inherited company as EncoreListItem values
        /// with id, sort order, active flag, display text and external id.
        /// </summary>
        public IList<EncoreListItem> GetListItems(ListTypes listType)
        {
            IList<EncoreListItem> retVal = new List<EncoreListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetListByType"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, (int) listType);
                    // @Deleted is sent as DBNull.Value here, while GetActiveListItems sends 0 for
                    // the same parameter. These are the only two call sites of GetListByType in
                    // this class.
                    cmd.AddInParameter("@Deleted", SqlDbType.Int, DBNull.Value);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string value = Utility.GetSafeString(dr["Description"]);
                            // Active is the inverse of the Deleted column: a row with Deleted true
                            // becomes an item with Active false.
                            EncoreListItem listItem = new EncoreListItem
                                                          {
                                                              DataID = Utility.GetSafeInt(dr["ID"]),
                                                              SortOrder = Utility.GetSafeInt(dr["SortOrder"]),
                                                              Active = !Utility.GetSafeBoolean(dr["Deleted"])
                                                          };

                            // For DeviceType lists the display text comes from the DeviceType enum
                            // member that matches the row's ID, via Utility.ConvertEnumToString.
                            // The Description column is still read into value but is not used for
                            // this type.
                            if (listType == ListTypes.DeviceType)
                            {
                                DeviceType deviceType = (DeviceType) Utility.GetSafeInt(dr["ID"]);
                                listItem.DataValue = Utility.ConvertEnumToString<DeviceType>(deviceType);
                            }
                            else
                            {
                                listItem.DataValue = value;
                            }

                            // ExternalID is read only for lists other than DeviceType. DeviceType
                            // items keep whatever ExternalId a new EncoreListItem starts with.
                            if (listType != ListTypes.DeviceType)
                            {
                                listItem.ExternalId = Utility.GetSafeString(dr["ExternalID"]);
                            }

                            retVal.Add(listItem);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        public IList<EncoreListItem> GetActiveListItems(ListTypes listType)
        {
            IList<EncoreListItem> retVal = new List<EncoreListItem>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetListByType"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, (int) listType);
                    // The only parameter difference from GetListItems is this 0 in place of
                    // DBNull.Value.
                    cmd.AddInParameter("@Deleted", SqlDbType.Int, 0);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            string value = Utility.GetSafeString(dr["Description"]);
                            EncoreListItem listItem = new EncoreListItem
                                                          {
                                                              DataID = Utility.GetSafeInt(dr["ID"]),
                                                              SortOrder = Utility.GetSafeInt(dr["SortOrder"]),
                                                              Active = !Utility.GetSafeBoolean(dr["Deleted"]),
                                                              DataValue = value,
                                                              ExternalId = Utility.GetSafeString(dr["ExternalId"])
                                                          };

                            retVal.Add(listItem);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not retrieve list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Writes one list item back through UpdateListItem, scoped to the inherited CompanyID and
        /// the given list type.
        /// </summary>
        public void SetListItem(EncoreListItem item, ListTypes listType)
        {
            // The null check runs before the try, so a null item is reported by ArgumentValidator
            // and is not wrapped in a DataAccessException.
            ArgumentValidator.CheckForNullReference(item, "item");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("UpdateListItem"))
                {
                    cmd.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // The item's DataID picks the row to update, so it must hold the id read from
                    // GetListItems or GetActiveListItems.
                    cmd.AddInParameter("@ListItemID", SqlDbType.Int, item.DataID);
                    cmd.AddInParameter("@ListTypeID", SqlDbType.Int, (int) listType);
                    // The bit is the inverse of Active: Active true sends 0 and Active false sends
                    // 1. This mirrors the read side, where Active = !Deleted, so an item read and
                    // then written back unchanged keeps its deleted state.
                    cmd.AddInParameter("@Deleted", SqlDbType.Bit, item.Active ? 0 : 1);
                    cmd.AddInParameter("@SortOrder", SqlDbType.Int, item.SortOrder);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, item.DataValue);
                    cmd.AddInParameter("@ExternalID", SqlDbType.NVarChar, item.ExternalId);

                    // No rows are read and nothing is returned, so the caller is not told whether
                    // any row matched the ListItemID.
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception e)
            {
                // encapsulate exception in DataAccessException
                throw new DataAccessException("Could not update list item", e);
            }
        }

        /// <summary>
        /// Returns the reminder groups for the given company. The result is loaded into a DataTable
        /// and its rows are iterated, instead of streaming through a data reader as the other
        /// methods do.
        /// </summary>
        public IList<ReminderGroup> GetReminderGroupsByCompany(int companyID)
        {
            IList<ReminderGroup> model = new List<ReminderGroup>();
            try
            {
                // This procedure name is schema-qualified with dbo, unlike the other procedure
                // names in the class.
                using (ISqlCommandWrapper dbCMD = DBEncore.CreateCommand("dbo.GetReminderGroupsByCompany"))
                {
                    // companyID is declared SmallInt here.
                    dbCMD.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID);
                    using (DataTable dt = DBEncore.GetDataTable(dbCMD))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The ApplyToNewPatients column is mapped to AutoCreate, and
                            // ReminderGroupName becomes Title.
                            ReminderGroup group = new ReminderGroup()
                                                      {
                                                          ID = Utility.GetSafeInt(dr["ReminderGroupID"]),
                                                          Title = Utility.GetSafeString(dr["ReminderGroupName"]),
                                                          AutoCreate =
                                                              Utility.GetSafeBoolean(dr["ApplyToNewPatients"]),
                                                      };
                            model.Add(group);
                        }
                    }
                }
               
            }
            catch (System.Exception ex)
            {
                // The message names the class, the method and the companyID that was requested,
                // and it keeps the original exception as the inner exception.
                throw new DataAccessException("ListDataAccess: Error in GetReminderGroupsByCompany. CompanyID : " + companyID, ex);
            }
            finally
            {
                // Releases the connection after the DataTable has been disposed, on both success
                // and failure.
                DBEncore.Disconnect();
            }
            return model;
        }
	}
}
