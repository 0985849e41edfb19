/*
 * Builds one outreach record from the current row of a reader returned by an outreach read. Every
 * column goes through a Utility.GetSafe conversion, so a null or DBNull gives a default value
 * rather than an exception. The caller owns the reader and must have moved it onto a row before
 * calling. Every named column must be present in that row's result.
 */
using Encore.DataContainers.SR;
using Encore.Utilities;
using System.Data;

namespace Encore.DAL.SQLServer.SupplyReplacement
{
    public partial class SupplyReplacementDataAccess
    {
        /// <summary>
        /// Maps the outreach and patient columns that both outreach reads
        /// (SR.GetPatientOutreachDetailByCompanyIDUsingMonths and ...UsingDates) return.
        /// </summary>
        private static T GetPatientOutreachInfo<T>(IDataReader reader) where T : SRPatientOutreach, new()
        {
            // OutcomeGenerator, OutcomeDate and OutreachContactStatus stay null for DBNull.
            // OutreachOutcome becomes (OutreachOutcome)0 and the two dates become
            // DateTime.MinValue. The enum casts do not check membership, so an id the enum lacks
            // is kept as its number. PatientGUID is read from the PersonGUID column.
            T patientOutreach = new T
            {
                PatientOutreachGUID = Utility.GetSafeGuid(reader["PatientOutreachGUID"]),
                PatientID = Utility.GetSafeInt(reader["PatientID"]),
                PatientGUID = Utility.GetSafeGuid(reader["PersonGUID"]),
                PatientUUID = Utility.GetSafeString(reader["PatientUUID"]),
                PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]),
                PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]),
                PatientLastName = Utility.GetSafeString(reader["PatientLastName"]),
                BirthDate = Utility.GetSafeDateTime(reader["BirthDate"]),
                HomePhone = Utility.GetSafeString(reader["HomePhone"]),
                OfficeName = Utility.GetSafeString(reader["OfficeName"]),
                PrimaryInsuranceProviderName = Utility.GetSafeString(reader["PrimaryInsuranceProviderName"]),
                PrimaryInsurancePlanName = Utility.GetSafeString(reader["PrimaryInsurancePlanName"]),
                EligibilityDate = Utility.GetSafeDateTime(reader["EligibilityDate"]),
                IsActive = Utility.GetSafeBoolean(reader["IsActive"]),
                OutreachOutcome = (OutreachOutcome)Utility.GetSafeInt(reader["OutreachOutcomeID"]),
                OutcomeGenerator = (OutreachOutcomeGenerator?)Utility.GetSafeNullableInt(reader["OutComeGeneratorID"]),
                OutcomeDate = Utility.GetSafeNullableDateTime(reader["OutcomeDate"]),
                OutreachContactStatus = (OutreachContactStatus?)Utility.GetSafeNullableInt(reader["OutreachContactStatusID"]),
                VoicePhone = Utility.GetSafeString(reader["VoicePhone"])
            };

            // The record is returned as T, so a caller asking for a type derived from
            // SRPatientOutreach gets that type without a cast.
            return patientOutreach;
        }
    }
}
