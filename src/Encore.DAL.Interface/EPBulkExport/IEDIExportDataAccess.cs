/*
 * Declares the reads behind an EDI bulk export: patients, their notes, interactions, reminders,
 * prescriptions, therapy and waveform data, and the reference entities they map to. Many reads
 * come as overload pairs, one scoped by a company ID and one by a list of IDs. Many calls also
 * carry a dbMajorVersion and dbMinorVersion pair. Per-patient reads mostly return a dictionary
 * from an int key to a list of containers, so one call serves many keys at once.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Entity;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.DeviceData;
using Encore.EDI.DataContainers.Types.Insurance;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.People;
using Encore.EDI.DataContainers.Types.Prescription;
using Encore.EDI.DataContainers.Types.Reminder;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;

namespace Encore.DAL.Interface.EPBulkExport
{
    /// <summary>
    /// Reads what an EDI bulk export sends: patients, their interactions and prescriptions, and the reference data they point to.
    /// </summary>
    public interface IEDIExportDataAccess
    {
        /// <summary>
        /// GetAll takes only the company, while the overload below also takes a list of physician
        /// IDs; both keep the version pair.
        /// </summary>
        IList<Physician> GetAllPhysicianDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<Physician> GetPhysicianDataContainers(IList<int> physicianIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// Mapping lists take patient IDs rather than entity IDs, alongside the company and version
        /// pair.
        /// </summary>
        IList<FacilityMapping> GetSleepLabMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<SleepLab> GetAllSleepLabDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<SleepLab> GetSleepLabDataContainers(IList<int> sleepLabIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<FacilityMapping> GetInsuranceProviderMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<InsuranceProvider> GetAllInsuranceProviderDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<InsuranceProvider> GetInsuranceProviderDataContainers(IList<int> insuranceProviderIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// Unlike the other mapping lists, this one takes no version pair.
        /// </summary>
        IList<PatientMapping> GetPatientMappingList(IList<int> patientIDs, int companyID);

        /// <summary>
        /// This returns a single count for the company rather than any containers.
        /// </summary>
        int GetExpressMappingPatientCount(int companyID);

        IDictionary<int, IList<NoteDT>> GetNotes(int companyID);

        /// <summary>
        /// This overload takes only IDs and no company ID, unlike GetNotes(int).
        /// </summary>
        IDictionary<int, IList<NoteDT>> GetNotes(IList<int> patientIDS);

        IDictionary<int, IList<AccessoryPrescriptionDT>> GetEquipmentPrescriptions(int companyID, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// The ID overload keeps the version pair but drops the company ID.
        /// </summary>
        IDictionary<int, IList<AccessoryPrescriptionDT>> GetEquipmentPrescriptions(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// This takes one patient ID and no version pair, and it returns a flat list rather than a
        /// dictionary.
        /// </summary>
        IList<AccessoryPrescriptionDT> GetEquipmentPrescriptions_DataDrivenConversion(int patientID);

        TherapyDownloadsDT GetPatientTherapyData(int patientID, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// The result nests an int key, then a uint key, then the list of channels stored under it.
        /// </summary>
        IDictionary<int, IDictionary<uint, List<Channel>>> GetWaveFormData(int patientID, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// This takes any IEnumerable&lt;int&gt;, where the other ID-based reads take an
        /// IList&lt;int&gt;, and it returns a single EntitySettings for all of them.
        /// </summary>
        EntitySettings GetEntitySettings(IEnumerable<int> patientIDsToGetSettingsFor);

        /// <summary>
        /// This read takes no company, patient or version argument.
        /// </summary>
        IList<AutoIQTrialStatusDT> GetAutoIQTrialStatusData();

        IDictionary<int, IList<DownloadPrescriptionLinkDT>> GetPatientDownloadPrescriptionLinks(int companyID);

        /// <summary>
        /// This ID overload keeps the company ID, unlike most of the other ID overloads here.
        /// </summary>
        IDictionary<int, IList<DownloadPrescriptionLinkDT>> GetPatientDownloadPrescriptionLinks(IList<int> patientIDs, int companyID);

        /// <summary>
        /// Like GetAutoIQTrialStatusData, this read takes no arguments at all.
        /// </summary>
        IList<DeviceStatusDT> GetDeviceStatusData();

        /// <summary>
        /// Both calls take only a company ID and return a single string.
        /// </summary>
        string GetOfficeAdminUserForCompany(int companyID);

        string GetClinicianForCompany(int companyID);

        /// <summary>
        /// The company-scoped FOSQ read has its own name here, beside
        /// GetFosqInteractions(IList&lt;int&gt;).
        /// </summary>
        IDictionary<int, IList<FOSQDT>> GetExpressFosqInteractions(int companyID);

        IDictionary<int, IList<FOSQDT>> GetFosqInteractions(IList<int> patientIDS);

        IDictionary<int, IList<ESSDT>> GetESSInteractions(int companyId);

        IDictionary<int, IList<ESSDT>> GetESSInteractions(IList<int> patientIDS);

        IDictionary<int, IList<ShortFOSQDT>> GetShortFosqInteractions(int companyId);

        IDictionary<int, IList<ShortFOSQDT>> GetShortFosqInteractions(IList<int> patientIDS);

        /// <summary>
        /// Patient contacts keep the version pair in both overloads.
        /// </summary>
        IDictionary<int, IList<PatientContactDT>> GetPatientContacts(int companyID, int dbMajorVersion, int dbMinorVersion);

        IDictionary<int, IList<PatientContactDT>> GetPatientContacts(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion);

        IDictionary<int, IList<PhoneInComplianceDT>> GetPhoneInComplianceInteractions(int companyID);

        IDictionary<int, IList<PhoneInComplianceDT>> GetPhoneInComplianceInteractions(IList<int> patientIDS);

        IDictionary<int, IList<ComplianceVICDT>> GetComplianceVICInteractions(int companyID);

        IDictionary<int, IList<ComplianceVICDT>> GetComplianceVICInteractions(IList<int> patientIDS);

        IDictionary<int, IList<ComplianceVIC90DT>> GetComplianceVIC90Interactions(int companyID);

        IDictionary<int, IList<ComplianceVIC90DT>> GetComplianceVIC90Interactions(IList<int> patientIDS);

        IDictionary<int, IList<ReminderDT>> GetReminders(int companyID);

        IDictionary<int, IList<ReminderDT>> GetReminders(IList<int> patientIDS);

        IDictionary<int, IList<ReminderInteractionDT>> GetReminderInteractions(int companyID);

        IDictionary<int, IList<ReminderInteractionDT>> GetReminderInteractions(IList<int> patientIDS);

        /// <summary>
        /// The dictionary values are plain DateTime lists rather than containers.
        /// </summary>
        IDictionary<int, IList<DateTime>> GetComplianceInactiveDays(int companyID);

        IDictionary<int, IList<DateTime>> GetComplianceInactiveDays(IList<int> patientIDS);

        IDictionary<int, IList<InteractionBaseDT>> GetInteractionStubs(int companyID);

        IDictionary<int, IList<InteractionBaseDT>> GetInteractionStubs(IList<int> patientIDS);

        /// <summary>
        /// Both overloads return InteractionBaseDT lists, so callers get base-typed interactions.
        /// </summary>
        IDictionary<int, IList<InteractionBaseDT>> GetDevicePrescriptions(int companyID, int dbMajorVersion, int dbMinorVersion);

        IDictionary<int, IList<InteractionBaseDT>> GetDevicePrescriptions(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// This takes one patient ID and no version pair, but unlike the equipment variant it still
        /// returns a dictionary.
        /// </summary>
        IDictionary<int, IList<InteractionBaseDT>> GetDevicePrescriptions_DataDrivenConversion(int patientID);

        /// <summary>
        /// Equipment is read for a whole company only.
        /// </summary>
        IList<Equipment> GetAllEquipmentDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<AccessoryMapping> GetAccessoryMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<FacilityMapping> GetOfficeMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<Office> GetAllOfficeDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<Office> GetOfficeDataContainers(IList<int> officeIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<ClinicianMapping> GetClinicianMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<Clinician> GetAllClinicianDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<Clinician> GetClinicianDataContainers(IList<int> clinicianIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<ClinicalAssistantMapping> GetClinicalAssistantMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<ClinicalAssistant> GetAllClinicalAssistantDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<ClinicalAssistant> GetClinicalAssistantDataContainers(IList<int> clinicalAssistantIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<UserMapping> GetUserMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<User> GetAllUserDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<User> GetUserDataContainers(IList<int> userIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        IList<PhysicianMapping> GetPhysicianMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion);

        /// <summary>
        /// The company-scoped selection takes the same interaction date filter as GetPatientDelta
        /// below.
        /// </summary>
        IList<PatientSelection> GetPatientSelection(int companyID, DateTime PatientInteractionDateFilter);

        /// <summary>
        /// The delta is scoped by exportTime and takes no company ID.
        /// </summary>
        IList<PatientSelection> GetPatientDelta(DateTime exportTime, DateTime PatientInteractionDateFilter);

        /// <summary>
        /// Each int key maps to a single PatientDT rather than a list.
        /// </summary>
        IDictionary<int, PatientDT> GetPatients(IList<int> patientIDS, int dbMajorVersion, int dbMinorVersion);

        IDictionary<int, PatientDT> GetPatients(int companyID, int dbMajorVersion, int dbMinorVersion);
    }
}
