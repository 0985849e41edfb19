/*
 * Many operations come in pairs or triples: one form takes only the data, and another also takes a
 * user name and company id. The questionnaire reads come both per patient and narrowed to one
 * interaction. Several lookups translate between patient ids, Guids and UUID strings. Paged
 * searches hand back counts through out parameters, and one GetInteractionIdByGuid overload also
 * takes an IDbTransaction from the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Patients: their details, interactions, questionnaires, contacts, notes, groups, lists and searches.
    /// </summary>
    public interface IPatientDataAccess
    {
        /// <summary>
        /// Both owning ids come back through out parameters instead of a result object, so callers
        /// must supply variables for them.
        /// </summary>
        void GetInteractionOwnerInformation(Guid interactionGuid, out int patientId, out int companyId);

        void SetPatientsBiLevelTrialActiveStatus(int patientID, Boolean activeBiLevelTrial, int companyID);

        /// <summary>
        /// Three outs: a candidate flag, a trial end date and a nullable active flag, where null is
        /// a third state distinct from true and false.
        /// </summary>
        void GetPatientBiLevelTrialStatuses(int patientID, out Boolean candidateForBiLevelTrial, out DateTime bilevelTrialEndDate, out Boolean? activeBiLevelTrial);

        void SetPatientsBilevelTrialCandidateStatus(int patientID, Boolean candidate, int companyID);

        Boolean CandidateForBiLevelTrial(int patientID);

        void ActivatePatient(int patientID, Boolean activate);

        /// <summary>
        /// Returns a bool; the second overload adds the acting user name and company id.
        /// </summary>
        bool AddContact(ContactData contact);

        bool AddContact(ContactData contact, string userName, int companyId);

        void AddNote(Note note);

        /// <summary>
        /// Three overloads: the contact alone, with a company id, or with both a user name and a
        /// company id.
        /// </summary>
        void AddPatientContact(ContactData patientContact);

        void AddPatientContact(ContactData patientContact, int companyId);

        void AddPatientContact(ContactData patientContact, string userName, int companyId);

        /// <summary>
        /// The two overloads differ only in whether the acting user name is passed.
        /// </summary>
        void AssignPatientToUser(int patientID, int userID, string userName);

        void AssignPatientToUser(int patientID, int userID);

        ClinicalUser GetClinicianByPatientID(int patientID);

        Physician GetSleepDoctorByPatientId(int patientId);

        IList<ContactData> GetContactsByPatient(int patientID);

        /// <summary>
        /// The second overload narrows a patient's contacts to one interaction; the questionnaire
        /// reads below follow the same pattern.
        /// </summary>
        IList<ContactData> GetContactsByPatient(int patientID, int interactionID);

        IList<FOSQData> GetFOSQuestionnaires(int patientID);

        IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID);

        IList<ESSData> GetESSQuestionnaires(int patientID);

        IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID);

        IList<FOSQData> GetFOSQuestionnaires(int patientID, int interactionID);

        IList<ShortFOSQData> GetShortFOSQuestionnaires(int patientID, int interactionID);

        IList<ESSData> GetESSQuestionnaires(int patientID, int interactionID);

        IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID);

        IList<CustomQuestionnaireInteractionData> GetCustomQuestionnaires(int patientID, int interactionID);

        IList<FollowUpFormData> GetFollowUpQuestionnaires(int patientID, int interactionID);

        IList<InteractionData> GetInteractionReportsByPatient(int patientID);

        PatientActiveData GetPatientActivationInteraction(int interactionID);

        PatientInactiveData GetPatientDeActivationInteraction(int interactionID);

        IList<Note> GetNotes(int patientId);

        /// <summary>
        /// Returns only a bool, not a patient object.
        /// </summary>
        bool GetPatientByGUID(Guid patientGUID);

        bool DoesPatientGuidExistByCompany(Guid patientGUID, int companyId);

        void AddFOSQ(FOSQData fosq);

        void AddShortFOSQ(ShortFOSQData shortfosq);

        void AddESS(ESSData ess);

        void AddFollowUp(FollowUpFormData fuf);

        void AddInteraction(InteractionData interactionBase);

        void AddInteraction(InteractionData interactionBase, string userName, int companyId);

        /// <summary>
        /// This overload runs with a caller-supplied IDbTransaction; another overload further down
        /// takes only the Guid.
        /// </summary>
        int GetInteractionIdByGuid(Guid interactionGuid, IDbTransaction transaction);

        PatientDemographics GetPatientDemographics(int patientID);

        Patient GetPatientDetail(int patientID, string userName);

        IList<PatientGroup> GetPatientGroups(int patientID, string userName);

        Person GetPerson(int personID);

        /// <summary>
        /// Searches by government id and user name, returns a bool and hands a Patient back through
        /// the out parameter.
        /// </summary>
        bool PatientExists(string governmentID, string userName, out Patient patient);

        AccessLevelCarrier<Patient> GetPatientDetailWAccessLvl(int patientID, string userName);

        /// <summary>
        /// Uses ref rather than out, so startOfDayHour, tzOffset and clinicianUserName must be
        /// initialized first, and since a ref argument need not be assigned, the passed values can
        /// survive the call.
        /// </summary>
        void GetPatientDetailsForNotifications(int patientId, ref int startOfDayHour, ref double tzOffset, ref string clinicianUserName);

        int GetPatientIDByPatientUUID(string patientUUID);

        IList<PatientBrief> GetPatientBriefByClinician(int clinicianId, PatientBriefFilterType filter);

        int GetPatientIDByGuid(Guid patientGuid);

        Guid GetPatientGUIDByID(int patientID);

        int GetPatientCompanyId(int patientId);

        /// <summary>
        /// GetPatientList has four overloads: an object filter value with per-scope counts returned
        /// as a dictionary, two paged forms with string filters, and a user-name form returning
        /// GenericListItem.
        /// </summary>
        IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, object filterValue, out IDictionary<PatientSearchType, int> scopeCounts);

        IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int recordCount);

        /// <summary>
        /// Adds a retrieveCountsOnly flag and returns both pageCount and recordCount.
        /// </summary>
        IList<PatientUsage> GetPatientList(PatientSearchType searchType, FilterType filterType, string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, bool retrieveCountsOnly, out int pageCount, out int recordCount);

        IList<PhysicianSearchResult> GetPatientPhysicianSearchResults(string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        /// <summary>
        /// The photo comes back typed as object, though it is stored from a byte array.
        /// </summary>
        object GetPatientPhoto(int patientID);

        IList<GenericListItem> GetPatientsAssignedToInsuranceProvider(int insProvID);

        IList<GenericListItem> GetPatientsAssignedToSleepLab(int sleepLabID);

        IList<GenericListItem> GetPatientsAssignedToOffice(int officeID);

        IList<GenericListItem> GetPatientsAssignedToPhysician(int physicianID);

        /// <summary>
        /// Takes no arguments, unlike the other GetPatientsAssignedTo lookups.
        /// </summary>
        IList<GenericListItem> GetPatientsAssignedToCompany();

        int GetPatientStartOfDayHour(int patientID);

        /// <summary>
        /// This InsertPatient returns an int, while the overload with a user name and company id
        /// returns void.
        /// </summary>
        int InsertPatient(Patient patient);

        void InsertPatient(Patient patient, string userName, int companyId);

        void SetPatientPhoto(int patientID, byte[] photo, string userName, int companyId);

        void SetPatientPhoto(int patientID, byte[] photo);

        /// <summary>
        /// Takes the patient plus a from and a to user id, in that order.
        /// </summary>
        void TransferPatient(int patientID, int fromUID, int toUID);

        void UnassignAllUsersFromPatient(int patientID);

        void UnassignPatientFromUser(int patientID, int userID);

        void UpdatePatient(Patient patient);

        string GetLastDeviceSNByPatient(int patientID);

        List<GenericListItem> GetPatientList(string username);

        AccessLevelTypes GetUserAccessLevelByPatientID(string username, int patientId);

        int GetInteractionIdByGuid(Guid interactionGuid);

        int GetPatientEDIStatus(Guid patientGUID);

        List<GenericListItem> GetPatientSearchList(string username);

        string GetLastTherapyDownloadDeviceSerialNumber(int patientId);

        void MakePatientBiLevelTrialActive(int patientID, int patientCompanyID);

        /// <summary>
        /// Returns void and delivers both the questions and the interaction's questionnaire info
        /// through out parameters.
        /// </summary>
        void GetQuestionnaireResponsesByInteraction(int interactionID, out List<CustomQuestion> questions, out CustomQuestionnaireInteractionData questionnaireInteractionInfo);

        /// <summary>
        /// Returns the questions and hands the template's name and version back through out
        /// parameters.
        /// </summary>
        List<CustomQuestion> GetQuestionnaireQuestionsAndTemplateInfo(int questionnaireTemplateID, out string templateName, out int templateVersion);

        /// <summary>
        /// The start time parameter is named as UTC, and the outcome is a
        /// CustomQuestionnaireSaveStatus rather than a bool.
        /// </summary>
        CustomQuestionnaireSaveStatus SaveQuestionnaireResponses(int questionnaireTemplateID, int patientID, IList<CustomQuestion> questions, DateTime utcQuestionnaireStartDateTime);

        /// <summary>
        /// Internal and external search share one signature: scope, the user's profile, paging, a
        /// GridView, a culture, whether to calculate the page count, and the visible columns, with
        /// the total returned through out results.
        /// </summary>
        List<PatientSearchResults> SearchInternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize, GridView view, int culture, bool calculatePageCount, out int results, IList<string> visibleColumns);

        List<PatientSearchResults> SearchExternalPatients(PatientSearchType searchType, UserPersonProfile thisUser, int page, int pageSize, GridView view, int culture, bool calculatePageCount, out int results, IList<string> visibleColumns);

        void UpdatePatientUsageScore(int patientId, int usageDays, float usagePercent);

        IList<PatientGroup> GetPatientGroupSearchResults(int companyID, string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        /// <summary>
        /// Takes the patient's group ids as a list and returns a bool.
        /// </summary>
        bool UpdatePatientGroupAssignment(int companyID, int patientID, IList<System.Int32> patientGroupIDs);

        /// <summary>
        /// Returns a bool, and the out value is a list, so it can carry more than one patient for a
        /// serial number.
        /// </summary>
        bool GetPatientByDeviceSerialNumber(string deviceSerialNumber, string userName, out List<PatientInfo> patientInfo);
    }
}
