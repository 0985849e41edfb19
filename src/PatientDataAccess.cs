/*
 * Wraps SQL Server stored procedures for patient records: bi-level trial flags, activation,
 * contacts, notes, clinician assignment, the patient's clinician and sleep doctor, and
 * questionnaire lists. Every method builds a command through DBEncore, binds input parameters
 * (often the inherited Username and CompanyID), executes it, and then reads output parameters, one
 * row, or every row of a reader into data containers. Every method body rethrows any exception it
 * catches as a DataAccessException, with the original as the inner exception. The reader-based
 * list methods pass each row to a Populate helper and call DBEncore.Disconnect in a finally block.
 * The AddContact and AddPatientContact overloads all end up in the three-argument AddContact.
 */
using System;
using Encore.SqlServer.Contract;
using EncCommuLib = Encore.DataContainers.Communications;
using Encore.DataContainers;
using EncorePeople = Encore.DataContainers.People;
using System.Collections.Generic;
using System.Data;
using Encore.Logger;
using DI = Encore.DI;
using Util = Encore.Utilities.Utility;
using Encore.Utilities;
using Encore.DataContainers.Communications;
using Encore.Exception;
using Encore.DataContainers.People;
using Encore.DAL.Publisher;
using Encore.DataContainers.BusinessUnits;
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer
{
    public partial class PatientDataAccess : DALBase, IPatientDataAccess
    {
        /// <summary>
        /// The constructor sets EventPublisher to a new FrameworkEventPublisher and resolves
        /// OfficeDataAccess from the DI context by the name "OfficeDataAccess". The explicit cast
        /// throws InvalidCastException if the registered object does not implement
        /// IOfficeDataAccess, so a wrong registration fails at construction rather than on first
        /// use.
        /// </summary>
        public PatientDataAccess()
        {
            EventPublisher = new FrameworkEventPublisher();
            OfficeDataAccess = (IOfficeDataAccess)DI.DIContext.GetObject("OfficeDataAccess");
        }

        /// <summary>
        /// Gets the patient and company that own the specified interaction.
        /// </summary>
        /// <param name="interactionGuid">Identifier for the interaction</param>
        /// <param name="patientId"></param>
        /// <param name="companyId"></param>
        public void GetInteractionOwnerInformation(Guid interactionGuid, out int patientId, out int companyId)
        {
            // Both outputs start at zero, and the procedure's output parameters overwrite them
            // only after execution succeeds. On any failure the method throws instead of
            // returning, so a caller never sees these zeros from a failed call.
            patientId = 0;
            companyId = 0;

            try
            {
                // The procedure returns the two owner IDs through output parameters, not a result
                // set, which is why ExecuteNonQuery is used. The using block disposes the command
                // wrapper on both success and failure.
                using (ISqlCommandWrapper selectCommand = DBEncore.CreateCommand("GetInteractionOwnerInformation"))
                {
                    selectCommand.AddInParameter("@InteractionGuid", SqlDbType.UniqueIdentifier, interactionGuid);

                    // Output parameters must be declared before execution so the procedure has
                    // somewhere to write the patient and company IDs.
                    selectCommand.AddOutParameter("@PatientID", SqlDbType.Int);
                    selectCommand.AddOutParameter("@CompanyID", SqlDbType.Int);

                    DBEncore.ExecuteNonQuery(selectCommand);

                    // The output values are available only after ExecuteNonQuery has returned, so
                    // these reads must stay after the call. Util.GetSafeInt converts the raw
                    // parameter objects to int.
                    patientId = Util.GetSafeInt(selectCommand.GetParameterValue("@PatientID"));
                    companyId = Util.GetSafeInt(selectCommand.GetParameterValue("@CompanyID"));
                }
            }
            catch (System.Exception ex)
            {
                // Failures in command creation, execution or conversion are all wrapped in the
                // same message, with the original exception kept as the inner exception for
                // diagnosis.
                throw new DataAccessException("Error getting interaction owner information.", ex);
            }
        }

        /// <summary>
        /// Sets the value for the active bi-level trial value for the specified patient.
        /// </summary>
        /// <param name="patientID">The ID of the patient for which to set the value.</param>
        /// <param name="activeBiLevelTrial">The new value of ActiveBiLevelTrial</param>
        public void SetPatientsBiLevelTrialActiveStatus(int patientID, Boolean activeBiLevelTrial, int companyID)
        {
            // The flag is written together with the inherited Username and the caller's companyID.
            // No output is read, so success is signalled only by the absence of an exception.
            try
            {
                using (ISqlCommandWrapper selectCmd = DBEncore.CreateCommand("SetPatientBiLevelTrialActiveStatus"))
                {
                    selectCmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    selectCmd.AddInParameter("@ActiveBiLevelTrial", SqlDbType.Bit, activeBiLevelTrial);
                    selectCmd.AddInParameter("@UserName ", SqlDbType.VarChar, Username);
                    selectCmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    // The method is a pure write with no result set or output parameter, hence
                    // ExecuteNonQuery.
                    DBEncore.ExecuteNonQuery(selectCmd);
                }
            }
            catch (System.Exception ex)
            {
                // The message embeds the patient id, so a call with patientID 42 fails with "Error
                // setting active Bi-Level Trial status for patientID 42".
                throw new DataAccessException(string.Format("Error setting active Bi-Level Trial status for patientID {0}", patientID), ex);
            }
        }

        /// <summary>
        /// Gets the statuses of all fields related to the Patent's BiLevel trial.
        /// </summary>
        /// <param name="patientID">The patient to get the statuses for.</param>
        /// <param name="candidateForBiLevelTrial">Candidacy for the BiLevel trial.</param>
        /// <param name="bilevelTrialEndDate">Expiration date for the patnet's bilevel trial.</param>
        /// <param name="activeBiLevelTrial">Whether or not the patient's bilevelG trial is active.</param>
        public void GetPatientBiLevelTrialStatuses(int patientID, out Boolean candidateForBiLevelTrial, out DateTime bilevelTrialEndDate, out Boolean? activeBiLevelTrial)
        {
            ArgumentValidator.CheckForNullReference(patientID, "patientID");

            // The defaults are false, DateTime.MinValue and null. The active flag is a bool?, so
            // it can stay unset, while candidacy and end date use non-nullable types and always
            // carry a concrete value.
            candidateForBiLevelTrial = false;
            bilevelTrialEndDate = DateTime.MinValue;
            activeBiLevelTrial = null;

            try
            {
                // A single procedure returns all three trial fields as output parameters, so one
                // round trip fills every out argument.
                using (ISqlCommandWrapper selectCmd = DBEncore.CreateCommand("GetPatientBiLevelTrialStatuses"))
                {
                    selectCmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    selectCmd.AddOutParameter("@Candidate", SqlDbType.Bit);
                    // The read after execution uses this exact spelling, "@EXpirationDate". If one
                    // is renamed, the other must change with it.
                    selectCmd.AddOutParameter("@EXpirationDate", SqlDbType.DateTime);
                    selectCmd.AddOutParameter("@ActiveBiLevelTrial", SqlDbType.Bit);

                    DBEncore.ExecuteNonQuery(selectCmd);

                    // Candidacy and end date pass through the non-nullable converters. The active
                    // flag goes through GetSafeNullableBoolean, which yields a bool?, so the
                    // caller can tell a missing active status apart from an explicit false.
                    candidateForBiLevelTrial = Util.GetSafeBoolean(selectCmd.GetParameterValue("@Candidate"));
                    bilevelTrialEndDate = Util.GetSafeDateTime(selectCmd.GetParameterValue("@EXpirationDate"));
                    activeBiLevelTrial = Util.GetSafeNullableBoolean(selectCmd.GetParameterValue("@ActiveBiLevelTrial"));
                }
            }
            catch (System.Exception ex)
            {
                // The patient id is appended to the message, so patientID 7 produces "Error
                // getting bilevel trial statues for patientID: 7".
                throw new DataAccessException("Error getting bilevel trial statues for patientID: " + patientID, ex);
            }
        }

        /// <summary>
        /// Sets the bi-level trial candidate status for the specified patient.
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="candidate"></param>
        public void SetPatientsBilevelTrialCandidateStatus(int patientID, Boolean candidate, int companyID)
        {
            ArgumentValidator.CheckForNullReference(patientID, "patientID");
            ArgumentValidator.CheckForNullReference(candidate, "candidate");
            try
            {
                // This has the same shape as the active-status setter: patient id, bit flag,
                // Username and companyID go in, and nothing comes back. Any failure surfaces as
                // the exception below.
                using (ISqlCommandWrapper selectCmd = DBEncore.CreateCommand("SetPatientBiLevelTrialCandidateStatus"))
                {
                    selectCmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    selectCmd.AddInParameter("@Candidate", SqlDbType.Bit, candidate);
                    selectCmd.AddInParameter("@UserName ", SqlDbType.VarChar, Username);
                    selectCmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    DBEncore.ExecuteNonQuery(selectCmd);
                }
            }
            catch (System.Exception ex)
            {
                // The message ends with the patient id and a period, so patientID 7 gives
                // "...status for patient 7.".
                throw new DataAccessException("Could not set the bi-level trial canidate status for patient " + patientID + ".", ex);
            }
        }

        /// <summary>
        /// Gets a bool indicating if the patient is eligibile for the bi-level trial.
        /// </summary>
        /// <param name="patientID"></param>
        /// <returns></returns>
        public Boolean CandidateForBiLevelTrial(int patientID)
        {
            // The result comes only from the @Eligible output parameter. Every failure path
            // throws, so a false returned to the caller is the value the procedure reported.
            Boolean candidateForBilevelTrial = false;
            ArgumentValidator.CheckForNullReference(patientID, "patientID");
            try
            {
                using (ISqlCommandWrapper selectCmd = DBEncore.CreateCommand("GetEligibleForBiLevelTrialStatus"))
                {
                    selectCmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The eligibility bit is returned as an output parameter rather than a row, so
                    // ExecuteNonQuery is enough to get it.
                    selectCmd.AddOutParameter("@Eligible", SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(selectCmd);
                    candidateForBilevelTrial = Util.GetSafeBoolean(selectCmd.GetParameterValue("Eligible"));
                }

            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get if patient is eligible for bi-level trial for patinetID:" + patientID, ex);
            }

            // The method reaches this return only after a successful execution and conversion.
            return candidateForBilevelTrial;
        }

        /// <summary>
        /// Activates/Discharges a patient by id.
        /// </summary>
        /// <param name="patientID"></param>
        public void ActivatePatient(int patientID, Boolean activate)
        {
            // One procedure handles both directions: activate true sends an @Active bit of 1, and
            // false sends 0. The user name goes along with each change.
            ArgumentValidator.CheckForNullReference(patientID, "patientID");
            ArgumentValidator.CheckForNullReference(activate, "activate");
            try
            {
                using (ISqlCommandWrapper selectCmd = DBEncore.CreateCommand("ActivatePatient"))
                {
                    selectCmd.AddInParameter("@Username", SqlDbType.VarChar, this.Username);
                    selectCmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    selectCmd.AddInParameter("@Active", SqlDbType.Bit, activate);

                    DBEncore.ExecuteNonQuery(selectCmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not set the active flag for patient " + patientID, ex);
            }
        }

        /// <summary>
        /// Adds the contact.
        /// </summary>
        /// <param name="contact">The contact.</param>
        public bool AddContact(ContactData contact)
        {
            // This convenience overload uses the inherited Username and CompanyID of this
            // data-access instance.
            return AddContact(contact, Username, CompanyID);
        }

        /// <summary>
        /// Adds the contact with CompanyId
        /// </summary>
        /// <param name="contact">The contact to add.</param>
        /// <param name="userName">The user name.</param>
        /// <param name="companyId">The user companyid.</param>
        /// <returns>Returns true, if the contact was added successfully. Otherwise, returns false.</returns>
        public bool AddContact(ContactData contact, string userName, int companyId)
        {
            // A null contact is rejected before any database work. Reason, Type and the other
            // members are read inside the try, so a failure while reading them surfaces as a
            // DataAccessException.
            ArgumentValidator.CheckForNullReference(contact, "contact");

            // The flag is set to true only after execution and the GUID write-back. Every failure
            // throws, so in practice the method returns true or throws and never returns false.
            bool returnStatus = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertContact"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, userName);
                    cmd.AddInParameter("@CompanyID", System.Data.SqlDbType.Int, companyId);
                    // Only the IDs of the Reason and Type objects are sent; the procedure receives
                    // plain integers.
                    cmd.AddInParameter("@ContactReasonID", System.Data.SqlDbType.Int, contact.Reason.ID);
                    cmd.AddInParameter("@PatientContactTypeID", System.Data.SqlDbType.Int, contact.Type.ID);
                    cmd.AddInParameter("@Notes", System.Data.SqlDbType.VarChar, contact.Notes);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, contact.PatientID);

                    //All these feilds are optional
                    if (contact.CreatedByPersonID > 0)
                    {
                        cmd.AddInParameter("@CreatedBy", System.Data.SqlDbType.Int, contact.CreatedByPersonID);
                    }
                    else
                    {
                        cmd.AddInParameter("@CreatedBy", System.Data.SqlDbType.Int, DBNull.Value);
                    }

                    // Dates rejected by Utility.IsSqlDateTime are sent as NULL. SqlDbType.DateTime
                    // cannot hold values before 1753, so an unset DateTime.MinValue would
                    // otherwise fail at execution.
                    if (Utility.IsSqlDateTime(contact.LastUpdateTime))
                    {
                        cmd.AddInParameter("@LastUpdateTime", System.Data.SqlDbType.DateTime, contact.LastUpdateTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@LastUpdateTime", System.Data.SqlDbType.DateTime, DBNull.Value);
                    }

                    // Both @ContactDate and @InteractionTime are filled from
                    // contact.InteractionTime under the same check. They always carry the same
                    // value, or are both NULL.
                    if (Utility.IsSqlDateTime(contact.InteractionTime))
                    {
                        cmd.AddInParameter("@ContactDate", System.Data.SqlDbType.DateTime, contact.InteractionTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@ContactDate", System.Data.SqlDbType.DateTime, DBNull.Value);
                    }

                    if (Utility.IsSqlDateTime(contact.InteractionTime))                  
                    {
                        cmd.AddInParameter("@InteractionTime", System.Data.SqlDbType.DateTime, contact.InteractionTime);
                    }
                    else
                    {
                        cmd.AddInParameter("@InteractionTime", System.Data.SqlDbType.DateTime, DBNull.Value);
                    }

                    // this is the GUID that was saved in the interactionData
                    cmd.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                    DBEncore.ExecuteNonQuery(cmd);

                    // Assign this contact the new GUID
                    contact.InteractionGUID = Utility.GetSafeGuid(cmd.GetParameterValue("InteractionGUIDout"));

                    returnStatus = true;
                }
            }
            catch (System.Exception e)
            {
                // contact cannot be null here because the check ran before the try, so reading
                // PatientID for the message cannot throw.
                throw new DataAccessException("Could not add contact for patient " + contact.PatientID.ToString(), e);
            }
            return returnStatus;
        }

        /// <summary>
        /// Adds the note.
        /// </summary>
        /// <param name="note">The note.</param>
        public void AddNote(EncCommuLib.Note note)
        {
            // A null note is rejected before any command is created.
            ArgumentValidator.CheckForNullReference(note, "AddNote");

            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("InsertNote"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, note.PatientId);
                    cmd.AddInParameter("@NoteTypeID", System.Data.SqlDbType.Int, note.Type);
                    // The text is trimmed before sending. A null Text throws inside the try and
                    // reaches the caller as a DataAccessException.
                    cmd.AddInParameter("@NoteText", System.Data.SqlDbType.VarChar, note.Text.Trim());
                    
                    // Only clinician notes carry a recipient. A note typed Clinician must really
                    // be a ClinicianNote instance, or the cast throws and the failure is wrapped
                    // below.
                    if (note.Type == NoteType.Clinician)
                    {
                        EncCommuLib.ClinicianNote clinNote = (EncCommuLib.ClinicianNote)note;
                        

                        // The recipient's id is added only when the recipient's person is
                        // registered. Otherwise no recipient parameter is added at all.
                        if (clinNote.Recipient.AssociatedPerson.IsRegistered)
                        {
                            cmd.AddInParameter("toUserID", System.Data.SqlDbType.Int, clinNote.Recipient.AssociatedPerson.Id);
                        }
                    }

                    // The size of 4 matches the four-byte int; the procedure returns the new
                    // note's id here.
                    cmd.AddOutParameter("@NoteID", System.Data.SqlDbType.Int, 4);

                    DBEncore.ExecuteNonQuery(cmd);

                    // The id is written back onto the caller's note object, so after the call the
                    // same instance carries its database id.
                    note.Id = Utility.GetSafeInt(cmd.GetParameterValue("NoteID"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert note", e);
            }
        }

        /// <summary>
        /// to add a contact
        /// </summary>
        /// <param name="patientContact"></param>
        public void AddPatientContact(ContactData patientContact)
        {
            // These overloads discard AddContact's boolean. Because AddContact returns true or
            // throws, no information is lost, and the new InteractionGUID still reaches the caller
            // through the contact object.
            AddContact(patientContact, Username, CompanyID);
        }

        /// <summary>
        /// This overload uses the inherited Username with the given company id.
        /// </summary>
        public void AddPatientContact(ContactData patientContact, int companyId)
        {
            AddContact(patientContact, Username, companyId);
        }

        /// <summary>
        /// Every argument is passed through unchanged to the full AddContact.
        /// </summary>
        public void AddPatientContact(ContactData patientContact, string userName, int companyId)
        {
            AddContact(patientContact, userName, companyId);
        }

        /// <summary>
        /// Assigns the patient to user.
        /// </summary>
        public void AssignPatientToUser(int patientID, int userID, string userName)
        { 
             // This overload records the change under the given userName instead of the inherited
             // Username. Otherwise it sends the same procedure and parameters as the two-argument
             // overload.
             try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("AssignPatientToUser"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, userName);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    cmd.AddInParameter("@UserID", System.Data.SqlDbType.Int, userID);

                    // The assignment is a write only: nothing is read back, and success means no
                    // exception.
                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not assign patient to user" + patientID, e);
            }
        }

        /// <summary>
        /// This overload uses the inherited Username as the acting user. The procedure and
        /// parameters are otherwise the same as the three-argument overload.
        /// </summary>
        public void AssignPatientToUser(int patientID, int userID)
        {
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("AssignPatientToUser"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    cmd.AddInParameter("@UserID", System.Data.SqlDbType.Int, userID);

                    DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not assign patient to user" + patientID, e);
            }
        }

        /// <summary>
        /// Gets the clinician by patient ID.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <returns></returns>
        public ClinicalUser GetClinicianByPatientID(int patientID)
        {
            // The method returns null when the procedure yields no rows, so callers must handle a
            // missing clinician. If several rows come back, only the first is used.
            ClinicalUser returns = null;
            try
            {
                using (ISqlCommandWrapper selectCommand = DBEncore.CreateCommand("GetClinicianByPatientID"))
                {
                    selectCommand.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    // The DataTable is disposed at the end of this block. All needed values are
                    // copied into the Person before leaving it, so nothing refers to the table
                    // afterwards.
                    using (DataTable results = DBEncore.GetDataTable(selectCommand))
                    {
                        if (results.Rows.Count > 0)
                        {
                            DataRow record = results.Rows[0];

                            // The Person is built from the name columns; registration status and
                            // the ClinicianID column are set after construction, and then the
                            // person is wrapped in a ClinicalUser.
                            Person p = new Person(
                                Util.GetSafeString(record["FirstName"]),
                                Util.GetSafeString(record["LastName"]));

                            p.SetRegistrationStatus(Util.GetSafeBoolean(record["Registered"]));
                            p.Id = (Util.GetSafeInt(record["ClinicianID"]));

                            returns = new ClinicalUser(p);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve clinician for patient " + patientID, e);
            }

            return returns;
        }

        /// <summary>
        /// Gets the sleep doctor by patient id.
        /// </summary>
        /// <param name="patientId">The patient id.</param>
        /// <returns></returns>
        public Physician GetSleepDoctorByPatientId(int patientId)
        {
            // The method returns null when there is no row, and only the first row is mapped.
            // Unlike the clinician lookup, it also sends the inherited Username to the procedure.
            Physician returns = null;
            try
            {
                using (ISqlCommandWrapper selectCommand = DBEncore.CreateCommand("GetSleepDocByPatient"))
                {
                    selectCommand.AddInParameter("@Username", SqlDbType.VarChar, Username);
                    selectCommand.AddInParameter("@PatientId", SqlDbType.Int, patientId);

                    using (DataTable results = DBEncore.GetDataTable(selectCommand))
                    {
                        if (results.Rows.Count > 0)
                        {
                            DataRow record = results.Rows[0];

                            // The Physician wraps a new empty Person that is then filled field by
                            // field from the first row. The address, group practice and contact
                            // method members are used directly without checks.
                            returns = new Physician(new Person());
                            returns.AssociatedPerson.SetRegistrationStatus(Util.GetSafeBoolean(record["Registered"]));
                            returns.AssociatedPerson.FirstName = Util.GetSafeString(record["FirstName"]);
                            returns.AssociatedPerson.LastName = Util.GetSafeString(record["LastName"]);
                            returns.AssociatedPerson.Title = Util.GetSafeString(record["Title"]);
                            returns.AssociatedPerson.Id = (Util.GetSafeInt(record["SleepDrID"]));
                            returns.AssociatedPerson.Address.Street1 = Util.GetSafeString(record["Address1"]);
                            returns.AssociatedPerson.Address.Street2 = Util.GetSafeString(record["Address2"]);
                            returns.AssociatedPerson.Address.City = Util.GetSafeString(record["City"]);
                            returns.AssociatedPerson.Address.State = Util.GetSafeString(record["State"]);
                            returns.AssociatedPerson.Address.PostalCode = Util.GetSafeString(record["PostalCode"]);
                            returns.GroupPractice.Name = Util.GetSafeString(record["GroupPractice"]);
                            // Three contact methods are appended in a fixed order (phone, fax,
                            // email), and each is added whatever the column holds, so the list
                            // always gains exactly three entries per call.
                            returns.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Phone, Util.GetSafeString(record["WorkPhone"])));
                            returns.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Fax, Util.GetSafeString(record["Fax"])));
                            returns.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Email, Util.GetSafeString(record["Email"])));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Mapping errors, such as a missing column in the row, are wrapped with the
                // patient id in the message.
                throw new DataAccessException("Could not retrieve sleep doctor for patient " + patientId, e);
            }

            return returns;
        }

        /// <summary>
        /// Gets the patient contacts from database.
        /// </summary>
        /// <param name="patientID">The patient id.</param>
        /// <returns></returns>
        public IList<ContactData> GetContactsByPatient(int patientID)
        {
            // The method always returns a list and never null; with no rows the list is empty.
            // Rows are read forward-only, and PopulatePatientContact fills each new ContactData
            // from the reader's current row.
            IList<ContactData> returnList = new List<ContactData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactsByPatient"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    // The reader is closed by this using before the finally block runs, so
                    // Disconnect happens after the reader is released.
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ContactData data = new ContactData();

                            PopulatePatientContact(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve contact list for patient " + patientID, dataAccessException);
            }
            finally
            {
                // Disconnect runs on both success and failure, including after the catch has
                // thrown its DataAccessException.
                DBEncore.Disconnect();
            }
            return returnList;
        }
        public IList<ContactData> GetContactsByPatient(int patientID, int interactionID)
        {
            IList<ContactData> returnList = new List<ContactData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetContactsByPatient"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InteractionID", System.Data.SqlDbType.Int, interactionID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ContactData data = new ContactData();

                            PopulatePatientContact(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve contact list for patient " + patientID, dataAccessException);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the f os questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <returns></returns>
        public IList<FOSQData> GetFOSQuestionnaires(int patientID)
        {
            // The FOSQ list is built the same way as the contact list, using PopulateFOSQ per row.
            // It returns an empty list when the procedure yields no rows.
            IList<FOSQData> returnList = new List<FOSQData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFOSQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            FOSQData data = new FOSQData();

                            PopulateFOSQ(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve questionnaire for patient " + patientID, dataAccessException);
            }
            finally
            {
                // This finally block releases the connection even when reading or mapping a row
                // has thrown.
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the Short FOSQ questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <returns></returns>
        public IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID)
        {
            // The same reader loop runs against the short FOSQ procedure, with PopulateShortFOSQ
            // mapping each row.
            IList<ShortFOSQData> returnList = new List<ShortFOSQData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetShortFOSQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ShortFOSQData data = new ShortFOSQData();

                            PopulateShortFOSQ(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                // The error message names the patient, while the interaction-based overload names
                // the interaction instead.
                throw new DataAccessException("Could not retrieve shortfosq questionnaire for patient " + patientID, dataAccessException);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the ESS questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <returns></returns>
        public IList<ESSData> GetESSQuestionnaires(int patientID)
        {
            // The ESS list follows the same pattern, with PopulateESS filling one ESSData per row
            // in the order the reader returns them.
            IList<ESSData> returnList = new List<ESSData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetESSQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ESSData data = new ESSData();
                            PopulateESS(reader, data);
                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve questionnaire for patient " + patientID, dataAccessException);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the follow up questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <returns></returns>
        public IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID)
        {
            // Follow-up forms follow the same pattern, with PopulateFollowUp mapping each row into
            // a new FollowUpFormData.
            IList<FollowUpFormData> returnList = new List<FollowUpFormData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFollowUpQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            FollowUpFormData data = new FollowUpFormData();
                            PopulateFollowUp(reader, data);
                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve fuf questionnaire for patient " + patientID, dataAccessException);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the f os questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <param name="interactionID">The interaction ID.</param>
        /// <returns></returns>
        public IList<FOSQData> GetFOSQuestionnaires(int patientID, int interactionID)
        {
            // This overload adds @InteractionID to the FOSQ procedure call. The row mapping is
            // unchanged, but the error message reports the interaction id rather than the patient
            // id.
            IList<FOSQData> returnList = new List<FOSQData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFOSQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InteractionID", System.Data.SqlDbType.Int, interactionID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            FOSQData data = new FOSQData();

                            PopulateFOSQ(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve questionnaire for interaction " + interactionID, dataAccessException);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the Short FOSQ questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <param name="interactionID">The interaction ID.</param>
        /// <returns></returns>
        public IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID, int interactionID)
        {
            // The short FOSQ procedure is called with an extra @InteractionID, and rows are mapped
            // the same way as in the patient-only overload.
            IList<ShortFOSQData> returnList = new List<ShortFOSQData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetShortFOSQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InteractionID", System.Data.SqlDbType.Int, interactionID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ShortFOSQData data = new ShortFOSQData();

                            PopulateShortFOSQ(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                // With interactionID 12, the message reads "Could not retrieve shortfosq
                // questionnaire for interaction 12".
                throw new DataAccessException("Could not retrieve shortfosq questionnaire for interaction " + interactionID, dataAccessException);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return returnList;
        }

        /// <summary>
        /// Gets the ESS questionnaires.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <param name="interactionID">The interaction ID.</param>
        /// <returns></returns>
        public IList<ESSData> GetESSQuestionnaires(int patientID, int interactionID)
        {
            // The ESS procedure is called with an extra @InteractionID; an empty list comes back
            // when nothing matches.
            IList<ESSData> returnList = new List<ESSData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetESSQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", System.Data.SqlDbType.VarChar, Username);
                    cmd.AddInParameter("@PatientID", System.Data.SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InteractionID", System.Data.SqlDbType.Int, interactionID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmd))
                    {
                        while (reader.Read())
                        {
                            ESSData data = new ESSData();

                            PopulateESS(reader, data);

                            returnList.Add(data);
                        }
                    }
                }
            }
            catch (System.Exception dataAccessException)
            {
                throw new DataAccessException("Could not retrieve questionnaire for interaction " + interactionID, dataAccessException);
            }
            finally
            {
                // The connection is released here on every exit path, matching the other
                // reader-based methods.
                DBEncore.Disconnect();
            }
            return returnList;
        }
    }
}
