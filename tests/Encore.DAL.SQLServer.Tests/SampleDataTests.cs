/*
 * Checks the rows SampleNLMDataAccess returns for the sample patient search: their order and each
 * column's parsed value and type.
 */
using System;
using System.Linq;
using Encore.DAL.SQLServer.SampleData;
using Encore.DataContainers;
using Xunit;

namespace Encore.DAL.SQLServer.Tests
{
    public class SampleDataTests
    {
        [Fact]
        public void SamplePatientSearchIsReadFromTheShippedFiles()
        {
            PatientSearchResults[] rows = new SampleNLMDataAccess().GetSampleDataPatientSearch().ToArray();

            Assert.Equal(new[] { "Baker", "Evans" }, rows.Select(r => r.PatientLastName));
            PatientSearchResults ann = rows[0];
            // The expected array fixes each column's value and type: PatientGUID is expected as a
            // string, while CompanyGUID is expected as a Guid.
            Assert.Equal(new object[] { 101, "6f1c2a8e-3b4d-4e5f-9a0b-1c2d3e4f5a6b", new Guid("0a1b2c3d-4e5f-4061-8293-a4b5c6d7e8f9"), 4.5m, 12m, true, true },
                new object[] { ann.PatientID, ann.PatientGUID, ann.CompanyGUID, ann.PressureMin, ann.PressureMax, ann.Active, ann.HasModem });
            Assert.Equal(new DateTime(1956, 4, 12), ann.BirthDate);
            Assert.Equal(new DateTime(2026, 1, 5), ann.SetupDate);
            Assert.Equal((byte)88, ann.UsagePercentage);
            // The first row has no EdiJobStatusID and the second has 3, so the column is read as
            // nullable.
            Assert.Null(ann.EdiJobStatusID);
            Assert.Equal(3, rows[1].EdiJobStatusID);
            Assert.False(rows[1].Active);
            // An unset usage date on the second row comes back as DateTime.MinValue, not null.
            Assert.Equal(DateTime.MinValue, rows[1].UsageAsOfDate);
        }
    }
}
