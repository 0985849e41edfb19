/*
 * Integration tests for the EDI import data access, run against a database through DatabaseTest.
 * Each test calls one import method, then reads the affected rows back with raw SQL through
 * StandIn.Sql to check what was stored. All tests share one importer built with a username and
 * company 5. The assertions show that username recorded as the creator when the call supplies no
 * other user.
 */
using System;
using Encore.DAL.SQLServer.EDIBulkImport;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class EDIImportTests : DatabaseTest
    {
        /// <summary>
        /// Company 5 must match the CompanyID in the equipment rows and the download-link check
        /// below. "importer" is the name the reminder resolution row is expected to record.
        /// </summary>
        private readonly EDIImportDataAccess import = new EDIImportDataAccess { Username = "importer", CompanyID = 5 };

        [Fact]
        public void ImportedNoteIsStoredWithNewIdAndGuid()
        {
            Note note = new Note { PatientId = 12, Text = "Called", Type = NoteType.Clinician, Author = new Person { Id = 30 }, DateCreated = new DateTime(2026, 4, 1, 9, 0, 0) };

            import.InsertNote(note);

            Assert.True(note.Id > 0);
            Assert.NotEqual(Guid.Empty, note.NoteGuid);
            Assert.Equal(note.NoteGuid, StandIn.Sql("SELECT NoteGUID FROM Notes WHERE NoteID = @p0", note.Id));
            // The note's Author id is written to fromUserID. toUserID stays NULL because the note
            // names no recipient.
            Assert.Equal(30, StandIn.Sql("SELECT fromUserID FROM Notes WHERE NoteID = @p0", note.Id));
            Assert.Equal(DBNull.Value, StandIn.Sql("SELECT toUserID FROM Notes WHERE NoteID = @p0", note.Id));
            Assert.Equal(new DateTime(2026, 4, 1, 9, 0, 0), StandIn.Sql("SELECT DateCreated FROM Notes WHERE NoteID = @p0", note.Id));
        }

        [Fact]
        public void ReminderResolutionAndDownloadPrescriptionLinkAreStoredUnderTheFallbackUser()
        {
            import.AddReminderInteraction(40, 41, null);
            import.AddDownloadPrescriptionLink(50, 51, 5, "clinician");

            // With a null third argument, the reminder resolution falls back to the access
            // object's Username. The download link instead records the user name passed to it.
            Assert.Equal("importer", StandIn.Sql("SELECT CreatedBy FROM InteractionReminderResolution WHERE InteractionID = 40 AND ReminderID = 41"));
            Assert.Equal("clinician", StandIn.Sql("SELECT CreatedBy FROM DownloadPrescription WHERE DownloadInteractionID = 50 AND PrescriptionInteractionID = 51 AND CompanyID = 5"));
        }

        [Fact]
        public void EquipmentIsFoundByDescription()
        {
            Guid maskGuid = Guid.NewGuid();
            // Both rows share the description but differ in EquipmentTypeID. Only the maskGuid row
            // is expected back for EquipmentType.Mask, so the type narrows the match.
            StandIn.Sql("INSERT INTO Equipment (EquipmentGUID, CompanyID, EquipmentTypeID, Description) VALUES (@p0, 5, 1, 'Nasal mask'), (@p1, 5, 2, 'Nasal mask')", maskGuid, Guid.NewGuid());

            EquipmentData mask = import.GetEDIEquipmentByDescription(5, EquipmentType.Mask, "nasal mask");

            Assert.Equal(maskGuid, mask.EquipmentGuid);
            Assert.Equal(EquipmentType.Mask, mask.EquipmentType);
            // The lookup text differs in case from the stored text and still matches, and the
            // returned Description echoes the caller's text.
            Assert.Equal("nasal mask", mask.Description);
            Assert.Equal(mask.ID, Convert.ToInt32(StandIn.Sql("SELECT EquipmentID FROM Equipment WHERE EquipmentGUID = @p0", maskGuid)));
            // Company 6 has no equipment, so the lookup yields null.
            Assert.Null(import.GetEDIEquipmentByDescription(6, EquipmentType.Mask, "Nasal mask"));
        }
    }
}
