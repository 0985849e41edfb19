/*
 * Reads and writes device prescriptions through stored procedures on the DBEncore connection
 * inherited from DALBase. Each load method creates an empty DeviceRxData and runs one procedure.
 * When a row comes back, PopulateDevicePrescription copies its columns and then
 * LoadDevicePrescriptionSettings runs a second procedure that fills the ranked settings
 * dictionaries. Save opens a transaction and calls InsertDevicePrescription, which packs every
 * setting into a DataTable sent as one structured parameter and writes the generated IDs back into
 * the container; the history rows that follow rely on that new ID. The remaining methods are
 * single lookups or updates that read output parameters, and every failure surfaces as a
 * DataAccessException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DAL.Interface.Prescription;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.Prescription
{
    /// <summary>
    /// Database Access class for device prescription
    /// </summary>
    public class DeviceRxDataAccess : DALBase, IDeviceRxDataAccess, IDataSave<DeviceRxData>
    {
        #region Public:Methods
        /// <summary>
        /// Gets the previous device rx for a patient.
        /// </summary>
        /// <param name="patientID">The patient ID.</param>
        /// <param name="patientCompanyID">The patient company ID.</param>
        /// <param name="serialNumber">The serial number.</param>
        public void GetPreviousPrescriptionInfo(int patientID, int patientCompanyID, out string serialNumber, out string mode,
            out string modeAttribute)
        {
            // Each out value starts as an empty string and is replaced only after the procedure
            // has run.
            serialNumber = string.Empty;
            mode = string.Empty;
            modeAttribute = string.Empty;
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetPreviousPrescriptionByPatient"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The company ID is sent as SmallInt even though the argument is an int.
                    command.AddInParameter("@CompanyID", SqlDbType.SmallInt, patientCompanyID);
                    command.AddOutParameter("@SerialNumber", SqlDbType.NVarChar);
                    command.AddOutParameter("@Mode", SqlDbType.NVarChar);
                    command.AddOutParameter("@Attribute", SqlDbType.NVarChar);

                    // Output parameter values are readable only after execution, so the reads must
                    // follow this call.
                    this.DBEncore.ExecuteNonQuery(command);

                    // Each output value passes through Utility.GetSafeString before it is handed
                    // back to the caller.
                    serialNumber = Utility.GetSafeString(command.GetParameterValue("@SerialNumber"));
                    mode = Utility.GetSafeString(command.GetParameterValue("@Mode"));
                    modeAttribute = Utility.GetSafeString(command.GetParameterValue("@Attribute"));
                }

            }
            catch (System.Exception ex)
            {
                // Any failure, whether in command creation, execution or conversion, is wrapped
                // with the original as the inner exception.
                throw new Encore.Exception.DataAccessException("Couldn't get previous device rx serial number", ex);
            }
        }


        /// <summary>
        /// Looks up a prescription by interaction GUID and returns a new, unfilled container when
        /// no row matches, so callers must check its fields rather than expect an exception or
        /// null.
        /// </summary>
        public DeviceRxData LoadByInteractionGuid(Guid interactionGuid)
        {
            DeviceRxData deviceprescription = new DeviceRxData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDevicePrescriptionByInteractionGuid"))
                {
                    // The username comes from the current thread principal, so a principal with an
                    // identity must be set before calling.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    command.AddInParameter("@InteractionGuid", SqlDbType.UniqueIdentifier, interactionGuid);

                    using (IDataReader dataReader = DBEncore.GetDataReader(command))
                    {
                        // Only the first row is used; any further rows the procedure returns are
                        // ignored.
                        if (dataReader.Read())
                        {
                            // Fills the header fields and then runs a second procedure for the
                            // settings, using the ID read from this row.
                            this.PopulateDevicePrescription(dataReader, deviceprescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Unable to load device prescription via interactionID.", ex);
            }
            finally
            {
                // Runs on success and on failure, after the reader and command have been disposed
                // by their using blocks.
                DBEncore.Disconnect();
            }

            // With no matching row, this is the freshly constructed container with default values.
            return deviceprescription;
        }

        /// <summary>
        /// Same flow as LoadByInteractionGuid, keyed by the integer interaction ID.
        /// </summary>
        public DeviceRxData LoadByInteractionID(int interactionID)
        {
            DeviceRxData deviceprescription = new DeviceRxData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDevicePrescriptionByInteractionID"))
                {
                    // The username again comes from the current thread principal.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(command))
                    {
                        if (dataReader.Read())
                        {
                            // The first row only fills the container, and the settings are loaded
                            // from its PrescriptionId column.
                            this.PopulateDevicePrescription(dataReader, deviceprescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Unable to load device prescription via interactionID.", ex);
            }
            finally
            {
                // The connection is released whether or not the read succeeded.
                DBEncore.Disconnect();
            }

            return deviceprescription;
        }

        /// <summary>
        /// Retrieves a device prescription by patientID. Returns an empty prescription if none is found.
        /// </summary>
        public DeviceRxData LoadByPatientID(int patientID)
        {
            // The empty container is returned unchanged when the procedure yields no rows.
            DeviceRxData deviceprescription = new DeviceRxData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDevicePrescriptionByPatientID"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(command))
                    {
                        if (dataReader.Read())
                        {
                            // Header columns and settings for the first returned row are copied in
                            // here.
                            this.PopulateDevicePrescription(dataReader, deviceprescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Unable to load the device prescription via patientID.", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceprescription;
        }

        /// <summary>
        /// Loads one prescription by its own ID, following the same single-row pattern as the other
        /// loaders.
        /// </summary>
        public DeviceRxData LoadByPrescriptionID(int prescriptionID)
        {

            DeviceRxData deviceprescription = new DeviceRxData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetDevicePrescriptionByPrescriptionID"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    command.AddInParameter("@PrescriptionID", SqlDbType.Int, prescriptionID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(command))
                    {
                        if (dataReader.Read())
                        {
                            // Only the first row is used, even if more are returned.
                            this.PopulateDevicePrescription(dataReader, deviceprescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Unable to load device prescription via prescriptionID.", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return deviceprescription;
        }

        /// <summary>
        /// Builds only the settings list for the prescription in effect at the given date. Header
        /// fields such as ID or PatientID are not filled, and MarkOld is not called on the result.
        /// </summary>
        public DeviceRxData LoadDevicePrescriptionSettingsByDate(DateTime prescriptionDate, int patientID)
        {
            DeviceRxData deviceprescription = new DeviceRxData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPrescriptionSettingsByDate"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@PrescriptionDate", SqlDbType.DateTime, prescriptionDate);

                    using (IDataReader dataReader = DBEncore.GetDataReader(command))
                    {
                        // Each row is one setting; rows are grouped into dictionaries by their
                        // Rank column.
                        while (dataReader.Read())
                        {
                            DeviceRxSetting item = new DeviceRxSetting();
                            item.ID = Utility.GetSafeString(dataReader["SettingCode"]);

                            string dataType = Utility.GetSafeString(dataReader["DataType"]);
                            Type valueType = null;
                            dynamic currentValue = null;
                            // An unrecognised DataType leaves both valueType and currentValue
                            // null, and the setting is still stored with those nulls.
                            switch (dataType)
                            {
                                case "INT":
                                    valueType = typeof(int);
                                    currentValue = Utility.GetSafeInt(dataReader["Value"]);
                                    break;
                                case "FLOAT":
                                    // FLOAT settings are held as decimal, not double.
                                    valueType = typeof(decimal);
                                    currentValue = Utility.GetSafeDecimal(dataReader["Value"]);
                                    break;
                                case "BOOL":
                                    valueType = typeof(bool);
                                    currentValue = Utility.GetSafeBoolean(dataReader["Value"]);
                                    break;
                                case "STRING":
                                    valueType = typeof(string);
                                    currentValue = Utility.GetSafeString(dataReader["Value"]);
                                    break;

                            }

                            item.CurrentValue = currentValue;
                            item.ValueType = valueType;

                            // Ranks are 1-based: rank 1 goes to list index 0.
                            int rank = Utility.GetSafeInt(dataReader["Rank"]);

                            // Pads the list so index rank - 1 exists. Example: Count 0 and rank 3
                            // adds dictionaries at indexes 0, 1 and 2, and the setting goes into
                            // index 2. A rank of 0 or below makes rank - 1 negative, and the
                            // indexer then throws ArgumentOutOfRangeException, which is wrapped
                            // below.
                            if (deviceprescription.DeviceRxSettings.Count < rank)
                            {
                                for (int count = deviceprescription.DeviceRxSettings.Count; count < rank; count++)
                                {
                                    deviceprescription.DeviceRxSettings.Add(new Dictionary<string, DeviceRxSetting>());
                                }
                            }

                            // Dictionary.Add throws ArgumentException when the same setting code
                            // appears twice within one rank, which aborts the whole load.
                            deviceprescription.DeviceRxSettings[rank - 1].Add(item.ID, item);

                        }

                    }

                }
            }
            catch (System.Exception ex)
            {
                deviceprescription = null;
                // The inner exception keeps the original failure, for example a bad rank or a
                // duplicate code.
                throw new Encore.Exception.DataAccessException("Unable to load device prescription by Date.", ex);
            }
            finally
            {
                // The connection is released on both paths.
                DBEncore.Disconnect();
            }

            return deviceprescription;
        }
        /// <summary>
        /// Insert a record to prescription histroy
        /// </summary>
        /// <param name="prescriptionID"></param>
        public void InsertPrescriptionHistory(int prescriptionID, PrescriptionTypes prescriptionType, string userName)
        {
            // Opens no transaction of its own; when Save calls it, it runs inside Save's
            // transaction, so a failure here rolls back the prescription insert too.
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("InsertPrescriptionHistory"))
                {
                    command.AddInParameter("@PrescriptionID", SqlDbType.Int, prescriptionID);
                    // The enum value is passed directly as a TinyInt parameter.
                    command.AddInParameter("@PrescriptionTypeID", SqlDbType.TinyInt, prescriptionType);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // Uses the caller's userName rather than the thread principal.
                    this.DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not insert a record into prescription history", ex);
            }
        }

        /// <summary>
        /// Writes the modem flag, checksum and ID for the prescription tied to one interaction ID;
        /// the username is taken from the thread principal.
        /// </summary>
        public void UpdatedModemInfo(int modemEnalbedValue, string encoreID, int updatedCheckSum, int interactionID)
        {
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("UpdatePrescriptionModemSettings"))
                {
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    command.AddInParameter("@CheckSum", SqlDbType.Int, updatedCheckSum);
                    command.AddInParameter("@EncoreId", SqlDbType.NVarChar, encoreID);
                    command.AddInParameter("@ModemEnabled", SqlDbType.Int, modemEnalbedValue);
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);

                    // No transaction is opened here, so the update stands alone unless the caller
                    // has one open.
                    this.DBEncore.ExecuteNonQuery(command);

                }
            }
            catch (System.Exception ex)
            {

                // The interaction ID is put into the message so the failing record can be
                // identified.
                throw new DataAccessException("Could not updated Modem information for interactionID : " + interactionID.ToString(), ex);

            }
        }

        public int GetLastAssignedPatientByDeviceSerial(string deviceSerial)
        {
            // -1 is the result for a null or empty serial, returned without touching the database.
            int patientID = -1;
            if (String.IsNullOrEmpty(deviceSerial))
            {
                return patientID;
            }
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetLastAssignedPatientByDevice"))
                {
                    command.AddInParameter("@DeviceSerialNumber ", SqlDbType.NVarChar, deviceSerial);
                    command.AddOutParameter("@PatientID", SqlDbType.Int);
                    // The scalar result is discarded; the patient ID is read from the output
                    // parameter instead.
                    this.DBEncore.ExecuteScalar(command);
                    // The value is converted through Utility.GetSafeInt before it is returned.
                    patientID = Utility.GetSafeInt(command.GetParameterValue("@PatientID"));
                }
            }
            catch (System.Exception ex)
            {
                // The serial number is included in the message.
                throw new Encore.Exception.DataAccessException("An error occurred while retrieving last patient associated with the device serial : " + deviceSerial, ex);
            }
            return patientID;
        }


        #endregion

        #region Public:Constructors
        /// <summary>
        /// Holds no state of its own; everything goes through the DBEncore connection from DALBase.
        /// </summary>
        public DeviceRxDataAccess() { }
        #endregion

        #region Implementation of IDataSave
        /// <summary>
        /// this function is called when a device prescription is recieved without the prescription history.
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="username"></param>
        public void Save(DeviceRxData dataContainer, string username)
        {
            // Both arguments are checked before the transaction starts, so a null never leaves an
            // open transaction.
            ArgumentValidator.CheckForNullReference(dataContainer, "dataContainer");
            ArgumentValidator.CheckForNullReference(username, "username");

            try
            {
                // The prescription and its history row commit together or not at all.
                this.DBEncore.BeginTransaction();

                // Must run first, because it writes the generated prescription ID into
                // dataContainer.ID.
                this.InsertDevicePrescription(dataContainer, username);
                // Uses the ID just set by the insert, so swapping these two calls would record
                // history against the old or zero ID.
                this.InsertPrescriptionHistory(dataContainer.ID, dataContainer.PrescriptionType, username);

                // Commits only after both writes have succeeded.
                this.DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                // Rolls back on any failure; the inner exception is usually already a
                // DataAccessException from the helper, so it ends up wrapped twice.
                this.DBEncore.RollbackTransaction();
                throw new Encore.Exception.DataAccessException("Could not insert device prescription", ex);
            }
        }

        /// <summary>
        /// this function is called when a device prescription is recieved with the prescription history.
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="username"></param>
        public void Save(DeviceRxData dataContainer, string username, IList<PrescriptionHistoryDT> prescriptionHistories)
        {
            // All three arguments must be non-null; an empty history list is allowed and adds no
            // history rows.
            ArgumentValidator.CheckForNullReference(dataContainer, "dataContainer");
            ArgumentValidator.CheckForNullReference(username, "username");
            ArgumentValidator.CheckForNullReference(prescriptionHistories, "prescriptionHistories");

            try
            {
                // Wraps the prescription insert and every history row in one transaction.
                this.DBEncore.BeginTransaction();

                this.InsertDevicePrescription(dataContainer, username);
                // Each history row is linked through dataContainer.ID, which the insert above has
                // just filled.
                this.InsertPrescriptionHistories(dataContainer, prescriptionHistories, username);

                this.DBEncore.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                // The first failed history row undoes the prescription insert and any history rows
                // already written.
                this.DBEncore.RollbackTransaction();
                throw new Encore.Exception.DataAccessException("Could not insert device prescription", ex);
            }
        }

        /// <summary>
        /// Shares the DoesDeviceExist procedure with GetDeviceDBID and reduces its output ID to a
        /// yes or no.
        /// </summary>
        public bool DoesDeviceExist(string deviceCode)
        {
            int deviceDBID;
            try
            {
                string stpName = "DoesDeviceExist";

                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(stpName))
                {
                    command.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    command.AddOutParameter("@DeviceID", SqlDbType.Int);

                    // The device ID comes back through the output parameter, not a result set.
                    this.DBEncore.ExecuteNonQuery(command);

                    deviceDBID = Utility.GetSafeInt(command.GetParameterValue("@DeviceID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not check if device exists, DeviceCode: " + deviceCode, ex);
            }

            // Only a positive ID counts as existing, so 0 or a negative value both give false.
            return deviceDBID > 0;
        }


        /// <summary>
        /// Returns the raw output of the same procedure as DoesDeviceExist; a value of 0 or below
        /// is what DoesDeviceExist reads as no such device.
        /// </summary>
        public int GetDeviceDBID(string deviceCode)
        {
            int deviceDBID;
            try
            {
                string stpName = "DoesDeviceExist";
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(stpName))
                {
                    command.AddInParameter("@DeviceCode", SqlDbType.NVarChar, deviceCode);
                    command.AddOutParameter("@DeviceID", SqlDbType.Int);
                    this.DBEncore.ExecuteNonQuery(command);
                    // The output parameter is converted through Utility.GetSafeInt before it is
                    // returned.
                    deviceDBID = Utility.GetSafeInt(command.GetParameterValue("@DeviceID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get device DB ID for DeviceCode: " + deviceCode, ex);
            }
            return deviceDBID;
        }

        /// <summary>
        /// Resolves a mode and attribute pair to a unit mode ID through an output parameter.
        /// </summary>
        public int GetTherapyModeDBID(string mode, string modeAttribute)
        {
            int therapyModeDBID;

            try
            {
                string stpName = "GetUnitModeIDByModeAndAttribute";
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand(stpName))
                {
                    command.AddInParameter("@Mode", SqlDbType.NVarChar, mode);
                    command.AddInParameter("@Attribute", SqlDbType.NVarChar, modeAttribute);
                    command.AddOutParameter("@UnitModeID", SqlDbType.Int);

                    this.DBEncore.ExecuteNonQuery(command);

                    // The output parameter is converted through Utility.GetSafeInt before it is
                    // returned.
                    therapyModeDBID = Utility.GetSafeInt(command.GetParameterValue("@UnitModeID"));
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get therapy mode/attribute DB ID.", ex);
            }
            return therapyModeDBID;
        }


        /// <summary>
        /// Writes the patient's summarised pressure range, auto flag, last mode and last
        /// prescription ID in one procedure call.
        /// </summary>
        public void UpdatePrescriptionSummaryValues(int patientID, decimal min, decimal max, bool autoRx, int unitModeID, int lastRxID, int? secondaryUnitModeID)
        {
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("UpdatePatientSummarizedData"))
                {
                    // Uses base.Username, whereas most other methods here read the thread
                    // principal.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, base.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // Decimal pressures are sent as SQL Float.
                    command.AddInParameter("@PressureMin", SqlDbType.Float, min);
                    command.AddInParameter("@PressureMax ", SqlDbType.Float, max);
                    command.AddInParameter("@Auto", SqlDbType.Bit, autoRx);
                    command.AddInParameter("@LastUnitModeID", SqlDbType.Int, unitModeID);
                    command.AddInParameter("@LastDevicePrescriptionID", SqlDbType.Int, lastRxID);
                    // A null secondary mode is sent as DBNull, so the column is cleared rather
                    // than left unchanged.
                    if (secondaryUnitModeID != null)
                    {
                        command.AddInParameter("@LastSecondaryUnitModeID", SqlDbType.Int, secondaryUnitModeID.Value);
                    }
                    else
                    {
                        command.AddInParameter("@LastSecondaryUnitModeID", SqlDbType.Int, DBNull.Value);
                    }

                    this.DBEncore.ExecuteNonQuery(command);

                }
            }
            catch (System.Exception ex)
            {
                // The patient ID is included in the message.
                throw new Encore.Exception.DataAccessException("Could not update summary values for patient : " + patientID, ex);
            }
        }

        /// <summary>
        /// Returns the most recent device prescription ID for the patient, read from an output
        /// parameter.
        /// </summary>
        public int GetLatestPrescriptionID(int patientID, int patientCompanyID)
        {
            int prescriptionID;
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetLatestDevicePrescriptionID"))
                {
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddOutParameter("@PrescriptionID", SqlDbType.Int);

                    // The output parameter can only be read after execution.
                    this.DBEncore.ExecuteNonQuery(command);

                    prescriptionID = Utility.GetSafeInt(command.GetParameterValue("PrescriptionID"));

                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not get the latest device Rx ID for patientID: " + patientID.ToString(), ex);
            }
            return prescriptionID;
        }

        #endregion

        #region Private:Methods
        private void InsertPrescriptionHistories(DeviceRxData dp, IList<PrescriptionHistoryDT> prescriptionHistories, string userName)
        {
            // Rows are inserted in list order; the first failure stops the loop.
            foreach (PrescriptionHistoryDT item in prescriptionHistories)
            {
                try
                {
                    // Calls the private overload that carries each entry's own type and action
                    // date.
                    this.InsertPrescriptionHistory(dp, item, userName);
                }
                catch { throw; }
            }
        }

        /// <summary>
        /// Inserts one history row that links the saved prescription to an entry's type and action
        /// date.
        /// </summary>
        private void InsertPrescriptionHistory(DeviceRxData dp, PrescriptionHistoryDT prescriptionHistory, string userName)
        {
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("InsertPrescriptionHistory"))
                {
                    // A null userName is replaced with a fixed name; calls from Save never reach
                    // this, since Save rejects a null username.
                    if (userName == null)
                    {
                        userName = "RDAS";
                    }

                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@PrescriptionID", SqlDbType.Int, dp.ID);
                    // The history type is cast to byte to fit the TinyInt parameter.
                    command.AddInParameter("@PrescriptionTypeID", SqlDbType.TinyInt, (byte)prescriptionHistory.PrescriptionType);
                    // Takes the action date from the history entry rather than letting the
                    // database choose it.
                    command.AddInParameter("@ActionDate", SqlDbType.DateTime, prescriptionHistory.ActionDate);

                    this.DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception ex)
            {
                throw new Encore.Exception.DataAccessException("Could not insert a record into prescription history", ex);
            }
        }

        /// <summary>
        /// Copies one reader row into the container and then loads its settings; it does nothing if
        /// either argument is null.
        /// </summary>
        private void PopulateDevicePrescription(IDataReader dr, DeviceRxData dp)
        {
            if (dp != null && dr != null)
            {
                dp.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                dp.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                dp.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                dp.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                dp.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                dp.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                // dp.ID must be set before LoadDevicePrescriptionSettings below, which queries
                // settings by this ID.
                dp.ID = Utility.GetSafeInt(dr["PrescriptionId"]);
                dp.Comments = Utility.GetSafeString(dr["Comments"]);
                dp.PrescribedByPersonID = Utility.GetSafeInt(dr["PrescribedBy"]);
                dp.CheckSum = Utility.GetSafeInt(dr["CheckSum"]);
                dp.ModelNumber = Utility.GetSafeString(dr["UnitModelNumber"]);
                dp.Device = Utility.GetSafeString(dr["Device"]);
                dp.CircuitType = Utility.GetSafeString(dr["CircuitType"]);
                // The state ID is turned into a string and parsed by Enum.Parse, which also
                // accepts numbers that match no named member.
                dp.RxState = (PrescriptionState)Enum.Parse(typeof(PrescriptionState), Utility.GetSafeInt(dr["PrescriptionStateID"]).ToString());
                // The type ID is cast directly, so any integer is accepted.
                dp.PrescriptionType = (PrescriptionTypes)Utility.GetSafeInt(dr["PrescriptionTypeID"]);
                // The equipment description mirrors the Device column.
                dp.Equipment.Description = dp.Device;
                dp.Equipment.SerialNumber = Utility.GetSafeString(dr["SerialNumber"]);
                dp.IsValid = Utility.GetSafeBoolean(dr["Valid"]);
                // Runs a second procedure while the caller's reader is still open.
                LoadDevicePrescriptionSettings(dp);

                // Called last, after all fields and settings are in place.
                dp.MarkOld();
            }
        }

        /// <summary>
        /// Appends one dictionary per rank for the prescription's ID, grouping settings exactly as
        /// LoadDevicePrescriptionSettingsByDate does; existing entries in dp.DeviceRxSettings are
        /// kept.
        /// </summary>
        private void LoadDevicePrescriptionSettings(DeviceRxData dp)
        {
            ArgumentValidator.CheckForNullReference(dp, "dp");
            
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetPrescriptionSettingsByPrescriptionId"))
                {
                    // The username comes from the thread principal.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Thread.CurrentPrincipal.Identity.Name);
                    command.AddInParameter("@PrescriptionID", SqlDbType.Int, dp.ID);

                    using (IDataReader dataReader = DBEncore.GetDataReader(command))
                    {
                        while (dataReader.Read())
                        {
                            DeviceRxSetting item = new DeviceRxSetting();
                            item.ID = Utility.GetSafeString(dataReader["SettingCode"]);

                            string dataType = Utility.GetSafeString(dataReader["DataType"]);
                            Type valueType = null;
                            dynamic currentValue = null;
                            // An unknown DataType stores the setting with a null value and a null
                            // type.
                            switch (dataType)
                            {
                                case "INT":
                                    valueType = typeof (int);
                                    currentValue = Utility.GetSafeInt(dataReader["Value"]);
                                    break;
                                case "FLOAT":
                                    valueType = typeof(decimal);
                                    currentValue = Utility.GetSafeDecimal(dataReader["Value"]);
                                    break;
                                case "BOOL":
                                    valueType = typeof (bool);
                                    currentValue = Utility.GetSafeBoolean(dataReader["Value"]);
                                    break;
                                case "STRING":
                                    valueType = typeof (string);
                                    currentValue = Utility.GetSafeString(dataReader["Value"]);
                                    break;

                            }

                            item.CurrentValue = currentValue;
                            item.ValueType = valueType;

                            int rank = Utility.GetSafeInt(dataReader["Rank"]);

                            // Pads the list so rank - 1 is a valid index. Example: Count 1 and
                            // rank 2 adds one dictionary. A rank of 0 or below throws on the
                            // indexer.
                            if (dp.DeviceRxSettings.Count < rank)
                            {
                                for (int count = dp.DeviceRxSettings.Count; count < rank; count++)
                                {
                                    dp.DeviceRxSettings.Add(new Dictionary<string, DeviceRxSetting>());
                                }
                            }

                                // A repeated setting code within one rank throws
                                // ArgumentException.
                                dp.DeviceRxSettings[rank - 1].Add(item.ID, item);
                           
                        }
                    }
                }
            }
            catch
            {
                // Rethrows unchanged; the public loader that called PopulateDevicePrescription
                // wraps it in a DataAccessException.
                throw;
            }
            finally
            {
                // Disconnects even on success, while the calling loader still has its own reader
                // open.
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Sends every header field plus all settings to one insert procedure, then writes the
        /// generated prescription ID, interaction ID and interaction GUID back into dp.
        /// </summary>
        private void InsertDevicePrescription(DeviceRxData dp, string username)
        {
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("InsertDevicePrescription"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, dp.PatientID);
                    command.AddInParameter("@DeviceCode", SqlDbType.NVarChar, dp.Device);
                    // An empty or null serial number is stored as DBNull.
                    if (!String.IsNullOrEmpty(dp.Equipment.SerialNumber))
                    {
                        command.AddInParameter("@SerialNumber", SqlDbType.NVarChar, dp.Equipment.SerialNumber);
                    }
                    else
                    {
                        command.AddInParameter("@SerialNumber", SqlDbType.NVarChar,DBNull.Value);
                    }

                  
                    // Person IDs of 0 or below are treated as unset and sent as DBNull; the same
                    // applies to PrescribedBy below.
                    if (dp.CreatedByPersonID > 0)
                    {
                        command.AddInParameter("@CreatedBy", SqlDbType.Int, dp.CreatedByPersonID);
                    }
                    else
                    {
                        command.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
                    }

                    if (dp.PrescribedByPersonID > 0)
                    {
                        command.AddInParameter("@PrescribedBy", SqlDbType.Int, dp.PrescribedByPersonID);
                    }
                    else
                    {
                        command.AddInParameter("@PrescribedBy", SqlDbType.Int, DBNull.Value);
                    }

                    // Dates that Utility.IsSqlDateTime rejects are sent as DBNull instead of
                    // causing an out-of-range error.
                    if (Utility.IsSqlDateTime(dp.InteractionTime))
                    {
                        command.AddInParameter("@IssuedOn", SqlDbType.DateTime, dp.InteractionTime);
                    }
                    else
                    {
                        command.AddInParameter("@IssuedOn", SqlDbType.DateTime, DBNull.Value);
                    }
                    
                    // Guid.Empty is treated as having no interaction GUID.
                    if (dp.InteractionGUID == Guid.Empty)
                    {
                        command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                    }
                    else
                    {
                        command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, dp.InteractionGUID);
                    }

                    if (Utility.IsSqlDateTime(dp.LastUpdateTime))
                    {
                        command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, dp.LastUpdateTime);
                    }
                    else
                    {
                        command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                    }

                    command.AddInParameter("@CheckSum", SqlDbType.Int, dp.CheckSum);
                    command.AddInParameter("@Comments", SqlDbType.NVarChar, dp.Comments);
                    
                    if (!string.IsNullOrEmpty(dp.ModelNumber))
                    {
                        command.AddInParameter("@UnitModelNumber", SqlDbType.NVarChar, dp.ModelNumber);
                    }
                    else
                    {
                        command.AddInParameter("@UnitModelNumber", SqlDbType.NVarChar, DBNull.Value);
                    }

                    command.AddInParameter("@Valid", SqlDbType.Bit, dp.IsValid);
                    // A download interaction ID of 0 or below is sent as DBNull.
                    if (dp.DownloadInteractionID > 0)
                    {
                        command.AddInParameter("@DownloadInteractionID", SqlDbType.Int, dp.DownloadInteractionID);
                    }
                    else
                    {
                        command.AddInParameter("@DownloadInteractionID", SqlDbType.Int, DBNull.Value);
                    }

                    
                    //setting DataTable population
                    DataTable settingTable = this.CreateDeviceRxSettingsDataTable();
                    // Incremented before each dictionary's rows, so the first dictionary gets rank
                    // 1, matching the 1-based ranks that the loaders read back.
                    short settingRank = 0;

                    foreach (Dictionary<string, DeviceRxSetting> rxData in dp.DeviceRxSettings)
                    {
                        // Every rank dictionary must hold "Mode" and "ModeAttribute" entries with
                        // string values; otherwise KeyNotFoundException or InvalidCastException
                        // aborts the insert. Every row of that rank carries this pair.
                        string mode = (string) rxData["Mode"].CurrentValue;
                        string modeAttribute = (string) rxData["ModeAttribute"].CurrentValue;
                        settingRank++;
                        foreach (DeviceRxSetting setting in rxData.Values)
                        {
                            int? settingValueInt = null;
                            string settingValueString = null;
                            decimal? settingValueDecimal = null;
                            string settingDataType = string.Empty;

                            // The data type tag is chosen from ValueType. A null ValueType, as
                            // left by an unknown type on load, matches no branch, so the row is
                            // sent with an empty type and no value.
                            if (setting.ValueType == typeof(int))
                            {
                                settingDataType = "INT";
                                settingValueInt = Convert.ToInt32(setting.CurrentValue);
                            }
                            else if (setting.ValueType == typeof(bool))
                            {
                                settingDataType = "BOOL";
                                // A bool is sent as "BOOL" with the value 0 or 1 in the int field.
                                settingValueInt = (bool)setting.CurrentValue ? 1 : 0;
                            }
                            else if (setting.ValueType == typeof(decimal))
                            {
                                // Decimal settings go to the SettingValueFloat column under the
                                // tag "FLOAT".
                                settingDataType = "FLOAT";
                                settingValueDecimal = Convert.ToDecimal(setting.CurrentValue);
                            }
                            else if (setting.ValueType == typeof(string))
                            {
                                settingDataType = "STRING";
                                // A string setting whose CurrentValue is null throws
                                // NullReferenceException here.
                                settingValueString = setting.CurrentValue.ToString();
                            }

                            // Each setting becomes one row; only the value field that matches its
                            // tag is filled.
                            this.AddDataToSettingTable(mode, modeAttribute, settingRank, setting.ID, settingValueInt, settingValueString, settingValueDecimal,
                                                       settingDataType, settingTable);
                        }
                    }

                    // The whole settings table is sent as one table-valued parameter. Such
                    // parameters match columns by position, so the column order built in
                    // CreateDeviceRxSettingsDataTable matters.
                    command.AddInParameter("@DevicePrescription", SqlDbType.Structured, settingTable);

                    command.AddInParameter("@PrescriptionStateID", SqlDbType.TinyInt, (int)dp.RxState);
                    command.AddInParameter("@CircuitType", SqlDbType.NVarChar, dp.CircuitType);

                    // Sizes are 4 bytes for the int outputs and 16 for the GUID output.
                    command.AddOutParameter("@PrescriptionID", SqlDbType.Int, 4);
                    command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                    command.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);


                    // The prescription and all its settings are written in this one call.
                    this.DBEncore.ExecuteNonQuery(command);

                    // Save relies on this value being set before it inserts history rows.
                    dp.ID = Utility.GetSafeInt(command.GetParameterValue("PrescriptionID"));
                    dp.InteractionID = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
                    dp.InteractionGUID = Utility.GetSafeGuid(command.GetParameterValue("InteractionGUIDout"));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a missing Mode entry or a bad cast above, is wrapped
                // here.
                throw new Encore.Exception.DataAccessException("Could not insert device prescription", ex);
            }
        }

        /// <summary>
        /// The table is returned to the caller, which owns it after this call.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable CreateDeviceRxSettingsDataTable()
        {
            // Eight columns are built in the order Mode, Attribute, Rank, SettingCode, the three
            // value columns, then SettingDataType.
            DataTable settingsTable = new DataTable();
            DataColumn dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.String");
            dataColumn.ColumnName = "Mode";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.String");
            dataColumn.ColumnName = "Attribute";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.Int16");
            dataColumn.ColumnName = "Rank";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.String");
            dataColumn.ColumnName = "SettingCode";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.Int32");
            dataColumn.ColumnName = "SettingValueInt";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.String");
            dataColumn.ColumnName = "SettingValueString";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.Decimal");
            dataColumn.ColumnName = "SettingValueFloat";
            settingsTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn();
            dataColumn.DataType = System.Type.GetType("System.String");
            dataColumn.ColumnName = "SettingDataType";
            settingsTable.Columns.Add(dataColumn);

            return settingsTable;
        }

        /// <summary>
        /// Only INT, BOOL, STRING and FLOAT fill a value column. Any other type leaves every value
        /// column DBNull and keeps only the type name.
        /// </summary>
        private void AddDataToSettingTable(string unitMode, string modeAttribute, short rank, string settingCode, int? settingValueInt, string settingValueString, decimal? settingValueDecimal, string settingDataType, DataTable settingTable)
        {
            DataRow settingRow = settingTable.NewRow();
           
            // The tag is upper-cased so it can match the switch cases; an empty tag stays empty
            // and matches none of them.
            settingDataType = settingDataType.ToUpper();

            // Every row repeats the mode, attribute and rank of the dictionary it came from.
            settingRow["Mode"] = unitMode;
            settingRow["Attribute"] = modeAttribute;
            settingRow["Rank"] = rank;
            settingRow["SettingCode"] = settingCode;

            // INT and BOOL share the int column, with BOOL held as 0 or 1; the value columns not
            // chosen stay DBNull.
            switch (settingDataType)
            {
                case "INT":
                case "BOOL":
                    settingRow["SettingValueInt"] = settingValueInt;
                    break;
                case "STRING":
                    settingRow["SettingValueString"] = settingValueString;
                    break;
                case "FLOAT":
                    settingRow["SettingValueFloat"] = settingValueDecimal;
                    break;

            }

            settingRow["SettingDataType"] = settingDataType.ToUpper();
            
            // Rows are only added to the table here; nothing reaches the database until the insert
            // procedure runs.
            settingTable.Rows.Add(settingRow);
        }

        #endregion
    }
}
