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
    /// This class represents the data access method calls for the equipment.
    /// </summary>
    public class EquipmentDataAccess : DALBase, IEquipmentDataAccess, IDataSave<EquipmentData>
    {
        /// <summary>
        /// Initializes a new instance of the EquipmentDataAccess class.
        /// </summary>
        public EquipmentDataAccess()
        {
        }

        /// <summary>
        /// Method to load the specified equipment type.
        /// </summary>
        /// <param name="userName">Request user name.</param>
        /// <param name="equipmentType">Type of equipment to load.</param>
        /// <param name="equipmentDescription">Description of the object to load.</param>
        /// <returns>Returns the specified object or null if it does not exist.</returns>
        public EquipmentData LoadByDescription(
            String userName, EquipmentType equipmentType, String equipmentDescription)
        {
            // Stays null when no equipment matches, which is how callers tell that it does not
            // exist.
            EquipmentData equipmentData = null;

            try
            {
                using (var command = this.DBEncore.CreateCommand("GetEquipmentByDescription"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    // The enum is passed as the value; the SQL type is Int here but TinyInt on
                    // insert.
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.Int, equipmentType);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, equipmentDescription);

                    using (DataTable dtEquipment = this.DBEncore.GetDataTable(command))
                    {
                        if (dtEquipment.Rows.Count > 0)
                        {
                            // Only the first matching row is used, so a duplicate description
                            // quietly resolves to one id.
                            DataRow drEquipment = dtEquipment.Rows[0];

                            equipmentData = new EquipmentData(equipmentType);
                            equipmentData.ID = Utility.GetSafeInt(drEquipment["EquipmentID"]);
                            // The description is copied from the argument rather than from the
                            // row.
                            equipmentData.Description = equipmentDescription;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataAccessException("Unable to load equipment data via description.", ex);
            }

            return equipmentData;
        }

        /// <summary>
        /// Save a data container to the database.
        /// </summary>
        /// <param name="dataContainer">Data container of type T.</param>
        /// <param name="username">The username.</param>
        public void Save(EquipmentData dataContainer, string username)
        {
            // Both checks run before the try, so a null argument is not wrapped in
            // DataAccessException.
            ArgumentValidator.CheckForNullReference(dataContainer, "dataContainer");
            ArgumentValidator.CheckForNullReference(username, "username");

            try
            {
                // New Equipment
                this.InsertEquipment(dataContainer, username);
            }
            catch (Exception e)
            {
                throw new DataAccessException("Unable to save equipment data.", e);
            }
        }

        /// <summary>
        /// Method to create a new equipment record.
        /// </summary>
        /// <param name="equipmentData">Equipment data.</param>
        /// <param name="userName">System user login.</param>
        public void InsertEquipment(EquipmentData equipmentData, String userName)
        {
            try
            {
                using (var command = this.DBEncore.CreateCommand("InsertEquipment"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    command.AddInParameter("@Description", SqlDbType.NVarChar, equipmentData.Description);
                    command.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, equipmentData.Type);
                    command.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    command.AddInParameter("@ExternalID", SqlDbType.NVarChar, equipmentData.ExternalId);
                    // The id of the new row comes back here and is written onto the passed
                    // container.
                    command.AddOutParameter("@EquipmentID", SqlDbType.Int, 4);
                    command.AddOutParameter("@EquipmentGUIDout", SqlDbType.UniqueIdentifier, 16);

                    this.DBEncore.ExecuteNonQuery(command);

                    // The read uses the name without "@"; a null output leaves the id as 0.
                    equipmentData.ID = Utility.GetSafeInt(command.GetParameterValue("EquipmentID"));
                    equipmentData.EquipmentGuid = Utility.GetSafeGuid(command.GetParameterValue("EquipmentGUIDout"));
                }
            }
            catch (Exception ex)
            {
                // When called through Save, this exception is wrapped a second time.
                throw new DataAccessException("Could not insert equipment", ex);
            }
        }
    }
}
