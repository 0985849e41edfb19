/*
 * Reads and edits patient equipment: masks, humidifiers, accessories, devices, unit and therapy
 * modes, device settings and supported types. Masks, humidifiers and accessories share one
 * Get/Add/Remove/Set pattern, where Add returns an int and Get and Remove take an integer id.
 * Equipment can also be looked up by description, with overloads that narrow the lookup by user
 * and company. Most lookup lists come back as GenericListItem collections.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface
{
    public interface IDeviceDataAccess
    {
        /// <summary>
        /// Returns an int rather than a bool, and its scope is the patient's company id.
        /// </summary>
        int DoesDeviceSerialExist(string serialNumber, int patientCompanyId);
        IList<GenericListItem> GetPatientsAssignedToEquipment(int deviceID);
        IList<GenericListItem> GetMasks(int patientId);
        IList<GenericListItem> GetHumidifiers(int patientID);
        /// <summary>
        /// The start and end times bound the period in which the last device model is sought.
        /// </summary>
        DeviceData GetLastDeviceModel(int patientId, DateTime startTime, DateTime endTime);
        IList<GenericListItem> GetUnitModes();
        /// <summary>
        /// Therapy modes are picked by a DeviceType value, while GetDevices below takes an integer
        /// unit mode id.
        /// </summary>
        IList<GenericListItem> GetTherapyModesByDevice(DeviceType deviceType);
        IList<GenericListItem> GetDevices(int unitModeID);
        IList<GenericListItem> GetOtherAccessories(int patientId);
        Humidifier GetHumidifier(int humidifierID);
        int AddHumidifier(Humidifier hum);
        void RemoveHumidifier(int humidifierID);
        void SetHumidifier(Humidifier hum);
        Mask GetMask(int maskID);
        int AddMask(Mask mask);
        void RemoveMask(int maskID);
        void SetMask(Mask mask);
        Accessory GetAccessory(int accessoryID);
        int AddAccessory(Accessory acc);
        void RemoveAccessory(int accessoryID);
        void SetAccessory(Accessory acc);
        IList<DeviceSetting> GetDeviceSettingsByPrescriptionID(int prescriptionID);
        IList<GenericListItem> GetDeviceSupportTypesByDeviceID(int deviceID);
        IList<GenericListItem> GetDeviceSupportTypesByDeviceCode(string deviceCode);
        /// <summary>
        /// The second overload drops the EquipmentType and takes only the user name.
        /// </summary>
        List<GenericListItem> GetEquipmentList(string username, EquipmentType eqType);
        List<GenericListItem> GetEquipmentList(string username);
        /// <summary>
        /// Three overloads differ in scope: type and description alone, plus a company id, or plus
        /// both a user name and a company id.
        /// </summary>
        EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, string userName, int companyId);
        EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription);
        EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, int companyID);
        void AddEquipment(EquipmentData equipment);
        /// <summary>
        /// Unlike AddEquipment, an update also needs the list type id.
        /// </summary>
        void UpdateEquipment(EquipmentData equipment, int listTypeID);
        string GetDeviceDescriptionByUnitModel(string unitModel);
        bool ExternalIDExists(string externalID, int listTypeID, string userName);
        /// <summary>
        /// Takes the mode and device type as strings plus a dual-mode flag and a sort-order flag,
        /// and returns a plain list of strings.
        /// </summary>
        IList<string> GetSupportedDevice(string mode, string deviceType, bool supportsDualMode, bool userDefinedSortOrder);
    }
}
