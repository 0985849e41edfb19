/*
 * Answers device support questions: country support per company, device codes from model numbers
 * or database IDs, valid media, therapy modes and enablement.
 */
using System.Collections.Generic;
using Encore.DataContainers.Prescription;
using Encore.MediaController.Common;

namespace Encore.DAL.Interface.Prescription
{
    public interface IDeviceSupportDataAccess
    {
        bool GetDeviceSupportedInCompanyCountry(string deviceCode, int companyID);
        string GetDeviceCodeFromUnitModelNumber(string modelNumber);
        IList<MCTransportTypes> GetValidMediaForDevice(string deviceID);
        IList<string> GetTherapyModes(string deviceCategory);
        IList<string> GetSupportedDevice(string mode, string deviceType, bool supportsDualMode, bool userDefinedSortOrder);
        string GetDeviceFromDBID(int DBID);
        /// <summary>
        /// Returns mode and mode attribute strings for one database ID through out parameters.
        /// </summary>
        void GetModeAndModeAttributeFromDBID(int DBID, out string mode, out string modeAttribute);
        DeviceMediaClass GetDeviceMediaClassByDeviceID(int deviceID);
        int GetDeviceDBIDFromDeviceCode(string deviceCode);
        /// <summary>
        /// Returns the device's database ID and its deleted and enabled flags through out
        /// parameters in one call.
        /// </summary>
        void GetDeviceEnabledInformation(string deviceCode, out int deviceID, out bool deleted, out bool enabled);
    }
}
