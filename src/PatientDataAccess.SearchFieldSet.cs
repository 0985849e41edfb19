/*
 * Maps patient search and usage data between SQL Server results and application objects, as one
 * part of the PatientDataAccess partial class. PopulatePatientUsageList reads a data reader into
 * PatientUsage objects, one per row, and turns the stored unit mode into a therapy mode string.
 * GetQuestionResponsesDataTable turns custom questionnaire answers into a two-column DataTable
 * named udtQuestionResponses. FillFieldSet fills a dictionary supplied by the caller that maps
 * search keys to SQL column expressions. It builds the full-name expressions from the localized
 * name template and picks the custom-field columns by office type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

using Dynamic;

using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;
using Encore.SqlServer.Contract;
using Encore.Utilities;

using Zentevik.Obtedex.TherapyDataContainers;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Class for updating, retrieving or inserting Patient related data to SQL Server
    /// </summary> 
    public partial class PatientDataAccess : DALBase, IPatientDataAccess
    {
        #region Methods
        /// <summary>
        /// Reads every remaining row of the reader and appends one PatientUsage per row to the
        /// caller's list. It does not clear the list first, so calling it twice on one list adds to
        /// the existing entries. A null reader or a null list makes it return without reading
        /// anything. The reader is not closed or disposed here.
        /// </summary>
        protected void PopulatePatientUsageList(IDataReader dr, IList<PatientUsage> patientUsageList)
        {
            if (dr != null && patientUsageList != null)
            {
                while (dr.Read())
                {
                    PatientUsage patientUsage = new PatientUsage();

                    patientUsage.FirstName = dr["FirstName"].GetSafeString();
                    patientUsage.LastName = dr["LastName"].GetSafeString();
                    patientUsage.MiddleName = dr["MiddleName"].GetSafeString();
                    patientUsage.PatientID = dr["PatientID"].GetSafeInt();
                    // Some column names differ from the property names: PersonGuid feeds
                    // PatientGuid and PatientUUID feeds FacilityPatientID. FillFieldSet exposes
                    // these same columns under its PatientGUID and FacilityPatientID keys.
                    patientUsage.PatientGuid = dr["PersonGuid"].GetSafeGuid();
                    patientUsage.FacilityPatientID = dr["PatientUUID"].GetSafeString();
                    patientUsage.CompanyName = dr["CompanyName"].GetSafeString();
                    patientUsage.OfficeName = dr["OfficeName"].GetSafeString();
                    patientUsage.ReferringPhysicianFirstName = dr["SdrFirstName"].GetSafeString();
                    patientUsage.ReferringPhysicianLastName = dr["SdrLastName"].GetSafeString();
                    patientUsage.ReferringPhysicianTitle = dr["SdrTitle"].GetSafeString();
                    patientUsage.ClinicianFirstName = dr["ClinFirstName"].GetSafeString();
                    patientUsage.ClinicianLastName = dr["ClinLastName"].GetSafeString();
                    patientUsage.ClinicianTitle = dr["ClinTitle"].GetSafeString();
                    patientUsage.SleepLab = dr["SleepLabName"].GetSafeString();
                    // The stored integer is cast straight to UnitModes, and MapUnitMode then
                    // converts it to a TherapyModes value, whose string form becomes DeviceMode.
                    TherapyModes deviceMode = TherapyModeUtilities.MapUnitMode((UnitModes)dr["LastUnitModeID"].GetSafeInt());
                    patientUsage.DeviceMode = deviceMode.ConvertEnumToString();
                    // The as cast yields null when the column holds DBNull or any value that is
                    // not a DateTime, so a missing date stays null instead of throwing.
                    patientUsage.UsageAsOfDate = dr["UsageAsOfDate"] as DateTime?;
                    patientUsage.SetupDate = dr["SetupDate"] as DateTime?;
                    patientUsage.MinPressure = dr["PressureMin"].GetSafeSingle();
                    patientUsage.MaxPressure = dr["PressureMax"].GetSafeSingle();
                    patientUsage.Mask = dr["Mask"].GetSafeString();
                    patientUsage.JobStatus = dr["EDIEntityJobStatusID"].GetSafeInt();

                    patientUsageList.Add(patientUsage);
                }
            }
        }

        /// <summary>
        /// The table is returned undisposed, so the caller owns it and must dispose it; the
        /// suppression silences the analyzer warning about that hand-off.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DataTable GetQuestionResponsesDataTable(IList<CustomQuestion> questions)
        {
            DataTable responsesTable = new DataTable("udtQuestionResponses");
            responsesTable.Columns.Add(new DataColumn("QuestionID", typeof (int)));
            responsesTable.Columns.Add(new DataColumn("Response", typeof (string)));

            // An empty question list yields a table with the two columns and no rows. A null list
            // throws as soon as the foreach starts.
            foreach (var question in questions)
            {
                var row = responsesTable.NewRow();

                row["QuestionID"] = question.ID;
                row["Response"] = question.Response;

                responsesTable.Rows.Add(row);
            }

            return responsesTable;
        }

        /// <summary>
        /// Adds search keys to the caller's dictionary, each mapped to a Field that holds the SQL
        /// expression for that key; entries given a second string also carry a sort expression.
        /// SortedDictionary.Add throws ArgumentException on a duplicate key, so the dictionary must
        /// not already hold any of these keys, and passing the same dictionary in twice fails.
        /// </summary>
        private void FillFieldSet(SortedDictionary<string, Field> fieldSet, OfficeTypes officeType)
        {
            // Append ASC in sorting commands.

            string nameFormat = LocalizationFormatUtilities.GetFullNameTemplateLastFirstMiddle();

            // The positions of the two tokens decide which name comes first in the template. If a
            // token is missing, IndexOf returns -1. For example, with no %FirstName% token index2
            // is -1, the else branch runs, the regex below finds no match, and no separator is
            // rewritten.
            int index1 = nameFormat.IndexOf("%LastName%", 0);
            int index2 = nameFormat.IndexOf("%FirstName%", 0);

            string lowerString, higherString;

            // Example: for the template %LastName%, %FirstName% %MiddleName%, index1 is 0 and
            // index2 is 12, so the last name is the earlier token and becomes lowerString.
            if (index2 > index1)
            {
                lowerString = "%LastName%";
                higherString = "%FirstName%";
            }
            else
            {
                higherString = "%LastName%";
                lowerString = "%FirstName%";
            }

            // Each call is given column names rather than values, and its result becomes the SQL
            // expression for the matching full-name key added below.
            string fullName = Utility.GetFullName("PatientFirstName", "PatientLastName", nameFormat);
            string clinicianFullName = Utility.GetFullName("vPatientClinician.ClinicianFirstName", "vPatientClinician.ClinicianLastName", nameFormat);
            string sleepPhysFullName = Utility.GetFullName("vPatientSleepPhysician.SleepDrFirstName", "vPatientSleepPhysician.SleepDrLastName", nameFormat);
            string pcpFullName = Utility.GetFullName("vPatientPcpPhysician.PCPFirstName", "vPatientPcpPhysician.PCPLastName", nameFormat);

            // Add character literal to concatenation expression for non-comma delimiter

            Regex regex = new Regex(Regex.Escape(lowerString) + "(.*?)" + Regex.Escape(higherString));

            // The lazy group captures the text between the earlier and the later name token. In
            // the example, the single match captures a comma and a space, so concatString becomes
            // a plus sign, the quoted comma-space and another plus sign, and that separator in the
            // four expressions is rewritten as a quoted literal joined with +.
            MatchCollection matches = regex.Matches(nameFormat);

            // If the tokens repeat and produce more than one match, or they sit next to each other
            // with nothing between them, all four expressions stay as GetFullName returned them.
            if (matches.Count == 1 && !string.IsNullOrEmpty(matches[0].Groups[1].Value))
            {
                string concatString = " + \"" + matches[0].Groups[1].Value + "\" + ";

                // Replace rewrites every occurrence of the separator, not only the one between the
                // names, so the same text anywhere else in an expression is rewritten too.
                fullName = fullName.Replace(matches[0].Groups[1].Value, concatString);
                clinicianFullName = clinicianFullName.Replace(matches[0].Groups[1].Value, concatString);
                sleepPhysFullName = sleepPhysFullName.Replace(matches[0].Groups[1].Value, concatString);
                pcpFullName = pcpFullName.Replace(matches[0].Groups[1].Value, concatString);
            }

            fieldSet.Add("Country", new Field("Country"));
            // The sort strings always order by last name and then first name, ascending, whatever
            // display order the template uses.
            fieldSet.Add("SleepPhysician", new Field(sleepPhysFullName, "vPatientSleepPhysician.SleepDrLastName ASC,vPatientSleepPhysician.SleepDrFirstName ASC"));
            fieldSet.Add("PCP", new Field(pcpFullName, "vPatientPcpPhysician.PCPLastName ASC,vPatientPcpPhysician.PCPFirstName ASC"));
            fieldSet.Add("Clinician", new Field(clinicianFullName, "vPatientClinician.ClinicianLastName ASC,vPatientClinician.ClinicianFirstName ASC"));
            fieldSet.Add("PatientFullName", new Field(fullName, "PatientLastName ASC,PatientFirstName ASC"));
            fieldSet.Add("Gender", new Field("vGenderTranslation.Description"));
            fieldSet.Add("Active", new Field("Active"));
            fieldSet.Add("Address1", new Field("Address1"));
            fieldSet.Add("Address2", new Field("Address2"));
            fieldSet.Add("AlternatePhone", new Field("AlternatePhone"));
            fieldSet.Add("BestTimeToContact", new Field("BestTimeToContact"));
            fieldSet.Add("BirthDate", new Field("BirthDate"));
            fieldSet.Add("City", new Field("City"));
            fieldSet.Add("ClinicianFirstName", new Field("vPatientClinician.ClinicianFirstName"));
            fieldSet.Add("ClinicianLastName", new Field("vPatientClinician.ClinicianLastName"));
            fieldSet.Add("ClinicianMiddleName", new Field("vPatientClinician.ClinicianMiddleName"));
            fieldSet.Add("CompanyGUID", new Field("CompanyGUID"));
            fieldSet.Add("CompanyID", new Field("CompanyID"));
            fieldSet.Add("CompanyName", new Field("CompanyName"));
            // Keys are the names callers search by and can differ from the column they map to, as
            // with EMail to Email, FacilityPatientID to PatientUUID and PatientGUID to PersonGUID.
            fieldSet.Add("EMail", new Field("Email"));
            fieldSet.Add("FacilityPatientID", new Field("PatientUUID"));
            fieldSet.Add("HomePhone", new Field("HomePhone"));
            fieldSet.Add("InsurancePlan", new Field("PrimaryInsurancePlanName"));
            fieldSet.Add("InsuranceProvider", new Field("PrimaryInsuranceProviderName"));
            fieldSet.Add("Office", new Field("OfficeTbl.OfficeName"));
            fieldSet.Add("PatientFirstName", new Field("PatientFirstName"));
            fieldSet.Add("PatientGUID", new Field("PersonGUID"));
            fieldSet.Add("PatientID", new Field("PatientID"));
            fieldSet.Add("PatientLastName", new Field("PatientLastName"));
            fieldSet.Add("PatientMiddleName", new Field("PatientMiddleName"));
            fieldSet.Add("PCPFirstName", new Field("vPatientPcpPhysician.PCPFirstName"));
            fieldSet.Add("PCPLastName", new Field("vPatientPcpPhysician.PCPLastName"));
            fieldSet.Add("PCPMiddleName", new Field("vPatientPcpPhysician.PCPMiddleName"));
            fieldSet.Add("PostalCode", new Field("PostalCode"));
            fieldSet.Add("PressureMax", new Field("PressureMax"));
            fieldSet.Add("PressureMin", new Field("PressureMin"));
            fieldSet.Add("PatientReference", new Field("PatientReference"));
            fieldSet.Add("SetupDate", new Field("SetupDate"));
            fieldSet.Add("SleepLab", new Field("vPatientSleepLab.SleepLabName"));
            fieldSet.Add("SleepPhysicianFirstName", new Field("vPatientSleepPhysician.SleepDrFirstName"));
            fieldSet.Add("SleepPhysicianLastName", new Field("vPatientSleepPhysician.SleepDrLastName"));
            fieldSet.Add("SleepPhysicianMiddleName", new Field("vPatientSleepPhysician.SleepDrMiddleName"));
            fieldSet.Add("State", new Field("State"));
            fieldSet.Add("UsageAsOfDate", new Field("UsageAsOfDate"));
            fieldSet.Add("WorkPhone", new Field("WorkPhone"));
            fieldSet.Add("DeviceMode", new Field("UnitModeTranslations.DescriptionTranslated"));
            fieldSet.Add("Device", new Field("DeviceTranslations.DeviceDescription"));
            fieldSet.Add("DeviceSerialNumber", new Field("DeviceSerialNumber"));
            fieldSet.Add("Mask", new Field("Mask"));
            fieldSet.Add("EligibleForBiLevelTrial", new Field("BiLevelTrialCandidate"));
            fieldSet.Add("NullableCompanyID", new Field("NullableCompanyID"));
            fieldSet.Add("NullablePatientID", new Field("NullablePatientID"));
            fieldSet.Add("EncoreID", new Field("CompanyModem.EncoreID"));
            fieldSet.Add("SleepMapperLinked", new Field("PCMLink"));
            fieldSet.Add("CMSCompliance", new Field("CMSCompliance"));
            fieldSet.Add("CMSComplianceDate", new Field("CMSComplianceDate"));
            // Only HomeCare offices get the OfficeUDF columns, and their PatientUDF columns come
            // from PatientCustomField. Any other office type reads PatientUDF from the external
            // company patient path and has no OfficeUDF keys, so a lookup of OfficeUDF1 to
            // OfficeUDF5 fails for them.
            if (officeType == OfficeTypes.HomeCare)
            {
                fieldSet.Add("OfficeUDF1", new Field("OfficeCustomField.OfficeField1"));
                fieldSet.Add("OfficeUDF2", new Field("OfficeCustomField.OfficeField2"));
                fieldSet.Add("OfficeUDF3", new Field("OfficeCustomField.OfficeField3"));
                fieldSet.Add("OfficeUDF4", new Field("OfficeCustomField.OfficeField4"));
                fieldSet.Add("OfficeUDF5", new Field("OfficeCustomField.OfficeField5"));

                fieldSet.Add("PatientUDF1", new Field("PatientCustomField.PatientField1"));
                fieldSet.Add("PatientUDF2", new Field("PatientCustomField.PatientField2"));
                fieldSet.Add("PatientUDF3", new Field("PatientCustomField.PatientField3"));
                fieldSet.Add("PatientUDF4", new Field("PatientCustomField.PatientField4"));
                fieldSet.Add("PatientUDF5", new Field("PatientCustomField.PatientField5"));
            }
            else
            {
                fieldSet.Add("PatientUDF1", new Field("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField1"));
                fieldSet.Add("PatientUDF2", new Field("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField2"));
                fieldSet.Add("PatientUDF3", new Field("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField3"));
                fieldSet.Add("PatientUDF4", new Field("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField4"));
                fieldSet.Add("PatientUDF5", new Field("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField5"));

            }
            // These keys are added after the office-type branch, so every office type gets them.
            fieldSet.Add("UsagePercentage", new Field("UsagePercentage"));
            fieldSet.Add("UsageDays", new Field("UsageDays"));
            fieldSet.Add("HasModem", new Field("HasModem"));
            fieldSet.Add("SleepPhysCompanyID", new Field("vPatientSleepPhysician.SleepPhysCompanyID"));
            fieldSet.Add("SleepLabCompanyID", new Field("vPatientSleepLab.SleepLabCompanyID"));
            fieldSet.Add("PCPCompanyID", new Field("vPatientPcpPhysician.PCPCompanyID"));
            fieldSet.Add("ClinCompanyID", new Field("vPatientClinician.ClinCompanyID"));
        }
        #endregion
    }
}
