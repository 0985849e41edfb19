/*
 * Reads and writes device and equipment records through named stored procedures: patient equipment
 * lists, device models, therapy and unit modes, device support types, and mask, humidifier,
 * accessory and generic equipment rows. Every method follows the same pattern. It creates a
 * command with DBEncore.CreateCommand and adds named parameters, often the class's Username and
 * CompanyID. It then runs the command as a data reader, a DataTable or a non-query, and maps the
 * results into GenericListItem, DeviceData, equipment objects or plain values. Any exception is
 * rethrown as DataAccessException with the original as its inner exception. Only the methods that
 * read through a data reader call DBEncore.Disconnect in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.Exception;
using Zentevik.Obtedex.TherapyDataContainers;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Holds no state of its own. Every method depends on the DBEncore, Username and CompanyID
    /// members it uses but does not declare, so results depend on how those are set for the current
    /// instance. The regions group methods by the data-access interface they serve.
    /// </summary>
    public class DeviceDataAccess : DALBase, IDeviceDataAccess
    {
        #region Constructors
        /// <summary>
        /// Does nothing; the connection wrapper and user context this class relies on are not set
        /// here.
        /// </summary>
        public DeviceDataAccess()
        {
        }
        #endregion

        #region IDevicesDataAccess Members

        /// <summary>
        /// Returns an int rather than a bool. The value is 0 when GetDuplicateDeviceSerial yields
        /// no rows; otherwise it is the PatientID column of the first row, converted with
        /// Utility.GetSafeInt. Any rows after the first are ignored, so if a serial matches several
        /// patients, only the one the procedure lists first is reported.
        /// </summary>
        public int DoesDeviceSerialExist(string serialNumber, int patientCompanyId)
        {
            // Stays 0 when the result table is empty, which is what callers receive for a serial
            // with no match.
            int patientId = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDuplicateDeviceSerial"))
                {
                    // The match itself is decided by the procedure; this method only sends the
                    // user, the patient's company and the serial as given, with no trimming or
                    // null check.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@PatientCompanyID", SqlDbType.Int, patientCompanyId);
                    command.AddInParameter("@SerialNumber", SqlDbType.NVarChar, serialNumber);

                    // GetDataTable loads the whole result before the row count is checked, and the
                    // using block disposes the table afterwards.
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if(dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];
                            patientId = Utility.GetSafeInt(dr["PatientID"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Wrapping means callers catch a single exception type whether the failure came
                // from the connection, the procedure or the PatientID conversion.
                throw new DataAccessException("Could not get duplicate device serial", e);
            }
            return patientId;
        }

        /// <summary>
        /// Builds one GenericListItem per returned row, with DataID taken from PatientID and
        /// DataValue formatted as "LastName, FirstName". If no patient is linked, the result is an
        /// empty list, never null.
        /// </summary>
        public IList<GenericListItem> GetPatientsAssignedToEquipment(int deviceID)
        {
            IList<GenericListItem> patients = new List<GenericListItem>();
            try
            {
                // The deviceID argument is sent under the procedure's @EquipmentID parameter name,
                // so equipment and device ids share the same key here.
                using (var command = DBEncore.CreateCommand("GetPatientsAssignedToEquipment"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, deviceID);

                    // The reader is forward-only, so rows are mapped as they are read; the reader
                    // and command are disposed by their using blocks before the finally block
                    // disconnects.
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID=Utility.GetSafeInt(dr["PatientID"]);
                            // For example, LastName "L" and FirstName "F" give "L, F"; each part
                            // passes through Utility.GetSafeString before formatting.
                            item.DataValue = string.Format("{0}, {1}", Utility.GetSafeString(dr["LastName"]), Utility.GetSafeString(dr["FirstName"]));
                            patients.Add(item);
                        }

                    }

                }
            }
            catch (System.Exception e)
            { throw new DataAccessException("Could not retrieve patient info for device " + deviceID.ToString(), e); }
            finally
            {
                // Runs on both success and failure, after the reader and command have been
                // disposed.
                DBEncore.Disconnect();
            }
            return patients;
        }

        /// <summary>
        /// Returns the patient's mask equipment as GenericListItem pairs of EquipmentID and
        /// Description. An empty list means the procedure returned no rows; it is never null.
        /// </summary>
        public IList<GenericListItem> GetMasks(int patientId)
        {
            IList<GenericListItem> masks = new List<GenericListItem>();
            try
            {
                using (var command = DBEncore.CreateCommand("GetEquipmentByType"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The mask, humidifier and accessory lists each pass their EquipmentType member
                    // to the same procedure.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, EquipmentType.Mask);
                    // The patient id narrows GetEquipmentByType to that patient's equipment;
                    // GetEquipmentList calls the same procedure without this parameter.
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            // The EquipmentID/Description pairing matches the other
                            // GetEquipmentByType readers, so items from any of them can be shown
                            // in the same list control.
                            item.DataID = Utility.GetSafeInt(dr[@"EquipmentID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            masks.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve mask list", e);
            }
            finally
            {
                // Disconnects even when the procedure fails partway through reading.
                DBEncore.Disconnect();
            }

            return masks;
        }

        /// <summary>
        /// Same flow as GetMasks with the humidifier type and its own error text. The result is an
        /// empty list when the patient has no humidifiers.
        /// </summary>
        public IList<GenericListItem> GetHumidifiers(int patientID)
        {
            IList<GenericListItem> humidifiers = new List<GenericListItem>();

            try
            {
                using (var command = DBEncore.CreateCommand("GetEquipmentByType"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The enum member is passed as the value of an Int parameter; GetEquipmentList
                    // casts explicitly instead, but both send the member's integer value.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, EquipmentType.Humidifier);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr[@"EquipmentID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            humidifiers.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve humidifier list", e);
            }
            finally 
            {
                DBEncore.Disconnect();
            }

            return humidifiers;
        }

        /// <summary>
        /// Reads every returned row, and each row overwrites the same DeviceData fields, so the row
        /// the procedure returns last is the one that survives. With no rows, the result is a
        /// freshly constructed DeviceData with whatever defaults that type sets, never null.
        /// </summary>
        public DeviceData GetLastDeviceModel(int patientId,DateTime startTime,DateTime endTime)
        {
            DeviceData deviceData = new DeviceData();
            try
            {
                // No Username is sent, unlike most patient-scoped reads here; only the patient and
                // the time window filter the procedure.
                using (var command = DBEncore.CreateCommand("GetLastDeviceModel"))
                {
                    command.AddInParameter(@"@PatientID", SqlDbType.Int, patientId);
                    command.AddInParameter(@"@StartTime", SqlDbType.DateTime, startTime);
                    command.AddInParameter(@"@EndTime", SqlDbType.DateTime, endTime);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            // A DBNull DeviceID sets Type to 0 and takes the description of
                            // DeviceType.UndefinedDevice. Any other value is converted to an int,
                            // cast to DeviceType, and described through
                            // Utility.ConvertEnumToString, so an id outside the enum still becomes
                            // a DeviceType value.
                            if (dr[@"DeviceID"] != System.DBNull.Value)
                            {
                                deviceData.Type = (DeviceType)Utility.GetSafeInt(dr[@"DeviceID"]);
                                deviceData.Description = Utility.ConvertEnumToString(deviceData.Type);
                            }
                            else
                            {
                                //Get the generic device description, when the device is not available in
                                //Device table
                                deviceData.Type = 0;
                                deviceData.Description = Utility.ConvertEnumToString(DeviceType.UndefinedDevice);
                            }
                            // Model, serial and firmware are read from every row whether or not
                            // DeviceID was null, so they always come from the same row as the
                            // type.
                            deviceData.Model = Utility.GetSafeString(dr[@"UnitModel"]);
                            deviceData.SerialNumber = Utility.GetSafeString(dr[@"UnitSerial"]);
                            //Get the device firmware version of the patient linked device
                            deviceData.DeviceFirmwareVersion = Utility.GetSafeString(dr[@"DeviceFirmwareVersion"]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve last device model", ex);
            }
            finally
            {
                 // Disconnects on both the normal and the exception path.
                 DBEncore.Disconnect();
            }

            return deviceData;
        }

        /// <summary>
        /// Takes no arguments and sends no parameters, not even Username, so every caller gets the
        /// same full list of UnitModeID/Description pairs.
        /// </summary>
        public IList<GenericListItem> GetUnitModes()
        {
            IList<GenericListItem> modes = new List<GenericListItem>();
            try
            {
                using (var command = DBEncore.CreateCommand("GetUnitModes"))
                {     
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr["UnitModeID"]);
                            item.DataValue = Utility.GetSafeString(dr["Description"]);
                            modes.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve unit mode list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return modes;
        }


        public IList<GenericListItem> GetTherapyModesByDevice(DeviceType deviceType)
        {
            IList<GenericListItem> modes = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetTherapyModesByDevice"))
                {
                    // No Username is sent; the mode list depends only on the device type.
                    command.AddInParameter("@DeviceID", SqlDbType.Int, deviceType);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr[@"UnitModeID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            modes.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            { throw new DataAccessException("Could not retrieve therapy modes", e); }
            finally
            {
                DBEncore.Disconnect();
            }
            return modes;
        }


        /// <summary>
        /// This is the reverse of GetTherapyModesByDevice: it takes a unit mode id and returns the
        /// devices that support it. Although the local list is called modes, each item's DataID is
        /// a DeviceID.
        /// </summary>
        public IList<GenericListItem> GetDevices(int unitModeID)
        {
            IList<GenericListItem> modes = new List<GenericListItem>();
            try
            {
                using (var command = DBEncore.CreateCommand("GetDevicesByMode"))
                {
                    // unitModeID is sent unchecked; a value with no matching rows simply yields an
                    // empty list.
                    command.AddInParameter("@UnitModeID", SqlDbType.Int, unitModeID);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr[@"DeviceID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            modes.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The mode id is included in the message so the failing lookup can be identified
                // from the exception alone.
                throw new DataAccessException("Could not retrieve devices for mode " + unitModeID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return modes;
        }

        /// <summary>
        /// Gets the list of other accessories for the given patient.
        /// </summary>
        /// <returns></returns>
        public IList<GenericListItem> GetOtherAccessories(int patientId)
        {
            // Same flow as GetMasks and GetHumidifiers with the accessory type; an empty list
            // means the patient has none.
            IList<GenericListItem> accessories = new List<GenericListItem>();
            try
            {
                using (var command = DBEncore.CreateCommand("GetEquipmentByType"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // Only this type value distinguishes the result from the mask and humidifier
                    // lists.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, EquipmentType.Accessory);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr[@"EquipmentID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            accessories.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve other accessories list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return accessories;
        }

        #endregion

        #region IHumidifierDataAccess Members

        /// <summary>
        /// Loads one equipment row by id through GetEquipmentByID and copies ID, Description and
        /// ExternalId into a new Humidifier. When no row matches, the returned object keeps its
        /// constructed defaults instead of being null. The procedure receives only the id, so which
        /// equipment class is filled is decided by which of GetHumidifier, GetMask or GetAccessory
        /// is called.
        /// </summary>
        public Humidifier GetHumidifier(int humidifierID)
        {
            Humidifier h = new Humidifier();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentByID"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, humidifierID);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            h.ID = Utility.GetSafeInt(row["EquipmentID"]);
                            h.Description = Utility.GetSafeString(row["Description"]);
                            h.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve humidifier detail", e);
            }
            return h;
        }

        /// <summary>
        /// Validates the argument, inserts through InsertEquipment, returns the new EquipmentID,
        /// and writes the GUID returned by the procedure back onto hum.EquipmentGuid. The caller's
        /// object is therefore modified as well as the value returned.
        /// </summary>
        public int AddHumidifier(Humidifier hum)
        {
            // A null humidifier is rejected before any command is created, so no database work
            // starts.
            ArgumentValidator.CheckForNullReference(hum, "hum");

            int humidifierID = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertEquipment"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // The GUID parameter is added only when hum carries a non-empty GUID. In
                    // either case, hum.EquipmentGuid is afterwards replaced by the
                    // @EquipmentGUIDout value.
                    if (!hum.EquipmentGuid.Equals(Guid.Empty))
                    {
                        command.AddInParameter("@EquipmentGUID", SqlDbType.UniqueIdentifier, hum.EquipmentGuid);
                    }
                    // The company comes from the class's CompanyID, not from the humidifier
                    // object.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, hum.Description);
                    // Type is sent as a TinyInt, so its integer value must fit that column type.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, hum.Type);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, hum.ExternalId);
                    command.AddInParameter("@SortOrder", SqlDbType.Int, hum.SortOrder);
                    // Sizes 4 and 16 are the byte widths of SQL int and uniqueidentifier.
                    command.AddOutParameter("@EquipmentID", SqlDbType.Int, 4);
                    command.AddOutParameter("@EquipmentGUIDout", SqlDbType.UniqueIdentifier, 16);
                    DBEncore.ExecuteNonQuery(command);
                    // Output parameters can be read only after ExecuteNonQuery has run; before
                    // that they hold no procedure result.
                    humidifierID = Utility.GetSafeInt(command.GetParameterValue("EquipmentID"));
                    hum.EquipmentGuid = Utility.GetSafeGuid(command.GetParameterValue("EquipmentGUIDout"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert humidifier", e);
            }
            return humidifierID;
        }

        /// <summary>
        /// Deletes one equipment row by id through DeleteEquipment, sending Username along, and
        /// returns nothing. RemoveMask and RemoveAccessory run the same procedure and differ only
        /// in their error messages.
        /// </summary>
        public void RemoveHumidifier(int humidifierID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteEquipment"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, humidifierID);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                // The id is included in the message so a failed delete can be traced to its row.
                throw new DataAccessException("Could not delete humidifier " + humidifierID.ToString(), e);
            }
        }

        /// <summary>
        /// Updates only Description and ExternalId for the row whose id is hum.ID, through
        /// UpdateHumidifier. Type, sort order and GUID on the object are not sent, so this call
        /// cannot change them.
        /// </summary>
        public void SetHumidifier(Humidifier hum)
        {
            // A null argument is rejected before the command is built.
            ArgumentValidator.CheckForNullReference(hum, "hum");

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateHumidifier"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, hum.ID);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, hum.Description);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, hum.ExternalId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update humidifier", e);
            }
        }

        #endregion

        #region IMaskDataAccess Members

        /// <summary>
        /// Same single-row load as GetHumidifier: missing ids give a Mask with default fields, not
        /// null.
        /// </summary>
        public Mask GetMask(int maskID)
        {
            Mask m = new Mask();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentByID"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, maskID);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            m.ID = Utility.GetSafeInt(row["EquipmentID"]);
                            m.Description = Utility.GetSafeString(row["Description"]);
                            m.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve mask detail", e);
            }
            return m;
        }

        /// <summary>
        /// Same insert sequence as AddHumidifier: it returns the new EquipmentID and overwrites
        /// mask.EquipmentGuid with the GUID from the output parameter.
        /// </summary>
        public int AddMask(Mask mask)
        {
            ArgumentValidator.CheckForNullReference(mask, "mask");

            int maskID = 0;
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertEquipment"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // A mask with an empty GUID sends no @EquipmentGUID parameter at all.
                    if (!mask.EquipmentGuid.Equals(Guid.Empty))
                    {
                        command.AddInParameter("@EquipmentGUID", SqlDbType.UniqueIdentifier, mask.EquipmentGuid);
                    }
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, mask.Description);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, mask.Type);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, mask.ExternalId);
                    command.AddInParameter("@SortOrder", SqlDbType.Int, mask.SortOrder);
                    command.AddOutParameter("@EquipmentID", SqlDbType.Int, 4);
                    command.AddOutParameter("@EquipmentGUIDout", SqlDbType.UniqueIdentifier, 16);
                    DBEncore.ExecuteNonQuery(command);
                    // Read after execution; this is the id callers need for later GetMask, SetMask
                    // or RemoveMask calls.
                    maskID = Utility.GetSafeInt(command.GetParameterValue("EquipmentID"));
                    mask.EquipmentGuid = Utility.GetSafeGuid(command.GetParameterValue("EquipmentGUIDout"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert mask", e);
            }
            return maskID;
        }

        /// <summary>
        /// Deletes by id through the shared DeleteEquipment procedure; it returns nothing and
        /// throws DataAccessException on failure.
        /// </summary>
        public void RemoveMask(int maskID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteEquipment"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, maskID);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete mask " + maskID.ToString(), e);
            }
        }

        /// <summary>
        /// Sends only ID, Description and ExternalId to UpdateMask; the other mask properties are
        /// left as stored.
        /// </summary>
        public void SetMask(Mask mask)
        {
            ArgumentValidator.CheckForNullReference(mask, "mask");

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateMask"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, mask.ID);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, mask.Description);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, mask.ExternalId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update mask", e);
            }
        }
        #endregion

        #region IAccessoryDataAccess Members

        /// <summary>
        /// Same single-row load as GetHumidifier and GetMask; an unknown id yields an Accessory
        /// with default fields.
        /// </summary>
        public Accessory GetAccessory(int accessoryID)
        {
            Accessory a = new Accessory();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentByID"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, accessoryID);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            a.ID = Utility.GetSafeInt(row["EquipmentID"]);
                            a.Description = Utility.GetSafeString(row["Description"]);
                            a.ExternalId = Utility.GetSafeString(row["ExternalId"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve accessory detail", e);
            }
            return a;
        }

        public int AddAccessory(Accessory acc)
        {
            ArgumentValidator.CheckForNullReference(acc, "acc");
            int index = 0;
            try
            {

                using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertEquipment"))
                {
                    // The GUID is passed only when acc already carries a non-empty one.
                    if (!acc.EquipmentGuid.Equals(Guid.Empty))
                    {
                        command.AddInParameter("@EquipmentGUID", SqlDbType.UniqueIdentifier, acc.EquipmentGuid);
                    }
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);  
                    command.AddInParameter("@Description", SqlDbType.NVarChar, acc.Description);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, acc.Type);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, acc.ExternalId);
                    command.AddInParameter("@SortOrder", SqlDbType.Int, acc.SortOrder);
                    command.AddOutParameter("@EquipmentID", SqlDbType.Int, 4);
                    command.AddOutParameter("@EquipmentGUIDout", SqlDbType.UniqueIdentifier, 16);
                    DBEncore.ExecuteNonQuery(command);
                    // The new id is taken from the output parameter after the insert has run.
                    index = Utility.GetSafeInt(command.GetParameterValue("EquipmentID"));
                    acc.EquipmentGuid = Utility.GetSafeGuid(command.GetParameterValue("EquipmentGUIDout"));

                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert accessory", e);
            }
            return index;
        }

        /// <summary>
        /// Deletes by id through DeleteEquipment with the class's Username.
        /// </summary>
        public void RemoveAccessory(int accessoryID)
        {
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("DeleteEquipment"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, accessoryID);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);  
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not delete accessory " + accessoryID.ToString(), e);
            }
        }

        /// <summary>
        /// Sends ID, Description and ExternalId to UpdateAccessory; type, GUID and sort order are
        /// not part of the update.
        /// </summary>
        public void SetAccessory(Accessory acc)
        {
            ArgumentValidator.CheckForNullReference(acc, "acc");
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("UpdateAccessory"))
                {
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, acc.ID);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, acc.Description);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, acc.ExternalId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update accessory", e);
            }
        }

        #endregion

        #region IOtherEquipment Members

        /// <summary>
        /// Returns one DeviceSetting per row of GetPrescriptionSettingsData, each built from the
        /// settings definition id and the raw Value column. A prescriptionID of 0 skips the query
        /// and returns an empty list, although the finally block still calls Disconnect.
        /// </summary>
        public IList<DeviceSetting> GetDeviceSettingsByPrescriptionID(int prescriptionID)
        {
            IList<DeviceSetting> deviceSettings = new List<DeviceSetting>();
            // Declared outside the loop and reassigned for each row; every row still gets its own
            // DeviceSetting instance.
            DeviceSetting deviceSetting = null;

            try
            {
                // Zero is treated as "no prescription", so no command is created for it; negative
                // ids are still sent to the procedure.
                if (prescriptionID != 0)
                {
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPrescriptionSettingsData"))
                    {
                        command.AddInParameter("@Username", SqlDbType.NVarChar, Username);  
                        command.AddInParameter("@PrescriptionID", SqlDbType.Int, prescriptionID);
                        using (var dr = DBEncore.GetDataReader(command))
                        {
                            while (dr.Read())
                            {
                                // Value is passed as the reader's raw object without conversion,
                                // so a database null reaches the DeviceSetting constructor as
                                // DBNull.Value.
                                deviceSetting = new DeviceSetting(Utility.GetSafeInt(dr["PrescriptionSettingsDefinitionID"]), dr["Value"]);
                                deviceSettings.Add(deviceSetting);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The prescription id is included in the message to identify which lookup failed.
                throw new DataAccessException("Could not retrieve device settings for prescription " + prescriptionID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceSettings;
        }

        #endregion

        #region Device Support Types Methods

        /// <summary>
        /// Lists the support types for a numeric device id as DeviceSupportTypeID/Description
        /// pairs. The result is an empty list when the device has none.
        /// </summary>
        public IList<GenericListItem> GetDeviceSupportTypesByDeviceID(int deviceID)
        {
            IList<GenericListItem> deviceSupportTypes = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDeviceSupportTypesByDeviceID"))
                {
                    // Sends only the device id, with no Username or company.
                    command.AddInParameter("@DeviceID", SqlDbType.Int, deviceID);        
 
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr["DeviceSupportTypeID"]);
                            item.DataValue =  Utility.GetSafeString(dr["Description"]);
                            deviceSupportTypes.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not device support types for device " + deviceID.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceSupportTypes;
        }

        /// <summary>
        /// The same lookup keyed by device code.
        /// </summary>
        public IList<GenericListItem> GetDeviceSupportTypesByDeviceCode(string deviceCode)
        {
            // Same lookup as GetDeviceSupportTypesByDeviceID, keyed by the device code string.
            // deviceCode is not checked for null; string concatenation in the error message turns
            // a null into an empty string.
            IList<GenericListItem> deviceSupportTypes = new List<GenericListItem>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDeviceSupportTypesByDeviceCode"))
                {
                    // The code is sent as given, with no trimming or case change.
                    command.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    
 
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID =Utility.GetSafeInt(dr["DeviceSupportTypeID"]);
                            item.DataValue =  Utility.GetSafeString(dr["Description"]);
                            deviceSupportTypes.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retreive device support types for device " + deviceCode, e);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceSupportTypes;
        }


        #endregion

        #region Generic Equipment Methods
        /// <summary>
        /// Retrieve the list of equipment of the given type
        /// </summary>
        /// <returns></returns>
        public List<GenericListItem> GetEquipmentList(string username, EquipmentType eqType)
        {
            // Lists equipment of one type for an explicitly passed username rather than the
            // class's Username, with no patient filter. It returns a concrete List instead of
            // IList.
            List<GenericListItem> humidifiers = new List<GenericListItem>();

            try
            {
                using (var command = DBEncore.CreateCommand("GetEquipmentByType"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    // The explicit int cast sends the enum's numeric value.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, (int)eqType);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr[@"EquipmentID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            humidifiers.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // The type name in the message comes from the enum's ToString, which gives the
                // member name or its number when the value has no member.
                throw new DataAccessException("Could not retrieve equipment list for type " + eqType.ToString(), e);
            }
            finally
            {
                DBEncore.Disconnect();
            }


            return humidifiers;
        }

        /// <summary>
        /// Retrieve the list of equipment of all types
        /// </summary>
        /// <returns></returns>
        public List<GenericListItem> GetEquipmentList(string username)
        {
            // Lists equipment of every type for the given username by sending SQL NULL as the
            // type.
            List<GenericListItem> humidifiers = new List<GenericListItem>();

            try
            {
                using (var command = DBEncore.CreateCommand("GetEquipmentByType"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    // DBNull.Value is passed explicitly so the parameter exists with a SQL NULL
                    // value, rather than being left off.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, DBNull.Value);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            GenericListItem item = new GenericListItem();
                            item.DataID = Utility.GetSafeInt(dr[@"EquipmentID"]);
                            item.DataValue = Utility.GetSafeString(dr[@"Description"]);
                            humidifiers.Add(item);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve equipment list", e);
            }
            finally
            {
                DBEncore.Disconnect();
            }


            return humidifiers;
        }

        /// <summary>
        /// Retrieve an equipment item by its type and description
        /// </summary>
        /// <returns></returns>
        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, string userName, int companyId)
        {
            // Finds one equipment row by type and exact description for a user and company. Unlike
            // GetHumidifier and its siblings, it returns null when no row matches, so callers must
            // check the result.
            EquipmentData equipmentData = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentByDescription"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, equipmentType);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, equipmentDescription);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            // The type comes from the argument rather than the row, so the
                            // object's type always matches what the caller asked for.
                            equipmentData = new EquipmentData(equipmentType);
                            equipmentData.ID = Utility.GetSafeInt(row["EquipmentID"]);
                            // Description is copied from the argument rather than the row, so the
                            // returned text is exactly what the caller passed in.
                            equipmentData.Description = equipmentDescription;
                            equipmentData.ExternalId = Utility.GetSafeString(row["ExternalID"]);
                            // The GUID is read from the row, giving the caller the stored
                            // identifier needed by AddEquipment-style inserts that pass a GUID.
                            equipmentData.EquipmentGuid = Utility.GetSafeGuid(row["EquipmentGUID"]);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not get equipment by description", e);
            }

            return equipmentData;
        }

        /// <summary>
        /// Retrieve an equipment item by its type and description
        /// </summary>
        /// <returns></returns>
        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription)
        {
            // Fills in the class's Username and CompanyID and delegates to the four-argument
            // overload.
            return GetEquipmentByDescription(equipmentType, equipmentDescription, Username, CompanyID);
        }

        /// <summary>
        /// Retrieve an equipment item by its type and description
        /// </summary>
        /// <returns></returns>
        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, int companyID)
        {
            // Uses the class's Username but the caller's company id.
            return GetEquipmentByDescription(equipmentType, equipmentDescription, Username, companyID);
        }

        /// <summary>
        /// Insert an equipment item and populate its Id and GUID
        /// </summary>
        public void AddEquipment(EquipmentData equipment)
        {
            // Inserts an EquipmentData and writes the new ID and GUID back onto the object instead
            // of returning them. Unlike the mask and humidifier inserts, it sends the Deleted flag
            // and no SortOrder.
            ArgumentValidator.CheckForNullReference(equipment, "equipment");

            try
            {
                using (var command = DBEncore.CreateCommand("InsertEquipment"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    // An empty GUID leaves the parameter off; a preset GUID is sent so the row can
                    // be created under a known identifier.
                    if (!equipment.EquipmentGuid.Equals(Guid.Empty))
                    {
                        command.AddInParameter("@EquipmentGUID", SqlDbType.UniqueIdentifier, equipment.EquipmentGuid);
                    }
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    // Trim removes leading and trailing whitespace before storing. A null
                    // Description throws inside the try and so surfaces as DataAccessException.
                    command.AddInParameter("@Description", SqlDbType.NVarChar, equipment.Description.Trim());
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, equipment.Type);
                    command.AddInParameter("@Deleted", SqlDbType.Bit, equipment.Deleted);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, equipment.ExternalId);
                    command.AddOutParameter("@EquipmentID", SqlDbType.Int, 4);
                    command.AddOutParameter("@EquipmentGUIDout", SqlDbType.UniqueIdentifier, 16);
                    // Both output values are read only after this call; equipment.ID and
                    // EquipmentGuid are unchanged if the insert throws.
                    DBEncore.ExecuteNonQuery(command);                    
                    equipment.ID = Utility.GetSafeInt(command.GetParameterValue("EquipmentID"));
                    equipment.EquipmentGuid = Utility.GetSafeGuid(command.GetParameterValue("@EquipmentGUIDout"));
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not insert equipment", e);
            }
        }

        /// <summary>
        /// Update equipment item
        /// </summary>
        /// <returns>void</returns>
        public void UpdateEquipment(EquipmentData equipment, int listTypeID)
        {
            // Updates only ExternalId for the given EquipmentID within the class's CompanyID.
            // Description, type and the Deleted flag on the object are not sent, so this call
            // leaves them as stored.
            ArgumentValidator.CheckForNullReference(equipment, "equipment");

            try
            {
                using (var command = DBEncore.CreateCommand("UpdateEquipment"))
                {
                    // CompanyID comes from the class, not from the equipment object.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    command.AddInParameter("@EquipmentID", SqlDbType.Int, equipment.ID);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, equipment.ExternalId);
                    DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not update equipment.", e);
            }
        }


        #endregion

        #region Utilities
        /// <summary>
        /// Retrieve the device description for a unit model
        /// </summary>
        /// <returns></returns>
        public string GetDeviceDescriptionByUnitModel(string unitModel)
        {
            // Returns the Description of the first row for the unit model, or string.Empty when
            // the procedure returns no rows. A successful call therefore never returns null.
            string deviceDescription = null;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDeviceDescriptionByUnitModel"))
                {
                    command.AddInParameter("@UnitModel", SqlDbType.NVarChar, unitModel);
                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            deviceDescription = Utility.GetSafeString(row["Description"]);
                        }
                        else
                        {
                            // An empty string, not null, tells the caller that no device matched
                            // the unit model.
                            deviceDescription = string.Empty;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve device description for unit model " + unitModel, e);
            }

            return deviceDescription;
        }

        public bool ExternalIDExists(string externalID, int listTypeID, string userName)
        {
            bool exists = false;

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("ExternalIDExists"))
                {
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, externalID);
                    command.AddInParameter("@ListTypeID", SqlDbType.Int, listTypeID);
                    command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);
                    // RecordID is always sent as 0 from this method.
                    command.AddInParameter("@RecordID", SqlDbType.Int, 0);
                    command.AddOutParameter("@ExistsFlag", SqlDbType.Int, 4);
                    DBEncore.ExecuteNonQuery(command);
                    // The flag is read from the output parameter after execution and converted
                    // with Utility.GetSafeInt before the comparison.
                    int existsNumCount = Utility.GetSafeInt(command.GetParameterValue("@ExistsFlag"));
                    exists = (existsNumCount > 0);
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("External Id exists failed", e);
            }

            return exists;
        }

        /// <summary>
        /// Retrieve the supported devices list
        /// </summary>
        /// <returns></returns>
        public IList<string> GetSupportedDevice(string mode, string deviceType, Boolean supportsDualMode, bool userDefinedSortOrder)
        {
            // Returns the DeviceCode of each row from GetDevicesByUnitModeAndDualSupport in the
            // order the procedure returns them, chosen by the sort switch below. An empty list
            // means no device matched.
            IList<string> deviceCodeList = new List<string>();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDevicesByUnitModeAndDualSupport"))
                {
                    command.AddInParameter("@Mode", SqlDbType.NVarChar, mode);
                    command.AddInParameter("@DeviceCategory", SqlDbType.NVarChar, deviceType);
                    // true is sent as the TinyInt value, while false sends null instead of false.
                    if (supportsDualMode)
                        command.AddInParameter("@DualPrescriptionSupported", SqlDbType.TinyInt, supportsDualMode);
                    else
                        command.AddInParameter("@DualPrescriptionSupported", SqlDbType.TinyInt, null);
                    // The sort switch becomes the column name "SortOrder" or "Description" passed
                    // as @SortBy.
                    if (userDefinedSortOrder)
                        command.AddInParameter("@SortBy", SqlDbType.VarChar, "SortOrder");
                    else
                        command.AddInParameter("@SortBy", SqlDbType.VarChar, "Description");
                    // The user name here comes from the current thread's principal, not from the
                    // class's Username or an argument, so the result depends on the identity
                    // attached to the calling thread.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, System.Threading.Thread.CurrentPrincipal.Identity.Name);
                    using (var dr = DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            // Only the DeviceCode column is kept; any other columns in the row are
                            // not read.
                            deviceCodeList.Add(Utility.GetSafeString(dr["DeviceCode"]));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Could not retrieve supported devices.", e);
            }
            finally
            {
                // Disconnects after reading whether or not the procedure succeeded.
                DBEncore.Disconnect();
            }

            return deviceCodeList;
        }
        #endregion
    }
}
