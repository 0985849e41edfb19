/*
 * Reads and writes patient interaction records through stored procedures on the shared DBEncore
 * connection. It covers custom and follow-up questionnaire lists, a mixed report of every
 * interaction a patient has, single activation and deactivation records, patient notes, patient
 * GUID existence checks, and inserts of FOSQ, short FOSQ, ESS and follow-up responses. Each reader
 * builds a command from the current Username and the given IDs, walks the data reader and maps
 * each row into a data container. Each reader also wraps any failure in a DataAccessException that
 * keeps the original as inner exception. The methods that open a data reader release the
 * connection with DBEncore.Disconnect in a finally block. The Add methods and the interaction
 * report wrap their work in BeginTransaction and CommitTransaction, and roll back before
 * rethrowing.
 */
namespace Encore.DAL.SQLServer
{
    #region

    using Encore.DAL.Interface;
    using Encore.DataContainers;
    using Encore.DataContainers.Communications;
    using Encore.DataContainers.CustomQuestionnaire;
    using Encore.DataContainers.People;
    using Encore.DataContainers.Prescription;
    using Encore.DI;
    using Encore.Exception;
    using Encore.SqlServer.Contract;
    using Encore.Utilities;
    using HL7Encore.DataContainers;
    using System;
    using System.Collections.Generic;
    using System.Data;

    #endregion

    /// <summary>
    /// Interacts with the patient
    /// </summary>
    public partial class PatientDataAccess : DALBase, IPatientDataAccess
    {
        /// <summary>
        /// Gets a list of custom questionnaires associated with the patient with the given ID.
        /// </summary>
        /// <param name="patientID">
        /// The patient ID.
        /// </param>
        /// <returns>
        /// The list of custom questionnaires.
        /// </returns>
        public IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID)
        {
            // The list is created before the try, so a patient with no matching rows yields an
            // empty list rather than null; because the catch always throws, a partly filled list
            // is never returned.
            IList<CustomQuestionnaireInteractionData> customQuestionnaireList = new List<CustomQuestionnaireInteractionData>();
            try
            {
                // This calls the same stored procedure as the two-argument overload but sends no
                // @InteractionID, so the procedure receives only the user name and the patient ID.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCustomQuestionnairesByPatientID"))
                {
                    // this.Username is the identity held by this data-access instance; every
                    // reader here except the activation, deactivation and GUID lookups passes it
                    // to the procedure.
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, this.Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // Each row gets its own container, and rows are added in the order the
                        // reader yields them, with no sorting or de-duplication here.
                        while (dr.Read())
                        {
                            CustomQuestionnaireInteractionData cqData = new CustomQuestionnaireInteractionData();
                            PopulateCustomQuestionnaire(dr, cqData);
                            customQuestionnaireList.Add(cqData);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // A failure while mapping a row is wrapped the same way as a connection or command
                // failure, with the patient ID in the message and the original exception as inner
                // exception.
                throw new DataAccessException("Could not retrieve custom questionnaire for patient " + patientID, e);
            }
            finally
            {
                // This runs on success and on failure, after the using blocks have disposed the
                // reader and the command, so the connection is released even when the exception is
                // rethrown.
                DBEncore.Disconnect();
            }
            return customQuestionnaireList;
        }

        /// <summary>
        /// Populate the Custom Questionnaire data object.
        /// </summary>
        /// <param name="dr">The data reader containing the data for the custom questionnaire.</param>
        /// <param name="cqData">The container to populate with data.</param>
        private void PopulateCustomQuestionnaire(IDataReader dr, CustomQuestionnaireInteractionData cqData)
        {
            // A null reader or a null container makes this a silent no-op rather than an
            // exception, and the container keeps whatever values it was constructed with.
            if (null != dr && null != cqData)
            {
                // Only four columns are copied. The title comes from TemplateName here, whereas
                // GetInteractionReportsByPatient fills the same QuestionnaireTitle property from a
                // Description column.
                cqData.InteractionID = dr["InteractionID"].GetSafeInt();
                cqData.InteractionTime = dr["InteractionTime"].GetSafeDateTime();
                cqData.PatientID = dr["PatientID"].GetSafeInt();
                cqData.QuestionnaireTitle = dr["TemplateName"].GetSafeString();                
            }
        }

        /// <summary>
        ///  Gets a list of custom questionnaires associated with the patient with the given ID and interaction id.
        /// </summary>
        /// <param name="patientID">The patient id.</param>
        /// <param name="interactionID">The interaction id.</param>
        /// <returns>
        /// The list of custom questionnaires.
        /// </returns>
        public IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID, int interactionID)
        {
            // The list starts empty, as in the one-argument overload, so an interaction with no
            // questionnaire rows returns an empty list.
            IList<CustomQuestionnaireInteractionData> customQuestionnaireList = new List<CustomQuestionnaireInteractionData>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetCustomQuestionnairesByPatientID"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, this.Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The extra @InteractionID parameter is the only difference from the
                    // one-argument overload; the procedure name, row mapping, error wrapping and
                    // disconnect are the same.
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            CustomQuestionnaireInteractionData cqData = new CustomQuestionnaireInteractionData();
                            PopulateCustomQuestionnaire(dr, cqData);
                            customQuestionnaireList.Add(cqData);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The message names the interaction rather than the patient, so failures from the
                // two overloads can be told apart in logs.
                throw new DataAccessException("Could not retrieve custom questionnaire for interaction " + interactionID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return customQuestionnaireList;
        }

        /// <summary>
        /// Gets FUF available for therapy interaction.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <param name="interactionID">The interaction ID.</param>
        /// <returns>
        /// The list of data.
        /// </returns>
        public IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID, int interactionID)
        {
            // An empty list is returned when the procedure yields no rows for this patient and
            // interaction pair.
            IList<FollowUpFormData> followUpList = new List<FollowUpFormData>();

            try
            {
                // The same three parameters as the interaction-scoped questionnaire read are sent,
                // but to a separate procedure, and rows are mapped by PopulateFollowUp instead of
                // PopulateCustomQuestionnaire.
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetFollowUpQuestionnaires"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, this.Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            FollowUpFormData fuf = new FollowUpFormData();
                            // PopulateFollowUp reads from the reader's current row, so it must
                            // finish before the next dr.Read() moves the reader on.
                            PopulateFollowUp(dr, fuf);
                            followUpList.Add(fuf);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The patient ID is not in this message; only the interaction ID identifies the
                // failed read.
                throw new DataAccessException("Could not retrieve fuf questionnaire for interaction " + interactionID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return followUpList;
        }

        /// <summary>
        /// Get interactions by patient
        /// </summary>
        /// <param name="patientID">
        /// The patient ID.
        /// </param>
        /// <returns>
        /// IList(InteractionData)
        /// </returns>
        public IList<InteractionData> GetInteractionReportsByPatient(int patientID)
        {
            // The base-type list holds a different container subclass per interaction type, so
            // callers must check the runtime type to reach the type-specific fields.
            IList<InteractionData> listInteractionData = new List<InteractionData>();
            try
            {
                // The read is wrapped in a transaction that is committed only after the reader is
                // exhausted, and rolled back on any failure, including the exception thrown by the
                // default branch for an unknown type.
                DBEncore.BeginTransaction();
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInteractionsByPatient"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, this.Username);
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            // The numeric InteractionTypeID is cast to InteractionTypes to choose
                            // which container the row becomes. Every branch calls
                            // PopulateInteractionData for the shared fields and then reads only
                            // the extra columns that subclass needs. For example, a Prescription
                            // row becomes a DeviceRxData whose PrescriptionType and IsValid come
                            // from the PrescriptionTypeID and ValidPrescription columns.
                            switch ((InteractionTypes)dr["InteractionTypeID"].GetSafeInt())
                            {
                                // These eleven download-style types all share TherapyDownloadData
                                // and read the same extra columns, so a new type with those
                                // columns only needs another case label here.
                                case InteractionTypes.PatientDataDownload:
                                case InteractionTypes.TechData:
                                case InteractionTypes.ResyncData:
                                case InteractionTypes.EdiData:
                                case InteractionTypes.TherapyUploadData:
                                case InteractionTypes.PerformanceCheckDownload:
                                case InteractionTypes.UserScanSleepTherapyData:
                                case InteractionTypes.BarcodeScannerData:
                                case InteractionTypes.MyDeviceData:
                                case InteractionTypes.MyTherapyData:
                                case InteractionTypes.WirelessData:
                                    TherapyDownloadData interactionDownloadData = new TherapyDownloadData();
                                    PopulateInteractionData(dr, interactionDownloadData);
                                    // Session times and the Suspect flag are read only for
                                    // download types; other interaction rows are not expected to
                                    // supply these columns to this mapping.
                                    interactionDownloadData.FirstSessionTime = dr["FirstSessionTime"].GetSafeDateTime();
                                    interactionDownloadData.LastSessionTime = dr["LastSessionTime"].GetSafeDateTime();
                                    interactionDownloadData.Suspect = dr["Suspect"].GetSafeBoolean();

                                    // Check to see if the download is complete, trending data has been calculated, and notifications sent.
                                    IPatientTherapyDataDataAccess therapyDA = (IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess");
                                    // The therapy data-access object is resolved from DIContext
                                    // once per matching row, and the completion check is called
                                    // once per interaction while this reader is still open on the
                                    // shared connection.
                                    interactionDownloadData.ComplianceDataComplete = therapyDA.IsPatientTherapyInteractionComplete(interactionDownloadData.InteractionID);

                                    listInteractionData.Add(interactionDownloadData);
                                    break;
                                // Prescription rows are the only rows here that read
                                // PrescriptionTypeID and ValidPrescription.
                                case InteractionTypes.Prescription:
                                    DeviceRxData interactionPrescriptionData = new DeviceRxData();
                                    PopulateInteractionData(dr, interactionPrescriptionData);
                                    // A PrescriptionTypeID that matches no PrescriptionTypes
                                    // member still casts without error, because C# enum casts do
                                    // not check the value.
                                    interactionPrescriptionData.PrescriptionType = (PrescriptionTypes)dr["PrescriptionTypeID"].GetSafeInt();
                                    interactionPrescriptionData.IsValid = dr["ValidPrescription"].GetSafeBoolean();

                                    listInteractionData.Add(interactionPrescriptionData);
                                    break;
                                // The FOSQ, short FOSQ, ESS and FUF branches fill only the shared
                                // interaction fields; this method does not load their answers or
                                // scores.
                                case InteractionTypes.FOSQ:
                                    FOSQData fosq = new FOSQData();
                                    PopulateInteractionData(dr, fosq);
                                    listInteractionData.Add(fosq);
                                    break;
                                case InteractionTypes.ShortFOSQ:
                                    ShortFOSQData shortfosq = new ShortFOSQData();
                                    PopulateInteractionData(dr, shortfosq);
                                    listInteractionData.Add(shortfosq);
                                    break;
                                case InteractionTypes.ESS:
                                    ESSData ess = new ESSData();
                                    PopulateInteractionData(dr, ess);
                                    listInteractionData.Add(ess);
                                    break;
                                case InteractionTypes.FUF:
                                    FollowUpFormData fuf = new FollowUpFormData();
                                    PopulateInteractionData(dr, fuf);
                                    listInteractionData.Add(fuf);
                                    break;
                                // The humidifier, mask and accessory prescription branches, like
                                // the contact branch, add no columns beyond the shared interaction
                                // fields.
                                case InteractionTypes.HumidifierPrescription:
                                    HumidifierPrescriptionData humPrescriptionData = new HumidifierPrescriptionData();
                                    PopulateInteractionData(dr, humPrescriptionData);
                                    listInteractionData.Add(humPrescriptionData);
                                    break;
                                case InteractionTypes.MaskPrescription:
                                    MaskPrescriptionData maskPrescriptionData = new MaskPrescriptionData();
                                    PopulateInteractionData(dr, maskPrescriptionData);
                                    listInteractionData.Add(maskPrescriptionData);
                                    break;
                                case InteractionTypes.AccessoryPrescription:
                                    AccessoryPrescriptionData accessoryPrescriptionData = new AccessoryPrescriptionData();
                                    PopulateInteractionData(dr, accessoryPrescriptionData);
                                    listInteractionData.Add(accessoryPrescriptionData);
                                    break;
                                case InteractionTypes.Contact:
                                    ContactData contactData = new ContactData();
                                    PopulateInteractionData(dr, contactData);
                                    listInteractionData.Add(contactData);
                                    break;
                                // Phone-in compliance uses the same completion check as the
                                // download types and resolves its own PatientTherapyDataDataAccess
                                // instance from DIContext.
                                case InteractionTypes.PhoneInCompliance:
                                    PhoneInComplianceInteractionData phoneInCompliance = new PhoneInComplianceInteractionData();
                                    PopulateInteractionData(dr, phoneInCompliance);
                                    
                                    IPatientTherapyDataDataAccess phoneInTherapyDA = (IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess");
                                    phoneInCompliance.ComplianceDataComplete = phoneInTherapyDA.IsPatientTherapyInteractionComplete(phoneInCompliance.InteractionID);
                                    
                                    listInteractionData.Add(phoneInCompliance);
                                    break;
                                // Both VIC compliance types repeat that completion check, each
                                // through a separate instance resolved per row.
                                case InteractionTypes.ComplianceVICType:
                                    ComplianceVICInteractionData vicInterationData = new ComplianceVICInteractionData();
                                    PopulateInteractionData(dr, vicInterationData);
                                    IPatientTherapyDataDataAccess vicTherapyDA = (IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess");
                                    vicInterationData.ComplianceDataComplete = vicTherapyDA.IsPatientTherapyInteractionComplete(vicInterationData.InteractionID);
                                    listInteractionData.Add(vicInterationData);
                                    break;
                                case InteractionTypes.ComplianceVIC90Type:
                                    ComplianceVIC90InteractionData vic90InterationData = new ComplianceVIC90InteractionData();
                                    PopulateInteractionData(dr, vic90InterationData);
                                    IPatientTherapyDataDataAccess vic90TherapyDA = (IPatientTherapyDataDataAccess)DIContext.GetObject("PatientTherapyDataDataAccess");
                                    vic90InterationData.ComplianceDataComplete = vic90TherapyDA.IsPatientTherapyInteractionComplete(vic90InterationData.InteractionID);
                                    listInteractionData.Add(vic90InterationData);
                                    break;
                                // HL7 orders are built as HL7Order containers from the
                                // HL7Encore.DataContainers namespace, with only the shared fields
                                // filled.
                                case InteractionTypes.HL7Order:
                                    HL7Order hl7Order = new HL7Order();
                                    PopulateInteractionData(dr, hl7Order);
                                    listInteractionData.Add(hl7Order);
                                    break;
                                case InteractionTypes.PatientActive:
                                    PatientActiveData patientActiveData = new PatientActiveData();
                                    PopulateInteractionData(dr, patientActiveData);
                                    // Activation and deactivation rows add the CreatedBy column as
                                    // CreatedByPersonID; no other branch reads that column.
                                    patientActiveData.CreatedByPersonID = dr["CreatedBy"].GetSafeInt();                                    
                                   
                                    listInteractionData.Add(patientActiveData);
                                    break;
                                case InteractionTypes.PatientInactive:
                                    PatientInactiveData patientInactiveData = new PatientInactiveData();
                                    PopulateInteractionData(dr, patientInactiveData);
                                    patientInactiveData.CreatedByPersonID = dr["CreatedBy"].GetSafeInt();
                                    
                                    listInteractionData.Add(patientInactiveData);
                                    break;
                                case InteractionTypes.CustomQuestionnaire:
                                    CustomQuestionnaireInteractionData customQuestionnaireData = new CustomQuestionnaireInteractionData();
                                    PopulateInteractionData(dr, customQuestionnaireData);
                                    // The title comes from Description here, not from the
                                    // TemplateName column that PopulateCustomQuestionnaire uses.
                                    customQuestionnaireData.QuestionnaireTitle = dr["Description"].GetSafeString();                                    
                                    listInteractionData.Add(customQuestionnaireData);
                                    break;
                                case InteractionTypes.PerformanceCheck:
                                    DevicePerformanceCheckInteractionData devPerCheckData = new DevicePerformanceCheckInteractionData();
                                    PopulateInteractionData(dr, devPerCheckData);
                                    // The int is cast to a nullable DalTransportTypes, so this
                                    // line always assigns a value and never null, even when the
                                    // column yields zero.
                                    devPerCheckData.DownloadSource = (DalTransportTypes?)(dr["PerformanceCheckSourceID"].GetSafeInt());
                                    listInteractionData.Add(devPerCheckData);
                                    break;
                                case InteractionTypes.DeviceMessage:
                                    // Device message containers come from the
                                    // Encore.PatientDeviceMessage.Contract namespace and are
                                    // written fully qualified.
                                    Encore.PatientDeviceMessage.Contract.MessageInteraction messageData = new Encore.PatientDeviceMessage.Contract.MessageInteraction();
                                    PopulateInteractionData(dr, messageData);
                                    listInteractionData.Add(messageData);
                                    break;
                                case InteractionTypes.DeviceMessageCleared:
                                    Encore.PatientDeviceMessage.Contract.MessagesClearedOnDeviceInteraction clearedMessageData = new Encore.PatientDeviceMessage.Contract.MessagesClearedOnDeviceInteraction();
                                    PopulateInteractionData(dr, clearedMessageData);
                                    listInteractionData.Add(clearedMessageData);
                                    break;
                                default:
                                    // Any type not listed above throws at once and abandons the
                                    // whole result. The catch below rolls back and rewraps it, so
                                    // the caller sees it as the inner exception of the generic
                                    // interaction-report error. A new InteractionTypes member
                                    // therefore needs a case here before patients with such rows
                                    // can be listed.
                                    throw new DataAccessException("Invalid interaction type: " + ((InteractionTypes)dr["InteractionTypeID"].GetSafeInt()).ToString() + " for patient: " + patientID.ToString());
                            }
                        }
                    }
                }
                // This is reached only when every row has mapped, so a commit means the full list
                // was built.
                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                // Rollback comes before wrapping, so the transaction is closed before the
                // exception leaves the method.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not retrieve interaction reports for patient " + patientID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return listInteractionData;
        }

        /// <summary>
        /// Gets the patient activation interaction.
        /// </summary>
        /// <param name="interactionID">
        /// The interaction id.
        /// </param>
        /// <returns>
        /// The Patient Activation Interaction.
        /// </returns>
        public PatientActiveData GetPatientActivationInteraction(int interactionID)
        {
            // A fresh container is returned even when no row comes back or the row is not a
            // PatientActive interaction, so callers get an object with its constructor defaults
            // instead of null or an exception.
            PatientActiveData patientActivateInc = new PatientActiveData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInteractionByID"))
                {
                    // Unlike the list readers, this lookup sends no @Username, only the
                    // interaction ID.
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        // Only the first row is read; any further rows returned by
                        // GetInteractionByID are ignored.
                        if (dr.Read())
                        {
                            // The switch has a single case, so a row of any other interaction type
                            // leaves the container unfilled.
                            switch ((InteractionTypes)dr["InteractionTypeID"].GetSafeInt())
                            {
                                case InteractionTypes.PatientActive:
                                    patientActivateInc.PatientID = dr["PatientID"].GetSafeInt();
                                    patientActivateInc.CreatedByPersonID = dr["CreatedBy"].GetSafeInt();
                                    patientActivateInc.InteractionGUID = dr["InteractionGUID"].GetSafeGuid();
                                    patientActivateInc.InteractionTime = dr["InteractionTime"].GetSafeDateTime();
                                    // InteractionID is copied from the argument rather than read
                                    // from the row.
                                    patientActivateInc.InteractionID = interactionID;
                                    patientActivateInc.InteractionCompanyID = dr["CompanyID"].GetSafeInt();
                                    patientActivateInc.LastUpdateTime = dr["LastUpdateTime"].GetSafeDateTime();
                                    break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                 throw new DataAccessException("Error getting Activation Interaction. The interaction id was : " + interactionID, e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return patientActivateInc;
        }

        /// <summary>
        /// Gets the patient deactivation interaction.
        /// </summary>
        /// <param name="interactionID">
        /// The interaction id.
        /// </param>
        /// <returns>
        /// The Patient Deactivation Interaction.
        /// </returns>
        public PatientInactiveData GetPatientDeActivationInteraction(int interactionID)
        {
            // As in the activation lookup, a missing row or a row of another type returns this
            // unfilled container rather than null.
            PatientInactiveData patientInActivateInc = new PatientInactiveData();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetInteractionByID"))
                {
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        if (dr.Read())
                        {
                            switch ((InteractionTypes)dr["InteractionTypeID"].GetSafeInt())
                            {
                                // Only PatientInactive rows fill the container; the fields copied
                                // match those of the activation lookup.
                                case InteractionTypes.PatientInactive:
                                    patientInActivateInc.PatientID = dr["PatientID"].GetSafeInt();
                                    patientInActivateInc.CreatedByPersonID = dr["CreatedBy"].GetSafeInt();
                                    patientInActivateInc.InteractionGUID = dr["InteractionGUID"].GetSafeGuid();
                                    patientInActivateInc.InteractionTime = dr["InteractionTime"].GetSafeDateTime();
                                    // The interaction ID again comes from the argument, not the
                                    // row.
                                    patientInActivateInc.InteractionID = interactionID;
                                    patientInActivateInc.InteractionCompanyID = dr["CompanyID"].GetSafeInt();
                                    patientInActivateInc.LastUpdateTime = dr["LastUpdateTime"].GetSafeDateTime();
                                    break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Error getting In-Activation Interaction. The interaction id was : " + interactionID, e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return patientInActivateInc;
        }

        /// <summary>
        /// Gets all the notes for a patient
        /// </summary>
        /// <param name="patientId">The id of the patient to look for</param>
        /// <returns>An IList of notes</returns>
        public IList<Note> GetNotes(int patientId)
        {
            // A patient with no notes yields an empty list.
            IList<Note> noteList = new List<Note>();
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetNotesByPatient"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    cmd.AddInParameter("@Username", SqlDbType.VarChar, this.Username);
                    using (IDataReader dr = DBEncore.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            // NoteTypeID is cast without a range check, so unknown IDs reach the
                            // branch below as plain enum values.
                            NoteType noteType = (NoteType)dr["NoteTypeID"].GetSafeInt();

                            // Only Clinician notes become ClinicianNote; every other value,
                            // including IDs that match no NoteType member, becomes a
                            // PhysicianNote.
                            if (noteType == NoteType.Clinician)
                            {
                                Encore.DataContainers.Communications.ClinicianNote cNote = new Encore.DataContainers.Communications.ClinicianNote(dr["fromUserID"].GetSafeInt(),
                                                                                                                                                      noteType,
                                                                                                                                                      dr["NoteText"].GetSafeString(),
                                                                                                                                                      patientId);
                                // PopulateNoteDetails runs before the recipient is set, and it
                                // reads from the same current row.
                                this.PopulateNoteDetails(dr, cNote);
                                // A toUserID of zero is treated as no recipient. A nonzero value
                                // is written through Recipient.AssociatedPerson, so both must
                                // already be non-null after construction or this line throws, and
                                // the whole read then fails.
                                if (dr["toUserID"].GetSafeInt() != 0)
                                {
                                    cNote.Recipient.AssociatedPerson.Id = dr["toUserID"].GetSafeInt();
                                }

                                noteList.Add(cNote);
                            }
                            else
                            {
                                Encore.DataContainers.Communications.PhysicianNote pNote = new Encore.DataContainers.Communications.PhysicianNote(dr["fromUserID"].GetSafeInt(),
                                                                                                                                                      noteType,
                                                                                                                                                      dr["NoteText"].GetSafeString(),
                                                                                                                                                      patientId);
                                // Physician notes get no recipient handling; their toUserID column
                                // is not read.
                                this.PopulateNoteDetails(dr, pNote);
                                noteList.Add(pNote);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The message carries no patient ID; only the inner exception says what failed.
                throw new DataAccessException("Error getting patient notes", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return noteList;
        }

        /// <summary>
        /// Get the patient by Guid.
        /// </summary>
        /// <param name="patientGUID">
        /// The patient GUID.
        /// </param>
        /// <returns>
        /// Return the boolean
        /// </returns>
        public bool GetPatientByGUID(Guid patientGUID)
        {
            // This initial true never reaches the caller, because it is either overwritten from
            // the output parameter or skipped by the throw.
            bool patientExists = true;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("GetPatientByGUID"))
                {
                    cmd.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patientGUID);
                    // The procedure reports existence through a bit output parameter, so
                    // ExecuteNonQuery is used and no reader is opened.
                    cmd.AddOutParameter("@PatientExists", SqlDbType.Bit, 0);
                    DBEncore.ExecuteNonQuery(cmd);
                    // The output value is read back by name without the @ prefix and converted
                    // with Convert.ToBoolean, so a bit of 1 gives true and 0 gives false.
                    patientExists = Convert.ToBoolean(cmd.GetParameterValue("PatientExists"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve patient for GUID " + patientGUID, e);
            }

            return patientExists;
        }

        /// <summary>
        /// Check if the Patient Guid is Contained in Company.
        /// </summary>
        /// <param name="patientGUID"> Patient Guid </param>
        /// <param name="companyId"> Company Id. </param>
        /// <returns>Return the boolean. True if the Patient Guid exist by Company</returns>
        public bool DoesPatientGuidExistByCompany(Guid patientGUID, int companyId)
        {
            // This false is overwritten by the procedure's answer; it is not a fallback, since any
            // failure throws.
            bool isExists = false;
            try
            {
                using (ISqlCommandWrapper cmd = DBEncore.CreateCommand("DoesPatientGuidExistByCompany"))
                {
                    // The company ID scopes the check: the result is true only if the procedure
                    // finds this GUID within that company.
                    cmd.AddInParameter("CompanyId", SqlDbType.Int, companyId);
                    cmd.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patientGUID);
                    cmd.AddOutParameter("@PatientExists", SqlDbType.Bit, 0);
                    DBEncore.ExecuteNonQuery(cmd);
                    isExists = Convert.ToBoolean(cmd.GetParameterValue("PatientExists"));
                }
            }
            catch (System.Exception e)
            {
                // Both the GUID and the company ID go into the message so the failing pair can be
                // identified.
                throw new DataAccessException("Could not retrieve patient for GUID " + patientGUID + " and Company " + companyId, e);
            }

            return isExists;
        }

        /// <summary>
        /// Adds the response for a FOSQ survey to the database
        /// </summary>
        /// <param name="fosq">the FOSQ response</param>
        public void AddFOSQ(FOSQData fosq)
        {
            try
            {
                // AddInteraction runs first, using this instance's Username and CompanyID, and
                // then the question and score writes receive the same container. All three run
                // inside one transaction begun here.
                DBEncore.BeginTransaction();
                AddInteraction(fosq, Username, CompanyID);
                AddFOSQQuestions(fosq, Username);
                AddFOSQScore(fosq, Username);
                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                // Any exception from the three writes triggers a rollback before it is wrapped, so
                // the caller sees only the generic insert failure with the original as inner
                // exception.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert FOSQ", e);
            }
        }

        /// <summary>
        /// Adds the response for a ShortFOSQ survey to the database
        /// </summary>
        /// <param name="shortfosq">the ShortFOSQ response</param>
        public void AddShortFOSQ(ShortFOSQData shortfosq)
        {
            try
            {
                // The short FOSQ save follows the same order as the full FOSQ: interaction, then
                // questions, then score, all in one transaction.
                DBEncore.BeginTransaction();
                AddInteraction(shortfosq, Username, CompanyID);
                AddShortFOSQQuestions(shortfosq, Username);
                AddShortFOSQScore(shortfosq, Username);
                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert ShortFOSQ", e);
            }
        }

        /// <summary>
        /// Adds the response for a ESS survey to the database
        /// </summary>
        /// <param name="ess">the ESS response</param>
        public void AddESS(ESSData ess)
        {
            try
            {
                // The ESS save uses the same three-step, single-transaction pattern, with its own
                // question and score writers.
                DBEncore.BeginTransaction();
                AddInteraction(ess, Username, CompanyID);
                AddESSQuestions(ess, Username);
                AddESSScore(ess, Username);
                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert ESS", e);
            }
        }
        /// <summary>
        /// Adds the response for a FollowUp to the database
        /// </summary>
        /// <param name="fuf">the FUF response</param>
        public void AddFollowUp(FollowUpFormData fuf)
        {
            try
            {
                // The follow-up save uses the same pattern; its questions and score are written
                // through AddFollowUpQuestions and AddFollowUpScore after the interaction.
                DBEncore.BeginTransaction();
                AddInteraction(fuf, Username, CompanyID);
                AddFollowUpQuestions(fuf, Username);
                AddFollowUpScore(fuf, Username);
                DBEncore.CommitTransaction();
            }
            catch (System.Exception e)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not insert FUF", e);
            }
        }

        /// <summary>
        /// Add an interaction for a patient
        /// </summary>
        /// <param name="interactionBase">The interaction to add</param>
        public void AddInteraction(InteractionData interactionBase)
        {
            // This overload supplies this instance's Username and CompanyID. Unlike the Add
            // methods above, it begins no transaction of its own and catches nothing.
            AddInteraction(interactionBase, Username, CompanyID);
        }
    }
}
