/*
 * Reads and writes mask prescriptions through stored procedures. The three Load methods share one
 * pattern: they pass the caller's Username, a single key and the mask equipment type, run the
 * query, and map only the first returned row into a new container with PopulateMaskPrescription.
 * If no row matches, the container comes back unpopulated. Save checks its arguments, then
 * InsertMaskPrescription sends unset values as database NULLs and copies the generated keys back
 * into the same container. Failures in the query, the mapping or the insert are rethrown as
 * DataAccessException, with the original exception as the inner exception.
 */
using System;
using System.Data;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.DAL.Interface;
using Encore.DAL.Interface.Prescription;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.Prescription
{
    /// <summary>
    /// Mask Prescription data access implementation for SQL Server.
    /// </summary>
    public class MaskPrescriptionDataAccess : DALBase, IMaskPrescriptionDataAccess, IDataSave<MaskPrescriptionData>
    {
        /// <summary>
        /// Initializes a new instance of the MaskPrescriptionDataAccess class.
        /// </summary>
        public MaskPrescriptionDataAccess()
        {
        }

        /// <summary>
        /// Loads a Mask Prescription by interactionID value.
        /// </summary>
        public MaskPrescriptionData LoadByInteractionID(int interactionID)
        {
            // The container is created before the query, so when no row matches the caller gets an
            // object with its constructor defaults rather than null.
            MaskPrescriptionData maskPrescription = new MaskPrescriptionData();

            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentPrescriptionByInteractionId"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    // The procedure takes an equipment type, so this restricts the results to
                    // masks; the enum value is sent as a TinyInt.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Mask);

                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        // Only the first row is mapped, and any further rows are ignored; an empty
                        // table leaves the container untouched.
                        if (dt.Rows.Count > 0)
                        {
                            // Mapping runs inside the try, so a missing column or a bad conversion
                            // in PopulateMaskPrescription is also reported as DataAccessException.
                            PopulateMaskPrescription(dt.Rows[0], maskPrescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Callers see this one exception type for both database and mapping failures, and
                // the inner exception holds the cause.
                throw new DataAccessException("Unable to load mask prescription via interactionID.", ex);
            }

            return maskPrescription;
        }

        /// <summary>
        /// Loads a Mask Prescription by patientID value.
        /// </summary>
        public MaskPrescriptionData LoadByPatientID(int patientID)
        {
            MaskPrescriptionData maskPrescription = new MaskPrescriptionData();

            try
            {
                // This follows LoadByInteractionID, and only the procedure name and key parameter
                // differ; the same first-row and empty-result rules apply.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentPrescriptionByPatientId"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Mask);

                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            PopulateMaskPrescription(dt.Rows[0], maskPrescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to load mask prescription via patientID.", ex);
            }

            return maskPrescription;
        }

        /// <summary>
        /// Loads a Mask Prescription by prescriptionID value.
        /// </summary>
        public MaskPrescriptionData LoadByPrescriptionID(int prescriptionID)
        {
            MaskPrescriptionData maskPrescription = new MaskPrescriptionData();

            try
            {
                // This also follows LoadByInteractionID, keyed by prescription ID, and it returns
                // an unpopulated container when nothing matches.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetEquipmentPrescriptionByPrescriptionId"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    command.AddInParameter("@PrescriptionID", SqlDbType.Int, prescriptionID);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Mask);

                    using (DataTable dt = DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            PopulateMaskPrescription(dt.Rows[0], maskPrescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to load mask prescription via prescriptionID.", ex);
            }

            return maskPrescription;
        }

        /// <summary>
        /// Save the Mask prescription.
        /// </summary>
        /// <param name="dataContainer">Object containing the mask prescription data record.</param>
        /// <param name="username">Username that is accessing the database.</param>
        public void Save(MaskPrescriptionData dataContainer, string username)
        {
            // The null checks sit outside the try, so their exceptions reach the caller directly
            // instead of being wrapped in DataAccessException.
            ArgumentValidator.CheckForNullReference(dataContainer, "dataContainer");
            ArgumentValidator.CheckForNullReference(username, "username");

            try
            {
                // Save always runs the insert procedure, whatever the container's ID is, and on
                // success the container holds the new keys.
                InsertMaskPrescription(dataContainer, username);
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert mask prescription", ex);
            }
        }

        /// <summary>
        /// Performs fields data mapping from a database record to a data container.
        /// </summary>
        /// <param name="dr">Database record containing fields data.</param>
        /// <param name="mp">Data container to be populated.</param>
        private void PopulateMaskPrescription(DataRow dr, MaskPrescriptionData mp)
        {
            // If either argument is null, nothing is assigned and MarkOld is not called, and no
            // exception is raised here.
            if (mp != null && dr != null)
            {
                // Interaction column data
                mp.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                mp.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                mp.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                mp.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                mp.LastUpdateTime = Utility.GetSafeDateTime(dr["InteractionLastUpdateTime"]);
                mp.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);

                // Prescription column data
                mp.ID = Utility.GetSafeInt(dr["PrescriptionId"]);
                mp.Comments = Utility.GetSafeString(dr["Comments"]);
                mp.PrescribedByPersonID = Utility.GetSafeInt(dr["PrescribedBy"]);

                // Equipment column data
                mp.Equipment.ID = Utility.GetSafeInt(dr["EquipmentID"]);
                mp.Equipment.Description = Utility.GetSafeString(dr["Description"]);
                mp.Equipment.SerialNumber = Utility.GetSafeString(dr["SerialNumber"]);

                // Reminder column data
                mp.Reminder.CompletedDate = Utility.GetSafeDateTime(dr["CompletedDate"]);
                mp.Reminder.CreationDate = Utility.GetSafeDateTime(dr["CreationDate"]);
                mp.Reminder.DueDate = Utility.GetSafeDateTime(dr["DueDate"]);
                // The integer is cast directly to DurationTypes, and a C# enum cast does not check
                // the value, so an unknown number comes through as an undefined member.
                mp.Reminder.DurationType = (DurationTypes)Utility.GetSafeInt(dr["Duration"]);
                mp.Reminder.Increment = Utility.GetSafeShort(dr["Increment"]);
                mp.Reminder.ReminderId = Utility.GetSafeInt(dr["ReminderID"]);
                mp.Reminder.ReminderText = Utility.GetSafeString(dr["ReminderText"]);
                // The reminder's patient is copied from the prescription instead of read from a
                // column, which keeps the two equal; it depends on PatientID being assigned
                // earlier in this method.
                mp.Reminder.Patient.PatientID = mp.PatientID;
                mp.Reminder.LastUpdateTime = Utility.GetSafeDateTime(dr["ReminderLastUpdateTime"]);

                // This is called only after every field has been assigned, and only when a row was
                // actually mapped.
                mp.MarkOld();
            }
        }

        /// <summary>
        /// Inserts the mask prescription record.
        /// </summary>
        /// <param name="mp">Mask Prescription data container object.</param>
        /// <param name="username">Username that is accessing the database.</param>
        private void InsertMaskPrescription(MaskPrescriptionData mp, string username)
        {
            // Exceptions from this command propagate to Save, which wraps them; the using block
            // disposes the command whether or not the call succeeds.
            using (ISqlCommandWrapper command = DBEncore.CreateCommand("InsertMaskPrescription"))
            {
                command.AddInParameter("@Username", SqlDbType.NVarChar, username);

                command.AddInParameter("@PatientID", SqlDbType.Int, mp.PatientID);
                command.AddInParameter("@EquipmentID", SqlDbType.Int, mp.Equipment.ID);
                command.AddInParameter("@Comments", SqlDbType.NVarChar, mp.Comments);
                // A blank or whitespace-only serial number is sent as NULL; for example "   "
                // trims to length 0 and becomes DBNull, while a non-blank value is sent untrimmed.
                if (mp.Equipment.SerialNumber != null && mp.Equipment.SerialNumber.Trim().Length > 0)
                {
                    command.AddInParameter("@SerialNumber", SqlDbType.NVarChar, mp.Equipment.SerialNumber);                   
                }
                else
                {
                    command.AddInParameter("@SerialNumber", SqlDbType.NVarChar, System.DBNull.Value); 
                }

                // A person ID of zero or below counts as unset, so a CreatedByPersonID of 0 is
                // sent as a NULL @CreatedBy; PrescribedBy follows the same rule below.
                if (mp.CreatedByPersonID > 0)
                {
                    command.AddInParameter("@CreatedBy", SqlDbType.Int, mp.CreatedByPersonID); 
                }
                else
                {
                    command.AddInParameter("@CreatedBy", SqlDbType.Int, System.DBNull.Value); 
                }

                if (mp.PrescribedByPersonID > 0)
                {
                    command.AddInParameter("@PrescribedBy", SqlDbType.Int, mp.PrescribedByPersonID); 
                }
                else
                {
                    command.AddInParameter("@PrescribedBy", SqlDbType.Int, System.DBNull.Value); 
                }

                // InteractionTime is sent as @IssuedOn, and any value that fails
                // Utility.IsSqlDateTime is sent as NULL instead.
                if(Utility.IsSqlDateTime(mp.InteractionTime))
                {
                    command.AddInParameter("@IssuedOn", SqlDbType.DateTime, mp.InteractionTime); 
                }
                else
                {
                    command.AddInParameter("@IssuedOn", SqlDbType.DateTime, System.DBNull.Value); 
                }

                // Guid.Empty counts as no interaction GUID and is sent as NULL, so the procedure
                // receives no identifier.
                if (mp.InteractionGUID == System.Guid.Empty)
                {
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, System.DBNull.Value); 
                }
                else
                {
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, mp.InteractionGUID); 
                }

                // LastUpdateTime follows the same rule as the issue date: a value that fails
                // IsSqlDateTime is replaced by NULL.
                if (Utility.IsSqlDateTime(mp.LastUpdateTime))
                {
                    command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, mp.LastUpdateTime); 
                }
                else
                {
                    command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, System.DBNull.Value); 
                }

                // An increment of zero or below is sent as NULL, but the duration on the next line
                // is always sent, even when the increment is NULL.
                if (mp.Reminder.Increment > 0)
                {
                    command.AddInParameter("@ReplacementIncrement", SqlDbType.SmallInt, mp.Reminder.Increment); 
                }
                else
                {
                    command.AddInParameter("@ReplacementIncrement", SqlDbType.SmallInt, System.DBNull.Value); 
                }

                // The duration enum is converted to byte to match the TinyInt parameter.
                command.AddInParameter("@ReplacementDuration", SqlDbType.TinyInt, (byte)mp.Reminder.DurationType);
                command.AddInParameter("@ReminderText", SqlDbType.NVarChar, mp.Reminder.ReminderText);

                // The output sizes are 4 bytes for each int and 16 bytes for the uniqueidentifier.
                command.AddOutParameter("@PrescriptionID", SqlDbType.Int, sizeof(int));
                command.AddOutParameter("@InteractionID", SqlDbType.Int, sizeof(int));
                // The returned GUID uses a separate output name, because @InteractionGUID is
                // already taken by the input parameter.
                command.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                // The output parameters can only be read after this call has run.
                base.DBEncore.ExecuteNonQuery(command);

                // The generated keys are written into the caller's container, so after Save it
                // refers to the newly inserted prescription and interaction.
                mp.ID = Utility.GetSafeInt(command.GetParameterValue("PrescriptionID"));
                mp.InteractionID = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
                mp.InteractionGUID = Utility.GetSafeGuid(command.GetParameterValue("InteractionGUIDout"));
            }
        }
    }
}
