/*
 * Turns XML sample data stored in the assembly's resources into a list of patient search results,
 * without touching a database. GetSampleDataPatientSearch loads an XSD resource and an XML
 * resource into a DataTable, walks its rows through a data reader, and hands each row to Populate.
 * Populate maps columns by name onto a new PatientSearchResults object. Columns the mapping does
 * not name are ignored, and properties whose columns are missing keep their default values.
 * Nothing is cached, so every call parses both resources again.
 */
using System;
using Encore.DAL.Interface;
using Encore.SqlServer.Contract;
using System.Collections.Generic;
using System.Data;
using Encore.Utilities;
using System.Xml;
using System.IO;
using Encore.DataContainers;
using System.Diagnostics.CodeAnalysis;


namespace Encore.DAL.SQLServer.SampleData
{
    /// <summary>
    /// Serves patient search results from embedded sample data rather than a query, through the
    /// same interface a database-backed implementation would implement.
    /// </summary>
    public class SampleNLMDataAccess : DALBase, ISampleNLMDataDataAccess
    {
        public SampleNLMDataAccess()
            : base() { }

        /// <summary>
        /// Returns one result per row in the sample XML, in document order; an XML resource with no
        /// rows yields an empty list rather than null.
        /// </summary>
        public IList<PatientSearchResults> GetSampleDataPatientSearch()
        {
            IList<PatientSearchResults> patientSearchResultList = new List<PatientSearchResults>();

            // The schema and data readers wrap in-memory strings, so these using blocks release
            // only reader state, not files or connections.
            using (XmlReader xsd = XmlReader.Create(new StringReader(Encore.DAL.SQLServer.Properties.Resources.SamplePatientSearchSchema)))
            using (XmlReader xml = XmlReader.Create(new StringReader(Encore.DAL.SQLServer.Properties.Resources.SamplePatientSearch)))

            using (DataTable dt = new DataTable("PatientResults"))
            {
                // The schema must be read before the data: a DataTable cannot infer columns from
                // plain XML, so calling ReadXml on a table without columns fails, and the schema
                // also fixes each column's type before the values are parsed.
                dt.ReadXmlSchema(xsd);
                dt.ReadXml(xml);
                // CreateDataReader exposes the table's rows in order as a forward-only reader, so
                // Populate can treat sample rows the same way it would treat a query result.
                using (IDataReader dataReader = dt.CreateDataReader())
                {
                    while (dataReader.Read())
                    {
                        // Each Read advances to the next row before Populate sees it, so Populate
                        // reads only the current row's values.
                        patientSearchResultList.Add(Populate(dataReader));
                    }
                }
            }
            return patientSearchResultList;
        }

        /// <summary>
        /// Builds one entity from the reader's current row, going by the columns the reader
        /// actually has rather than a fixed list. An extra column in the sample XML is harmless,
        /// and a missing one simply leaves that property at its default.
        /// </summary>
        private PatientSearchResults Populate(IDataReader data)
        {
            PatientSearchResults entity = new PatientSearchResults();

            // Loops over the column names instead of reading every expected column directly, so
            // the data never has to be checked for an absent column.
            for (int i = 0; i < data.FieldCount; i++)
            {
                string fieldName = data.GetName(i);
                // Declared inside the loop, so a date parsed for one column can never carry over
                // into another column's case.
                DateTime? tryDate = null;
                switch (fieldName)
                {
                    case "Active":
                        entity.Active = Utility.GetSafeBoolean(data["Active"]);
                        break;
                    case "Address1":
                        entity.Address1 = Utility.GetSafeString(data["Address1"]);
                        break;
                    case "Address2":
                        entity.Address2 = Utility.GetSafeString(data["Address2"]);
                        break;
                    case "AlternatePhone":
                        entity.AlternatePhone = Utility.GetSafeString(data["AlternatePhone"]);
                        break;
                    case "BestTimeToContact":
                        entity.BestTimeToContact = Utility.GetSafeString(data["BestTimeToContact"]);
                        break;
                    case "BirthDate":
                        // Only a value that parses as a date is stored, with its time part
                        // dropped; for example, 1960-03-14T08:30 becomes 1960-03-14. An unparsable
                        // or empty value leaves BirthDate unchanged.
                        tryDate = Utility.TryGetDateTime(data["BirthDate"]);
                        if (tryDate != null)
                            entity.BirthDate = ((DateTime)tryDate).Date;
                        break;
                    case "City":
                        entity.City = Utility.GetSafeString(data["City"]);
                        break;
                    case "ClinicianFirstName":
                        entity.ClinicianFirstName = Utility.GetSafeString(data["ClinicianFirstName"]);
                        break;
                    case "ClinicianLastName":
                        entity.ClinicianLastName = Utility.GetSafeString(data["ClinicianLastName"]);
                        break;
                    case "ClinicianMiddleName":
                        entity.ClinicianMiddleName = Utility.GetSafeString(data["ClinicianMiddleName"]);
                        break;
                    case "CompanyName":
                        entity.CompanyName = Utility.GetSafeString(data["CompanyName"]);
                        break;
                    case "Country":
                        entity.Country = Utility.GetSafeString(data["Country"]);
                        break;
                    case "Device":
                        entity.Device = Utility.GetSafeString(data["Device"]);
                        break;
                    case "DeviceMode":
                        entity.DeviceMode = Utility.GetSafeString(data["DeviceMode"]);
                        break;
                    case "EMail":
                        entity.EMail = Utility.GetSafeString(data["EMail"]);
                        break;
                    case "FacilityPatientID":
                        entity.FacilityPatientID = Utility.GetSafeString(data["FacilityPatientID"]);
                        break;
                    case "Gender":
                        entity.Gender = Utility.GetSafeString(data["Gender"]);
                        break;
                    case "HasModem":
                        entity.HasModem = Utility.GetSafeBoolean(data["HasModem"]);
                        break;
                    case "HomePhone":
                        entity.HomePhone = Utility.GetSafeString(data["HomePhone"]);
                        break;
                    case "InsurancePlan":
                        entity.InsurancePlan = Utility.GetSafeString(data["InsurancePlan"]);
                        break;
                    case "InsuranceProvider":
                        entity.InsuranceProvider = Utility.GetSafeString(data["InsuranceProvider"]);
                        break;
                    case "Mask":
                        entity.Mask = Utility.GetSafeString(data["Mask"]);
                        break;
                    case "Office":
                        entity.Office = Utility.GetSafeString(data["Office"]);
                        break;
                    case "PatientFirstName":
                        entity.PatientFirstName = Utility.GetSafeString(data["PatientFirstName"]);
                        break;
                    case "PatientLastName":
                        entity.PatientLastName = Utility.GetSafeString(data["PatientLastName"]);
                        break;
                    case "PatientMiddleName":
                        entity.PatientMiddleName = Utility.GetSafeString(data["PatientMiddleName"]);
                        break;
                    case "PatientReference":
                        entity.PatientReference = Utility.GetSafeString(data["PatientReference"]);
                        break;
                    case "PCPFirstName":
                        entity.PCPFirstName = Utility.GetSafeString(data["PCPFirstName"]);
                        break;
                    case "PCPLastName":
                        entity.PCPLastName = Utility.GetSafeString(data["PCPLastName"]);
                        break;
                    case "PCPMiddleName":
                        entity.PCPMiddleName = Utility.GetSafeString(data["PCPMiddleName"]);
                        break;
                    case "PostalCode":
                        entity.PostalCode = Utility.GetSafeString(data["PostalCode"]);
                        break;
                    case "PressureMin":
                        // The minimum and maximum pressures are read independently; nothing here
                        // checks that the minimum is not above the maximum.
                        entity.PressureMin = Utility.GetSafeDecimal(data["PressureMin"]);
                        break;
                    case "PressureMax":
                        entity.PressureMax = Utility.GetSafeDecimal(data["PressureMax"]);
                        break;
                    case "SetupDate":
                        // Follows the same rule as BirthDate: the time is truncated, and an
                        // unparsable value leaves SetupDate at its default.
                        tryDate = Utility.TryGetDateTime(data["SetupDate"]);
                        if (tryDate != null)
                            entity.SetupDate = ((DateTime)tryDate).Date;
                        break;
                    case "SleepLab":
                        entity.SleepLab = Utility.GetSafeString(data["SleepLab"]);
                        break;
                    case "SleepPhysicianFirstName":
                        entity.SleepPhysicianFirstName = Utility.GetSafeString(data["SleepPhysicianFirstName"]);
                        break;
                    case "SleepPhysicianLastName":
                        entity.SleepPhysicianLastName = Utility.GetSafeString(data["SleepPhysicianLastName"]);
                        break;
                    case "SleepPhysicianMiddleName":
                        entity.SleepPhysicianMiddleName = Utility.GetSafeString(data["SleepPhysicianMiddleName"]);
                        break;
                    case "State":
                        entity.State = Utility.GetSafeString(data["State"]);
                        break;
                    case "EDIEntityJobStatusID":
                        // The column name and the property name differ here. The nullable reader
                        // keeps a missing job status distinct from zero.
                        entity.EdiJobStatusID = Utility.GetSafeNullableInt(data["EDIEntityJobStatusID"]);
                        break;
                    case "WorkPhone":
                        entity.WorkPhone = Utility.GetSafeString(data["WorkPhone"]);
                        break;
                    case "PatientID":
                        entity.PatientID = Utility.GetSafeInt(data["PatientID"]);
                        break;
                    case "PersonGUID":
                        // The PersonGUID column fills PatientGUID, and the Guid is stored as its
                        // string form rather than as a Guid, unlike CompanyGUID below.
                        entity.PatientGUID = Utility.GetSafeGuid(data["PersonGUID"]).ToString();
                        break;
                    case "CompanyID":
                        entity.CompanyID = Utility.GetSafeInt(data["CompanyID"]);
                        break;
                    case "CompanyGUID":
                        entity.CompanyGUID = Utility.GetSafeGuid(data["CompanyGUID"]);
                        break;
                    case "UsagePercent":
                        // Convert.ToByte rounds the double to the nearest whole number, with
                        // halves going to the even neighbour: 87.5 becomes 88 and 86.5 becomes 86.
                        // Any value outside 0 to 255 throws an OverflowException, which aborts the
                        // whole list.
                        entity.UsagePercentage = Convert.ToByte(Utility.GetSafeDouble(data["UsagePercent"]));
                        break;
                    case "UsageDays":
                        // Convert.ToByte on an int accepts only 0 to 255; a day count of 256 or
                        // more, or a negative one, throws an OverflowException instead of being
                        // clamped.
                        entity.UsageDays = Convert.ToByte(Utility.GetSafeInt(data["UsageDays"]));
                        break;
                    case "UsageAsOfDate":
                        // The as-of date is truncated to midnight, as with the other dates, so
                        // comparisons against it ignore the time of day.
                        tryDate = Utility.TryGetDateTime(data["UsageAsOfDate"]);
                        if (tryDate != null)
                            entity.UsageAsOfDate = ((DateTime)tryDate).Date;
                        break;
                    case "DeviceSerialNumber":
                        entity.DeviceSerialNumber = Utility.GetSafeString(data["DeviceSerialNumber"]);
                        break;
                    case "EncoreID":
                        entity.EncoreID = Utility.GetSafeString(data["EncoreID"]);
                        break;
                    case "SleepMapperLinked":
                        entity.SleepMapperLinked = Utility.GetSafeBoolean(data["SleepMapperLinked"]);
                        break;
                    case "CMSCompliance":
                        entity.CMSCompliance = Utility.GetSafeString(data["CMSCompliance"]);
                        break;
                    case "CMSComplianceDate":
                        // The compliance date is set only when it parses; CMSCompliance above is
                        // read separately, so the two can disagree if the sample data does.
                        tryDate = Utility.TryGetDateTime(data["CMSComplianceDate"]);
                        if (tryDate != null)
                            entity.CMSComplianceDate = ((DateTime)tryDate).Date;
                        break;
                }
            }

            // The returned entity is always a new object, even when none of the row's columns
            // matched a case.
            return entity;
        }
    }
}
