/*
 * Reads and saves accessory equipment prescriptions through stored procedures run on DBEncore.
 * Each of the three load methods builds a command, passes the equipment type as Accessory, fills a
 * DataTable and hands the rows to PopulateAccessoryPrescription. That method copies the
 * prescription, equipment and reminder columns into a container. Save checks its arguments and
 * then calls InsertAccessoryPrescription, which sends unset values as DBNull and writes the IDs
 * returned through output parameters back onto the same container. Each public method rethrows any
 * failure inside its try block as a DataAccessException, with the original exception as the inner
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface;
using Encore.DAL.Interface.Prescription;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.Prescription
{
    /// <summary>
    /// Holds no state of its own: every call creates, runs and disposes its own command, using
    /// DBEncore and the Username value.
    /// </summary>
    public class AccessoryPrescriptionDataAccess : DALBase, IAccessoryPrescriptionDataAccess, IDataSave<AccessoryPrescriptionData>
    {
        public AccessoryPrescriptionDataAccess()
        {
        }

        /// <summary>
        /// If no row matches, this returns a new, unpopulated container rather than null. If
        /// several rows come back, only the first is used.
        /// </summary>
        public AccessoryPrescriptionData LoadByInteractionID(int interactionID)
        {
            AccessoryPrescriptionData data = new AccessoryPrescriptionData();
            try
            {
                using (var cmd = DBEncore.CreateCommand("GetEquipmentPrescriptionByInteractionID"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    // The enum is sent as a TinyInt so that the shared equipment-prescription
                    // procedure returns only accessory rows.
                    cmd.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Accessory);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        // This shouldn't be empty, but just in
                        // case let's check the row count first.
                        if (dt.Rows.Count > 0)
                        {
                            PopulateAccessoryPrescription(dt.Rows[0], data);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The catch also wraps failures from PopulateAccessoryPrescription, such as a
                // column missing from the result set.
                throw new DataAccessException("Unable to load accessory prescription via interactionID.", ex);
            }

            return data;
        }

        /// <summary>
        /// Returns an empty list when the patient has no accessory prescriptions. Entries follow
        /// the row order the procedure returns.
        /// </summary>
        public IList<AccessoryPrescriptionData> LoadByPatientID(int patientID)
        {
            IList<AccessoryPrescriptionData> data = new List<AccessoryPrescriptionData>();
            try
            {
                using (var cmd = DBEncore.CreateCommand("GetEquipmentPrescriptionsByPatientID"))
                {
                    cmd.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    cmd.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Accessory);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // A new container is needed for each row because
                            // PopulateAccessoryPrescription fills whatever instance it is given.
                            // Reusing one instance would make every list entry the same object,
                            // holding the last row.
                            AccessoryPrescriptionData newData = new AccessoryPrescriptionData();
                            PopulateAccessoryPrescription(row, newData);
                            data.Add(newData);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to load accessory prescriptions via patientID.", ex);
            }

            return data;
        }

        /// <summary>
        /// Works like LoadByInteractionID but is keyed by prescription ID: an empty container comes
        /// back when nothing matches, and extra rows are ignored.
        /// </summary>
        public AccessoryPrescriptionData LoadByPrescriptionID(int prescriptionID)
        {
            AccessoryPrescriptionData data = new AccessoryPrescriptionData();
            try
            {
                using (var cmd = DBEncore.CreateCommand("GetEquipmentPrescriptionByPrescriptionID"))
                {
                    cmd.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmd.AddInParameter("@PrescriptionID", SqlDbType.Int, prescriptionID);
                    cmd.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Accessory);
                    using (DataTable dt = DBEncore.GetDataTable(cmd))
                    {
                        // This shouldn't be empty, but just in
                        // case let's check the row count first.
                        if (dt.Rows.Count > 0)
                        {
                            PopulateAccessoryPrescription(dt.Rows[0], data);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to load accessory prescription via prescriptionID.", ex);
            }

            return data;
        }

        /// <summary>
        /// This is insert only. The argument checks run before the try block, so their exceptions
        /// reach the caller unwrapped. After a successful insert, ID, InteractionID and
        /// InteractionGUID on dataContainer are overwritten with the values the database returned.
        /// </summary>
        public void Save(AccessoryPrescriptionData dataContainer, string username)
        {
            ArgumentValidator.CheckForNullReference(dataContainer, "dataContainer");
            ArgumentValidator.CheckForNullReference(username, "username");
            try
            {
                InsertAccessoryPrescription(dataContainer, username);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert accessory prescription", ex);
            }
        }

        /// <summary>
        /// Does nothing if either argument is null. Every named column must exist in the row,
        /// otherwise the DataRow indexer throws.
        /// </summary>
        private void PopulateAccessoryPrescription(DataRow dr, AccessoryPrescriptionData data)
        {
            if (dr != null && data != null)
            {
                data.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                data.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                data.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                data.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                data.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                data.LastUpdateTime = Utility.GetSafeDateTime(dr["InteractionLastUpdateTime"]);
                // The PrescriptionID column fills the container's ID, which is the same value Save
                // writes back from the @PrescriptionID output.
                data.ID = Utility.GetSafeInt(dr["PrescriptionID"]);
                data.Comments = Utility.GetSafeString(dr["Comments"]);
                data.PrescribedByPersonID = Utility.GetSafeInt(dr["PrescribedBy"]);
                data.Equipment.ID = Utility.GetSafeInt(dr["EquipmentID"]);
                data.Equipment.Description = Utility.GetSafeString(dr["Description"]);
                data.Equipment.SerialNumber = Utility.GetSafeString(dr["SerialNumber"]);
                data.Reminder.ReminderId = Utility.GetSafeInt(dr["ReminderID"]);
                data.Reminder.ReminderGUID = Utility.GetSafeGuid(dr["ReminderGUID"]);
                data.Reminder.CreationDate = Utility.GetSafeDateTime(dr["CreationDate"]);
                data.Reminder.DueDate = Utility.GetSafeDateTime(dr["DueDate"]);
                data.Reminder.Completed = Utility.GetSafeBoolean(dr["Completed"]);
                data.Reminder.ReminderText = Utility.GetSafeString(dr["ReminderText"]);
                data.Reminder.CompletedDate = Utility.GetSafeDateTime(dr["CompletedDate"]);
                data.Reminder.LastUpdateTime = Utility.GetSafeDateTime(dr["ReminderLastUpdateTime"]);
                data.Reminder.Increment = Utility.GetSafeShort(dr["Increment"]);
                // The integer is cast straight to DurationTypes with no check, so a number that
                // matches no named member still produces an enum value.
                data.Reminder.DurationType = (DurationTypes)Utility.GetSafeInt(dr["Duration"]);
                // This must come after PatientID is set above, because it copies that value into
                // the reminder's patient.
                data.Reminder.Patient.PatientID = data.PatientID;
                data.MarkOld();
            }
        }

        private void InsertAccessoryPrescription(AccessoryPrescriptionData dataContainer, string userName)
        {
            using (var cmd = DBEncore.CreateCommand("InsertAccessoryPrescription"))
            {
                cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                cmd.AddInParameter("@PatientID", SqlDbType.Int, dataContainer.PatientID);
                cmd.AddInParameter("@EquipmentID", SqlDbType.Int, dataContainer.Equipment.ID);
                cmd.AddInParameter("@Comments", SqlDbType.NVarChar, dataContainer.Comments);
                if (!string.IsNullOrEmpty(dataContainer.Equipment.SerialNumber))
                {
                    cmd.AddInParameter("@SerialNumber", SqlDbType.NVarChar, dataContainer.Equipment.SerialNumber);
                }
                else
                {
                    cmd.AddInParameter("@SerialNumber", SqlDbType.NVarChar, DBNull.Value);
                }
                if (dataContainer.CreatedByPersonID > 0)
                {
                    cmd.AddInParameter("@CreatedBy", SqlDbType.Int, dataContainer.CreatedByPersonID);
                }
                else
                {
                    cmd.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
                }
                if (dataContainer.PrescribedByPersonID > 0)
                {
                    cmd.AddInParameter("@PrescribedBy", SqlDbType.Int, dataContainer.PrescribedByPersonID);
                }
                else
                {
                    cmd.AddInParameter("@PrescribedBy", SqlDbType.Int, DBNull.Value);
                }
                // A .NET DateTime such as DateTime.MinValue (year 1) falls before SQL Server
                // datetime's lower bound in 1753. Values that fail IsSqlDateTime are sent as NULL
                // instead.
                if (Utility.IsSqlDateTime(dataContainer.InteractionTime))
                {
                    cmd.AddInParameter("@IssuedOn", SqlDbType.DateTime, dataContainer.InteractionTime);
                }
                else
                {
                    cmd.AddInParameter("@IssuedOn", SqlDbType.DateTime, DBNull.Value);
                }
                // An increment of 0 or a negative increment is sent as NULL. DurationType is still
                // sent on the next line.
                if (dataContainer.Reminder.Increment > 0)
                {
                    cmd.AddInParameter("@ReplacementIncrement", SqlDbType.SmallInt, dataContainer.Reminder.Increment);
                }
                else
                {
                    cmd.AddInParameter("@ReplacementIncrement", SqlDbType.SmallInt, DBNull.Value);
                }
                // The cast to byte matches the TinyInt parameter. In the default unchecked
                // context, an enum value above 255 would wrap; for example, 256 becomes 0.
                cmd.AddInParameter("@ReplacementDuration", SqlDbType.TinyInt, (byte)dataContainer.Reminder.DurationType);

                // ReminderText and Comments are passed as they stand, with no empty-to-DBNull
                // mapping like the one used for SerialNumber.
                cmd.AddInParameter("@ReminderText", SqlDbType.NVarChar, dataContainer.Reminder.ReminderText);
                if (dataContainer.InteractionGUID == Guid.Empty)
                {
                    cmd.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                }
                else
                {
                    cmd.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, dataContainer.InteractionGUID);
                }
                if (Utility.IsSqlDateTime(dataContainer.LastUpdateTime))
                {
                    cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, dataContainer.LastUpdateTime);
                }
                else
                {
                    cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                }
                // The sizes are the byte widths of the SQL types: 4 for int and 16 for
                // uniqueidentifier.
                cmd.AddOutParameter("@PrescriptionID", SqlDbType.Int, 4);
                cmd.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                // The returned GUID uses its own output name because @InteractionGUID is already
                // taken by the input parameter above.
                cmd.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);
                // Output parameter values are only filled in once the command has run, so the
                // reads below must come after this call.
                DBEncore.ExecuteNonQuery(cmd);
                // The names are read without the @ prefix. The three values replace whatever the
                // container held before the insert.
                dataContainer.ID = Utility.GetSafeInt(cmd.GetParameterValue("PrescriptionID"));
                dataContainer.InteractionID = Utility.GetSafeInt(cmd.GetParameterValue("InteractionID"));
                dataContainer.InteractionGUID = Utility.GetSafeGuid(cmd.GetParameterValue("InteractionGUIDout"));
            }
        }
    }
}
