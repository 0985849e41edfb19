/*
 * Integration tests for WebServiceMgmtDataAccess and DeviceDefinitionDataAccess; each test seeds
 * only the rows it needs with direct SQL. Writes go through the data-access classes and are
 * checked either through their read methods or by querying the tables directly.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Encore.DataContainers.Prescription;
using Encore.Exception;
using RI.Encore.Web.Containers.ServiceAppMgmt;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class WebServiceAndDeviceTests : DatabaseTest
    {
        [Fact]
        public void WebServicesAreFoundByNameAndVersion()
        {
            // Two Sync versions plus one Report row, so the lookups must match on both name and
            // version.
            StandIn.Sql("INSERT INTO WebService (WebServiceTypeID, Description, Version, WebServiceURL) VALUES (1, 'Sync', '1.0', 'http://localhost/s1'), (1, 'Sync', '2.0', 'http://localhost/s2'), (2, 'Report', '1.0', 'http://localhost/r1')");
            WebServiceMgmtDataAccess services = new WebServiceMgmtDataAccess();

            // The identifier for Sync 2.0 must equal the ID carried in its location.
            int id = services.GetWebServiceIdentifier("Sync", "2.0");
            EncoreWebServiceInfo location = services.GetServiceLocation("Sync", "2.0");

            Assert.Equal(3, services.GetAllServices().Count);
            Assert.Equal(new[] { "1.0", "2.0" }, services.GetServiceVersions("Sync").Select(s => s.Version));
            Assert.Equal(id, location.ID);
            Assert.Equal("http://localhost/s2", location.Url);
            Assert.Equal((EncoreWebServiceCatalogTypes)1, location.Type);
            // A version that doesn't exist gives null rather than throwing.
            Assert.Null(services.GetServiceLocation("Sync", "3.0"));
        }

        [Fact]
        public void DeviceIsRegisteredWithItsDefinitionSupportModelAndMode()
        {
            DeviceDefinitionDataAccess devices = new DeviceDefinitionDataAccess();

            // D-100 is the key that the definition and the mode are looked up by below.
            int deviceId = devices.InsertDevice("admin", null, "Auto unit", 2, "D-100", "<definition/>", (DeviceCategory)1, true);
            devices.InsertDeviceSupport(deviceId, "Compliance");
            devices.InsertDeviceModel(deviceId, "M1", "admin");
            devices.InsertDeviceMode("D-100", "CPAP", "Fixed", "admin");

            Assert.True(deviceId > 0);
            Assert.Equal("<definition/>", devices.GetDeviceDefinition("D-100"));
            // The direct read compares the category against the string "1".
            Assert.Equal("1", StandIn.Sql("SELECT DeviceCategory FROM Device WHERE DeviceID = @p0", deviceId));
            // Expects one row in each of three tables: support and model by device ID, mode by
            // device code.
            Assert.Equal(3, Convert.ToInt32(StandIn.Sql("SELECT (SELECT COUNT(*) FROM DeviceSupport WHERE DeviceID = @p0) + (SELECT COUNT(*) FROM DeviceModel WHERE DeviceID = @p0) + (SELECT COUNT(*) FROM DeviceMode WHERE DeviceCode = 'D-100')", deviceId)));
        }

        [Fact]
        public void DuplicateDeviceCodeIsRefused()
        {
            DeviceDefinitionDataAccess devices = new DeviceDefinitionDataAccess();
            devices.InsertDevice("admin", 1, "A", null, "D-1", "", (DeviceCategory)0, false);

            // The second insert with code D-1 fails in the database. SQL Server raises 2601 for a
            // duplicate in a unique index and 2627 for a unique or primary key constraint.
            DataAccessException error = Assert.Throws<DataAccessException>(() => devices.InsertDevice("admin", 1, "B", null, "D-1", "", (DeviceCategory)0, false));

            Assert.Contains(Assert.IsType<SqlException>(error.InnerException).Number, new[] { 2601, 2627 });
        }

        [Fact]
        public void EncodingDefinitionIsLookedUpInLowerCase()
        {
            StandIn.Sql("INSERT INTO EncodingDefinition VALUES ('modem', 'v2', 'b', '<encoding/>')");

            // The upper-case arguments must still find the row stored in lower case.
            Assert.Equal("<encoding/>", new DeviceDefinitionDataAccess().GetEncodingDefinition("MODEM", "V2", "B"));
        }

        [Fact]
        public void ImportedDevicesAreStoredAndListedByCompany()
        {
            DeviceDefinitionDataAccess devices = new DeviceDefinitionDataAccess();
            // 70,000 bytes whose values cycle 0 to 255 through the byte cast; the whole array must
            // come back byte for byte.
            byte[] file = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();

            int first = devices.InsertImportedDevice("admin", 7, 1, "D-7", file);
            devices.InsertImportedDevice("admin", 8, 2, "D-8", new byte[] { 1 });

            ImportedDevice device = devices.GetImportedDevices("admin", 7).Single();
            Assert.Equal(first, device.ImportedDeviceID);
            Assert.Equal(new[] { 7, 1 }, new[] { device.CompanyID, device.DeviceID });
            Assert.Equal(file, device.DeviceFile);
            // A null company lists imported devices of every company, here both.
            Assert.Equal(2, devices.GetImportedDevices("admin", null).Count);
        }

        [Fact]
        public void SerialNumberValidationDefinitionIsStoredAndRead()
        {
            DeviceDefinitionDataAccess devices = new DeviceDefinitionDataAccess();

            int id = devices.InsertSerialNumberValidationDefinition("S9", "^[0-9]{11}$");

            Assert.True(id > 0);
            Assert.Equal("^[0-9]{11}$", devices.GetSerialNumberValidationDefinition("S9"));
            // An unknown model gives an empty string, not null.
            Assert.Equal("", devices.GetSerialNumberValidationDefinition("S10"));
        }

        [Fact]
        public void PrescriptionTranslationSchemaAndGroupsAreRead()
        {
            DeviceDefinitionDataAccess devices = new DeviceDefinitionDataAccess();
            StandIn.Sql("INSERT INTO PrescriptionXSD VALUES ('Rx', '<xs:schema/>')");
            // The feature names carry stray spaces; the supported groups come back trimmed,
            // Humidifier before Ramp.
            StandIn.Sql("INSERT INTO OptionalPrescriptionFeature VALUES ('Ramp  '), (' Humidifier')");

            // After two updates, GetTranslation returns the latest value.
            devices.UpdatePrescriptionTranslation("first", "admin");
            devices.UpdatePrescriptionTranslation("second", "admin");

            Assert.Equal("second", devices.GetTranslation());
            Assert.Equal("<xs:schema/>", devices.GetSchema("Rx"));
            Assert.Equal(new[] { "Humidifier", "Ramp" }, devices.GetCurrentSupportedGroups());
        }
    }
}
