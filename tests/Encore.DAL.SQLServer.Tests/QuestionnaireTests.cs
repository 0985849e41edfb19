/*
 * Tests custom questionnaire templates and stored questionnaire answers (ESS, FOSQ, short FOSQ,
 * follow-up and phone-in compliance) against the database through their data-access classes. The
 * constructor seeds the people the tests use. Answered fills a questionnaire with the seeded
 * patient and numbered questions whose answers follow number % 4, so reads can be checked against
 * that rule without keeping expected lists. Each test saves through one data-access instance and
 * reads back through a fresh one. Some checks query tables directly with StandIn.Sql to confirm
 * what rows exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.SQLServer.ESS;
using Encore.DAL.SQLServer.FollowUp;
using Encore.DAL.SQLServer.FOSQ;
using Encore.DAL.SQLServer.PhoneInCompliance;
using Encore.DAL.SQLServer.ShortFOSQ;
using Encore.DataContainers;
using Encore.DataContainers.CustomQuestionnaire;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class QuestionnaireTests : DatabaseTest
    {
        public QuestionnaireTests()
        {
            // xUnit builds a new instance for every test, so the seeded patient, other patient and
            // nurse ids in Seed are in place before each test body runs.
            Seed.People();
        }

        [Fact]
        public void TemplateIsSavedAndItsQuestionsReadBack()
        {
            CustomQuestionnaireDataAccess access = new CustomQuestionnaireDataAccess { Username = "nurse", CompanyID = 1 };
            CustomQuestionnaire template = new CustomQuestionnaire { Title = "Mask fit", Active = true, CreatedBy = "nurse" };

            // The questions are passed out of order, numbered 2 then 1, so the read-back can show
            // they come back sorted by Number rather than in insertion order.
            access.SaveQuestionnaireTemplate(template, new List<CustomQuestion>
            {
                new CustomQuestion { Number = 2, Text = "Any leaks?", Required = false, Type = (CustomQuestionType)1 },
                new CustomQuestion { Number = 1, Text = "Comfortable?", Required = true, Type = (CustomQuestionType)2 },
            });
            CustomQuestionnaire saved = access.GetQuestionnaireTemplates().Single();
            IList<CustomQuestion> questions = access.GetTemplateQuestions(saved.ID);

            Assert.Equal("Mask fit", saved.Title);
            Assert.Equal("nurse", saved.CreatedBy);
            // A first save starts the template at version 1 and with no collected data.
            Assert.Equal(1, saved.Version);
            Assert.False(saved.HasData);
            Assert.Equal(new[] { "Comfortable?", "Any leaks?" }, questions.Select(q => q.Text));
            Assert.Equal(new[] { 1, 2 }, questions.Select(q => q.Number));
            Assert.True(questions[0].Required);
            Assert.Equal((CustomQuestionType)2, questions[0].Type);
            // Every question read back carries the ID that the save gave its template.
            Assert.All(questions, q => Assert.Equal(saved.ID, q.QuestionnaireID));
        }

        [Fact]
        public void SavingAnExistingTemplateKeepsSentQuestionsDropsTheRestAndRaisesTheVersion()
        {
            CustomQuestionnaireDataAccess access = new CustomQuestionnaireDataAccess { Username = "nurse", CompanyID = 1 };
            access.SaveQuestionnaireTemplate(new CustomQuestionnaire { Title = "Sleep", Active = true },
                new List<CustomQuestion> { new CustomQuestion { Number = 1, Text = "Q1" }, new CustomQuestion { Number = 2, Text = "Q2" } });
            CustomQuestionnaire template = access.GetQuestionnaireTemplates().Single();
            // Reading the question back gives it its stored ID. Renumbering it to 1 lets the
            // second save show that an existing question is updated in place rather than inserted
            // again.
            CustomQuestion kept = access.GetTemplateQuestions(template.ID).First(q => q.Text == "Q2");
            kept.Number = 1;

            template.Title = "Sleep quality";
            // The loaded template now has an ID, so this save is an update. Q1 is not in the list
            // and is removed, Q2 keeps its row with the new number, and Q3 is added as number 2.
            access.SaveQuestionnaireTemplate(template, new List<CustomQuestion> { kept, new CustomQuestion { Number = 2, Text = "Q3" } });
            IList<CustomQuestion> questions = access.GetTemplateQuestions(template.ID);

            Assert.Equal(new[] { "Q2", "Q3" }, questions.Select(q => q.Text));
            // The same ID shows the kept question was updated, not deleted and recreated.
            Assert.Equal(kept.ID, questions[0].ID);
            // One update after the first save takes the version from 1 to 2.
            Assert.Equal(2, access.GetQuestionnaireTemplates().Single().Version);
        }

        [Fact]
        public void TemplateSwitchedOffIsNoLongerActiveForThePatient()
        {
            CustomQuestionnaireDataAccess access = new CustomQuestionnaireDataAccess { Username = "nurse", CompanyID = 1 };
            access.SaveQuestionnaireTemplate(new CustomQuestionnaire { Title = "A", Active = true }, new List<CustomQuestion>());
            access.SaveQuestionnaireTemplate(new CustomQuestionnaire { Title = "B", Active = true }, new List<CustomQuestion>());
            int a = access.GetQuestionnaireTemplates().Single(t => t.Title == "A").ID;

            // Only the status flag changes. The template stays in the full list with Active false
            // but drops out of the patient's active templates.
            access.UpdateQuestionnaireTemplateStatus(a, false);

            Assert.Equal(new[] { "B" }, access.GetActiveTemplates(Seed.PatientID).Select(t => t.Title));
            Assert.False(access.GetQuestionnaireTemplates().Single(t => t.Title == "A").Active);
        }

        [Fact]
        public void EssIsSavedAndLoadedByInteraction()
        {
            // Eight questions with answers 1, 2, 3, 0, 1, 2, 3, 0 from Answered.
            ESSData ess = Answered(new ESSData { Score = 11 }, 8);
            DateTime time = new DateTime(2026, 3, 4, 10, 30, 0);
            ess.InteractionTime = time;
            ess.CreatedByPersonID = Seed.NurseID;

            new ESSDataAccess().Save(ess, "nurse");
            ESSData read = new ESSDataAccess().LoadByInteractionID(ess.InteractionID);

            // Save writes the new interaction's ID and GUID back onto the object passed in.
            Assert.True(ess.InteractionID > 0);
            Assert.NotEqual(Guid.Empty, ess.InteractionGUID);
            Assert.Equal(ess.InteractionGUID, read.InteractionGUID);
            Assert.Equal(Seed.PatientID, read.PatientID);
            Assert.Equal(time, read.InteractionTime);
            Assert.Equal(Seed.NurseID, read.CreatedByPersonID);
            Assert.Equal(11, read.Score);
            Assert.Equal(QuestionnaireTypes.ESS, read.QuestionnaireType);
            Assert.Equal(Enumerable.Range(1, 8), read.Questions.Select(q => q.QuestionNumber).OrderBy(n => n));
            // This holds because Answered set each answer to QuestionNumber % 4; for example,
            // question 6 has answer 2.
            Assert.All(read.Questions, q => Assert.Equal(q.QuestionNumber % 4, q.Answer));
            Assert.False(read.IsNew);
            // The Interaction row is stored under company 1, although this ESSDataAccess was
            // created without a CompanyID.
            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT CompanyID FROM Interaction WHERE InteractionID = @p0", ess.InteractionID)));
        }

        [Fact]
        public void FosqIsSavedAndTheLatestLoadedByPatient()
        {
            FOSQData older = Answered(new FOSQData { Score = 15.5, InteractionTime = new DateTime(2026, 1, 1) }, 30);
            FOSQData newer = Answered(new FOSQData { Score = 17.25, InteractionTime = new DateTime(2026, 2, 1) }, 30);

            // The older interaction is saved first. LoadByPatientID must return the newer one,
            // which was saved second and has the later time.
            new FOSQDataAccess().Save(older, "nurse");
            new FOSQDataAccess().Save(newer, "nurse");
            FOSQData read = new FOSQDataAccess().LoadByPatientID(Seed.PatientID);

            Assert.Equal(newer.InteractionID, read.InteractionID);
            // Fractional scores are compared to three decimal places, so a score such as 17.25
            // must come back from storage intact.
            Assert.Equal(17.25, read.Score, 3);
            Assert.Equal(30, read.Questions.Count);
            Assert.Equal(QuestionnaireTypes.FOSQ, read.QuestionnaireType);
        }

        [Fact]
        public void ShortFosqIsSavedAndLoadedByInteraction()
        {
            ShortFOSQData data = Answered(new ShortFOSQData { Score = 12.5 }, 10);

            new ShortFOSQDataAccess().Save(data, "nurse");
            ShortFOSQData read = new ShortFOSQDataAccess().LoadByInteractionID(data.InteractionID);

            Assert.Equal(12.5, read.Score, 3);
            // This counts the questions whose answer still equals number % 4; all ten must match.
            Assert.Equal(10, read.Questions.Count(q => q.Answer == q.QuestionNumber % 4));
            Assert.Equal(QuestionnaireTypes.ShortFOSQ, read.QuestionnaireType);
        }

        [Fact]
        public void FollowUpFormIsSavedAndLoadedByPatient()
        {
            FollowUpFormData data = Answered(new FollowUpFormData { Score = 7 }, 12);

            new FollowUpDataAccess().Save(data, "nurse");
            FollowUpFormData read = new FollowUpDataAccess().LoadByPatientID(Seed.PatientID);

            Assert.Equal(data.InteractionID, read.InteractionID);
            Assert.Equal(7, read.Score);
            Assert.Equal(12, read.Questions.Count);
            Assert.Equal(QuestionnaireTypes.FollowUp, read.QuestionnaireType);
        }

        [Fact]
        public void SavingAgainUnderTheSameGuidUpdatesTheInteraction()
        {
            ESSData ess = Answered(new ESSData { Score = 3 }, 8);
            new ESSDataAccess().Save(ess, "nurse");
            // The ID from the first save is kept to show that the second save reuses it.
            int firstID = ess.InteractionID;

            ess.Score = 9;
            ess.Questions.Single(q => q.QuestionNumber == 5).Answer = 3;
            // The same object keeps the same InteractionGUID, so this save updates the stored
            // interaction and its answers instead of inserting a new one.
            new ESSDataAccess().Save(ess, "nurse");
            ESSData read = new ESSDataAccess().LoadByPatientID(Seed.PatientID);

            Assert.Equal(firstID, ess.InteractionID);
            Assert.Equal(9, read.Score);
            Assert.Equal(3, read.Questions.Single(q => q.QuestionNumber == 5).Answer);
            // A single Interaction row confirms that no duplicate was created.
            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM Interaction")));
        }

        [Fact]
        public void FailedSaveLeavesNothingBehind()
        {
            ESSData ess = Answered(new ESSData(), 8);
            // Questions[7] is question 8. An answer of 300 makes the save fail.
            ess.Questions[7].Answer = 300;

            Assert.Throws<DataAccessException>(() => new ESSDataAccess().Save(ess, "nurse"));

            // Neither the interaction nor any answer row remains after the failure, so an
            // interaction and its answers are stored together or not at all.
            Assert.Equal(0, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM Interaction")));
            Assert.Equal(0, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM QuestionnaireTest")));
        }

        [Fact]
        public void MissingQuestionnaireLoadsEmpty()
        {
            // The load returns an empty, new object rather than null or an exception.
            ESSData read = new ESSDataAccess().LoadByInteractionID(99);

            Assert.Equal(0, read.InteractionID);
            Assert.Empty(read.Questions);
            Assert.True(read.IsNew);
        }

        [Fact]
        public void PhoneInComplianceIsSavedAndLoadedByInteraction()
        {
            // Every stored field gets a distinct value, so two swapped columns would show up in
            // the grouped asserts below.
            PhoneInComplianceInteractionData data = new PhoneInComplianceInteractionData
            {
                PatientID = Seed.PatientID, InteractionTime = new DateTime(2026, 5, 6, 7, 8, 9), TherapyStartDate = new DateTime(2026, 1, 2),
                TotalBlowerHours = 812.5, TotalSessions4Hours = 40, TotalTherapyHours = 300.25, Checksum = 1234, HumidifierSetting = 3,
                TherapyHours7DayAverage = 6.5, TherapyHours30DayAverage = 5.75, SessionsMoreThan4HoursIn7Days = 6, SessionsMoreThan4HoursIn30Days = 25,
            };

            new PhoneInComplianceDataAccess().Save(data, "nurse");
            PhoneInComplianceInteractionData read = new PhoneInComplianceDataAccess().LoadByInteractionID(data.InteractionID);

            Assert.True(data.InteractionID > 0);
            Assert.Equal(data.InteractionTime, read.InteractionTime);
            Assert.Equal(data.TherapyStartDate, read.TherapyStartDate);
            Assert.Equal(new[] { 812.5, 300.25, 6.5, 5.75 }, new[] { read.TotalBlowerHours, read.TotalTherapyHours, read.TherapyHours7DayAverage, read.TherapyHours30DayAverage });
            Assert.Equal(new[] { 40, 1234, 3, 6, 25 }, new[] { read.TotalSessions4Hours, read.Checksum, read.HumidifierSetting, read.SessionsMoreThan4HoursIn7Days, read.SessionsMoreThan4HoursIn30Days });
            // The same record is also the latest one for the patient.
            Assert.Equal(data.InteractionID, new PhoneInComplianceDataAccess().LoadByPatientID(Seed.PatientID).InteractionID);
            Assert.False(read.IsNew);
        }

        [Fact]
        public void PhoneInComplianceWithoutDatesIsSavedWithDefaults()
        {
            // Neither InteractionTime nor TherapyStartDate is set here.
            PhoneInComplianceInteractionData data = new PhoneInComplianceInteractionData { PatientID = Seed.PatientID, Checksum = 5 };

            new PhoneInComplianceDataAccess().Save(data, "nurse");
            PhoneInComplianceInteractionData read = new PhoneInComplianceDataAccess().LoadByInteractionID(data.InteractionID);

            Assert.Equal(5, read.Checksum);
            // An unset TherapyStartDate reads back as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, read.TherapyStartDate);
            // An unset InteractionTime is stored as roughly the time of the save, checked within a
            // five-minute window.
            Assert.True(read.InteractionTime > DateTime.Now.AddMinutes(-5));
        }

        /// <summary>
        /// Sets the seeded patient and adds questions 1 to count, each with answer i % 4 (1, 2, 3,
        /// 0 repeating). It returns the same object, so a call can wrap an object initializer.
        /// </summary>
        private static T Answered<T>(T data, int count) where T : QuestionnaireData
        {
            data.PatientID = Seed.PatientID;
            for (int i = 1; i <= count; i++)
            {
                data.Questions.Add(new Question { QuestionNumber = i, Answer = i % 4 });
            }

            return data;
        }
    }
}
