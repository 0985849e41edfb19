/*
 * Runs TherapyDeviceDataAccess against a seeded SQL Server test database and checks that each
 * insert writes the expected rows and that each read returns them. The constructor seeds the
 * device catalogue, and the helpers Dal, Summary and Download build a data access object, a
 * one-session summary and a download for the seeded patient. Most tests check stored rows with raw
 * SQL through StandIn.Sql, and the rest compare what the read methods return. Several tests chain
 * their calls, because an insert produces an interaction id that later lookups and queries need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.Exception;
using Zentevik.Obtedex.TherapyDataContainers.DeviceMessaging;
using Zentevik.Obtedex.TherapyDataContainers.Exception;
using Zentevik.Obtedex.TherapyDataContainers.PerformanceCheck;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V4;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V6;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class TherapyDeviceTests : DatabaseTest
    {
        public TherapyDeviceTests()
        {
            // xUnit builds a new instance of the class for each Fact, so the catalogue is seeded
            // before every test method.
            DeviceCatalogue.Seed();
        }

        private static TherapyDeviceDataAccess Dal()
        {
            // Each call returns a new object for user "nurse" in company 1, and the company
            // lookups and company-filtered lists below expect company 1 for the rows these tests
            // create.
            return new TherapyDeviceDataAccess { Username = "nurse", CompanyID = 1 };
        }

        private static PatientSummarizedTherapyData Summary()
        {
            PatientSummarizedTherapyData pstd = new PatientSummarizedTherapyData();
            // One eight-hour AutoCPAP session starts at TherapyDownloads.Start with session id
            // 3000000001. The EDI test reads that id back as MaxAppSessionID and the mode as
            // AutoCPAP, so changing either value here changes those checks. The id is above
            // int.MaxValue, so the assertions read it as long or uint.
            pstd.AddSummarizedSession(new SummarizedSessionV4 { Information = new SessionInfoV6 { SessionID = 3000000001, StartTime = TherapyDownloads.Start,
                EndTime = TherapyDownloads.Start.AddHours(8), TherapyMode = TherapyModes.AutoCPAP } });
            return pstd;
        }

        private static DownloadInfo Download(int interactionId = 0)
        {
            // interactionId defaults to 0, which means no interaction exists yet. The download is
            // dated one day after Start.
            return new DownloadInfo { InteractionId = interactionId, PatientId = Seed.PatientID, InteractionDate = TherapyDownloads.Start.AddDays(1), PTD = TherapyDownloads.Download() };
        }

        [Fact]
        public void DeviceDownloadIsStoredWithItsSummaryUnderANewInteraction()
        {
            DownloadInfo dl = Download();

            bool stored = Dal().InsertTherapyDeviceData(1, dl, Summary(), null, default(Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes), new SortedList<DateTime, HealthStats>());

            Assert.True(stored);
            // InsertTherapyDeviceData writes the new interaction id back onto dl, so the 0 it
            // started with becomes a positive id that the next query uses.
            Assert.True(dl.InteractionId > 0);
            Assert.Equal("SN-1001", StandIn.Sql("SELECT UnitSerial FROM Download WHERE InteractionID = @p0", dl.InteractionId));
            // The single session in Summary is expected to give exactly one DeviceSessions row.
            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM DeviceSessions WHERE PatientID = 20")));
        }

        [Fact]
        public void EdiDownloadWritesItsDownloadRowForTheGivenInteraction()
        {
            // The EDI insert writes into an interaction that already exists, so a PTD interaction
            // is created first and its id goes in through Download.
            int interactionId = Dal().InsertQuestionnairesInteraction(1, InteractionTypes.PTD, Seed.PatientID, Guid.Empty, TherapyDownloads.Start.AddDays(1));
            bool timedOut;

            bool stored = Dal().InsertEDITherapyDeviceData(1, Download(interactionId), Summary(), out timedOut, null, default(Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes), new SortedList<DateTime, HealthStats>());

            Assert.True(stored);
            Assert.False(timedOut);
            // The Download row takes the session id, the unit mode and a Network source from the
            // summary and the call.
            Assert.Equal(3000000001L, Convert.ToInt64(StandIn.Sql("SELECT MaxAppSessionID FROM Download WHERE InteractionID = @p0", interactionId)));
            Assert.Equal((int)UnitModes.AutoCPAP, Convert.ToInt32(StandIn.Sql("SELECT LastUnitModeID FROM Download WHERE InteractionID = @p0", interactionId)));
            Assert.Equal((int)DalTransportTypes.Network, Convert.ToInt32(StandIn.Sql("SELECT DownloadSourceID FROM Download WHERE InteractionID = @p0", interactionId)));
        }

        [Fact]
        public void EdiDownloadFailureOtherThanATimeoutIsRethrown()
        {
            // timedOut starts as true, so the false checked afterwards must have been set by the
            // failing call.
            bool timedOut = true;

            // Interaction id 999 was not created in this test, and that failure is expected to
            // reach the caller as a DataAccessException.
            Assert.Throws<DataAccessException>(() => Dal().InsertEDITherapyDeviceData(1, Download(999), Summary(), out timedOut, null,
                default(Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes), new SortedList<DateTime, HealthStats>()));
            Assert.False(timedOut);
            // With interaction id 0 the same call is expected to return false instead of throwing.
            Assert.False(Dal().InsertEDITherapyDeviceData(1, Download(0), Summary(), out timedOut, null,
                default(Zentevik.Obtedex.TherapyDataContainers.Base.StoredTherapyDataTypes), new SortedList<DateTime, HealthStats>()));
        }

        [Fact]
        public void DiagnosticsOfADownloadAreStored()
        {
            // Save stores a download and returns its interaction id, so the diagnostics have a
            // download to attach to.
            DownloadInfo dl = Download(TherapyDownloads.Save(TherapyDownloads.Download()));
            // The second entry has an empty Data array, which checks that a zero-length payload is
            // accepted.
            dl.DeviceDiagnostics = new List<DeviceDiagnostic>
            {
                new DeviceDiagnostic { Timestamp = TherapyDownloads.Start, Code = 12, Category = 2, Data = new byte[] { 1, 2 } },
                new DeviceDiagnostic { Timestamp = TherapyDownloads.Start.AddHours(1), Code = 13, Category = 2, Data = new byte[0] }
            };

            Assert.True(Dal().InsertDeviceDiagnostics(dl));
            // The DeviceDiagnostic objects set no serial or model, yet both rows are expected to
            // carry SN-1001 and DS500.
            Assert.Equal(2, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM DeviceDiagnosticInformation WHERE InteractionID = @p0 AND DeviceSerial = 'SN-1001' AND DeviceModel = 'DS500'", dl.InteractionId)));
            // Data from a diagnostic is stored in AdditionalArgs, and here the row is found by its
            // EventCode.
            Assert.Equal(new byte[] { 1, 2 }, StandIn.Sql("SELECT AdditionalArgs FROM DeviceDiagnosticInformation WHERE EventCode = 12"));
        }

        [Fact]
        public void CompanyAndSessionLookupsForDownloadServers()
        {
            // The modem row links MOD-1 to company 1. The lookup for MOD-2, which has no row, is
            // expected to return 0 and not throw.
            StandIn.Sql("INSERT INTO Modem (ModemSerialNumber, CompanyID) VALUES ('MOD-1', 1)");
            int interactionId = TherapyDownloads.Save(TherapyDownloads.Download());
            TherapyDeviceDataAccess dal = Dal();

            Assert.Equal(1, dal.GetCompanyIDWithDeviceSerialNumber("MOD-1"));
            Assert.Equal(0, dal.GetCompanyIDWithDeviceSerialNumber("MOD-2"));
            Assert.Equal(1, dal.GetCompanyIDWithPatientId(Seed.PatientID));
            Assert.Equal(1, dal.GetCompanyIDWithInteractionId(interactionId));
            // The latest session id can be looked up by patient id or by patient guid. Another
            // patient gives 0, and an empty guid throws.
            Assert.Equal(3000000001u, dal.GetLatestPatientAppSessionIdBySerial(Seed.PatientID, "SN-1001"));
            Assert.Equal(3000000001u, dal.GetLatestPatientAppSessionIdBySerial(Seed.PatientGuid, "SN-1001"));
            Assert.Equal(0u, dal.GetLatestPatientAppSessionIdBySerial(Seed.OtherPatientID, "SN-1001"));
            Assert.Throws<DataAccessException>(() => dal.GetLatestPatientAppSessionIdBySerial(Guid.Empty, "SN-1001"));
            // A window from two to three hours after Start is expected to find the saved download,
            // while a window five to six days later finds nothing.
            Assert.Equal(new[] { interactionId }, dal.GetSuspectDownloadCandidatesByTime(Seed.PatientID, TherapyDownloads.Start.AddHours(2), TherapyDownloads.Start.AddHours(3)));
            Assert.Empty(dal.GetSuspectDownloadCandidatesByTime(Seed.PatientID, TherapyDownloads.Start.AddDays(5), TherapyDownloads.Start.AddDays(6)));
            // Null bounds apply no date filter, and a lower bound three days after Start excludes
            // the download.
            Assert.Equal(new[] { interactionId }, dal.GetTherapyDataInteractionsByPatient(Seed.PatientID, null, null).Select(i => i.InteractionID));
            Assert.Empty(dal.GetTherapyDataInteractionsByPatient(Seed.PatientID, TherapyDownloads.Start.AddDays(3), null));
        }

        [Fact]
        public void InvalidSmartCardIsRecordedAndListedByCompany()
        {
            TherapyDeviceDataAccess dal = Dal();

            // The leading 0 is read back as InteractionID 0, and the six counts map in order to
            // the properties compared at the end.
            Assert.True(dal.InsertSmartCardDownloadStatistics(0, Seed.PatientID, "DS500", "SN-9", new byte[] { 9, 8 }, 1, 2, 3, 4, 5, 6,
                (InvalidSmartcardFormatException.SmartCardDownloadFailureReasons)3));
            SmartCardDownloadStatistics listed = dal.GetInvalidSmartCardsByCompany(1, null, null).Single();
            SmartCardDownloadStatistics card = dal.GetInvalidSmartCardsByID(listed.InvalidSmartCardID);

            Assert.Equal("SN-9", listed.DeviceSerialNumber);
            // The company listing leaves SmartCardImage null, so only the read by id returns the
            // image bytes.
            Assert.Null(listed.SmartCardImage);
            Assert.Equal(0, listed.InteractionID);
            Assert.Equal(new byte[] { 9, 8 }, card.SmartCardImage);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, new[] { card.DiscardedRawBadChecksumCount, card.DiscardedRawDuplicateTimeStampCount, card.ProfileSessionsCount,
                card.TrendSessionsCount, card.GoodTherapySessionsCount, card.DiscardedTherapySessionsCount });
            Assert.Equal((InvalidSmartcardFormatException.SmartCardDownloadFailureReasons)3, card.FailureReason);
            Assert.Empty(dal.GetInvalidSmartCardsByCompany(2, null, null));
        }

        [Fact]
        public void InvalidUdfDownloadIsRecordedWithItsPacketFailures()
        {
            TherapyDeviceDataAccess dal = Dal();
            int plainId, modemId;

            Assert.True(dal.InsertInvalidUDFDownload(Seed.PatientID, 0, "DS500", "SN-7", "4.2", new byte[] { 7 }, (UDFDownloadFailureReasons)2, 11, out plainId));
            // The optional last argument is stored as EncoreID, and the query below trims it
            // before comparing.
            Assert.True(dal.InsertInvalidUDFDownload(Seed.PatientID, 0, "DS500", "SN-8", "4.2", new byte[] { 8 }, (UDFDownloadFailureReasons)1, 5, out modemId, "ENC-1"));
            Assert.True(dal.InsertInvalidUDFReason(plainId, (UDFParserErrorType)4));
            Assert.True(dal.InsertInvalidUDFReason(plainId, (UDFParserErrorType)1));
            InvalidUDFDownload udf = dal.GetInvalidUDFDownloadByID(plainId);

            // The listing returns the second insert before the first, the reverse of the order the
            // rows were written.
            Assert.Equal(new[] { modemId, plainId }, dal.GetInvalidUDFDownloadsByCompany(1, null, null).Select(u => u.InvalidUDFDownloadID));
            Assert.Equal(new byte[] { 7 }, udf.UDFDownloadImage);
            Assert.Equal(11, udf.UDFSessionCount);
            Assert.Equal((UDFDownloadFailureReasons)2, udf.FailureReason);
            // Parser errors come back in the order they were inserted (4 then 1), not sorted by
            // value.
            Assert.Equal(new[] { (UDFParserErrorType)4, (UDFParserErrorType)1 }, dal.GetInvalidUDFDownloadErrorsByID(plainId).ToArray());
            Assert.Equal("ENC-1", StandIn.Sql("SELECT TRIM(EncoreID) FROM InvalidUDFDownload WHERE InvalidUDFDownloadID = @p0", modemId));
        }

        [Fact]
        public void QuestionnaireAnswersAndScoresAreStoredUnderANewInteraction()
        {
            TherapyDeviceDataAccess dal = Dal();
            ESSData ess = new ESSData();
            ess.Questions.Add(new Question { QuestionNumber = 1, Answer = 2 });
            ess.Questions.Add(new Question { QuestionNumber = 2, Answer = 3 });

            // The ESS interaction type is expected to be stored as InteractionTypeID 40.
            int interactionId = dal.InsertQuestionnairesInteraction(1, InteractionTypes.ESS, Seed.PatientID, Guid.NewGuid(), new DateTime(2025, 12, 1));
            dal.insertQuestionnaire(Seed.PatientID, ess, interactionId);
            dal.InsertEssScore(Seed.PatientID, interactionId, 5);

            Assert.Equal(40, Convert.ToInt32(StandIn.Sql("SELECT InteractionTypeID FROM Interaction WHERE InteractionID = @p0", interactionId)));
            // The answers 2 and 3 sum to 5, and the score is passed on its own as 5 and read back
            // as a double.
            Assert.Equal(5, Convert.ToInt32(StandIn.Sql("SELECT SUM(Answer) FROM QuestionnaireTest WHERE InteractionID = @p0", interactionId)));
            Assert.Equal(5.0, Convert.ToDouble(StandIn.Sql("SELECT Score FROM QuestionnaireSummary WHERE InteractionID = @p0", interactionId)));
        }

        [Fact]
        public void DeviceStatusTrialAndCapabilitiesAreStoredAndRead()
        {
            TherapyDeviceDataAccess dal = Dal();
            // This row maps DeviceID 5 to model DS500 for the capability and firmware lookups.
            StandIn.Sql("INSERT INTO DeviceModel (DeviceID, UnitModel) VALUES (5, 'DS500')");
            TherapyDownloads.Save(TherapyDownloads.Download());
            dal.InsertDeviceStatus(new DeviceStatusDataContainer { DeviceSerialNumber = "SN-1001", UnitModelNumber = "DS500", TotalAutoIQTrialDays = 30,
                IsInAutoTrialMode = true, AutoTrialCapable = true, GPAPCapable = true, CPAPCheckCapable = false });
            // The second call for the same serial sets only AutoTrialRxDaysUsed. The status read
            // keeps 30 days and DS500 from the first call and adds 4, so the second call updates
            // the row and does not replace it.
            dal.InsertDeviceStatus(new DeviceStatusDataContainer { DeviceSerialNumber = "SN-1001", AutoTrialRxDaysUsed = 4 });
            dal.InsertBiLevelTrialExpiration(Seed.PatientID, new DateTime(2026, 1, 31));
            DeviceStatusDataContainer trial;
            DateTime expiration;

            DeviceStatusDataContainer status = dal.GetDeviceStatusBySerialNumber("SN-1001");
            dal.GetAllDeviceTrialStatusData("SN-1001", Seed.PatientID, out trial, out expiration);
            IDictionary<string, bool> flags = dal.GetDeviceCapableFlagsForPatient("ZA", Seed.PatientID);

            Assert.Equal(30, status.TotalAutoIQTrialDays);
            Assert.Equal(4, status.AutoTrialRxDaysUsed);
            Assert.Null(status.AutoTrialRxDaysIssued);
            Assert.Equal("DS500", status.UnitModelNumber);
            // For the same device, the trial read gives 0 issued days where the status read gives
            // null.
            Assert.Equal(0, trial.AutoTrialRxDaysIssued);
            Assert.Equal(true, trial.IsInAutoTrialMode);
            Assert.Equal(new DateTime(2026, 1, 31), expiration);
            Assert.Equal(new DateTime(2026, 1, 31), dal.GetBiLevelTrialExpirationByPatient(Seed.PatientID));
            Assert.True(flags["AutoTrial"]);
            Assert.True(flags["EZStart"]);
            Assert.False(flags["AutoCheck"]);
            Assert.Equal("4.2", dal.GetPatientDeviceFirmware("ZA", Seed.PatientID));
            // A first argument with no matching data gives an empty string, not null.
            Assert.Equal(string.Empty, dal.GetPatientDeviceFirmware("AF", Seed.PatientID));
            Assert.Null(dal.GetDeviceStatusBySerialNumber("SN-2"));
        }

        [Fact]
        public void DeviceMessagesClearedTimeIsTheLatestClearing()
        {
            int cleared = DeviceTests.InsertDownload("ZA-500", "SN-5", "2025-12-03");
            DeviceTests.InsertDownload("ZA-500", "SN-5", "2025-12-04");
            // Changing the first download's interaction type to 28 drives the expected result. The
            // cleared time is that interaction's day, not the later download's day, and a serial
            // with no downloads gives null.
            StandIn.Sql("UPDATE Interaction SET InteractionTypeID = 28 WHERE InteractionID = @p0", cleared);

            Assert.Equal(new DateTime(2025, 12, 3), Dal().GetDeviceMessagesClearedBySerial("SN-5"));
            Assert.Null(Dal().GetDeviceMessagesClearedBySerial("SN-6"));
        }

        [Fact]
        public void PerformanceCheckIsStoredAndReadBack()
        {
            TherapyDeviceDataAccess dal = Dal();
            DevicePerformanceCheckInteractionData check = new DevicePerformanceCheckInteractionData { PatientID = Seed.PatientID, InteractionType = InteractionTypes.PerformanceCheck,
                DownloadSource = DalTransportTypes.Modem, CreatedByPersonID = Seed.NurseID };
            check.PerformanceCodes.Add(new PerformanceCheckCodeRaw(7, 1, new List<byte> { 1, 2, 3 }, "A1"));
            check.PerformanceCodes.Add(new PerformanceCheckCodeRaw(8, 2, new List<byte> { 4 }, "B2"));

            // Before any performance check is stored the sequence number is null, not zero.
            Assert.Null(dal.GetLatestDevicePerformanceCheckSequenceNumberByPatientID(Seed.PatientID));
            // The insert writes the new interaction id onto check, and the read on the next line
            // uses that id.
            Assert.True(dal.InsertDevicePerformanceCheckData(check));
            DevicePerformanceCheckInteractionData loaded = dal.GetDevicePerformanceCheckByInteractionID(check.InteractionID);

            Assert.Equal(DalTransportTypes.Modem, loaded.DownloadSource);
            Assert.Equal(1, loaded.InteractionCompanyID);
            Assert.Equal(Seed.NurseID, loaded.CreatedByPersonID);
            Assert.NotEqual(DateTime.MinValue, loaded.InteractionTime);
            Assert.Equal(new byte[] { 7, 8 }, loaded.PerformanceCodes.Select(c => c.CodeNumber).ToArray());
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.PerformanceCodes[0].RawCode.ToArray());
            Assert.Equal("B2", loaded.PerformanceCodes[1].ObfuscatedCode);
            // The latest sequence number is expected to be 2, which matches the second argument of
            // the last code added.
            Assert.Equal((byte)2, dal.GetLatestDevicePerformanceCheckSequenceNumberByPatientID(Seed.PatientID));
            // An interaction id with no performance check gives null and does not throw.
            Assert.Null(dal.GetDevicePerformanceCheckByInteractionID(check.InteractionID + 1));
        }

        [Fact]
        public void DeviceModelOfADownloadAndTheLatestInARange()
        {
            int interactionId = DeviceTests.InsertDownload("ZA-500", "SN-5", "2025-12-03");
            DeviceTests.InsertDownload("XX-1", "SN-6", "2025-12-04");

            DeviceData model = Dal().GetDeviceModel(interactionId);
            // The range holds both downloads, and the later one, model XX-1 with serial SN-6, is
            // the one expected.
            DeviceData last = Dal().GetLastDeviceModel(Seed.PatientID, new DateTime(2025, 12, 1), new DateTime(2025, 12, 31));

            Assert.Equal((DeviceType)5, model.Type);
            Assert.Equal("SN-5", model.SerialNumber);
            // A model that is not in the catalogue comes back as DeviceType.None, with the
            // description of DeviceType.Unknown, but it keeps its serial number.
            Assert.Equal(DeviceType.None, last.Type);
            Assert.Equal(Utilities.Utility.ConvertEnumToString(DeviceType.Unknown), last.Description);
            Assert.Equal("SN-6", last.SerialNumber);
        }
    }
}
