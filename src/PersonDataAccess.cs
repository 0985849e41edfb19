/*
 * Reads person records from SQL Server stored procedures and maps them into PersonData containers.
 * GetPersonData runs GetPersonById and passes the first returned row to PersonDataFromDataReader.
 * That method calls ContactInformationDataFromDataReader on the same row, so the person and the
 * contact details come from one result set. GetPersonIDByGuid returns its ID through an output
 * parameter instead of a result set. Every query goes through the DBEncore command wrapper
 * inherited from DALBase. Mapping and query errors are rethrown as DataAccessException, with the
 * person ID or GUID in the message.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// PersonDataAccess
    /// A SQL Server data access implementation of the IPersonDataAcces interface
    /// </summary>
    public class PersonDataAccess 
        : DALBase, IPersonDataAccess
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PersonDataAccess()
        { }

        /// <summary>
        /// Create static method used by logger 
        /// to create data access class for unit testing
        /// </summary>
        /// <returns></returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static IPersonDataAccess Create()
        {
            // Each call builds a new instance, and callers get it through the interface type.
            // Nothing is cached or shared between callers.
            return new PersonDataAccess();
        }

        /// <summary>
        /// Gets information about a person
        /// </summary>
        /// <param name="personId">Id of the person to lookup</param>
        /// <returns></returns>
        public PersonData GetPersonData(int personId)
        {
            // Stays null unless the procedure returns at least one row. Callers must handle a null
            // result for an ID that matches no person.
            PersonData personData = null;
            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetPersonById"))
                {
                    command.AddInParameter("@PersonID", SqlDbType.Int, personId);
                    using (DataTable dataTable = this.DBEncore.GetDataTable(command))
                    {
                        // Only the first row is mapped, and any further rows from GetPersonById
                        // are ignored.
                        if (dataTable.Rows.Count > 0)
                        {
                            DataRow dr = dataTable.Rows[0];
                            personData = PersonDataFromDataReader(dr);
                            // The row mapper never sets Id, so the value comes from the argument
                            // and not from the result set.
                            personData.Id = personId;
                        }
                    }
                }
            }
            catch (System.SystemException sysEx)
            {
                // Only SystemException-derived errors are wrapped here; any other exception type
                // propagates as it was thrown.
                throw new DataAccessException("Unable to retrieve information for person" + personId, sysEx);
            }
            return personData;
        }

        /// <summary>
        /// Updates information for a person
        /// </summary>
        /// <param name="personData">the person data container that will be updated</param>
        public bool UpdatePersonData(PersonData personData)
        {
            throw new NotImplementedException("PersonDataAccess.UpdatePersonData not implemented.");
        }

        /// <summary>
        /// Returns the person ID given the person GUID
        /// </summary>
        /// <param name="personGuid"></param>
        /// <returns></returns>
        public int GetPersonIDByGuid(Guid personGuid)
        {
            int personId = 0;
            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetPersonIDByGUID"))
                {
                    command.AddInParameter("@PersonGUID", SqlDbType.UniqueIdentifier, personGuid);
                    // The output parameter is declared with size 4, the size of an int. It holds a
                    // value only after ExecuteNonQuery has run the procedure.
                    command.AddOutParameter("@PersonID", SqlDbType.Int, 4);
                    this.DBEncore.ExecuteNonQuery(command);
                    // The raw output value is converted through Utility.GetSafeInt before it is
                    // returned.
                    personId = Utility.GetSafeInt(command.GetParameterValue("@PersonID"));
                }
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not retrieve person ID for person guid " + personGuid, sqlEx);
            }
            return personId;
        }

        /// <summary>
        /// Populates a person data container from a data reader
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private PersonData PersonDataFromDataReader(DataRow dr)
        {
            // Returns null when given a null row. GetPersonData calls this only after finding a
            // row, so it never passes null.
            PersonData personData = null;
            // Get a PersonData container
            if (dr != null)
            {
                try
                {
                    personData = new PersonData();

                    personData.CompanyId = Utility.GetSafeInt(dr["CompanyID"]);
                    // GenderID is compared against three GenderType members: Male, Female and
                    // NotAvailable. A value that matches none of them leaves Gender at whatever
                    // the PersonData constructor set, and no exception is raised.
                    int sex = Utility.GetSafeInt(dr["GenderID"]);
                    if (sex == ((int)Encore.DataContainers.GenderType.Male))
                    {
                        personData.Gender = Encore.DataContainers.GenderType.Male;
                    }
                    else if (sex == ((int)Encore.DataContainers.GenderType.Female))
                    {
                        personData.Gender = Encore.DataContainers.GenderType.Female;
                    }
                    else if (sex == ((int)Encore.DataContainers.GenderType.NotAvailable))
                    {
                        personData.Gender = Encore.DataContainers.GenderType.NotAvailable;
                    }
                    // MaritalStatusID follows the same pattern across six MaritalStatusType
                    // members. An unmatched number leaves MaritalStatus untouched instead of
                    // failing.
                    int status = Utility.GetSafeInt(dr["MaritalStatusID"]);
                    if (status == ((int)Encore.DataContainers.MaritalStatusType.Divorced))
                    {
                        personData.MaritalStatus = Encore.DataContainers.MaritalStatusType.Divorced;
                    }
                    else if (status == ((int)Encore.DataContainers.MaritalStatusType.Married))
                    {
                        personData.MaritalStatus = Encore.DataContainers.MaritalStatusType.Married;
                    }
                    else if (status == ((int)Encore.DataContainers.MaritalStatusType.NotAvailable))
                    {
                        personData.MaritalStatus = Encore.DataContainers.MaritalStatusType.NotAvailable;
                    }
                    else if (status == ((int)Encore.DataContainers.MaritalStatusType.Separated))
                    {
                        personData.MaritalStatus = Encore.DataContainers.MaritalStatusType.Separated;
                    }
                    else if (status == ((int)Encore.DataContainers.MaritalStatusType.Single))
                    {
                        personData.MaritalStatus = Encore.DataContainers.MaritalStatusType.Single;
                    }
                    else if (status == ((int)Encore.DataContainers.MaritalStatusType.Widow))
                    {
                        personData.MaritalStatus = Encore.DataContainers.MaritalStatusType.Widow;
                    }

                    personData.OfficeId = Utility.GetSafeInt(dr["OfficeID"]);
                    // Contact details are read from this same row. GetPersonById must therefore
                    // also return the address, phone, email and URL columns, or the DataRow
                    // indexer throws and the error is wrapped below.
                    personData.ContactInfo = ContactInformationDataFromDataReader(dr);

                    // Database fields
                    personData.GUID = Utility.GetSafeGuid(dr["PersonGUID"]);
                    personData.FirstName = Utility.GetSafeString(dr["FirstName"]);
                    personData.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                    personData.LastName = Utility.GetSafeString(dr["LastName"]);
                    personData.Title = Utility.GetSafeString(dr["Title"]);
                    personData.DateOfBirth = Utility.GetSafeDateTime(dr["BirthDate"]);
                    personData.DateCreated = Utility.GetSafeDateTime(dr["DateCreated"]);
                    personData.DateUpdated = Utility.GetSafeDateTime(dr["DateUpdated"]);
                    personData.Registered = Utility.GetSafeBoolean(dr["Registered"]);
                    personData.Deleted = Utility.GetSafeBoolean(dr["Deleted"]);
                }
                catch (SystemException sysEx)
                {
                    // A missing column or a failed conversion in this block ends up here as a
                    // DataAccessException, with the original error as its inner exception.
                    throw new DataAccessException("Unable to populate person data", sysEx);
                }
            }
            return personData;
        }

        /// <summary>
        /// Creates ContactInformationData from a data reader
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private ContactInformationData ContactInformationDataFromDataReader(DataRow dr)
        {
            ContactInformationData contactInfoData = null;
            // Like the person mapper, this returns null only for a null row.
            if (dr != null)
            {
                try
                {
                    contactInfoData = new ContactInformationData();
                    contactInfoData.Id = Utility.GetSafeInt(dr["ContactInformationID"]);
                    // CompanyID is read from the same column as the person's CompanyId, so the
                    // contact record and the person always carry the same company value.
                    contactInfoData.CompanyId = Utility.GetSafeInt(dr["CompanyID"]);
                    contactInfoData.Address1 = Utility.GetSafeString(dr["Address1"]);
                    contactInfoData.Address2 = Utility.GetSafeString(dr["Address2"]);
                    contactInfoData.City = Utility.GetSafeString(dr["City"]);
                    contactInfoData.State = Utility.GetSafeString(dr["State"]);
                    contactInfoData.PostalCode = Utility.GetSafeString(dr["PostalCode"]);
                    contactInfoData.Country = Utility.GetSafeString(dr["Country"]);
                    contactInfoData.HomePhone = Utility.GetSafeString(dr["HomePhone"]);
                    contactInfoData.WorkPhone = Utility.GetSafeString(dr["WorkPhone"]);
                    contactInfoData.AlternatePhone = Utility.GetSafeString(dr["AlternatePhone"]);
                    contactInfoData.Email = Utility.GetSafeString(dr["Email"]);
                    contactInfoData.URL = Utility.GetSafeString(dr["URL"]);
                }
                catch (SystemException sysEx)
                {
                    throw new DataAccessException("Unable to populate the contact information", sysEx);
                }
            }
            return contactInfoData;
        }
    }
}
