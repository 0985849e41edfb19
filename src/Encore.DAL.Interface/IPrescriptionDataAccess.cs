/*
 * Reads a patient's GetRxDeliveryDate value and prescriptions for one interaction, and queues a
 * modem config request whose outcome comes back as a bool.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface
{
    public interface IPrescriptionDataAccess
    {
        DateTime GetRxDeliveryDate(int patientID);
        IList<GenericPrescription> GetGenericPrescriptions(int patientID, int interactionID);
        /// <summary>
        /// deviceID is a string here, while the config reference, config type and patient are ints.
        /// </summary>
        bool QueueModemSendConfigRequest(string deviceID, int configRefID, int configTypeID, int patientId);
    }
}
