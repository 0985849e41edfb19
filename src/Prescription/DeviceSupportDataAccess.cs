namespace Encore.DAL.SQLServer.Prescription
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Threading;

    using Encore.Exception;
    using Encore.DAL.SQLServer;
    using Encore.DAL.Interface.Prescription;
    using Encore.SqlServer.Contract;
    using Encore.DataContainers.Prescription;
    using Encore.Utilities;
    using Encore.DataContainers;
    using Encore.MediaController.Common;

    /// <summary>
    /// Data access for all calls relating to the supporting of devices
    /// </summary>
    public class DeviceSupportDataAccess : DALBase, IDeviceSupportDataAccess
    {
        /// <summary>
        /// This will return the answer as to whether a device is available for the given Company's Respiratory Care Center Country
        /// </summary>
        /// <param name="deviceCode">Device id of the device</param>
        /// <param name="companyID">Id of the company to get the device supported information for based on the company's Country</param>
        /// <returns>If true then the device is supported in the company's country</returns>
        public bool GetDeviceSupportedInCompanyCountry(string deviceCode, int companyID)
        {
            // Stays false if the procedure leaves the output bit null, so an unknown device or
            // company reads as unsupported.
            var deviceSupportedInCountry = false;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceSupportedInCompanyCountry"))
                {
                    sqlCommand.AddInParameter("@DeviceCode", System.Data.SqlDbType.NVarChar, deviceCode);
                    // The company id is bound as NVarChar even though it is an int, so the
                    // procedure receives its text form.
                    sqlCommand.AddInParameter("@CompanyID", System.Data.SqlDbType.NVarChar, companyID);
                    sqlCommand.AddOutParameter("@DeviceSupportedInCountry", System.Data.SqlDbType.Bit);
                    DBEncore.ExecuteNonQuery(sqlCommand);
                    // GetSafeBoolean turns a null or DBNull output into false instead of throwing,
                    // which keeps the "not supported" default.
                    deviceSupportedInCountry = Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@DeviceSupportedInCountry"));
                }
            }
            catch (System.Exception e)
            {
                // Every failure, including command creation, is wrapped so callers only need to
                // handle DataAccessException.
                throw new Encore.Exception.DataAccessException(string.Format("Could not get device supported in country for deivce {0} and company {1}.", deviceCode, companyID.ToString()), e);
            }

            return deviceSupportedInCountry;
        }

        /// <summary>
        /// Method used to retrieve device code for a unit model number
        /// </summary>
        /// <param name="modelNumber">
        /// The unit model number used to retrieve the device code
        /// </param>
        /// <returns>
        /// The device code for the particular unit model number
        /// </returns>
        public string GetDeviceCodeFromUnitModelNumber(string modelNumber)
        {
            // An empty string, not null, comes back when the model number has no match.
            var deviceCode = string.Empty;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceCodeByModelNumber"))
                {
                    sqlCommand.AddInParameter("@ModelNumber", SqlDbType.NVarChar, modelNumber);
                    // The output parameter is declared without a size.
                    sqlCommand.AddOutParameter("@DeviceCode", SqlDbType.NVarChar);
                    DBEncore.ExecuteNonQuery(sqlCommand);
                    // A DBNull output becomes an empty string through GetSafeString.
                    deviceCode = Utility.GetSafeString(sqlCommand.GetParameterValue("@DeviceCode"));
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not get device code for unit model number " + modelNumber, e);
            }

            return deviceCode;
        }

        /// <summary>
        /// Method used to retrieve media transport supported by device
        /// </summary>
        /// <param name="deviceID">The device id to determine media transport support</param>
        /// <returns>A list of media clients that device supports</returns>
        public IList<MCTransportTypes> GetValidMediaForDevice(string deviceID)
        {
            // Returns an empty list, never null, when the device has no support rows.
            IList<MCTransportTypes> validMedias = new List<MCTransportTypes>();

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceSupportTypesByDeviceCode"))
                {
                    sqlCommand.AddInParameter("@DeviceCode", System.Data.SqlDbType.NVarChar, deviceID);
                    // The connection opened by the reader is released by Disconnect in the finally
                    // block, whether or not reading succeeds.
                    using (var dataReader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (dataReader.Read())
                        {
                            // Each row maps one numeric support type to a transport; a duplicate
                            // row adds the same transport twice.
                            int deviceSupportTypeId = Utility.GetSafeInt(dataReader["DeviceSupportTypeID"]);
                            switch (deviceSupportTypeId)
                            {
                                case 1:
                                    validMedias.Add(MCTransportTypes.USBMD);
                                    break;
                                case 2:
                                    validMedias.Add(MCTransportTypes.Cellular);
                                    break;
                                case 3:
                                    validMedias.Add(MCTransportTypes.WiFi);
                                    break;
                                // Any id other than 1, 2 or 3, including 0 from a null column, is
                                // treated as a CF card.
                                default:
                                    // if it doesn't match the rest, then it must be CF Card.
                                    validMedias.Add(MCTransportTypes.CFCard);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not device support types for device " + deviceID, e);
            }
            finally
            {
                // Runs on both success and failure so the shared connection is not left open after
                // reading.
                DBEncore.Disconnect();
            }

            return validMedias;
        }

        /// <summary>
        /// This method is repsonsible for getting unit modes
        /// </summary>
        /// <param name="deviceCategory">
        /// the device category used to query for unit modes for
        /// </param>
        /// <returns>
        /// return a list of unit modes for the specified device category
        /// </returns>
        public IList<string> GetTherapyModes(string deviceCategory)
        {
            // Rows are added in the order the procedure returns them; an unknown category yields
            // an empty list.
            IList<string> modes = new List<string>();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetUnitModesByDeviceCategory"))
                {
                    sqlCommand.AddInParameter("@Category", SqlDbType.NVarChar, deviceCategory);
                    using (var dataReader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (dataReader.Read())
                        {
                            modes.Add(Utility.GetSafeString(dataReader["Mode"]));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve unit modes for device category: " + deviceCategory, e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return modes;
        }

        /// <summary>
        /// This method is responsible for getting supported devices
        /// </summary>
        /// <param name="mode">
        /// the mode used to find the device for
        /// </param>
        /// <param name="deviceType">
        /// the device type used to find the device for
        /// </param>
        /// <param name="supportsDualMode">
        /// boolean flag to indicate whether device is supported in dual mode
        /// </param>
        /// <param name="userDefinedSortOrder">
        /// The flag to indicate whether to sort the devices based on user defined order.
        /// </param>
        /// <returns>
        /// If of supported deviceCodes
        /// </returns>
        public IList<string> GetSupportedDevice(string mode, string deviceType, bool supportsDualMode, bool userDefinedSortOrder)
        {
            IList<string> supportDevices = new List<string>();
            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDevicesByUnitModeAndDualSupport"))
                {
                    sqlCommand.AddInParameter("@Mode", SqlDbType.NVarChar, mode);
                    sqlCommand.AddInParameter("@DeviceCategory", SqlDbType.NVarChar, deviceType);

                    // False is sent as null rather than 0, so the dual-support filter is only
                    // applied when dual mode is requested.
                    if (supportsDualMode)
                    {
                        sqlCommand.AddInParameter("@DualPrescriptionSupported", SqlDbType.TinyInt, supportsDualMode);
                    }
                    else
                    {
                        sqlCommand.AddInParameter("@DualPrescriptionSupported", SqlDbType.TinyInt, null);
                    }

                    // The flag chooses a column name for the procedure to sort by: the stored
                    // SortOrder or the Description text.
                    if (userDefinedSortOrder)
                    {
                        sqlCommand.AddInParameter("@SortBy", SqlDbType.VarChar, "SortOrder");
                    }
                    else
                    {
                        sqlCommand.AddInParameter("@SortBy", SqlDbType.VarChar, "Description");
                    }

                    // The current thread principal's name is passed, so results depend on who is
                    // signed in on this thread.
                    sqlCommand.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    
                    using (var dataReader = DBEncore.GetDataReader(sqlCommand))
                    {
                        while (dataReader.Read())
                        {
                            supportDevices.Add(Utility.GetSafeString(dataReader["DeviceCode"]));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve supported devices.", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return supportDevices;
        }

        /// <summary>
        /// This method is responsible for getting device from DBID
        /// </summary>
        /// <param name="DBID">
        /// the DBID to get the device for
        /// </param>
        /// <returns>
        /// device code
        /// </returns>
        public string GetDeviceFromDBID(int DBID)
        {
            // Empty string is returned when no device has this id.
            string device = string.Empty;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceCodeByID"))
                {
                    sqlCommand.AddInParameter("@DeviceID", SqlDbType.Int, DBID);
                    using (var dataReader = DBEncore.GetDataReader(sqlCommand))
                    {
                        // Only the first row is read; any further rows are ignored.
                        if (dataReader.Read())
                        {
                            device = Utility.GetSafeString(dataReader["DeviceCode"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve the device code for the given database Id: " + DBID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return device;
        }

        /// <summary>
        /// This method is responsible for getting mode and mode attribute from a DBID
        /// </summary>
        /// <param name="DBID">
        /// the DBID to get the mode and mode attribute for
        /// </param>
        /// <param name="mode">
        /// the mode gotten from the DBID
        /// </param>
        /// <param name="modeAttribute">
        /// the mode attribute gotten from the DBID
        /// </param>
        public void GetModeAndModeAttributeFromDBID(int DBID, out string mode, out string modeAttribute)
        {
            // Outputs are set before the try so they hold empty strings if no row is found.
            mode = string.Empty;
            modeAttribute = string.Empty;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetModeAndAttributeByID"))
                {
                    sqlCommand.AddInParameter("@UnitModeID", SqlDbType.Int, DBID);
                    using (var dataReader = DBEncore.GetDataReader(sqlCommand))
                    {
                        // If the id matches nothing, both mode and attribute stay empty.
                        if (dataReader.Read())
                        {
                            mode = Utility.GetSafeString(dataReader["Mode"]);
                            modeAttribute = Utility.GetSafeString(dataReader["Attribute"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not retrive the mode and mode attribute for the given Id:" + DBID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// This method is responible for getting the Device Media Class with the DeviceID as arguement
        /// </summary>
        /// <param name="deviceID">the device id</param>
        /// <returns>DeviceMediaClass Enum Data sructure</returns>
        public DeviceMediaClass GetDeviceMediaClassByDeviceID(int deviceID)
        {
            // NotAssigned is only a starting value; once the call succeeds it is always replaced
            // by the cast below.
            DeviceMediaClass deviceMediaClass = DeviceMediaClass.NotAssigned;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceMediaClassByDeviceID"))
                {
                    sqlCommand.AddInParameter("@DeviceID", SqlDbType.Int, deviceID);
                    sqlCommand.AddOutParameter("@DeviceMediaClassID", SqlDbType.TinyInt);
                    DBEncore.ExecuteNonQuery(sqlCommand);

                    // The name is read without the "@" prefix, unlike the parameter declaration
                    // above.
                    int retVal = Utility.GetSafeInt(sqlCommand.GetParameterValue("DeviceMediaClassID"));

                    // The cast does not check the value, so an id with no matching enum member
                    // still becomes a DeviceMediaClass; null maps to 0.
                    deviceMediaClass = (DeviceMediaClass)retVal;
                }
            }
            catch (System.Exception e)
            {

                throw new Encore.Exception.DataAccessException("Could not retrieve device media class by device id. Device ID is : " + deviceID, e);
            }

            return deviceMediaClass;
        }

        /// <summary>
        /// This method is responsible for getting the device DBID from the device code
        /// </summary>
        /// <param name="deviceCode">
        /// the device code used to get the device DBID
        /// </param>
        /// <returns>
        /// device DBID
        /// </returns>
        public int GetDeviceDBIDFromDeviceCode(string deviceCode)
        {
            // Zero is returned when the device code is not found and the output stays null.
            int deviceDBID = 0;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceIDByDeviceCode"))
                {
                    sqlCommand.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    // The output is TinyInt, so only ids from 0 to 255 can come back through it.
                    sqlCommand.AddOutParameter("@DeviceID", SqlDbType.TinyInt);
                    DBEncore.ExecuteNonQuery(sqlCommand);

                    deviceDBID = Utility.GetSafeInt(sqlCommand.GetParameterValue("DeviceID"));
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException("Could not retrieve device id by device code. Device code is : " + deviceCode, e);
            }

            return deviceDBID;
        }

        /// <summary>
        /// Determines the enabled state of the device which is a combination of the CompanyDevice enabled
        /// state and the CompanyPrescription setting.
        /// </summary>
        /// <param name="deviceCode">The device code used to get the enabled state.</param>
        /// <param name="deviceID">Returns the deviceID as it is a PK to the unenabled records.</param>
        /// <param name="deleted">Returns the deleted flag which is an override meaning prescriptions
        /// are never allowed regardless of the companyPrescription settings.</param>
        /// <param name="enabled">The resulting state of the device.</param>
        public void GetDeviceEnabledInformation(string deviceCode, out int deviceID, out bool deleted, out bool enabled)
        {
            deviceID = 0;
            deleted = false;
            enabled = false;

            try
            {
                using (var sqlCommand = DBEncore.CreateCommand("GetDeviceEnabledInformation"))
                {
                    sqlCommand.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    // The company comes from the instance's CompanyID, not from a parameter, so
                    // the result is scoped to the caller's company.
                    sqlCommand.AddInParameter("@CompanyID", SqlDbType.Int, this.CompanyID);
                    sqlCommand.AddOutParameter("@DeviceID", SqlDbType.TinyInt);
                    sqlCommand.AddOutParameter("@Deleted", SqlDbType.TinyInt);
                    sqlCommand.AddOutParameter("@Enabled", SqlDbType.TinyInt);
                    DBEncore.ExecuteNonQuery(sqlCommand);

                    // Unlike the two flags below, the device id is read by its name without the
                    // "@" prefix.
                    deviceID = Utility.GetSafeInt(sqlCommand.GetParameterValue("DeviceID"));
                    deleted = Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@Deleted"));
                    // Callers should check deleted first, because it overrides enabled and means
                    // prescriptions are never allowed.
                    enabled = Utility.GetSafeBoolean(sqlCommand.GetParameterValue("@Enabled"));
                }
            }
            catch (System.Exception e)
            {
                throw new Encore.Exception.DataAccessException(
                    "Could not retrieve device information for device code: " + deviceCode, e);
            }
        }
    }
}
