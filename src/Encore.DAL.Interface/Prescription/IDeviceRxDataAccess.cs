/*
 * Declares device prescription storage. It covers loading by interaction Guid or ID, patient,
 * prescription ID or date, saving with history entries, and looking up device and mode database
 * IDs and summary values.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Prescription;
using Encore.EDI.DataContainers.Types.Interaction;

namespace Encore.DAL.Interface.Prescription
{
    public interface IDeviceRxDataAccess
    {
        /// <summary>
        /// Returns the previous prescription's serial number, mode and mode attribute through three
        /// out strings.
        /// </summary>
        void GetPreviousPrescriptionInfo(int patientID, int patientCompanyID, out string serialNumber, out string mode, out string modeAttribute);
        DeviceRxData LoadByInteractionGuid(Guid interactionGuid);
        DeviceRxData LoadByInteractionID(int interactionID);
        DeviceRxData LoadByPatientID(int patientID);
        DeviceRxData LoadByPrescriptionID(int prescriptionID);
        DeviceRxData LoadDevicePrescriptionSettingsByDate(DateTime prescriptionDate, int patientID);
        void InsertPrescriptionHistory(int prescriptionID, PrescriptionTypes prescriptionType, string userName);
        void UpdatedModemInfo(int modemEnalbedValue, string encoreID, int updatedCheckSum, int interactionID);
        int GetLastAssignedPatientByDeviceSerial(string deviceSerial);
        /// <summary>
        /// Saves the container together with a list of PrescriptionHistoryDT entries and a
        /// username.
        /// </summary>
        void Save(DeviceRxData dataContainer, string username, IList<PrescriptionHistoryDT> prescriptionHistories);
        bool DoesDeviceExist(string deviceCode);
        int GetDeviceDBID(string deviceCode);
        int GetTherapyModeDBID(string mode, string modeAttribute);
        /// <summary>
        /// secondaryUnitModeID is nullable, while unitModeID must be given.
        /// </summary>
        void UpdatePrescriptionSummaryValues(int patientID, decimal min, decimal max, bool autoRx, int unitModeID, int lastRxID, int? secondaryUnitModeID);
        int GetLatestPrescriptionID(int patientID, int patientCompanyID);
    }
}
