/*
 * Converts rows from an IDataReader into EDI export data containers, wrapping any failure in a
 * DataAccessException that keeps the original error as its inner exception. Three methods read the
 * reader until it is exhausted and group the rows into dictionaries keyed by an integer column:
 * prescription settings by PrescriptionID, and device prescriptions by PatientId. The remaining
 * methods map only the row the reader is already on and never call Read, so the caller must
 * position the reader first. None of the shown methods use instance state, so the order of calls
 * matters only for how the reader is advanced.
 */
#region Namespace Reference
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DAL.Serialization;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.DI;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.Exception;
using Encore.EDI.DataContainers.Types.Reminder;
using Encore.SqlServer.Contract;
using Encore.Utilities;

#endregion Namespace Reference

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// Implements the EDI Export DAL functions
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region Private Methods

        /// <summary>
        /// Reads every remaining row and groups the settings by PrescriptionID, keeping row order
        /// within each list; Rank is copied but nothing here sorts by it. For example, rows with
        /// PrescriptionID 7, 7, 9 give {7: [first, second], 9: [third]}. An empty reader gives an
        /// empty dictionary, not null. The reader is left exhausted, and closing it stays with the
        /// caller.
        /// </summary>
        private IDictionary<int, IList<PrescriptionSettingsDataDT>> PopulatePrescriptionSettings(IDataReader dr)
        {
            IDictionary<int, IList<PrescriptionSettingsDataDT>> EDITherapySettingsHash = new Dictionary<int, IList<PrescriptionSettingsDataDT>>();

            // Any exception from a column lookup, such as a name missing from the result set, is
            // rethrown as DataAccessException, and the partly built dictionary is discarded.
            try
            {
                while (dr.Read())
                {
                    // The key is read first so that rows sharing a PrescriptionID land in the same
                    // list.
                    int PrescriptionID = Utility.GetSafeInt(dr["PrescriptionID"]);

                    PrescriptionSettingsDataDT TherapySettingsDataDT = new PrescriptionSettingsDataDT();

                    TherapySettingsDataDT.UnitMode = Utility.GetSafeString(dr["Mode"]);
                    TherapySettingsDataDT.UnitModeAttribute = Utility.GetSafeString(dr["Attribute"]);
                    TherapySettingsDataDT.Rank = Utility.GetSafeInt(dr["Rank"]);
                    TherapySettingsDataDT.PrescriptionSettingsID = Utility.GetSafeInt(dr["PrescriptionSettingsID"]);

                    IList<PrescriptionSettingsDataDT> lstTherapySettingsStub;

                    // TryGetValue chooses between appending to an existing list and starting a new
                    // one for a key seen for the first time.
                    bool TherapyResultExists = EDITherapySettingsHash.TryGetValue(PrescriptionID, out lstTherapySettingsStub);

                    if (TherapyResultExists)
                    {
                        // The indexer returns the same list object that TryGetValue produced, so
                        // appending here changes the list already stored in the dictionary.
                        EDITherapySettingsHash[PrescriptionID].Add(TherapySettingsDataDT);
                    }
                    else
                    {
                        lstTherapySettingsStub = new List<PrescriptionSettingsDataDT>();
                        lstTherapySettingsStub.Add(TherapySettingsDataDT);

                        // Adding through the KeyValuePair overload cannot hit a duplicate key
                        // here, because TryGetValue has just reported that the key is absent.
                        EDITherapySettingsHash.Add(new KeyValuePair<int, IList<PrescriptionSettingsDataDT>>(PrescriptionID, lstTherapySettingsStub));
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate the prescription settings container", e);
            }

            // Returned only after Read has returned false, so the caller cannot read further rows
            // from this result set.
            return EDITherapySettingsHash;
        }

        /// <summary>
        /// Populate Device Prescriptions
        /// </summary>
        /// <param name="dr"> Data reader</param>
        /// <returns>IDictionary of InteractionBaseDT </returns>
        private IDictionary<int, IList<InteractionBaseDT>> PopulateBaseDevicePrescriptions(IDataReader dr)
        {
            // Groups device prescriptions by PatientId, for example rows for patients 3, 5, 3 give
            // {3: [a, c], 5: [b]}. Each entry is a DevicePrescription3DT stored as
            // InteractionBaseDT, so callers must cast to reach the device fields. An empty reader
            // yields an empty dictionary.
            IDictionary<int, IList<InteractionBaseDT>> ediTherapies = new Dictionary<int, IList<InteractionBaseDT>>();

            try
            {
                while (dr.Read())
                {
                    int PatientId = Utility.GetSafeInt(dr["PatientId"]);


                    // This container carries the device as a string DeviceCode, plus CircuitType
                    // and PrescriptionState; the 21 variant below reads DeviceID and UnitMode
                    // instead, so the two methods need different result-set columns.
                    DevicePrescription3DT devicePrescription = new DevicePrescription3DT();

                    // Casting an integer to an enum does not validate it: an InteractionTypeID
                    // with no matching member keeps its numeric value without an exception.
                    devicePrescription.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                    devicePrescription.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                    devicePrescription.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                    devicePrescription.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                    devicePrescription.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                    devicePrescription.DeviceCode = Utility.GetSafeString(dr["DeviceCode"]);
                    devicePrescription.Comments = Utility.GetSafeString(dr["Comments"]);
                    devicePrescription.PrescribedBy = Utility.GetSafeGuid(dr["PrescribedByPersonGuid"]);
                    devicePrescription.PrescriptionID = Utility.GetSafeInt(dr["PrescriptionID"]);
                    devicePrescription.SerialNumber_LotNumber = Utility.GetSafeString(dr["SerialNumber"]);
                    devicePrescription.UnitModelNumber = Utility.GetSafeString(dr["UnitModelNumber"]);
                    devicePrescription.Deleted = Utility.GetSafeBoolean(dr["Deleted"]);
                    devicePrescription.CheckSum = Utility.GetSafeInt(dr["CheckSum"]);
                    devicePrescription.CircuitType = Utility.GetSafeString(dr["CircuitType"]);
                    // Named by its full namespace, this enum is also cast without a range check,
                    // so unknown state IDs pass through as raw numbers.
                    devicePrescription.PrescriptionState = (Encore.DataContainers.Prescription.PrescriptionState)Utility.GetSafeInt(dr["PrescriptionStateID"]);

                    IList<InteractionBaseDT> lstDevicePrescriptions;

                    // Uses the same grouping as the settings method: append if the patient already
                    // has a list, otherwise create one holding this row.
                    bool result = ediTherapies.TryGetValue(PatientId, out lstDevicePrescriptions);

                    if (result)
                    {
                        ediTherapies[PatientId].Add(devicePrescription);
                    }
                    else
                    {
                        lstDevicePrescriptions = new List<InteractionBaseDT>();
                        lstDevicePrescriptions.Add(devicePrescription);

                        ediTherapies.Add(new KeyValuePair<int, IList<InteractionBaseDT>>(PatientId, lstDevicePrescriptions));
                    }
                }
            }
            catch (System.Exception e)
            {
                // The message names the container type, which helps tell this failure apart from
                // the 2 DT variant below.
                throw new DataAccessException("Unable to populate the device prescription container", e);
            }
            return ediTherapies;
        }

        /// <summary>
        /// Populate Device Prescriptions
        /// </summary>
        /// <param name="dr"> Data reader</param>
        /// <returns>IDictionary of InteractionBaseDT </returns>
        private IDictionary<int, IList<InteractionBaseDT>> PopulateBaseDevicePrescriptions21(IDataReader dr)
        {
            // Same per-patient grouping as the method above, but it builds DevicePrescription2DT
            // objects and reads a different column set. The reader is consumed to the end, and an
            // empty reader returns an empty dictionary.
            IDictionary<int, IList<InteractionBaseDT>> ediTherapies = new Dictionary<int, IList<InteractionBaseDT>>();

            try
            {
                while (dr.Read())
                {
                    int PatientId = Utility.GetSafeInt(dr["PatientId"]);

                    DevicePrescription2DT devicePrescription = new DevicePrescription2DT();

                    devicePrescription.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                    devicePrescription.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                    devicePrescription.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                    devicePrescription.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                    devicePrescription.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                    // The device is read here as an integer DeviceID, whereas the other variant
                    // reads a DeviceCode string; the result set must contain this column or the
                    // lookup throws.
                    devicePrescription.DeviceID = Utility.GetSafeInt(dr["DeviceID"]);
                    devicePrescription.Comments = Utility.GetSafeString(dr["Comments"]);
                    devicePrescription.PrescribedBy = Utility.GetSafeGuid(dr["PrescribedByPersonGuid"]);
                    devicePrescription.PrescriptionID = Utility.GetSafeInt(dr["PrescriptionID"]);
                    devicePrescription.SerialNumber_LotNumber = Utility.GetSafeString(dr["SerialNumber"]);
                    devicePrescription.UnitModelNumber = Utility.GetSafeString(dr["UnitModelNumber"]);
                    devicePrescription.Deleted = Utility.GetSafeBoolean(dr["Deleted"]);
                    devicePrescription.CheckSum = Utility.GetSafeInt(dr["CheckSum"]);
                    // UnitModeID is cast to UnitModes without validation, and unlike the settings
                    // method, the mode is stored as an enum rather than a string.
                    devicePrescription.UnitMode = (UnitModes)Utility.GetSafeInt(dr["UnitModeID"]);

                    IList<InteractionBaseDT> lstDevicePrescriptions;

                    // Rows for the same PatientId collect into one list in reader order.
                    bool result = ediTherapies.TryGetValue(PatientId, out lstDevicePrescriptions);

                    if (result)
                    {
                        ediTherapies[PatientId].Add(devicePrescription);
                    }
                    else
                    {
                        lstDevicePrescriptions = new List<InteractionBaseDT>();
                        lstDevicePrescriptions.Add(devicePrescription);

                        ediTherapies.Add(new KeyValuePair<int, IList<InteractionBaseDT>>(PatientId, lstDevicePrescriptions));
                    }
                }
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate the device prescription 2 dt container", e);
            }

            return ediTherapies;
        }

        /// <summary>
        /// Populates the compliance stub.
        /// </summary>
        /// <param name="dr">The DR.</param>
        private static InteractionBaseDT PopulateComplianceStub(IDataReader dr)
        {
            // Maps only the current row and does not call Read, so the caller must already have
            // advanced the reader. It fills just the five common interaction fields, which the
            // specific populators below also read from the same column names.
            InteractionBaseDT interactionDT = new InteractionBaseDT();
            try
            {
                // The interaction type comes from an unchecked integer-to-enum cast, as in the
                // other populators.
                interactionDT.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                interactionDT.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                interactionDT.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                interactionDT.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                // EntityId is kept as a string taken from the InteractionGUID column, while
                // CreatedBy is stored as a Guid.
                interactionDT.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate the interaction stub", e);
            }
            return interactionDT;
        }


        /// <summary>
        /// Populates the Reminder Interaction.
        /// </summary>
        /// <param name="dr">The DR.</param>
        private static ReminderInteractionDT PopulateReminderInteraction(IDataReader dr)
        {
            // Builds the link between an interaction and a reminder from the current row, using
            // two GUID columns plus the creator; no interaction fields are filled.
            ReminderInteractionDT reminderInteraction = new ReminderInteractionDT();
            try
            {
                reminderInteraction.InteractionGuid = Utility.GetSafeGuid(dr["InteractionGuid"]);
                reminderInteraction.ReminderGuid = Utility.GetSafeGuid(dr["ReminderGuid"]);
                reminderInteraction.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate ReminderInteraction object", e);
            }
            return reminderInteraction;
        }

        /// <summary>
        /// Populates the Reminder.
        /// </summary>
        /// <param name="dr">The DR.</param>
        private static ReminderDT PopulateReminder(IDataReader dr)
        {
            // Maps the current row to a ReminderDT without advancing the reader; it shares only
            // LastUpdateTime, CreatedByPersonGuid and Deleted column names with the interaction
            // populators.
            ReminderDT reminder = new ReminderDT();
            try
            {
                // Completed and CompletedDate are read independently, and nothing here checks that
                // a completed reminder has a matching date.
                reminder.Completed = Utility.GetSafeBoolean(dr["Completed"]);
                reminder.CompletedDate = Utility.GetSafeDateTime(dr["CompletedDate"]);
                reminder.CreationDate = Utility.GetSafeDateTime(dr["CreationDate"]);
                reminder.DueDate = Utility.GetSafeDateTime(dr["DueDate"]);
                reminder.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                reminder.ReminderText = Utility.GetSafeString(dr["ReminderText"]);
                // The reminder's identity comes from ReminderGUID, stored as a string like the
                // interactions' EntityId.
                reminder.EntityId = Utility.GetSafeString(dr["ReminderGUID"]);
                // Duration and Increment are copied as plain integers with no unit conversion or
                // range check.
                reminder.Duration = Utility.GetSafeInt(dr["Duration"]);
                reminder.Increment = Utility.GetSafeInt(dr["Increment"]);
                reminder.CreatedByGuid = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                reminder.Deleted = Utility.GetSafeBoolean(dr["Deleted"]);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate reminder", e);
            }
            return reminder;
        }

        /// <summary>
        /// Populate Compliance VIC
        /// </summary>
        /// <param name="dr"> Data reader</param>
        /// <returns>ComplianceVICDT</returns>
        private static ComplianceVICDT PopulateComplianceVIC(IDataReader dr)
        {
            // Maps the current row to a ComplianceVICDT: the five common interaction columns plus
            // the compliance-specific ones. The reader is not advanced.
            ComplianceVICDT complianceVICDT = new ComplianceVICDT();
            try
            {
                complianceVICDT.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                complianceVICDT.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                complianceVICDT.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                complianceVICDT.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                complianceVICDT.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                // Copied as an integer count with no range check against the reporting period.
                complianceVICDT.DaysMoreThan4Hours = Utility.GetSafeInt(dr["DaysMoreThan4Hours"]);
                complianceVICDT.ProvidedBy = Utility.GetSafeString(dr["ProvidedBy"]);
                complianceVICDT.RecordedBy = Utility.GetSafeString(dr["RecordedBy"]);
                complianceVICDT.Checkcode = Utility.GetSafeString(dr["Checkcode"]);
                // StartDateFromDevice uses the non-nullable DateTime getter, unlike the Best30
                // dates in the VIC 90 populator.
                complianceVICDT.StartDateFromDevice = Utility.GetSafeDateTime(dr["StartDateFromDevice"]);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate compliance vic container", e);
            }
            return complianceVICDT;
        }

        /// <summary>
        /// Populate Compliance VIC 90
        /// </summary>
        /// <param name="dr"> Data reader</param>
        /// <returns>ComplianceVIC90DT</returns>
        private ComplianceVIC90DT PopulateComplianceVIC90(IDataReader dr)
        {
            // An instance method, but it uses no instance members, so it behaves the same as the
            // static populators. It maps the current row only.
            ComplianceVIC90DT complianceVIC90DT = new ComplianceVIC90DT();
            try
            {
                complianceVIC90DT.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                complianceVIC90DT.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                complianceVIC90DT.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                complianceVIC90DT.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                complianceVIC90DT.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                // The day counts go through a byte getter, so their values must fit the byte range
                // 0 to 255. They use the nullable getter, as do the Best30 fields, whereas
                // StartDate and EndDate use the non-nullable one.
                complianceVIC90DT.CompliantDays = Utility.GetSafeNullableByte(dr["CompliantDays"]);
                complianceVIC90DT.DaysWithUsage = Utility.GetSafeNullableByte(dr["DaysWithUsage"]);
                complianceVIC90DT.StartDate = Utility.GetSafeDateTime(dr["StartDate"]);
                complianceVIC90DT.EndDate = Utility.GetSafeDateTime(dr["EndDate"]);
                // The best 30-day window is read as two nullable dates plus a nullable count;
                // nothing here checks that start precedes end.
                complianceVIC90DT.Best30StartDate = Utility.GetSafeNullableDateTime(dr["Best30StartDate"]);
                complianceVIC90DT.Best30EndDate = Utility.GetSafeNullableDateTime(dr["Best30EndDate"]);
                complianceVIC90DT.Best30CompliantDays = Utility.GetSafeNullableByte(dr["Best30CompliantDays"]);
                // Read as a double, so fractional hours such as 5.75 survive.
                complianceVIC90DT.AverageTherapyHoursPerDay = Utility.GetSafeDouble(dr["AverageTherapyHoursPerDay"]);
                complianceVIC90DT.AverageCode = Utility.GetSafeBoolean(dr["AverageCode"]);
                complianceVIC90DT.RangeAchieved = Utility.GetSafeBoolean(dr["RangeAchieved"]);
                complianceVIC90DT.ProvidedBy = Utility.GetSafeString(dr["ProvidedBy"]);
                complianceVIC90DT.RecordedBy = Utility.GetSafeString(dr["RecordedBy"]);
                // VIC90Code is copied as text without validation.
                complianceVIC90DT.VIC90Code = Utility.GetSafeString(dr["VIC90Code"]);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate compliance vic 90 container", e);
            }
            return complianceVIC90DT;
        }

        /// <summary>
        /// Populates the phone in compliance container
        /// </summary>
        /// <param name="dr">The DR.</param>
        static PhoneInComplianceDT PopulatePhoneInCompliance(IDataReader dr)
        {
            // With no access modifier this static method is private to the class, like the other
            // populators. It maps the current row to a PhoneInComplianceDT without advancing the
            // reader.
            PhoneInComplianceDT phoneInComplianceDT = new PhoneInComplianceDT();

            try
            {
                phoneInComplianceDT.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                phoneInComplianceDT.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                phoneInComplianceDT.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                phoneInComplianceDT.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                phoneInComplianceDT.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                // Therapy and blower hours are doubles, while the session counts below are
                // integers.
                phoneInComplianceDT.TotalTherapyHours = Utility.GetSafeDouble(dr["TotalTherapyHours"]);
                phoneInComplianceDT.TotalSessions4Hours = Utility.GetSafeInt(dr["TotalSessions4Hours"]);
                phoneInComplianceDT.TotalBlowerHours = Utility.GetSafeDouble(dr["TotalBlowerHours"]);
                phoneInComplianceDT.Checksum = Utility.GetSafeInt(dr["Checksum"]);
                phoneInComplianceDT.HumidifierSettings = Utility.GetSafeInt(dr["HumidifierSettings"]);
                phoneInComplianceDT.TherapyStartDate = Utility.GetSafeDateTime(dr["TherapyStartDate"]);
                // The column names abbreviate Average as Avg and drop MoreThan, so the strings
                // here must be updated if the query's aliases change.
                phoneInComplianceDT.TherapyHours7DayAverage = Utility.GetSafeDouble(dr["TherapyHours7DayAvg"]);
                phoneInComplianceDT.TherapyHours30DayAverage = Utility.GetSafeDouble(dr["TherapyHours30DayAvg"]);
                phoneInComplianceDT.SessionsMoreThan4HoursIn7Days = Utility.GetSafeInt(dr["Sessions4HoursIn7Days"]);
                phoneInComplianceDT.SessionsMoreThan4HoursIn30Days = Utility.GetSafeInt(dr["Sessions4HoursIn30Days"]);

            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate the PhoneInCompliance Container", e);
            }
            return phoneInComplianceDT;
        }

        /// <summary>
        /// Populates the Patient Contact container
        /// </summary>
        /// <param name="dr">The DR.</param>
        private static PatientContactDT PopulatePatientContact(IDataReader dr)
        {
            // Maps the current row to a PatientContactDT using only descriptions and notes. It
            // reads no columns for the external IDs and GUIDs and sets them to string.Empty and
            // Guid.Empty instead, so the result set needs only the nine columns named here.
            PatientContactDT patientContact = new PatientContactDT();

            try
            {
                // These first five columns are the common interaction fields; the contact-specific
                // fields follow.
                patientContact.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                patientContact.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                patientContact.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                patientContact.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                patientContact.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                patientContact.ContactReason = Utility.GetSafeString(dr["ContactReasonDescription"]);
                patientContact.Notes = Utility.GetSafeString(dr["Notes"]);
                patientContact.ContactType = Utility.GetSafeString(dr["PatientContactTypeDescription"]);
                patientContact.ContactDate = Utility.GetSafeDateTime(dr["ContactDate"]);
                // These fixed values give every contact from this variant the same empty
                // identifiers, so they cannot be told apart by external ID or GUID.
                patientContact.ContactReasonExternalID = string.Empty;
                patientContact.ContactReasonGUID = Guid.Empty;
                patientContact.ContactTypeExternalID = string.Empty;
                patientContact.ContactTypeGUID = Guid.Empty;
            }
            catch (System.Exception e)
            {
                throw new DataAccessException("Unable to populate PatientContactDT from datareader", e);
            }
            return patientContact;
        }

        /// <summary>
        /// Populates the Patient Contact container
        /// </summary>
        /// <param name="dr">The DR.</param>
        private static PatientContactDT PopulatePatientContact2(IDataReader dr)
        {
            // Same mapping as PopulatePatientContact, but it also reads the contact reason and
            // contact type identifiers from four extra columns. Calling it on a result set without
            // those columns throws, and the error is wrapped as DataAccessException.
            PatientContactDT patientContact = new PatientContactDT();

            try
            {
                patientContact.InteractionType2 = (InteractionTypes)Utility.GetSafeInt(dr["InteractionTypeID"]);
                patientContact.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                patientContact.LastUpdate = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
                patientContact.CreatedBy = Utility.GetSafeGuid(dr["CreatedByPersonGuid"]);
                patientContact.EntityId = Utility.GetSafeString(dr["InteractionGUID"]);
                patientContact.ContactReason = Utility.GetSafeString(dr["ContactReasonDescription"]);
                patientContact.Notes = Utility.GetSafeString(dr["Notes"]);
                patientContact.ContactType = Utility.GetSafeString(dr["PatientContactTypeDescription"]);
                patientContact.ContactDate = Utility.GetSafeDateTime(dr["ContactDate"]);
                patientContact.ContactReasonExternalID = Utility.GetSafeString(dr["ContactReasonExternalID"]);
                patientContact.ContactReasonGUID = Utility.GetSafeGuid(dr["ContactReasonGUID"]);
                // The external ID column carries a PatientContactType prefix, but the GUID column
                // on the next line is named ContactTypeGUID; each string must match the result set
                // exactly.
                patientContact.ContactTypeExternalID = Utility.GetSafeString(dr["PatientContactTypeExternalID"]);
                patientContact.ContactTypeGUID = Utility.GetSafeGuid(dr["ContactTypeGUID"]);
            }
            catch (System.Exception e)
            {
                // The message is identical to the first variant's, so only the inner exception and
                // stack trace show which variant failed.
                throw new DataAccessException("Unable to populate PatientContactDT from datareader", e);
            }
            return patientContact;
        }

        #endregion Private Methods
    }
}
