/*
 * Tests PatientDataAccess for contacts, notes, the fixed questionnaires, the interaction listing,
 * custom questionnaires and bi-level trial status. Each test starts from the people inserted by
 * Seed.People(). The access object acts as user "nurse" of company 1, so what it writes is
 * credited to Seed.NurseID. Some tests insert rows or drop a table with StandIn.Sql to set up a
 * download, an unknown interaction type or a failing save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.DataContainers.People;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PatientInteractionTests : DatabaseTest
    {
        private readonly PatientDataAccess _access = new PatientDataAccess { Username = "nurse", CompanyID = 1 };

        public PatientInteractionTests()
        {
            Seed.People();
        }

        [Fact]
        public void ContactIsAddedAndReadBackWithItsTypeAndReason()
        {
            // The type and reason rows exist only so the read can join their descriptions; the ids
            // 1 and 2 are set on the contact below.
            StandIn.Sql("INSERT INTO PatientContactType (PatientContactTypeID, CompanyID, Description) VALUES (1, 1, 'Phone call')");
            StandIn.Sql("INSERT INTO ContactReason (ContactReasonID, CompanyID, Description) VALUES (2, 1, 'Mask fit')");
            ContactData contact = new ContactData { PatientID = Seed.PatientID, Notes = "left a message", InteractionTime = new DateTime(2026, 2, 3, 10, 0, 0) };
            contact.Type.ID = 1;
            contact.Reason.ID = 2;

            // AddContact reports success as true and fills in the contact's InteractionGUID.
            Assert.True(_access.AddContact(contact));
            ContactData read = _access.GetContactsByPatient(Seed.PatientID).Single();

            Assert.NotEqual(Guid.Empty, contact.InteractionGUID);
            Assert.Equal("Phone call", read.Type.Description);
            Assert.Equal("Mask fit", read.Reason.Description);
            Assert.Equal("left a message", read.Notes);
            Assert.Equal(new DateTime(2026, 2, 3, 10, 0, 0), read.InteractionTime);
            // The creator is not set on the contact; it comes from the access object's user, the
            // nurse.
            Assert.Equal(Seed.NurseID, read.CreatedByPersonID);
            // The GUID is turned back into an interaction id, and the filtered overload must
            // return the same contact.
            Assert.Equal(read.ContactID, _access.GetContactsByPatient(Seed.PatientID, _access.GetInteractionIdByGuid(contact.InteractionGUID)).Single().ContactID);
        }

        [Fact]
        public void NoteToAClinicianIsAddedAndReadBackWithItsRecipient()
        {
            // The text is given with surrounding spaces and must be read back trimmed.
            ClinicianNote note = new ClinicianNote(0, NoteType.Clinician, "  check the mask  ", Seed.PatientID);
            note.Recipient.AssociatedPerson.Id = Seed.NurseID;
            note.Recipient.AssociatedPerson.SetRegistrationStatus(true);
            _access.AddNote(note);
            _access.AddNote(new PhysicianNote(0, NoteType.Physician, "see doctor", Seed.PatientID));

            IList<Note> notes = _access.GetNotes(Seed.PatientID);

            // AddNote assigns the new id to the note object.
            Assert.True(note.Id > 0);
            // The assertions expect notes in the order they were added, so the clinician note
            // comes first.
            ClinicianNote clinician = Assert.IsType<ClinicianNote>(notes[0]);
            Assert.Equal("check the mask", clinician.Text);
            Assert.Equal(Seed.NurseID, clinician.Recipient.AssociatedPerson.Id);
            Assert.Equal(Seed.NurseID, clinician.Author.Id);
            Assert.Equal("see doctor", Assert.IsType<PhysicianNote>(notes[1]).Text);
        }

        [Fact]
        public void FixedQuestionnairesAreSavedInOneTransactionAndReadBack()
        {
            FOSQData fosq = new FOSQData { PatientID = Seed.PatientID, Score = 17.5 };
            // Thirty answers of i % 4, so question 5 has answer 1 and question 30 has answer 2;
            // the read must return the same sequence in question order.
            for (int i = 1; i <= 30; i++)
            {
                fosq.Questions.Add(new Question { QuestionNumber = i, Answer = i % 4 });
            }
            ESSData ess = new ESSData { PatientID = Seed.PatientID };
            ess.Questions.Add(new Question { QuestionNumber = 2, Answer = 3 });
            ShortFOSQData shortFosq = new ShortFOSQData { PatientID = Seed.PatientID };
            shortFosq.Questions.Add(new Question { QuestionNumber = 10, Answer = 1 });
            FollowUpFormData fuf = new FollowUpFormData { PatientID = Seed.PatientID, CreatedByPersonID = Seed.NurseID };
            fuf.Questions.Add(new Question { QuestionNumber = 4, Answer = 1, TextAnswer = "sleeps better" });

            _access.AddFOSQ(fosq);
            _access.AddESS(ess);
            _access.AddShortFOSQ(shortFosq);
            _access.AddFollowUp(fuf);

            FOSQData readFosq = _access.GetFOSQuestionnaires(Seed.PatientID).Single();
            Assert.Equal(fosq.InteractionID, readFosq.InteractionID);
            Assert.Equal(Enumerable.Range(1, 30).Select(i => i % 4), readFosq.Questions.Select(q => q.Answer));
            // The score is not read back through the API, so its column in QuestionnaireSummary is
            // checked directly.
            Assert.Equal(17.5, Convert.ToDouble(StandIn.Sql("SELECT Score FROM QuestionnaireSummary WHERE InteractionID = @p0", fosq.InteractionID)));
            // Read-back lists are indexed by position, so question 2 is at index 1, short-form
            // question 10 at index 9 and follow-up question 4 at index 3.
            Assert.Equal(3, _access.GetESSQuestionnaires(Seed.PatientID, ess.InteractionID).Single().Questions[1].Answer);
            Assert.Equal(1, _access.GetShortFOSQuestionnaires(Seed.PatientID).Single().Questions[9].Answer);
            FollowUpFormData readFuf = _access.GetFollowUpQuestionnaires(Seed.PatientID).Single();
            Assert.Equal("sleeps better", readFuf.Questions[3].TextAnswer);
            // The creator's first name comes from the seeded person behind CreatedByPersonID.
            Assert.Equal("Nina", readFuf.CreatedByFirstName);
        }

        [Fact]
        public void FailedQuestionnaireSaveRollsBackItsInteraction()
        {
            FOSQData fosq = new FOSQData { PatientID = Seed.PatientID };
            fosq.Questions.Add(new Question { QuestionNumber = 1, Answer = 1 });
            // Dropping the summary table makes the save fail after its earlier steps.
            StandIn.Sql("DROP TABLE QuestionnaireSummary");

            Assert.Throws<DataAccessException>(() => _access.AddFOSQ(fosq));

            // Zero interaction and answer rows show that the failed save left nothing behind.
            Assert.Equal(0L, Convert.ToInt64(StandIn.Sql("SELECT (SELECT COUNT(*) FROM Interaction) + (SELECT COUNT(*) FROM QuestionnaireTest)")));
        }

        [Fact]
        public void InteractionsAreListedByTypeWithTheirContainers()
        {
            ContactData contact = new ContactData { PatientID = Seed.PatientID };
            _access.AddContact(contact);
            _access.AddInteraction(new PatientActiveData { PatientID = Seed.PatientID, CreatedByPersonID = Seed.NurseID });

            IList<InteractionData> interactions = _access.GetInteractionReportsByPatient(Seed.PatientID);

            // Each interaction comes back as the container of its type, so the listing holds one
            // ContactData and one PatientActiveData.
            Assert.Equal(2, interactions.Count);
            Assert.Single(interactions.OfType<ContactData>());
            Assert.Equal(Seed.NurseID, interactions.OfType<PatientActiveData>().Single().CreatedByPersonID);
        }

        [Fact]
        public void DownloadInTheListingCarriesItsComplianceStateFromTheTherapyData()
        {
            // The row is written directly, for company 1 and patient 20, with the download type;
            // the listing for Seed.PatientID must include it.
            StandIn.Sql("INSERT INTO Interaction (InteractionID, InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime) VALUES (5, @p0, 1, 20, @p1, @p2)",
                Guid.NewGuid(), (int)InteractionTypes.PatientDataDownload, new DateTime(2026, 4, 1));
            // The Download row's compliance flag and first session time must appear on the
            // TherapyDownloadData built for the interaction.
            StandIn.Sql("INSERT INTO Download (InteractionID, CompanyID, ComplianceCompleted, FirstSessionTime) VALUES (5, 1, 1, @p0)", new DateTime(2026, 3, 1));

            TherapyDownloadData download = _access.GetInteractionReportsByPatient(Seed.PatientID).OfType<TherapyDownloadData>().Single();

            Assert.True(download.ComplianceDataComplete);
            Assert.Equal(new DateTime(2026, 3, 1), download.FirstSessionTime);
        }

        [Fact]
        public void InteractionOfUnknownTypeFailsTheListing()
        {
            // Type id 99 has no container, and it makes the whole listing throw instead of
            // skipping the row.
            StandIn.Sql("INSERT INTO Interaction (InteractionGUID, PatientID, InteractionTypeID) VALUES (@p0, 20, 99)", Guid.NewGuid());

            Assert.Throws<DataAccessException>(() => _access.GetInteractionReportsByPatient(Seed.PatientID));
        }

        [Fact]
        public void CustomQuestionnaireResponsesAreSavedAndReadBack()
        {
            StandIn.Sql("INSERT INTO QuestionnaireTemplate (QuestionnaireTemplateID, CompanyID, TemplateName, TemplateVersion, IsActive, DateCreated) VALUES (7, 1, 'Intake', 2, 1, @p0)", DateTime.Now);
            StandIn.Sql("INSERT INTO QuestionnaireQuestion (QuestionID, QuestionnaireTemplateID, QuestionOrderID, QuestionText, IsRequired, QuestionTypeID) VALUES (70, 7, 1, 'Snore?', 1, 1), (71, 7, 2, 'Naps?', 0, 1), (72, 7, 3, 'Tired?', 0, 1)");
            string name;
            int version;
            // Besides the questions, the call returns the template's name and version through out
            // parameters.
            List<CustomQuestion> questions = _access.GetQuestionnaireQuestionsAndTemplateInfo(7, out name, out version);
            questions[0].Response = "yes";
            questions[1].Response = "no";
            questions[2].Response = "often";

            CustomQuestionnaireSaveStatus status = _access.SaveQuestionnaireResponses(7, Seed.PatientID, questions, new DateTime(2026, 3, 1));
            CustomQuestionnaireInteractionData listed = _access.GetCustomQuestionnaires(Seed.PatientID).Single();
            List<CustomQuestion> answers;
            CustomQuestionnaireInteractionData info;
            _access.GetQuestionnaireResponsesByInteraction(listed.InteractionID, out answers, out info);

            Assert.Equal("Intake", name);
            Assert.Equal(2, version);
            Assert.Equal(CustomQuestionnaireSaveStatus.Success, status);
            Assert.Equal("Intake", listed.QuestionnaireTitle);
            Assert.Equal(new DateTime(2026, 3, 1), listed.InteractionTime);
            Assert.Equal(new[] { "yes", "no", "often" }, answers.Select(a => a.Response));
            // Answers come back in the template's question order, with ids 70, 71 and 72.
            Assert.Equal(new[] { 70, 71, 72 }, answers.Select(a => a.ID));
            Assert.Equal("Intake", info.QuestionnaireTitle);
            // The creator's last name comes from the seeded person of the user who saved the
            // answers.
            Assert.Equal("Nurse", info.InteractionCreatedByLastName);
        }

        [Fact]
        public void ResponsesToAnotherTemplatesQuestionsAreReportedNotThrown()
        {
            StandIn.Sql("INSERT INTO QuestionnaireTemplate (QuestionnaireTemplateID, CompanyID, TemplateName, IsActive, DateCreated) VALUES (7, 1, 'Intake', 1, @p0)", DateTime.Now);

            // Question 99 does not belong to template 7, so the save reports ProcessingError
            // instead of throwing.
            CustomQuestionnaireSaveStatus status = _access.SaveQuestionnaireResponses(7, Seed.PatientID, new List<CustomQuestion> { new CustomQuestion { ID = 99, Response = "x" } }, DateTime.UtcNow);

            Assert.Equal(CustomQuestionnaireSaveStatus.ProcessingError, status);
            // Nothing of the rejected save is listed.
            Assert.Empty(_access.GetCustomQuestionnaires(Seed.PatientID));
        }

        [Fact]
        public void BiLevelTrialCandidateIsMadeActiveAndItsStatusReadBack()
        {
            // Marking the patient as a candidate is what makes CandidateForBiLevelTrial return
            // true below.
            _access.SetPatientsBilevelTrialCandidateStatus(Seed.PatientID, true, 1);
            bool eligible = _access.CandidateForBiLevelTrial(Seed.PatientID);
            _access.MakePatientBiLevelTrialActive(Seed.PatientID, 1);
            bool candidate;
            DateTime endDate;
            bool? active;
            _access.GetPatientBiLevelTrialStatuses(Seed.PatientID, out candidate, out endDate, out active);

            Assert.True(eligible);
            Assert.True(candidate);
            Assert.True(active);
            // Activation sets the end date more than 29 days after now.
            Assert.True(endDate > DateTime.Now.AddDays(29));
            // Once the trial is active, the patient is no longer a candidate.
            Assert.False(_access.CandidateForBiLevelTrial(Seed.PatientID));

            _access.SetPatientsBiLevelTrialActiveStatus(Seed.PatientID, false, 1);
            _access.GetPatientBiLevelTrialStatuses(Seed.PatientID, out candidate, out endDate, out active);
            // After deactivation, active reads as false, not null.
            Assert.False(active);
        }

        [Fact]
        public void BiLevelTrialStatusOfAPatientWithoutTrialIsEmpty()
        {
            bool candidate;
            DateTime endDate;
            bool? active;
            // For a patient with no trial, the out values are false, DateTime.MinValue and null.
            _access.GetPatientBiLevelTrialStatuses(Seed.OtherPatientID, out candidate, out endDate, out active);

            Assert.False(candidate);
            Assert.Equal(DateTime.MinValue, endDate);
            Assert.Null(active);
        }
    }
}
