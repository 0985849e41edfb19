/*
 * Stores and serves device definitions and related text: encoding definitions by transport type
 * and version, schemas by key, serial number validation definitions and a translation, all
 * returned as strings. The insert methods register a device, its imported file, supported types,
 * models and modes. InsertSerialNumberValidationDefinition, InsertDevice and InsertImportedDevice
 * return an int, and the other inserts return nothing.
 */
using System.Collections.Generic;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface
{
    public interface IDeviceDefinitionDataAccess
    {
        string GetDeviceDefinition(string deviceKey);

        /// <summary>
        /// The major and minor versions are passed as strings, not numbers.
        /// </summary>
        string GetEncodingDefinition(string transportType, string majorVersion, string minorVersion);

        string GetTranslation();

        string GetSchema(string schemaKey);

        string GetSerialNumberValidationDefinition(string serialNumberType);

        /// <summary>
        /// companyID is nullable here and in the inserts below, so callers can pass null for it.
        /// </summary>
        IList<ImportedDevice> GetImportedDevices(string username, int? companyID);

        int InsertSerialNumberValidationDefinition(string serialNumberType, string serialNumberValidatorDefinition);

        /// <summary>
        /// sortOrder is also nullable, and the dual prescription flag is a plain bool.
        /// </summary>
        int InsertDevice(string username, int? companyID, string description, int? sortOrder, string deviceCode, string deviceDefinition, DeviceCategory deviceCategory, bool dualPrescriptionSupported);

        /// <summary>
        /// The device file travels as a raw byte array alongside the device id and code.
        /// </summary>
        int InsertImportedDevice(string username, int? companyID, int deviceID, string deviceCode, byte[] deviceFile);

        void InsertDeviceSupport(int deviceID, string deviceSupportType);

        void InsertDeviceModel(int deviceID, string unitModel, string username);

        /// <summary>
        /// Modes are keyed by device code string, whereas models are keyed by integer device id.
        /// </summary>
        void InsertDeviceMode(string deviceCode, string unitMode, string modeAttribute, string username);

        void UpdatePrescriptionTranslation(string encryptedTranslationsXmlString, string username);

        IList<string> GetCurrentSupportedGroups();
    }
}
