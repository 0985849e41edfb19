using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.DataContainers.Security;
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Implements database access functionality for the Patient entity.
    /// </summary>
	public partial class PatientDataAccess : DALBase, IPatientDataAccess
	{
        #region AddInteraction
        /// <summary>
        /// <para>Adds a new interaction to the database</para>
        /// </summary>
        /// <param name="interactionBase">InteractionData container associated with
        /// a user interaction to be added.  If a GUID is not currently in the InteractionData
        /// passed, one will be created new.  If a GUID is currently in the InteractionData
        /// passed, that GUID will be used for the new interaction in the database.</param>
        /// <param name="userName">Identifies the user who is adding this interaction</param>
        /// <param name="companyId">Identifies the company the user is associated with</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding 
        /// the interaction.</exception>
        public void AddInteraction(InteractionData interactionBase, string userName, int companyId)
		{
			try
			{
				using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertInteraction"))
				{
					command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
					command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
					command.AddInParameter("@InteractionTypeID", SqlDbType.Int, (int) interactionBase.InteractionType);
					command.AddInParameter("@PatientID", SqlDbType.Int, interactionBase.PatientID);
					// A zero or negative person ID is sent as NULL. The procedure therefore never
					// receives a non-positive creator.
					if(interactionBase.CreatedByPersonID > 0)
					{
						command.AddInParameter("@CreatedBy", SqlDbType.Int, interactionBase.CreatedByPersonID);
					}
					else
					{
						command.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
					}
					// An empty GUID goes in as NULL so the procedure creates one. A non-empty GUID
					// is stored as given.
					if (interactionBase.InteractionGUID == Guid.Empty)
					{
						command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
					}
					else
					{
						command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, interactionBase.InteractionGUID);
					}
                    // Dates outside the SQL Server datetime range, such as DateTime.MinValue, are
                    // sent as NULL instead of failing the insert.
                    if (Utility.IsSqlDateTime(interactionBase.InteractionTime))
                    {
					    command.AddInParameter("@InteractionTime", SqlDbType.DateTime, interactionBase.InteractionTime);
                    }
                    else
                    {
                        command.AddInParameter("@InteractionTime", SqlDbType.DateTime, DBNull.Value);
                    }
                    // Same range guard as InteractionTime: an out-of-range update time becomes
                    // NULL.
                    if (Utility.IsSqlDateTime(interactionBase.LastUpdateTime))
                    {
					    command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, interactionBase.LastUpdateTime);
                    }
                    else
                    {
                        command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }
					// Size 4 matches the four-byte SQL int.
					command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
					// Size 16 is the byte length of a uniqueidentifier.
					command.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);
					DBEncore.ExecuteNonQuery(command);
					// The generated ID and GUID are written back into the passed object, so the
					// caller sees the stored values after the call. GUIDout is the one actually
					// stored, which may be newly created.
					interactionBase.InteractionID = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
					interactionBase.InteractionGUID = Utility.GetSafeGuid(command.GetParameterValue("InteractionGUIDout"));
				}
			}
			catch(System.Exception e)
			{
				// Every failure, including argument or conversion errors, surfaces as
				// DataAccessException with the cause kept as the inner exception.
				throw new DataAccessException("Could not insert interaction", e);
			}
		}
        #endregion

        /// <summary>
        /// <para>Retrieves the interaction ID for the given interaction GUID.</para>
        /// </summary>
        /// <param name="interactionGuid">GUID of the interaction to look up</param>
        /// <param name="transaction">Unused transaction</param>
        /// <returns>The interaction ID</returns>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs retrieving
        /// the interaction ID.</exception>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "transaction")]
        public int GetInteractionIdByGuid(Guid interactionGuid, IDbTransaction transaction)
        {
            int interactionID = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetInteractionIDByGUID"))
                {
                    // An empty GUID is sent as-is here, not converted to NULL as in
                    // AddInteraction.
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, interactionGuid);
                    command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    // The result is whatever GetSafeInt returns for the output. When no
                    // interaction matches, that is typically a null output, so callers should not
                    // assume a positive ID.
                    interactionID = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve interaction Id for GUID " + interactionGuid, e);
            }
            return interactionID;
        }

		#region IPatientDataAccess Members

        #region AddFOSQScore
        /// <summary>
        /// <para>Adds FOSQ score to the database</para>
        /// </summary>
        /// <param name="fosq">FOSQ data that is passed in to get user name, patient id, 
        /// interaction id and score, and to call the questions within the FOSQDta object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the FOSQ score to the FOSQ object.</exception>
        private void AddFOSQScore(FOSQData fosq, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@PatientID", SqlDbType.Int, fosq.PatientID);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, fosq.InteractionID);
                    // Score is sent as Real, a single-precision float, so the stored value may
                    // lose precision compared to a double.
                    command.AddInParameter("@Score", SqlDbType.Real, fosq.Score);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert FOSQ score", e);
            }
        }
        #endregion FOSQ Score

        #region AddShortFOSQScore
        /// <summary>
        /// <para>Adds ShortFOSQ score to the database</para>
        /// </summary>
        /// <param name="shortfosq">ShortFOSQ data that is passed in to get user name, patient id, 
        /// interaction id and score, and to call the questions within the ShortFOSQData object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the ShortFOSQ score to the ShortFOSQ object.</exception>
        private void AddShortFOSQScore(ShortFOSQData shortfosq, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@PatientID", SqlDbType.Int, shortfosq.PatientID);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, shortfosq.InteractionID);
                    command.AddInParameter("@Score", SqlDbType.Real, shortfosq.Score);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert Short FOSQ score", e);
            }
        }
        #endregion ShortFOSQ Score
        #region AddESSScore
        /// <summary>
        /// <para>Adds ESS score to the database</para>
        /// </summary>
        /// <param name="ess">ESS data that is passed in to get user name, patient id, 
        /// interaction id and score, and to call the questions within the ESSData object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the ESS score to the ESS object.</exception>
        private void AddESSScore(ESSData ess, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@PatientID", SqlDbType.Int, ess.PatientID);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, ess.InteractionID);
                    command.AddInParameter("@Score", SqlDbType.Real, ess.Score);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert ESS score", e);
            }
        }
        #endregion ESS Score

        #region AddFollowUpScore
        /// <summary>
        /// <para>Adds FUF score to the database</para>
        /// </summary>
        /// <param name="fuf">FUF data that is passed in to get user name, patient id, 
        /// interaction id and score, and to call the questions within the FollowUpForm object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the FUF score to the FollowUpForm object.</exception>
        private void AddFollowUpScore(FollowUpFormData fuf, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireSummary"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@PatientID", SqlDbType.Int, fuf.PatientID);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, fuf.InteractionID);
                    // This score is sent as Decimal, unlike the Real used by the other
                    // questionnaire summaries.
                    command.AddInParameter("@Score", SqlDbType.Decimal, fuf.Score);

                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch(System.Exception e)
            {
                throw new DataAccessException("Could not insert FUF score", e);
            }
        }

        #endregion
        #region AddFOSQQuestions
        /// <summary>
        /// <para>Adds FOSQ questions to the database.</para>
        /// </summary>
        /// <param name="fosq">FOSQ data that is passed in to get user name, patient id, 
        /// interaction id and quesitons, and to call the questions within the FOSQData object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the FOSQ questions to the FOSQ object.</exception>
        private void AddFOSQQuestions(FOSQData fosq, string userName)
        {
            try
            {
                // Each answer is a separate insert with no transaction in sight. A failure partway
                // leaves the earlier answers stored, and the whole call reports an error. An empty
                // Questions list inserts nothing.
                foreach (Question question in fosq.Questions)
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        command.AddInParameter("@PatientID", SqlDbType.Int, fosq.PatientID);
                        command.AddInParameter("@InteractionID", SqlDbType.Int, fosq.InteractionID);
                        command.AddInParameter("@QuestionNum", SqlDbType.Int, question.QuestionNumber);
                        command.AddInParameter("@Answer", SqlDbType.Int, question.Answer);

                        DBEncore.ExecuteNonQuery(command);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert FOSQ questions", e);
            }
        }

        #endregion

        #region AddShortFOSQQuestions
        /// <summary>
        /// <para>Adds ShortFOSQ questions to the database.</para>
        /// </summary>
        /// <param name="shortfosq">ShortFOSQ data that is passed in to get user name, patient id, 
        /// interaction id and quesitons, and to call the questions within the ShortFOSQData object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the ShortFOSQ questions to the ShortFOSQ object.</exception>
        private void AddShortFOSQQuestions(ShortFOSQData shortfosq, string userName)
        {
            try
            {
                // One insert per answer with no shared transaction, so a failure mid-loop leaves
                // the earlier rows in place.
                foreach (Question question in shortfosq.Questions)
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        command.AddInParameter("@PatientID", SqlDbType.Int, shortfosq.PatientID);
                        command.AddInParameter("@InteractionID", SqlDbType.Int, shortfosq.InteractionID);
                        command.AddInParameter("@QuestionNum", SqlDbType.Int, question.QuestionNumber);
                        command.AddInParameter("@Answer", SqlDbType.Int, question.Answer);

                        DBEncore.ExecuteNonQuery(command);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert ShortFOSQ questions", e);
            }
        }

        #endregion ShortFOSQ

        #region AddESSQuestions
        /// <summary>
        /// <para>Adds ESS questions to the database.</para>
        /// </summary>
        /// <param name="ess">ESS data that is passed in to get user name, patient id, 
        /// interaction id and quesitons, and to call the questions within the ESSData object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the ESS questions to the ESS object.</exception>
        private void AddESSQuestions(ESSData ess, string userName)
        {
            try
            {
                // One insert per answer with no shared transaction, so a failure mid-loop leaves
                // the earlier rows in place.
                foreach (Question question in ess.Questions)
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                        command.AddInParameter("@PatientID", SqlDbType.Int, ess.PatientID);
                        command.AddInParameter("@InteractionID", SqlDbType.Int, ess.InteractionID);
                        command.AddInParameter("@QuestionNum", SqlDbType.Int, question.QuestionNumber);
                        command.AddInParameter("@Answer", SqlDbType.Int, question.Answer);

                        DBEncore.ExecuteNonQuery(command);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert ESS questions", e);
            }
        }

        #endregion ESS
        #region AddFollowUpQuestions
        /// <summary>
        /// <para>Adds Follow up questions to the database.</para>
        /// </summary>
        /// <param name="fuf">FUF data that is passed in to get user name, patient id, 
        /// interaction id and quesitons, and to call the questions within the FollowUpFormData object.</param>
        /// <param name="userName">User name of the person performing the action</param>
        /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs adding the follow up questions to the FollowUpFormData object.</exception>
        private void AddFollowUpQuestions(FollowUpFormData fuf, string userName)
        {
            try
            {
                // One insert per answer with no shared transaction. These rows also carry the
                // free-text answer.
                foreach (Question question in fuf.Questions)
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertQuestionnaireTest"))
                    {
                        command.AddInParameter("@Username",  SqlDbType.NVarChar, userName);
                        command.AddInParameter("@PatientID", SqlDbType.Int, fuf.PatientID);
                        command.AddInParameter("@InteractionID", SqlDbType.Int, fuf.InteractionID);
                        command.AddInParameter("@QuestionNum", SqlDbType.Int, question.QuestionNumber);
                        command.AddInParameter("@Answer", SqlDbType.Int, question.Answer);
                        // The text answer goes through unchanged, so a null value is handed to the
                        // wrapper as null.
                        command.AddInParameter("@FollowUp", SqlDbType.NVarChar, question.TextAnswer);

                        DBEncore.ExecuteNonQuery(command);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert FUF questions", e);
            }
        }

        #endregion

        /// <summary>
        /// <para>Retrieves a patient demographics.</para>
        /// </summary>
        /// <param name="patientID">Patient ID to use for this lookup</param>
        /// <returns>Patient the patient object is returned by this method.</returns>
        public PatientDemographics GetPatientDemographics(int patientID)
        {
          // When no row is found, the empty object created here is what the method returns.
          PatientDemographics patientDemographics = new PatientDemographics();

          try
          {
            using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientDemographics"))
            {
              command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
              command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

              using (DataTable table = DBEncore.GetDataTable(command))
              {
                // When no row comes back the method returns an empty PatientDemographics instead
                // of null, so callers cannot tell a missing patient from a blank one by null
                // check.
                if (table.Rows.Count > 0)
                {
                  DataRow row = table.Rows[0];
                  patientDemographics.FirstName = Utility.GetSafeString(row["FirstName"]);
                  patientDemographics.MiddleName = Utility.GetSafeString(row["MiddleName"]);
                  patientDemographics.LastName = Utility.GetSafeString(row["LastName"]);
                  patientDemographics.Address = Utility.GetSafeString(row["Address1"]);
                  patientDemographics.Address2 = Utility.GetSafeString(row["Address2"]);
                  patientDemographics.City = Utility.GetSafeString(row["City"]);
                  patientDemographics.State = Utility.GetSafeString(row["State"]);
                  patientDemographics.PostalCode = Utility.GetSafeString(row["PostalCode"]);
                  patientDemographics.PatientID = Utility.GetSafeInt(row["PatientID"]);
                  patientDemographics.Country = Utility.GetSafeString(row["Country"]);
                  patientDemographics.DeviceSerialNumber = Utility.GetSafeString(row["DeviceSerialNumber"]);
                  patientDemographics.AlternatePhone = Utility.GetSafeString(row["AlternatePhone"]);
                  patientDemographics.Email = Utility.GetSafeString(row["Email"]);
                  patientDemographics.HomePhone = Utility.GetSafeString(row["HomePhone"]);
                  patientDemographics.WorkPhone = Utility.GetSafeString(row["WorkPhone"]);
                  patientDemographics.Fax = Utility.GetSafeString(row["Fax"]);
                  patientDemographics.FacilityPatientID = Utility.GetSafeString(row["PatientUUID"]);

                  // The "as" cast leaves BirthDate null when the column is DBNull or not a
                  // DateTime, so a missing birth date never throws here.
                  patientDemographics.BirthDate = row["BirthDate"] as DateTime?;
                  // Enum.Parse on the numeric string accepts any integer, even one with no named
                  // GenderType member, so an unknown GenderID still yields a value. A null
                  // GenderID becomes whatever GetSafeInt returns for DBNull.
                  patientDemographics.Gender = (GenderType)
                                         Enum.Parse(typeof(GenderType),
                                                    Utility.GetSafeInt(row["GenderID"]).ToString());
                  // Same parse as Gender: any integer MaritalStatusID is accepted, whether or not
                  // MaritalStatusType names it.
                  patientDemographics.MaritalStatus = (MaritalStatusType)
                                         Enum.Parse(typeof(MaritalStatusType),
                                                    Utility.GetSafeInt(row["MaritalStatusID"]).ToString());
                  patientDemographics.StartOfDayHour = Utility.GetSafeInt(row["StartOfDayHour"]);
                  patientDemographics.Comments = Utility.GetSafeString(row["Comments"]);
                  patientDemographics.PcpFirstName = Utility.GetSafeString(row["PcpFirstName"]);
                  patientDemographics.PcpLastName = Utility.GetSafeString(row["PcpLastName"]);
                  patientDemographics.PcpTitle = Utility.GetSafeString(row["PcpTitle"]);
                  patientDemographics.PcpID = Utility.GetSafeInt(row["PCPID"]);
                  patientDemographics.SleepDoctorFirstName = Utility.GetSafeString(row["SleepDoctorFirstName"]);
                  patientDemographics.SleepDoctorLastName = Utility.GetSafeString(row["SleepDoctorLastName"]);
                  patientDemographics.SleepDoctorTitle = Utility.GetSafeString(row["SleepDoctorTitle"]);
                  patientDemographics.SleepDoctorAddress1 = Utility.GetSafeString(row["SleepDoctorAddress1"]);
                  patientDemographics.SleepDoctorAddress2 = Utility.GetSafeString(row["SleepDoctorAddress2"]);
                  patientDemographics.SleepDoctorCity = Utility.GetSafeString(row["SleepDoctorCity"]);
                  patientDemographics.SleepDoctorState = Utility.GetSafeString(row["SleepDoctorState"]);
                  patientDemographics.SleepDoctorPostal = Utility.GetSafeString(row["SleepDoctorPostal"]);
                  patientDemographics.SleepDoctorEmail = Utility.GetSafeString(row["SleepDoctorEmail"]);

                  // The patient's own sleep doctor fax wins. The office fax is used only when that
                  // column is DBNull, and an empty string does not count as missing.
                  if (row["SleepDoctorFax"] != DBNull.Value)
                  {
                    patientDemographics.SleepDoctorFax = Utility.GetSafeString(row["SleepDoctorFax"]);
                  }
                  else
                  {
                    patientDemographics.SleepDoctorFax = Utility.GetSafeString(row["SleepDoctorOfficeFax"]);
                  }

                  // Same precedence as the fax: the direct phone comes first, then the office
                  // phone when the direct one is DBNull.
                  if (row["SleepDoctorPhone"] != DBNull.Value)
                  {
                    patientDemographics.SleepDoctorPhone = Utility.GetSafeString(row["SleepDoctorPhone"]);
                  }
                  else
                  {
                    patientDemographics.SleepDoctorPhone = Utility.GetSafeString(row["SleepDoctorOfficePhone"]);
                  }

                  patientDemographics.SleepDoctorGroupPractice = Utility.GetSafeString(row["SleepDoctorGroupPractice"]);
                  // PCP phone takes the same fallback: the office phone only when PcpPhone is
                  // DBNull.
                  if (row["PcpPhone"] != DBNull.Value)
                  {
                    patientDemographics.PcpPhone = Utility.GetSafeString(row["PcpPhone"]);
                  }
                  else
                  {
                    patientDemographics.PcpPhone = Utility.GetSafeString(row["PcpOfficePhone"]);
                  }
                  // The photo is stored as the raw column object, which can be DBNull.Value, with
                  // no conversion.
                  patientDemographics.PatientPhoto = row["Photo"];

                  patientDemographics.SleepDoctorID = Utility.GetSafeInt(row["SleepLabDrID"]);
                  patientDemographics.SleepLab = Utility.GetSafeString(row["SleepLabName"]);
                  patientDemographics.SleepLabID = Utility.GetSafeInt(row["SleepLabID"]);

                  patientDemographics.ClinicianFirstName = Utility.GetSafeString(row["ClinicianFirstName"]);
                  patientDemographics.ClinicianLastName = Utility.GetSafeString(row["ClinicianLastName"]);
                  patientDemographics.ClinicianTitle = Utility.GetSafeString(row["ClinicianTitle"]);
                  patientDemographics.ClinicianID = Utility.GetSafeInt(row["ClinicianID"]);
                  patientDemographics.GroupNumber = Utility.GetSafeString(row["GroupNum"]);
                  // A direct cast performs no range check, so an ID with no matching
                  // PreferredContactMethods member is kept as a raw enum value.
                  patientDemographics.PreferredContactMethod = 
                      (PreferredContactMethods)Utility.GetSafeInt(row["PatientPreferredContactMethodID"]);
                  patientDemographics.SetupDate = row["DateCreated"] as DateTime?;
                  patientDemographics.Active = Utility.GetSafeBoolean(row["Active"]);
                  patientDemographics.PatientSsnRef = Utility.GetSafeString(row["GovernmentID"]);
                  patientDemographics.LsValue = Utility.GetSafeInt(row["LowSaturationThreshold"]);
                  patientDemographics.NoAutomatedCalls = Utility.GetSafeBoolean(row["NoAutomatedCalls"]);
                }
              }
            }
          }
          catch (System.Exception e)
          {
            // Parse and cast failures while mapping the row are wrapped here too, with the patient
            // ID in the message.
            throw new DataAccessException("Could not retrieve patient detail for patient " + patientID, e);
          }

          return patientDemographics;
        }
      
        /// <summary>
        /// <para>Retrieves a patient detail.</para>
        /// </summary>
        /// <param name="patientID">Patient ID to use for this lookup</param>
        /// <param name="userName">User name of system operator (not the patient)</param>
        /// <returns>Patient the patient object is returned by this method.</returns>
        public Patient GetPatientDetail(int patientID, string userName)
        {
          // Created up front so that a missing row still returns a non-null Patient with an empty
          // Person.
          Patient patient = new Patient(new Person()); // Creates the person object - new Person();
          try
          {
              // An empty or null caller name falls back to the instance's Username, so the
              // procedure always gets a user to check against.
              if (string.IsNullOrEmpty(userName))
              {
                  userName = Username;
              }

            using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientDetail"))
            {
              command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
              command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

              using (DataTable table = DBEncore.GetDataTable(command))
              {
                // Only the first row is used. Any extra rows from the procedure are ignored.
                if (table.Rows.Count > 0)
                {
                  DataRow row = table.Rows[0];

                  PopulatePatientDetail(row, patient);
                }
              }
            }
            
            // Populating the user defined fields as a separate call.
            try
            {
              patient.UserDefinedFields = GetUserDefinedFieldValues(UserFieldDefinitionEntity.Patient,
                                      patientID, userName);
            }
            catch (System.Exception dae)
            {
              throw new DataAccessException
                ("Could not retrieve user defined fields for patient: " + patientID, dae);
            }
          }
          catch (System.Exception e)
          {
            throw new DataAccessException("Could not retrieve patient detail for patient " + patientID, e);
          }

          return patient;
        }

        /// <summary>
        /// <para>Retrieves a patient group list.</para>
        /// </summary>
        /// <param name="patientID">PatientID pointer to use for this lookup</param>
        /// <param name="userName">User name of system operator (not the patient)</param>
        public IList<PatientGroup> GetPatientGroups(int patientID, string userName)
        {
          IList<PatientGroup> patientGroupList = new List<PatientGroup>();
          try
          {

            using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientGroupbyPatient"))
            {
              // This method always passes the instance Username and ignores the userName argument.
              // It also sends it as VarChar, unlike the NVarChar used elsewhere.
              command.AddInParameter("@Username", SqlDbType.VarChar, Username);
              command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

              // The reader is disposed by the using block. Disconnect in finally then closes the
              // connection whether or not reading succeeded.
              using (IDataReader dataReader = DBEncore.GetDataReader(command))
              {
                while (dataReader.Read())
                {
                  PatientGroup group = new PatientGroup();
                  group.ID = Utility.GetSafeInt(dataReader["GroupID"]);
                  group.Name = Utility.GetSafeString(dataReader["GroupName"]);
                  patientGroupList.Add(group);
                }
              }
            }

          }
          catch (System.Exception e)
          {
            throw new DataAccessException("Could not retrieve Patient Group list", e);
          }
          finally
          {
            // This is the only method here that disconnects explicitly, and it does so on both
            // success and failure.
            DBEncore.Disconnect();
          }
          return patientGroupList;
        }

        /// <summary>
        /// Retrieves a person
        /// </summary>
        /// <param name="personID">PersonID to use in this lookup</param>
        /// <returns>Person</returns>
        public Person GetPerson(int personID)
        {
          // Every call throws. This class provides no person lookup.
          throw new System.NotImplementedException("PatientDataAccess.GetPerson not implemented.");
        }

      /// <summary>
      /// Retrieves multiple user defined fields definition and values for a specific entity and
      /// entity id from the database.
      /// </summary>
      /// <param name="entity">Entity to look up user fields for.</param>
      /// <param name="entityID">ID of the entity to look up fields for.</param>
      /// <param name="userName">User name of the person accessing data (from cookie).</param>
      /// <returns>An IDictionary of user defined field names and values for the given entity and 
      /// entity id.</returns>
      private IDictionary<string, object> GetUserDefinedFieldValues(UserFieldDefinitionEntity entity,
                                          int entityID, string userName)
      {
        // A separate data access object with its own lifetime is used and disposed here. The
        // fields are not read through this instance's command.
        using(CustomFieldDataAccess customFieldDataAccess = new CustomFieldDataAccess(null))
        {
          return customFieldDataAccess.GetUserDefinedFieldValues(entity, entityID, userName);
        }
      }

      /// <summary>
      /// Verifies patient exists for the given governmentID.
      /// </summary>
      /// <param name="governmentID">Government ID of patient.</param>
      /// <param name="userName">Username of the PrimaryConnUser from encore container.</param>
      /// <param name="patient">The patient found for the given government ID.</param>
      /// <returns>True or false.</returns>
      /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs retrieving
      /// the patient.</exception>
      public bool PatientExists(string governmentID,string userName, out Patient patient)
      {
          // The out parameter is assigned before the try so it is set on every path, as C#
          // requires before a normal return.
          patient = new Patient(new Person());
          bool returnValue = false;
          try
          {
              if (string.IsNullOrEmpty(userName))
              {
                  userName = Username;
              }

              using (Encore.SqlServer.Contract.ISqlCommandWrapper command = DBEncore.CreateCommand("PatientExists"))
              {
                  command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                  command.AddInParameter("@GovernmentID", SqlDbType.NVarChar, governmentID);

                  command.AddOutParameter("@PatientExists", SqlDbType.Int);
                  // GetDataTable runs the procedure, so the output parameter is read only after
                  // the table is loaded.
                  using (DataTable table = DBEncore.GetDataTable(command))
                  {
                      // The procedure signals "not found" with -1. Every other value, including
                      // whatever GetSafeInt yields for a null output, counts as found.
                      returnValue = Utility.GetSafeInt(command.GetParameterValue("PatientExists")) == -1 ? false : true;

                      // The patient is filled only when the output says it exists and a row was
                      // returned. Otherwise the out parameter stays the empty Patient created
                      // above, never null.
                      if (table.Rows.Count > 0)
                      {
                          if (returnValue)
                          {
                              PopulatePatientDetail(table.Rows[0], patient);
                          }
                      }
                  }
              }

          }
          catch (System.Exception exception)
          {
              // The government ID is written into the exception message.
              throw new DataAccessException("Could not retrieve patient detail for patient with GovernmentID " + governmentID, exception);
          }

          return returnValue;
      }

    /// <summary>
    /// <para>Retrieves a patient with security info</para>
    ///</summary>
    /// <param name="patientID">Patient ID</param>
    /// <param name="userName">User Name</param>
    /// <returns>AccessLevelCarrier[Patient]</returns>
    /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs retrieving
    /// the patient data.</exception>
    public AccessLevelCarrier<Patient> GetPatientDetailWAccessLvl(int patientID, string userName)
    {
        Patient patient = new Patient(new Person()); // Creates the person object - new Person();
      // The default carrier has AccessLevelTypes.None, so a patient the procedure returns no row
      // for comes back with no access, not with an exception.
      AccessLevelCarrier<Patient> patientAccessLevelCarrier = new AccessLevelCarrier<Patient>(patient, AccessLevelTypes.None);

      try
      {

          if (string.IsNullOrEmpty(userName))
          {
              userName = Username;
          }

        using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientDetail"))
        {
          command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
          command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

          using (DataTable table = DBEncore.GetDataTable(command))
          {
            // Only the first row is read. Without a row, the None-level carrier created above is
            // returned.
            if (table.Rows.Count > 0)
            {
              DataRow row = table.Rows[0];

              PopulatePatientDetail(row, patient);
              // The access level is read from the same row as the patient detail. Any
              // AccessLevelID integer is cast without a range check.
              patientAccessLevelCarrier = new AccessLevelCarrier<Patient>(patient,
                  (AccessLevelTypes)Utility.GetSafeInt(row["AccessLevelID"]));
            }
          }
        }
      }
      catch(System.Exception e)
      {
        throw new DataAccessException("Could not retrieve patient detail for patient " + patientID, e);
      }
      return patientAccessLevelCarrier;
    }

        /// <summary>
    /// <para>Method to retrieve the start of day hour, time zone offset and clinician for a patient</para>
        /// </summary>
        /// <param name="patientId">PatientId of the selected patient</param>
        /// <param name="startOfDayHour">Start of Day Hour of the patient</param>
    /// <param name="tzOffset">Time zone offset for the patient</param>
    /// <param name="clinicianUserName">Clinician user name</param>
    /// <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs retrieving
    /// the patient data.</exception>
    public void GetPatientDetailsForNotifications(int patientId, ref int startOfDayHour, ref double tzOffset, ref string clinicianUserName)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientDetailsForNotifications"))
                {
                    // Unlike the other lookups, no user name is passed, so this procedure applies
                    // no per-user filter from here.
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);

                    using (DataTable table = DBEncore.GetDataTable(command))
                    {
                        // The ref arguments are changed only when a row exists. Otherwise they
                        // keep the values the caller passed in.
                        if (table.Rows.Count > 0)
                        {
                            DataRow row = table.Rows[0];
                            startOfDayHour = Utility.GetSafeInt(row["StartOfDayHour"]);
                            clinicianUserName = Utility.GetSafeString(row["ClinicianUsername"]);
                            tzOffset = Utility.GetSafeDouble(row["TimeZoneOffset"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve notification data for patient " + patientId, e);
            }
        }
        
    /// <summary>
    /// <para>Method to retrieve the Patient ID given a patientUUID</para>
    /// </summary>
    /// <param name="patientUUID">Patient UUID</param>
    /// <returns>Patient ID</returns>
    ///  <exception cref="Encore.Exception.DataAccessException">Thrown when an error occurs retrieving the patient data.</exception>
    public int GetPatientIDByPatientUUID(string patientUUID)
    {
        // Stays 0 only if an exception occurs. Otherwise the output value is used, which may be
        // the GetSafeInt result for a null output when no patient matches.
        int patientID = 0;

        try
        {
            using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPatientIDByPatientUUID"))
            {
                command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                command.AddInParameter("@PatientUUID", SqlDbType.NVarChar, patientUUID);
                // Size 4 matches the four-byte SQL int.
                command.AddOutParameter("@PatientID", SqlDbType.Int, 4);
                DBEncore.ExecuteNonQuery(command);
                patientID = Utility.GetSafeInt(command.GetParameterValue("PatientID"));
            }
        }
        catch (System.Exception e)
        {
            throw new DataAccessException("Could not retrieve patient ID for patient " + patientUUID, e);
        }

        return patientID;
    }
		#endregion
	}
}
