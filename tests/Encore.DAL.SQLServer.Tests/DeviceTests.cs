/*
 * Tests DeviceDataAccess for company 1 over a small seeded catalogue. The tests cover equipment
 * items (masks, humidifiers, accessories and generic equipment), device and mode lookups, serial
 * lookups, the last device model for a patient and prescription settings. Mask prescriptions saved
 * through MaskPrescriptionDataAccess tie equipment to patients, and that link decides which
 * removed items still show. InsertDownload writes Interaction and Download rows directly, so the
 * model lookup can be tested without a full therapy download. It is internal, so other test
 * classes in the assembly can call it.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    /// <summary>
    /// A device catalogue: two CPAP devices of one category (one dual-prescription capable), their modes, models and
    /// support types, and the prescription setting definitions.
    /// </summary>
    public static class DeviceCatalogue
    {
        /// <summary>
        /// Seed.People is qualified with the Tests namespace because inside this method the bare
        /// name Seed would mean the method itself.
        /// </summary>
        public static void Seed()
        {
            Tests.Seed.People();
            // Company 1 gets country 44 so it matches the DeviceCountry row for device 5.
            StandIn.Sql("UPDATE Company SET CountryID = 44 WHERE CompanyID = 1");
            // The sort orders put Alpha Fixed (1) before Zeta Auto (2); only Zeta Auto supports
            // dual prescriptions.
            StandIn.Sql("INSERT INTO Device (DeviceID, Description, SortOrder, DeviceCode, DeviceCategory, DualPrescriptionSupported, DeviceMediaClassID) VALUES " +
                "(5, 'Zeta Auto', 2, 'ZA', 'CPAP', 1, 3), (6, 'Alpha Fixed', 1, 'AF', 'CPAP', 0, NULL)");
            StandIn.Sql("INSERT INTO DeviceMode (DeviceCode, Mode, Attribute) VALUES ('ZA', 'AutoCPAP', NULL), ('ZA', 'CPAP', NULL), ('AF', 'CPAP', NULL)");
            StandIn.Sql("INSERT INTO DeviceModel (DeviceID, UnitModel) VALUES (5, 'ZA-500'), (6, 'AF-100')");
            StandIn.Sql("INSERT INTO DeviceSupportType (DeviceSupportTypeID, Description) VALUES (1, 'USB'), (2, 'Cellular'), (4, 'SD')");
            // Support links name their types by description, and the by-code lookup is expected to
            // resolve them to IDs 2 and 4.
            StandIn.Sql("INSERT INTO DeviceSupport (DeviceID, DeviceSupportType) VALUES (5, 'Cellular'), (5, 'SD')");
            StandIn.Sql("INSERT INTO DeviceCountry (DeviceID, CountryID) VALUES (5, 44)");
            StandIn.Sql("INSERT INTO CircuitType (CircuitTypeID, Description) VALUES (1, 'Single')");
            StandIn.Sql("INSERT INTO PrescriptionSettingsDefinition (PrescriptionSettingsDefinitionID, SettingCode, DataType) VALUES " +
                "(1, 'Mode', 'STRING'), (2, 'ModeAttribute', 'STRING'), (3, 'Pressure', 'FLOAT'), (4, 'Ramp', 'INT'), (5, 'Humidifier', 'BOOL')");
            // Sets the thread principal to a role-less identity named nurse, the same user name
            // the tests pass to the data access objects.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("nurse"), null);
        }
    }

    public class DeviceTests : DatabaseTest
    {
        public DeviceTests()
        {
            DeviceCatalogue.Seed();
        }

        /// <summary>
        /// A new instance on every call, bound to user nurse and company 1.
        /// </summary>
        private static DeviceDataAccess Devices()
        {
            return new DeviceDataAccess { Username = "nurse", CompanyID = 1 };
        }

        [Fact]
        public void EquipmentItemsAreAddedReadUpdatedAndRemoved()
        {
            DeviceDataAccess devices = Devices();
            // The mask gets no EquipmentGuid while the accessory brings its own; the asserts show
            // AddMask fills in a new GUID and AddAccessory keeps the supplied one.
            Mask mask = new Mask { Description = "Nasal M", ExternalId = "X1", SortOrder = 1 };
            Humidifier humidifier = new Humidifier { Description = "Heated H" };
            Accessory accessory = new Accessory { Description = "Filter", EquipmentGuid = Guid.NewGuid() };
            Guid accessoryGuid = accessory.EquipmentGuid;

            int maskId = devices.AddMask(mask);
            int humidifierId = devices.AddHumidifier(humidifier);
            int accessoryId = devices.AddAccessory(accessory);
            devices.SetMask(new Mask { ID = maskId, Description = "Nasal M2", ExternalId = "X2" });
            // Removal does not delete the row: GetHumidifier still finds it by ID, but it drops
            // out of the patient's humidifier list.
            devices.RemoveHumidifier(humidifierId);

            Assert.NotEqual(Guid.Empty, mask.EquipmentGuid);
            Assert.Equal(accessoryGuid, accessory.EquipmentGuid);
            Assert.Equal("Nasal M2", devices.GetMask(maskId).Description);
            Assert.Equal("X2", devices.GetMask(maskId).ExternalId);
            Assert.Equal("Filter", devices.GetAccessory(accessoryId).Description);
            Assert.Equal(humidifierId, devices.GetHumidifier(humidifierId).ID);
            Assert.Empty(devices.GetHumidifiers(Seed.PatientID));
            // Lists by patient return the description as DataValue, so the updated text appears.
            Assert.Equal(new[] { "Nasal M2" }, devices.GetMasks(Seed.PatientID).Select(m => m.DataValue));
            Assert.Equal(new[] { "Filter" }, devices.GetOtherAccessories(Seed.PatientID).Select(a => a.DataValue));
        }

        [Fact]
        public void EquipmentListHoldsEveryTypeOrOneAndKeepsRemovedItemsAPatientUses()
        {
            DeviceDataAccess devices = Devices();
            int maskId = devices.AddMask(new Mask { Description = "Old mask" });
            devices.AddHumidifier(new Humidifier { Description = "Heated H" });
            devices.AddAccessory(new Accessory { Description = "Filter" });
            // The nested initializer sets ID on the Equipment object the new prescription already
            // holds, linking the mask to the patient before the mask is removed.
            new Prescription.MaskPrescriptionDataAccess { Username = "nurse" }.Save(new MaskPrescriptionData { PatientID = Seed.PatientID, Equipment = { ID = maskId } }, "nurse");
            devices.RemoveMask(maskId);

            // Without a type filter the list holds the humidifier and the accessory; the removed
            // mask is left out.
            Assert.Equal(2, devices.GetEquipmentList("nurse").Count);
            Assert.Equal(new[] { "Heated H" }, devices.GetEquipmentList("nurse", EquipmentType.Humidifier).Select(e => e.DataValue));
            Assert.Empty(devices.GetEquipmentList("nurse", EquipmentType.Mask));
            // The removed mask still shows for the patient whose prescription uses it, and for no
            // other patient.
            Assert.Equal(new[] { maskId }, devices.GetMasks(Seed.PatientID).Select(m => m.DataID));
            Assert.Empty(devices.GetMasks(Seed.OtherPatientID));
        }

        [Fact]
        public void GenericEquipmentIsAddedFoundByDescriptionAndGetsAnExternalId()
        {
            DeviceDataAccess devices = Devices();
            // The description is stored with surrounding spaces, and the lookup by "Tubing" is
            // expected to still find it.
            EquipmentData tubing = new EquipmentData(EquipmentType.Accessory) { Description = "  Tubing ", ExternalId = "T-1" };

            devices.AddEquipment(tubing);
            // Read before the update, so found keeps the ExternalId T-1.
            EquipmentData found = devices.GetEquipmentByDescription(EquipmentType.Accessory, "Tubing");
            tubing.ExternalId = "T-2";
            devices.UpdateEquipment(tubing, 3);

            Assert.Equal(tubing.ID, found.ID);
            Assert.Equal(tubing.EquipmentGuid, found.EquipmentGuid);
            Assert.Equal("T-1", found.ExternalId);
            Assert.Null(devices.GetEquipmentByDescription(EquipmentType.Mask, "Tubing"));
            // With 2 as the third argument, the same description is not found.
            Assert.Null(devices.GetEquipmentByDescription(EquipmentType.Accessory, "Tubing", 2));
            Assert.True(devices.ExternalIDExists("T-2", 3, "nurse"));
            // After the update under 3, only the new ExternalId T-2 is reported as existing.
            Assert.False(devices.ExternalIDExists("T-1", 3, "nurse"));
        }

        [Fact]
        public void SerialInUseGivesItsPatientAndEquipmentListsThePatientsUsingIt()
        {
            DeviceDataAccess devices = Devices();
            int maskId = devices.AddMask(new Mask { Description = "Nasal M" });
            var prescriptions = new Prescription.MaskPrescriptionDataAccess { Username = "nurse" };
            prescriptions.Save(new MaskPrescriptionData { PatientID = Seed.PatientID, Equipment = { ID = maskId, SerialNumber = "SN-1" } }, "nurse");
            prescriptions.Save(new MaskPrescriptionData { PatientID = Seed.OtherPatientID, Equipment = { ID = maskId } }, "nurse");

            // A serial in use returns the ID of the patient whose prescription holds it; with 2 as
            // the second argument it returns 0.
            Assert.Equal(Seed.PatientID, devices.DoesDeviceSerialExist("SN-1", 1));
            Assert.Equal(0, devices.DoesDeviceSerialExist("SN-1", 2));
            // Both patients using the mask are listed as 'Last, First', Adams before Brown.
            Assert.Equal(new[] { "Adams, Al", "Brown, Pat" }, devices.GetPatientsAssignedToEquipment(maskId).Select(p => p.DataValue));
        }

        [Fact]
        public void DeviceAndModeCatalogueIsRead()
        {
            DeviceDataAccess devices = Devices();

            // Unit modes are listed in this fixed order.
            Assert.Equal(new[] { "Unknown", "CPAP", "AutoCPAP", "BiLevel", "AutoBiLevel" }, devices.GetUnitModes().Select(m => m.DataValue));
            Assert.Equal(new[] { 1, 2 }, devices.GetTherapyModesByDevice((DeviceType)5).Select(m => m.DataID));
            // Devices come back by SortOrder, so 6 (order 1) precedes 5 (order 2).
            Assert.Equal(new[] { 6, 5 }, devices.GetDevices(1).Select(d => d.DataID));
            Assert.Equal(new[] { "Cellular", "SD" }, devices.GetDeviceSupportTypesByDeviceID(5).Select(t => t.DataValue));
            Assert.Equal(new[] { 2, 4 }, devices.GetDeviceSupportTypesByDeviceCode("ZA").Select(t => t.DataID));
            Assert.Equal("Zeta Auto", devices.GetDeviceDescriptionByUnitModel("ZA-500"));
            // An unknown model gives an empty string, not null.
            Assert.Equal(string.Empty, devices.GetDeviceDescriptionByUnitModel("nope"));
        }

        [Fact]
        public void SupportedDevicesAreFilteredByDualSupportAndSorted()
        {
            DeviceDataAccess devices = Devices();

            Assert.Equal(new[] { "AF", "ZA" }, devices.GetSupportedDevice("CPAP", "CPAP", false, false));
            // Asking for dual support leaves only ZA, the one device with
            // DualPrescriptionSupported = 1.
            Assert.Equal(new[] { "ZA" }, devices.GetSupportedDevice("CPAP", "CPAP", true, true));
            // No device is offered for BiLevel with CPAP, so the result is empty.
            Assert.Empty(devices.GetSupportedDevice("BiLevel", "CPAP", false, true));
        }

        [Fact]
        public void LastDeviceModelIsTheLatestDownloadInTheRange()
        {
            // Downloads on 1, 5 and 20 December; the first range covers the first two and the
            // second range covers only the third.
            int first = InsertDownload("AF-100", "S1", "2025-12-01");
            InsertDownload("ZA-500", "S2", "2025-12-05");
            InsertDownload("XX-1", "S3", "2025-12-20");

            DeviceData last = Devices().GetLastDeviceModel(Seed.PatientID, new DateTime(2025, 11, 1), new DateTime(2025, 12, 10));
            DeviceData unknown = Devices().GetLastDeviceModel(Seed.PatientID, new DateTime(2025, 12, 15), new DateTime(2025, 12, 31));

            Assert.True(first > 0);
            // The later of the two downloads in range wins: 5 December, model ZA-500, which maps
            // to device 5.
            Assert.Equal((DeviceType)5, last.Type);
            Assert.Equal("ZA-500", last.Model);
            Assert.Equal("S2", last.SerialNumber);
            // XX-1 matches no DeviceModel row, so the type is None while the serial still comes
            // from the download.
            Assert.Equal(DeviceType.None, unknown.Type);
            Assert.Equal("S3", unknown.SerialNumber);
        }

        [Fact]
        public void SettingsOfAPrescriptionAreReadByDefinition()
        {
            DeviceRxData rx = PrescriptionTests.NewRx();
            new Prescription.DeviceRxDataAccess().Save(rx, "nurse");

            var settings = Devices().GetDeviceSettingsByPrescriptionID(rx.ID);

            // Definition 4 is expected to hold 10 and definition 1 two values, AutoCPAP and CPAP,
            // so a prescription can carry more than one row per definition.
            Assert.Equal(10, Convert.ToInt32(settings.Single(s => s.DefinitionID == 4).Value));
            Assert.Equal(new object[] { "AutoCPAP", "CPAP" }, settings.Where(s => s.DefinitionID == 1).Select(s => s.Value));
            // Prescription ID 0 gives an empty list.
            Assert.Empty(Devices().GetDeviceSettingsByPrescriptionID(0));
        }

        /// <summary>
        /// Inserts an interaction for patient 20 in company 1 and reads its generated ID back
        /// through a fresh GUID. It then adds a Download whose sessions run from the given day to
        /// eight hours later, and returns the interaction ID.
        /// </summary>
        internal static int InsertDownload(string model, string serial, string day)
        {
            Guid guid = Guid.NewGuid();
            StandIn.Sql("INSERT INTO Interaction (InteractionGUID, CompanyID, PatientID, InteractionTypeID, InteractionTime) VALUES (@p0, 1, 20, 1, @p1)", guid, DateTime.Parse(day));
            int id = Convert.ToInt32(StandIn.Sql("SELECT InteractionID FROM Interaction WHERE InteractionGUID = @p0", guid));
            StandIn.Sql("INSERT INTO Download (InteractionID, CompanyID, UnitModel, UnitSerial, FirstSessionTime, LastSessionTime) VALUES (@p0, 1, @p1, @p2, @p3, @p4)",
                id, model, serial, DateTime.Parse(day), DateTime.Parse(day).AddHours(8));
            return id;
        }
    }
}
