/*
 * Copies database rows into questionnaire, interaction, note and patient objects, and turns a
 * patient back into parameters for an add-patient command. The questionnaire populators read a few
 * header columns from the reader's current record, then loop over numbered columns to build
 * Question entries. PopulatePatientDetail fills a Patient from a single DataRow, calling
 * PopulateAddress and PopulateContactMethods on the same row and building physicians, offices, a
 * clinician and two insurance policies from flat, prefixed columns. BuildAddPatientParameters
 * reads those same Patient members back out, passes empty values as database NULL, adds
 * user-defined fields, and declares three output parameters.
 */
namespace Encore.DAL.SQLServer
{
    using DAL.Interface;
    using DAL.SQLServer.Entity;
    using DataContainers;
    using DataContainers.BusinessUnits;
    using DataContainers.Communications;
    using DataContainers.People;
    using Encore.Exception;
    using Encore.Logger;
    using Encore.SqlServer.Contract;
    using Encore.Utilities;
    using System;
    using System.Data;
    using System.Linq;

    public partial class PatientDataAccess : DALBase, IPatientDataAccess
    {
        #region private

        /// <summary>
        /// Fills shortfosq from the reader's current record and does nothing when either argument
        /// is null. A column missing from the result set makes the reader indexer throw. Questions
        /// are appended to the existing list, not replaced, so populating the same object twice
        /// leaves twenty entries.
        /// </summary>
        private void PopulateShortFOSQ(IDataReader dr, ShortFOSQData shortfosq)
        {
            if ((dr != null) && (shortfosq != null))
            {
                shortfosq.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                shortfosq.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                shortfosq.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                // Type and Name are fixed values here, not read from the row.
                shortfosq.QuestionnaireType = QuestionnaireTypes.ShortFOSQ;
                shortfosq.Name = "ShortFOSQTest";
                shortfosq.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);

                // qCount runs 1 to 10 and gives both the column name and the question number. For
                // example, qCount 3 reads column "Q3" into the Question with QuestionNumber 3.
                for (int qCount = 1; qCount <= 10; qCount++)
                {
                    Question question = new Question();
                    question.QuestionNumber = qCount;
                    question.Answer = Utility.GetSafeInt(dr[string.Concat("Q", qCount.ToString())]);
                    shortfosq.Questions.Add(question);
                }
            }
        }

        /// <summary>
        /// Same pattern as PopulateShortFOSQ, but with eight answers taken from columns Q1 to Q8. A
        /// null reader or target leaves ess untouched.
        /// </summary>
        private void PopulateESS(IDataReader dr, ESSData ess)
        {
            if ((dr != null) && (ess != null))
            {
                ess.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                ess.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                ess.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                ess.QuestionnaireType = QuestionnaireTypes.ESS;
                ess.Name = "ESSTest";
                ess.CreatedByPersonID = Utility.GetSafeInt(dr["CreatedBy"]);

                // Upper bound 8 means columns Q1 to Q8 must exist in the result set; Q9 and beyond
                // are never read.
                for (int qCount = 1; qCount <= 8; qCount++)
                {
                    Question question = new Question();
                    question.QuestionNumber = qCount;
                    question.Answer = Utility.GetSafeInt(dr[string.Concat("Q", qCount.ToString())]);
                    ess.Questions.Add(question);
                }
            }
        }

        /// <summary>
        /// Reads twelve questions, each with a numeric answer and a free-text answer. The creator
        /// is stored as first and last name columns rather than the CreatedBy id used by the other
        /// questionnaires.
        /// </summary>
        private void PopulateFollowUp(IDataReader dr, FollowUpFormData fuf)
        {
            if ((dr != null) && (fuf != null))
            {
                fuf.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
                fuf.InteractionTime = Utility.GetSafeDateTime(dr["InteractionTime"]);
                fuf.PatientID = Utility.GetSafeInt(dr["PatientID"]);
                fuf.CreatedByFirstName = Utility.GetSafeString(dr["CreatedByFirstName"]);
                fuf.CreatedByLastName = Utility.GetSafeString(dr["CreatedByLastName"]);
                fuf.QuestionnaireType = QuestionnaireTypes.FollowUp;
                fuf.Name = "FollowUpForm";
                // Each pass reads two columns for one question; for example, qCount 12 fills
                // Answer from "Q12" and TextAnswer from "F12".
                for (int qCount = 1; qCount <= 12; qCount++)
                {
                    Question question = new Question();

                    question.QuestionNumber = qCount;
                    question.Answer = Utility.GetSafeInt(dr[string.Concat("Q", qCount.ToString())]);
                    question.TextAnswer = Utility.GetSafeString(dr[string.Concat("F", qCount.ToString())]);

                    fuf.Questions.Add(question);
                }
            }
        }

        /// <summary>
        /// Unlike the questionnaire populators, this has no null guard, so a null reader or target
        /// throws NullReferenceException. InteractionTime is taken from the InteractionDate column,
        /// not from InteractionTime.
        /// </summary>
        private void PopulateInteractionData(IDataReader dr, InteractionData interactionData)
        {
            interactionData.InteractionID = Utility.GetSafeInt(dr["InteractionID"]);
            interactionData.InteractionTime = Utility.GetSafeDateTime(dr["InteractionDate"]);
            interactionData.LastUpdateTime = Utility.GetSafeDateTime(dr["LastUpdateTime"]);
            interactionData.PatientID = Utility.GetSafeInt(dr["PatientID"]);
        }

        /// <summary>
        /// Sets only the id and creation date from the current record; the caller fills any other
        /// Note members. There is no null guard.
        /// </summary>
        private void PopulateNoteDetails(IDataReader dr, Note note)
        {
            note.Id = Utility.GetSafeInt(dr["NoteID"]);
            note.DateCreated = Utility.GetSafeDateTime(dr["DateCreated"]);
        }

        /// <summary>
        /// Fills patient from one DataRow and does nothing if either argument is null.
        /// patient.AssociatedPerson must already exist, because its members are assigned directly.
        /// The nested physician, office, clinician and policy objects are newly built on each call
        /// and replace whatever the patient held.
        /// </summary>
        private void PopulatePatientDetail(DataRow dr, Patient patient)
        {
            if ((dr != null) && (patient != null))
            {
                patient.AssociatedPerson.Id = Utility.GetSafeInt(dr["PatientID"]);
                // Address and contact methods are rebuilt from this same row, so the row must also
                // carry the address, email and phone columns.
                patient.AssociatedPerson.Address = PopulateAddress(dr);
                patient.AssociatedPerson.ContactMethods = PopulateContactMethods(dr);
                patient.AssociatedPerson.Title = Utility.GetSafeString(dr["PatientTitle"]);
                patient.AssociatedPerson.Suffix = Utility.GetSafeString(dr["Suffix"]);
                patient.AssociatedPerson.FirstName = Utility.GetSafeString(dr["FirstName"]);
                patient.AssociatedPerson.MiddleName = Utility.GetSafeString(dr["MiddleName"]);
                patient.AssociatedPerson.LastName = Utility.GetSafeString(dr["LastName"]);
                patient.AssociatedPerson.SetRegistrationStatus(Utility.GetSafeBoolean(dr["Registered"]));
                patient.AssociatedPerson.GUID = Utility.GetSafeGuid(dr["PersonGUID"]);
                patient.AssociatedPerson.FirstNamePronunciation = Utility.GetSafeString(dr["FirstNamePronunciation"]);
                patient.AssociatedPerson.LastNamePronunciation = Utility.GetSafeString(dr["LastNamePronunciation"]);
                patient.BestTimeToContact = Utility.GetSafeString(dr["BestTimeToContact"]);
                patient.CompanyPatientId = Utility.GetSafeString(dr["PatientUUID"]);

                // The "as" cast gives null when the column holds DBNull, because DBNull is not a
                // DateTime. A stored date unboxes into the nullable value.
                patient.BirthDate = dr["BirthDate"] as DateTime?;

                // The integer id is turned into a string and parsed. Enum.Parse accepts numeric
                // strings, so GenderID 2 becomes "2" and then the GenderType with underlying value
                // 2, even if no named member has that value. MaritalStatusID goes through the same
                // steps.
                patient.Gender = (GenderType)Enum.Parse(typeof(GenderType), Utility.GetSafeInt(dr["GenderID"]).ToString());
                patient.MaritalStatus = (MaritalStatusType)Enum.Parse(typeof(MaritalStatusType), Utility.GetSafeInt(dr["MaritalStatusID"]).ToString());
                patient.Comments = Utility.GetSafeString(dr["Comments"]);

                // The primary care physician is built from PCP-prefixed columns; only id,
                // registration, names and title are loaded.
                var pcp = new Physician(new Person());
                pcp.AssociatedPerson.Id = Utility.GetSafeInt(dr["PCPID"]);
                pcp.AssociatedPerson.SetRegistrationStatus(Utility.GetSafeBoolean(dr["PcpRegistered"]));
                pcp.AssociatedPerson.FirstName = Utility.GetSafeString(dr["PCPFirstName"]);
                pcp.AssociatedPerson.LastName = Utility.GetSafeString(dr["PCPLastName"]);
                pcp.AssociatedPerson.Title = Utility.GetSafeString(dr["PCPTitle"]);
                patient.Pcp = pcp;

                // The sleep doctor uses SDR-prefixed name columns, and its id comes from the
                // SleepLabDrID column.
                var sleepdoc = new Physician(new Person());
                sleepdoc.AssociatedPerson.SetRegistrationStatus(Utility.GetSafeBoolean(dr["SleepDoctorRegistered"]));
                sleepdoc.AssociatedPerson.FirstName = Utility.GetSafeString(dr["SDRFirstName"]);
                sleepdoc.AssociatedPerson.LastName = Utility.GetSafeString(dr["SDRLastName"]);
                sleepdoc.AssociatedPerson.Title = Utility.GetSafeString(dr["SDRTitle"]);
                sleepdoc.AssociatedPerson.Id = Utility.GetSafeInt(dr["SleepLabDrID"]);
                patient.SleepDoc = sleepdoc;

                // The constructor argument sets each office's type; the sleep lab and DME office
                // read separate id and name column pairs.
                var sleeplab = new Office(OfficeTypes.SleepLab);
                sleeplab.Id = Utility.GetSafeInt(dr["SleepLabID"]);
                sleeplab.Name = Utility.GetSafeString(dr["SleepLabName"]);
                patient.SleepLab = sleeplab;

                var dmeoffice = new Office(OfficeTypes.DMEOFFICE);
                dmeoffice.Id = Utility.GetSafeInt(dr["OfficeID"]);
                dmeoffice.Name = Utility.GetSafeString(dr["OfficeName"]);
                patient.DmeOffice = dmeoffice;

                // The clinician is loaded from Clin-prefixed columns and becomes
                // patient.PrimaryClinician, which BuildAddPatientParameters later reads for
                // @ClinicianID.
                var clinican = new ClinicalUser(new Person());
                clinican.AssociatedPerson.SetRegistrationStatus(Utility.GetSafeBoolean(dr["ClinRegistered"]));
                clinican.AssociatedPerson.FirstName = Utility.GetSafeString(dr["ClinFirstName"]);
                clinican.AssociatedPerson.LastName = Utility.GetSafeString(dr["ClinLastName"]);
                clinican.AssociatedPerson.Title = Utility.GetSafeString(dr["ClinTitle"]);
                clinican.AssociatedPerson.Id = Utility.GetSafeInt(dr["ClinicianID"]);
                patient.PrimaryClinician = clinican;

                // The provider name goes to the plan constructor and the plan to the policy
                // constructor. ProviderId is set on the plan afterwards, and the plan is then
                // assigned to the policy's InsurancePlan.
                var insuranceplan1 = new InsurancePlan(Utility.GetSafeString(dr["InsuranceProviderName"]));
                insuranceplan1.Name = Utility.GetSafeString(dr["InsurancePlanName"]);
                var insurancepolicy1 = new InsurancePolicy(insuranceplan1);
                insurancepolicy1.GroupId = Utility.GetSafeString(dr["GroupNum"]);
                insurancepolicy1.PolicyId = Utility.GetSafeString(dr["InsuranceNum"]);
                insurancepolicy1.HolderName = Utility.GetSafeString(dr["PolicyHolderName"]);
                insurancepolicy1.RelationshipToHolder = Utility.GetSafeString(dr["PolicyRelationship"]);
                insuranceplan1.ProviderId = Utility.GetSafeInt(dr["InsuranceProviderID1"]);
                insurancepolicy1.InsurancePlan = insuranceplan1;
                patient.FirstPolicy = insurancepolicy1;

                // The second policy uses the same steps with columns suffixed "2"; its provider id
                // column is InsuranceProviderID2, matching InsuranceProviderID1 above.
                var insuranceplan2 = new InsurancePlan(Utility.GetSafeString(dr["InsuranceProviderName2"]));
                insuranceplan2.Name = Utility.GetSafeString(dr["InsurancePlanName2"]);
                var insurancepolicy2 = new InsurancePolicy(insuranceplan2);
                insurancepolicy2.GroupId = Utility.GetSafeString(dr["GroupNum2"]);
                insurancepolicy2.PolicyId = Utility.GetSafeString(dr["InsuranceNum2"]);
                insurancepolicy2.HolderName = Utility.GetSafeString(dr["PolicyHolderName2"]);
                insurancepolicy2.RelationshipToHolder = Utility.GetSafeString(dr["PolicyRelationship2"]);
                insuranceplan2.ProviderId = Utility.GetSafeInt(dr["InsuranceProviderID2"]);
                insurancepolicy2.InsurancePlan = insuranceplan2;
                patient.SecondPolicy = insurancepolicy2;

                // SetupDate comes from the DateCreated column through the nullable helper, so a
                // missing value can stay null. BuildAddPatientParameters then sends it as NULL.
                patient.SetupDate = Utility.GetSafeNullableDateTime(dr["DateCreated"]);
                patient.Active = Utility.GetSafeBoolean(dr["Active"]);
                patient.PatientGovIssuedId = Utility.GetSafeString(dr["GovernmentID"]);
                // A direct cast, so any integer from the column is accepted as a
                // PreferredContactMethods value without checking.
                patient.PreferredContactMethod = (PreferredContactMethods)Utility.GetSafeInt(dr["PatientPreferredContactMethodID"]);

                patient.StartOfDayHour = Utility.GetSafeInt(dr["StartOfDayHour"]);
                // LsValue is nullable here, and BuildAddPatientParameters sends NULL for
                // @LowSaturationThreshold when it has no value.
                patient.LsValue = Utility.GetSafeNullableInt(dr["LowSaturationThreshold"]);
                patient.HasPhoto = Utility.GetSafeBoolean(dr["HasPhoto"]);
                patient.PCMLink = Utility.GetSafeBoolean(dr["PCMLink"]);
                patient.NoAutomatedCalls = Utility.GetSafeBoolean(dr["NoAutomatedCalls"]);
            }
        }

        /// <summary>
        /// Builds a new Address from six columns of the row. It is called by PopulatePatientDetail
        /// after that method's null check and has no null check of its own.
        /// </summary>
        private Address PopulateAddress(DataRow dr)
        {
            return new Address
                {
                    Street1 = Utility.GetSafeString(dr["Address1"]),
                    Street2 = Utility.GetSafeString(dr["Address2"]),
                    City = Utility.GetSafeString(dr["City"]),
                    State = Utility.GetSafeString(dr["State"]),
                    PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                    Country = Utility.GetSafeString(dr["Country"])
                };
        }

        /// <summary>
        /// Always returns exactly five entries, one each for email, fax, home, work and alternate
        /// phone, even when a column is empty. BuildAddPatientParameters reads the same five types
        /// back with GetValue.
        /// </summary>
        private ContactMethods PopulateContactMethods(DataRow dr)
        {
            var contactMethodsData = new ContactMethods();
            var emailContactMethod = new ContactMethodData(ContactMethodTypes.EmailAddress,
                Utility.GetSafeString(dr["Email"]));
            var faxContactMethod = new ContactMethodData(ContactMethodTypes.Fax,
                Utility.GetSafeString(dr["Fax"]));
            var homePhoneContactMethod = new ContactMethodData(ContactMethodTypes.Home,
                Utility.GetSafeString(dr["HomePhone"]));
            var workPhoneContactMethod = new ContactMethodData(ContactMethodTypes.Work,
                Utility.GetSafeString(dr["WorkPhone"]));
            var alternatePhoneContactMethod = new ContactMethodData(ContactMethodTypes.Alternate,
                Utility.GetSafeString(dr["AlternatePhone"]));

            // All five entries are marked with MarkOld before being added, so every loaded entry
            // is in the same state whether or not its column held a value.
            emailContactMethod.MarkOld();
            faxContactMethod.MarkOld();
            homePhoneContactMethod.MarkOld();
            workPhoneContactMethod.MarkOld();
            alternatePhoneContactMethod.MarkOld();

            contactMethodsData.Add(emailContactMethod);
            contactMethodsData.Add(faxContactMethod);
            contactMethodsData.Add(homePhoneContactMethod);
            contactMethodsData.Add(workPhoneContactMethod);
            contactMethodsData.Add(alternatePhoneContactMethod);

            return contactMethodsData;
        }

        /// <summary>
        /// Adds input parameters from patient, userName and companyId, then the user-defined field
        /// parameters, then three output parameters. patient must have non-null AssociatedPerson,
        /// Address, ContactMethods, DmeOffice, Pcp, SleepDoc, SleepLab, FirstPolicy, SecondPolicy
        /// with their plans, PrimaryClinician and Photo, or a NullReferenceException is thrown.
        /// PopulatePatientDetail sets all of these except Photo.
        /// </summary>
        private void BuildAddPatientParameters(ISqlCommandWrapper cmd, Patient patient, string userName, int companyId)
        {
            cmd.AddInParameter("@Username", SqlDbType.NVarChar, userName);
            cmd.AddInParameter("CompanyID", SqlDbType.Int, companyId);
            cmd.AddInParameter("@Title", SqlDbType.NVarChar, patient.AssociatedPerson.Title);
            cmd.AddInParameter("@Suffix", SqlDbType.NVarChar, patient.AssociatedPerson.Suffix);
            cmd.AddInParameter("@FirstName", SqlDbType.NVarChar, patient.AssociatedPerson.FirstName);
            cmd.AddInParameter("@MiddleName", SqlDbType.NVarChar, patient.AssociatedPerson.MiddleName);
            cmd.AddInParameter("@LastName", SqlDbType.NVarChar, patient.AssociatedPerson.LastName);
            cmd.AddInParameter("@Address1", SqlDbType.NVarChar, patient.AssociatedPerson.Address.Street1);
            cmd.AddInParameter("@Address2", SqlDbType.NVarChar, patient.AssociatedPerson.Address.Street2);
            cmd.AddInParameter("@City", SqlDbType.NVarChar, patient.AssociatedPerson.Address.City);
            cmd.AddInParameter("@State", SqlDbType.NVarChar, patient.AssociatedPerson.Address.State);
            cmd.AddInParameter("@PostalCode", SqlDbType.NVarChar, patient.AssociatedPerson.Address.PostalCode);
            cmd.AddInParameter("@Country", SqlDbType.NVarChar, patient.AssociatedPerson.Address.Country);
            cmd.AddInParameter("@Email", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.EmailAddress));
            cmd.AddInParameter("@HomePhone", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Home));
            cmd.AddInParameter("@WorkPhone", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Work));
            cmd.AddInParameter("@AlternatePhone", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Alternate));
            cmd.AddInParameter("@Fax", SqlDbType.NVarChar, patient.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Fax));
            cmd.AddInParameter("@BestTimeToContact", SqlDbType.NVarChar, patient.BestTimeToContact);
            cmd.AddInParameter("@PatientUUID", SqlDbType.NVarChar, patient.CompanyPatientId);
            cmd.AddInParameter("@OfficeID", SqlDbType.Int, patient.DmeOffice.Id);

            // A null BirthDate is sent as DBNull.Value so the column receives SQL NULL.
            if (patient.BirthDate != null)
            {
                cmd.AddInParameter("@BirthDate", SqlDbType.DateTime, patient.BirthDate);
            }
            else
            {
                cmd.AddInParameter("@BirthDate", SqlDbType.DateTime, DBNull.Value);
            }

            // Enum members are cast to their integer values for the SmallInt parameters, which
            // reverses the parsing in PopulatePatientDetail.
            cmd.AddInParameter("@Gender", SqlDbType.SmallInt, (int)patient.Gender);
            cmd.AddInParameter("@MaritalStatus", SqlDbType.SmallInt, (int)patient.MaritalStatus);
            // Null, empty or whitespace-only comments are sent as NULL. For example, "   " trims
            // to length 0 and becomes DBNull, while non-blank comments are sent untrimmed.
            if ((patient.Comments != null) && (patient.Comments.Trim().Length > 0))
            {
                cmd.AddInParameter("@Comments", SqlDbType.NVarChar, patient.Comments);
            }
            else
            {
                cmd.AddInParameter("@Comments", SqlDbType.NVarChar, DBNull.Value);
            }

            cmd.AddInParameter("@PcpID", SqlDbType.Int, patient.Pcp.AssociatedPerson.Id);
            cmd.AddInParameter("@SleepDoctorID", SqlDbType.Int, patient.SleepDoc.AssociatedPerson.Id);
            cmd.AddInParameter("@SleepLabID", SqlDbType.Int, patient.SleepLab.Id);
            cmd.AddInParameter("@InsuranceProviderID1", SqlDbType.Int, patient.FirstPolicy.InsurancePlan.ProviderId);
            cmd.AddInParameter("@InsuranceNum", SqlDbType.NVarChar, patient.FirstPolicy.PolicyId);
            cmd.AddInParameter("@GroupNumber", SqlDbType.NVarChar, patient.FirstPolicy.GroupId);
            cmd.AddInParameter("@PolicyHolderName", SqlDbType.NVarChar, patient.FirstPolicy.HolderName);
            cmd.AddInParameter("@RelationshipToPolicyHolder", SqlDbType.NVarChar, patient.FirstPolicy.RelationshipToHolder);
            cmd.AddInParameter("@InsuranceProviderID2", SqlDbType.Int, patient.SecondPolicy.InsurancePlan.ProviderId);
            cmd.AddInParameter("@InsuranceNum2", SqlDbType.NVarChar, patient.SecondPolicy.PolicyId);
            cmd.AddInParameter("@GroupNumber2", SqlDbType.NVarChar, patient.SecondPolicy.GroupId);
            cmd.AddInParameter("@PolicyHolderName2", SqlDbType.NVarChar, patient.SecondPolicy.HolderName);
            cmd.AddInParameter("@RelationshipToPolicyHolder2", SqlDbType.NVarChar, patient.SecondPolicy.RelationshipToHolder);
            cmd.AddInParameter("@GovernmentID", SqlDbType.NVarChar, patient.PatientGovIssuedId);
            cmd.AddInParameter("@PatientPreferredContactMethodID", SqlDbType.Int, (int)patient.PreferredContactMethod);

            // A null SetupDate becomes NULL, mirroring how PopulatePatientDetail reads DateCreated
            // as nullable.
            if (patient.SetupDate != null)
            {
                cmd.AddInParameter("@SetupDate", SqlDbType.DateTime, patient.SetupDate);
            }
            else
            {
                cmd.AddInParameter("@SetupDate", SqlDbType.DateTime, DBNull.Value);
            }

            cmd.AddInParameter("@ClinicianID", SqlDbType.Int, patient.PrimaryClinician.AssociatedPerson.Id);
            cmd.AddInParameter("@StartOfDayHour", SqlDbType.Int, patient.StartOfDayHour);

            // Guid.Empty stands for "no GUID yet" and is sent as NULL; any other GUID is passed
            // through.
            if (patient.AssociatedPerson.GUID == Guid.Empty)
            {
                cmd.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, DBNull.Value);
            }
            else
            {
                cmd.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, patient.AssociatedPerson.GUID);
            }

            // A null LastUpdateTime on the person is sent as NULL.
            if (patient.AssociatedPerson.LastUpdateTime != null)
            {
                cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, patient.AssociatedPerson.LastUpdateTime);
            }
            else
            {
                cmd.AddInParameter("@LastUpdateTime", SqlDbType.DateTime, DBNull.Value);
            }

            cmd.AddInParameter("@Active", SqlDbType.Bit, patient.Active);
            // The pronunciations turn both null and empty strings into NULL, while other name
            // fields such as Title are passed as they are.
            if (!string.IsNullOrEmpty(patient.AssociatedPerson.FirstNamePronunciation))
            {
                cmd.AddInParameter("@FirstNamePronunciation", SqlDbType.NVarChar, patient.AssociatedPerson.FirstNamePronunciation);
            }
            else
            {
                cmd.AddInParameter("@FirstNamePronunciation", SqlDbType.NVarChar, DBNull.Value);
            }

            if (!string.IsNullOrEmpty(patient.AssociatedPerson.LastNamePronunciation))
            {
                cmd.AddInParameter("@LastNamePronunciation", SqlDbType.NVarChar, patient.AssociatedPerson.LastNamePronunciation);
            }
            else
            {
                cmd.AddInParameter("@LastNamePronunciation", SqlDbType.NVarChar, DBNull.Value);
            }

            // LowSaturationThreshold goes as SmallInt when present, otherwise as NULL.
            if (patient.LsValue.HasValue)
            {
                cmd.AddInParameter("@LowSaturationThreshold", SqlDbType.SmallInt, patient.LsValue);
            }
            else
            {
                cmd.AddInParameter("@LowSaturationThreshold", SqlDbType.SmallInt, DBNull.Value);
            }

            // Reading Length requires Photo to be non-null. A zero-length array is sent as NULL
            // rather than as empty binary.
            if (patient.Photo.Length > 0)
            {
                cmd.AddInParameter("@Photo", SqlDbType.Binary, patient.Photo);
            }
            else
            {
                cmd.AddInParameter("@Photo", SqlDbType.Binary, DBNull.Value);
            }

            // User-defined field parameters are added after every standard input and before the
            // output parameters.
            EntityDataAccess.AddUDFParamToCommand(cmd, patient.UserDefinedFields);

            // The three output parameters carry sizes 4, 16 and 40. As with any ADO.NET output
            // parameter, their values can be read only after the command runs.
            cmd.AddOutParameter("@PatientID", SqlDbType.Int, 4);
            cmd.AddOutParameter("@PersonGuid", SqlDbType.UniqueIdentifier, 16);
            cmd.AddOutParameter("@NewPatientUUID", SqlDbType.NVarChar, 40);
        }

        #endregion private
    }
}
