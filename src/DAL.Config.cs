/*
 * Reads and writes device, encoding, schema, translation and serial-number configuration by
 * calling named database commands through the command wrapper that DBEncore creates. Each method
 * follows the same path: create the command from a fixed name, add input parameters, add an output
 * parameter where a value comes back, execute, then read the output by name or walk the rows from
 * a data reader. Lookups return strings, the ID-returning inserts read the new ID from a two-byte
 * SmallInt output, and the two row readers build lists and call Disconnect in a finally block.
 * Every method catches any exception inside its try block and rethrows it as a DataAccessException
 * whose message names the operation, and often the arguments used.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

using Encore.SqlServer.Contract;
using Encore.DAL.Interface;
using Encore.Utilities;
using Encore.Exception;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Description: Class of DeviceDefinitionDataAccess using SQL Server as the Data Store.
    /// </summary>
    public class DeviceDefinitionDataAccess : DALBase, IDeviceDefinitionDataAccess
    {
        #region IDeviceDefinitionDataAccess Members

        /// <summary>
        /// Gets the DeviceDefinition for the specified device code.
        /// </summary>
        /// <param name="deviceKey"></param>
        /// <returns></returns>
        public string GetDeviceDefinition(string deviceKey)
        {
            string retVal = String.Empty;
            try
            {
                string spName = "GetDeviceDefinition";

                // The using block disposes the wrapper whether ExecuteNonQuery succeeds or throws,
                // and the catch below still receives the exception after disposal.
                using (ISqlCommandWrapper sqlCmdWrap = this.DBEncore.CreateCommand(spName))
                {
                    sqlCmdWrap.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceKey);
                    sqlCmdWrap.AddOutParameter("@DeviceDefinition", SqlDbType.NVarChar);

                    this.DBEncore.ExecuteNonQuery(sqlCmdWrap);
                    // The output value can only be read after ExecuteNonQuery has run, because the
                    // execution is what fills the out parameter. It is looked up by name without
                    // the @ prefix that was used when it was added.
                    retVal = sqlCmdWrap.GetParameterValue("DeviceDefinition").GetSafeString();
                }
            }
            catch (System.Exception ex)
            {
                // The device code goes into the message so a failed lookup can be traced to its
                // key, and the original exception is kept as the inner exception.
                throw new DataAccessException("Error getting the device defintion for device code: " + deviceKey, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the encoding definition for the transport type and major minor version specified.
        /// </summary>
        /// <param name="transportType"></param>
        /// <param name="majorVersion"></param>
        /// <param name="minorVersion"></param>
        /// <returns></returns>
        public string GetEncodingDefinition(string transportType, string majorVersion, string minorVersion)
        {
            // The transport type, major version and minor version are passed as lower case strings.
            transportType = transportType.ToLower();
            // These calls run before the try block, so a null argument raises
            // NullReferenceException directly rather than a DataAccessException. ToLower also
            // follows the current culture's casing rules.
            majorVersion = majorVersion.ToLower();
            minorVersion = minorVersion.ToLower();

            string retVal = String.Empty;
            try
            {
                string spName = "GetEncodingDefinition";

                using (ISqlCommandWrapper sqlCmdWrap = this.DBEncore.CreateCommand(spName))
                {
                    sqlCmdWrap.AddInParameter("@TransportType", SqlDbType.NVarChar, transportType);
                    sqlCmdWrap.AddInParameter("@MajorVersion", SqlDbType.NVarChar, majorVersion);
                    sqlCmdWrap.AddInParameter("@MinorVersion", SqlDbType.NVarChar, minorVersion);
                    sqlCmdWrap.AddOutParameter("@EncodingDefinition", SqlDbType.NVarChar);

                    this.DBEncore.ExecuteNonQuery(sqlCmdWrap);

                    retVal = sqlCmdWrap.GetParameterValue("EncodingDefinition").GetSafeString();
                }
            }
            catch (System.Exception ex)
            {
                // The message shows the lowercased values, because the arguments were reassigned
                // above. For example, inputs "USB", "2" and "A" appear as "usb, 2, a".
                throw new DataAccessException("Error getting the encoding defintion for: " + transportType + ", " + majorVersion + ", " +minorVersion, ex);

            }
            return retVal;

        }
	
        /// <summary>
        /// Gets the name-value translations for the prescription xml names
        /// These translations are in a encrypted xml string
        /// </summary>
        /// <returns></returns>
        public string GetTranslation()
        {
            //Call retrieve translations stored proc

            string retVal = String.Empty;
            try
            {
                string spName = "GetPrescriptionTranslation";

                using (ISqlCommandWrapper sqlCmdWrap = this.DBEncore.CreateCommand(spName))
                {
                    // There are no input parameters. The single stored translation comes back only
                    // through this output value, and it is returned in its stored form without any
                    // decryption here.
                    sqlCmdWrap.AddOutParameter("@PrescriptionTranslation", SqlDbType.NVarChar);

                    this.DBEncore.ExecuteNonQuery(sqlCmdWrap);

                    //Get the prescription translation
                    retVal = sqlCmdWrap.GetParameterValue("PrescriptionTranslation").GetSafeString();
                
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Error getting translations.", ex);
            }

            return retVal;
        }
	
        /// <summary>
        /// Gets the Xml schema for the specified schema key.
        /// </summary>
        /// <param name="schemaKey"></param>
        /// <returns></returns>
        public string GetSchema(string schemaKey)
        {
            string retVal = String.Empty;
            try
            {
                string spName = "GetPrescriptionXSDByType";

                using (ISqlCommandWrapper sqlCmdWrap = this.DBEncore.CreateCommand(spName))
                {
                    // The schema key is passed exactly as given, with no case change, unlike the
                    // encoding lookup.
                    sqlCmdWrap.AddInParameter("@PrescriptionXSDType", SqlDbType.NVarChar, schemaKey);
                    sqlCmdWrap.AddOutParameter("@PrescriptionXSD", SqlDbType.NVarChar);

                    this.DBEncore.ExecuteNonQuery(sqlCmdWrap);

                    //Get the prescription xsd
                    retVal = sqlCmdWrap.GetParameterValue("PrescriptionXSD").GetSafeString();
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Error getting schema for key: " + schemaKey, ex);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the definition (in xml) for the specified serial number type.
        /// </summary>
        /// <param name="serialNumberType"></param>
        /// <returns></returns>
        public string GetSerialNumberValidationDefinition(string serialNumberType)
        {
            string retVal = String.Empty;
            try
            {
                string spName = "GetSerialNumberValidationDefinition";

                using (ISqlCommandWrapper sqlCmdWrap = this.DBEncore.CreateCommand(spName))
                {
                    sqlCmdWrap.AddInParameter("@SerialNumberType", SqlDbType.NVarChar, serialNumberType);
                    sqlCmdWrap.AddOutParameter("@SerialNumberValidationDefinition", SqlDbType.NVarChar);

                    this.DBEncore.ExecuteNonQuery(sqlCmdWrap);
                    // Unlike the other lookups, the output is read with the @ prefix included,
                    // matching the name used when it was added.
                    retVal = sqlCmdWrap.GetParameterValue("@SerialNumberValidationDefinition").GetSafeString();
                }
            }
            catch (System.Exception)
            {
                throw new DataAccessException("Error getting serial number validation definition.");
            }

            return retVal;
        }

        /// <summary>
        /// Gets the list of imported devices.
        /// </summary>
        /// <returns></returns>
        public IList<ImportedDevice> GetImportedDevices(string username, int? companyID)
        {
            // The list starts empty, so a query that yields no rows returns an empty list rather
            // than null.
            IList<ImportedDevice> retVal = new List<ImportedDevice>();
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("GetImportedDevices"))
                {
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    // When companyID is null, the @CompanyID parameter is left off the command
                    // entirely instead of being sent as a database null.
                    if (companyID != null)
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader idr = this.DBEncore.GetDataReader(cmd))
                    {
                        // Each row becomes one ImportedDevice, added in reader order. DeviceFile
                        // is cast straight to byte[], so a database null in that column raises
                        // InvalidCastException; the catch wraps it, and the rows already collected
                        // are discarded.
                        while (idr.Read())
                        {
                            ImportedDevice imptDev = new ImportedDevice()
                            {
                                ImportedDeviceID = idr["ImportedDeviceID"].GetSafeInt(),
                                CompanyID = idr["CompanyID"].GetSafeInt(),
                                DeviceID  = idr["DeviceID"].GetSafeInt(),
                                DeviceCode  = idr["DeviceCode"].GetSafeString(),
                                DeviceFile = (byte[])idr["DeviceFile"]
                                
                            };

                            retVal.Add(imptDev);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retreive records from ImportedDevices", ex);
            }
            finally
            {
                // This runs after the reader and the command have been disposed by their using
                // blocks. It runs on both the success path and the failure path, so Disconnect is
                // called even while the wrapped exception propagates.
                this.DBEncore.Disconnect();
            }

            return retVal;
        }

        /// <summary>
        /// Inserts a serial number validation definition.
        /// </summary>
        /// <param name="serialNumberType"></param>
        /// <param name="serialNumberValidatorDefinition"></param>
        /// <returns></returns>
        public int InsertSerialNumberValidationDefinition(string serialNumberType, string serialNumberValidatorDefinition)
        {
            // The -1 is replaced on success. Any failure throws instead, so callers never receive
            // -1 from this method.
            int retVal = -1;
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("InsertSerialNumberValidationDefinition"))
                {
                    cmd.AddInParameter("@SerialNumberType", SqlDbType.NVarChar, serialNumberType);
                    cmd.AddInParameter("@SerialNumberValidatorDefinition", SqlDbType.NVarChar, serialNumberValidatorDefinition);
                    // The output is declared as SmallInt with size 2, so the new ID has to fit in
                    // a 16-bit value.
                    cmd.AddOutParameter("@SerialNumberValidationDefinitionID", SqlDbType.SmallInt, 2);

                    this.DBEncore.ExecuteNonQuery(cmd);
                    
                    // The boxed output must be exactly a short for this unboxing cast; a database
                    // null or any other type throws InvalidCastException, which is wrapped below.
                    // A returned 7, for example, comes back as int 7.
                    retVal = (short)cmd.GetParameterValue("@SerialNumberValidationDefinitionID");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into SerialNumberValidationDefinitions", ex);
            }
            return retVal;

        }
        /// <summary>
        /// Inserts the device into the Devices table.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="companyID"></param>
        /// <param name="description"></param>
        /// <param name="sortOrder"></param>
        /// <param name="deviceCode"></param>
        /// <param name="deviceDefinition"></param>
        /// <param name="deviceCategory"></param>
        /// <param name="dualPrescriptionSupported"></param>
        /// <returns></returns>
        public int InsertDevice(string username, int? companyID, string description, int? sortOrder, string deviceCode, string deviceDefinition, DeviceCategory deviceCategory, bool dualPrescriptionSupported)
        {
            // As in the other inserts, -1 never reaches the caller, because failure always throws.
            int retVal = -1;
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("InsertDevice"))
                {
                    // The optional companyID and sortOrder are sent only when they have values;
                    // otherwise those parameters are left off the command.
                    if (companyID != null)
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    if (sortOrder != null)
                        cmd.AddInParameter("@SortOrder", SqlDbType.Int, sortOrder);

                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@Description", SqlDbType.NVarChar, description);
                    cmd.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    cmd.AddInParameter("@DeviceDefinition", SqlDbType.NVarChar, deviceDefinition);
                    // The enum is sent as the text of its member name, not as its numeric value.
                    cmd.AddInParameter("@DeviceCategory", SqlDbType.NVarChar, deviceCategory.ToString());
                    cmd.AddInParameter("@DualPrescriptionSupported", SqlDbType.Bit, dualPrescriptionSupported);
                    // This output uses the same two-byte SmallInt as the other insert methods, so
                    // device IDs are limited to the short range.
                    cmd.AddOutParameter("@DeviceID", SqlDbType.SmallInt, 2);

                    this.DBEncore.ExecuteNonQuery(cmd);

                    // This is the same unboxing as in the serial-number insert. The short is
                    // widened to int for the return value, which matches the int deviceID that
                    // InsertDeviceSupport and InsertDeviceModel accept.
                    retVal = (short)cmd.GetParameterValue("@DeviceID");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into Devices", ex);
            }
            return retVal;
        }
        /// <summary>
        /// Inserts the device definition into the ImportedDevices table.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="companyID"></param>
        /// <param name="deviceID"></param>
        /// <param name="deviceCode"></param>
        /// <param name="deviceFile"></param>
        /// <returns></returns>
        public int InsertImportedDevice(string username, int? companyID, int deviceID, string deviceCode, byte[] deviceFile)
        {
            int retVal = -1;
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("InsertImportedDevice"))
                {
                    // A null companyID omits the parameter rather than sending a null, matching
                    // how InsertDevice and GetImportedDevices treat it.
                    if (companyID != null)
                        cmd.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    cmd.AddInParameter("@DeviceID", SqlDbType.Int, deviceID);
                    cmd.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    // The bytes are sent as VarBinary. GetImportedDevices reads a DeviceFile
                    // column back with a direct byte[] cast.
                    cmd.AddInParameter("@DeviceFile", SqlDbType.VarBinary, deviceFile);
                    cmd.AddOutParameter("@ImportedDeviceID", SqlDbType.SmallInt, 2);

                    this.DBEncore.ExecuteNonQuery(cmd);

                    // The new ID arrives as a SmallInt output and must unbox as a short. For
                    // example, an output of 12 returns int 12.
                    retVal = (short)cmd.GetParameterValue("@ImportedDeviceID");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into ImportedDevices", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Inserts a DeviceSupport record.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="deviceSupportType"></param>
        public void InsertDeviceSupport(int deviceID, string deviceSupportType)
        {
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("InsertDeviceSupport"))
                {
                    cmd.AddInParameter("@DeviceID", SqlDbType.Int, deviceID);
                    cmd.AddInParameter("@DeviceSupportType", SqlDbType.NVarChar, deviceSupportType);

                    // No output is read, so the only signal of success is returning without an
                    // exception.
                    this.DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into DeviceSupport", ex);
            }
        }

        /// <summary>
        /// Inserts a device model relation
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="unitModel"></param>
        /// <param name="username"></param>
        public void InsertDeviceModel(int deviceID, string unitModel, string username)
        {
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("InsertDeviceModel"))
                {
                    // The device is identified by its numeric ID here, and the model name is
                    // passed as text.
                    cmd.AddInParameter("@DeviceID", SqlDbType.Int, deviceID);
                    cmd.AddInParameter("@UnitModel", SqlDbType.NVarChar, unitModel);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);

                    this.DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into DeviceModel", ex);
            }
        }
        /// <summary>
        /// Inserts a device mode relation
        /// </summary>
        /// <param name="deviceCode"></param>
        /// <param name="unitMode"></param>
        /// <param name="modeAttribute"></param>
        /// <param name="username"></param>
        public void InsertDeviceMode(string deviceCode, string unitMode, string modeAttribute, string username)
        {
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("InsertDeviceMode"))
                {
                    // The mode is keyed by deviceCode rather than a numeric device ID. unitMode
                    // and modeAttribute are sent under the shorter names @Mode and @Attribute.
                    cmd.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    cmd.AddInParameter("@Mode", SqlDbType.NVarChar, unitMode);
                    cmd.AddInParameter("@Attribute", SqlDbType.NVarChar, modeAttribute);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);

                    this.DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into DeviceMode", ex);
            }
        }
        /// <summary>
        /// Replaces the stored prescription translation.
        /// </summary>
        /// <param name="encryptedTranslationsXmlString"></param>
        /// <param name="username"></param>
        public void UpdatePrescriptionTranslation(string encryptedTranslationsXmlString, string username)
        {
            try
            {
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("ReplacePrescriptionTranslation"))
                {
                    // The string is stored as passed, and this method performs no encryption
                    // itself. GetTranslation reads a value under the same PrescriptionTranslation
                    // parameter name.
                    cmd.AddInParameter("@PrescriptionTranslation", SqlDbType.NVarChar, encryptedTranslationsXmlString);
                    cmd.AddInParameter("@UserName", SqlDbType.NVarChar, username);

                    this.DBEncore.ExecuteNonQuery(cmd);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert a record into PrescriptionTranslation", ex);
            }
        }


        /// <summary>
        /// Returns list of all supported groups.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetCurrentSupportedGroups()
        {
            IList<string> supportedGroups = new List<string>();
            try
            {
                // The command takes no parameters, and every row it returns is examined.
                using (ISqlCommandWrapper cmd = this.DBEncore.CreateCommand("GetOptionalPrescriptionFeatures"))
                {
                    using (IDataReader idr = this.DBEncore.GetDataReader(cmd))
                    {
                        while (idr.Read())
                        {
                            string group = idr["SupportedFeature"].GetSafeString();
                            // Null or empty values are skipped, but the check runs before
                            // trimming. "  Dual  " is added as "Dual", while a value of only
                            // spaces passes the check and is added as an empty string. Duplicates
                            // are kept.
                            if (!string.IsNullOrEmpty(group))
                                supportedGroups.Add(group.Trim());
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                throw new DataAccessException("Could not get the list of supported groups.", ex);
            }
            finally
            {
                // As in GetImportedDevices, this runs after both using blocks have disposed the
                // reader and the command, on success and on failure alike.
                this.DBEncore.Disconnect();
            }

            return supportedGroups;
        }
        #endregion 
    }   // Class DeviceDefinitionDataAccess.
}   // end namespace Encore.DAL.SQLServer.
