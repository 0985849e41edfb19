/*
 * Reads and writes humidifier prescriptions through stored procedures. Three loaders query the
 * equipment-prescription procedures, each keyed by a different id, and filter them to the
 * humidifier equipment type using the instance's Username. Each maps only the first returned row
 * through PopulateHumidifierPrescription, which also marks the container old. Save checks its
 * arguments and then always inserts through InsertHumidifierPrescription. That method turns unset
 * values into database nulls and copies the generated ids back onto the same container. Failures
 * inside the try blocks reach callers wrapped in DataAccessException.
 */
namespace Encore.DAL.SQLServer.Prescription
{
    using System;

    using System.Data;

    using Encore.Utilities;
    using Encore.DataContainers;
    using Encore.DataContainers.Prescription;
    using Encore.Exception;
    using Encore.SqlServer.Contract;
    using Encore.DAL.Interface;
    using Encore.DAL.Interface.Prescription;

    /// <summary>
    /// This class represents the data access method calls for the Himidifier prescriptions
    /// </summary>
    public class HumidifierPrescriptionDataAccess : DALBase, IHumidifierPrescriptionDataAccess, IDataSave<HumidifierPrescriptionData>
    {
        /// <summary>
        /// Initializes a new instance of the HumidifierPrescriptionDataAccess class.
        /// </summary>
        public HumidifierPrescriptionDataAccess()
        {
        }

        /// <summary>
        /// This method is responsible for loading humidfier prescription data by interactionID
        /// </summary>
        /// <param name="interactionID">this is the interactionID used to get humidifier prescription data</param>
        /// <returns>returns a humidifier prescription data container</returns>
        public HumidifierPrescriptionData LoadByInteractionID(int interactionID)
        {
            // The container is created before the query and returned whether or not a row matched.
            // An unknown interaction id therefore yields a container left at its constructor
            // defaults rather than null.
            HumidifierPrescriptionData humPrescriptionData = new HumidifierPrescriptionData();

            try
            {
                using (var command = this.DBEncore.CreateCommand("GetEquipmentPrescriptionByInteractionId"))
                {
                    // The loaders take the user name from the base class's Username, while Save
                    // receives it as a parameter from the caller.
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    // The equipment-prescription procedure is shared by equipment types, and this
                    // enum value, sent as TinyInt, limits the result to humidifier rows.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Humidifier);

                    using (DataTable dt = this.DBEncore.GetDataTable(command))
                    {
                        // Only the first row is mapped and any further rows are ignored, so the
                        // procedure's row order decides which prescription is returned.
                        if (dt.Rows.Count > 0)
                        {
                            PopulateHumidifierPrescription(dt.Rows[0], humPrescriptionData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // PopulateHumidifierPrescription runs inside this try, so a missing column in the
                // result surfaces here as DataAccessException too.
                throw new DataAccessException("Unable to load humidifier prescription via interactionID.", e);
            }

            return humPrescriptionData;
        }

        /// <summary>
        /// This method is responsible for loading humidfier prescription data by patientID
        /// </summary>
        /// <param name="patientID">this is the patientID used to get the humidifier prescription data</param>
        /// <returns>returns a humidifier prescription data container</returns>
        public HumidifierPrescriptionData LoadByPatientID(int patientID)
        {
            HumidifierPrescriptionData humPrescriptionData = new HumidifierPrescriptionData();

            try
            {
                // This follows the same pattern as LoadByInteractionID, keyed by patient. If the
                // patient has several humidifier prescriptions, only the first row is kept.
                using (var command = this.DBEncore.CreateCommand("GetEquipmentPrescriptionByPatientId"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // The same humidifier filter is used here, so any other equipment
                    // prescriptions for this patient are not returned.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Humidifier);

                    using (DataTable dt = this.DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            PopulateHumidifierPrescription(dt.Rows[0], humPrescriptionData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Unable to load the humidifier prescription via patientID.", e);
            }

            return humPrescriptionData;
        }

        /// <summary>
        /// Gets the humidifier prescription data based on the prescriptionID.
        /// </summary>
        /// <param name="prescriptionID">
        /// The prescriptionID.
        /// </param>
        /// <returns>
        /// A HumidifierPrescriptionData container.
        /// </returns>
        public HumidifierPrescriptionData LoadByPrescriptionID(int prescriptionID)
        {
            HumidifierPrescriptionData humPrescriptionData = new HumidifierPrescriptionData();

            try
            {
                // This lookup is keyed by the prescription id, which
                // PopulateHumidifierPrescription stores in ID. It is the same ID that an insert
                // writes back from @PrescriptionID.
                using (var command = this.DBEncore.CreateCommand("GetEquipmentPrescriptionByPrescriptionId"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PrescriptionID", SqlDbType.Int, prescriptionID);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, EquipmentType.Humidifier);

                    using (DataTable dt = this.DBEncore.GetDataTable(command))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            PopulateHumidifierPrescription(dt.Rows[0], humPrescriptionData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new DataAccessException("Unable to load humidifier prescription via prescriptionID.", e);
            }

            return humPrescriptionData;
        }

        /// <summary>
        /// Save a data container to the database.
        /// </summary>
        /// <param name="dataContainer">Data container of type T.</param>
        /// <param name="username">The username.</param>
        public void Save(HumidifierPrescriptionData dataContainer, string username)
        {
            // The checks sit outside the try, so a null argument fails from the validator itself
            // and is not wrapped in DataAccessException.
            ArgumentValidator.CheckForNullReference(dataContainer, "dataContainer");
            ArgumentValidator.CheckForNullReference(username, "username");

            // Nothing here branches on whether the container was loaded or is new, so every Save
            // call runs the insert procedure.
            try
            {
                // This is a new humidifier order
                this.InsertHumidifierPrescription(dataContainer, username);
            }
            catch (Exception e)
            {
                // InsertHumidifierPrescription has no catch of its own; errors from building or
                // running its command are wrapped only here.
                throw new DataAccessException("Could not insert humidifier prescription", e);
            }
        }

        /// <summary>
        /// This method is responsible for populating a humidifer prescription data container
        /// with data from a data row
        /// </summary>
        /// <param name="dr">this is the dataRow to populate the dataContainer</param>
        /// <param name="hp">this is the data container to populate</param>
        private void PopulateHumidifierPrescription(DataRow dr, HumidifierPrescriptionData hp)
        {
            // If either argument is null, the method returns without changes, so the caller gets
            // the container as it was passed in.
            if (hp != null && dr != null)
            {
                hp.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                hp.InteractionGUID = Utility.GetSafeGuid(dr["InteractionGUID"]);
                hp.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                hp.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                // The container's LastUpdateTime comes from the interaction's last-update column,
                // not from a prescription column.
                hp.LastUpdateTime = Utility.GetSafeDateTime(dr["InteractionLastUpdateTime"]);
                hp.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                // The row's PrescriptionId becomes the container's ID, which links the loaders to
                // LoadByPrescriptionID.
                hp.ID = Utility.GetSafeInt(dr["PrescriptionId"]);
                hp.Comments = Utility.GetSafeString(dr["Comments"]);
                hp.PrescribedByPersonID = Utility.GetSafeInt(dr["PrescribedBy"]);
                // The equipment fields are filled on the container's existing Equipment object
                // from columns of the same row.
                hp.Equipment.ID = Utility.GetSafeInt(dr["EquipmentID"]);
                hp.Equipment.Description = Utility.GetSafeString(dr["Description"]);
                hp.Equipment.SerialNumber = Utility.GetSafeString(dr["SerialNumber"]);

                // This is called only after every field is assigned, so the container is flagged
                // as loaded from storage with its full state in place.
                hp.MarkOld();
            }
        }

        /// <summary>
        /// This method is responsible for inserting a humidifer prescription
        /// </summary>
        /// <param name="hp">this is the humidifier prescription data container used to insert into the database</param>
        /// <param name="username">the username used for storing the insert in the database</param>
        private void InsertHumidifierPrescription(HumidifierPrescriptionData hp, string username)
        {
            // Every parameter is added before ExecuteNonQuery, and the output values are read only
            // after it returns.
            using (var command = this.DBEncore.CreateCommand("InsertHumidifierPrescription"))
            {
                command.AddInParameter("@Username", SqlDbType.NVarChar, username);
                command.AddInParameter("@PatientID", SqlDbType.Int, hp.PatientID);
                command.AddInParameter("@EquipmentID", SqlDbType.Int, hp.Equipment.ID);
                command.AddInParameter("@Comments", SqlDbType.NVarChar, hp.Comments);

                // A null or whitespace-only serial number is sent as a database null. Any other
                // value is sent untrimmed: "  " becomes null, while " A1 " is sent as " A1 ".
                if (hp.Equipment.SerialNumber != null && hp.Equipment.SerialNumber.Trim().Length > 0)
                {
                    command.AddInParameter("@SerialNumber", SqlDbType.NVarChar, hp.Equipment.SerialNumber);
                }
                else
                {
                    command.AddInParameter("@SerialNumber", SqlDbType.NVarChar, DBNull.Value);
                }

                // A person id of zero or less counts as unset and is stored as null. The
                // PrescribedBy check below follows the same rule.
                if (hp.CreatedByPersonID > 0)
                {
                    command.AddInParameter("@CreatedBy", SqlDbType.Int, hp.CreatedByPersonID);
                }
                else
                {
                    command.AddInParameter("@CreatedBy", SqlDbType.Int, DBNull.Value);
                }

                if (hp.PrescribedByPersonID > 0)
                {
                    command.AddInParameter("@PrescribedBy", SqlDbType.Int, hp.PrescribedByPersonID);
                }
                else
                {
                    command.AddInParameter("@PrescribedBy", SqlDbType.Int, DBNull.Value);
                }

                // Interaction times that fail Utility.IsSqlDateTime are sent as null instead of
                // being passed to a SQL DateTime parameter. LastUpdateTime below is handled the
                // same way.
                if (Utility.IsSqlDateTime(hp.InteractionTime))
                {
                    command.AddInParameter("@IssuedOn", SqlDbType.DateTime, hp.InteractionTime);
                }
                else
                {
                    command.AddInParameter("@IssuedOn", SqlDbType.DateTime, DBNull.Value);
                }

                // Guid.Empty means the container carries no interaction GUID, so null is sent and
                // the output @InteractionGUIDout supplies the stored value.
                if (hp.InteractionGUID == Guid.Empty)
                {
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
                }
                else
                {
                    command.AddInParameter("@InteractionGUID", SqlDbType.UniqueIdentifier, hp.InteractionGUID);
                }

                if (Utility.IsSqlDateTime(hp.LastUpdateTime))
                {
                    command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, hp.LastUpdateTime);
                }
                else
                {
                    command.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
                }

                // The output sizes of 4 and 16 are the byte widths of an int and a
                // uniqueidentifier.
                command.AddOutParameter("@PrescriptionID", SqlDbType.Int, 4);
                command.AddOutParameter("@InteractionID", SqlDbType.Int, 4);
                command.AddOutParameter("@InteractionGUIDout", SqlDbType.UniqueIdentifier, 16);

                this.DBEncore.ExecuteNonQuery(command);

                // The generated prescription id, interaction id and interaction GUID overwrite the
                // container's values, so after Save the caller's object refers to the new rows.
                hp.ID = Utility.GetSafeInt(command.GetParameterValue("PrescriptionID"));
                hp.InteractionID = Utility.GetSafeInt(command.GetParameterValue("InteractionID"));
                hp.InteractionGUID = Utility.GetSafeGuid(command.GetParameterValue("InteractionGUIDout"));
            }
        }
    }
}
