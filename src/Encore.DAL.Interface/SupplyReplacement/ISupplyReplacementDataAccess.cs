/*
 * Declares data access for supply replacement. It covers company settings, offices, insurance
 * providers, patients awaiting info or expected later, outreach, orders and their statistics,
 * notifications, equipment and queued mask prescriptions. Reads filter by PatientSearchType and
 * often by a realtime flag and a month count. Updates take lists of containers, and the count
 * methods return an int for a list of IDs or Guids.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.SR;

namespace Encore.DAL.Interface.SupplyReplacement
{
    public interface ISupplyReplacementDataAccess
    {
        SRCompany GetSupplyReplacementCompanySettings(int companyID);

        List<SROutreachEngineAccount> GetSROutreachEngineAccounts();

        List<SROffice> GetSupplyReplacementOffices();

        List<SRInsuranceProvider> GetSupplyReplacementInsuranceProviders();

        /// <summary>
        /// numRowsToGet must be given here, while the next two methods take a nullable month count
        /// instead.
        /// </summary>
        List<SRPatientNeedInfo> GetPatientsAwaitingInfoEntry(PatientSearchType patientFilter, SRPatientSearchType srPatientSearchType, bool isRealTime, int numRowsToGet);

        List<SRPatientNeedInfo> GetPatientsExpectedInFuture(PatientSearchType patientFilter, SRPatientSearchType srPatientSearchType, bool isRealTime, int? numMonths);

        List<SRPatientOutreach> GetPatientOutreachByCompany(bool activeOnly, PatientSearchType patientFilter, bool isRealTime, int? numMonths);

        List<SRPatientOutreachWithDetails> GetPatientOutreachDetailsByCompany(bool activeOnly, PatientSearchType patientFilter);

        List<SRPatientOutreachWithDetails> GetPatientOutreachDetailsByCompany(bool activeOnly, PatientSearchType patientFilter, DateTime startDate, DateTime endDate);

        /// <summary>
        /// numMonths defaults to -12 when omitted. A two-argument call such as
        /// GetOrdersByCompanyID(true, filter) binds to the date-range overload below, because this
        /// overload needs isRealTime.
        /// </summary>
        List<SROrder> GetOrdersByCompanyID(bool newAndPendingOnly, PatientSearchType patientFilter, bool isRealTime, int? numMonths = -12);

        List<SROrder> GetOrdersByCompanyID(bool newAndPendingOnly, PatientSearchType patientFilter, DateTime? startDate = null, DateTime? endDate = null);

        List<SRMonthlyOrderStatistics> GetOrderStatisticsByCompanyID(int numberOfMonths);

        List<SRMonthlyOutreachStatistic> GetPatientOutreachStatsByCompanyID(int numberOfMonths);

        /// <summary>
        /// Overloaded by element type: SREligibilityInfo here, and SROutreach outcomes in the
        /// second UpdatePatientEligibility.
        /// </summary>
        void UpdatePatientEligibility(List<SREligibilityInfo> eligibilityInfoList);

        void UpdateOrderInformation(List<SROrderInfo> orders);

        void UpdateOutreachInformation(List<SROutreach> outreachesList);

        void UpdatePatientEligibility(List<SROutreach> updatedOutcomes);

        void ModifyInsuranceProvidersExtInfo(List<SRInsuranceProvider> insuranceProviders);

        void ModifyOfficesExtInfo(List<SROffice> offices);

        void EnableCompanyForSR(SRCompany srCompany);

        void UpdateCompanyExtInfo(SRCompany changes);

        List<SRNotification> GetSupplyReplacementClinicalNotifications(int numMonths);

        List<SRNotification> GetSupplyReplacementOrderNotifications(int numMonths);

        List<SRWeeklyOutreachStatistics> GetWeeklyOutreachStatistics(DateTime startDate, DateTime endDate);

        void DeleteNotification(Guid notificationGUID);

        int GetOfficesInCompanyCount(List<Guid> officeGUIDs);

        int GetInsuranceProvidersInCompanyCount(List<Guid> insuranceProviderGUIDs);

        /// <summary>
        /// These overloads accept int patient IDs or patient Guids; GetPatientIDsUsingGuids returns
        /// SRPatient rows for a list of Guids.
        /// </summary>
        int GetUserPatientAccessCount(List<int> patientIDs);

        int GetUserPatientAccessCount(List<Guid> patientGUIDs);

        List<SRPatient> GetPatientIDsUsingGuids(List<Guid> patientGUIDs);

        List<SREquipment> GetEquipmentList(int companyID, EquipmentType equipmentType);

        void UpdateEquipments(int companyID, List<SREquipment> equipments);

        SRMedicareSurveyResponse GetMedicareSurveyByPatientOutreachGUID(Guid PatientOutreachGUID);

        List<SRInsuranceProvider> GetSupplyReplacementInsuranceProviders(int companyId);

        List<SRInsuranceProvider> GetSupplyReplacementInsuranceProvidersWithOutSettings();

        /// <summary>
        /// queueID defaults to 0 when omitted; DeleteQueueMask takes the same int queue ID.
        /// </summary>
        bool AddUpdateQueueMaskPrescription(SRPatientMaskPrescription prescription, int orderID, string username, int queueID = 0);

        bool DeleteQueueMask(int queueID);

        List<SRPatientMaskPrescription> GetQueueItems(int companyID, int orderID);

        List<SRIneligiblePatient> GetIneligiblePatients(PatientSearchType patientFilter);
    }
}
