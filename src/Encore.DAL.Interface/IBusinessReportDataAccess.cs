/*
 * Fetches the rows behind business reports, each method returning a list of its own detail type.
 * Most reports are scoped by a user name, some also by a company id. The dispensing report instead
 * takes a software version, a date range, lists of office and interaction type ids, a
 * current-prescription flag and the caller's EncoreIdentity.
 */
using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Security;

namespace Encore.DAL.Interface
{
    public interface IBusinessReportDataAccess
    {
        IList<MaskReplacementDetails> GetMaskReplacementList(string userName, int daysPriorToExpire);

        IList<FullDemographicsDetails> GetFullDemographicsList(string userName, int companyID);

        /// <summary>
        /// offices and interactionTypeIds are concrete List&lt;int&gt; values, and
        /// currentPrescription is a plain bool rather than a nullable one.
        /// </summary>
        IList<FullDispensingDetails> GetDispensingReportList(string softwareversion, DateTime startDate, DateTime endDate, List<int> offices, List<int> interactionTypeIds, bool currentPrescription, EncoreIdentity identity);

        IList<CrossPatientMedicareDetails> GetCrossPatientMedicareList(string userName, int companyID);

        /// <summary>
        /// Unlike the other reports, this one takes companyID as a short and a start date with no
        /// user name.
        /// </summary>
        IList<CrossPatientVIC90Details> GetCrossPatientVIC90List(short companyID, DateTime startDate);

        IList<UserManagementDetails> GetUserManagementReportList(string userName);

        /// <summary>
        /// Each clinician comes back as a Tuple of an int and two strings, and the signature does
        /// not name those items.
        /// </summary>
        IList<Tuple<int, string, string>> GetClinicians(string userName);
    }
}
