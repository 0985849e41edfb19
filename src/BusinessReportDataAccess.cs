/*
 * Runs a set of report queries against the database and turns each result row into a flat report
 * object for mask replacement, demographics, dispensing, Medicare compliance, VIC-90 compliance,
 * user management and clinician lists. Every list method except GetClinicians follows the same
 * pattern: it creates a named command, binds parameters, reads the rows one at a time, wraps any
 * failure in a DataException and disconnects in a finally block. Three of the reports also send a
 * search type that GetPatientSearchType derives from the current PatientAccessFilter. Rows are
 * read through the Utility.GetSafe helpers rather than by casting the raw column values directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Encore.DAL.Interface;
using System.Data;
using Encore.SqlServer.Contract;
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Encore.Utilities;
using DataException = Encore.Exception.DataAccessException;
using Encore.DataContainers.People;
using Zentevik.Obtedex.TherapyDataContainers;

namespace Encore.DAL.SQLServer
{
    using Exception = System.Exception;

    /// <summary>
    /// Data layer function
    /// </summary>
    public class BusinessReportDataAccess : DALBase, IBusinessReportDataAccess
    {
        /// <summary>
        /// Business Report Data Access Constructor
        /// </summary>
        public BusinessReportDataAccess()
        {}

        /// <summary>
        /// Gets the list of patients with respirator masks due to expire in the specified number of days
        /// </summary>
        /// <param name="userName">the name of user</param>
        /// <param name="daysPriorToExpire">the number of days prior to expiration</param>
        /// <returns>the list of patients with respirator masks due to expire in the specified number of days</returns>        
        public IList<MaskReplacementDetails> GetMaskReplacementList( string userName, int daysPriorToExpire )
        {
            // The list is created before the try block, so a query that returns no rows gives back
            // an empty list rather than null.
            IList<MaskReplacementDetails> list = new List<MaskReplacementDetails>();
            try
            {
                // The command is built from a procedure name and disposed by the using block. The
                // connection itself is closed separately by the finally block below.
                using(ISqlCommandWrapper Command = DBEncore.CreateCommand("GetMaskReplacementData"))
                {
                    Command.AddInParameter("@Username", SqlDbType.NVarChar, userName);
                    Command.AddInParameter("@DaysPriorToExpire", SqlDbType.Int, daysPriorToExpire );
                    // The search type is sent as the enum's name text, computed from the current
                    // PatientAccessFilter at the moment of the call, so the same user can see
                    // different rows under different filters.
                    Command.AddInParameter("@PatientSearchType", SqlDbType.NVarChar, GetPatientSearchType().ToString());
                    
                    // The reader is disposed before the command and before the finally block calls
                    // Disconnect, which keeps the close order reader, command, connection.
                    using (IDataReader Reader = DBEncore.GetDataReader(Command))
                    {
                        // Each Read moves to the next row, and each row becomes exactly one
                        // MaskReplacementDetails. The list keeps the order in which the query
                        // returns rows.
                        while (Reader.Read())
                        {
                            MaskReplacementDetails mask = new MaskReplacementDetails();

                            // Text columns go through GetSafeString instead of a direct cast, so
                            // every column named here must be present in the result set, or the
                            // indexer throws and the whole call fails.
                            mask.FirstName = Utility.GetSafeString(Reader["FirstName"]);
                            mask.LastName = Utility.GetSafeString(Reader["LastName"]);
                            mask.Address1 = Utility.GetSafeString(Reader["Address1"]);
                            mask.Address2 = Utility.GetSafeString(Reader["Address2"]);
                            mask.City = Utility.GetSafeString(Reader["City"]);
                            mask.State =Utility.GetSafeString(Reader["State"]);
                            mask.PostalCode= Utility.GetSafeString(Reader["PostalCode"]);
                            mask.HomePhone =Utility.GetSafeString(Reader["HomePhone"]);
                            mask.Email = Utility.GetSafeString(Reader["Email"]);

                            mask.ClinicianName = Utility.GetSafeString(Reader["ClinicianName"]);
                            mask.InsuranceName = Utility.GetSafeString(Reader["InsuranceName"]);
                            mask.PlanName = Utility.GetSafeString(Reader["PlanName"]);
                                                        
                            // The month count is read as an integer and then turned into text, so
                            // the property holds digits such as "6" even though the report field
                            // is a string.
                            int safeMaskReplacement = Utility.GetSafeInt(Reader["MaskReplacementMonths"]);
                            mask.MaskReplacementMonths = safeMaskReplacement.ToString();

                            mask.MaskReplacementRate = Utility.GetSafeString(Reader["MaskReplacementRate"]);

                            // The date is formatted with ToShortDateString, which follows the
                            // current thread culture. The same row can therefore show "3/4"
                            // ordering on one server and "4/3" on another.
                            DateTime dt = Utility.GetSafeDateTime(Reader["LastMaskPrescriptionDate"]);
                            mask.LastMaskPrescriptionDate = dt.ToShortDateString();
                                                          
                            mask.InteractionID = Utility.GetSafeString(Reader["InteractionID"]);
                            mask.LastMaskPrescriptionMaskType = Utility.GetSafeString(Reader["LastMaskPrescriptionMaskType"]);

                            // Any count of zero or below is shown as the word "expired". For
                            // example, 0 or -3 becomes "expired", while 12 becomes "12". A report
                            // that sorts this column as text will put "expired" among the numbers.
                            int daysToExpire = Utility.GetSafeInt(Reader["DaysToExpire"]);
                            mask.DaysToExpire = daysToExpire <= 0 ? "expired" : daysToExpire.ToString();
                            
                            mask.Active = Utility.GetSafeBoolean(Reader["Active"]);

                            list.Add(mask);
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                // Any failure while building, running or reading the command is rethrown as a
                // DataException that names the user, with the original exception kept as the inner
                // exception. No partial list is returned in that case.
                throw new DataException("Could not retrieve Mask Replacement data for user " + userName, ex );
            }
            finally
            {
                // Disconnect runs whether the read succeeds or throws, so callers never need to
                // close the shared connection themselves.
                DBEncore.Disconnect();
            }
            // The return is reached only when no exception occurred, so a caller gets either a
            // complete list or a DataException.
            return list;                  
        }

        /// <summary>
        /// Gets the list of patients with Demographics Information in the specified company
        /// </summary>
        /// <param name="userName">the name of user</param>
        /// <param name="companyID">the id of company</param>
        /// <returns>the list of patients with Demographics Information in the specified company</returns>  
        public IList<FullDemographicsDetails> GetFullDemographicsList( string userName, int companyID )
        {
            // The same create, bind, read, wrap and disconnect pattern as the mask report, but for
            // one company's full patient demographics.
            IList<FullDemographicsDetails> list = new List<FullDemographicsDetails>();
            try
            {
                using (ISqlCommandWrapper Command = DBEncore.CreateCommand("GetPatientDemographicsByCompany"))
                {
                    Command.AddInParameter("@CompanyID", SqlDbType.Int , companyID );
                    // The user name is bound here as SqlDbType.Text, while the mask report binds
                    // it as NVarChar. Any change to the procedure's parameter type has to match
                    // each binding separately.
                    Command.AddInParameter("@Username", SqlDbType.Text, userName );
                    Command.AddInParameter("@PatientSearchType", SqlDbType.NVarChar, GetPatientSearchType().ToString());
                    
                    using (IDataReader Reader = DBEncore.GetDataReader(Command))
                    {
                        while (Reader.Read())
                        {
                            FullDemographicsDetails Patient = new FullDemographicsDetails();

                            Patient.LastName = Utility.GetSafeString(Reader["LastName"]);
                            Patient.FirstName = Utility.GetSafeString(Reader["FirstName"]);
                            Patient.MiddleName = Utility.GetSafeString(Reader["MiddleName"]);
                            // PatientID is filled from the PatientUUID column and kept as a
                            // string.
                            Patient.PatientID = Utility.GetSafeString(Reader["PatientUUID"]);
                            Patient.DateOfBirth = Utility.GetSafeDateTime(Reader["Birthdate"]);
                            Patient.SetupDate = Utility.GetSafeDateTime(Reader["DateCreated"]);

                            Patient.Address1 = Utility.GetSafeString(Reader["Address1"]);
                            Patient.Address2 = Utility.GetSafeString(Reader["Address2"]);
                            Patient.City = Utility.GetSafeString(Reader["City"]);
                            Patient.State = Utility.GetSafeString(Reader["State"]);
                            Patient.PostalCode = Utility.GetSafeString(Reader["PostalCode"]);
                            Patient.Country = Utility.GetSafeString(Reader["Country"]);
                            Patient.HomePhone = Utility.GetSafeString(Reader["HomePhone"]);
                            Patient.WorkPhone = Utility.GetSafeString(Reader["WorkPhone"]);
                            Patient.AlternatePhone = Utility.GetSafeString(Reader["AlternatePhone"]);
                            Patient.Fax = Utility.GetSafeString(Reader["Fax"]);
                            Patient.Email = Utility.GetSafeString(Reader["Email"]);
                            Patient.BestContactTime = Utility.GetSafeString(Reader["BestTimeToContact"]);

                            // PatientReference is filled from the GovernmentID column.
                            Patient.PatientReference = Utility.GetSafeString(Reader["GovernmentID"]);

                            Patient.PrimaryInsuranceProvider = Utility.GetSafeString(Reader["PrimaryInsuranceName"]);
                            Patient.PrimaryInsurancePlan = Utility.GetSafeString(Reader["PrimaryPlanName"]);

                            Patient.SecondaryInsuranceProvider = Utility.GetSafeString(Reader["SecondaryInsuranceName"]);
                            Patient.SecondaryInsurancePlan = Utility.GetSafeString(Reader["SecondaryPlanName"]);

                            Patient.DMEOffice = Utility.GetSafeString(Reader["DMEOfficeName"]);
                            Patient.DMEClinicianFirstName = Utility.GetSafeString(Reader["ClinicianFirstName"]);
                            Patient.DMEClinicianLastName = Utility.GetSafeString(Reader["ClinicianLastName"]);
                            Patient.DMEClinicianTitle = Utility.GetSafeString(Reader["ClinicianTitle"]);

                            Patient.PCPFirstName = Utility.GetSafeString(Reader["PcpFirstName"]);
                            Patient.PCPLastName = Utility.GetSafeString(Reader["PcpLastName"]);
                            Patient.PCPTitle = Utility.GetSafeString(Reader["PcpTitle"]);

                            Patient.SleepPhysicianFirstName = Utility.GetSafeString(Reader["SleepDoctorFirstName"]);
                            Patient.SleepPhysicianLastName = Utility.GetSafeString(Reader["SleepDoctorLastName"]);
                            Patient.SleepPhysicianTitle = Utility.GetSafeString(Reader["SleepDoctorTitle"]);

                            Patient.SleepLabName = Utility.GetSafeString(Reader["SleepLabName"]);

                            // The stored unit mode number is cast to UnitModes and mapped to a
                            // TherapyModes value, and that value's text becomes the displayed
                            // mode. A number with no matching UnitModes member is still cast, and
                            // whatever MapUnitMode returns for it is displayed.
                            TherapyModes mode = TherapyModeUtilities.MapUnitMode((UnitModes)Utility.GetSafeInt(Reader["UnitModeID"]));
                            Patient.TherapyMode = Utility.ConvertEnumToString<TherapyModes>(mode);
                            Patient.TherapyDevice = Utility.GetSafeString(Reader["DeviceType"]);
                            // TherapyRxDate and ComplianceDataStart below both come from the
                            // TherapyDateStart column, so the two always hold the same value for a
                            // row.
                            Patient.TherapyRxDate = Utility.GetSafeDateTime(Reader["TherapyDateStart"]);

                            Patient.Mask = Utility.GetSafeString(Reader["Mask"]);
                            Patient.MaskRxDate = Utility.GetSafeDateTime(Reader["MaskPrescriptionDate"]);

                            Patient.Humidifier = Utility.GetSafeString(Reader["Humidifier"]);
                            Patient.HumidifierRxDate = Utility.GetSafeDateTime(Reader["HumidifierPrescriptionDate"]);

                            Patient.Active = Utility.GetSafeBoolean(Reader["Active"]);

                            Patient.ComplianceDataStart = Utility.GetSafeDateTime(Reader["TherapyDateStart"]);
                            Patient.ComplianceDataEnd = Utility.GetSafeDateTime(Reader["TherapyDateEnd"]);

                            // The last therapy type ID is cast straight to InteractionTypes
                            // without a range check. An ID with no matching member keeps its
                            // number as the enum value.
                            Patient.LastInteractionType = (InteractionTypes)Utility.GetSafeInt(Reader["LastTherapyTypeID"]);
                            Patient.LastInteractionDate = Utility.GetSafeDateTime(Reader["LastTherapyDate"]);

                            list.Add(Patient);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the mask report, the error wraps the original exception and names the
                // requesting user.
                throw new DataException("Could not retrieve Full Demographics data for user " + userName, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return list;    
        }

        /// <summary>
        /// Gets the list of patients with Dispensing Information in the specified company
        /// </summary>
        /// <param name="softwareversion">software version</param>
        /// <param name="startDate">start date</param>
        /// <param name="endDate">end date</param>
        /// <param name="offices">list of office ids</param>
        /// <param name="interactionTypeIds">list of prescription interaction types</param>
        /// <param name="currentPrescription">prescription flag</param>
        /// <param name="identity">identity</param>
        /// <returns>the list of patients with Dispensing Information in the specified company</returns>
        public IList<FullDispensingDetails> GetDispensingReportList(string softwareversion, DateTime startDate, DateTime endDate, List<int> offices, List<int> interactionTypeIds, bool currentPrescription, EncoreIdentity identity)
        {
            // Unlike the other reports, this one takes its company and user from the identity
            // object, and filters by a date range, offices, interaction types and a
            // current-prescription flag.
            IList<FullDispensingDetails> list = new List<FullDispensingDetails>();
            try
            {
                // The interaction type IDs are turned into a table so they can be passed as one
                // table-valued parameter. It is bound below with the dbo.GenSmallIDs type, which
                // must exist in the database under that name.
                var prescriptionInteractionTypeRows = Utility.GetTableFromIDS(interactionTypeIds, "InteractionTypeIds", "InteractionTypeId");
                // The office IDs become a second table, bound below with the dbo.GenIDs type. The
                // two lists are built before the command, so an exception while building them is
                // also wrapped and the connection is still disconnected.
                var officeRows = Utility.GetTableFromIDS(offices, "OfficeIdIds", "OfficeId");
                using (var command = DBEncore.CreateCommand("GetDispensingReport")) 
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, identity.CompanyId);
                    command.AddInParameter("@Username", SqlDbType.Text, identity.Name);
                    // The start and end bounds are sent as given, including their time of day.
                    // Whether each bound is inclusive is decided by the procedure, not here.
                    command.AddInParameter("@StartTime", SqlDbType.DateTime, startDate);
                    command.AddInParameter("@EndTime", SqlDbType.DateTime, endDate);
                    command.AddInParameter("@CurrentPrescription", SqlDbType.Bit, currentPrescription);
                    // The overload used for the two table parameters takes a type name instead of
                    // an SqlDbType.
                    command.AddInParameter("@PrescriptionInteractionTypes", "dbo.GenSmallIDs", prescriptionInteractionTypeRows);
                    command.AddInParameter("@Offices", "dbo.GenIDs", officeRows);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            FullDispensingDetails patient = new FullDispensingDetails();

                            patient.LastName = Utility.GetSafeString(reader["PatientLastName"]);
                            patient.FirstName = Utility.GetSafeString(reader["PatientFirstName"]);
                            patient.MiddleName = Utility.GetSafeString(reader["PatientMiddleName"]);
                            // As in the demographics report, the patient ID comes from the
                            // PatientUUID column as a string.
                            patient.PatientID = Utility.GetSafeString(reader["PatientUUID"]);
                            // Here the Active column is stored as PatientStatus. The other reports
                            // store it as Active.
                            patient.PatientStatus = Utility.GetSafeBoolean(reader["Active"]);
                            patient.SetupDate = Utility.GetSafeDateTime(reader["DateCreated"]);

                            patient.PatientReference = Utility.GetSafeString(reader["GovernmentID"]);
                            patient.PrimaryInsuranceProvider = Utility.GetSafeString(reader["PrimaryInsuranceName"]);

                            patient.DMEOffice = Utility.GetSafeString(reader["DMEOffice"]);
                            patient.DMEClinicianFirstName = Utility.GetSafeString(reader["ClinicianFirstName"]);
                            patient.DMEClinicianLastName = Utility.GetSafeString(reader["ClinicianLastName"]);
                            patient.DMEClinicianTitle = Utility.GetSafeString(reader["ClinicianTitle"]);

                            patient.PCPFirstName = Utility.GetSafeString(reader["PCPFirstName"]);
                            patient.PCPLastName = Utility.GetSafeString(reader["PCPLastName"]);
                            patient.PCPTitle = Utility.GetSafeString(reader["PCPTitle"]);

                            patient.SleepLab = Utility.GetSafeString(reader["SleepLabName"]);

                            patient.RxType = Utility.GetSafeString(reader["RxType"]);
                            patient.RxDate = Utility.GetSafeDateTime(reader["RxDate"]);
                            patient.SerialNumber = Utility.GetSafeString(reader["SerialNumber"]);
                            // The same unit-mode mapping as the demographics report is used, so
                            // both reports show the same text for the same stored mode.
                            TherapyModes mode = TherapyModeUtilities.MapUnitMode((UnitModes)Utility.GetSafeInt(reader["UnitModeID"]));
                            patient.TherapyMode = Utility.ConvertEnumToString<TherapyModes>(mode);

                            // The TherapyDevice column holds a number. It is cast to DeviceType
                            // and kept in TherapyDeviceType, while the text form is kept
                            // separately in TherapyDevice.
                            patient.TherapyDeviceType = (DeviceType)Utility.GetSafeInt(reader["TherapyDevice"]);
                            // The device text comes from whatever TypeConverter is registered for
                            // DeviceType. For a plain enum this is the member name, and for an
                            // undefined number it is the number itself.
                            var typeConverter = TypeDescriptor.GetConverter(typeof (DeviceType));
                            patient.TherapyDevice = typeConverter.ConvertToString(patient.TherapyDeviceType);

                            patient.EncoreID = Utility.GetSafeString(reader["EncoreID"]);
                            // The Comment column is stored in the property named MastComment.
                            patient.MastComment = Utility.GetSafeString(reader["Comment"]);
                            patient.Mask = Utility.GetSafeString(reader["Mask"]);
                            patient.Humidifier = Utility.GetSafeString(reader["Humidifier"]);
                            patient.Accessory = Utility.GetSafeString(reader["Accessory"]);

                            // A row counts as on a modem only when EncoreID is neither null nor
                            // empty. An EncoreID of only spaces still counts as on a modem.
                            if (string.IsNullOrEmpty(patient.EncoreID))
                            {
                                patient.PatientonModem = false;
                            }
                            else
                            {
                                patient.PatientonModem = true;
                            }
                            
                            list.Add(patient);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error message uses identity.Name. Because identity is read earlier in the
                // method, the catch block assumes it is not null.
                throw new DataException("Could not retrieve Full Dispensing data for user " + identity.Name, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return list;
        }

        /// <summary>
        /// Gets the Cross Patient Compliance report
        /// </summary>
        /// <param name="userName">the name of user</param>
        /// <param name="companyID">the id of company</param>
        /// <returns>the list of patients with Cross Patient Medicare Compliance Information in the specified company</returns>  
        public IList<CrossPatientMedicareDetails> GetCrossPatientMedicareList(string userName, int companyID)
        {
            // Another company-wide report following the same pattern, with Medicare compliance and
            // notification columns added to the demographic ones.
            IList<CrossPatientMedicareDetails> list = new List<CrossPatientMedicareDetails>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetCrossPatientMedicareDataByCompany"))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@Username", SqlDbType.Text, userName);
                    // The search type is again taken from GetPatientSearchType, so this report is
                    // filtered the same way as the mask and demographics reports.
                    command.AddInParameter("@PatientSearchType", SqlDbType.NVarChar, GetPatientSearchType().ToString());

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            CrossPatientMedicareDetails patient = new CrossPatientMedicareDetails();

                            patient.LastName = Utility.GetSafeString(reader["LastName"]);
                            patient.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            patient.MiddleName = Utility.GetSafeString(reader["MiddleName"]);
                            patient.PatientID = Utility.GetSafeString(reader["PatientUUID"]);
                            patient.SetupDate = Utility.GetSafeDateTime(reader["DateCreated"]);
                            patient.PatientReference = Utility.GetSafeString(reader["GovernmentID"]);
                            patient.PrimaryInsuranceProvider = Utility.GetSafeString(reader["PrimaryInsuranceName"]);
                            patient.PrimaryInsurancePlan = Utility.GetSafeString(reader["PrimaryPlanName"]);
                            patient.SecondaryInsuranceProvider = Utility.GetSafeString(reader["SecondaryInsuranceName"]);
                            patient.SecondaryInsurancePlan = Utility.GetSafeString(reader["SecondaryPlanName"]);
                            patient.DMEOffice = Utility.GetSafeString(reader["DMEOfficeName"]);
                            patient.DMEClinicianFirstName = Utility.GetSafeString(reader["ClinicianFirstName"]);
                            patient.DMEClinicianLastName = Utility.GetSafeString(reader["ClinicianLastName"]);
                            patient.DMEClinicianTitle = Utility.GetSafeString(reader["ClinicianTitle"]);
                            patient.PCPFirstName = Utility.GetSafeString(reader["PcpFirstName"]);
                            patient.PCPLastName = Utility.GetSafeString(reader["PcpLastName"]);
                            patient.PCPTitle = Utility.GetSafeString(reader["PcpTitle"]);
                            patient.SleepPhysicianFirstName = Utility.GetSafeString(reader["SleepDoctorFirstName"]);
                            patient.SleepPhysicianLastName = Utility.GetSafeString(reader["SleepDoctorLastName"]);
                            patient.SleepPhysicianTitle = Utility.GetSafeString(reader["SleepDoctorTitle"]);
                            patient.SleepLabName = Utility.GetSafeString(reader["SleepLabName"]);
                            patient.TherapyRxDate = Utility.GetSafeDateTime(reader["TherapyDateStart"]);
                            patient.Mask = Utility.GetSafeString(reader["Mask"]);
                            patient.MaskRxDate = Utility.GetSafeDateTime(reader["MaskPrescriptionDate"]);
                            patient.Humidifier = Utility.GetSafeString(reader["Humidifier"]);
                            patient.HumidifierRxDate = Utility.GetSafeDateTime(reader["HumidifierPrescriptionDate"]);
                            patient.Active = Utility.GetSafeBoolean(reader["Active"]);
                            patient.LastInteractionType = (InteractionTypes)Utility.GetSafeInt(reader["LastTherapyTypeID"]);
                            patient.LastInteractionDate = Utility.GetSafeDateTime(reader["LastTherapyDate"]);
                            // Best30DaysStart and the compliance percentage are read together, and
                            // the percentage is read as a double exactly as stored. Any scaling or
                            // rounding is left to the caller.
                            patient.Best30DaysStart = Utility.GetSafeDateTime(reader["Best30StartDate"]);
                            patient.Best30DaysCompliancePercentage = Utility.GetSafeDouble(reader["CMSCompliancePercentage"]);
                            // The notification created and deleted dates are both read through
                            // GetSafeDateTime, the same helper the other dates use.
                            patient.CmsNotificationCreatedDate = Utility.GetSafeDateTime(reader["CMSNotificationCreatedDate"]);
                            patient.CmsNotificationDeletedDate = Utility.GetSafeDateTime(reader["CMSNotificationDeletedDate"]);

                            list.Add(patient);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Like the other reports, the error wraps the cause and names the requesting user.
                throw new DataException("Could not retrieve Cross Patient Medicare Compliance data for user " + userName, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return list;
        }

        /// <summary>
        /// Gets the Cross Patient Compliance report for VIC90
        /// </summary>
        /// <param name="companyID">Company identitfier.</param>
        /// <param name="startDate">Start date.</param>
        /// <returns>List of patients with cross patient VIC-90 compliance information for the specified company and start date.</returns>
        public IList<CrossPatientVIC90Details> GetCrossPatientVIC90List(Int16 companyID, DateTime startDate)
        {
            // This report takes no user or search type. It selects only by company and start date,
            // so no access filter is sent to the procedure.
            IList<CrossPatientVIC90Details> list = new List<CrossPatientVIC90Details>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetCrossPatientVIC90Details"))
                {
                    // The company ID is an Int16 parameter and is bound as SmallInt to match,
                    // while the other reports bind the company as Int.
                    command.AddInParameter("@CompanyID", SqlDbType.SmallInt, companyID); 
                    command.AddInParameter("@StartDate", SqlDbType.DateTime, startDate);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            CrossPatientVIC90Details patient = new CrossPatientVIC90Details();

                            patient.PatientID = Utility.GetSafeString(reader["PatientUUID"]);
                            patient.PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]);
                            patient.PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]);
                            patient.PatientLastName = Utility.GetSafeString(reader["PatientLastName"]);
                            patient.PatientOffice = Utility.GetSafeString(reader["OfficeName"]);
                            patient.PatientSetupDate = Utility.GetSafeDateTime(reader["Setupdate"]);
                            patient.InteractionDate = Utility.GetSafeDateTime(reader["InteractionTime"]);
                            patient.PrimaryInsuranceProvider = Utility.GetSafeString(reader["PrimaryInsuranceProviderName"]);
                            patient.PrimaryInsurancePlanName = Utility.GetSafeString(reader["PrimaryInsurancePlanName"]);
                            patient.VIC90Code = Utility.GetSafeString(reader["VIC90Code"]);
                            patient.StartDate = Utility.GetSafeDateTime(reader["StartDate"]);
                            patient.EndDate = Utility.GetSafeDateTime(reader["EndDate"]);
                            // The day count subtracts the start date from the date part of EndDate
                            // and keeps only whole days. For example, a start at 14:00 and an end
                            // at 09:00 ten days later gives 9 days and 10 hours, which Days
                            // reports as 9. StartDate keeps its time, so a start time other than
                            // midnight lowers the count by one day.
                            patient.TotalNumberOfDays = patient.EndDate.Date.Subtract(patient.StartDate).Days;
                            // The compliance counts go through the nullable byte helpers, so these
                            // fields can carry no value instead of a number.
                            patient.CompliantDaysIn90DayPeriod = Utility.GetSafeNullableByte(reader["CompliantDays"]);
                            patient.DaysWithUsageIn90DayPeriod = Utility.GetSafeNullableByte(reader["DaysWithUsage"]);
                            // The best-30 start date and the two average-hours figures are read
                            // through the nullable helpers as well.
                            patient.Best30StartDate = Utility.GetSafeNullableDateTime(reader["Best30StartDate"]);
                            patient.CompliantDaysIn30DayPeriod = Utility.GetSafeNullableByte(reader["Best30CompliantDays"]);
                            patient.AverageTherapyHoursPerDayOverLast30 = Utility.GetSafeNullableFloat(reader["AverageTherapyHoursPerDayOverLast30"]);
                            patient.AverageTherapyHoursPerDayOverLast90 = Utility.GetSafeNullableFloat(reader["AverageTherapyHoursPerDayOverLast90"]);

                            list.Add(patient);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message reports the company and start date instead of a user, because this
                // report is not tied to one user. The start date is formatted with the current
                // culture.
                throw new DataException("Could not retrieve cross patient compliance VIC90 data for companyID: " + CompanyID.ToString() + ", StartDate: " + startDate.ToString(), ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return list;
        }

        /// <summary>
        /// Gets the User Management information
        /// </summary>
        /// <param name="userName">the name of user</param>
        /// <returns>the list of users</returns>  
        public IList<UserManagementDetails> GetUserManagementReportList(string userName)
        {
            // Lists the users visible to the given user name. Each row becomes one
            // UserManagementDetails, and the usual wrap and disconnect steps apply.
            IList<UserManagementDetails> list = new List<UserManagementDetails>();
            try
            {
                using (ISqlCommandWrapper command = DBEncore.CreateCommand("GetUserManagementReportData"))
                {
                    command.AddInParameter("@UserName", SqlDbType.Text, userName);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        while (reader.Read())
                        {
                            UserManagementDetails user = new UserManagementDetails();

                            user.UserName = Utility.GetSafeString(reader["UserName"]);
                            user.FirstName = Utility.GetSafeString(reader["FirstName"]);
                            user.LastName = Utility.GetSafeString(reader["LastName"]);
                            user.OfficeName = Utility.GetSafeString(reader["OfficeName"]);
                            user.Status = Utility.GetSafeString(reader["Status"]);
                            // Active is kept as the text the query returns, not converted to a
                            // boolean, so its values depend on the procedure's output.
                            user.Active = Utility.GetSafeString(reader["Active"]);
                            user.UserAccessFilter = Utility.GetSafeString(reader["UserAccessFilter"]);
                            user.Description = Utility.GetSafeString(reader["Description"]);
                            // The assigned-patient count is read as an integer, and the last login
                            // as a date through the same helper the other reports use.
                            user.AssignedPatients = Utility.GetSafeInt(reader["AssignedPatients"]);
                            user.LastLogIn = Utility.GetSafeDateTime(reader["LastLogIn"]);
                            user.ExternalID = Utility.GetSafeString(reader["ExternalID"]);

                            list.Add(user);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error message names the user whose report failed.
                throw new DataException("Could not retrieve user report for the user " + userName, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return list;
        }

        /// <summary>
        /// Maps the current patient access filter to the patient search type used
        /// for cross site data filtering
        /// </summary>
        /// <returns>PatientSearchType value</returns>
        private PatientSearchType GetPatientSearchType()
        {
            // DispensingData is the fallback search type. It is returned for every filter value
            // other than Open and Restricted.
            var searchType = PatientSearchType.DispensingData;

            // The filter is read at call time, so a change to PatientAccessFilter between two
            // report calls changes the search type sent by the next call.
            switch (PatientAccessFilter)
            {
                // Open maps to OpenPatients.
                case PatientAccessFilter.Open:
                    searchType = PatientSearchType.OpenPatients;
                    break;
                // Restricted maps to CrossAssociatedPatients.
                case PatientAccessFilter.Restricted:
                    searchType = PatientSearchType.CrossAssociatedPatients;
                    break;
            }

            return searchType;
        }

        /// <summary>
        /// Returns clinicians as tuples of ID, first name and last name, in that order. It loads
        /// the whole result into a DataTable at once instead of reading row by row, and it has no
        /// catch block, so any exception reaches the caller unwrapped.
        /// </summary>
        public IList<Tuple<int, string, string>> GetClinicians(string userName)
        {
            // list is clinicianUuid, firstName, lastName
            IList<Tuple<int, string, string>> list = new List<Tuple<int, string, string>>();
            // The procedure name includes its schema in brackets. Other commands in this class use
            // bare names.
            using (var command = DBEncore.CreateCommand("[dbo].[GetClinicians]"))
            {
                command.AddInParameter("@UserName", SqlDbType.NVarChar, userName);

                var dataTable = DBEncore.GetDataTable(command);
                // When GetDataTable returns null or a table without rows, the method returns the
                // empty list created above instead of throwing.
                if (dataTable != null && dataTable.Rows != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // The ID is read from the ClinicianID column as an integer and becomes the
                        // first item of each tuple.
                        var clinicianUuid = Utility.GetSafeInt(dataRow["ClinicianID"]);
                        var firstName = Utility.GetSafeString(dataRow["FirstName"]);
                        var lastName = Utility.GetSafeString(dataRow["LastName"]);
                        list.Add(new Tuple<int, string, string>(clinicianUuid, firstName, lastName));
                    }
                }
            }
            // Callers reach each value by position: Item1 is the ID, Item2 the first name and
            // Item3 the last name.
            return list;
        }
    }
}
