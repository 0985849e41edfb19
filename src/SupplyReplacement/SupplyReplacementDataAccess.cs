/*
 * Reads and writes supply replacement data in SQL Server through stored procedures. Reader rows
 * are mapped into the SR data containers, and input lists are packed into DataTables sent as
 * table-valued parameters. Reads use DBEncore or DBCache, some picked by an isRealTime flag, while
 * every write goes through DBEncore. The write paths chain together: UpdateOutreachInformation
 * saves outreaches, deactivates old ones and feeds changed outcomes to UpdatePatientEligibility,
 * which writes eligibility dates and turns Ordered outcomes into orders via UpdateOrderInformation
 * and into notifications via UpdateSRNotifications. Most methods take the company and user from
 * the instance CompanyID and Username, and most public methods report failures as
 * DataAccessException.
 */
using Encore.DAL.Interface.SupplyReplacement;
using Encore.DataContainers;
using Encore.DataContainers.SR;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

namespace Encore.DAL.SQLServer.SupplyReplacement
{
    /// <summary>
    /// This is data access for Supply Replacement Project.
    /// </summary>
    public partial class SupplyReplacementDataAccess : DALBase, ISupplyReplacementDataAccess
    {
        /// <summary>
        /// This function retrieves company settings for Supply Replacement.
        /// </summary>
        public SRCompany GetSupplyReplacementCompanySettings(int companyID)
        {
            // The settings object is created before the query, so when the procedure returns no
            // row for companyID the caller still gets an SRCompany with its default property
            // values rather than null. Only the first row is read; any further rows are ignored.
            SRCompany sRCompany = new SRCompany();
            try
            {
                // Unlike most methods here, this one queries by the companyID argument rather than
                // the instance CompanyID, so the company read need not match the one the other
                // methods use.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetSRCompanySettings"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        if (reader.Read())
                        {
                            // Every value goes through a Utility.GetSafe helper, so the column
                            // names must match the procedure's result set exactly. Several names
                            // differ from their properties: AskForClinicalIssues, AskForKit and
                            // AskForAppointment fill the AskPatientFor properties.
                            // UpdateCompanyExtInfo later sends these same names back as parameter
                            // names.
                            sRCompany.CompanyID = Utility.GetSafeInt(reader["CompanyID"]);
                            sRCompany.SystemSREnabled = Utility.GetSafeBoolean(reader["SystemSREnabled"]);
                            sRCompany.SREnabled = Utility.GetSafeBoolean(reader["SREnabled"]);
                            sRCompany.CallerID = Utility.GetSafeString(reader[@"CallerID"]);
                            sRCompany.ResupplyCycle = Utility.GetSafeInt(reader["ResupplyCycle"]);
                            sRCompany.MaxOrderAge = Utility.GetSafeInt(reader["MaxOrderAge"]);
                            sRCompany.MaxClinicalNotificationAge = Utility.GetSafeInt(reader["MaxClinicalNotificationAge"]);
                            sRCompany.RemindPatientsWithoutInsurance = Utility.GetSafeBoolean(reader["RemindPatientsWithoutInsurance"]);
                            sRCompany.AskPatientForClinicalIssues = Utility.GetSafeBoolean(reader["AskForClinicalIssues"]);
                            sRCompany.AskPatientForKit = Utility.GetSafeBoolean(reader["AskForKit"]);
                            sRCompany.AskPatientForAppointment = Utility.GetSafeBoolean(reader["AskForAppointment"]);
                            sRCompany.CampaignsPaused = Utility.GetSafeBoolean(reader["CampaignsPaused"]);
                            sRCompany.OrderLimit = Utility.GetSafeInt(reader["OrderLimit"]);
                            sRCompany.NotificationLimit = Utility.GetSafeInt(reader["NotificationLimit"]);
                            sRCompany.OutreachesEnabled = Utility.GetSafeBoolean(reader["OutreachesEnabled"]);
                            sRCompany.UseMaskPrescription = Utility.GetSafeBoolean(reader["UseMaskPrescription"]);
                            sRCompany.CountryID = Utility.GetSafeInt(reader["CountryID"]);
                            sRCompany.AskPhysicianAppointment = Utility.GetSafeBoolean(reader["AskPhysicianAppointment"]);
                        }
                    }
                }
            }
            catch (System.Exception expGetCompanyAccount)
            {
                // Any failure while building the command, reading or converting is rethrown as
                // DataAccessException with the original exception as its inner exception. The
                // finally block below still runs after that rethrow.
                throw new DataAccessException("Could not retrieve Supply Replacement Company settings", expGetCompanyAccount);
            }
            finally
            {
                // Disconnect runs on both success and failure. The reader and the command are
                // already disposed by their using blocks, so the disconnect happens only after
                // every wanted row has been consumed.
                DBEncore.Disconnect();
            }

            return sRCompany;
        }

        /// <summary>
        /// This function retrieves Outreach Engine Accounts.
        /// </summary>
        public List<SROutreachEngineAccount> GetSROutreachEngineAccounts()
        {
            // The list is returned empty, not null, when the procedure yields no rows.
            List<SROutreachEngineAccount> sROutreachEngineAccountsList = new List<SROutreachEngineAccount>();
            try
            {
                // No parameters are added, so the rows cannot depend on this instance's CompanyID
                // or Username. Each row becomes one SROutreachEngineAccount, kept in reader order.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetOutreachEngineAccounts"))
                {
                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            SROutreachEngineAccount sROutreachEngineAccount = new SROutreachEngineAccount();
                            sROutreachEngineAccount.OutreachEngineAccountID = Utility.GetSafeInt(reader["OutreachEngineAccountID"]);
                            sROutreachEngineAccount.AccountIdentifier = Utility.GetSafeString(reader["AccountIdentifier"]);
                            sROutreachEngineAccount.AccountName = Utility.GetSafeString(reader["AccountName"]);
                            sROutreachEngineAccountsList.Add(sROutreachEngineAccount);
                        }
                    }
                }
            }
            catch (System.Exception expGetOutreachEngineAccounts)
            {
                throw new DataAccessException("Could not retrieve Outreach Engine Accounts", expGetOutreachEngineAccounts);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return sROutreachEngineAccountsList;
        }

        /// <summary>
        /// This function retrieves Offices for Supply Replacement and the company specific settings.
        /// </summary>
        public List<SROffice> GetSupplyReplacementOffices()
        {
            // Returns an empty list when the company has no rows. Failures are wrapped in
            // DataAccessException, and DBEncore is disconnected in every case.
            List<SROffice> sROfficeList = new List<SROffice>();
            try
            {
                // The procedure takes its company IDs as a dbo.GenIDs table. This method fills
                // that table with a single row holding the instance CompanyID, so only one
                // company's offices are requested.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetOfficesByCompanyIDs"))
                {
                    using (DataTable companyTable = new DataTable("GenIDs"))
                    {

                        // The column is typed SqlInt32, and the int CompanyID assigned to it is
                        // stored in that form before the table is passed as @CompanyIDs.
                        companyTable.Columns.Add("ID", typeof(SqlInt32));

                        DataRow row = companyTable.NewRow();
                        row["ID"] = CompanyID;
                        companyTable.Rows.Add(row);
                        cmdWrapper.AddInParameter("@CompanyIDs", "dbo.GenIDs", companyTable);

                        using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                        {
                            while (reader.Read())
                            {
                                SROffice sROffice = new SROffice();
                                // CompanyID is set from the instance instead of being read from
                                // the row, which matches the single ID sent in the GenIDs table.
                                sROffice.CompanyID = CompanyID;
                                sROffice.OfficeGUID = Utility.GetSafeGuid(reader["OfficeGUID"]);
                                sROffice.OfficeName = Utility.GetSafeString(reader["OfficeName"]);
                                sROffice.UseOfficePhoneAsCallerID = Utility.GetSafeBoolean(reader["UseOfficePhoneAsCallerID"]);
                                sROffice.Phone = Utility.GetSafeString(reader["Phone"]);
                                sROffice.SREnabled = Utility.GetSafeBoolean(reader["SREnabled"]);
                                sROfficeList.Add(sROffice);
                            }
                        }
                    }
                }
            }
            catch (System.Exception expGetSROffices)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Company Offices", expGetSROffices);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return sROfficeList;
        }

        /// <summary>
        /// This function retrieves information about insurance providers for a company for Supply Replacement.
        /// </summary>
        public List<SRInsuranceProvider> GetSupplyReplacementInsuranceProviders()
        {
            // Follows the same single-company pattern as the office query. The overload taking a
            // companyId argument further down repeats this exact column mapping, so a change to
            // the result set needs both methods updated.
            List<SRInsuranceProvider> sRInsuranceProviderList = new List<SRInsuranceProvider>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetInsuranceProvidersByCompanyIDs"))
                {
                    using (DataTable companyTable = new DataTable("GenIDs"))
                    {

                        // A single-row GenIDs table carries the instance CompanyID as the only
                        // company requested.
                        companyTable.Columns.Add("ID", typeof(SqlInt32));

                        DataRow row = companyTable.NewRow();
                        row["ID"] = CompanyID;
                        companyTable.Rows.Add(row);
                        cmdWrapper.AddInParameter("@CompanyIDs", "dbo.GenIDs", companyTable);

                        using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                        {
                            while (reader.Read())
                            {
                                SRInsuranceProvider sRInsuranceProvider = new SRInsuranceProvider();
                                sRInsuranceProvider.CompanyID = CompanyID;
                                sRInsuranceProvider.InsuranceProviderGUID = Utility.GetSafeGuid(reader["InsuranceProviderGUID"]);
                                // The provider's name comes from the Name column. All the Ask
                                // flags and ResupplyCycle are read per row, so the procedure must
                                // return every one of these columns or the lookup fails and is
                                // wrapped below.
                                sRInsuranceProvider.InsuranceProviderName = Utility.GetSafeString(reader["Name"]);
                                sRInsuranceProvider.PlanName = Utility.GetSafeString(reader["PlanName"]);
                                sRInsuranceProvider.SREnabled = Utility.GetSafeBoolean(reader["SREnabled"]);
                                sRInsuranceProvider.ResupplyCycle = Utility.GetSafeInt(reader["ResupplyCycle"]);
                                sRInsuranceProvider.IsMedicareProvider = Utility.GetSafeBoolean(reader["IsMedicareProvider"]);
                                sRInsuranceProvider.AskUnopenedSupplies = Utility.GetSafeBoolean(reader["AskUnopenedSupplies"]);
                                sRInsuranceProvider.AskGenericSupplyQuestion = Utility.GetSafeBoolean(reader["AskGenericSupplyQuestion"]);
                                sRInsuranceProvider.AskMaskHeadgearQuestion = Utility.GetSafeBoolean(reader["AskMaskHeadgearQuestion"]);
                                sRInsuranceProvider.AskCushionPillowQuestion = Utility.GetSafeBoolean(reader["AskCushionPillowQuestion"]);
                                sRInsuranceProvider.AskTubingQuestion = Utility.GetSafeBoolean(reader["AskTubingQuestion"]);
                                sRInsuranceProvider.AskFilterQuestion = Utility.GetSafeBoolean(reader["AskFilterQuestion"]);
                                sRInsuranceProvider.AskSpecificSupplyQuestion = Utility.GetSafeBoolean(reader["AskSpecificSupplyQuestion"]);
                                sRInsuranceProviderList.Add(sRInsuranceProvider);
                            }
                        }
                    }
                }
            }
            catch (System.Exception expGetSRInsuranceProvider)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Company InsuranceProvider", expGetSRInsuranceProvider);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return sRInsuranceProviderList;
        }

        /// <summary>
        /// This function gets Encore Prime patients who, according to our eligiblity calculations, need to have
        /// their info entered
        /// </summary>
        /// <param name="patientFilter">Active, Inactive, or Active and Inactive</param>
        /// <returns>List of SRPatientNeedInfo objects</returns>
        public List<SRPatientNeedInfo> GetPatientsAwaitingInfoEntry(PatientSearchType patientFilter, SRPatientSearchType srPatientSearchType, bool isRealTime, int numRowsToGet)
        {
            // The method returns an empty list, not null, when no patients match. The requested
            // row cap travels as @ResultSetSize.
            List<SRPatientNeedInfo> patientNeedInfoList = new List<SRPatientNeedInfo>();
            // A true isRealTime reads from DBEncore and a false one from DBCache. The same
            // connection object is then used for the command, the reader and the final Disconnect,
            // so all three stay paired if this choice changes.
            ISqlDbConnection currentDBConnection = isRealTime ? DBEncore : DBCache;

            try
            {
                // Any search type other than DO_NOT_CONTACT, including types not named in these
                // branches, runs SR.GetPatientsAwaitingInfoEntry.
                string storedProcedureCall = "SR.GetPatientsAwaitingInfoEntry";
                if (srPatientSearchType == SRPatientSearchType.PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT)
                    storedProcedureCall = "SR.GetPatientsAwaitingInfoEntry";
                else if (srPatientSearchType == SRPatientSearchType.DO_NOT_CONTACT)
                    storedProcedureCall = "SR.GetDoNotCallPatients";

                using (ISqlCommandWrapper cmdWrapper = currentDBConnection.CreateCommand(storedProcedureCall))
                {
                    // Both procedures receive the same four parameters, so SR.GetDoNotCallPatients
                    // is sent @CompanyID, @Username, @SearchType and @ResultSetSize exactly like
                    // the awaiting-info procedure.
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);
                    cmdWrapper.AddInParameter("@ResultSetSize", SqlDbType.Int, numRowsToGet);

                    using (IDataReader reader = currentDBConnection.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {

                            // The shared fields are read for every row whichever procedure ran, so
                            // both must return all of these columns. This includes PersonGUID,
                            // which fills PatientGUID, and MaskDate, which fills MaskIssuedOn.
                            SRPatientNeedInfo patientNeedInfo = new SRPatientNeedInfo
                            {
                                BirthDate = Utility.GetSafeDateTime(reader["BirthDate"]),
                                HomePhone = Utility.GetSafeString(reader["HomePhone"]),
                                AlternatePhone = Utility.GetSafeString(reader["AlternatePhone"]),
                                PatientGUID = Utility.GetSafeGuid(reader["PersonGUID"]),
                                PatientID = Utility.GetSafeInt(reader["PatientID"]),
                                PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]),
                                PatientLastName = Utility.GetSafeString(reader["PatientLastName"]),
                                PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]),
                                PatientUUID = Utility.GetSafeString(reader["PatientUUID"]),
                                OfficeName = Utility.GetSafeString(reader["OfficeName"]),
                                PrimaryInsuranceProviderName = Utility.GetSafeString(reader["PrimaryInsuranceProviderName"]),
                                PrimaryInsurancePlanName = Utility.GetSafeString(reader["PrimaryInsurancePlanName"]),
                                SetupDate = Utility.GetSafeDateTime(reader["SetupDate"]),
                                DoNotCall = Utility.GetSafeBoolean(reader["DoNotCall"]),
                                Mask = Utility.GetSafeString(reader["Mask"]),
                                MaskIssuedOn = Utility.GetSafeDateTime(reader["MaskDate"]),
                                InsuranceProviderID = Utility.GetSafeInt(reader["InsuranceProviderID"])
                            };

                            // Only the date fields depend on the search type. The awaiting-info
                            // type reads both EligibilityDate and NextEligibleDate, while
                            // DO_NOT_CONTACT forces EligibilityDate to DateTime.MinValue and reads
                            // only NextEligibleDate. Any other type also runs the awaiting-info
                            // procedure, but sets neither date, so both keep the defaults of
                            // SRPatientNeedInfo.
                            switch (srPatientSearchType)
                            {
                                case SRPatientSearchType.PATIENT_AWAITING_INFO_ENTRY_AND_DATE_AND_DO_NOT_CONTACT:
                                    patientNeedInfo.EligibilityDate = Utility.GetSafeDateTime(reader["EligibilityDate"]);
                                    patientNeedInfo.NextEligibleDate = Utility.GetSafeDateTime(reader["NextEligibleDate"]);
                                    break;
                                case SRPatientSearchType.DO_NOT_CONTACT:
                                    patientNeedInfo.EligibilityDate = DateTime.MinValue;
                                    patientNeedInfo.NextEligibleDate = Utility.GetSafeDateTime(reader["NextEligibleDate"]);
                                    break;
                            }
                            patientNeedInfoList.Add(patientNeedInfo);

                        }
                    }
                }
            }
            catch (System.Exception expNeedingInfo)
            {
                // The wrapped exception keeps the original as its inner exception, and the finally
                // block still disconnects whichever connection was chosen.
                throw new DataAccessException("Could not retrieve Supply Replacement Patients Who Need Info", expNeedingInfo);
            }
            finally
            {
                currentDBConnection.Disconnect();
            }

            return patientNeedInfoList;
        }

        /// <summary>
        /// This function gets patients who have a future eligible date or an upcoming contact date
        /// </summary>
        /// <param name="patientFilter">Active, Inactive, or Active and Inactive</param>
        /// <returns>List of SRPatientNeedInfo objects</returns>
        public List<SRPatientNeedInfo> GetPatientsExpectedInFuture(PatientSearchType patientFilter, SRPatientSearchType srPatientSearchType, bool isRealTime, int? numMonths)
        {
            // Returns an empty list when no rows match, or when the search type is unsupported.
            List<SRPatientNeedInfo> patientNeedInfoList = new List<SRPatientNeedInfo>();
            // The connection is picked from isRealTime in the same way as in
            // GetPatientsAwaitingInfoEntry.
            ISqlDbConnection currentDBConnection = isRealTime ? DBEncore : DBCache;

            try
            {
                // The empty name is only a starting value. Any search type other than
                // PATIENT_WITH_FUTURE_DATE or PATIENT_WITH_PENDING_OUTREACH returns the empty list
                // at once without creating a command. Because that return sits inside the try, the
                // finally block still calls Disconnect on the chosen connection.
                string storedProcedureCall = "";
                if (srPatientSearchType == SRPatientSearchType.PATIENT_WITH_FUTURE_DATE)
                    storedProcedureCall = "SR.GetPatientsWithNextEligibleDate";
                else if (srPatientSearchType == SRPatientSearchType.PATIENT_WITH_PENDING_OUTREACH)
                    storedProcedureCall = "SR.GetPatientsWithUpcomingContactDate";
                else
                    return patientNeedInfoList;

                using (ISqlCommandWrapper cmdWrapper = currentDBConnection.CreateCommand(storedProcedureCall))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);
                    // When numMonths is null, @Months is left off the call entirely. Otherwise the
                    // value is passed as given, so negative or zero month counts reach the
                    // procedure unchanged.
                    if (numMonths.HasValue)
                        cmdWrapper.AddInParameter("@Months", SqlDbType.Int, numMonths);

                    using (IDataReader reader = currentDBConnection.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // The shared field mapping is identical to
                            // GetPatientsAwaitingInfoEntry, so both procedures here must also
                            // return MaskDate, PersonGUID and the other shared columns.
                            SRPatientNeedInfo patientNeedInfo = new SRPatientNeedInfo
                            {
                                BirthDate = Utility.GetSafeDateTime(reader["BirthDate"]),
                                HomePhone = Utility.GetSafeString(reader["HomePhone"]),
                                AlternatePhone = Utility.GetSafeString(reader["AlternatePhone"]),
                                PatientGUID = Utility.GetSafeGuid(reader["PersonGUID"]),
                                PatientID = Utility.GetSafeInt(reader["PatientID"]),
                                PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]),
                                PatientLastName = Utility.GetSafeString(reader["PatientLastName"]),
                                PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]),
                                PatientUUID = Utility.GetSafeString(reader["PatientUUID"]),
                                OfficeName = Utility.GetSafeString(reader["OfficeName"]),
                                PrimaryInsuranceProviderName = Utility.GetSafeString(reader["PrimaryInsuranceProviderName"]),
                                PrimaryInsurancePlanName = Utility.GetSafeString(reader["PrimaryInsurancePlanName"]),
                                SetupDate = Utility.GetSafeDateTime(reader["SetupDate"]),
                                DoNotCall = Utility.GetSafeBoolean(reader["DoNotCall"]),
                                Mask = Utility.GetSafeString(reader["Mask"]),
                                MaskIssuedOn = Utility.GetSafeDateTime(reader["MaskDate"]),
                                InsuranceProviderID = Utility.GetSafeInt(reader["InsuranceProviderID"])
                            };

                            // Both search types set EligibilityDate to DateTime.MinValue and read
                            // NextEligibleDate. The future-date type also reads
                            // OutreachContactStatusID, and the pending-outreach type reads
                            // UpcomingContactDate instead. Each procedure therefore needs to
                            // supply only its own extra column.
                            switch (srPatientSearchType)
                            {
                                case SRPatientSearchType.PATIENT_WITH_FUTURE_DATE:
                                    patientNeedInfo.EligibilityDate = DateTime.MinValue;
                                    patientNeedInfo.NextEligibleDate = Utility.GetSafeDateTime(reader["NextEligibleDate"]);
                                    // The value comes from GetSafeNullableInt and is cast to the
                                    // nullable enum, so a missing status stays null instead of
                                    // turning into a zero-valued OutreachContactStatus.
                                    patientNeedInfo.OutreachContactStatus = (OutreachContactStatus?)Utility.GetSafeNullableInt(reader["OutreachContactStatusID"]);
                                    break;
                                case SRPatientSearchType.PATIENT_WITH_PENDING_OUTREACH:
                                    patientNeedInfo.EligibilityDate = DateTime.MinValue;
                                    patientNeedInfo.NextEligibleDate = Utility.GetSafeDateTime(reader["NextEligibleDate"]);
                                    patientNeedInfo.UpcomingContactDate = Utility.GetSafeDateTime(reader["UpcomingContactDate"]);
                                    break;

                            }

                            patientNeedInfoList.Add(patientNeedInfo);
                        }
                    }
                }
            }
            catch (System.Exception expNeedingInfo)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Patients expected to be called in future", expNeedingInfo);
            }
            finally
            {
                currentDBConnection.Disconnect();
            }

            return patientNeedInfoList;
        }

        /// <summary>
        /// This function retrieves Patient Outreach Status information for SR by Company Id for certain number of months
        /// </summary>
        public List<SRPatientOutreach> GetPatientOutreachByCompany(bool activeOnly, PatientSearchType patientFilter, bool isRealTime, int? numMonths)
        {
            // Returns an empty list when no outreaches match. The connection is chosen by
            // isRealTime as in the patient queries.
            List<SRPatientOutreach> patientOutreachList = new List<SRPatientOutreach>();
            ISqlDbConnection currentDBConnection = isRealTime ? DBEncore : DBCache;
            try
            {
                // Besides the user and search filter, the procedure receives @ActiveOnly as a bit.
                // @NumMonths is added only when numMonths has a value, so a null argument sends no
                // month limit at all.
                using (ISqlCommandWrapper cmdWrapper = currentDBConnection.CreateCommand("SR.GetPatientOutreachDetailByCompanyIDUsingMonths"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@ActiveOnly", SqlDbType.Bit, activeOnly);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);
                    if (numMonths.HasValue)
                        cmdWrapper.AddInParameter("@NumMonths", SqlDbType.Int, numMonths);

                    using (IDataReader reader = currentDBConnection.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // Row mapping is left to the generic GetPatientOutreachInfo. The
                            // details overload calls the same helper with
                            // SRPatientOutreachWithDetails, so the shared outreach columns are
                            // read in one place for both.
                            SRPatientOutreach sRPatientOutreach = GetPatientOutreachInfo<SRPatientOutreach>(reader);
                            patientOutreachList.Add(sRPatientOutreach);
                        }
                    }
                }
            }
            catch (System.Exception expGetPatientOutreach)
            {
                throw new DataAccessException("Could not retrieve Patient Outreach Statuses using months", expGetPatientOutreach);
            }
            finally
            {
                currentDBConnection.Disconnect();
            }

            return patientOutreachList;
        }

        /// <summary>
        /// This function retrieves Patient Outreach Statuses detail information for SR by Company Id for all dates
        /// </summary>
        public List<SRPatientOutreachWithDetails> GetPatientOutreachDetailsByCompany(bool activeOnly, PatientSearchType patientFilter)
        {
            // DateTime.MinValue and DateTime.MaxValue act as no-bound markers. The overload below
            // leaves @StartDate and @EndDate off when it sees them, so this call asks for
            // outreaches of every date.
            return GetPatientOutreachDetailsByCompany(activeOnly, patientFilter, DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// This function retrieves Patient Outreach Statuses detail information for SR by Company Id & for certain start and end dates
        /// </summary>
        public List<SRPatientOutreachWithDetails> GetPatientOutreachDetailsByCompany(bool activeOnly, PatientSearchType patientFilter, DateTime startDate, DateTime endDate)
        {
            // Unlike the months-based outreach query, this one always reads from DBCache and has
            // no isRealTime choice.
            List<SRPatientOutreachWithDetails> patientOutreachList = new List<SRPatientOutreachWithDetails>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetPatientOutreachDetailByCompanyIDUsingDates"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@ActiveOnly", SqlDbType.Bit, activeOnly);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);
                    // Each bound is sent only when it differs from its marker value. For example,
                    // a start of MinValue with a real end date sends only @EndDate. The comparison
                    // is exact, so a start one tick above MinValue is sent as a real date.
                    if (!startDate.Equals(DateTime.MinValue))
                        cmdWrapper.AddInParameter("@StartDate", SqlDbType.DateTime, startDate);
                    if (!endDate.Equals(DateTime.MaxValue))
                        cmdWrapper.AddInParameter("@EndDate", SqlDbType.DateTime, endDate);

                    using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            SRPatientOutreachWithDetails sRPatientOutreach = GetPatientOutreachInfo<SRPatientOutreachWithDetails>(reader);
                            // After the shared fields come the detail columns. ResultedInOrder is
                            // read as a plain bool, while the clinical, kit, info-changed,
                            // stopped-using and physician-appointment flags go through
                            // GetSafeNullableBoolean into nullable properties.
                            sRPatientOutreach.ResultedInOrder = Utility.GetSafeBoolean(reader["ResultedInOrder"]);
                            sRPatientOutreach.ClinicalNotification = Utility.GetSafeNullableBoolean(reader["ClinicalNotification"]);
                            sRPatientOutreach.KitRequest = Utility.GetSafeNullableBoolean(reader["KitRequest"]);
                            sRPatientOutreach.PatientInfoChanged = Utility.GetSafeNullableBoolean(reader["PatientInfoChanged"]);
                            sRPatientOutreach.StoppedUsingDevice = Utility.GetSafeNullableBoolean(reader["StoppedUsingDevice"]);
                            // The NumAttempts column fills NumberOfAttempts.
                            sRPatientOutreach.NumberOfAttempts = Utility.GetSafeInt(reader["NumAttempts"]);

                            sRPatientOutreach.PhysicianAppointment = Utility.GetSafeNullableBoolean(reader["PhysicianAppointment"]);

                            patientOutreachList.Add(sRPatientOutreach);
                        }
                    }
                }
            }
            catch (System.Exception expGetPatientOutreach)
            {
                throw new DataAccessException("Could not retrieve Patient Outreach Statuses using dates", expGetPatientOutreach);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return patientOutreachList;
        }

        /// <summary>
        /// This function gets the order info from database.
        /// </summary>
        /// <param name="dr">The reader</param>
        /// <returns>Returns the order info from database.</returns>
        private static SROrder GetOrderInfo(IDataReader dr)
        {
            // Maps the current reader row to an SROrder without advancing the reader. Both
            // GetOrdersByCompanyID overloads call it once per row, so both order procedures must
            // return every column named here. That includes FullfilledDate for
            // OrderFullfillmentDate, BillableOrder for Billable and MaskGUID for MaskGuid.
            SROrder orderPatientInfo = new SROrder
            {
                BirthDate = Utility.GetSafeDateTime(dr["BirthDate"]),
                HomePhone = Utility.GetSafeString(dr["HomePhone"]),
                PatientGUID = Utility.GetSafeGuid(dr["PersonGUID"]),
                PatientID = Utility.GetSafeInt(dr["PatientID"]),
                PatientFirstName = Utility.GetSafeString(dr["PatientFirstName"]),
                PatientLastName = Utility.GetSafeString(dr["PatientLastName"]),
                PatientMiddleName = Utility.GetSafeString(dr["PatientMiddleName"]),
                Address1 = Utility.GetSafeString(dr["Address1"]),
                Address2 = Utility.GetSafeString(dr["Address2"]),
                City = Utility.GetSafeString(dr["City"]),
                State = Utility.GetSafeString(dr["State"]),
                PostalCode = Utility.GetSafeString(dr["PostalCode"]),
                Country = Utility.GetSafeString(dr["Country"]),
                PatientUUID = Utility.GetSafeString(dr["PatientUUID"]),
                OfficeName = Utility.GetSafeString(dr["OfficeName"]),
                PrimaryInsuranceProviderName = Utility.GetSafeString(dr["PrimaryInsuranceProviderName"]),
                PrimaryInsurancePlanName = Utility.GetSafeString(dr["PrimaryInsurancePlanName"]),
                SetupDate = Utility.GetSafeDateTime(dr["SetupDate"]),
                ClinicalNotification = Utility.GetSafeNullableBoolean(dr["ClinicalNotification"]),
                KitRequest = Utility.GetSafeNullableBoolean(dr["KitRequest"]),
                PatientInfoChanged = Utility.GetSafeNullableBoolean(dr["PatientInfoChanged"]),
                PatientOutreachGUID = Utility.GetSafeGuid(dr["PatientOutreachGUID"]),
                OrderDate = Utility.GetSafeDateTime(dr["OrderDate"]),
                OrderID = Utility.GetSafeInt(dr["OrderID"]),
                OrderGUID = Utility.GetSafeGuid(dr["OrderGUID"]),
                OrderNote = Utility.GetSafeString(dr["OrderNote"]),
                OrderStatusID = Utility.GetSafeInt(dr["OrderStatusID"]),
                OrderFullfillmentDate = Utility.GetSafeDateTime(dr["FullfilledDate"]),
                OrderTypeID = Utility.GetSafeInt(dr["OrderTypeID"]),
                Mask = Utility.GetSafeString(dr["Mask"]),
                MaskGuid = Utility.GetSafeGuid(dr["MaskGUID"]),
                Billable = Utility.GetSafeBoolean(dr["BillableOrder"]),
                InsuranceProviderID = Utility.GetSafeInt(dr["InsuranceProviderID"]),
                IsObtedex = Utility.GetSafeBoolean(dr["IsObtedex"]),
                PhysicianAppointment = Utility.GetSafeNullableBoolean(dr["PhysicianAppointment"])
            };

            return orderPatientInfo;
        }

        /// <summary>
        /// This function retrieves Orders and patient information for all Orders which were placed by the clinic.
        /// </summary>
        public List<SROrder> GetOrdersByCompanyID(bool newAndPendingOnly, PatientSearchType patientFilter, bool isRealTime, int? numMonths = -12)
        {
            // The default numMonths of -12 applies only when the argument is omitted; passing null
            // explicitly leaves @NumMonths off instead. A call with just the first two arguments
            // cannot bind here, because isRealTime has no default, so it resolves to the
            // date-range overload below.
            List<SROrder> orderPatientInfoList = new List<SROrder>();
            // A true isRealTime reads from DBEncore and a false one from DBCache. The same choice
            // is used for the reader and for the Disconnect in finally.
            ISqlDbConnection currentDBConnection = isRealTime ? DBEncore : DBCache;
            try
            {
                using (ISqlCommandWrapper cmdWrapper = currentDBConnection.CreateCommand("SR.GetOrdersByCompanyIDUsingMonths"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@NewAndPendingOnly", SqlDbType.Bit, newAndPendingOnly);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);
                    if (numMonths.HasValue)
                        cmdWrapper.AddInParameter("@NumMonths", SqlDbType.Int, numMonths);

                    using (IDataReader reader = currentDBConnection.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // Each row goes through the shared GetOrderInfo mapper, so both
                            // overloads produce identically shaped SROrder objects.
                            orderPatientInfoList.Add(GetOrderInfo(reader));
                        }
                    }
                }
            }
            catch (System.Exception expGetOrdersInfo)
            {
                throw new DataAccessException("Could not retrieve Patient Orders using months", expGetOrdersInfo);
            }
            finally
            {
                currentDBConnection.Disconnect();
            }

            return orderPatientInfoList;
        }

        /// <summary>
        /// This function retrieves Orders and patient information for all Orders which were placed by the clinic.
        /// </summary>
        public List<SROrder> GetOrdersByCompanyID(bool newAndPendingOnly, PatientSearchType patientFilter, DateTime? startDate = null, DateTime? endDate = null)
        {
            // With both dates left null, the call carries no date parameters, only the company,
            // the pending flag, the user and the search filter.
            List<SROrder> orderPatientInfoList = new List<SROrder>();
            try
            {
                // This overload always uses DBCache, for the command, the reader and the
                // Disconnect alike.
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetOrdersByCompanyIDUsingDates"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@NewAndPendingOnly", SqlDbType.Bit, newAndPendingOnly);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);
                    // A date is sent only when it has a value. For example, passing only endDate
                    // sends @EndDate alone.
                    if (startDate.HasValue)
                        cmdWrapper.AddInParameter("@StartDate", SqlDbType.DateTime, startDate);
                    if (endDate.HasValue)
                        cmdWrapper.AddInParameter("@EndDate", SqlDbType.DateTime, endDate);

                    using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            orderPatientInfoList.Add(GetOrderInfo(reader));
                        }
                    }
                }
            }
            catch (System.Exception expGetOrdersInfo)
            {
                throw new DataAccessException("Could not retrieve Patient Orders using dates", expGetOrdersInfo);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return orderPatientInfoList;
        }

        /// <summary>
        /// This function retrieves order statistics from database for a specified number of months.
        /// </summary>
        public List<SRMonthlyOrderStatistics> GetOrderStatisticsByCompanyID(int numberOfMonths)
        {
            // Each row carries OrderYear and OrderMonth plus six counts, kept in the order the
            // procedure returns them. The count of months requested is passed unchanged as
            // @Months.
            List<SRMonthlyOrderStatistics> statisticsList = new List<SRMonthlyOrderStatistics>();
            try
            {
                // Always reads from DBCache, keyed by the instance CompanyID.
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetOrderStats"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@Months", SqlDbType.Int, numberOfMonths);

                    using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            SRMonthlyOrderStatistics statistic = new SRMonthlyOrderStatistics
                            {
                                OrderYear = Utility.GetSafeInt(reader["OrderYear"]),
                                OrderMonth = Utility.GetSafeInt(reader["OrderMonth"]),
                                NewOrders = Utility.GetSafeInt(reader["NewOrders"]),
                                TotalOrders = Utility.GetSafeInt(reader["TotalOrders"]),
                                CancelledOrders = Utility.GetSafeInt(reader["CancelledOrders"]),
                                CompleteOrders = Utility.GetSafeInt(reader["CompleteOrders"]),
                                PendingOrders = Utility.GetSafeInt(reader["PendingOrders"]),
                                PatientActionOrders = Utility.GetSafeInt(reader["PatientActionOrders"])
                            };
                            statisticsList.Add(statistic);
                        }
                    }
                }
            }
            catch (System.Exception expGetOrdersStatistics)
            {
                throw new DataAccessException("Could not retrieve Company Order Stats", expGetOrdersStatistics);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return statisticsList;
        }

        /// <summary>
        /// This function retrieves patient outreach statistics from database for a specified number of months.
        /// </summary>
        public List<SRMonthlyOutreachStatistic> GetPatientOutreachStatsByCompanyID(int numberOfMonths)
        {
            // Works like GetOrderStatisticsByCompanyID: numberOfMonths goes as @Months, and each
            // row carries a month, a year and three outreach counts in reader order.
            List<SRMonthlyOutreachStatistic> statisticsList = new List<SRMonthlyOutreachStatistic>();
            try
            {
                // Always reads from DBCache, keyed by the instance CompanyID.
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetPatientOutreachStats"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@Months", SqlDbType.Int, numberOfMonths);

                    using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            SRMonthlyOutreachStatistic statistic = new SRMonthlyOutreachStatistic
                            {
                                OutreachMonth = Utility.GetSafeInt(reader["OutreachMonth"]),
                                OutreachYear = Utility.GetSafeInt(reader["OutreachYear"]),
                                OutreachAvailable = Utility.GetSafeInt(reader["OutreachAvailable"]),
                                OutreachCompleted = Utility.GetSafeInt(reader["OutreachCompleted"]),
                                OutreachActive = Utility.GetSafeInt(reader["OutreachActive"])
                            };
                            statisticsList.Add(statistic);
                        }
                    }
                }
            }
            catch (System.Exception expGetPatientOutreachStatistics)
            {
                throw new DataAccessException("Could not retrieve Patient Outreach Statuses", expGetPatientOutreachStatistics);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return statisticsList;
        }

        /// <summary>
        /// This function updates the Patient Eligibility Information
        /// </summary>
        /// <param name="List<SREligibilityInfo> eligibilityInfoList">A patient's Patient Eligibility Info and LastResupplyDate and MaskGUID is saved to the database</param>
        public void UpdatePatientEligibility(List<SREligibilityInfo> eligibilityInfoList)
        {
            // The whole update runs in one DBEncore transaction. Contact details, eligibility
            // dates, resupply orders and info-entry deletions are committed together at the end,
            // and a failure in any step rolls all of them back before the DataAccessException is
            // thrown.
            try
            {
                DBEncore.BeginTransaction();

                // Update contact info (phone numbers)
                UpdateContactInformation(eligibilityInfoList);

                // Columns are added in the same order as in the outcome-based
                // UpdatePatientEligibility, because both tables are sent as
                // sr.udtPatientEligibility and table-valued parameter columns are matched by
                // position. CompanyID is Int16, so a value above 32767 fails while the row is
                // filled and the transaction rolls back.
                using (DataTable patientEligibilityTable = new DataTable(@"udtPatientEligibility"))
                {
                    patientEligibilityTable.Columns.Add("CompanyID", typeof(System.Int16));
                    patientEligibilityTable.Columns.Add("PatientID", typeof(System.Int32));
                    patientEligibilityTable.Columns.Add("LastResupplyDate", typeof(System.DateTime));
                    patientEligibilityTable.Columns.Add("NextEligibleDate", typeof(System.DateTime));
                    patientEligibilityTable.Columns.Add("DoNotCall", typeof(System.Boolean));
                    patientEligibilityTable.Columns.Add("EligibilityDate", typeof(System.DateTime));

                    foreach (SREligibilityInfo eligInfo in eligibilityInfoList)
                    {
                        DataRow row;
                        row = patientEligibilityTable.NewRow();
                        row[@"CompanyID"] = eligInfo.CompanyID;
                        row[@"PatientID"] = eligInfo.PatientID;
                        // A date that is null or DateTime.MinValue leaves its column unset, and an
                        // unset DataRow column holds DBNull, so the procedure receives NULL. For
                        // example, a null LastResupplyDate, a real NextEligibleDate and a MinValue
                        // EligibilityDate send only NextEligibleDate. DoNotCall is sent on every
                        // row.
                        if (eligInfo.LastResupplyDate.HasValue && eligInfo.LastResupplyDate.Value != DateTime.MinValue)
                            row[@"LastResupplyDate"] = eligInfo.LastResupplyDate;
                        if (eligInfo.NextEligibleDate.HasValue && eligInfo.NextEligibleDate.Value != DateTime.MinValue)
                            row[@"NextEligibleDate"] = eligInfo.NextEligibleDate;
                        row[@"DoNotCall"] = eligInfo.DoNotCall;
                        if (eligInfo.EligibilityDate.HasValue && eligInfo.EligibilityDate.Value != DateTime.MinValue)
                            row[@"EligibilityDate"] = eligInfo.EligibilityDate;

                        patientEligibilityTable.Rows.Add(row);
                    }

                    using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdatePatientEligibility"))
                    {
                        cmdWrapper.AddInParameter("@PatientEligibilityInfo", "sr.udtPatientEligibility", patientEligibilityTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                }

                // update information about what order to add to database if the patient has a new last resupply date
                var resupplyUpdatesList = eligibilityInfoList.Where(
                    p => (p.LastResupplyDate.HasValue && p.LastResupplyDate != DateTime.MinValue));
                // The filter uses the same "has a value and is not MinValue" test as the table
                // rows, so orders are created for exactly the entries that sent a
                // LastResupplyDate. Where is lazy: Count walks the list once here, and
                // UpdateOrders walks it again.
                if (resupplyUpdatesList.Count() > 0)
                    UpdateOrders(resupplyUpdatesList);

                // Deletes entries in info entry table for all patients that got any date entered
                var deleteInfoNeededTable = eligibilityInfoList.Where(
                    p => ((p.LastResupplyDate.HasValue && p.LastResupplyDate.Value != DateTime.MinValue) ||
                        (p.NextEligibleDate.HasValue && p.NextEligibleDate.Value != DateTime.MinValue) ||
                        (p.EligibilityDate.HasValue && p.EligibilityDate.Value != DateTime.MinValue)));
                // A patient with only an EligibilityDate is in this delete set but not in the
                // resupply set. A patient with no usable date is in neither, and gets only contact
                // and eligibility rows written.
                if (deleteInfoNeededTable.Count() > 0)
                    DeleteFromInfoNeededUsingPatientID(deleteInfoNeededTable);

                DBEncore.CommitTransaction();
            }
            catch (System.Exception expUpdatePatientEligibilty)
            {
                // Rolls back everything done since BeginTransaction, including work done by the
                // helper methods, which have no transactions of their own.
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not update Patient Eligibility Info", expUpdatePatientEligibilty);
            }
        }

        /// <summary>
        /// This function updates a patient's contact information in the database
        /// </summary>
        /// <param name="contactsUpdateList">The patients whose phone numbers are saved to the database</param>
        private void UpdateContactInformation(IEnumerable<SREligibilityInfo> contactsUpdateList)
        {
            // Sends one row per entry, with both phone numbers as given, to
            // sr.UpdatePatientContactInfo. It has no try block and no transaction of its own: it
            // runs inside the caller's open DBEncore transaction and lets failures reach the
            // caller's rollback.
            using (DataTable patientContactInfoTable = new DataTable("udtPatientContactInfo"))
            {
                // CompanyID is short here, matching the Int16 column of the eligibility table sent
                // in the same transaction.
                patientContactInfoTable.Columns.Add("CompanyID", typeof(short));
                patientContactInfoTable.Columns.Add("PatientID", typeof(int));
                patientContactInfoTable.Columns.Add("HomePhone", typeof(string));
                patientContactInfoTable.Columns.Add("AlternatePhone", typeof(string));

                foreach (SREligibilityInfo eligInfo in contactsUpdateList)
                {
                    DataRow row;
                    row = patientContactInfoTable.NewRow();
                    row["CompanyID"] = eligInfo.CompanyID;
                    row["PatientID"] = eligInfo.PatientID;
                    row["HomePhone"] = eligInfo.HomePhone;
                    row["AlternatePhone"] = eligInfo.AlternatePhone;

                    patientContactInfoTable.Rows.Add(row);
                }

                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdatePatientContactInfo"))
                {
                    cmdWrapper.AddInParameter("@PatientContactInfo", "sr.udtPatientContactInfo", patientContactInfoTable);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
        }

        /// <summary>
        /// This function saves Patients Supply Information in the Database.
        /// </summary>
        /// <param name="List<SREligibilityInfo> lastResupplyUpdateList">A patient's LastResupplyDate, PatientID, CompanyID and MaskGUID is saved to the database</param>
        private void UpdateOrders(IEnumerable<SREligibilityInfo> lastResupplyUpdateList)
        {
            // convert list to just what we need
            List<SROrderInfo> convertedOrderList = new List<SROrderInfo>();
            // Each entry becomes a new-order record with OrderID 0, an empty OrderGUID, status 2
            // and type 2. Its LastResupplyDate is used as both the order date and the fulfilment
            // date, and its MaskGUID is attached.
            foreach (SREligibilityInfo eligInfo in lastResupplyUpdateList)
            {
                // The caller passes only entries with a usable LastResupplyDate, so the MinValue
                // fallback is not reached from there. If it were, UpdateOrderInformation would
                // send both dates as NULL.
                convertedOrderList.Add(new SROrderInfo
                {
                    OrderID = 0,
                    OrderGUID = Guid.Empty,
                    CompanyID = eligInfo.CompanyID,
                    PatientID = eligInfo.PatientID,
                    OrderStatusID = 2,
                    OrderDate = (eligInfo.LastResupplyDate.HasValue ? eligInfo.LastResupplyDate.Value : DateTime.MinValue),
                    OrderFullfillmentDate = (eligInfo.LastResupplyDate.HasValue ? eligInfo.LastResupplyDate.Value : DateTime.MinValue),
                    OrderTypeID = 2,
                    MaskGuid = eligInfo.MaskGUID
                });
            }

            // Runs inside the caller's transaction. UpdateOrderInformation wraps its own failures
            // in DataAccessException, and the caller's catch then rolls back and wraps the error
            // again.
            UpdateOrderInformation(convertedOrderList);
        }

        /// <summary>
        /// This function deletes from the Info Entry table using the patient ID
        /// </summary>
        /// <param name="deleteInfoNeededList">Delete the patientids from the list</param>
        private void DeleteFromInfoNeededUsingPatientID(IEnumerable<SREligibilityInfo> deleteInfoNeededList)
        {
            // Writes one row per entry holding its PatientID, so a patient listed twice produces
            // two rows. The table is sent as dbo.GenIDs to
            // sr.DeletePatientInfoEntryUsingPatientID, inside the caller's transaction.
            using (DataTable patientIDTable = new DataTable(@"udtGenIds"))
            {
                patientIDTable.Columns.Add("ID", typeof(int));

                foreach (SREligibilityInfo listPatientInfo in deleteInfoNeededList)
                {
                    DataRow row;

                    row = patientIDTable.NewRow();
                    row["ID"] = listPatientInfo.PatientID;
                    patientIDTable.Rows.Add(row);
                }

                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.DeletePatientInfoEntryUsingPatientID"))
                {
                    cmdWrapper.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDTable);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
        }

        /// <summary>
        /// Update the insert, update delete rows in the sr order table.
        /// </summary>
        /// <param name="orders"></param>
        public void UpdateOrderInformation(List<SROrderInfo> orders)
        {
            try
            {
                // Sends every order as one sr.udtOrder row to sr.UpdateOrders in a single call,
                // then deletes the notifications tied to the collected order GUIDs. No transaction
                // is opened here: from UpdatePatientEligibility both steps join that transaction,
                // and from a direct call they run as two separate commands.
                using (DataTable orderTable = new DataTable(@"udtOrder"))
                {
                    // Column order must follow sr.udtOrder, since table-valued parameter columns
                    // are matched by position. OrderID is Int64 and CompanyID is Int16, so a
                    // CompanyID above 32767 fails when the row is filled.
                    orderTable.Columns.Add("OrderID", typeof(System.Int64));
                    orderTable.Columns.Add("OrderGUID", typeof(System.Guid));
                    orderTable.Columns.Add("PatientID", typeof(System.Int32));
                    orderTable.Columns.Add("CompanyID", typeof(System.Int16));
                    orderTable.Columns.Add("PatientOutreachGUID", typeof(System.Guid));
                    orderTable.Columns.Add("MaskGUID", typeof(System.Guid));
                    orderTable.Columns.Add("OrderStatusID", typeof(System.Int16));
                    orderTable.Columns.Add("OrderDate", typeof(System.DateTime));
                    orderTable.Columns.Add("FullfilledDate", typeof(System.DateTime));
                    orderTable.Columns.Add("OrderNote", typeof(System.String));
                    orderTable.Columns.Add("OrderTypeID", typeof(System.Int16));
                    orderTable.Columns.Add("OrderIdentity", typeof(Guid));
                    var allpendingOrders = new List<Guid>();

                    foreach (SROrderInfo order in orders)
                    {
                        DataRow row;

                        row = orderTable.NewRow();
                        row["OrderID"] = order.OrderID;
                        row["OrderGUID"] = order.OrderGUID;
                        row["PatientID"] = order.PatientID;
                        row["CompanyID"] = order.CompanyID;

                        // Guid.Empty stands for "no outreach" and is sent as NULL. An order built
                        // by UpdateOrders has no outreach, so its column is NULL, while an order
                        // built from an Ordered outcome carries its outreach GUID.
                        if (!Guid.Empty.Equals(order.PatientOutreachGUID))
                            row["PatientOutreachGUID"] = order.PatientOutreachGUID;
                        else
                            row["PatientOutreachGUID"] = DBNull.Value;

                        // The same empty-means-NULL rule applies to the mask. An order from an
                        // Ordered outcome has no mask set, so it goes as NULL.
                        if (!Guid.Empty.Equals(order.MaskGuid))
                            row["MaskGUID"] = order.MaskGuid;
                        else
                            row["MaskGUID"] = DBNull.Value;

                        row["OrderStatusID"] = order.OrderStatusID;

                        // A DateTime.MinValue date leaves the column unset, so it reaches the
                        // procedure as NULL. The same rule is applied to the fulfilment date
                        // below.
                        if (order.OrderDate != DateTime.MinValue)
                            row["OrderDate"] = order.OrderDate;

                        if (order.OrderFullfillmentDate != DateTime.MinValue)
                            row["FullfilledDate"] = order.OrderFullfillmentDate;

                        row["OrderNote"] = order.OrderNote;
                        row["OrderTypeID"] = order.OrderTypeID;
                        // Each row gets a fresh random OrderIdentity, so two rows for the same
                        // order still differ in this column. The value is not stored back on the
                        // SROrderInfo.
                        row["OrderIdentity"] = Guid.NewGuid();
                        // The OrderGUID of every order with a nonzero OrderStatusID is collected
                        // for notification deletion. Orders built for an Ordered outcome have
                        // status 0 and are skipped, while orders from UpdateOrders have status 2
                        // and are collected.
                        if (order.OrderStatusID != 0)
                        {
                            allpendingOrders.Add(order.OrderGUID);
                        }
                        orderTable.Rows.Add(row);
                    }

                    // Inserts, Updates, Deletes a order
                    using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdateOrders"))
                    {
                        cmdWrapper.AddInParameter("@OrdersInfo", "sr.udtOrder", orderTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                    // Runs after sr.UpdateOrders even when nothing was collected, in which case an
                    // empty GenGUIDs table is still sent.
                    DeleteOrderNotificationsUsingOrderGUID(allpendingOrders);
                }
            }
            catch (System.Exception expUpdateOrders)
            {
                throw new DataAccessException("Could not update Order Information", expUpdateOrders);
            }
        }

        /// <summary>
        ///  Updates a list of SR Notifications in the database
        /// </summary>
        /// <param name="List<SRNotification> notificationList"></param>
        /// <returns></returns>
        private void UpdateSRNotifications(List<SRNotification> notificationList)
        {
            try
            {
                // Builds one new notification row per entry and sends them all in a single call to
                // SR.UpdateSRNotifications. No transaction is opened here, so from
                // UpdatePatientEligibility it joins the caller's transaction. Failures are wrapped
                // in DataAccessException.
                using (DataTable notificationTable = new DataTable(@"udtSRNotification"))
                {
                    notificationTable.Columns.Add(new DataColumn(@"NotificationID", typeof(System.Int32)));
                    notificationTable.Columns.Add(new DataColumn(@"NotificationGUID", typeof(System.Guid)));
                    notificationTable.Columns.Add(new DataColumn(@"NotificationTypeID", typeof(System.Int32)));
                    notificationTable.Columns.Add(new DataColumn(@"PatientID", typeof(System.Int32)));
                    notificationTable.Columns.Add(new DataColumn(@"CompanyID", typeof(System.Int32)));
                    notificationTable.Columns.Add(new DataColumn(@"NotificationText", typeof(System.String)));
                    notificationTable.Columns.Add(new DataColumn(@"PatientOutreachGUID", typeof(System.Guid)));
                    notificationTable.Columns.Add(new DataColumn(@"EffectiveDateRangeStart", typeof(System.DateTime)));
                    notificationTable.Columns.Add(new DataColumn(@"EffectiveDateRangeEnd", typeof(System.DateTime)));
                    notificationTable.Columns.Add(new DataColumn(@"DELETED", typeof(System.Boolean)));
                    notificationTable.Columns.Add(new DataColumn(@"NotificationIdentity", typeof(System.Data.SqlTypes.SqlGuid)));

                    foreach (SRNotification notificationInfo in notificationList)
                    {
                        DataRow row;
                        row = notificationTable.NewRow();
                        // Columns are set by index, so indexes 0 to 10 must follow the order in
                        // which the columns were added above. Inserting a column would shift every
                        // later index. Each row starts with ID 0 and an empty GUID.
                        row[0] = 0;  // Notification ID
                        row[1] = Guid.Empty;  // NotificationGUID
                        row[2] = notificationInfo.NotificationTypeID;
                        row[3] = notificationInfo.PatientID;
                        // The company comes from the instance CompanyID, not from the notification
                        // entry.
                        row[4] = CompanyID;
                        row[5] = notificationInfo.NotificationText;
                        // NotificationText must hold a GUID string, because it is parsed into the
                        // PatientOutreachGUID column. The Ordered branch of
                        // UpdatePatientEligibility sets it to OutreachGUID.ToString(), so the text
                        // and GUID columns carry the same value. Text that is not a GUID throws
                        // FormatException, which surfaces as DataAccessException.
                        row[6] = new Guid(notificationInfo.NotificationText);
                        // Both date-range ends are sent as NULL, and DELETED is false on every new
                        // row.
                        row[7] = DBNull.Value;
                        row[8] = DBNull.Value;
                        row[9] = false;  // deleted
                        // Each row gets a fresh random NotificationIdentity GUID, independent of
                        // the entry.
                        row[10] = Guid.NewGuid();

                        notificationTable.Rows.Add(row);
                    }

                    using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.UpdateSRNotifications"))
                    {
                        cmdWrapper.AddInParameter("@Notifications", "sr.udtSRNotification", notificationTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                }
            }
            catch (System.Exception exUpdateNotifications)
            {
                throw new DataAccessException("Could not update notifications in database.", exUpdateNotifications);
            }
        }

        /// <summary>
        /// Delet notifications by OrderGUID in the database.
        /// </summary>
        /// <param name="List<Guid> orderGUIDs"></param>        
        private void DeleteOrderNotificationsUsingOrderGUID(List<Guid> orderGUIDs)
        {
            try
            {
                // Sends the instance CompanyID with the order GUIDs as a dbo.GenGUIDs table to
                // sr.DeleteOrderNotificationsUsingOrderGuid. Any failure is wrapped in
                // DataAccessException.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.DeleteOrderNotificationsUsingOrderGuid"))
                {
                    using (DataTable orderGUIDTable = new DataTable("GenGUIDs"))
                    {
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        orderGUIDTable.Columns.Add("GUID", typeof(System.Guid));
                        // Each GUID becomes one row. The assignment expression evaluates to x, so
                        // Rows.Add receives a one-element array holding x, and the row created by
                        // NewRow is not added. Duplicate GUIDs give duplicate rows.
                        orderGUIDs.ToList().ForEach(x => orderGUIDTable.Rows.Add(new object[] { orderGUIDTable.NewRow()[0] = x }));
                        cmdWrapper.AddInParameter("@OrderGUIDs", "dbo.GenGUIDs", orderGUIDTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                }
            }
            catch (System.Exception expGetOrdersStats)
            {
                throw new DataAccessException("Could get delete notifications using OutreachGUIDs.", expGetOrdersStats);
            }
        }

        /// <summary>
        /// Update the insert, update delete rows in the SR Outreach PatientOutreach table.
        /// </summary>
        /// <param name="outreachesList"></param>
        public void UpdateOutreachInformation(List<SROutreach> outreachesList)
        {
            try
            {
                // Works in two stages. First the outreaches go to sr.UpdatePatientOutreach outside
                // any transaction, and the rows it returns describe each saved outreach. Then,
                // inside a DBEncore transaction, old outreaches are deactivated and changed
                // outcomes are applied to eligibility, orders and notifications. A failure in the
                // second stage rolls back only that stage.
                using (DataTable outreachTable = new DataTable(@"udtPatientOutreach"))
                {
                    // The columns follow sr.udtPatientOutreach by position, and both CompanyID and
                    // OutreachOutcomeID are Int16.
                    outreachTable.Columns.Add("PatientOutreachGUID", typeof(System.Guid));
                    outreachTable.Columns.Add("PatientID", typeof(System.Int32));
                    outreachTable.Columns.Add("CompanyID", typeof(System.Int16));
                    outreachTable.Columns.Add("EligibilityDate", typeof(System.DateTime));
                    outreachTable.Columns.Add("IsActive", typeof(System.Boolean));
                    outreachTable.Columns.Add("OutreachOutcomeID", typeof(System.Int16));
                    outreachTable.Columns.Add("OutComeGeneratorID", typeof(System.Int16));
                    outreachTable.Columns.Add("OutcomeDate", typeof(System.DateTime));
                    outreachTable.Columns.Add("OutreachContactStatusID", typeof(System.Int16));
                    outreachTable.Columns.Add("VoicePhone", typeof(System.String));
                    outreachTable.Columns.Add("PatientOutreachIdentity", typeof(Guid));

                    foreach (SROutreach outreach in outreachesList)
                    {
                        DataRow row;

                        row = outreachTable.NewRow();
                        row["PatientOutreachGUID"] = outreach.OutreachGUID;
                        // Optional values are written only when present. An unset column holds
                        // DBNull, so a null contact status or a null IsActive reaches the
                        // procedure as NULL.
                        if (outreach.OutreachContactStatus.HasValue)
                            row["OutreachContactStatusID"] = outreach.OutreachContactStatus;
                        row["OutreachOutcomeID"] = outreach.OutreachOutcome;
                        row["PatientID"] = outreach.PatientID;

                        if (outreach.IsActive.HasValue)
                            row["IsActive"] = outreach.IsActive;

                        row["CompanyID"] = outreach.CompanyID;
                        // A DateTime.MinValue eligibility date leaves the column unset, so it is
                        // sent as NULL.
                        if (outreach.EligibilityDate != DateTime.MinValue)
                            row["EligibilityDate"] = outreach.EligibilityDate;
                        // The outcome generator and outcome date are sent only for a real outcome.
                        // With OutreachOutcome.None both stay NULL, so callers need not fill them
                        // for outreaches that have no result.
                        if (outreach.OutreachOutcome != OutreachOutcome.None)
                        {
                            row["OutComeGeneratorID"] = (int)outreach.OutcomeGenerator;
                            row["OutcomeDate"] = outreach.OutcomeDate;
                        }
                        
                        // Each row gets a fresh random PatientOutreachIdentity GUID.
                        row["PatientOutreachIdentity"] = Guid.NewGuid();
                        
                        outreachTable.Rows.Add(row);
                    }

                    // Inserts, Updates, Deletes
                    IEnumerable<SROutreach> outreachToUpdateEligibility;
                    // With an empty outreachesList, nothing is sent and no transaction is opened;
                    // the method only disconnects in finally.
                    if (outreachTable.Rows.Count > 0)
                    {
                        List<SROutreach> updatedOutreaches = new List<SROutreach>();

                        using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdatePatientOutreach"))
                        {
                            cmdWrapper.AddInParameter("@PatientOutreach", "sr.udtPatientOutreach", outreachTable);

                            // GetDataReader is used because the procedure returns one row per
                            // saved outreach, with IsNewOutreach and HasOutcomeChanged flags.
                            // Those returned flags, not the input list, drive the second stage.
                            // The reader is disposed before the transaction begins.
                            using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                            {
                                while (reader.Read())
                                {
                                    updatedOutreaches.Add(new SROutreach
                                    {
                                        PatientID = Utility.GetSafeInt(reader["PatientID"]),
                                        CompanyID = Utility.GetSafeInt(reader["CompanyID"]),
                                        OutreachGUID = Utility.GetSafeGuid(reader["PatientOutreachGUID"]),
                                        IsNewOutreach = Utility.GetSafeBoolean(reader["IsNewOutreach"]),
                                        OutreachOutcome = (OutreachOutcome)Utility.GetSafeInt(reader["OutreachOutcomeID"]),
                                        HasOutcomeChanged = Utility.GetSafeBoolean(reader["HasOutcomeChanged"]),
                                        OutcomeGenerator = (OutreachOutcomeGenerator)Utility.GetSafeInt(reader["OutComeGeneratorID"])
                                    });
                                }
                            }
                        }                    

                        try
                        {
                            // The deactivation, eligibility, order and notification writes below
                            // all share this transaction.
                            DBEncore.BeginTransaction();

                            // Every returned outreach, new or old, goes to deactivation before
                            // eligibility is updated.
                            DeactivateOldActiveOutreaches(updatedOutreaches);
                            // Suppose the procedure returns a new outreach, an existing one whose
                            // outcome changed and an existing one whose outcome did not. Only the
                            // second is applied to eligibility. ToList fixes the result before
                            // use.
                            outreachToUpdateEligibility = updatedOutreaches.Where(o => !o.IsNewOutreach && o.HasOutcomeChanged).ToList();
                            // Passing a List<SROutreach> binds to the outcome-based
                            // UpdatePatientEligibility overload rather than the SREligibilityInfo
                            // one. That overload opens no transaction of its own, so it runs
                            // inside the one begun above.
                            UpdatePatientEligibility(outreachToUpdateEligibility.ToList());
                            DBEncore.CommitTransaction();
                        }
                        catch (System.Exception)
                        {
                            // The bare throw keeps the original exception and stack. The outer
                            // catch then wraps it in DataAccessException, and finally disconnects
                            // DBEncore.
                            DBEncore.RollbackTransaction();
                            throw;
                        }
                    }
                }
            }
            catch (System.Exception expUpdateOrders)
            {
                throw new DataAccessException("Could not update Outreach Information", expUpdateOrders);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }

        /// <summary>
        /// Deactivate Old ActiveOutreaches.
        /// </summary>
        private void DeactivateOldActiveOutreaches(List<SROutreach> insertedOutreaches)
        {
            // Packs every outreach row returned by sr.UpdatePatientOutreach into
            // sr.udtOutreachOutcome and sends them to sr.DeactivateOldOutreach in one call. There
            // is no error handling here: it runs inside the caller's transaction, and failures
            // reach the caller's rollback.
            using (DataTable newOutreachOutcomeTable = new DataTable("[udtOutreachOutcome]"))
            {
                newOutreachOutcomeTable.Columns.Add("PatientID", typeof(int));
                newOutreachOutcomeTable.Columns.Add("CompanyID", typeof(short));
                newOutreachOutcomeTable.Columns.Add("PatientOutreachID", typeof(Guid));
                newOutreachOutcomeTable.Columns.Add("IsNewOutreach", typeof(bool));
                newOutreachOutcomeTable.Columns.Add("OutreachOutcomeID", typeof(short));
                newOutreachOutcomeTable.Columns.Add("HasOutcomeChanged", typeof(bool));
                newOutreachOutcomeTable.Columns.Add("OutComeGeneratorID", typeof(short));

                foreach (SROutreach outreach in insertedOutreaches)
                {
                    DataRow row;
                    row = newOutreachOutcomeTable.NewRow();
                    row["PatientID"] = outreach.PatientID;
                    row["CompanyID"] = outreach.CompanyID;
                    // The outreach GUID is stored in the column named PatientOutreachID. Values
                    // are matched to the table type by column position, not by property name.
                    row["PatientOutreachID"] = outreach.OutreachGUID;
                    row["IsNewOutreach"] = outreach.IsNewOutreach;
                    row["OutreachOutcomeID"] = outreach.OutreachOutcome;
                    row["HasOutcomeChanged"] = outreach.HasOutcomeChanged;
                    row["OutComeGeneratorID"] = outreach.OutcomeGenerator;
                    newOutreachOutcomeTable.Rows.Add(row);
                }

                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.DeactivateOldOutreach"))
                {
                    cmdWrapper.AddInParameter("@NewOutreachOutcome", "sr.udtOutreachOutcome", newOutreachOutcomeTable);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
        }

        /// <summary>
        /// Update the order tables and eligibility dates.
        /// </summary>
        public void UpdatePatientEligibility(List<SROutreach> updatedOutcomes)
        {
            // Turns each changed outcome into an eligibility row and collects the resulting orders
            // and notifications. It then writes eligibility first, orders second and notifications
            // last. There is no try block or transaction here; UpdateOutreachInformation calls it
            // inside its own transaction.
            List<SROrderInfo> orderInfoList = new List<SROrderInfo>();
            List<SRNotification> notificationList = new List<SRNotification>();

            using (DataTable newOutreachOutcomeTable = new DataTable("[udtOutreachOutcome]"))
            {
                // The column order matches the SREligibilityInfo table because both are sent as
                // sr.udtPatientEligibility. LastResupplyDate and EligibilityDate are never set
                // here, so they always go as NULL.
                newOutreachOutcomeTable.Columns.Add("CompanyID", typeof(short));
                newOutreachOutcomeTable.Columns.Add("PatientID", typeof(int));
                newOutreachOutcomeTable.Columns.Add("LastResupplyDate", typeof(DateTime));
                newOutreachOutcomeTable.Columns.Add("NextEligibleDate", typeof(DateTime));
                newOutreachOutcomeTable.Columns.Add("DoNotCall", typeof(bool));
                newOutreachOutcomeTable.Columns.Add("EligibilityDate", typeof(DateTime));

                // Every row in the batch uses the single DateTime.UtcNow read taken here, so all
                // dates are in UTC and share one instant. AddMonths clamps to the end of shorter
                // months: an outcome on the 31st with Call_Back_In_1_Month lands on the 30th when
                // the next month has 30 days.
                DateTime todayDate = DateTime.UtcNow;

                foreach (SROutreach outreachInfo in updatedOutcomes)
                {
                    DataRow row;

                    row = newOutreachOutcomeTable.NewRow();
                    row["CompanyID"] = outreachInfo.CompanyID;
                    row["PatientID"] = outreachInfo.PatientID;

                    // All_Masks_Issues sets DoNotCall. Since it has no case in the switch, its
                    // NextEligibleDate stays NULL. Every other outcome leaves DoNotCall as NULL.
                    if (outreachInfo.OutreachOutcome == OutreachOutcome.All_Masks_Issues)
                        row["DoNotCall"] = true;
                    switch (outreachInfo.OutreachOutcome)
                    {
                        // The callback outcomes only set NextEligibleDate: 2 days, or 1, 2 or 4
                        // months, after the shared UTC instant.
                        case OutreachOutcome.Call_Back_In_2_Days:
                            row["NextEligibleDate"] = todayDate.AddDays(2);
                            break;
                        case OutreachOutcome.Call_Back_In_1_Month:
                            row["NextEligibleDate"] = todayDate.AddMonths(1);
                            break;
                        case OutreachOutcome.Call_Back_In_2_Months:
                            row["NextEligibleDate"] = todayDate.AddMonths(2);
                            break;
                        case OutreachOutcome.Call_Back_In_4_Months:
                            row["NextEligibleDate"] = todayDate.AddMonths(4);
                            break;
                        // An Ordered outcome produces a new order with OrderID 0, status 0 and
                        // type 1, linked to the outreach and dated now. Because its status is 0,
                        // UpdateOrderInformation does not collect its GUID for notification
                        // deletion.
                        case OutreachOutcome.Ordered:
                            orderInfoList.Add(new SROrderInfo
                            {
                                OrderID = 0,
                                CompanyID = outreachInfo.CompanyID,
                                PatientID = outreachInfo.PatientID,
                                PatientOutreachGUID = outreachInfo.OutreachGUID,
                                OrderStatusID = 0,
                                OrderDate = todayDate,
								OrderTypeID = 1
							});

                            // Also queues a notification of type 42, one of the two type IDs that
                            // GetSupplyReplacementOrderNotifications reads. Its text is the
                            // outreach GUID string, which UpdateSRNotifications parses back into
                            // the PatientOutreachGUID column.
                            notificationList.Add(new SRNotification{ 
                                NotificationTypeID = 42, 
                                PatientID = outreachInfo.PatientID, 
                                NotificationText = outreachInfo.OutreachGUID.ToString()
                            });
                            break;
                    }

                    // Every outcome adds a row, even one that sets nothing beyond CompanyID and
                    // PatientID.
                    newOutreachOutcomeTable.Rows.Add(row);
                }

                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdatePatientEligibility"))
                {
                    cmdWrapper.AddInParameter("@PatientEligibilityInfo", "sr.udtPatientEligibility", newOutreachOutcomeTable);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }

            // Both calls run even when their lists are empty, sending empty tables to their
            // procedures.
            UpdateOrderInformation(orderInfoList);
            UpdateSRNotifications(notificationList);
        }

        /// <summary>
        /// This function enables or disables certain Insurance Providers in SR and changes Resupply Cycle, changes extended information
        /// </summary>
        /// <param name="List<SRInsuranceProvider> insuranceProviders"></param>        
        public void ModifyInsuranceProvidersExtInfo(List<SRInsuranceProvider> insuranceProviders)
        {

            // Provider settings and the cleanup for disabled providers run in one DBEncore
            // transaction, so any failure rolls everything back before the DataAccessException is
            // thrown.
            try
            {
                DBEncore.BeginTransaction();
                using (DataTable insuranceProvidersTable = new DataTable(@"udtInsuranceProvider"))
                {
                    // CompanyID is Int32 in this table, while ResupplyCycle is Int16, so a cycle
                    // above 32767 fails when the row is filled. Column order follows
                    // sr.udtInsuranceProvider by position.
                    insuranceProvidersTable.Columns.Add("CompanyID", typeof(System.Int32));
                    insuranceProvidersTable.Columns.Add("InsuranceProviderGUID", typeof(System.Guid));
                    insuranceProvidersTable.Columns.Add("SREnabled", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("ResupplyCycle", typeof(System.Int16));
                    insuranceProvidersTable.Columns.Add("IsMedicareProvider", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskUnopenedSupplies", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskGenericSupplyQuestion", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskSpecificSupplyQuestion", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskMaskHeadgearQuestion", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskCushionPillowQuestion", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskTubingQuestion", typeof(System.Boolean));
                    insuranceProvidersTable.Columns.Add("AskFilterQuestion", typeof(System.Boolean));

                    foreach (SRInsuranceProvider insuranceProvider in insuranceProviders)
                    {
                        DataRow row;

                        row = insuranceProvidersTable.NewRow();
                        // Each row takes the CompanyID stored on the provider object, while the
                        // cleanup calls below use the instance CompanyID.
                        row[@"CompanyID"] = insuranceProvider.CompanyID;
                        row[@"InsuranceProviderGUID"] = insuranceProvider.InsuranceProviderGUID;
                        row[@"SREnabled"] = insuranceProvider.SREnabled;
                        row[@"ResupplyCycle"] = insuranceProvider.ResupplyCycle;
                        row[@"IsMedicareProvider"] = insuranceProvider.IsMedicareProvider;
                        row[@"AskUnopenedSupplies"] = insuranceProvider.AskUnopenedSupplies;
                        row[@"AskGenericSupplyQuestion"] = insuranceProvider.AskGenericSupplyQuestion;
                        row[@"AskSpecificSupplyQuestion"] = insuranceProvider.AskSpecificSupplyQuestion;
                        row[@"AskMaskHeadgearQuestion"] = insuranceProvider.AskMaskHeadgearQuestion;
                        row[@"AskCushionPillowQuestion"] = insuranceProvider.AskCushionPillowQuestion;
                        row[@"AskTubingQuestion"] = insuranceProvider.AskTubingQuestion;
                        row[@"AskFilterQuestion"] = insuranceProvider.AskFilterQuestion;
                        insuranceProvidersTable.Rows.Add(row);
                    }

                    using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdateInsuranceProviderExtendedInfo"))
                    {
                        cmdWrapper.AddInParameter("@InsuranceProviders", "sr.udtInsuranceProvider", insuranceProvidersTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                }

                // Only providers sent with SREnabled false are collected. For example, enabling
                // provider A and disabling provider B in one call sends only B's GUID. If none are
                // disabled, all three cleanup procedures still run with an empty table.
                using (DataTable disabledInsuranceTable = new DataTable("udtGenGUIDs"))
                {
                    disabledInsuranceTable.Columns.Add("GUID", typeof(System.Guid));
                    foreach (SRInsuranceProvider sRInsuranceProvider in insuranceProviders)
                    {
                        if (!sRInsuranceProvider.SREnabled)
                        {
                            DataRow row = disabledInsuranceTable.NewRow();
                            row["GUID"] = sRInsuranceProvider.InsuranceProviderGUID;
                            disabledInsuranceTable.Rows.Add(row);
                        }
                    }

                    // Cleanup order: info entries are deleted first, then pending outreaches, then
                    // upcoming contact dates are reset. All three use the instance CompanyID as
                    // SmallInt and the same GUID table.
                    using (ISqlCommandWrapper cmdWrapperDeletePatientInfoEntry = DBEncore.CreateCommand("sr.DeletePatientInfoEntryUsingInsuranceGUID"))
                    {
                        cmdWrapperDeletePatientInfoEntry.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                        cmdWrapperDeletePatientInfoEntry.AddInParameter("@InsuranceGUIDs", "dbo.GenGUIDs", disabledInsuranceTable);
                        DBEncore.ExecuteNonQuery(cmdWrapperDeletePatientInfoEntry);
                    }

                    using (ISqlCommandWrapper cmdWrapperDeleteInactiveOutreaches = DBEncore.CreateCommand("sr.DeletePendingOutreachesUsingInsuranceGUID"))
                    {
                        cmdWrapperDeleteInactiveOutreaches.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                        cmdWrapperDeleteInactiveOutreaches.AddInParameter("@InsuranceGUIDs", "dbo.GenGUIDs", disabledInsuranceTable);
                        DBEncore.ExecuteNonQuery(cmdWrapperDeleteInactiveOutreaches);
                    }

                    using (ISqlCommandWrapper cmdWrapperResetUpcomingContactDate = DBEncore.CreateCommand("sr.ResetUpcomingContactDateUsingInsuranceGUID"))
                    {
                        cmdWrapperResetUpcomingContactDate.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                        cmdWrapperResetUpcomingContactDate.AddInParameter("@InsuranceGUIDs", "dbo.GenGUIDs", disabledInsuranceTable);
                        DBEncore.ExecuteNonQuery(cmdWrapperResetUpcomingContactDate);
                    }
                }
                DBEncore.CommitTransaction();
            }
            catch (System.Exception expModifyInsuranceExtInfo)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not modify Insurance providers extended information", expModifyInsuranceExtInfo);
            }
        }

        /// <summary>
        /// This function enables or disables Offices in SR and changes extended information
        /// </summary>
        /// <param name="List<SROffice> offices"></param>        
        public void ModifyOfficesExtInfo(List<SROffice> offices)
        {
            // Mirrors the insurance provider method: office settings are written first, then the
            // cleanup for disabled offices, all within one transaction that is rolled back on any
            // failure.
            try
            {
                DBEncore.BeginTransaction();
                using (DataTable officesTable = new DataTable(@"udtOffice"))
                {
                    // The columns follow sr.udtOffice by position. Each row takes the CompanyID
                    // stored on the office object.
                    officesTable.Columns.Add("CompanyID", typeof(System.Int32));
                    officesTable.Columns.Add("OfficeGUID", typeof(System.Guid));
                    officesTable.Columns.Add("SREnabled", typeof(System.Boolean));
                    officesTable.Columns.Add("UseOfficePhoneAsCallerID", typeof(System.Boolean));

                    foreach (SROffice SROffice in offices)
                    {
                        DataRow row = officesTable.NewRow();
                        row[@"CompanyID"] = SROffice.CompanyID;
                        row[@"OfficeGUID"] = SROffice.OfficeGUID;
                        row[@"SREnabled"] = SROffice.SREnabled;
                        row[@"UseOfficePhoneAsCallerID"] = SROffice.UseOfficePhoneAsCallerID;
                        officesTable.Rows.Add(row);
                    }

                    using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdateOfficeExtendedInfo"))
                    {
                        cmdWrapper.AddInParameter("@Offices", "sr.udtOffice", officesTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                }

                // Only offices sent with SREnabled false are collected. An empty table is still
                // sent when none are disabled.
                using (DataTable disabledOffices = new DataTable("udtGenGUIDs"))
                {
                    disabledOffices.Columns.Add("GUID", typeof(System.Guid));
                    foreach (SROffice SROffice in offices)
                    {
                        if (!SROffice.SREnabled)
                        {
                            DataRow row = disabledOffices.NewRow();
                            row["GUID"] = SROffice.OfficeGUID;
                            disabledOffices.Rows.Add(row);
                        }
                    }

                    // Cleanup runs in the same order as for insurance providers: info entries,
                    // then pending outreaches, then upcoming contact dates, all keyed by the
                    // instance CompanyID.
                    using (ISqlCommandWrapper cmdWrapperDeletePatientInfoEntry = DBEncore.CreateCommand("sr.DeletePatientInfoEntryUsingOfficeGUID"))
                    {
                        cmdWrapperDeletePatientInfoEntry.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                        cmdWrapperDeletePatientInfoEntry.AddInParameter("@OfficeGUIDs", "dbo.GenGUIDs", disabledOffices);
                        DBEncore.ExecuteNonQuery(cmdWrapperDeletePatientInfoEntry);
                    }

                    using (ISqlCommandWrapper cmdWrapperDeleteInactiveOutreaches = DBEncore.CreateCommand("sr.DeletePendingOutreachesUsingOfficeGUID"))
                    {
                        cmdWrapperDeleteInactiveOutreaches.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                        cmdWrapperDeleteInactiveOutreaches.AddInParameter("@OfficeGUIDs", "dbo.GenGUIDs", disabledOffices);
                        DBEncore.ExecuteNonQuery(cmdWrapperDeleteInactiveOutreaches);
                    }

                    using (ISqlCommandWrapper cmdWrapperResetUpcomingContactDate = DBEncore.CreateCommand("sr.ResetUpcomingContactDateUsingOfficeGUID"))
                    {
                        cmdWrapperResetUpcomingContactDate.AddInParameter("@CompanyID", SqlDbType.SmallInt, CompanyID);
                        cmdWrapperResetUpcomingContactDate.AddInParameter("@OfficeGUIDs", "dbo.GenGUIDs", disabledOffices);
                        DBEncore.ExecuteNonQuery(cmdWrapperResetUpcomingContactDate);
                    }
                }

                DBEncore.CommitTransaction();
            }
            catch (System.Exception expModifyOfficesExtInfo)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not modify Office extended info", expModifyOfficesExtInfo);
            }
        }

        /// <summary>
        /// This function Enables Company in Supply Replacement and sets basic settings for it.
        /// </summary>
        /// <param name="SRCompany">The settings about SR company</param>
        public void EnableCompanyForSR(SRCompany srCompany)
        {
            // Only CompanyID, as SmallInt, and the three flags SystemSREnabled, SREnabled and
            // OutreachesEnabled are sent, taken from srCompany rather than the instance. Failures
            // are wrapped in DataAccessException.
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.EnableSRCompany"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.SmallInt, srCompany.CompanyID);
                    cmdWrapper.AddInParameter("@SystemSREnabled", SqlDbType.Bit, srCompany.SystemSREnabled);
                    cmdWrapper.AddInParameter("@SREnabled", SqlDbType.Bit, srCompany.SREnabled);
                    cmdWrapper.AddInParameter("@OutreachesEnabled", SqlDbType.Bit, srCompany.OutreachesEnabled);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
            catch (System.Exception expEnableSR)
            {
                throw new DataAccessException("Could not Enable Company for Supply Replacement", expEnableSR);
            }
        }

        /// <summary>
        /// This function updates extended company information for SR
        /// </summary>
        /// <param name="SRCompany">The settings about SR company</param>
        public void UpdateCompanyExtInfo(SRCompany changes)
        {
            try
            {
                // The settings update and the optional cleanup share one transaction. A failure in
                // either rolls both back.
                DBEncore.BeginTransaction();

                // update the company settings
                using (ISqlCommandWrapper cmdWrapperUpdateCompany = DBEncore.CreateCommand("sr.UpdateCompanyExtendedInfo"))
                {
                    // Parameter names reuse the column names that
                    // GetSupplyReplacementCompanySettings reads. For example,
                    // AskPatientForAppointment goes as @AskForAppointment, so renaming either side
                    // breaks the round trip.
                    cmdWrapperUpdateCompany.AddInParameter("@CompanyID", SqlDbType.SmallInt, changes.CompanyID);
                    cmdWrapperUpdateCompany.AddInParameter("@AskForAppointment", SqlDbType.Bit, changes.AskPatientForAppointment);
                    cmdWrapperUpdateCompany.AddInParameter("@AskForClinicalIssues", SqlDbType.Bit, changes.AskPatientForClinicalIssues);
                    cmdWrapperUpdateCompany.AddInParameter("@AskForKit", SqlDbType.Bit, changes.AskPatientForKit);
                    cmdWrapperUpdateCompany.AddInParameter("@CallerID", SqlDbType.NVarChar, changes.CallerID);
                    cmdWrapperUpdateCompany.AddInParameter("@MaxClinicalNotificationAge", SqlDbType.SmallInt, changes.MaxClinicalNotificationAge);
                    cmdWrapperUpdateCompany.AddInParameter("@MaxOrderAge", SqlDbType.SmallInt, changes.MaxOrderAge);
                    cmdWrapperUpdateCompany.AddInParameter("@NotificationLimit", SqlDbType.SmallInt, changes.NotificationLimit);
                    cmdWrapperUpdateCompany.AddInParameter("@OrderLimit", SqlDbType.SmallInt, changes.OrderLimit);
                    cmdWrapperUpdateCompany.AddInParameter("@RemindPatientsWithoutInsurance", SqlDbType.Bit, changes.RemindPatientsWithoutInsurance);
                    cmdWrapperUpdateCompany.AddInParameter("@ResupplyCycle", SqlDbType.SmallInt, changes.ResupplyCycle);
                    cmdWrapperUpdateCompany.AddInParameter("@SREnabled", SqlDbType.Bit, changes.SREnabled);
                    cmdWrapperUpdateCompany.AddInParameter("@OutreachesEnabled", SqlDbType.Bit, changes.OutreachesEnabled);
                    cmdWrapperUpdateCompany.AddInParameter("@UseMaskPrescription", SqlDbType.Bit, changes.UseMaskPrescription);
                    cmdWrapperUpdateCompany.AddInParameter("@AskPhysicianAppointment", SqlDbType.Bit, changes.AskPhysicianAppointment);
                    DBEncore.ExecuteNonQuery(cmdWrapperUpdateCompany);
                }

                // delete entries that do not have insurance providers if the option to not remind those patients
                if (!changes.RemindPatientsWithoutInsurance)
                {
                    // The disabled providers are read for the instance CompanyID, while the
                    // cleanup procedures receive changes.CompanyID. The two must name the same
                    // company for the GUIDs to line up.
                    List<SRInsuranceProvider> insuranceProviders = GetSupplyReplacementInsuranceProviders();
                    using (DataTable disabledInsuranceTable = new DataTable("udtGenGUIDs"))
                    {
                        disabledInsuranceTable.Columns.Add("GUID", typeof(System.Guid));
                        foreach (SRInsuranceProvider sRInsuranceProvider in insuranceProviders)
                        {
                            if (!sRInsuranceProvider.SREnabled)
                            {
                                DataRow row = disabledInsuranceTable.NewRow();
                                row["GUID"] = sRInsuranceProvider.InsuranceProviderGUID;
                                disabledInsuranceTable.Rows.Add(row);
                            }
                        }

                        using (ISqlCommandWrapper cmdWrapperDeletePatientInfoEntry = DBEncore.CreateCommand("sr.DeletePatientInfoEntryUsingInsuranceGUID"))
                        {
                            cmdWrapperDeletePatientInfoEntry.AddInParameter("@CompanyID", SqlDbType.SmallInt, changes.CompanyID);
                            cmdWrapperDeletePatientInfoEntry.AddInParameter("@InsuranceGUIDs", "dbo.GenGUIDs", disabledInsuranceTable);
                            // Unlike ModifyInsuranceProvidersExtInfo, each of these three cleanup
                            // calls also sends an extra bit parameter set to 1, alongside the
                            // disabled-provider GUIDs.
                            cmdWrapperDeletePatientInfoEntry.AddInParameter("@DeleteEntriesWithoutInsurance", SqlDbType.Bit, 1);
                            DBEncore.ExecuteNonQuery(cmdWrapperDeletePatientInfoEntry);
                        }
                        using (ISqlCommandWrapper cmdWrapperDeleteInactiveOutreaches = DBEncore.CreateCommand("sr.DeletePendingOutreachesUsingInsuranceGUID"))
                        {
                            cmdWrapperDeleteInactiveOutreaches.AddInParameter("@CompanyID", SqlDbType.SmallInt, changes.CompanyID);
                            cmdWrapperDeleteInactiveOutreaches.AddInParameter("@InsuranceGUIDs", "dbo.GenGUIDs", disabledInsuranceTable);
                            cmdWrapperDeleteInactiveOutreaches.AddInParameter("@DeleteOutreachesWithoutInsurance", SqlDbType.Bit, 1);
                            DBEncore.ExecuteNonQuery(cmdWrapperDeleteInactiveOutreaches);
                        }
                        using (ISqlCommandWrapper cmdWrapperResetUpcomingContactDate = DBEncore.CreateCommand("sr.ResetUpcomingContactDateUsingInsuranceGUID"))
                        {
                            cmdWrapperResetUpcomingContactDate.AddInParameter("@CompanyID", SqlDbType.SmallInt, changes.CompanyID);
                            cmdWrapperResetUpcomingContactDate.AddInParameter("@InsuranceGUIDs", "dbo.GenGUIDs", disabledInsuranceTable);
                            cmdWrapperResetUpcomingContactDate.AddInParameter("@ResetEntriesWithoutInsurance", SqlDbType.Bit, 1);
                            DBEncore.ExecuteNonQuery(cmdWrapperResetUpcomingContactDate);
                        }

                    }
                }

                DBEncore.CommitTransaction();
            }
            catch (System.Exception expUpdateCompanyExtInfo)
            {
                DBEncore.RollbackTransaction();
                throw new DataAccessException("Could not update Company extended information", expUpdateCompanyExtInfo);
            }
        }

        /// <summary>
        /// This function retrieves Supply Replacement Clinical Notifications associated with user
        /// </summary>
        public List<SRNotification> GetSupplyReplacementClinicalNotifications(int numMonths)
        {
            // Returns an empty list when nothing matches, and always reads from DBCache. Failures
            // are wrapped, and DBCache is disconnected in finally.
            List<SRNotification> notificationsList = new List<SRNotification>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetSRNotificationsByUserAndType"))
                {
                    using (DataTable notificationType = new DataTable("GenIDs"))
                    {
                        notificationType.Columns.Add("ID", typeof(SqlInt32));

                        // The clinical list requests notification type IDs 44 and 45. The order
                        // list below runs the same procedure with 42 and 43, so these IDs alone
                        // decide which list a notification appears in.
                        DataRow row1 = notificationType.NewRow();
                        DataRow row2 = notificationType.NewRow();
                        row1["ID"] = 44;
                        row2["ID"] = 45;
                        notificationType.Rows.Add(row1);
                        notificationType.Rows.Add(row2);

                        cmdWrapper.AddInParameter("@NotificationTypeIDs", "dbo.GenIDs", notificationType);
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                        cmdWrapper.AddInParameter("@NumMonths", SqlDbType.Int, numMonths);
                        using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                        {
                            while (reader.Read())
                            {
                                // The same mapping is repeated in the order variant. Note that
                                // PatientOutreachID is read as an int, separate from the outreach
                                // GUID held in NotificationText.
                                SRNotification notifications = new SRNotification()
                                {
                                    PatientID = Utility.GetSafeInt(reader["PatientID"]),
                                    PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]),
                                    PatientLastName = Utility.GetSafeString(reader["PatientLastName"]),
                                    PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]),
                                    HomePhone = Utility.GetSafeString(reader["HomePhone"]),
                                    NotificationID = Utility.GetSafeInt(reader["NotificationID"]),
                                    NotificationGUID = Utility.GetSafeGuid(reader["NotificationGUID"]),
                                    NotificationTypeID = Utility.GetSafeInt(reader[@"NotificationTypeID"]),
                                    DateCreated = Utility.GetSafeDateTime(reader[@"DateCreated"]),
                                    NotificationText = Utility.GetSafeString(reader["NotificationText"]),
                                    PatientOutreachID = Utility.GetSafeInt(reader[@"PatientOutreachID"])
                                };
                                notificationsList.Add(notifications);
                            }
                        }
                    }
                }
            }
            catch (System.Exception exGetNotifications)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Clinical Notifications", exGetNotifications);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return notificationsList;
        }

        /// <summary>
        /// This function retrieves Supply Replacement Order Notifications associated with user
        /// </summary>
        public List<SRNotification> GetSupplyReplacementOrderNotifications(int numMonths)
        {
            // Same flow as the clinical variant, including DBCache reads and disconnect in
            // finally; only the requested type IDs differ.
            List<SRNotification> notificationsList = new List<SRNotification>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetSRNotificationsByUserAndType"))
                {
                    using (DataTable notificationType = new DataTable("GenIDs"))
                    {
                        notificationType.Columns.Add("ID", typeof(SqlInt32));

                        DataRow row1 = notificationType.NewRow();
                        DataRow row2 = notificationType.NewRow();
                        // Type 42 is the one written for Ordered outcomes in
                        // UpdatePatientEligibility, so those notifications appear in this list.
                        row1["ID"] = 42;
                        row2["ID"] = 43;
                        notificationType.Rows.Add(row1);
                        notificationType.Rows.Add(row2);

                        cmdWrapper.AddInParameter("@NotificationTypeIDs", "dbo.GenIDs", notificationType);
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                        cmdWrapper.AddInParameter("@NumMonths", SqlDbType.Int, numMonths);
                        using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                        {
                            while (reader.Read())
                            {
                                SRNotification notifications = new SRNotification()
                                {
                                    PatientID = Utility.GetSafeInt(reader["PatientID"]),
                                    PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]),
                                    PatientLastName = Utility.GetSafeString(reader["PatientLastName"]),
                                    PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]),
                                    HomePhone = Utility.GetSafeString(reader["HomePhone"]),
                                    NotificationID = Utility.GetSafeInt(reader["NotificationID"]),
                                    NotificationGUID = Utility.GetSafeGuid(reader["NotificationGUID"]),
                                    NotificationTypeID = Utility.GetSafeInt(reader[@"NotificationTypeID"]),
                                    DateCreated = Utility.GetSafeDateTime(reader[@"DateCreated"]),
                                    NotificationText = Utility.GetSafeString(reader["NotificationText"]),
                                    PatientOutreachID = Utility.GetSafeInt(reader[@"PatientOutreachID"])
                                };
                                notificationsList.Add(notifications);
                            }
                        }
                    }
                }
            }
            catch (System.Exception exGetNotifications)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Order Notifications", exGetNotifications);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return notificationsList;
        }

        /// <summary>
        /// This function retrieves weekly outreach statistics for SR by Company Id & for certain start and end dates
        /// </summary>
        public List<SRWeeklyOutreachStatistics> GetWeeklyOutreachStatistics(DateTime startDate, DateTime endDate)
        {
            // Unlike the outreach details query, both dates are always sent, with no marker
            // handling. Reads come from DBCache.
            List<SRWeeklyOutreachStatistics> outreachStats = new List<SRWeeklyOutreachStatistics>();
            
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBCache.CreateCommand("SR.GetOutreachSummaryStats"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@StartDate", SqlDbType.DateTime, startDate);
                    cmdWrapper.AddInParameter("@EndDate", SqlDbType.DateTime, endDate);

                    using (IDataReader reader = DBCache.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // The column names differ from the properties: YearNum, WeekNum and
                            // WeekOf fill Year, Week and StartOfWeek, and the Outreach-prefixed
                            // counts fill Total, Available, Contacted and Connected.
                            SRWeeklyOutreachStatistics results = new SRWeeklyOutreachStatistics
                            {
                                Year = Utility.GetSafeInt(reader["YearNum"]),
                                Week = Utility.GetSafeInt(reader["WeekNum"]),
                                StartOfWeek = Utility.GetSafeDateTime(reader["WeekOf"]),
                                Orders = Utility.GetSafeInt(reader["NumOrders"]),
                                ClinicalNotifications = Utility.GetSafeInt(reader["NumClinicalNotifications"]),
                                Total = Utility.GetSafeInt(reader["OutreachTotal"]),
                                Available = Utility.GetSafeInt(reader["OutreachAvailable"]),
                                Contacted = Utility.GetSafeInt(reader["OutreachContacted"]),
                                Connected = Utility.GetSafeInt(reader["OutreachConnected"]),
                                InformationChanges = Utility.GetSafeInt(reader["PatientInfoChanges"]),
                                NumAttempts = Utility.GetSafeInt(reader["NumAttempts"])                                
                            };
                            outreachStats.Add(results);
                        }
                    }
                }
            }
            catch (System.Exception exOutreachStats)
            {
                throw new DataAccessException("Could not retrieve Company Weekly Outreach Stats", exOutreachStats);
            }
            finally
            {
                DBCache.Disconnect();
            }

            return outreachStats;
        }

        /// <summary>
        /// This function delete SR Notification information
        /// </summary>
        /// <param name="Guid notificationGUID"></param>
        /// <returns></returns> 
        public void DeleteNotification(Guid notificationGUID)
        {
            try
            {
                // Deletes the notification by its GUID, together with the instance CompanyID and
                // Username. Failures are wrapped in DataAccessException.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.DeleteSRNotification"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.VarChar, Username);
                    cmdWrapper.AddInParameter("@NotificationGUID", SqlDbType.UniqueIdentifier, notificationGUID);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                }
            }
            catch (System.Exception expDelete)
            {
                throw new DataAccessException("Could not delete notification", expDelete);
            }
        }

        /// <summary>
        /// This function returns the number of offices with the passed in GUIDs which are visible for the user and are within the provided company.
        /// </summary>
        /// <param name="officeGUIDs"></param>
        /// <returns></returns>        
        public int GetOfficesInCompanyCount(List<Guid> officeGUIDs)
        {
            try
            {
                // Sends the GUIDs as a dbo.GenGUIDs table with the instance CompanyID, and returns
                // the procedure's scalar.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetOfficesInCompanyCount"))
                {
                    using (DataTable officeIDTable = new DataTable("GenGUIDs"))
                    {
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        officeIDTable.Columns.Add("GUID", typeof(System.Guid));
                        // Each GUID becomes one row: the assignment expression yields x, which is
                        // what Rows.Add receives. ToList copies the list first, and a null list
                        // throws inside the try and is wrapped.
                        officeGUIDs.ToList().ForEach(x => officeIDTable.Rows.Add(new object[] { officeIDTable.NewRow()[0] = x }));
                        cmdWrapper.AddInParameter("@OfficeIDs", "dbo.GenGUIDs", officeIDTable);

                        // The ExecuteScalar result is unboxed straight to int, so the procedure
                        // must return an int. A NULL or another numeric type makes the cast throw,
                        // which surfaces as DataAccessException.
                        return (int)DBEncore.ExecuteScalar(cmdWrapper);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could get offices in company count.", ex);
            }
        }

        /// <summary>
        /// This function returns the number of insurance providers with the passed in GUIDs which are visible for the user and are within the provided company.
        /// </summary>
        /// <param name="insuranceProviderGUIDs"></param>
        /// <returns></returns>        
        public int GetInsuranceProvidersInCompanyCount(List<Guid> insuranceProviderGUIDs)
        {
            try
            {
                // Same shape as the office count, but the GUID table is sent as @InsuProviderIDs.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetInsuranceProvidersInCompanyCount"))
                {
                    using (DataTable insuranceProvidersIDTable = new DataTable("GenGUIDs"))
                    {
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        insuranceProvidersIDTable.Columns.Add("GUID", typeof(System.Guid));
                        insuranceProviderGUIDs.ToList().ForEach(x => insuranceProvidersIDTable.Rows.Add(new object[] { insuranceProvidersIDTable.NewRow()[0] = x }));
                        cmdWrapper.AddInParameter("@InsuProviderIDs", "dbo.GenGUIDs", insuranceProvidersIDTable);

                        return (int)DBEncore.ExecuteScalar(cmdWrapper);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could get insurance providers in company count.", ex);
            }
        }

        /// <summary>
        /// This function returns the number of patients with the passed in IDs which are visible for the user and are within the provided company.
        /// </summary>
        /// <param name="patientIDs"></param>
        /// <returns></returns>     
        public int GetUserPatientAccessCount(List<int> patientIDs)
        {
            try
            {
                // Sends the instance CompanyID and Username, plus the IDs as a dbo.GenIDs table.
                // The result is unboxed to int like the other counts.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetUserPatientAccessCount"))
                {
                    using (DataTable patientIDTable = new DataTable("GenIDs"))
                    {
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        cmdWrapper.AddInParameter("@Username", SqlDbType.VarChar, Username);
                        patientIDTable.Columns.Add("ID", typeof(System.Int32));
                        patientIDs.ToList().ForEach(x => patientIDTable.Rows.Add(new object[] { patientIDTable.NewRow()[0] = x }));
                        cmdWrapper.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIDTable);

                        return (int)DBEncore.ExecuteScalar(cmdWrapper);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could get patient access count.", ex);
            }

        }

        /// <summary>
        /// This function returns the number of patients with the passed in GUIDs which are visible for the user and are within the provided company.
        /// </summary>
        /// <param name="patientGUIDs"></param>
        /// <returns></returns>     
        public int GetUserPatientAccessCount(List<Guid> patientGUIDs)
        {
            try
            {
                // GUID counterpart of the ID-based count: same parameters, but the patients travel
                // as a dbo.GenGUIDs table to a separate procedure.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetUserPatientAccessCountUsingGUID"))
                {
                    using (DataTable patientGUIDTable = new DataTable("GenGUIDs"))
                    {
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        cmdWrapper.AddInParameter("@Username", SqlDbType.VarChar, Username);
                        patientGUIDTable.Columns.Add("GUID", typeof(System.Guid));
                        patientGUIDs.ToList().ForEach(x => patientGUIDTable.Rows.Add(new object[] { patientGUIDTable.NewRow()[0] = x }));
                        cmdWrapper.AddInParameter("@PatientGUIDs", "dbo.GenGUIDs", patientGUIDTable);

                        return (int)DBEncore.ExecuteScalar(cmdWrapper);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could get patient access count using GUIDs.", ex);
            }

        }

        /// <summary>
        /// This function returns the patientIDs for the patient GUIDs are visible for the user and are within the provided company.
        /// </summary>
        /// <param name="patientGUIDs"></param>
        /// <returns></returns>     
        public List<SRPatient> GetPatientIDsUsingGuids(List<Guid> patientGUIDs)
        {
            try
            {
                // Returns one SRPatient per row the procedure yields, pairing PatientGUID with
                // PatientID in reader order. Unlike the count methods, it disconnects DBEncore in
                // finally.
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetUserPatientIdsUsingGuids"))
                {
                    using (DataTable patientGUIDTable = new DataTable("GenGUIDs"))
                    {
                        cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                        cmdWrapper.AddInParameter("@Username", SqlDbType.VarChar, Username);
                        patientGUIDTable.Columns.Add("GUID", typeof(System.Guid));
                        // ForEach is called on patientGUIDs directly, without the ToList copy the
                        // count methods make. A null list still throws inside the try and is
                        // wrapped.
                        patientGUIDs.ForEach(x => patientGUIDTable.Rows.Add(new object[] { patientGUIDTable.NewRow()[0] = x }));
                        cmdWrapper.AddInParameter("@PatientGUIDs", "dbo.GenGUIDs", patientGUIDTable);
                        var result = new List<SRPatient>();
                        using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                        {                            
                            while (reader.Read())
                            {
                                result.Add(new SRPatient
                                {
                                    PatientGUID = Utility.GetSafeGuid(reader["PatientGUID"]),
                                    PatientID = Utility.GetSafeInt(reader["PatientID"])
                                });
                            }
                        }
                        return result;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could get patient ids using Guids.", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
        }


        /// <summary>
        /// Queries by the companyID argument and by equipmentType passed as its int value. Each
        /// item is tagged with the requested equipmentType, and the list is empty when nothing
        /// matches.
        /// </summary>
        public List<SREquipment> GetEquipmentList(int companyID, EquipmentType equipmentType)
        {
            var equipmentList = new List<SREquipment>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetEquipmentByCompanyAndType"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmdWrapper.AddInParameter("@EquipmentTypeID", SqlDbType.Int, (int)equipmentType);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            var equipment = new SREquipment
                            {
                                EquipmentID = Utility.GetSafeInt(reader["EquipmentID"]),
                                EquipmentGuid = Utility.GetSafeGuid(reader["EquipmentGUID"]),
                                Description = Utility.GetSafeString(reader["Description"]),
                                IsObtedex = Utility.GetSafeBoolean(reader["IsObtedex"]),
                                CompanyID = CompanyID,
                                EquipmentType = equipmentType
                            };
                            equipmentList.Add(equipment);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The message includes both the equipment type and the companyID argument, to
                // identify the failed lookup.
                throw new DataAccessException(string.Format("Could get EquipmentList of EquipmentType = {0} for CompanyID = {1}", equipmentType, companyID), ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }
            return equipmentList;
        }

        public void UpdateEquipments(int companyID, List<SREquipment> equipments)
        {
            try
            {
                // Every row takes the companyID argument, whatever CompanyID the equipment objects
                // carry. Only EquipmentID and IsObtedex are sent with it. CompanyID is Int16, so a
                // value above 32767 fails when the row is filled.
                using (DataTable equipmentsTable = new DataTable("udtEquipment"))
                {
                    equipmentsTable.Columns.Add("CompanyID", typeof(System.Int16));
                    equipmentsTable.Columns.Add("EquipmentID", typeof(System.Int32));
                    equipmentsTable.Columns.Add("IsObtedex", typeof(System.Boolean));

                    foreach (SREquipment sREquipment in equipments)
                    {
                        DataRow row;
                        row = equipmentsTable.NewRow();
                        row["CompanyID"] = companyID;
                        row["EquipmentID"] = sREquipment.EquipmentID;
                        row["IsObtedex"] = sREquipment.IsObtedex;

                        equipmentsTable.Rows.Add(row);
                    }

                    using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.UpdateEquipment"))
                    {
                        cmdWrapper.AddInParameter("@EquipmentsInfo", "sr.udtEquipment", equipmentsTable);
                        DBEncore.ExecuteNonQuery(cmdWrapper);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could get update Equipments with IsObtedex values.", ex);
            }
        }

        public SRMedicareSurveyResponse GetMedicareSurveyByPatientOutreachGUID(Guid PatientOutreachGUID)
        {
            // When no row matches the outreach GUID, the caller gets a default
            // SRMedicareSurveyResponse rather than null. Only the first row is read.
            SRMedicareSurveyResponse medicareSurvey = new SRMedicareSurveyResponse();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetMedicareSurveyByPatientOutreachGUID"))
                {
                    cmdWrapper.AddInParameter("@PatientOutreachGUID", SqlDbType.UniqueIdentifier, PatientOutreachGUID);
                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        if (reader.Read())
                        {
                            // The columns map to differently named properties, for example
                            // AllSuppliesDysfunctional to AllSuppliesBad. All the answers are read
                            // as nullable booleans.
                            medicareSurvey.UnopenedSupplies = Utility.GetSafeNullableBoolean(reader["UnopenedSupplies"]);
                            medicareSurvey.AllSuppliesBad = Utility.GetSafeNullableBoolean(reader["AllSuppliesDysfunctional"]);
                            medicareSurvey.MaskAndHeadgearBad = Utility.GetSafeNullableBoolean(reader["MaskHeadgearDysfunctional"]);
                            medicareSurvey.CushionsAndPillowsBad = Utility.GetSafeNullableBoolean(reader["CushionsPillowsDysfunctional"]);
                            medicareSurvey.TubingBad = Utility.GetSafeNullableBoolean(reader["TubingDysfunctional"]);
                            medicareSurvey.FilterBad = Utility.GetSafeNullableBoolean(reader["FilterDysfunctional"]);
                            medicareSurvey.OtherSupplies = Utility.GetSafeNullableBoolean(reader["OtherSupplies"]);
                            medicareSurvey.PatientOutreachGUID = Utility.GetSafeGuid(reader["PatientOutreachGUID"]);
                        }
                    }
                }
            }
            catch (System.Exception expMedicareSurvey)
            {
                throw new DataAccessException("Could not retrieve Medicare Survey Responses", expMedicareSurvey);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return medicareSurvey;
        }

        public List<SRInsuranceProvider> GetSupplyReplacementInsuranceProviders(int companyId)
        {
            // Same procedure and column mapping as the parameterless overload, but for the
            // companyId argument. Each provider is tagged with that argument instead of the
            // instance CompanyID.
            List<SRInsuranceProvider> sRInsuranceProviderList = new List<SRInsuranceProvider>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetInsuranceProvidersByCompanyIDs"))
                {
                    using (DataTable companyTable = new DataTable("GenIDs"))
                    {

                        companyTable.Columns.Add("ID", typeof(SqlInt32));

                        DataRow row = companyTable.NewRow();
                        row["ID"] = companyId;
                        companyTable.Rows.Add(row);
                        cmdWrapper.AddInParameter("@CompanyIDs", "dbo.GenIDs", companyTable);

                        using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                        {
                            while (reader.Read())
                            {
                                SRInsuranceProvider sRInsuranceProvider = new SRInsuranceProvider();
                                sRInsuranceProvider.CompanyID = companyId;
                                sRInsuranceProvider.InsuranceProviderGUID = Utility.GetSafeGuid(reader["InsuranceProviderGUID"]);
                                sRInsuranceProvider.InsuranceProviderName = Utility.GetSafeString(reader["Name"]);
                                sRInsuranceProvider.PlanName = Utility.GetSafeString(reader["PlanName"]);
                                sRInsuranceProvider.SREnabled = Utility.GetSafeBoolean(reader["SREnabled"]);
                                sRInsuranceProvider.ResupplyCycle = Utility.GetSafeInt(reader["ResupplyCycle"]);
                                sRInsuranceProvider.IsMedicareProvider = Utility.GetSafeBoolean(reader["IsMedicareProvider"]);
                                sRInsuranceProvider.AskUnopenedSupplies = Utility.GetSafeBoolean(reader["AskUnopenedSupplies"]);
                                sRInsuranceProvider.AskGenericSupplyQuestion = Utility.GetSafeBoolean(reader["AskGenericSupplyQuestion"]);
                                sRInsuranceProvider.AskMaskHeadgearQuestion = Utility.GetSafeBoolean(reader["AskMaskHeadgearQuestion"]);
                                sRInsuranceProvider.AskCushionPillowQuestion = Utility.GetSafeBoolean(reader["AskCushionPillowQuestion"]);
                                sRInsuranceProvider.AskTubingQuestion = Utility.GetSafeBoolean(reader["AskTubingQuestion"]);
                                sRInsuranceProvider.AskFilterQuestion = Utility.GetSafeBoolean(reader["AskFilterQuestion"]);
                                sRInsuranceProvider.AskSpecificSupplyQuestion = Utility.GetSafeBoolean(reader["AskSpecificSupplyQuestion"]);
                                sRInsuranceProviderList.Add(sRInsuranceProvider);
                            }
                        }
                    }
                }
            }
            catch (System.Exception expGetSRInsuranceProvider)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Company InsuranceProvider", expGetSRInsuranceProvider);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return sRInsuranceProviderList;
        }

        /// <summary>
        /// This function gets all insurance providers for the company and the default providers (CompanyID = -1)
        /// with a label combining the insurance provider name and the plan name.
        /// </summary>
        /// <returns></returns>
        public List<SRInsuranceProvider> GetSupplyReplacementInsuranceProvidersWithOutSettings()
        {
            // Only the ID, the GUID and a combined label are filled; the SR settings fields are
            // not read.
            List<SRInsuranceProvider> sRInsuranceProviderList = new List<SRInsuranceProvider>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetInsuranceProvidersByCompanyIDsWithOutSettings"))
                {
                    using (DataTable companyTable = new DataTable("GenIDs"))
                    {

                        companyTable.Columns.Add("ID", typeof(SqlInt32));

                        DataRow row = companyTable.NewRow();
                        row["ID"] = CompanyID;
                        companyTable.Rows.Add(row);

                        // A second row asks for the -1 provider set, so the result mixes the
                        // company's providers with those rows, each tagged with the instance
                        // CompanyID.
                        DataRow rowCompanyIDNeg1 = companyTable.NewRow();
                        rowCompanyIDNeg1["ID"] = -1;
                        companyTable.Rows.Add(rowCompanyIDNeg1);
                        cmdWrapper.AddInParameter("@CompanyIDs", "dbo.GenIDs", companyTable);

                        using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                        {
                            while (reader.Read())
                            {
                                // The label joins the name and plan with " - ". For example, name
                                // "Acme" with plan "Gold" gives "Acme - Gold", while an empty or
                                // null plan leaves just "Acme".
                                string insuranceProviderDesc = Utility.GetSafeString(reader["Name"]);
                                string planName = Utility.GetSafeString(reader["PlanName"]);

                                if (!string.IsNullOrEmpty(planName))
                                {
                                    insuranceProviderDesc += " - " + planName;
                                }

                                SRInsuranceProvider sRInsuranceProvider = new SRInsuranceProvider();
                                sRInsuranceProvider.CompanyID = CompanyID;
                                sRInsuranceProvider.InsuranceProviderID = Utility.GetSafeInt(reader["InsuranceProviderID"]);
                                sRInsuranceProvider.InsuranceProviderGUID = Utility.GetSafeGuid(reader["InsuranceProviderGUID"]);
                                sRInsuranceProvider.ProviderPlan = insuranceProviderDesc;
                                sRInsuranceProviderList.Add(sRInsuranceProvider);
                            }
                        }
                    }
                }
            }
            catch (System.Exception expGetSRInsuranceProvider)
            {
                throw new DataAccessException("Could not retrieve Supply Replacement Company InsuranceProvider", expGetSRInsuranceProvider);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return sRInsuranceProviderList;
        }
        public bool AddUpdateQueueMaskPrescription(SRPatientMaskPrescription prescription, int orderID, string username, int queueID = 0)
        {
            // Returns true once ExecuteNonQuery completes. Any failure throws DataAccessException,
            // so the method never returns false. A queueID of 0, the default, is sent as is.
            bool success = false;
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.InsertUpdateMaskQueue"))
                {
                    cmdWrapper.AddInParameter("@UserName", SqlDbType.NVarChar, username);
                    cmdWrapper.AddInParameter("@OrderID", SqlDbType.BigInt, orderID);
                    // The prescription's PatientID property holds a GUID, which GetQueueItems
                    // fills from the PatientGUID column, so it is sent as @PatientGUID.
                    cmdWrapper.AddInParameter("@PatientGUID", SqlDbType.UniqueIdentifier, prescription.PatientID);
                    cmdWrapper.AddInParameter("@PrescriptionDate", SqlDbType.DateTime, prescription.PrescriptionDate);
                    cmdWrapper.AddInParameter("@EquipmentID", SqlDbType.Int, prescription.EquipmentID);
                    cmdWrapper.AddInParameter("@EquipmentDesc", SqlDbType.NVarChar, prescription.EquipmentDesc);
                    cmdWrapper.AddInParameter("@EquipmentGUID", SqlDbType.UniqueIdentifier, prescription.EquipmentGUID);
                    cmdWrapper.AddInParameter("@QueueID", SqlDbType.Int, queueID);

                    DBEncore.ExecuteNonQuery(cmdWrapper);
                    success = true;

                }
            }
            catch (System.Exception expUpdatePrescription)
            {
                throw new DataAccessException("Could not insert or update mask in queue", expUpdatePrescription);
            }

            return success;
        }

        public bool DeleteQueueMask(int queueID)
        {
            // Like AddUpdateQueueMaskPrescription, this returns true or throws, and never returns
            // false.
            bool success = false;
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.DeleteMaskFromMaskQueue"))
                {
                    cmdWrapper.AddInParameter("@queueID", SqlDbType.Int, queueID);
                    DBEncore.ExecuteNonQuery(cmdWrapper);
                    success = true;
                }
            }
            catch (System.Exception expUpdatePrescription)
            {
                throw new DataAccessException("Could not delete mask from queue", expUpdatePrescription);
            }
            return success;
        }

        public List<SRPatientMaskPrescription> GetQueueItems(int companyID, int orderID)
        {
            // Returns an empty list when the queue has no items for companyID and orderID.
            // DBEncore is disconnected in finally.
            List<SRPatientMaskPrescription> prescriptions = new List<SRPatientMaskPrescription>();
            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("sr.GetMasksFromMaskQueue"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    cmdWrapper.AddInParameter("@OrderID", SqlDbType.Int, orderID);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // The Username column fills Requestedby, and PatientGUID fills the
                            // GUID-typed PatientID property, mirroring how
                            // AddUpdateQueueMaskPrescription sends it.
                            var prescription = new SRPatientMaskPrescription
                            {
                                QueueID = Utility.GetSafeInt(reader["QueueID"]),
                                Requestedby = Utility.GetSafeString(reader["Username"]),
                                PatientID = Utility.GetSafeGuid(reader["PatientGUID"]),
                                PrescriptionDate = Utility.GetSafeDateTime(reader["PrescriptionDate"]),
                                EquipmentID = Utility.GetSafeInt(reader["EquipmentID"]),
                                EquipmentDesc = Utility.GetSafeString(reader["EquipmentDesc"]),
                                EquipmentGUID = Utility.GetSafeGuid(reader["EquipmentGUID"])
                            };
                            prescriptions.Add(prescription);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not get masks from mask queue.", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return prescriptions;

        }
        

        /// <summary>
        /// This function retrieves ineligible patients for SR by Company Id & patient search type
        /// </summary>
        public List<SRIneligiblePatient> GetIneligiblePatients(PatientSearchType patientFilter)
        {
            // Always reads from DBEncore, keyed by the instance CompanyID, Username and the search
            // filter, and returns an empty list when nothing matches.
            List<SRIneligiblePatient> results = new List<SRIneligiblePatient>();

            try
            {
                using (ISqlCommandWrapper cmdWrapper = DBEncore.CreateCommand("SR.GetIneligiblePatients"))
                {
                    cmdWrapper.AddInParameter("@CompanyID", SqlDbType.Int, CompanyID);
                    cmdWrapper.AddInParameter("@Username", SqlDbType.NVarChar, Username);
                    cmdWrapper.AddInParameter("@SearchType", SqlDbType.NVarChar, patientFilter);

                    using (IDataReader reader = DBEncore.GetDataReader(cmdWrapper))
                    {
                        while (reader.Read())
                        {
                            // LastInteraction fills LastInteractionOrOrderDate, and Active fills
                            // IsPatientStateActive. OfficeName goes into Office.
                            var patient = new SRIneligiblePatient
                            {
                                PatientUUID = Utility.GetSafeString(reader["PatientUUID"]),
                                PatientFirstName = Utility.GetSafeString(reader["PatientFirstName"]),
                                PatientMiddleName = Utility.GetSafeString(reader["PatientMiddleName"]),
                                PatientLastName = Utility.GetSafeString(reader["PatientLastName"]),
                                SetupDate = Utility.GetSafeDateTime(reader["SetupDate"]),
                                PrimaryInsuranceProviderName = Utility.GetSafeString(reader["PrimaryInsuranceProviderName"]),
                                PrimaryInsurancePlanName = Utility.GetSafeString(reader["PrimaryInsurancePlanName"]),
                                InsuranceEnabled = Utility.GetSafeBoolean(reader["InsuranceEnabled"]),
                                Office = Utility.GetSafeString(reader["OfficeName"]),
                                OfficeEnabled = Utility.GetSafeBoolean(reader["OfficeEnabled"]),
                                LastInteractionOrOrderDate = Utility.GetSafeDateTime(reader["LastInteraction"]),
                                IsPatientStateActive = Utility.GetSafeBoolean(reader["Active"])
                            };

                            results.Add(patient);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Could not retrieve ineligible patients", ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return results;
        }
    }
}
