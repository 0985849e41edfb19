using System;
using System.Data;

using Encore.DataContainers;
using Encore.DAL.Interface.EDIBulkImport;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.DAL.Publisher;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.EDIBulkImport
{
    /// <summary>
    /// Runs statements for bulk import through DBEncore. Every failure is wrapped in a
    /// DataAccessException, with the original kept as the inner exception.
    /// </summary>
    public class EDIImportDataAccess : DALBase, IEDIImportDataAccess
    {
        public EDIImportDataAccess()
            : base() { }

        /// <summary>
        /// Creates a new Note
        /// </summary>
        /// <param name="note">The note container to persist; it is populated with an id</param>
        public void InsertNote(Note note)
        {
            // note.Author must be non-null. Otherwise the dereference throws inside the try block
            // and surfaces as "Could not insert note".
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("InsertNote"))
                {
                    cmdWrapper.AddInParameter("@Username", SqlDbType.VarChar, Username);
                    cmdWrapper.AddInParameter("@PatientID", SqlDbType.Int, note.PatientId);
                    cmdWrapper.AddInParameter("@NoteText", SqlDbType.VarChar, note.Text);
                    cmdWrapper.AddInParameter("@NoteTypeID", SqlDbType.TinyInt, (int)note.Type);
                    // Notes inserted here are never addressed to a user, so the recipient is
                    // always sent as NULL.
                    cmdWrapper.AddInParameter("@toUserID", SqlDbType.Int, DBNull.Value);
                    cmdWrapper.AddInParameter("@fromUserID", SqlDbType.Int, note.Author.Id);
                    cmdWrapper.AddInParameter("@DateCreated", SqlDbType.DateTime, note.DateCreated);
                    cmdWrapper.AddOutParameter("@NoteID", SqlDbType.Int, 4);
                    cmdWrapper.AddOutParameter("@NoteGUIDOut", SqlDbType.UniqueIdentifier);

                    DBEncore.ExecuteNonQuery(cmdWrapper);

                    // The id and GUID are written back only after the insert succeeds. On failure
                    // the note keeps its previous values.
                    note.Id = Utility.GetSafeInt(cmdWrapper.GetParameterValue("NoteID"));
                    note.NoteGuid = Utility.GetSafeGuid(cmdWrapper.GetParameterValue("NoteGUIDOut"));
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert note", ex);
            }
        }

        /// <summary>
        /// Adds a association of a reminder and an interaction (a reminder resolution).  Does not link
        /// the reminders to notes.
        /// Simply associates the interaction and reminder together in the InteractionReminderResolution table.
        /// </summary>
        /// <param name="interactionId">Unique Id of the interaction</param>
        /// <param name="reminderId">Unique Id of the reminder</param>
        /// <param name="userName">Interaction UserName</param>
        public void AddReminderInteraction(int interactionId, int reminderId, string userName)
        {
            try
            {
                // we need the same username that made the interaction
                // to be on the reminder resolution...
                if (string.IsNullOrEmpty(userName))
                {
                    userName = Username; 
                }

                // setup the command wrapper to use for our query strings and parameters..
                using (ISqlCommandWrapper cmdWrapper =
                    DBEncore.CreateCommand("InsertInteractionReminder"))
                {
                    cmdWrapper.AddInParameter("@Username", SqlDbType.VarChar, userName);
                    cmdWrapper.AddInParameter("@InteractionID", SqlDbType.Int, interactionId);
                    cmdWrapper.AddInParameter("@ReminderID", SqlDbType.Int, reminderId);

                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert interaction reminder", ex);
            }
        }

        /// <summary>
        /// Get the description, ID, and guid for an equipment type via description.
        /// </summary>
        /// <param name="companyID">Company ID for the device Type</param>
        /// <param name="equipmentType">Device Type</param>
        /// <param name="equipmentDescription">Device description</param>
        /// <returns>EquipmentData</returns>
        public EquipmentData GetEDIEquipmentByDescription(int companyID, EquipmentType equipmentType, string equipmentDescription)
        {
            // Stays null when no row matches, so callers must handle a null return for an unknown
            // description.
            EquipmentData returnVal = null;

            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("GetEDIEquipmentByDescription"))
                {
                    // The int company ID is bound as NVarChar, and the conversion happens on the
                    // database side.
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.NVarChar, companyID);
                    cmdWrapper.AddInParameter("@EquipmentTypeID", SqlDbType.TinyInt, (int)equipmentType);
                    cmdWrapper.AddInParameter("@Description", SqlDbType.NVarChar, equipmentDescription);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        // Only the first row is read. If several equipment rows share a
                        // description, any further rows are ignored.
                        if (reader.Read())
                        {
                            returnVal = new EquipmentData(equipmentType);
                            returnVal.ID = Utility.GetSafeInt(reader["EquipmentID"]);
                            returnVal.EquipmentGuid = Utility.GetSafeGuid(reader["EquipmentGUID"]);
                            // The description comes from the argument rather than the row, so the
                            // returned value keeps the caller's exact text.
                            returnVal.Description = equipmentDescription;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to load equipment data via description.", ex);
            }

            return returnVal;
        }

        /// <summary>
        /// Adds a link between the download interaction and the prescription interaction.
        /// </summary>
        /// <param name="downloadInteractionId">Interaction ID of the Download Interaction.</param>
        /// <param name="prescriptionInteractionId">Interaction ID of the Prescription Interaction.</param>
        /// <param name="companyID">User's or patient's Company ID.</param>
        public void AddDownloadPrescriptionLink(int downloadInteractionId, int prescriptionInteractionId, int companyID, string userName)
        {
            try
            {
                // shouldn't expect a username, but use the credential DB user if none provided.
                if (string.IsNullOrEmpty(userName))
                {
                    userName = Username;
                }

                // setup the command wrapper to use for our query strings and parameters..
                using (ISqlCommandWrapper cmdWrapper = 
                    DBEncore.CreateCommand("InsertDownloadPrescription"))
                {
                    cmdWrapper.AddInParameter("@companyID", SqlDbType.Int, companyID);
                    cmdWrapper.AddInParameter("@downloadInteractionID", SqlDbType.Int, downloadInteractionId);
                    cmdWrapper.AddInParameter("@prescriptionInteractionID", SqlDbType.Int, prescriptionInteractionId);
                    cmdWrapper.AddInParameter("@userName", SqlDbType.VarChar, userName);
                    
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not insert download prescription", ex);
            }
        }
    }
}
