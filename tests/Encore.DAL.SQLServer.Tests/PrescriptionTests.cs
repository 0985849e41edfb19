using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.SQLServer.Prescription;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.EDI.DataContainers.Types.Interaction;
using Encore.Exception;
using Encore.MediaController.Common;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class PrescriptionTests : DatabaseTest
    {
        public PrescriptionTests()
        {
            DeviceCatalogue.Seed();
        }

        /// <summary>
        /// An Auto CPAP prescription of device ZA for the patient, with a CPAP fallback as rank 2.
        /// </summary>
        internal static DeviceRxData NewRx()
        {
            DeviceRxData rx = new DeviceRxData { PatientID = Seed.PatientID, Device = "ZA", CircuitType = "Single", CheckSum = 77, ModelNumber = "ZA-500",
                InteractionTime = new DateTime(2025, 12, 2), PrescriptionType = PrescriptionTypes.Device, IsValid = true, RxState = (PrescriptionState)2 };
            rx.Equipment.SerialNumber = "ZS-1";
            rx.DeviceRxSettings.Add(Settings("AutoCPAP", string.Empty, Setting("Pressure", 9.5m), Setting("Ramp", 10), Setting("Humidifier", true)));
            rx.DeviceRxSettings.Add(Settings("CPAP", string.Empty, Setting("Pressure", 7m)));
            return rx;
        }

        private static DeviceRxSetting Setting(string code, object value)
        {
            return new DeviceRxSetting { ID = code, CurrentValue = value, ValueType = value.GetType() };
        }

        private static Dictionary<string, DeviceRxSetting> Settings(string mode, string attribute, params DeviceRxSetting[] settings)
        {
            var rank = new Dictionary<string, DeviceRxSetting> { { "Mode", Setting("Mode", mode) }, { "ModeAttribute", Setting("ModeAttribute", attribute) } };
            foreach (DeviceRxSetting s in settings)
            {
                rank.Add(s.ID, s);
            }

            return rank;
        }

        [Fact]
        public void DevicePrescriptionIsSavedWithItsHistoryAndLoadedWithItsSettings()
        {
            DeviceRxDataAccess rxData = new DeviceRxDataAccess();
            DeviceRxData rx = NewRx();

            rxData.Save(rx, "nurse", new List<PrescriptionHistoryDT> { new PrescriptionHistoryDT { PrescriptionType = PrescriptionTypes.Device, ActionDate = new DateTime(2025, 12, 3) } });
            DeviceRxData loaded = rxData.LoadByInteractionID(rx.InteractionID);

            Assert.Equal(rx.ID, loaded.ID);
            Assert.False(loaded.IsNew);
            Assert.Equal("ZA", loaded.Device);
            Assert.Equal("Single", loaded.CircuitType);
            Assert.Equal((PrescriptionState)2, loaded.RxState);
            Assert.Equal("ZS-1", loaded.Equipment.SerialNumber);
            Assert.Equal(77, loaded.CheckSum);
            Assert.Equal(2, loaded.DeviceRxSettings.Count);
            Assert.Equal("AutoCPAP", loaded.DeviceRxSettings[0]["Mode"].CurrentValue);
            Assert.Equal(9.5m, loaded.DeviceRxSettings[0]["Pressure"].CurrentValue);
            Assert.Equal(10, loaded.DeviceRxSettings[0]["Ramp"].CurrentValue);
            Assert.Equal(7m, loaded.DeviceRxSettings[1]["Pressure"].CurrentValue);
            Assert.Equal(rx.ID, rxData.LoadByPrescriptionID(rx.ID).ID);
            Assert.Equal(rx.ID, rxData.LoadByInteractionGuid(rx.InteractionGUID).ID);
            Assert.Equal(rx.ID, rxData.LoadByPatientID(Seed.PatientID).ID);
            Assert.Equal(1, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM PrescriptionHistory WHERE PrescriptionID = @p0 AND ActionDate LIKE '2025-12-03%'", rx.ID)));
        }

        [Fact]
        public void BoolSettingIsStoredWithoutItsValue()
        {
            DeviceRxDataAccess rxData = new DeviceRxDataAccess();
            DeviceRxData rx = NewRx();
            rxData.Save(rx, "nurse");

            DeviceRxSetting humidifier = rxData.LoadByPrescriptionID(rx.ID).DeviceRxSettings[0]["Humidifier"];

            Assert.Equal(typeof(bool), humidifier.ValueType);
            Assert.Equal(false, humidifier.CurrentValue);
        }

        [Fact]
        public void FailedDevicePrescriptionSaveLeavesNothingBehind()
        {
            DeviceRxData rx = NewRx();
            rx.Device = "NOPE";

            Assert.Throws<DataAccessException>(() => new DeviceRxDataAccess().Save(rx, "nurse"));
            Assert.Equal(0, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM Interaction")));
            Assert.Equal(0, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM PrescriptionSettings")));
        }

        [Fact]
        public void DevicePrescriptionLookupsFindDevicesModesAndThePatientsLatest()
        {
            DeviceRxDataAccess rxData = new DeviceRxDataAccess();
            DeviceRxData rx = NewRx();
            rxData.Save(rx, "nurse");
            string serial, mode, attribute;

            rxData.GetPreviousPrescriptionInfo(Seed.PatientID, 1, out serial, out mode, out attribute);
            DeviceRxData byDate = rxData.LoadDevicePrescriptionSettingsByDate(new DateTime(2025, 12, 31), Seed.PatientID);
            rxData.UpdatedModemInfo(1, "ENC-9", 88, rx.InteractionID);
            rxData.InsertPrescriptionHistory(rx.ID, PrescriptionTypes.Device, "nurse");

            Assert.Equal(new[] { "ZS-1", "AutoCPAP", "" }, new[] { serial, mode, attribute });
            Assert.Equal(2, byDate.DeviceRxSettings.Count);
            Assert.Empty(rxData.LoadDevicePrescriptionSettingsByDate(new DateTime(2025, 12, 1), Seed.PatientID).DeviceRxSettings);
            Assert.Equal(88, rxData.LoadByPrescriptionID(rx.ID).CheckSum);
            Assert.True(rxData.DoesDeviceExist("ZA"));
            Assert.False(rxData.DoesDeviceExist("NOPE"));
            Assert.Equal(6, rxData.GetDeviceDBID("AF"));
            Assert.Equal(2, rxData.GetTherapyModeDBID("AutoCPAP", null));
            Assert.Equal(rx.ID, rxData.GetLatestPrescriptionID(Seed.PatientID, 1));
            Assert.Equal(Seed.PatientID, rxData.GetLastAssignedPatientByDeviceSerial("ZS-1"));
            Assert.Equal(-1, rxData.GetLastAssignedPatientByDeviceSerial(""));
            Assert.Equal(2, Convert.ToInt32(StandIn.Sql("SELECT COUNT(*) FROM PrescriptionHistory WHERE PrescriptionID = @p0", rx.ID)));
        }

        [Fact]
        public void PrescriptionSummaryValuesAreKeptForThePatient()
        {
            DeviceRxDataAccess rxData = new DeviceRxDataAccess { Username = "nurse" };

            rxData.UpdatePrescriptionSummaryValues(Seed.PatientID, 6.5m, 12m, true, 2, 9, 1);
            rxData.UpdatePrescriptionSummaryValues(Seed.PatientID, 7m, 12m, false, 1, 10, null);

            Assert.Equal("7.0|12.0|0|1|10|", StandIn.Sql("SELECT PressureMin || '|' || PressureMax || '|' || Auto || '|' || LastUnitModeID || '|' || LastDevicePrescriptionID || '|' || IFNULL(LastSecondaryUnitModeID, '') FROM PatientSummarizedData WHERE PatientID = 20"));
        }

        [Fact]
        public void MaskPrescriptionIsSavedWithItsReminderAndLoaded()
        {
            int maskId = new DeviceDataAccess { Username = "nurse", CompanyID = 1 }.AddMask(new Mask { Description = "Nasal M" });
            MaskPrescriptionDataAccess masks = new MaskPrescriptionDataAccess { Username = "nurse" };
            MaskPrescriptionData mask = new MaskPrescriptionData { PatientID = Seed.PatientID, Comments = "size M", PrescribedByPersonID = Seed.DoctorID,
                InteractionTime = new DateTime(2025, 12, 1), Equipment = { ID = maskId, SerialNumber = "  " } };
            mask.Reminder.Increment = 2;
            mask.Reminder.DurationType = DurationTypes.Weeks;
            mask.Reminder.ReminderText = "Replace mask";

            masks.Save(mask, "nurse");
            MaskPrescriptionData loaded = masks.LoadByInteractionID(mask.InteractionID);

            Assert.Equal(mask.ID, loaded.ID);
            Assert.Equal("Nasal M", loaded.Equipment.Description);
            Assert.Equal(string.Empty, loaded.Equipment.SerialNumber);
            Assert.Equal(Seed.DoctorID, loaded.PrescribedByPersonID);
            Assert.Equal(new DateTime(2025, 12, 15), loaded.Reminder.DueDate);
            Assert.Equal(DurationTypes.Weeks, loaded.Reminder.DurationType);
            Assert.Equal(Seed.PatientID, loaded.Reminder.Patient.PatientID);
            Assert.Equal(mask.ID, masks.LoadByPatientID(Seed.PatientID).ID);
            Assert.Equal(mask.InteractionID, masks.LoadByPrescriptionID(mask.ID).InteractionID);
        }

        [Fact]
        public void HumidifierPrescriptionIsSavedAndLoaded()
        {
            int humidifierId = new DeviceDataAccess { Username = "nurse", CompanyID = 1 }.AddHumidifier(new Humidifier { Description = "Heated H" });
            HumidifierPrescriptionDataAccess humidifiers = new HumidifierPrescriptionDataAccess { Username = "nurse" };
            HumidifierPrescriptionData humidifier = new HumidifierPrescriptionData { PatientID = Seed.PatientID, Equipment = { ID = humidifierId, SerialNumber = "H-1" } };

            humidifiers.Save(humidifier, "nurse");

            Assert.Equal("H-1", humidifiers.LoadByInteractionID(humidifier.InteractionID).Equipment.SerialNumber);
            Assert.Equal(humidifier.ID, humidifiers.LoadByPatientID(Seed.PatientID).ID);
            Assert.Equal("Heated H", humidifiers.LoadByPrescriptionID(humidifier.ID).Equipment.Description);
            Assert.Equal(0, new MaskPrescriptionDataAccess { Username = "nurse" }.LoadByPrescriptionID(humidifier.ID).ID);
        }

        [Fact]
        public void AccessoryPrescriptionsAreSavedAndListedByPatient()
        {
            int filterId = new DeviceDataAccess { Username = "nurse", CompanyID = 1 }.AddAccessory(new Accessory { Description = "Filter" });
            AccessoryPrescriptionDataAccess accessories = new AccessoryPrescriptionDataAccess { Username = "nurse" };
            AccessoryPrescriptionData first = new AccessoryPrescriptionData { PatientID = Seed.PatientID, InteractionTime = new DateTime(2025, 12, 1), Equipment = { ID = filterId } };
            AccessoryPrescriptionData second = new AccessoryPrescriptionData { PatientID = Seed.PatientID, InteractionTime = new DateTime(2025, 12, 9), Equipment = { ID = filterId } };

            accessories.Save(first, "nurse");
            accessories.Save(second, "nurse");

            Assert.Equal(new[] { second.ID, first.ID }, accessories.LoadByPatientID(Seed.PatientID).Select(a => a.ID));
            Assert.Equal(first.ID, accessories.LoadByInteractionID(first.InteractionID).ID);
            Assert.Equal("Filter", accessories.LoadByPrescriptionID(second.ID).Equipment.Description);
        }

        [Fact]
        public void EquipmentIsSavedForTheCompanyAndLoadedByDescription()
        {
            EquipmentDataAccess equipment = new EquipmentDataAccess { CompanyID = 1 };
            EquipmentData tubing = new EquipmentData(EquipmentType.Accessory) { Description = "Tubing", ExternalId = "T-9" };

            equipment.Save(tubing, "nurse");
            EquipmentData loaded = equipment.LoadByDescription("nurse", EquipmentType.Accessory, "Tubing");

            Assert.Equal(tubing.ID, loaded.ID);
            Assert.NotEqual(Guid.Empty, tubing.EquipmentGuid);
            Assert.Equal("T-9", new DeviceDataAccess().GetAccessory(tubing.ID).ExternalId);
            Assert.Null(equipment.LoadByDescription("doc", EquipmentType.Accessory, "Tubing"));
        }

        [Fact]
        public void GenericPrescriptionsListEveryKindForThePatient()
        {
            DeviceRxData rx = NewRx();
            new DeviceRxDataAccess().Save(rx, "nurse");
            int maskId = new DeviceDataAccess { Username = "nurse", CompanyID = 1 }.AddMask(new Mask { Description = "Nasal M" });
            new MaskPrescriptionDataAccess().Save(new MaskPrescriptionData { PatientID = Seed.PatientID, InteractionTime = new DateTime(2025, 12, 5), Equipment = { ID = maskId } }, "nurse");
            PrescriptionDataAccess prescriptions = new PrescriptionDataAccess { Username = "nurse" };

            IList<GenericPrescription> all = prescriptions.GetGenericPrescriptions(Seed.PatientID, 0);
            IList<GenericPrescription> one = prescriptions.GetGenericPrescriptions(Seed.PatientID, rx.InteractionID);

            Assert.Equal(new[] { InteractionTypes.MaskPrescription, InteractionTypes.Prescription }, all.Select(p => p.InteractionType).ToArray());
            Assert.Equal(new[] { "Nasal M", "Zeta Auto" }, all.Select(p => p.Equipment.Description));
            Assert.Equal("ZS-1", one.Single().Equipment.SerialNumber);
        }

        [Fact]
        public void ModemNextCallIsReadAndConfigRequestIsQueued()
        {
            StandIn.Sql("INSERT INTO Modem (ModemSerialNumber, PatientID, NextCall) VALUES ('M-1', 20, @p0)", new DateTime(2025, 12, 24, 3, 0, 0));
            PrescriptionDataAccess prescriptions = new PrescriptionDataAccess { Username = "nurse" };

            bool queued = prescriptions.QueueModemSendConfigRequest("ZS-1", 5, 2, Seed.PatientID);

            Assert.Equal(new DateTime(2025, 12, 24, 3, 0, 0), prescriptions.GetRxDeliveryDate(Seed.PatientID));
            Assert.Equal(DateTime.MinValue, prescriptions.GetRxDeliveryDate(Seed.OtherPatientID));
            Assert.False(queued);
            Assert.Equal("ZS-1", StandIn.Sql("SELECT DeviceSerialNumber FROM ModemQueue WHERE ReferenceID = 5 AND ModemQueueTypeID = 2 AND PatientID = 20"));
        }

        [Fact]
        public void DeviceSupportAnswersMediaModesCodesAndAvailability()
        {
            StandIn.Sql("INSERT INTO CompanyDevice (CompanyID, DeviceID, Enabled) VALUES (1, 6, 0)");
            DeviceSupportDataAccess support = new DeviceSupportDataAccess { CompanyID = 1 };
            string mode, attribute;
            int deviceId;
            bool deleted, enabled;

            support.GetModeAndModeAttributeFromDBID(2, out mode, out attribute);
            support.GetDeviceEnabledInformation("AF", out deviceId, out deleted, out enabled);

            Assert.Equal(new[] { MCTransportTypes.Cellular, MCTransportTypes.CFCard }, support.GetValidMediaForDevice("ZA"));
            Assert.Equal(new[] { "AutoCPAP", "CPAP" }, support.GetTherapyModes("CPAP"));
            Assert.Equal(new[] { "AF", "ZA" }, support.GetSupportedDevice("CPAP", "CPAP", false, true));
            Assert.Equal("ZA", support.GetDeviceFromDBID(5));
            Assert.Equal(new[] { "AutoCPAP", "" }, new[] { mode, attribute });
            Assert.Equal("AF", support.GetDeviceCodeFromUnitModelNumber("AF-100"));
            Assert.Equal((DeviceMediaClass)3, support.GetDeviceMediaClassByDeviceID(5));
            Assert.Equal(DeviceMediaClass.NotAssigned, support.GetDeviceMediaClassByDeviceID(6));
            Assert.Equal(5, support.GetDeviceDBIDFromDeviceCode("ZA"));
            Assert.True(support.GetDeviceSupportedInCompanyCountry("ZA", 1));
            Assert.False(support.GetDeviceSupportedInCompanyCountry("AF", 1));
            Assert.Equal(new object[] { 6, false, false }, new object[] { deviceId, deleted, enabled });
        }
    }
}
