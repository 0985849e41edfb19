/*
 * Turns rows from the export database into EDI data containers: numbered questionnaire answers
 * from a DataRow, patient selection and patient demographic records from an IDataReader, and a
 * download-to-prescription link from a reader row. Helpers map stored gender, marital status and
 * transport codes onto EDI enumerations, and another checks whether a named table exists. The
 * reader-based patient populators call Read themselves until it returns false, so the caller
 * passes a freshly executed reader that has not been advanced, and still owns and disposes it
 * afterwards. PopulatePatientDemographics calls MapGender and MapMaritalStatus on every row, so
 * one unmappable code anywhere aborts the whole read. DoesTableExist is the only member here that
 * runs a database command, through DBEncore.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Encore.SqlServer.Contract;
using Encore.DAL.Interface.EPBulkExport;
using Encore.EDI.DataContainers;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.EDI.DataContainers.Types.People;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.DeviceData;
using Encore.Exception;
using Encore.Utilities;
using Encore.DataContainers;
using Zentevik.Obtedex.TherapyDataContainers.Base;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    /// <summary>
    /// EDI Export Data Access Implementation
    /// </summary>
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        #region Private Methods

        /// <summary>
        /// Populates Fosq10 Questionnaire
        /// </summary>
        /// <param name="dr">DataRow containing DB value</param>
        private static List<ShortFOSQQuestionDT> PopulateFosq10Questions(DataRow dr)
        {
            // Builds exactly ten entries, one per column Q1 to Q10, added in ascending order, so
            // the entry at list index i has QuestionNumber i + 1 and holds the value of column Q(i
            // + 1).
            List<ShortFOSQQuestionDT> fosqQuestions = new List<ShortFOSQQuestionDT>();

            // The DataRow indexer throws when a named column is absent from the table, so a row
            // lacking any of Q1 to Q10 lands in the catch below and the caller never receives a
            // partially filled list.
            try
            {
                // A new container is created for every question; reusing one instance would leave
                // every list slot pointing at the same object, carrying only the last answer.
                ShortFOSQQuestionDT fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 1;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q1"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 2;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q2"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 3;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q3"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 4;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q4"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 5;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q5"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 6;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q6"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 7;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q7"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 8;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q8"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 9;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q9"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new ShortFOSQQuestionDT();
                fosqQuestion.QuestionNumber = 10;
                fosqQuestion.Answer = Utility.GetSafeInt(dr["Q10"]);
                fosqQuestions.Add(fosqQuestion);
            }
            catch (System.Exception e)
            {
                // The original exception is kept as InnerException, which is where the name of a
                // missing column or the conversion failure can be found.
                throw new DataAccessException("Could not retrieve ShortFosqQuestion", e);
            }

            return fosqQuestions;
        }

        /// <summary>
        /// Populates ESS Questionnaire
        /// </summary>
        /// <param name="dr">DataRow contaiinng DB value</param>
        private static List<ESSQuestionDT> PopulateESSQuestions(DataRow dr)
        {
            // Builds exactly eight entries from columns Q1 to Q8 in ascending order; any further
            // columns in the row are ignored, and the list is never shorter than eight when the
            // method returns.
            List<ESSQuestionDT> essQuestions = new List<ESSQuestionDT>();

            // Any failure while reading or converting a column, including an absent Qn column, is
            // rethrown as DataAccessException, so callers see one exception type whatever went
            // wrong.
            try
            {
                // Each question gets its own ESSQuestionDT instance, so the eight list entries
                // stay independent.
                ESSQuestionDT essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 1;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q1"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 2;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q2"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 3;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q3"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 4;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q4"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 5;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q5"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 6;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q6"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 7;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q7"]);
                essQuestions.Add(essQuestion);

                essQuestion = new ESSQuestionDT();
                essQuestion.QuestionNumber = 8;
                essQuestion.Answer = Utility.GetSafeInt(dr["Q8"]);
                essQuestions.Add(essQuestion);
            }
            catch (System.Exception e)
            {
                // The inner exception preserves the underlying cause, such as the column that
                // could not be read.
                throw new DataAccessException("Could not retrieve ESSQuestions", e);
            }

            return essQuestions;
        }

        /// <summary>
        /// Populates FOSQ Questionnaire
        /// </summary>
        /// <param name="row">DataRow containing DB value</param>
        private static List<FOSQQuestionDT> PopulateFosqQuestions(DataRow row)
        {
            // Builds exactly thirty entries from columns Q1 to Q30 in ascending order,
            // QuestionNumber n taking the value of column Qn; the source row must therefore expose
            // all thirty columns.
            List<FOSQQuestionDT> fosqQuestions = new List<FOSQQuestionDT>();

            // One missing or unconvertible column out of the thirty makes the whole method fail,
            // and the list built so far is discarded.
            try
            {
                // A fresh FOSQQuestionDT is created for every question so that each list entry
                // keeps its own answer.
                FOSQQuestionDT fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 1;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q1"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 2;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q2"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 3;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q3"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 4;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q4"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 5;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q5"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 6;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q6"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 7;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q7"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 8;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q8"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 9;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q9"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 10;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q10"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 11;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q11"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 12;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q12"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 13;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q13"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 14;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q14"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 15;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q15"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 16;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q16"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 17;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q17"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 18;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q18"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 19;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q19"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 20;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q20"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 21;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q21"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 22;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q22"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 23;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q23"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 24;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q24"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 25;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q25"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 26;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q26"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 27;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q27"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 28;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q28"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 29;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q29"]);
                fosqQuestions.Add(fosqQuestion);

                fosqQuestion = new FOSQQuestionDT();
                fosqQuestion.QuestionNumber = 30;
                fosqQuestion.Answer = Utility.GetSafeInt(row["Q30"]);
                fosqQuestions.Add(fosqQuestion);

            }
            catch (System.Exception e)
            {
                // The caught exception is passed along as InnerException, which identifies the
                // failing column or conversion.
                throw new DataAccessException("Could not retrieve ESSQuestions", e);
            }

            return fosqQuestions;
        }


        /// <summary>
        /// Populates the patient selection information.
        /// </summary>
        /// <param name="dataReader">DataReader containing query value</param>
        private static IList<PatientSelection> PopulatePatientSelection(IDataReader dataReader)
        {
            // An empty reader produces an empty list, never null, so callers can iterate the
            // result without a null check.
            IList<PatientSelection> patientSelections = new List<PatientSelection>();

            // The loop consumes the reader up to its end and leaves it open; closing and disposing
            // it stays with the caller.
            while (dataReader.Read())
            {
                PatientSelection patientSelection = new PatientSelection();

                // Every column named here must be present in the result set, since the reader
                // indexer throws for an unknown name; this method has no catch, so such an
                // exception reaches the caller unwrapped.
                patientSelection.PatientFirstName = Utility.GetSafeString(dataReader["FirstName"]);                
                patientSelection.PatientLastName = Utility.GetSafeString(dataReader["LastName"]);                
                patientSelection.PatientMiddleName = Utility.GetSafeString(dataReader["MiddleName"]);                
                // FacilityPatientID takes the PatientUUID column while PatientID takes the integer
                // PatientID column, so the two identifiers come from different sources.
                patientSelection.FacilityPatientID = Utility.GetSafeString(dataReader["PatientUUID"]);                
                patientSelection.PatientActive = Utility.GetSafeBoolean(dataReader["Active"]);
                patientSelection.PatientGUID = Utility.GetSafeGuid(dataReader["PersonGUID"]);
                patientSelection.PatientID = Utility.GetSafeInt(dataReader["PatientID"]);                
                patientSelection.OfficeName = Utility.GetSafeString(dataReader["OfficeName"]);
                patientSelection.ClinicianFirstName = Utility.GetSafeString(dataReader["ClinicianFirstName"]);
                patientSelection.ClinicianLastName = Utility.GetSafeString(dataReader["ClinicianLastName"]);
                patientSelection.ClinicianTitle = Utility.GetSafeString(dataReader["ClinicianTitle"]);

                // Rows are added as read, with no check on PatientID, so a patient appearing in
                // several rows yields several selections; contrast PopulatePatientDemographics,
                // which keeps one entry per id.
                patientSelections.Add(patientSelection);
            }

            // The list order matches the row order of the query.
            return patientSelections;
        }

        /// <summary>
        /// Populates the patient demographics.
        /// </summary>
        /// <param name="dataReader">DataReader containing query value</param>
        /// <param name="dbMajorVersion">Db Major Version Number</param>
        /// <param name="dbMinorVersion">Db Minor Version Number</param>
        private static IDictionary<int, PatientDT> PopulatePatientDemographics(IDataReader dataReader, int dbMajorVersion, int dbMinorVersion)
        {
            // Keyed by the PersonID value, so the result holds at most one PatientDT per person
            // id.
            IDictionary<int, PatientDT> patients = new Dictionary<int, PatientDT>();

            while (dataReader.Read())
            {
                PatientDT patient = new PatientDT();

                // PatientID comes from the PersonID column and is the key used to decide whether
                // the row is a duplicate further down.
                patient.PatientID              = Utility.GetSafeInt(dataReader["PersonID"]);
                patient.EntityId               = Utility.GetSafeString(dataReader["PersonGUID"]);            
                patient.FirstName              = Utility.GetSafeString(dataReader["FirstName"]);
                patient.LastName               = Utility.GetSafeString(dataReader["LastName"]);
                patient.MiddleName             = Utility.GetSafeString(dataReader["MiddleName"]);
                patient.Title                  = Utility.GetSafeString(dataReader["Title"]);
                patient.Suffix                 = Utility.GetSafeString(dataReader["Suffix"]);
                // MapGender throws EncoreNetException for a code it cannot translate; nothing here
                // catches it, so one bad row ends the read and discards every patient collected so
                // far.
                patient.PatientGender          = MapGender(Utility.GetSafeInt(dataReader["Gender"]));                
                patient.BirthDate              = Utility.GetSafeDateTime(dataReader["BirthDate"]);
                // MapMaritalStatus behaves the same way: an unknown marital status code fails the
                // whole call rather than skipping the row.
                patient.PatientMaritalStatus   = MapMaritalStatus(Utility.GetSafeInt(dataReader["MaritalStatusID"]));                
                patient.CreatedDate            = Utility.GetSafeDateTime(dataReader["DateCreated"]);
                patient.LastUpdate             = Utility.GetSafeDateTime(dataReader["LastUpdateTime"]);
                patient.OfficeGUID             = Utility.GetSafeGuid(dataReader["OfficeGUID"]);
                patient.AddressLine1           = Utility.GetSafeString(dataReader["StreetLine1"]);
                patient.AddressLine2           = Utility.GetSafeString(dataReader["StreetLine2"]);
                patient.City                   = Utility.GetSafeString(dataReader["City"]);
                patient.State                  = Utility.GetSafeString(dataReader["State"]);
                patient.PostalCode             = Utility.GetSafeString(dataReader["PostalCode"]);
                patient.Fax                    = Utility.GetSafeString(dataReader["Fax"]);
                patient.Country                = Utility.GetSafeString(dataReader["Country"]);
                patient.HomePhone              = Utility.GetSafeString(dataReader["HomePhone"]);
                patient.WorkPhone              = Utility.GetSafeString(dataReader["WorkPhone"]);
                patient.AlternatePhone         = Utility.GetSafeString(dataReader["AlternatePhone"]);
                patient.EMail                  = Utility.GetSafeString(dataReader["Email"]);
                patient.Comments               = Utility.GetSafeString(dataReader["PatientComments"]);
                patient.PatientGovIssuedID     = Utility.GetSafeString(dataReader["GovernmentID"]);
                patient.BestTimeToContact      = Utility.GetSafeString(dataReader["BestTimeToContact"]);
                patient.StartOfDayHour         = Utility.GetSafeInt(dataReader["StartOfDayHour"]);
                patient.PatientActive          = Utility.GetSafeBoolean(dataReader["Active"]);

                // The link guid is read only when the numeric id is positive; an id of zero or
                // below forces Guid.Empty, whatever the guid column holds. For example, SleepLabID
                // 0 with a non-empty SleepLabGuid still yields Guid.Empty.
                int sleepLabId = Utility.GetSafeInt(dataReader["SleepLabID"]);
                if (sleepLabId > 0)
                {
                    patient.SleepLabEPGUID = Utility.GetSafeGuid(dataReader["SleepLabGuid"]);
                }
                else
                {
                    patient.SleepLabEPGUID = Guid.Empty;
                }
                
                // Unlike the sleep lab, referring physician, primary care and insurance links, the
                // clinician guid is taken straight from its column with no id check.
                patient.ClinicianGUID = Utility.GetSafeGuid(dataReader["ClinicianGuid"]);

                // Same id-gated rule as the sleep lab: a positive SleepDoctorID is required before
                // the guid column is used.
                int referringPhysicianId = Utility.GetSafeInt(dataReader["SleepDoctorID"]);
                if (referringPhysicianId > 0)
                {
                    patient.ReferringPhysicianEPGUID = Utility.GetSafeGuid(dataReader["SleepDocterGuid"]);
                }
                else
                {
                    patient.ReferringPhysicianEPGUID = Guid.Empty;
                }

                // The primary care link follows the same rule, with PCPID deciding whether PCPGuid
                // is read.
                int pcpId = Utility.GetSafeInt(dataReader["PCPID"]);
                if (pcpId > 0)
                {
                    patient.PCPEPGUID = Utility.GetSafeGuid(dataReader["PCPGuid"]);
                }
                else
                {
                    patient.PCPEPGUID = Guid.Empty;
                }

                patient.FirstNamePronunciation = Utility.GetSafeString(dataReader["FirstNamePronunciation"]);
                patient.LastNamePronunciation = Utility.GetSafeString(dataReader["LastNamePronunciation"]);
                patient.FaclityPatientID = Utility.GetSafeString(dataReader["FacilityPatientID"]);
                patient.PrimaryInsurancePolicyHolderIDNumber = Utility.GetSafeString(dataReader["PrimaryInsurancePolicyHolderIDNumber"]);
                patient.PrimaryInsuranceGroupNumber = Utility.GetSafeString(dataReader["PrimaryInsuranceGroupNumber"]);
                patient.PrimaryInsurancePolicyHolderName = Utility.GetSafeString(dataReader["PrimaryInsurancePolicyHolderName"]);
                patient.PrimaryInsuranceRelationshipToPolicyHolder = Utility.GetSafeString(dataReader["PrimaryInsuranceRelationshipToPolicyHolder"]);

                // The primary insurer guid is read only when InsuranceProviderID1 is positive,
                // otherwise Guid.Empty is stored.
                int insuranceProviderId1 = Utility.GetSafeInt(dataReader["InsuranceProviderID1"]);
                if (insuranceProviderId1 > 0)
                {
                    patient.PrimaryInsuranceInsuranceProviderEPGUID = Utility.GetSafeGuid(dataReader["InsuranceProviderGuid1"]);
                }
                else
                {
                    patient.PrimaryInsuranceInsuranceProviderEPGUID = Guid.Empty;
                }

                patient.SecondaryInsurancePolicyHolderIDNumber = Utility.GetSafeString(dataReader["SecondaryInsurancePolicyHolderIDNumber"]);
                patient.SecondaryInsuranceGroupNumber = Utility.GetSafeString(dataReader["SecondaryInsuranceGroupNumber"]);
                patient.SecondaryInsurancePolicyHolderName = Utility.GetSafeString(dataReader["SecondaryInsurancePolicyHolderName"]);
                patient.SecondaryInsuranceRelationshipToPolicyHolder = Utility.GetSafeString(dataReader["SecondaryInsuranceRelationshipToPolicyHolder"]);

                // The secondary insurer is handled exactly like the primary one, gated by
                // InsuranceProviderID2.
                int insuranceProviderId2 = Utility.GetSafeInt(dataReader["InsuranceProviderID2"]);
                if( insuranceProviderId2 > 0)
                {
                    patient.SecondaryInsuranceInsuranceProviderEPGUID = Utility.GetSafeGuid(dataReader["InsuranceProviderGuid2"]);
                }
                else
                {
                    patient.SecondaryInsuranceInsuranceProviderEPGUID = Guid.Empty;
                }

                // The integer is cast to TimeZones without a range check, so a number with no
                // matching member becomes an undefined enum value instead of raising an error.
                patient.TimeZoneID = (TimeZones)Utility.GetSafeInt(dataReader["TimeZoneID"]);
                // A SQL NULL comes back as DBNull, whose ToString is empty, so a null photo
                // becomes a null array; any other value is cast directly to byte[], which throws
                // InvalidCastException if the column does not hold binary data.
                patient.Photo = dataReader["PatientPhoto"] == null || string.IsNullOrEmpty(dataReader["PatientPhoto"].ToString()) ? null : (byte[])dataReader["PatientPhoto"];
                int preferredContactMethod = Utility.GetSafeInt(dataReader["PatientPreferredContactMethodID"]);
                // Zero is mapped explicitly to PreferredContactMethods.None; every other number is
                // cast unchecked, so an unknown id becomes an undefined enum value.
                if (preferredContactMethod == 0)
                {
                    patient.PreferredContactMethod = PreferredContactMethods.None;
                }
                else
                {
                    patient.PreferredContactMethod = (PreferredContactMethods)preferredContactMethod;
                }

                // The LowSaturationThreshold column is read only when the database version is
                // exactly 2.3; versions such as 2.2, 2.4 or 3.0 skip that column and store 0.
                if (dbMajorVersion == 2 && dbMinorVersion == 3)
                {
                    patient.LowSaturationThreshold = Utility.GetSafeInt(dataReader["LowSaturationThreshold"]);
                }
                else
                {
                    patient.LowSaturationThreshold = 0;
                }

                // The first row for a PersonID wins: if two rows carry PersonID 5, the second is
                // fully built and then dropped, so nothing from it is merged into the stored
                // patient.
                PatientDT outPatientDT = null;
                bool success = patients.TryGetValue(patient.PatientID, out outPatientDT);

                if (!success)
                {
                    // The add goes through the ICollection of KeyValuePair interface, which has
                    // the same effect as Add with key and value. The TryGetValue check above
                    // prevents the duplicate-key ArgumentException that adding an existing key
                    // would raise.
                    patients.Add(new KeyValuePair<int, PatientDT>(patient.PatientID, patient));
                }
            }

            // Dictionary enumeration order is not guaranteed to follow row order, so callers
            // needing a stable order must sort.
            return patients;
        }        

        /// <summary>
        /// Downloads the rx links.
        /// </summary>
        /// <param name="dr">Data Reader</param>
        /// <returns>Download rx links</returns>
        private DownloadPrescriptionLinkDT PopulateDownloadRxLink(IDataReader dr)
        {
            // One call converts only the current row, so the caller positions the reader with Read
            // before calling.
            DownloadPrescriptionLinkDT downloadRxLinkDT = new DownloadPrescriptionLinkDT();

            // Both guid columns must exist in the current row; a missing column or a failed
            // conversion is reported as DataAccessException with the cause kept inside.
            try
            {
                // DownloadGUID is the download side of the link and PrescriptionGUID the
                // prescription side; these come from two different interaction columns of the same
                // row.
                downloadRxLinkDT.DownloadGUID = Utility.GetSafeGuid(dr["DLInteractionGUID"]);
                downloadRxLinkDT.PrescriptionGUID = Utility.GetSafeGuid(dr["RxInteractionGUID"]);
            }
            catch (System.Exception e)
            {
                throw new DataAccessException( "Unable to populate the interaction stub", e);
            }

            return downloadRxLinkDT;
        }


        /// <summary>
        /// Maps DB gender type to specs.
        /// </summary>
        /// <param name="gender">Gender</param>
        /// <returns></returns>
        private static Encore.EDI.DataContainers.Gender MapGender(int gender)
        {
            // Enum.Parse on a numeric string succeeds even when no member has that value, so an
            // undefined code such as 9 becomes Gender value 9 and is rejected only by the default
            // branch, which throws EncoreNetException.
            Encore.DataContainers.Gender encoreGender = (Encore.DataContainers.Gender)Enum.Parse(typeof(Encore.DataContainers.Gender), (gender).ToString());

            // The switch translates between two distinct Gender enums in different namespaces
            // member by member, so the result does not depend on the underlying numbers of the EDI
            // enum.
            switch (encoreGender)
            {
                case Encore.DataContainers.Gender.Female:
                    return Encore.EDI.DataContainers.Gender.Female;
                case Encore.DataContainers.Gender.Male:
                    return Encore.EDI.DataContainers.Gender.Male;

                case Encore.DataContainers.Gender.None:
                    return Encore.EDI.DataContainers.Gender.None;

                // Any database code without a named case here ends in an exception rather than a
                // fallback value; a new database gender needs a new case, or
                // PopulatePatientDemographics fails for that patient.
                default:
                    throw new EncoreNetException( "Cannot Map Database Gender Type to EDI Gender Type");
            }
        }

        /// <summary>
        /// Maps DB marital status to spec.
        /// </summary>
        /// <param name="maritalStatus"></param>
        /// <returns></returns>
        private static Encore.EDI.DataContainers.MaritalStatus MapMaritalStatus(int maritalStatus)
        {
            
            // As in MapGender, Enum.Parse accepts any integer string, including undefined values,
            // and leaves rejection to the default branch of the switch below.
            Encore.DataContainers.MaritalStatus encoreMaritalStatus = (Encore.DataContainers.MaritalStatus)Enum.Parse(typeof(Encore.DataContainers.MaritalStatus), (maritalStatus).ToString());

            // Six database members are translated by name into the EDI enum; None and Unknown are
            // both kept and remain distinct in the output.
            switch (encoreMaritalStatus)
            {
                case Encore.DataContainers.MaritalStatus.Divorced:
                    return Encore.EDI.DataContainers.MaritalStatus.Divorced;
                case Encore.DataContainers.MaritalStatus.Married:
                    return Encore.EDI.DataContainers.MaritalStatus.Married;
                case Encore.DataContainers.MaritalStatus.Single:
                    return Encore.EDI.DataContainers.MaritalStatus.Single;
                case Encore.DataContainers.MaritalStatus.Widowed:
                    return Encore.EDI.DataContainers.MaritalStatus.Widowed;
                case Encore.DataContainers.MaritalStatus.None:
                    return Encore.EDI.DataContainers.MaritalStatus.None;
                case Encore.DataContainers.MaritalStatus.Unknown:
                    return Encore.EDI.DataContainers.MaritalStatus.Unknown;
                // An unlisted code throws EncoreNetException, which propagates through
                // PopulatePatientDemographics and aborts that whole read.
                default:
                    throw new EncoreNetException("Unable to map database marital status to EDI marital status enumeration");
            }
        }

        /// <summary>
        /// Maps stored transport codes 1 to 6 directly onto TransportTypes by fixed number, without
        /// going through an intermediate enum; for example 3 yields SD and 6 yields CF.
        /// </summary>
        private static TransportTypes MapTransportTypes( int transportInt )
        {
            switch (transportInt)
            {
                case 1: return TransportTypes.Cable;
                case 2: return TransportTypes.Internet;
                case 3: return TransportTypes.SD;
                case 4: return TransportTypes.Satellite;
                case 5: return TransportTypes.USB;
                case 6: return TransportTypes.CF;                    
                // Zero, negative numbers and anything above 6 all throw EncoreNetException rather
                // than returning a default transport type.
                default:
                    throw new EncoreNetException("Unable to map database transport type to TransportTypes enumeration");
            }
        }

        /// <summary>
        /// This method is meant to decide whether or not the table named in
        /// tableName exists in the database that the Encore system should be 
        /// communicating with
        /// </summary>
        /// <param name="tableName">The name of the table to look for (no owner, just the name alone</param>
        /// <returns>True IFF the database contains a table with the name in tableName</returns>
        private bool DoesTableExist(string tableName)
        {
            // Starts as false so that every path that fails to get an answer reports the table as
            // absent.
            bool databaseTableExists = false;
            try
            {
                // Runs the DatabaseTableExists stored procedure against DBEncore; the command
                // wrapper is disposed when the using block ends.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand(System.Data.CommandType.StoredProcedure, "DatabaseTableExists"))
                {
                    // The table name is sent as given, without an owner or schema prefix, as the
                    // parameter documentation above states.
                    cmdWrapper.AddInParameter("@tableName", System.Data.SqlDbType.NVarChar, tableName);
                    // The procedure reports its answer through this integer output parameter
                    // rather than through a result set.
                    cmdWrapper.AddOutParameter("@databaseTableExists", System.Data.SqlDbType.Int);

                    // Output parameter values are available only after the command has run, so
                    // this execution must come before the value is read.
                    DBEncore.ExecuteNonQuery(cmdWrapper);

                    // The integer output is converted to a boolean through Utility.GetSafeBoolean.
                    databaseTableExists = Utility.GetSafeBoolean(cmdWrapper.GetParameterValue("@databaseTableExists"));
                }
            }
            catch (System.Exception)
            {
                // Every exception, whether a connection failure, a missing procedure or a
                // conversion error, is turned into false, so the caller cannot tell a database
                // failure from a table that does not exist.
                databaseTableExists = false;
            }
            // Returns the value read from the output parameter, or false if the command or the
            // conversion threw.
            return databaseTableExists;
        }

        #endregion
    }      
}
