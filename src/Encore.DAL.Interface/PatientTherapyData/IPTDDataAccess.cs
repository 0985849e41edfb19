/*
 * Declares storage of raw per-download therapy device data and its waveform channels. It covers
 * loading by interaction, patient or time span, saving new or existing interactions, and reading
 * waveform channels per app session.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Zentevik.Obtedex.TherapyDataContainers.Base;
using Zentevik.Obtedex.TherapyDataContainers.PTD;
using Zentevik.Obtedex.TherapyDataContainers.PTD.Periodic;

namespace Encore.DAL.Interface.PatientTherapyData
{
    public interface IPTDDataAccess
    {
        bool LoadByInteractionID(int interactionID, out PatientTherapyDeviceDataRaw ptddr);
        bool LoadByPatientID(int patientID, out IList<PatientTherapyDeviceDataRaw> ptddrs);
        bool LoadByTimeSpan(int patientID, DateTime startDate, DateTime endDate, out IList<PatientTherapyDeviceDataRaw> ptddrs);
        /// <summary>
        /// Same as the overload above, but it also returns a list of DownloadDateRange through a
        /// second out parameter.
        /// </summary>
        bool LoadByTimeSpan(int patientID, DateTime startDate, DateTime endDate, out IList<PatientTherapyDeviceDataRaw> ptddrs, out IList<DownloadDateRange> downloadDateRanges);
        /// <summary>
        /// These two overloads create a new interaction and return its ID through newInteractionId.
        /// The second one also stores raw bytes with their data type. Its out parameter sits before
        /// rawTherapyData instead of near the end, so callers passing arguments by position must
        /// follow each order.
        /// </summary>
        bool Save(int companyId, Guid interactionGuid, int patientId, DateTime interactionDate, DateTime? lastUpdateTime, string userName, Person createdBy, PatientTherapyDeviceData ptd, uint maxAppSessionID, short lastUnitModeID, out int newInteractionId);
        bool Save(int companyId, Guid interactionGuid, int patientId, DateTime interactionDate, DateTime? lastUpdateTime, string userName, Person createdBy, PatientTherapyDeviceData ptd, out int newInteractionId, byte[] rawTherapyData, StoredTherapyDataTypes dataType, uint maxAppSessionID, short lastUnitModeID);
        /// <summary>
        /// These overloads update an existing interaction by ID instead of creating one; the second
        /// one also takes raw data and its type.
        /// </summary>
        bool Save(int existingInteractionId, PatientTherapyDeviceData ptd);
        bool Save(int existingInteractionId, PatientTherapyDeviceData ptd, byte[] rawTherapyData, StoredTherapyDataTypes dataType);
        KeyValuePair<Guid, int> GetInteractionById(int interactionId);
        /// <summary>
        /// Waveform results map each app session ID to its list of channels. The overloads select
        /// by interaction ID or by patient and storage day, and fetch either all channels or one
        /// PeriodicChannelTypes.
        /// </summary>
        bool GetAllWaveFormChannels(int patientId, DateTime dayStorageDate, List<uint> appSessions, out IDictionary<uint, List<Channel>> waveFormSessions);
        bool GetIndividualWaveformChannels(int interactionId, List<uint> appSessions, PeriodicChannelTypes channelType, out IDictionary<uint, List<Channel>> waveFormSessions);
        /// <summary>
        /// Same lookup as the overload before it, but keyed by patient and day, with channelType
        /// moved after the out parameter.
        /// </summary>
        bool GetIndividualWaveformChannels(int patientId, DateTime dayStorageDate, List<uint> appSessions, out IDictionary<uint, List<Channel>> waveFormSessions, PeriodicChannelTypes channelType);
        bool GetLastFlowWaveFormDateByPatient(int patientId, out DateTime lastWaveFormDate);
        /// <summary>
        /// Spelled Waveform with a lowercase f, unlike GetAllWaveFormChannels, and keyed by
        /// interaction ID instead of by patient and day.
        /// </summary>
        bool GetAllWaveformChannels(int interactionId, List<uint> appSessions, out IDictionary<uint, List<Channel>> waveFormSessions);
    }
}
