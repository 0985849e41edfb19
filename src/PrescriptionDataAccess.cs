/*
 * Reads and writes modem and prescription data through stored procedures, most of them tagged with
 * the inherited Username. GetRxDeliveryDate returns the next modem call time for a patient, taken
 * from an output parameter of GetModemNextCallByPatientID. GetGenericPrescriptions reads rows
 * through a data reader into a list of GenericPrescription objects and calls DBEncore.Disconnect
 * afterwards. QueueModemSendConfigRequest inserts one modem queue event for a device serial
 * number. Each method rethrows failures as DataAccessException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Prescription Data Access Class
    /// Implementation of the IPrescriptionDataAccess contract
    /// </summary>
    public class PrescriptionDataAccess
         : DALBase, IPrescriptionDataAccess
    {
        /// <summary>
        /// Constructor
        ///</summary>
        public PrescriptionDataAccess()
        {}

        /// <summary>
        /// GetRxDeliveryDate
        /// </summary>
        public DateTime GetRxDeliveryDate(int patientID)
        {
            // Left unassigned until the output parameter is read. The compiler accepts this
            // because the catch block always throws, so the return is reached only after the
            // assignment.
            DateTime dt;
            try
            {
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetModemNextCallByPatientID"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    // A DateTime output parameter declared with size 0. Its value is available
                    // only after ExecuteNonQuery has run.
                    command.AddOutParameter("@NextCall", SqlDbType.DateTime, 0);
                    this.DBEncore.ExecuteNonQuery(command);
                    dt = Utility.GetSafeDateTime(command.GetParameterValue("NextCall"));
                }
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not retrieve next modem call time for patient " + patientID, sqlEx);
            }

            return dt;
        }

        /// <summary>
        /// Gets all the prescription from the interaction.
        /// </summary>
        /// <param name="patientID">the patient id</param>
        /// <param name="interactionID">the interaction id</param>
        /// <returns>returns a list of prescriptions from an interaction.</returns>
        public IList<GenericPrescription> GetGenericPrescriptions(int patientID, int interactionID)
        {
            // Returned empty, not null, when the procedure yields no rows.
            IList<GenericPrescription> lres = new List<GenericPrescription>();

            try
            {
                // Execute the stored procedure
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("GetGenericPrescriptions"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);                    
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientID);
                    command.AddInParameter("@InteractionID", SqlDbType.Int, interactionID);
                    // A data reader maps rows one at a time while the connection stays open. The
                    // using block disposes the reader before the finally block runs.
                    using (IDataReader dr = this.DBEncore.GetDataReader(command))
                    {
                        while (dr.Read())
                        {
                            // The interaction type is read from each row and cast directly to
                            // InteractionTypes. C# enum casts do not validate, so a number with no
                            // matching member still produces a value.
                            GenericPrescription obj = new GenericPrescription((DataContainers.InteractionTypes) Utility.GetSafeInt(dr["InteractionTypeID"]));
                            obj.ID = Utility.GetSafeInt(dr["PrescriptionID"]);
                            obj.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                            obj.Equipment.Description = Utility.GetSafeString(dr["Description"]);
                            obj.Equipment.SerialNumber = Utility.GetSafeString(dr["SerialNumber"]);
                            obj.ExpirationDate = Utility.GetSafeDateTime(dr["ExpirationDate"]);
                            obj.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                            obj.Comments = Utility.GetSafeString(dr["Comments"]);
                            obj.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);
                            lres.Add(obj);
                        }
                    }
                }
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not retrieve prescription for interaction " + interactionID, sqlEx);
            }
            finally
            {
                // Disconnect runs whether the read succeeded or threw, releasing the connection
                // that was held open for the reader.
                this.DBEncore.Disconnect();
            }

            return lres;
        }

        /// <summary>
        /// QueueModemSendConfigRequest
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="configRefID"></param>
        /// <param name="configTypeID"></param>
        /// <param name="patientId"></param>
        public bool QueueModemSendConfigRequest(string deviceID, int configRefID, int configTypeID, int patientId)
        {
            bool bSuccess = false;
            try
            {
                // Inserts a single queue row linking the device serial, patient, config reference
                // and config type. Nothing is read back from the procedure.
                using (ISqlCommandWrapper command = this.DBEncore.CreateCommand("InsertModemQueueEvent"))
                {
                    command.AddInParameter("@Username", SqlDbType.NVarChar, this.Username);
                    command.AddInParameter("@ReferenceID", SqlDbType.Int, configRefID);
                    command.AddInParameter("@PatientID", SqlDbType.Int, patientId);
                    command.AddInParameter("@ModemQueueTypeID", SqlDbType.Int, configTypeID);
                    command.AddInParameter("@DeviceSerialNumber ", SqlDbType.NVarChar, deviceID);
                    this.DBEncore.ExecuteNonQuery(command);
                }
            }
            catch (System.Exception sqlEx)
            {
                throw new DataAccessException("Could not insert modem send config request", sqlEx);
            }
            return bSuccess;
        }
    }
}
