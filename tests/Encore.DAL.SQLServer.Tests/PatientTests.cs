/*
 * Round-trips Patient objects through PatientDataAccess insert, update and detail reads, and
 * checks the events that writes publish through FrameworkEventPublisher. The constructor adds
 * offices 3 and 4 in company 1 and lab 5 in company 2, and puts persons 10 and 20 in office 3.
 * NewPatient builds a complete patient that points at these rows and the seeded nurse and doctor.
 * Event tests subscribe a handler that collects every published object and unsubscribe in finally,
 * so a failing write does not leave the handler collecting events in later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Publisher;
using Encore.DAL.Publisher.Events;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.Exception;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PatientTests : DatabaseTest
    {
        private readonly PatientDataAccess _access = new PatientDataAccess { Username = "nurse", CompanyID = 1 };

        public PatientTests()
        {
            Seed.People();
            StandIn.Sql("INSERT INTO ContactInformation (ContactInformationID, CompanyID) VALUES (5, 1)");
            // @p1 is reused as the LastUpdateTime of all three offices, which is why @p2 and @p3
            // are the second and third GUIDs.
            StandIn.Sql("INSERT INTO Office (OfficeID, CompanyID, ContactInformationID, OfficeTypeID, OfficeGUID, OfficeName, LastUpdateTime) " +
                "VALUES (3, 1, 5, 6, @p0, 'North', @p1), (4, 1, 5, 6, @p2, 'South', @p1), (5, 2, 5, 2, @p3, 'Lab One', @p1)",
                Guid.NewGuid(), DateTime.Now, Guid.NewGuid(), Guid.NewGuid());
            StandIn.Sql("UPDATE Person SET OfficeID = 3 WHERE PersonID IN (10, 20)");
        }

        /// <summary>
        /// The email is the lowercased first name at a fixed domain. The government ID is "G-" plus
        /// the last name, which PatientExists later searches by.
        /// </summary>
        private static Patient NewPatient(string first, string last)
        {
            Patient patient = new Patient(new Person(first, last));
            patient.AssociatedPerson.Address.City = "Pittsburgh";
            patient.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.EmailAddress, first.ToLower() + "@example.com"));
            patient.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Home, "555-0100"));
            patient.AssociatedPerson.ContactMethods.Add(new ContactMethodData(ContactMethodTypes.Alternate, "555-0199"));
            patient.DmeOffice.Id = 3;
            patient.PrimaryClinician.AssociatedPerson.Id = Seed.NurseID;
            patient.SleepDoc.AssociatedPerson.Id = Seed.DoctorID;
            patient.SleepLab.Id = 5;
            patient.BirthDate = new DateTime(1960, 5, 4);
            patient.Gender = GenderType.Female;
            patient.PatientGovIssuedId = "G-" + last;
            patient.StartOfDayHour = 6;
            return patient;
        }

        [Fact]
        public void InsertedPatientIsReadBackWithItsDetailAndAnnounced()
        {
            var events = new List<object>();
            Action<object> handler = events.Add;
            FrameworkEventPublisher.Subscribe(handler);
            Patient patient = NewPatient("Ann", "Lee");
            int id;
            try
            {
                // InsertPatient returns the new ID. The asserts below show it also writes
                // PatientID, a non-empty GUID and CompanyPatientId "P-" plus the ID back onto the
                // object passed in.
                id = _access.InsertPatient(patient);
            }
            finally
            {
                FrameworkEventPublisher.Unsubscribe(handler);
            }

            Patient read = _access.GetPatientDetail(id, "nurse");

            Assert.Equal(id, patient.PatientID);
            Assert.NotEqual(Guid.Empty, patient.GUID);
            Assert.Equal("P-" + id, patient.CompanyPatientId);
            Assert.Equal(patient.GUID, read.GUID);
            Assert.Equal("Lee", read.AssociatedPerson.LastName);
            Assert.Equal("Pittsburgh", read.AssociatedPerson.Address.City);
            // The email was added under EmailAddress and is read back under Email, so the test
            // depends on both types naming the same stored contact method.
            Assert.Equal("ann@example.com", read.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
            Assert.Equal("555-0199", read.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Alternate));
            Assert.Equal("North", read.DmeOffice.Name);
            Assert.Equal("Dan", read.SleepDoc.AssociatedPerson.FirstName);
            Assert.Equal("Lab One", read.SleepLab.Name);
            Assert.Equal("Nurse", read.PrimaryClinician.AssociatedPerson.LastName);
            Assert.Equal(new DateTime(1960, 5, 4), read.BirthDate);
            Assert.Equal(GenderType.Female, read.Gender);
            Assert.Equal(6, read.StartOfDayHour);
            Assert.Empty(read.UserDefinedFields);
            // One insert publishes exactly one email-changed and one office-changed event for the
            // new GUID; Single() fails on zero or on duplicates.
            Assert.Equal(patient.GUID, events.OfType<PatientEmailChangedEvent>().Single().PatientGuid);
            Assert.Equal(patient.GUID, events.OfType<PatientOfficeChangedEvent>().Single().PatientGuid);
        }

        [Fact]
        public void UpdatedPatientKeepsLoadedContactMethodsAndAnnouncesAnOfficeMoveAndEmailChange()
        {
            int id = _access.InsertPatient(NewPatient("Ann", "Lee"));
            // The update starts from the loaded patient, so contact methods that are not edited,
            // such as the alternate phone, must survive the write.
            Patient loaded = _access.GetPatientDetail(id, "nurse");
            loaded.AssociatedPerson.LastName = "Long";
            loaded.DmeOffice.Id = 4;
            loaded.AssociatedPerson.ContactMethods.Get(ContactMethodTypes.Email).Value = "ann.long@example.com";
            var events = new List<object>();
            Action<object> handler = events.Add;
            FrameworkEventPublisher.Subscribe(handler);
            try
            {
                // Moving from office 3 to office 4 and changing the email must each publish
                // exactly one event.
                _access.UpdatePatient(loaded);
            }
            finally
            {
                FrameworkEventPublisher.Unsubscribe(handler);
            }

            Patient read = _access.GetPatientDetail(id, "nurse");

            Assert.Equal("Long", read.AssociatedPerson.LastName);
            Assert.Equal("South", read.DmeOffice.Name);
            Assert.Equal("ann.long@example.com", read.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Email));
            Assert.Equal("555-0199", read.AssociatedPerson.ContactMethods.GetValue(ContactMethodTypes.Alternate));
            Assert.Equal(loaded.GUID, events.OfType<PatientOfficeChangedEvent>().Single().PatientGuid);
            Assert.Equal(loaded.GUID, events.OfType<PatientEmailChangedEvent>().Single().PatientGuid);
        }

        [Fact]
        public void UserDefinedFieldsAreStoredWithThePatientAndReadBack()
        {
            Guid key = Guid.NewGuid();
            StandIn.Sql("INSERT INTO FieldDefinition (CompanyID, FieldNameSpaceID, Label, ValueColumn, [Key]) VALUES (1, 1, 'Tier', 2, @p0)", key);
            Patient patient = NewPatient("Ann", "Lee");
            // The field is added under the lowercase GUID text and read back under the uppercase
            // key, so detail reads return the stored key in upper case.
            patient.UserDefinedFields.Add(key.ToString(), "gold");

            int id = _access.InsertPatient(patient);
            Patient read = _access.GetPatientDetail(id, "nurse");
            object stored = read.UserDefinedFields[key.ToString().ToUpper()];
            read.UserDefinedFields[key.ToString().ToUpper()] = "silver";
            // The update writes back the changed value, and the next read shows "silver" in place
            // of "gold".
            _access.UpdatePatient(read);

            Assert.Equal("gold", stored);
            Assert.Equal("silver", _access.GetPatientDetail(id, "nurse").UserDefinedFields[key.ToString().ToUpper()]);
        }

        [Fact]
        public void PhotoIsStoredAndReadBack()
        {
            _access.SetPatientPhoto(Seed.PatientID, new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])_access.GetPatientPhoto(Seed.PatientID));
            // HasPhoto on the detail becomes true once a photo is stored.
            Assert.True(_access.GetPatientDetail(Seed.PatientID, "nurse").HasPhoto);
        }

        [Fact]
        public void ActivationIsSetAndItsInteractionReadBack()
        {
            // Deactivation records an interaction. MAX(InteractionID) picks it, since it is the
            // newest for patient 20.
            _access.ActivatePatient(Seed.PatientID, false);
            int interactionId = Convert.ToInt32(StandIn.Sql("SELECT MAX(InteractionID) FROM Interaction WHERE PatientID = 20"));
            Guid interactionGuid = Guid.Parse(Convert.ToString(StandIn.Sql("SELECT CAST(InteractionGUID AS NVARCHAR(36)) FROM Interaction WHERE InteractionID = @p0", interactionId)));

            PatientInactiveData inactive = _access.GetPatientDeActivationInteraction(interactionId);
            int patientId, companyId;
            _access.GetInteractionOwnerInformation(interactionGuid, out patientId, out companyId);

            Assert.False(_access.GetPatientDetail(Seed.PatientID, "nurse").Active);
            Assert.Equal(Seed.PatientID, inactive.PatientID);
            // The interaction is recorded as created by the nurse and owned by company 1, which
            // matches the access object's user and company.
            Assert.Equal(Seed.NurseID, inactive.CreatedByPersonID);
            Assert.Equal(1, inactive.InteractionCompanyID);
            Assert.Equal(interactionId, _access.GetInteractionIdByGuid(interactionGuid));
            Assert.Equal(Seed.PatientID, patientId);
            Assert.Equal(1, companyId);
        }

        [Fact]
        public void PatientIsFoundByGuidIdUuidAndGovernmentId()
        {
            // A second patient is inserted so that the GUID, company and government-ID lookups
            // have one row that only they created.
            int id = _access.InsertPatient(NewPatient("Ann", "Lee"));
            Guid guid = _access.GetPatientGUIDByID(id);
            Patient found;

            Assert.Equal(Seed.PatientGuid, _access.GetPatientGUIDByID(Seed.PatientID));
            Assert.Equal(Seed.PatientID, _access.GetPatientIDByGuid(Seed.PatientGuid));
            Assert.True(_access.GetPatientByGUID(guid));
            Assert.True(_access.DoesPatientGuidExistByCompany(guid, 1));
            // The same GUID is reported as missing under company 2.
            Assert.False(_access.DoesPatientGuidExistByCompany(guid, 2));
            Assert.Equal(1, _access.GetPatientCompanyId(id));
            Assert.Equal(Seed.PatientID, _access.GetPatientIDByPatientUUID("P-20"));
            Assert.True(_access.PatientExists("G-Lee", "nurse", out found));
            Assert.Equal(id, found.PatientID);
            Assert.False(_access.PatientExists("G-None", "nurse", out found));
        }
    }
}
