/*
 * Searches patients through a LINQ to SQL view filtered to the rows that fnGetSearchPatients
 * returns for the search type, username and parent company. Dynamic LINQ strings then add the
 * filter, the sort order and the projection. The UI column names are first rewritten into
 * data-source paths by remapVisibleColumns. Any path that is not a key of GetFieldMappings is
 * dropped, and the same mappings go to QueryUtilities to shape the results. The rest of the file
 * publishes patient email and office change events through EventPublisher when a patient is
 * created or changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.DataContainers.Settings;
using Encore.SqlServer.Contract;
using Dynamic;
using Encore.DataContainers.People;
using System.Data.Linq;
using Encore.DAL.SQLServer.DBML;
using Encore.Exception;
using Encore.Logger;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DataContainers.BusinessUnits;

namespace Encore.DAL.SQLServer
{
	public partial class PatientDataAccess : DALBase, IPatientDataAccess
	{
		#region IPatientDataAccess Members
		
		public List<PatientSearchResults> SearchExternalPatients(PatientSearchType searchType, UserPersonProfile thisUser,
															   int page, int pageSize, GridView view, int culture
															   , bool calculatePageCount, out int results
															   , IList<string> visibleColumns)
		{
			// The out value must be set on every path; it stays 0 unless calculatePageCount is
			// true.
			results = 0;

			try
			{
				// Adds a default PatientID sort when none is given, so Skip/Take page over a fixed
				// order; a negative page skips this default.
				if (view.SortExpressions.Count == 0 && page >= 0) view.SortExpressions.Add("PatientID ASC");
		
				string OrderFields = string.Join(",", view.SortExpressions.ToArray());
				string filter = view.FilterExpression;

				var FieldSet = new SortedDictionary<string, Field>();

				// FieldSet is filled for the user's office type and then used to rewrite both the
				// order and the filter strings.
				FillFieldSet(FieldSet, thisUser.WhoAmI.PersonsOffice.Type);

				OrderFields = QueryUtilities.SetOrderByFields(OrderFields, FieldSet);
				filter = QueryUtilities.SetFilterFields(filter, FieldSet);
				
				// remapVisibleColumns calls Add and Remove on the caller's list, so it must be
				// modifiable and comes back changed.
				visibleColumns = remapVisibleColumns(visibleColumns, thisUser.WhoAmI.PersonsOffice.Type);

				var knownFields = GetFieldMappings(thisUser.WhoAmI.PersonsOffice.Type);
				// Only non-null columns that are keys of the mappings reach the selector. For
				// example, "Gender" has already become "vGenderTranslation.Description", a key, so
				// it stays; an unknown name is dropped.
				visibleColumns = visibleColumns.Where(c => c != null && knownFields.ContainsKey(c)).ToList();

				var username = thisUser.Username;
				var parentCompanyID = (short)thisUser.WhoAmI.PersonsOffice.ParentCompany.Id;
				var officeId = thisUser.WhoAmI.PersonsOffice.Id;
				var personId = thisUser.WhoAmI.Id;
				

				// The context is disposed when this block ends, so the query is counted and read
				// inside it, before the return completes.
				using (EncoreDBDataContext _dataContext = new EncoreDBDataContext(DBCache.ConnectionString))
				{
					// An Archived search selects inactive rows; every other search type selects
					// active rows.
					var activeParam = new { active = searchType != PatientSearchType.Archived };

					// Rows are only read, so change tracking is turned off.
					_dataContext.ObjectTrackingEnabled = false;
					// Requests READ UNCOMMITTED isolation before the search runs, so reads may see
					// uncommitted data.
					_dataContext.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
					var pat = _dataContext.vPatientDetail_ExternalOnlies.AsQueryable();
					var pc = _dataContext.PatientCustomFields.AsQueryable();

					// The view's PatientID is cast to int? to match the nullable key of the
					// function rows. The inner join keeps only patients the function returns, and
					// nothing runs until the query is enumerated.
					var patients = pat
						.Join(_dataContext.fnGetSearchPatients(searchType.ToString(), username, Convert.ToInt16(parentCompanyID)), 
								ps => (int?)ps.PatientID, 
								acl => acl.PatientID, 
								(patientSearchCache, acl) => new { patientSearchCache, acl })
						.Where(v => v.patientSearchCache.Active == activeParam.active)
						.Select(s => s.patientSearchCache);

					string[] columns = visibleColumns.ToArray<string>();
					IQueryable selection = null;

					// ItemInList matches substrings, so "PatientCustomFieldExternal" matches a
					// remapped path such as
					// "vExternalCompanyPatient.PatientCustomFieldExternal.PatientField1". Rows are
					// then limited to the user's parent company.
					if (ItemInList(columns, "PatientCustomFieldExternal"))
						patients = patients.Where(" vExternalCompanyPatient.ExternalCompanyID = (" + parentCompanyID.ToString() + ")");

					// "Gender" matches the remapped "vGenderTranslation.Description", so
					// translation rows are limited to CultureCode only when that column is
					// selected.
					if (ItemInList(columns, "Gender"))
						patients = patients.Where(" vGenderTranslation.Culture.Equals(" + CultureCode.ToString() + ")");

					if (ItemInList(columns, "UnitMode"))
						patients = patients.Where(" UnitModeTranslations.Culture.Equals(" + CultureCode.ToString() + ")");

					// "Device" is a substring match, so it also matches "DeviceSerialNumber" as
					// well as "DeviceTranslations.DeviceDescription".
					if (ItemInList(columns, "Device"))
						patients = patients.Where(" DeviceTranslations.Culture.Equals(" + CultureCode.ToString() + ")");			
						
					// The filter has already been rewritten to data-source names by
					// SetFilterFields and is applied as a Dynamic LINQ predicate.
					if (!string.IsNullOrEmpty(filter))
						patients = patients.Where(filter);
					if (!string.IsNullOrEmpty(OrderFields))
						patients = patients.OrderBy(OrderFields);

				    // For columns PatientID, PersonGUID and vGenderTranslation.Description, the
				    // selector is "new(PatientID,PersonGUID,vGenderTranslation.Description)".
				    // Dynamic LINQ names a nested member by its last segment, here Description.
				    var selector = "new(" + String.Join(",", visibleColumns.ToArray()) + ")";
					selection = patients.Select(selector);
					

					if (calculatePageCount)
					{
						// The count runs on the full filtered selection before paging, so results
						// holds the total number of matching rows, not a page count.
						results = selection.Count();
					}
					
					// Pages are zero-based: page 2 with pageSize 25 skips 50 rows and returns rows
					// 51 to 75.
					selection = selection.Skip(page*pageSize).Take(pageSize);
					
					// The mappings are rebuilt here; their values are the UI names that go with
					// each selected data-source path.
					return QueryUtilities.SetPatientSearchResults(selection,
														GetFieldMappings(thisUser.WhoAmI.PersonsOffice.Type),
														visibleColumns.ToList());
				}
			}
			catch (System.Exception ex)
			{
				// Every failure, including ones from the query's deferred execution inside
				// SetPatientSearchResults, is wrapped with the username.
				throw new DataAccessException("SearchExternalPatients failed for user " + thisUser.Username, ex);
			}

		}


		/// <summary>
		/// Keys are data-source paths and values are UI column names. SortedDictionary.Add throws
		/// on a duplicate key, so each path may appear only once.
		/// </summary>
		private SortedDictionary<string, string> GetFieldMappings(OfficeTypes officeType)
		{
			SortedDictionary<string, string> FieldMappings = new SortedDictionary<string, string>();
			FieldMappings.Add("Active", "Active");
			FieldMappings.Add("Address1", "Address1");
			FieldMappings.Add("Address2", "Address2");
			FieldMappings.Add("AlternatePhone", "AlternatePhone");
			FieldMappings.Add("BestTimeToContact", "BestTimeToContact");
			FieldMappings.Add("BirthDate", "BirthDate");
			FieldMappings.Add("City", "City");
			FieldMappings.Add("Country", "Country");
			FieldMappings.Add("CompanyGUID", "CompanyGUID");
			FieldMappings.Add("CompanyID", "CompanyID");
			FieldMappings.Add("CompanyName", "CompanyName");
			FieldMappings.Add("EMail", "EMail");
			FieldMappings.Add("HomePhone", "HomePhone");
			FieldMappings.Add("OfficeTbl.OfficeName", "Office");
			FieldMappings.Add("PatientID", "PatientID");
			FieldMappings.Add("PatientMiddleName", "PatientMiddleName");
			FieldMappings.Add("PatientLastName", "PatientLastName");
			FieldMappings.Add("PatientFirstName", "PatientFirstName");
			FieldMappings.Add("PatientUUID", "FacilityPatientID");
			FieldMappings.Add("PersonGUID", "PatientGUID");
			FieldMappings.Add("PrimaryInsurancePlanName", "InsurancePlan");
			FieldMappings.Add("PrimaryInsuranceProviderName", "InsuranceProvider");
			FieldMappings.Add("vGenderTranslation.Description", "Gender");
			FieldMappings.Add("vPatientClinician.ClinicianFirstName", "ClinicianFirstName");
			FieldMappings.Add("vPatientClinician.ClinicianLastName", "ClinicianLastName");
			FieldMappings.Add("vPatientClinician.ClinicianMiddleName", "ClinicianMiddleName");
			FieldMappings.Add("vPatientPcpPhysician.PCPFirstName", "PCPFirstName");
			FieldMappings.Add("vPatientPcpPhysician.PCPLastName", "PCPLastName");
			FieldMappings.Add("vPatientPcpPhysician.PCPMiddleName", "PCPMiddleName");
			FieldMappings.Add("PostalCode", "PostalCode");
			FieldMappings.Add("PressureMin", "PressureMin");
			FieldMappings.Add("PressureMax", "PressureMax");
			FieldMappings.Add("SetupDate", "SetupDate");
			FieldMappings.Add("vPatientSleepLab.SleepLabName", "SleepLab");
			FieldMappings.Add("vPatientSleepPhysician.SleepDrFirstName", "SleepPhysicianFirstName");
			FieldMappings.Add("vPatientSleepPhysician.SleepDrLastName", "SleepPhysicianLastName");
			FieldMappings.Add("vPatientSleepPhysician.SleepDrMiddleName", "SleepPhysicianMiddleName");
			FieldMappings.Add("State", "State");
			FieldMappings.Add("UsageAsOfDate", "UsageAsOfDate");
			FieldMappings.Add("WorkPhone", "WorkPhone");
			FieldMappings.Add("UnitModeTranslations.DescriptionTranslated", "DeviceMode");
			FieldMappings.Add("DeviceTranslations.DeviceDescription", "Device");
			FieldMappings.Add("Mask", "Mask");
			FieldMappings.Add("UsagePercentage", "UsagePercentage");
			FieldMappings.Add("UsageDays", "UsageDays");
			FieldMappings.Add("HasModem", "HasModem");
			FieldMappings.Add("PatientReference", "PatientReference");
			FieldMappings.Add("BiLevelTrialCandidate", "EligibleForBiLevelTrial");
            FieldMappings.Add("DeviceSerialNumber", "DeviceSerialNumber");
            FieldMappings.Add("NullableCompanyID", "NullableCompanyID");
            FieldMappings.Add("NullablePatientID", "NullablePatientID");
            FieldMappings.Add("CompanyModem.EncoreID", "EncoreID");
            FieldMappings.Add("PCMLink", "SleepMapperLinked");
            FieldMappings.Add("CMSCompliance", "CMSCompliance");
            FieldMappings.Add("CMSComplianceDate", "CMSComplianceDate");
			
			// Only HomeCare offices get OfficeUDF columns. Their PatientUDF columns come from
			// PatientCustomField, while other office types read them through
			// vExternalCompanyPatient.
			if (officeType == OfficeTypes.HomeCare)
			{
				FieldMappings.Add("OfficeCustomField.OfficeField1", "OfficeUDF1");
				FieldMappings.Add("OfficeCustomField.OfficeField2", "OfficeUDF2");
				FieldMappings.Add("OfficeCustomField.OfficeField3", "OfficeUDF3");
				FieldMappings.Add("OfficeCustomField.OfficeField4", "OfficeUDF4");
				FieldMappings.Add("OfficeCustomField.OfficeField5", "OfficeUDF5");

				FieldMappings.Add("PatientCustomField.PatientField1", "PatientUDF1");
				FieldMappings.Add("PatientCustomField.PatientField2", "PatientUDF2");
				FieldMappings.Add("PatientCustomField.PatientField3", "PatientUDF3");
				FieldMappings.Add("PatientCustomField.PatientField4", "PatientUDF4");
				FieldMappings.Add("PatientCustomField.PatientField5", "PatientUDF5");
			}
			else
			{
				FieldMappings.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField1", "PatientUDF1");
				FieldMappings.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField2", "PatientUDF2");
				FieldMappings.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField3", "PatientUDF3");
				FieldMappings.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField4", "PatientUDF4");
				FieldMappings.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField5", "PatientUDF5");
			}
			

			return FieldMappings;
		}

		/// <summary>
		/// Mostly the reverse of GetFieldMappings, turning UI names into data-source paths in
		/// place. Each rule removes the UI name and then adds the path, so rewritten columns move
		/// to the end of the list.
		/// </summary>
		private IList<string> remapVisibleColumns(IList<string> visibleColumns, OfficeTypes officeType)
		{
			if (!visibleColumns.Contains("PatientID")) //Patient ID is the key: please always get back the patient ID. It'll be removed on the front end if they don't want to see it.
				visibleColumns.Add("PatientID");

			if (visibleColumns.Remove("PatientGUID")) //PatientGUID doesnt exist in the data source. PersonGUID is the same thing though.
			{
				if (!visibleColumns.Contains("PersonGUID"))
					visibleColumns.Add("PersonGUID");
			}
			else if (!visibleColumns.Contains("PersonGUID"))
			{
				visibleColumns.Add("PersonGUID"); // If PatientGUID wasn't there to remove, PatientGUID is used to fill a lookup in the front-end.
			}

			if (visibleColumns.Remove("PatientFullName"))// PatientFullName doesnt exist in the data source. Add the first and last names instead.
			{
				if (!visibleColumns.Contains("PatientLastName"))
					visibleColumns.Add("PatientLastName");
				if (!visibleColumns.Contains("PatientFirstName"))
					visibleColumns.Add("PatientFirstName");
			}
			
			if (visibleColumns.Remove("FacilityPatientID")) //Replace FacilityPatientID with PatientUUID
				visibleColumns.Add("PatientUUID");

			if (visibleColumns.Remove("Gender")) //Gender exists on the view, but with translation.
				visibleColumns.Add("vGenderTranslation.Description");

			if (visibleColumns.Remove("DeviceMode")) //Unitmode exists on the view, but with translation.
				visibleColumns.Add("UnitModeTranslations.DescriptionTranslated");

			// Composite UI columns expand into first, last and middle name paths; unlike
			// PatientFullName, these adds do not check whether an entry already exists.
			if (visibleColumns.Remove("SleepPhysician"))// SleepPhysician doesnt exist in the data source. Add the first and last names instead.
			{
				visibleColumns.Add("vPatientSleepPhysician.SleepDrFirstName");
				visibleColumns.Add("vPatientSleepPhysician.SleepDrLastName");
				visibleColumns.Add("vPatientSleepPhysician.SleepDrMiddleName");
			}

			if (visibleColumns.Remove("PCP"))// PCP doesnt exist in the data source. Add the first and last names instead.
			{
				visibleColumns.Add("vPatientPcpPhysician.PCPFirstName");
				visibleColumns.Add("vPatientPcpPhysician.PCPLastName");
				visibleColumns.Add("vPatientPcpPhysician.PCPMiddleName");
			}
				
			if (visibleColumns.Remove("Clinician"))// Clinician doesnt exist in the data source. Add the first and last names instead.
			{
				visibleColumns.Add("vPatientClinician.ClinicianFirstName");
				visibleColumns.Add("vPatientClinician.ClinicianLastName");
				visibleColumns.Add("vPatientClinician.ClinicianMiddleName");
			}
				
			if (visibleColumns.Remove("Office")) //Office exists on the view, but with an abbreviated alias. DB view wouldnt allow for an "Office" name.
				visibleColumns.Add("OfficeTbl.OfficeName");

			if (visibleColumns.Remove("SleepLab")) //SleepLab exists on the view, but with an alias. Didnt want to rename the view column.
				visibleColumns.Add("vPatientSleepLab.SleepLabName");

			if (visibleColumns.Remove("InsurancePlan")) //InsurancePlan is actually PrimaryInsurancePlanName in the data source.
				visibleColumns.Add("PrimaryInsurancePlanName");

			if (visibleColumns.Remove("InsuranceProvider")) //InsuranceProvider is actually PrimaryInsuranceProviderName in the data source.
				visibleColumns.Add("PrimaryInsuranceProviderName");

			if (visibleColumns.Remove("EncoreID")) //EncoreID is actually CompanyModem.EncoreID in the data source.
				visibleColumns.Add("CompanyModem.EncoreID");

			if (visibleColumns.Remove("Device")) //Device is actually DeviceTranslations.DeviceDescription in the data source.
				visibleColumns.Add("DeviceTranslations.DeviceDescription");

       
			// For non-HomeCare offices, OfficeUDF names are left unchanged here and are later
			// dropped by the known-field filter in the search, because they are not keys for those
			// offices.
			if (officeType == OfficeTypes.HomeCare)
			{
				if (visibleColumns.Remove("OfficeUDF1"))
					visibleColumns.Add("OfficeCustomField.OfficeField1");

				if (visibleColumns.Remove("OfficeUDF2"))
					visibleColumns.Add("OfficeCustomField.OfficeField2");

				if (visibleColumns.Remove("OfficeUDF3"))
					visibleColumns.Add("OfficeCustomField.OfficeField3");

				if (visibleColumns.Remove("OfficeUDF4"))
					visibleColumns.Add("OfficeCustomField.OfficeField4");

				if (visibleColumns.Remove("OfficeUDF5"))
					visibleColumns.Add("OfficeCustomField.OfficeField5");


				if (visibleColumns.Remove("PatientUDF1"))
					visibleColumns.Add("PatientCustomField.PatientField1");

				if (visibleColumns.Remove("PatientUDF2"))
					visibleColumns.Add("PatientCustomField.PatientField2");

				if (visibleColumns.Remove("PatientUDF3"))
					visibleColumns.Add("PatientCustomField.PatientField3");

				if (visibleColumns.Remove("PatientUDF4"))
					visibleColumns.Add("PatientCustomField.PatientField4");

				if (visibleColumns.Remove("PatientUDF5"))
					visibleColumns.Add("PatientCustomField.PatientField5");
				
			}
			else
			{
				if (visibleColumns.Remove("PatientUDF1"))
					visibleColumns.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField1");

				if (visibleColumns.Remove("PatientUDF2"))
					visibleColumns.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField2");

				if (visibleColumns.Remove("PatientUDF3"))
					visibleColumns.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField3");

				if (visibleColumns.Remove("PatientUDF4"))
					visibleColumns.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField4");

				if (visibleColumns.Remove("PatientUDF5"))
					visibleColumns.Add("vExternalCompanyPatient.PatientCustomFieldExternal.PatientField5");
			}

		    if (visibleColumns.Remove("EligibleForBiLevelTrial")) //EligibleForBiLevelTrial is actually BiLevelTrialCandidate in the data source.
		        visibleColumns.Add("BiLevelTrialCandidate");

		    if (visibleColumns.Remove("SleepMapperLinked")) //SleepMapperLinked is actually PCMLInk in the data source.
		        visibleColumns.Add("PCMLink");

		    // The name is unchanged, so removing and re-adding it only moves CMSCompliance to the
		    // end of the list.
		    if (visibleColumns.Remove("CMSCompliance"))
		        visibleColumns.Add("CMSCompliance");

            if (visibleColumns.Remove("CMSComplianceDate"))
		        visibleColumns.Add("CMSComplianceDate");
			
			// The same list instance that was passed in is returned.
			return visibleColumns;
		}

    /// <summary>
    /// Returns true if any element contains findThisString as a substring, and false for an empty
    /// array. It uses string.IndexOf, which is case-sensitive, and a null element would throw.
    /// </summary>
    private bool ItemInList(string[] list, string findThisString)
    {
      bool found = false;
      int foundAt = 0;
      for (int i = 0; i < list.Length; i++)
      {
            foundAt = list[i].IndexOf(findThisString);
        if (foundAt >= 0)
        {
          found = true;
          break;
        }
      }
      return found;
    }

    #endregion

    public void UpdatePatientUsageScore(int patientId, int usageDays, float usagePercent)
    {
    }

    /// <summary>
    /// A new patient always gets an office event, because the one-argument overload publishes
    /// without comparing offices.
    /// </summary>
    private void OnPatientCreated(Patient patient)
    {
        // Has email address been added? Checks email address on associated person;
        PublishPatientEmailChangedEvent(patient);

        // Has office been set for patient?
        PublishPatientOfficeChangedEvent(patient);
    }

    /// <summary>
    /// On change, the office event is raised only when the office id differs from previousOfficeId.
    /// </summary>
    private void OnPatientChanged(Patient patient, int previousOfficeId)
    {
        // Has an email address been added or updated?
        PublishPatientEmailChangedEvent(patient);

        // Has office been changed / set?
        PublishPatientOfficeChangedEvent(patient, previousOfficeId);
    }

    private void PublishPatientEmailChangedEvent(Patient patient)
    {
        // When the patient has no email contact method, no email event is raised.
        var email = patient.AssociatedPerson.ContactMethods.Get(ContactMethodTypes.Email);

        if (email != null)
        {
            // An unchanged email that is saved again publishes nothing; only a new or modified
            // email does.
            if (email.IsNew || email.IsDirty)
            {
                EventPublisher.Publish(new PatientEmailChangedEvent(patient.GUID));
            }
        }
    }

    private void PublishPatientOfficeChangedEvent(Patient patient)
    {
        // Publishes with no check, keyed by the patient's GUID.
        EventPublisher.Publish(new PatientOfficeChangedEvent(patient.GUID));
    }

    private void PublishPatientOfficeChangedEvent(Patient patient, int previousOfficeId)
    {
        // DmeOffice must be set, because its Id is read without a null check.
        var patientOffice = patient.DmeOffice;
        var patientOfficeId = patientOffice.Id;

        // For example, previous office 12 and current office 12 publish nothing, while 12 and 15
        // publish one event.
        if (previousOfficeId != patientOfficeId)
        {
            PublishPatientOfficeChangedEvent(patient);
        }
    }

    /// <summary>
    /// This must be assigned before any of the publishing methods run, because they call it
    /// directly.
    /// </summary>
    private IEventPublisher EventPublisher { get; set; }

    private IOfficeDataAccess OfficeDataAccess { get; set; }

	}

}
