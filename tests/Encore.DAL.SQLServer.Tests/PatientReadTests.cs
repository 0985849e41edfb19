/*
 * Checks PatientDataAccess reads for one patient: demographics, the clinician and sleep doctor,
 * device serial numbers taken from downloads, access levels and single scalar values. The
 * constructor gives doctor person 30 a city, work phone, registered flag and physician group
 * practice. It also adds two interactions for patient 20, each with a download. Interaction 2 is
 * the later one, but its download's last session time is the earlier of the two, which lets the
 * serial number tests tell a lookup by session time from a lookup by interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PatientReadTests : DatabaseTest
    {
        private readonly PatientDataAccess _access = new PatientDataAccess { Username = "nurse", CompanyID = 1 };

        public PatientReadTests()
        {
            Seed.People();
            // WorkPhone '555-0300' is what demographics report as the sleep doctor's phone.
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID, City, WorkPhone) VALUES (9, 2, 'Erie', '555-0300')");
            StandIn.Sql("UPDATE Person SET ContactInformationID = 9, Registered = 1 WHERE PersonID = 30");
            StandIn.Sql("INSERT INTO Physician (PhysicianID, CompanyID, GroupPractice) VALUES (30, 2, 'Sleep Group')");
            // The GUIDs are new on each run, so the GUID test reads interaction 2's GUID back from
            // the table rather than keeping it.
            StandIn.Sql("INSERT INTO Interaction (InteractionID, InteractionGUID, PatientID, InteractionTypeID, InteractionTime) VALUES (1, @p0, 20, 1, @p1), (2, @p2, 20, 1, @p3)",
                Guid.NewGuid(), new DateTime(2026, 1, 5), Guid.NewGuid(), new DateTime(2026, 1, 9));
            StandIn.Sql("INSERT INTO Download (InteractionID, UnitSerial, LastSessionTime) VALUES (1, 'SN-NEW', @p0), (2, 'SN-OLD', @p1)",
                new DateTime(2026, 1, 4), new DateTime(2025, 6, 1));
        }

        [Fact]
        public void DemographicsCarryThePatientAndTheSleepDoctor()
        {
            PatientDemographics demographics = _access.GetPatientDemographics(Seed.PatientID);

            Assert.Equal("Brown", demographics.LastName);
            Assert.Equal("555-0120", demographics.HomePhone);
            Assert.Equal("P-20", demographics.FacilityPatientID);
            // The serial comes from the download with the latest last session time, SN-NEW, not
            // from the latest interaction.
            Assert.Equal("SN-NEW", demographics.DeviceSerialNumber);
            Assert.Equal("Dan", demographics.SleepDoctorFirstName);
            Assert.Equal("Erie", demographics.SleepDoctorCity);
            Assert.Equal("555-0300", demographics.SleepDoctorPhone);
            Assert.Equal("Sleep Group", demographics.SleepDoctorGroupPractice);
            Assert.Equal("Nina", demographics.ClinicianFirstName);
        }

        [Fact]
        public void ClinicianAndSleepDoctorOfThePatientAreRead()
        {
            ClinicalUser clinician = _access.GetClinicianByPatientID(Seed.PatientID);
            Physician doctor = _access.GetSleepDoctorByPatientId(Seed.PatientID);

            Assert.Equal(Seed.NurseID, clinician.AssociatedPerson.Id);
            Assert.Equal("Nurse", clinician.AssociatedPerson.LastName);
            Assert.Equal(Seed.DoctorID, doctor.AssociatedPerson.Id);
            Assert.True(doctor.IsRegistered);
            Assert.Equal("Erie", doctor.AssociatedPerson.Address.City);
            // The other seeded patient has no clinician, and the lookup returns null rather than
            // throwing.
            Assert.Null(_access.GetClinicianByPatientID(Seed.OtherPatientID));
        }

        [Fact]
        public void DeviceSerialNumbersComeFromTheDownloads()
        {
            List<PatientInfo> patients;

            // The two lookups differ: one follows the latest session time (SN-NEW) and the other
            // the latest therapy download interaction (SN-OLD).
            Assert.Equal("SN-NEW", _access.GetLastDeviceSNByPatient(Seed.PatientID));
            Assert.Equal("SN-OLD", _access.GetLastTherapyDownloadDeviceSerialNumber(Seed.PatientID));
            // The method returns true whether or not the user may see the match. For "doc" the out
            // list is empty, so callers must check the list as well as the return value.
            Assert.True(_access.GetPatientByDeviceSerialNumber("SN-OLD", "nurse", out patients));
            Assert.Equal(Seed.PatientGuid, patients.Single().PatientGuid);
            Assert.True(patients.Single().IsActive);
            Assert.True(_access.GetPatientByDeviceSerialNumber("SN-OLD", "doc", out patients));
            Assert.Empty(patients);
        }

        [Fact]
        public void SingleValuesOfThePatientAreRead()
        {
            // Patient 20 gets start hour 7 and is placed in office 3, whose time zone has modifier
            // -5; these are the values the ref arguments receive.
            StandIn.Sql("UPDATE Patient SET StartOfDayHour = 7 WHERE PatientID = 20");
            StandIn.Sql("INSERT INTO TimeZone (TimeZoneID, Description, Modifier) VALUES (4, 'Eastern', -5)");
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, TimeZoneID, OfficeGUID, OfficeName, LastUpdateTime) VALUES (3, 1, 1, 6, 4, @p0, 'North', @p1)", Guid.NewGuid(), DateTime.Now);
            StandIn.Sql("UPDATE Person SET OfficeID = 3 WHERE PersonID = 20");
            // Access level 1 for UserID 10 on patient 21 comes back as Business. The nurse gets
            // Clinical on the seeded patient and "doc" gets None.
            StandIn.Sql("INSERT INTO PatientAccessLevel (UserID, PatientID, AccessLevelID) VALUES (10, 21, 1)");
            StandIn.Sql("INSERT INTO EDIJobSet (EDIJobSetID, CompanyID, CreatedDate, LastUpdate) VALUES (1, 1, @p0, @p0)", DateTime.Now);
            // The EDI job is keyed by the patient GUID as a string, and its status 7 is what
            // GetPatientEDIStatus returns.
            StandIn.Sql("INSERT INTO EDIEntityJob (EDIJobSetID, CompanyID, EDIEntityTypeID, EntityIdentifier, EDIEntityJobStatusID, LastUpdate) VALUES (1, 1, 1, @p0, 7, @p1)",
                (object)Seed.PatientGuid.ToString(), DateTime.Now);
            int startOfDay = 0;
            double offset = 0;
            string clinician = null;

            // The three ref arguments are filled in: start-of-day hour, the office time zone
            // modifier as a double, and the clinician's username.
            _access.GetPatientDetailsForNotifications(Seed.PatientID, ref startOfDay, ref offset, ref clinician);

            Assert.Equal(7, _access.GetPatientStartOfDayHour(Seed.PatientID));
            Assert.Equal(7, startOfDay);
            Assert.Equal(-5, offset);
            Assert.Equal("nurse", clinician);
            Assert.Equal(AccessLevelTypes.Clinical, _access.GetUserAccessLevelByPatientID("nurse", Seed.PatientID));
            Assert.Equal(AccessLevelTypes.Business, _access.GetUserAccessLevelByPatientID("nurse", Seed.OtherPatientID));
            Assert.Equal(AccessLevelTypes.None, _access.GetUserAccessLevelByPatientID("doc", Seed.PatientID));
            Assert.Equal(AccessLevelTypes.Business, _access.GetPatientDetailWAccessLvl(Seed.OtherPatientID, "nurse").AccessLevel);
            Assert.Equal(7, _access.GetPatientEDIStatus(Seed.PatientGuid));
        }

        [Fact]
        public void InteractionIdIsFoundByGuidThroughTheTransactionOverload()
        {
            // The GUID is cast to text in SQL so it can be parsed back into a Guid.
            Guid guid = Guid.Parse(Convert.ToString(StandIn.Sql("SELECT CAST(InteractionGUID AS NVARCHAR(36)) FROM Interaction WHERE InteractionID = 2")));

            // The second argument goes to the transaction overload. Passing null still finds
            // interaction 2.
            Assert.Equal(2, _access.GetInteractionIdByGuid(guid, null));
        }
    }
}
