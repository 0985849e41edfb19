/*
 * Declares reads that put a company's list items into lists the caller creates: patients, offices,
 * sleep labs, clinicians, clinical assistants, users, physicians, equipment and insurance
 * providers. Each call returns void and receives its list by value. The caller's reference
 * therefore stays the same, and only the list's contents can change. Sleep labs, physicians,
 * equipment and insurance providers each have two overloads. One takes a plain item type, and the
 * other takes a ...2 item type together with an EncoreListItemSerializationVersion.
 */
using System;
using System.Collections.Generic;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.Insurance;
using Encore.EDI.DataContainers.Types.People;
using Encore.EDI.DataContainers.Types.Prescription;

namespace Encore.DAL.Interface.Entity
{
    public interface IEntityDataAccess
    {
        /// <summary>
        /// This overload adds a list of office Guids to the company scope; the one below takes the
        /// company alone.
        /// </summary>
        void GetPatientList(int companyId, List<Guid> officeGuids, List<PatientListItem> patientList, EncoreListItemSerializationVersion serializationVersion);

        void GetPatientList(int companyId, List<PatientListItem> patientList, EncoreListItemSerializationVersion serializationVersion);

        void GetOfficeList(int companyId, List<OfficeListItem> officeList, EncoreListItemSerializationVersion serializationVersion);

        void GetSleepLabList(int companyId, List<SleepLabListItem> sleepLabList);

        void GetSleepLabList(int companyId, List<SleepLabListItem2> sleepLabList, EncoreListItemSerializationVersion serializationVersion);

        /// <summary>
        /// Clinicians follow the same pattern as patients, with and without office Guids.
        /// </summary>
        void GetClinicianList(int companyId, List<Guid> officeGuids, List<ClinicianListItem> clinicianList, EncoreListItemSerializationVersion serializationVersion);

        void GetClinicianList(int companyId, List<ClinicianListItem> clinicianList, EncoreListItemSerializationVersion serializationVersion);

        void GetClinicalAssistantList(int companyId, List<ClinicalAssistantListItem> clinicalAssistantList, EncoreListItemSerializationVersion serializationVersion);

        void GetUserList(int companyId, List<UserListItem> userList, EncoreListItemSerializationVersion serializationVersion);

        /// <summary>
        /// This overload has no serialization version argument, unlike the PhysicianListItem2
        /// overload.
        /// </summary>
        void GetPhysicianList(int companyId, List<PhysicianListItem> physicianList);

        void GetPhysicianList(int companyId, List<PhysicianListItem2> physicianList, EncoreListItemSerializationVersion serializationVersion);

        void GetEquipmentList(int companyId, List<EquipmentListItem> equipmentList);

        void GetEquipmentList(int companyId, List<EquipmentListItem2> equipmentList, EncoreListItemSerializationVersion serializationVersion);

        void GetInsuranceProviderList(int companyId, List<InsuranceProviderListItem> insuranceProviderList);

        void GetInsuranceProviderList(int companyId, List<InsuranceProviderListItem2> insuranceProviderList, EncoreListItemSerializationVersion serializationVersion);
    }
}
