/*
 * Runs patient-related stored procedures through DBEncore: transfers and unassignments, the full
 * patient update, serial-number, access-level and list lookups, and saving or reading custom
 * questionnaire answers. Each public method builds a command, adds named parameters (often the
 * instance's Username or CompanyID), executes it, and reads output parameters, a data reader or a
 * data table. Failures are wrapped in DataAccessException with the original as inner exception.
 * SaveQuestionnaireResponses is the exception: it logs and returns ProcessingError instead.
 * UpdatePatient reads the patient's current office before writing so it can pass that office to
 * the change event afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Encore.DAL.Interface;
using Encore.DAL.SQLServer.Entity;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DI;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Logger;
using Encore.Utilities;
using System.Collections;

namespace Encore.DAL.SQLServer
{
    public partial class PatientDataAccess : DALBase, IPatientDataAccess
    {
        /// <summary>
        /// Transfer a patient from one user to another
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="fromUID"></param>
        /// <param name="toUID"></param>
        public void TransferPatient(int patientID, int fromUID, int toUID)
        {
            // Any failure here is rethrown as one exception type, so callers only need to catch
            // DataAccessException and can still reach the database error through InnerException.
            try
            {
                // The using block disposes the command whether the call succeeds or throws.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("TransferPatient"))
                {
                    // @Username is the acting user taken from this instance, not either of the two
                    // user IDs being transferred between.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@FromUserID", SqlDbType.Int, fromUID);
                    command.AddInParameter("@ToUserID", SqlDbType.Int, toUID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                // The message names only the patient, not the two users, so the inner exception is
                // where the cause shows up.
                throw new Encore.Exception.DataAccessException("Could not transfer patient " + patientID.ToString(), ex);
            }
        }
        /// <summary>
        /// Unassign all users(DME's) from a patient
        /// </summary>
        /// <param name="patientID"></param>
        public void UnassignAllUsersFromPatient(int patientID)
        {
            try
            {
                // No user ID is passed, so which assignments are removed is decided entirely
                // inside the procedure from the patient ID.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UnassignAllUsersFromPatient"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not unassign all users from patient" + patientID.ToString(), ex);
            }
        }
        /// <summary>
        /// Unassign a patient from a single user (DME)
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="userID"></param>
        public void UnassignPatientFromUser(int patientID, int userID)
        {
            try
            {
                // Unlike UnassignAllUsersFromPatient, this targets one user, so both IDs go to the
                // procedure.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UnassignPatientFromUser"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@UserID", SqlDbType.Int, userID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not unassign patient from user" + patientID.ToString(), ex);
            }
        }
        /// <summary>
        /// Update a patient in the data store.
        /// With the patient, we can access all patient refereces like StatusHistory, CPAPSettings, etc.
        /// </summary>
        /// <param name="patient"></param>
        public void UpdatePatient(Patient patient)
        {
            // A null patient fails here, before any database work or office lookup, with an
            // argument error rather than a DataAccessException.
            ArgumentValidator.CheckForNullReference<Patient>(patient, "patient");
            try
            {
                // The office is read before the update so the change event receives the office the
                // patient had beforehand; read after the update it would return the newly saved
                // office. The lookup sits inside the try, so its failure is also wrapped.
                int oldOfficeId = -1;
                // retreive the patient associational office for sending changed event
                oldOfficeId = this.OfficeDataAccess.GetOfficeIdByPersonId(patient.AssociatedPerson.Id);

                // Every field is sent in one call, so the procedure overwrites the whole patient
                // record from this object rather than patching selected fields.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdatePatient"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patient.AssociatedPerson.Id);
                    command.AddInParameter("@Title", SqlDbType.NVarChar, patient.AssociatedPerson.Title);
                    command.AddInParameter("@Suffix", SqlDbType.NVarChar, patient.AssociatedPerson.Suffix);
                    command.AddInParameter("@FirstName", SqlDbType.NVarChar, patient.AssociatedPerson.FirstName);
                    command.AddInParameter("@MiddleName", SqlDbType.NVarChar, patient.AssociatedPerson.MiddleName);
                    command.AddInParameter("@LastName", SqlDbType.NVarChar, patient.AssociatedPerson.LastName);
                    command.AddInParameter("@Address1", SqlDbType.NVarChar, patient.AssociatedPerson.Address.Street1);
                    command.AddInParameter("@Address2", SqlDbType.NVarChar, patient.AssociatedPerson.Address.Street2);
                    command.AddInParameter("@City", SqlDbType.NVarChar, patient.AssociatedPerson.Address.City);
                    command.AddInParameter("@State", SqlDbType.NVarChar, patient.AssociatedPerson.Address.State);
                    command.AddInParameter("@PostalCode", SqlDbType.NVarChar, patient.AssociatedPerson.Address.PostalCode);
                    command.AddInParameter("@Country", SqlDbType.NVarChar, patient.AssociatedPerson.Address.Country);
                    // Each contact type is looked up separately in ContactMethods and sent as its
                    // own column value.
                    command.AddInParameter("@Email", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
                    command.AddInParameter("@HomePhone", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.HomePhone));
                    command.AddInParameter("@WorkPhone", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.WorkPhone));
                    command.AddInParameter("@AlternatePhone", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Alternate));
                    command.AddInParameter("@Fax", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Fax));
                    command.AddInParameter("@BestTimeToContact", SqlDbType.NVarChar, patient.BestTimeToContact);
                    command.AddInParameter("@PatientUUID", SqlDbType.NVarChar, patient.CompanyPatientId);
                    command.AddInParameter("@OfficeID", SqlDbType.Int, patient.DmeOffice.Id);
                    // Enums are sent as their integer values, so renumbering
                    // PreferredContactMethod, Gender or MaritalStatus would change what is stored
                    // and how old rows are read.
                    command.AddInParameter("@PatientPreferredContactMethodID", SqlDbType.Int, (int)patient.PreferredContactMethod);
                    // A null SetupDate is sent explicitly as DBNull so the column is cleared
                    // rather than left to a parameter default.
                    if (patient.SetupDate == null)
                    {
                        command.AddInParameter("@SetupDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    else
                    {
                        command.AddInParameter("@SetupDate", SqlDbType.DateTime, patient.SetupDate);
                    }
                    // BirthDate follows the same null-to-DBNull rule as SetupDate.
                    if (patient.BirthDate == null)
                    {
                        command.AddInParameter("@BirthDate", SqlDbType.DateTime, DBNull.Value);
                    }
                    else
                    {
                        command.AddInParameter("@BirthDate", SqlDbType.DateTime, patient.BirthDate);
                    }
                    // Gender and MaritalStatus are declared SmallInt but passed as int; their enum
                    // values must therefore fit the SmallInt range.
                    command.AddInParameter("@Gender", SqlDbType.SmallInt, (int)patient.Gender);
                    command.AddInParameter("@MaritalStatus", SqlDbType.SmallInt, (int)patient.MaritalStatus);
                    command.AddInParameter("@Comments", SqlDbType.NVarChar, patient.Comments);
                    // An ID of zero or less means no linked doctor, and the parameter is left off
                    // entirely, so the stored procedure's own default for @PcpID applies instead
                    // of a value from this object.
                    if (patient.Pcp.AssociatedPerson.Id > 0)
                    {
                        command.AddInParameter("@PcpID", SqlDbType.Int, patient.Pcp.AssociatedPerson.Id);
                    }
                    // Same omit-when-not-positive rule as the PCP, here for the sleep doctor.
                    if (patient.SleepDoc.AssociatedPerson.Id > 0)
                    {
                        command.AddInParameter("@SleepDoctorID", SqlDbType.Int, patient.SleepDoc.AssociatedPerson.Id);
                    }
                    // Same rule for the sleep lab; a SleepLab.Id of 0 leaves @SleepLabID out of
                    // the call.
                    if (patient.SleepLab.Id > 0)
                    {
                        command.AddInParameter("@SleepLabID", SqlDbType.Int, patient.SleepLab.Id);
                    }
                    // Only the first policy's provider uses the omit rule; the rest of the first
                    // policy's fields are always sent.
                    if (patient.FirstPolicy.InsurancePlan.ProviderId > 0)
                    {
                        command.AddInParameter("@InsuranceProviderID1", SqlDbType.Int, patient.FirstPolicy.InsurancePlan.ProviderId);
                    }
                    command.AddInParameter("@InsuranceNum", SqlDbType.NVarChar, patient.FirstPolicy.PolicyId);
                    command.AddInParameter("@GroupNumber", SqlDbType.NVarChar, patient.FirstPolicy.GroupId);
                    command.AddInParameter("@PolicyHolderName", SqlDbType.NVarChar, patient.FirstPolicy.HolderName);
                    command.AddInParameter("@RelationshipToPolicyHolder", SqlDbType.NVarChar, patient.FirstPolicy.RelationshipToHolder);
                    // The second policy's provider ID is sent as-is, including 0, unlike the first
                    // policy's provider above.
                    command.AddInParameter("@InsuranceProviderID2", SqlDbType.Int, patient.SecondPolicy.InsurancePlan.ProviderId);
                    command.AddInParameter("@InsuranceNum2", SqlDbType.NVarChar, patient.SecondPolicy.PolicyId);
                    command.AddInParameter("@GroupNumber2", SqlDbType.NVarChar, patient.SecondPolicy.GroupId);
                    command.AddInParameter("@PolicyHolderName2", SqlDbType.NVarChar, patient.SecondPolicy.HolderName);
                    command.AddInParameter("@RelationshipToPolicyHolder2", SqlDbType.NVarChar, patient.SecondPolicy.RelationshipToHolder);
                    // The clinician ID is always sent, with no positive-ID check like the doctor
                    // and lab fields have.
                    command.AddInParameter("@ClinicianID", SqlDbType.Int, patient.PrimaryClinician.AssociatedPerson.Id);
                    command.AddInParameter("@GovernmentID", SqlDbType.NVarChar, patient.PatientGovIssuedId);
                    command.AddInParameter("@FirstNamePronunciation", SqlDbType.NVarChar, patient.AssociatedPerson.FirstNamePronunciation);
                    command.AddInParameter("@LastNamePronunciation", SqlDbType.NVarChar, patient.AssociatedPerson.LastNamePronunciation);
                    command.AddInParameter("@NoAutomatedCalls", SqlDbType.Bit, patient.NoAutomatedCalls);
                    command.AddInParameter("@StartOfDayHour", SqlDbType.Int, patient.StartOfDayHour);
                    
                    // A null LsValue becomes DBNull; any set value is sent as SmallInt.
                    if (patient.LsValue != null)
                    {
                        command.AddInParameter("@LowSaturationThreshold", SqlDbType.SmallInt, patient.LsValue);
                    }
                    else
                    {
                        command.AddInParameter("@LowSaturationThreshold", SqlDbType.SmallInt, DBNull.Value);   
                    }
                    
                    // A zero-length Photo array is stored as NULL, not as empty binary, so readers
                    // see no photo in both cases.
                    if (patient.Photo.Length > 0)
                    {
                        command.AddInParameter("@Photo", SqlDbType.Binary, patient.Photo);
                    }
                    else
                    {
                        command.AddInParameter("@Photo", SqlDbType.Binary, DBNull.Value);
                    }
                    // User-defined field values are appended as extra parameters by the shared
                    // EntityDataAccess helper before execution.
                    EntityDataAccess.AddUDFParamToCommand(command, patient.UserDefinedFields);
                    // The changed event is published only after this call returns, so a failed
                    // update raises no event; an exception from the event handler is also caught
                    // below and wrapped.
                    DBEncore.ExecuteNonQuery(command);
                }
                // Publish the event - patient changed event
                OnPatientChanged(patient, oldOfficeId);
            }
            catch (System.Exception ex)
            {
                // The message uses the person ID, the same value sent as @PatientID.
                throw new Encore.Exception.DataAccessException("Could not update patient " + patient.AssociatedPerson.Id.ToString(), ex);
            }
        }
        /// <summary>
        /// Retrieve the device serial number associated with the last therapy data uploaded from a patient.
        /// It only uploads therapy data.
        /// Will not go to compliance data if it can't find PTD or PSTD.
        /// Searches PTD first, then PSTD so as to parallel the current behavior.
        /// </summary>
        /// <param name="patientID"></param>
        public string GetLastDeviceSNByPatient(int patientID)
        {
            // Stays empty if the call throws before assignment; a thrown exception replaces any
            // return value anyway.
            string result = string.Empty;
            try
            {
                // This reads the device from the last uploaded therapy data;
                // GetLastTherapyDownloadDeviceSerialNumber below uses a separate procedure for the
                // last download.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetSerialNumberByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The output parameter is sized for 25 characters, so the serial number comes
                    // back at most that long.
                    command.AddOutParameter("@SerialNumber", SqlDbType.NVarChar, 25);
                    DBEncore.ExecuteNonQuery(command);

                    // The output value is read after ExecuteNonQuery, once the procedure has
                    // filled it.
                    result = Utility.GetSafeString(command.GetParameterValue("SerialNumber"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve device serial number for patient " + patientID.ToString(), ex);
            }

            return result;
        }
        /// <summary>
        /// This could be different based on the logged in user role - sleeplab, dme, clinician, patient
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public List<GenericListItem> GetPatientList(string username)
        {
            // Created before the query, so a user with no visible patients gets an empty list, not
            // null.
            List<GenericListItem> patientsList = new List<GenericListItem>();

            try
            {

                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientsByCompany"))
                {
                    // The username comes from the caller, not this.Username, so the list reflects
                    // whichever user is named.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    using (IDataReader dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr["PatientID"]);
                            // Builds "Last, First"; for LastName "X" and FirstName "Y" the item
                            // text is "X, Y", with DataID holding the patient ID.
                            item.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dr["LastName"]), Utility.GetSafeString(dr["FirstName"]));
                            patientsList.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve patient list for user " + username, ex);
            }
            finally
            {
                // Disconnect runs in finally, after success and after the wrapped exception is
                // thrown alike.
                DBEncore.Disconnect();
            }


            return patientsList;
        }
        /// <summary>
        /// Get the users access level for the given patient
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public AccessLevelTypes GetUserAccessLevelByPatientID(string username, int patientId)
        {
            AccessLevelTypes result = AccessLevelTypes.None;
            try
            {
                // A null or empty username falls back to the instance's Username, so callers can
                // ask about the current user by passing nothing.
                if (string.IsNullOrEmpty(username))
                {
                    username = this.Username;
                }

                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetUserAccessLevelByPatientID"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    // The access level comes back through an output parameter, which is read only
                    // after execution.
                    command.AddOutParameter("AccessLevelID", SqlDbType.NVarChar, 4);
                    DBEncore.ExecuteNonQuery(command);
                    // An enum cast accepts any integer, so a value with no AccessLevelTypes member
                    // comes through unchanged; None is only the value before the call.
                    result = (AccessLevelTypes)Utility.GetSafeInt(command.GetParameterValue("AccessLevelID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve user access lvl for patient "+patientId.ToString() , ex);
            }

            return result;
        }
        /// <summary>
        /// For a given GUID, returns the primary-key ID of the Interraction
        /// </summary>
        /// <param name="interactionGuid">GUID output</param>
        /// <returns>Primary-key ID of the Interraction</returns>
        public int GetInteractionIdByGuid(Guid interactionGuid)
        {
            // Zero is only the starting value; it is replaced by whatever the output parameter
            // holds after execution.
            int result = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetInteractionIDByGUID"))
                {
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, interactionGuid);
                    // The interaction ID is returned through an output parameter, not a result
                    // set.
                    command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    result = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve interaction Id for GUID " + interactionGuid, ex);
            }

            return result;
        }

        public int GetPatientEDIStatus(Guid patientGUID)
        {
            int result = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientEDIStatus"))
                {
                    command.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patientGUID);
                    // The instance's CompanyID scopes the lookup, so the same patient GUID can
                    // give different results for different companies.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                    command.AddOutParameter("@EDIJobStatus", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    // The status is returned as a raw integer; no enum mapping is applied here.
                    result = Utility.GetSafeInt(command.GetParameterValue("@EDIJobStatus"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve patient edi job status for patientguid: " + patientGUID, ex);
            }

            return result;
        }

        /// <summary>
        /// This could be different based on the logged in user role - sleeplab, dme, clinician, patient
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public List<GenericListItem> GetPatientSearchList(string username)
        {
            List<GenericListItem> patientsList = new List<GenericListItem>();

            try
            {
                // Runs the same procedure and row mapping as GetPatientList. The command is not in
                // a using block; it is disposed explicitly below, and this method makes no
                // Disconnect call.
                ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientsByCompany");
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    using (IDataReader dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr["PatientID"]);
                            // Same "Last, First" text as GetPatientList, so both lists display
                            // patients identically.
                            item.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dr["LastName"]), Utility.GetSafeString(dr["FirstName"]));
                            patientsList.Add(item);
                        }
                    }
                }
                // Disposal happens only after the reader block has closed.
                command.Dispose();
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve patient list for user " + username, ex);
            }

            return patientsList;
        }
        /// <summary>
        /// Retrieve the device serial number associated with the most recent therapy data downloaded from a patient.
        /// It only downloaded therapy data.
        /// Will not go to compliance data if it can't find PTD or PSTD.
        /// </summary>
        /// <param name="patientId"></param>
        public string GetLastTherapyDownloadDeviceSerialNumber(int patientId)
        {
            string result = string.Empty;
            try
            {
                // Targets the last download rather than the last upload, so this can return a
                // different device than GetLastDeviceSNByPatient for the same patient.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetSerialNumberFromLastDownloadByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    command.AddOutParameter("@SerialNumber", SqlDbType.NVarChar, 25);
                    DBEncore.ExecuteNonQuery(command);

                    result = Utility.GetSafeString(command.GetParameterValue("SerialNumber"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve device serial number from last download for patient " + patientId.ToString(), ex);
            }

            return result;
        }
        /// <summary>
        /// Saves a record in the PatientBiLevelTrialHistory table indicating that the patient 
        /// mentioned is making an attempt at a bi-level trial
        /// </summary>
        /// <param name="patientID"></param>
        /// <param name="patientCompanyID"></param>
        public void MakePatientBiLevelTrialActive(int patientID, int patientCompanyID)
        {
            try
            {
                // The company ID is passed by the caller rather than taken from this instance.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("MakePatientsBiLevelTrialActive"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, patientCompanyID);
                    command.AddInParameter("@UserName ", SqlDbType.NVarChar, this.Username);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                // The message names the patient ID only; the company ID appears only in the inner
                // exception, if at all.
                throw new Encore.Exception.DataAccessException(string.Format("Could not make the patient ID {0} bi-level trial active.", patientID), ex);
            }
        }

        #region Questionnaire Interaction

        /// <summary>
        /// Retrieve the questionnaire responses for the given interaction
        /// </summary>
        /// <param name="interactionID"></param>
        public void GetQuestionnaireResponsesByInteraction(int interactionID, out List<CustomQuestion> questions, out CustomQuestionnaireInteractionData questionnaireInteractionInfo)
        {
            // Out parameters must be assigned before the method returns. Setting them first means
            // an interaction with no rows returns an empty list and an info object with default
            // values.
            questions = new List<CustomQuestion>();
            questionnaireInteractionInfo = new CustomQuestionnaireInteractionData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetCustomQuestionnaireResponsesByInteractionID"))
                {
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (var dt = DBEncore.GetDataTable(command))
                    {
                        // Title, version, time and creator are read from the first row only; later
                        // rows supply just the question columns.
                        if (dt.Rows != null && dt.Rows.Count > 0)
                        {
                            questionnaireInteractionInfo.QuestionnaireTitle = Utility.GetSafeString(dt.Rows[0]["TemplateName"]);
                            questionnaireInteractionInfo.QuestionnaireVersion = Utility.GetSafeInt(dt.Rows[0]["TemplateVersion"]);
                            questionnaireInteractionInfo.InteractionTime = Utility.GetSafeDateTime(dt.Rows[0]["InteractionTime"]);
                            questionnaireInteractionInfo.InteractionCreatedByTitle = Utility.GetSafeString(dt.Rows[0]["CreatedByTitle"]);
                            questionnaireInteractionInfo.InteractionCreatedByFirstName = Utility.GetSafeString(dt.Rows[0]["CreatedByFirstName"]);
                            questionnaireInteractionInfo.InteractionCreatedByLastName = Utility.GetSafeString(dt.Rows[0]["CreatedByLastName"]);
                        }

                        // Each row becomes one question, in the row order the procedure returns;
                        // Number takes QuestionOrderID, not the row position.
                        foreach (DataRow dr in dt.Rows)
                        {
                            CustomQuestion question = new CustomQuestion();                            

                            question.ID = Utility.GetSafeInt(dr["QuestionID"]);
                            question.Number = Utility.GetSafeInt(dr["QuestionOrderID"]);
                            question.Required = Utility.GetSafeBoolean(dr["IsRequired"]);
                            question.Text = Utility.GetSafeString(dr["QuestionText"]);
                            question.Response = Utility.GetSafeString(dr["Response"]);

                            questions.Add(question);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Error in GetQuestionnaireResponsesByInteraction. Interaction ID was  : " + interactionID, ex);
            }
        }

        /// <summary>
        /// Retrieve the questions for the given questionnaire.
        /// </summary>
        /// <param name="questionnaireTemplateID"></param>
        /// <returns></returns>
        public List<CustomQuestion> GetQuestionnaireQuestionsAndTemplateInfo(int questionnaireTemplateID, out string templateName, out int templateVersion)
        {
            // With no rows, the caller gets an empty list, an empty name and version -1, which
            // marks that no template was found.
            List<CustomQuestion> result = new List<CustomQuestion>();
            templateName = string.Empty;
            templateVersion = -1;

            try
            {
                // The procedure also returns a Response column, so each question can carry a
                // preset answer when the list is shown.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetCustomQuestionnaireByTemplateIDForPatient"))
                {
                    command.AddInParameter("@QuestionnaireTemplateID", SqlDbType.Int, questionnaireTemplateID);

                    using (var dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows != null && dt.Rows.Count > 0)
                        {
                            templateName = Utility.GetSafeString(dt.Rows[0]["TemplateName"]);
                            // Name and version come only from the first row, as in
                            // GetQuestionnaireResponsesByInteraction.
                            templateVersion = Utility.GetSafeInt (dt.Rows[0]["TemplateVersion"]);
                        }

                        foreach (DataRow dr in dt.Rows)
                        {
                            CustomQuestion question = new CustomQuestion();
                            question.ID = Utility.GetSafeInt(dr["QuestionID"]);
                            question.Number = Utility.GetSafeInt(dr["QuestionOrderID"]);
                            question.Required = Utility.GetSafeBoolean(dr["IsRequired"]);
                            question.Response = Utility.GetSafeString(dr["Response"]);
                            question.Text = Utility.GetSafeString(dr["QuestionText"]);
                            result.Add(question);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Error in GetQuestionnaireQuestionsAndTemplateInfo. Template ID was  : " + questionnaireTemplateID, ex);
            }

            return result;
        }

        /// <summary>
        /// Saves the questionnaire responses of a patient as an interaction.
        /// </summary>
        /// <param name="questionnaireTemplateID"></param>
        /// <param name="patientID"></param>
        /// <param name="questions"></param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Int32.TryParse(System.String,System.Int32@)")]
        public CustomQuestionnaireSaveStatus SaveQuestionnaireResponses(int questionnaireTemplateID, int patientID, IList<CustomQuestion> questions, DateTime utcQuestionnaireStartDateTime)
        {
            // ProcessingError is the fallback and is replaced only by a status the procedure
            // reports and the enum defines.
            CustomQuestionnaireSaveStatus saveStatus = CustomQuestionnaireSaveStatus.ProcessingError;

            try
            {

                using (ISqlCommandWrapper command = DBEncore.CreateCommand("SaveQuestionnaireResponses"))
                {

                    // Convert the questions to a throw away data table that we can pass on to the 
                    // stored procedure.
                    DataTable questionResponsesTable = GetQuestionResponsesDataTable(questions);

                    // Add the command parameters.
                    command.AddInParameter("@QuestionnaireTemplateID", SqlDbType.Int, questionnaireTemplateID);
                    // The questions are passed to the procedure as one table value, so all
                    // responses go in a single call.
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@UserName", SqlDbType.VarChar, this.Username);
                    // The start time is passed exactly as given; no UTC conversion is done here,
                    // so callers must already supply UTC.
                    command.AddInParameter("@AnswerDate", SqlDbType.DateTime, utcQuestionnaireStartDateTime);
                    // The DataTable is sent as the user-defined table type udtQuestionResponses,
                    // so its columns must match that type's layout and order.
                    command.AddInParameter("@tblResponses", "udtQuestionResponses", questionResponsesTable);

                    // Add the out parameters.
                    command.AddOutParameter("@ErrorFlag", SqlDbType.TinyInt);

                    // Make the interaction.
                    DBEncore.ExecuteNonQuery(command);

                    int outValueErrorFlag;
                    // TryParse's result is ignored, as the attribute above notes. Text that is not
                    // an integer leaves 0, which then goes through the same enum check as any
                    // other value.
                    int.TryParse(command.GetParameterValue("@ErrorFlag").ToString(), out outValueErrorFlag);

                    // Only values declared in CustomQuestionnaireSaveStatus are accepted. A flag
                    // of, say, 9 with no matching member throws here, and the catch below turns
                    // that into ProcessingError and a log entry.
                    if (Enum.IsDefined(typeof(CustomQuestionnaireSaveStatus), outValueErrorFlag))
                    {
                        saveStatus = (CustomQuestionnaireSaveStatus)outValueErrorFlag;
                    }
                    else
                    {
                        throw new DataAccessException("Unable to parse @ErrorFlag to CustomQuestionnaireSaveStatus enumeration.  @ErrorFlag value was : " + outValueErrorFlag);
                    }
                }

            }
            catch (System.Exception ex)
            {
                // The exception is not rethrown, so callers learn of every failure only through
                // the returned status and the log.
                saveStatus = CustomQuestionnaireSaveStatus.ProcessingError;
                // We can't let the exception throw, but we need to log it.
                Log.LogError("Error in SaveQuestionnaireResponses. Company ID : " + this.CompanyID + ", Patient ID : " + patientID + ", Questionnaire Template ID :  " + questionnaireTemplateID, ex, this.GetType());
            }

            return saveStatus;
        }


        #endregion


        #region Private methods

        /// <summary>
        /// Fills the contact from the reader's current row, so the caller must already have called
        /// Read. A null reader or contact does nothing, and contact.Type and contact.Reason must
        /// already hold objects because only their properties are set.
        /// </summary>
        private void PopulatePatientContact(IDataReader dr, ContactData contact)
        {
            if (dr != null && contact != null)
            {
                contact.ContactID = Utility.GetSafeInt(dr["PatientContactID"]);
                contact.InteractionTime = Utility.GetSafeDateTime(dr["ContactDate"]);
                contact.Type.Description = Utility.GetSafeString(dr["PatientContactTypeDescription"]);
                contact.Type.ID = Utility.GetSafeInt(dr["PatientContactTypeID"]);
                // The reason text comes from the column named Description, while the type text has
                // its own PatientContactTypeDescription column.
                contact.Reason.Description = Utility.GetSafeString(dr["Description"]);
                contact.Reason.ID = Utility.GetSafeInt(dr["ContactReasonID"]);
                contact.Notes = Utility.GetSafeString(dr["Notes"]);
                // CreatedBy holds a person ID, stored as CreatedByPersonID.
                contact.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
            }

        }

        /// <summary>
        /// Fills an FOSQ record from the reader's current row; a null reader or record leaves it
        /// untouched.
        /// </summary>
        private void PopulateFOSQ(IDataReader dr, FOSQData fosq)
        {
            if (dr != null && fosq != null)
            {
                fosq.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                fosq.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                fosq.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                // Type and name are fixed values, not read from the row, since this mapper only
                // handles FOSQ results.
                fosq.QuestionnaireType = QuestionnaireTypes.FOSQTest;
                fosq.Name = "FOSQTest";
                fosq.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                // Reads columns Q1 through Q30, so i = 1 reads "Q1" and i = 30 reads "Q30",
                // appending 30 questions numbered 1 to 30. The questions are appended to
                // fosq.Questions, so filling the same object twice leaves 60 entries.
                for (int i = 1; i < 31; i++)
                {
                    Question question = new Question();
                    question.QuestionNumber = i;
                    question.Answer = Utility.GetSafeInt(dr["Q" + i.ToString()]);
                    fosq.Questions.Add(question);
                }

            }
        }

        #endregion
    }
}
