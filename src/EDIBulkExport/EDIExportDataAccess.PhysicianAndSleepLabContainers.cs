/*
 * Reads one company's physicians, sleep labs, sleep lab mappings and insurance provider mappings
 * from SQL Server as data container lists for bulk EDI export. Each public method picks its SQL
 * and its row mapper by database schema version: 2.1 and 2.2 take one path, 2.3 and later take
 * another whose queries also read an ExternalID column, and any other version raises
 * DataAccessException. ID lists are sent as table-valued parameters of type dbo.GenIDs, built by
 * Utility.GetTableFromIDS. Every method runs a single command on DBEncore, hands the reader to a
 * Populate method, wraps any exception with the company ID, and calls DBEncore.Disconnect in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface.EPBulkExport;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using Encore.EDI.DataContainers.EDIClient;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.People;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {

        /// <summary>
        /// Retrieves the physicians of the company that are referenced by its patients or prescriptions.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns></returns>
        public IList<Physician> GetAllPhysicianDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Stays null until a version branch assigns the mapper's result; every failure path
            // ends in a throw, so the return below only runs once a branch has assigned it.
            IList<Physician> container = null;
            try
            {
                // Major 2 with minor 1 or 2 selects the older query and mapper; major 2 with minor
                // 3 or more, or any major above 2, selects the newer one. For example, 2.3 and 3.0
                // both take the second branch, while 2.0 or 1.5 match neither and reach the throw
                // in the else.
                if ((dbMajorVersion == 2) && ((dbMinorVersion == 1) || (dbMinorVersion == 2)))
                {
                    //get full list of physician datacontainers
                    string strCmd =
                                @"CREATE TABLE #temp
                                                                 (
	                                                                id INT,
	                                                                upin NVARCHAR(50)
                                                                 )

                                                                 INSERT INTO #temp(id, upin)	
		                                                                SELECT  DISTINCT PhysicianID, UPIN 
				                                                                FROM    Physician
					                                                                 INNER JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.SleepDrID
						                                                                AND Patient.CompanyID = @CompanyID
                                                                 INSERT INTO #temp(id, upin)	
		                                                                SELECT  DISTINCT PhysicianID, UPIN  
				                                                                FROM    Physician
					                                                                 INNER JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.PCPID
						                                                                and Patient.CompanyID = @CompanyID
                                                                 INSERT INTO #temp(id, upin)
		                                                                SELECT  DISTINCT PhysicianID, UPIN 
				                                                                FROM    Physician
					                                                                 INNER JOIN Prescriptions WITH(NOLOCK) ON Physician.PhysicianID = Prescriptions.PrescribedBy
						                                                                and Prescriptions.CompanyID = @CompanyID
					                                                                 INNER JOIN Interaction WITH(NOLOCK) ON Prescriptions.InteractionID = Interaction.InteractionID
						                                                                and Interaction.CompanyID = @CompanyID
                                                                 SELECT DISTINCT Person.Deleted, ContactInformation.Address1, ContactInformation.Address2,
			                                                                ContactInformation.City, ContactInformation.Country, ContactInformation.Email,
			                                                                Person.PersonGUID as PhysicianGUID, ContactInformation.Fax, Person.FirstName,
			                                                                Physician.GroupPractice, Physician.HospitalAffiliation, Person.LastName,
			                                                                Person.DateUpdated as LastUpdateTime, Person.MiddleName, ContactInformation.PostalCode,
			                                                                PhysicianSpecialty.Description as SpecialtyDescription, ContactInformation.State,	
			                                                                Person.Title, Physician.UPIN, ContactInformation.URL, ContactInformation.WorkPhone,
                                                                            Physician.SpecialtyID
                                                                 FROM Person WITH (NOLOCK)
                                                                        INNER JOIN Physician WITH (NOLOCK) ON Person.PersonID = Physician.PhysicianID
    	                                                                INNER JOIN #temp WITH(NOLOCK) ON Person.PersonID = #temp.id
                                                                        INNER JOIN CompanyPhysicians WITH (NOLOCK) ON Physician.PhysicianID = CompanyPhysicians.PersonID
                                                                        LEFT OUTER JOIN PhysicianSpecialty WITH (NOLOCK) ON Physician.SpecialtyID = PhysicianSpecialty.SpecialtyID
		                                                                LEFT OUTER JOIN ContactInformation  WITH (NOLOCK) ON Person.CompanyID = ContactInformation.CompanyID
					                                                                AND Person.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE CompanyPhysicians.CompanyID = @CompanyID

                                                                 DROP TABLE #temp";

                    // The batch first fills #temp with the IDs of physicians who are a company
                    // patient's SleepDrID, a company patient's PCPID, or the PrescribedBy of a
                    // company prescription that has a company interaction. Each INSERT is DISTINCT
                    // only within itself, so a physician who is both a sleep doctor and a PCP is
                    // inserted twice, and the final SELECT DISTINCT merges the identical rows this
                    // produces. The final query keeps only physicians linked to the company in
                    // CompanyPhysicians; the two left joins keep physicians without a specialty or
                    // contact record, with nulls in those columns. #temp is dropped at the end of
                    // the same batch.
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                    {
                        // The same @CompanyID value scopes all three inserts and the final WHERE,
                        // so a single parameter covers the whole batch.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // The reader and the command are disposed by their using blocks before the
                        // finally block calls Disconnect.
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // This branch's select list has no CompanyPhysicians.ExternalID, and
                            // its reader goes to PopulatePhysician; the newer branch adds that
                            // column and uses PopulatePhysician2, so a column change in one query
                            // goes with the mapper in the same branch.
                            container = PopulatePhysician(reader);
                        }
                    }
                }
                else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    //get full list of physician datacontainers
                    string strCmd =
                                @"CREATE TABLE #temp
                                                                 (
	                                                                id INT,
	                                                                upin NVARCHAR(50)
                                                                 )

                                                                 INSERT INTO #temp(id, upin)	
		                                                                SELECT  DISTINCT PhysicianID, UPIN 
				                                                                FROM    Physician
					                                                                 JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.SleepDrID
						                                                                AND Patient.CompanyID = @CompanyID
                                                                 INSERT INTO #temp(id, upin)	
		                                                                SELECT  DISTINCT PhysicianID, UPIN  
				                                                                FROM    Physician
					                                                                 JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.PCPID
						                                                                and Patient.CompanyID = @CompanyID
                                                                 INSERT INTO #temp(id, upin)
		                                                                SELECT  DISTINCT PhysicianID, UPIN 
				                                                                FROM    Physician
					                                                                 JOIN Prescriptions WITH(NOLOCK) ON Physician.PhysicianID = Prescriptions.PrescribedBy
						                                                                and Prescriptions.CompanyID = @CompanyID
					                                                                 JOIN Interaction WITH(NOLOCK) ON Prescriptions.InteractionID = Interaction.InteractionID
						                                                                and Interaction.CompanyID = @CompanyID
                                                                 SELECT DISTINCT Person.Deleted, ContactInformation.Address1, ContactInformation.Address2,
			                                                                ContactInformation.City, ContactInformation.Country, ContactInformation.Email,
			                                                                Person.PersonGUID as PhysicianGUID, ContactInformation.Fax, Person.FirstName,
			                                                                Physician.GroupPractice, Physician.HospitalAffiliation, Person.LastName,
			                                                                Person.DateUpdated as LastUpdateTime, Person.MiddleName, ContactInformation.PostalCode,
			                                                                PhysicianSpecialty.Description as SpecialtyDescription, ContactInformation.State,	
			                                                                Person.Title, Physician.UPIN, ContactInformation.URL, ContactInformation.WorkPhone,
                                                                            Physician.SpecialtyID, CompanyPhysicians.ExternalID
                                                                 FROM Person WITH (NOLOCK)
                                                                        JOIN Physician WITH (NOLOCK) ON Person.PersonID = Physician.PhysicianID
    	                                                                JOIN #temp WITH(NOLOCK) ON Person.PersonID = #temp.id
                                                                        JOIN CompanyPhysicians WITH (NOLOCK) ON Physician.PhysicianID = CompanyPhysicians.PersonID
                                                                        LEFT OUTER JOIN PhysicianSpecialty WITH (NOLOCK) ON Physician.SpecialtyID = PhysicianSpecialty.SpecialtyID
		                                                                LEFT OUTER JOIN ContactInformation  WITH (NOLOCK) ON Person.CompanyID = ContactInformation.CompanyID
					                                                                AND Person.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE CompanyPhysicians.CompanyID = @CompanyID

                                                                 DROP TABLE #temp";

                    // Same batch as the older branch, written with plain JOIN, which T-SQL treats
                    // as INNER JOIN, plus CompanyPhysicians.ExternalID in the select list. Because
                    // that column comes from the joined CompanyPhysicians row, two
                    // CompanyPhysicians rows for one physician and company with different
                    // ExternalID values give two rows even after DISTINCT.
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                    {
                        // Bound once and read by every statement of the batch, as in the older
                        // branch.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // Disposed by the using block before Disconnect runs in finally.
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // PopulatePhysician2 receives the result set that includes ExternalID.
                            container = PopulatePhysician2(reader);
                        }
                    }
                }
                else
                    throw new Encore.Exception.DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
            }
            catch (System.Exception e)
            {
                // Catches everything raised in the try, including the unsupported-version
                // DataAccessException and any SQL error, and rethrows it as a new
                // DataAccessException with the company ID in the message and the original as the
                // inner exception. For version 2.0, the caller sees this outer message with the
                // version message inside.
                throw new Encore.Exception.DataAccessException("Unable to retrieve physician list for company Id :" + companyID, e);
            }
            finally
            {
                // Runs on success and on failure, after the using blocks have closed the reader
                // and command.
                DBEncore.Disconnect();
            }

            // Reached only when no exception was thrown, so container holds the mapper's result.
            return container;
        }

        /// <summary>
        /// Retrieves the given physicians of the company.
        /// </summary>
        /// <param name="physicianIDs"></param>
        /// <param name="companyID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns></returns>
        public IList<Physician> GetPhysicianDataContainers(IList<int> physicianIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Assigned only inside a version branch; every other path throws.
            IList<Physician> container = null;
            try
            {
                // Same version split as GetAllPhysicianDataContainers: 2.1 and 2.2 here, 2.3 and
                // later next, anything else throws and is wrapped by the catch.
                if ((dbMajorVersion == 2) && ((dbMinorVersion == 1) || (dbMinorVersion == 2)))
                {
                    // The IDs become a DataTable, passed with the name "Offices" and the column
                    // name "ID"; the query joins on physicianIDtable.ID, so that column name and
                    // the join stay in step. An empty list gives an empty table, the join then
                    // returns no rows, and the mapper receives an empty reader.
                    DataTable physicianIdsDataTable = Utility.GetTableFromIDS(physicianIDs, "Offices", "ID");
                    // Returns one row per requested ID that is a Person, a Physician and linked to
                    // the company in CompanyPhysicians; IDs failing any of these joins are dropped
                    // without error. A duplicated ID such as [7, 7, 9] joins twice for 7, and
                    // DISTINCT merges the identical rows.
                    string strCmd =
                                @"SELECT  DISTINCT Person.Deleted, ContactInformation.Address1, ContactInformation.Address2,
			                                                     ContactInformation.City, ContactInformation.Country, ContactInformation.Email,
			                                                     Person.PersonGUID as PhysicianGUID, ContactInformation.Fax, Person.FirstName,
			                                                     Physician.GroupPractice, Physician.HospitalAffiliation, Person.LastName,
			                                                     Person.DateUpdated as LastUpdateTime, Person.MiddleName, ContactInformation.PostalCode,
			                                                     PhysicianSpecialty.Description  as SpecialtyDescription, ContactInformation.State,	
			                                                     Person.Title, Physician.UPIN, ContactInformation.URL, ContactInformation.WorkPhone,
                                                                 Physician.SpecialtyID
                                                                 FROM Person WITH (NOLOCK)
		                                                         JOIN @PhysicianIDs physicianIDtable ON physicianIDtable.ID = Person.PersonID
                                                                 JOIN Physician WITH (NOLOCK) ON Person.PersonID = Physician.PhysicianID
                                                                 JOIN CompanyPhysicians WITH (NOLOCK) ON Physician.PhysicianID = CompanyPhysicians.PersonID
                                                                 LEFT OUTER JOIN PhysicianSpecialty WITH (NOLOCK) ON Physician.SpecialtyID = PhysicianSpecialty.SpecialtyID
		                                                         LEFT OUTER JOIN ContactInformation  WITH (NOLOCK) ON Person.CompanyID = ContactInformation.CompanyID
					                                                 AND Person.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE CompanyPhysicians.CompanyID = @CompanyID";

                    // The command carries two parameters, the company scalar and the ID table.
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                    {
                        // Limits results to physicians whose CompanyPhysicians row belongs to this
                        // company.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // Sent as a table-valued parameter of the user-defined type dbo.GenIDs,
                        // which the database must define for the command to run.
                        command.AddInParameter("@PhysicianIDs", "dbo.GenIDs", physicianIdsDataTable);

                        // Disposed by the using block before Disconnect in finally.
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // The older select list has no ExternalID and goes to
                            // PopulatePhysician.
                            container = PopulatePhysician(reader);
                        }
                    }
                }
                else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // Builds the ID table the same way as the older branch, with the same "ID"
                    // column the join reads.
                    DataTable physicianIdsDataTable = Utility.GetTableFromIDS(physicianIDs, "Offices", "ID");
                    // Same filter and joins as the older query; only CompanyPhysicians.ExternalID
                    // is added to the select list.
                    string strCmd =
                                @"SELECT  DISTINCT Person.Deleted, ContactInformation.Address1, ContactInformation.Address2,
			                                                     ContactInformation.City, ContactInformation.Country, ContactInformation.Email,
			                                                     Person.PersonGUID as PhysicianGUID, ContactInformation.Fax, Person.FirstName,
			                                                     Physician.GroupPractice, Physician.HospitalAffiliation, Person.LastName,
			                                                     Person.DateUpdated as LastUpdateTime, Person.MiddleName, ContactInformation.PostalCode,
			                                                     PhysicianSpecialty.Description  as SpecialtyDescription, ContactInformation.State,	
			                                                     Person.Title, Physician.UPIN, ContactInformation.URL, ContactInformation.WorkPhone,
                                                                 Physician.SpecialtyID, CompanyPhysicians.ExternalID
                                                                 FROM Person WITH (NOLOCK)
		                                                         JOIN @PhysicianIDs physicianIDtable ON physicianIDtable.ID = Person.PersonID
                                                                 JOIN Physician WITH (NOLOCK) ON Person.PersonID = Physician.PhysicianID
                                                                 JOIN CompanyPhysicians WITH (NOLOCK) ON Physician.PhysicianID = CompanyPhysicians.PersonID
                                                                 LEFT OUTER JOIN PhysicianSpecialty WITH (NOLOCK) ON Physician.SpecialtyID = PhysicianSpecialty.SpecialtyID
		                                                         LEFT OUTER JOIN ContactInformation  WITH (NOLOCK) ON Person.CompanyID = ContactInformation.CompanyID
					                                                 AND Person.ContactInformationID = ContactInformation.ContactInformationID
                                                                 WHERE CompanyPhysicians.CompanyID = @CompanyID";

                    // Same command setup as the older branch; only the SQL text and the mapper
                    // differ.
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                    {
                        // Scopes the CompanyPhysicians filter to the requested company.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // Same dbo.GenIDs table-valued parameter as the older branch.
                        command.AddInParameter("@PhysicianIDs", "dbo.GenIDs", physicianIdsDataTable);

                        // Closed before the finally block disconnects.
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // PopulatePhysician2 receives the column set that includes ExternalID.
                            container = PopulatePhysician2(reader);
                        }
                    }
                }
                else
                    throw new Encore.Exception.DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
            }
            catch (System.Exception e)
            {
                // Every exception from the try, the version error included, is rethrown as a
                // DataAccessException naming the company, with the cause as inner exception.
                throw new Encore.Exception.DataAccessException("Unable to retrieve physician data container list for company Id :" + companyID, e);
            }
            finally
            {
                // Disconnects whether the query succeeded or failed.
                DBEncore.Disconnect();
            }

            // Only reached on success.
            return container;
        }

        /// <summary>
        /// Maps the given patients to sleep lab facility records for the company. The SQL text
        /// comes from GetSleepLabMappingListQuery and the mapper is picked by the same version
        /// split as the other methods.
        /// </summary>
        public IList<FacilityMapping> GetSleepLabMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Filled by one of the two mappers; unsupported versions throw instead.
            IList<FacilityMapping> container = null;
            try
            {
                // The patient IDs become a table passed with the names "Patients" and "ID" and
                // sent as the @PatientIDs table-valued parameter.
                DataTable patientIdsDataTable = Utility.GetTableFromIDS(patientIDs, "Patients", "ID");
                // The query text depends on the version. Unlike the physician and insurance
                // methods, the version is tested only after the command has run, so for any
                // version this helper is called and its text executed before a mapper is chosen.
                string strCmd = GetSleepLabMappingListQuery(dbMajorVersion, dbMinorVersion);

                // The SQL comes from the helper, while the parameter names are bound here, so both
                // must use @CompanyID and @PatientIDs.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                {
                    // Company scope for the helper's query.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // Patient list as a dbo.GenIDs table-valued parameter.
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIdsDataTable);

                    // The version branch below reads from this open reader, so the mapper choice
                    // happens while the command's results are live.
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The older mapper also receives the version numbers and the newer one
                        // does not. With an unsupported version such as 2.0 the throw here is
                        // caught below and wrapped again, so the caller sees the sleep lab mapping
                        // message with the version message inside.
                        if ((dbMajorVersion == 2) && ((dbMinorVersion == 1) || (dbMinorVersion == 2)))
                            container = PopulateFacilityMapping(reader, dbMajorVersion, dbMinorVersion);
                        else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                            container = PopulateFacilityMapping2(reader);
                        else
                            throw new Encore.Exception.DataAccessException("Unsupported database version found while retrieving Sleep lab mapping list");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Wraps any failure, including the version error above, with the company ID,
                // keeping the original as inner exception.
                throw new Encore.Exception.DataAccessException("Unable to retrieve sleep lab mapping list for company Id :" + companyID, e);
            }
            finally
            {
                // Runs after the using blocks have disposed the reader and command, on both
                // success and failure.
                DBEncore.Disconnect();
            }

            // Only reached when a mapper ran without throwing.
            return container;
        }

        /// <summary>
        /// Retrieves all sleep labs of the company.
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns></returns>
        public IList<SleepLab> GetAllSleepLabDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Set only by one of the two sleep lab mappers.
            IList<SleepLab> container = null;
            // Any exception raised here, including the version check, is wrapped in the catch
            // below.
            try
            {
                // The helper returns version-specific SQL. It is called before the version is
                // validated, and the validation happens below, once the reader is open.
                string strCmd = GetAllSleepLabDataContainersQuery(dbMajorVersion, dbMinorVersion);

                // Plain text command built from the helper's SQL.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                {
                    // The only parameter here; the helper's query is bound with @CompanyID alone.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    // The reader stays open while the version branch picks the mapper.
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // 2.1 and 2.2 use PopulateOffice_SleepLab, 2.3 and later
                        // PopulateOffice_SleepLab2, and other versions throw here; that error is
                        // then wrapped by the catch.
                        if ((dbMajorVersion == 2) && ((dbMinorVersion == 1) || (dbMinorVersion == 2)))
                            container = PopulateOffice_SleepLab(reader);
                        else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                            container = PopulateOffice_SleepLab2(reader);
                        else
                            throw new Encore.Exception.DataAccessException("Unsupported database version found while retrieving All sleep lab data containers");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Converts every failure into a DataAccessException naming the company, keeping
                // the cause as inner exception.
                throw new Encore.Exception.DataAccessException("Unable to retrieve sleep lab list for company Id :" + companyID, e);
            }
            finally
            {
                // Disconnects on every path, after the reader and command are disposed.
                DBEncore.Disconnect();
            }

            // Returned only on success.
            return container;
        }

        /// <summary>
        /// Retrieves the given sleep labs of the company.
        /// </summary>
        /// <param name="sleepLabIDs"></param>
        /// <param name="companyID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns></returns>
        public IList<SleepLab> GetSleepLabDataContainers(IList<int> sleepLabIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Assigned only by one of the two sleep lab mappers.
            IList<SleepLab> container = null;
            try
            {
                // The sleep lab IDs become a table passed with the names "Offices" and "ID", bound
                // below as @SleepLabIDs.
                DataTable IDsDataTable = Utility.GetTableFromIDS(sleepLabIDs, "Offices", "ID");
                // The version-specific SQL comes from the helper; it is bound with @CompanyID and
                // @SleepLabIDs.
                string strCmd = GetSleepLabDataContainersQuery(dbMajorVersion, dbMinorVersion);

                // The command is created before any version check, so the query runs before an
                // unsupported version is rejected.
                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                {
                    // Company scope for the helper's query.
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The requested IDs as a dbo.GenIDs table-valued parameter named @SleepLabIDs.
                    command.AddInParameter("@SleepLabIDs", "dbo.GenIDs", IDsDataTable);

                    // Disposed by the using block before Disconnect.
                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // Same mapper split as GetAllSleepLabDataContainers, so the two sleep lab
                        // methods hand their results to the same mappers for a given version.
                        if ((dbMajorVersion == 2) && ((dbMinorVersion == 1) || (dbMinorVersion == 2)))
                            container = PopulateOffice_SleepLab(reader);
                        else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                            container = PopulateOffice_SleepLab2(reader);
                        else
                            throw new Encore.Exception.DataAccessException("Unsupported database version found while retrieving Sleep Lab Data Containers");
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception, the version error included, becomes a DataAccessException with
                // the company ID and the original as inner exception.
                throw new Encore.Exception.DataAccessException("Unable to retrieve sleep lab data container list for company Id :" + companyID, e);
            }
            finally
            {
                // Runs on both success and failure.
                DBEncore.Disconnect();
            }

            // Only reached when a mapper returned normally.
            return container;
        }

        /// <summary>
        /// Retrieves the insurance providers of the given patients, including the plan name.
        /// </summary>
        /// <param name="patientIDs"></param>
        /// <param name="companyID"></param>
        /// <param name="dbMajorVersion"></param>
        /// <param name="dbMinorVersion"></param>
        /// <returns></returns>
        public IList<FacilityMapping> GetInsuranceProviderMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Filled by one of the two insurance mappers; all other paths throw.
            IList<FacilityMapping> container = null;
            // All failures below, including the unsupported-version throw, are wrapped by the
            // catch.
            try
            {
                // Major 2 with minor 1 or 2 takes this branch; 2.3 and later take the next; others
                // throw.
                if ((dbMajorVersion == 2) && ((dbMinorVersion == 1) || (dbMinorVersion == 2)))
                {
                    // The patient IDs become the @PatientIDs table with the column "ID" that both
                    // halves of the query join on.
                    DataTable patientIdsDataTable = Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    // The UNION combines providers referenced by InsuranceProviderID2 and by
                    // InsuranceProviderID1 of the listed patients of the company, skipping rows
                    // where that ID is -1. Because the join to @PatientIDs and the WHERE both test
                    // Patient columns, only providers matched to a listed patient remain. UNION
                    // also removes duplicates across the halves: if patient A has ID1 = 5 and
                    // patient B has ID1 = 8 and ID2 = 5, the halves give {5} and {5, 8}, and the
                    // result holds 5 and 8 once each.
                    string strCmd =
                                @"SELECT DISTINCT [Name], InsuranceProviderGUID, InsuranceProviderID, PlanName
                                                                 FROM InsuranceProvider WITH (NOLOCK) 
                                                                 LEFT OUTER JOIN Patient WITH (NOLOCK) 
                                                                 ON InsuranceProvider.InsuranceProviderID = Patient.InsuranceProviderID2
		                                                         INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 WHERE Patient.CompanyID = @CompanyID AND Patient.InsuranceProviderID2 <> -1
                                                                 UNION
                                                                 SELECT DISTINCT [Name], InsuranceProviderGUID, InsuranceProviderID, PlanName
                                                                 FROM InsuranceProvider WITH (NOLOCK)
		                                                         LEFT OUTER JOIN Patient WITH (NOLOCK) 
                                                                 ON InsuranceProvider.InsuranceProviderID = Patient.InsuranceProviderID1
		                                                         INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 WHERE Patient.CompanyID = @CompanyID AND Patient.InsuranceProviderID1 <> -1";

                    // One text command carrying both parameters.
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                    {
                        // Both halves of the UNION filter on this company.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // Both halves join this table, so an empty list returns no rows.
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIdsDataTable);

                        // Disposed before the finally block disconnects.
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // The older select list has no ExternalID and goes to
                            // PopulateFacilityMapping_Insurance.
                            container = PopulateFacilityMapping_Insurance(reader);
                        }
                    }
                }
                else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // Built the same way as the older branch.
                    DataTable patientIdsDataTable = Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    // Same UNION and filters as the older query, written with plain JOIN and with
                    // ExternalID added to both halves. Both halves of a UNION must select the same
                    // number of columns, so any column added to one half must be added to the
                    // other.
                    string strCmd =
                                @"SELECT DISTINCT [Name], InsuranceProviderGUID, InsuranceProviderID, PlanName, ExternalID
                                                                 FROM InsuranceProvider WITH (NOLOCK) 
                                                                 LEFT OUTER JOIN Patient WITH (NOLOCK) 
                                                                 ON InsuranceProvider.InsuranceProviderID = Patient.InsuranceProviderID2
		                                                         JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 WHERE Patient.CompanyID = @CompanyID AND Patient.InsuranceProviderID2 <> -1
                                                                 UNION
                                                                 SELECT DISTINCT [Name], InsuranceProviderGUID, InsuranceProviderID, PlanName, ExternalID
                                                                 FROM InsuranceProvider WITH (NOLOCK)
		                                                         LEFT OUTER JOIN Patient WITH (NOLOCK) 
                                                                 ON InsuranceProvider.InsuranceProviderID = Patient.InsuranceProviderID1
		                                                         JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 WHERE Patient.CompanyID = @CompanyID AND Patient.InsuranceProviderID1 <> -1";

                    // Same setup as the older branch; only the SQL text and the mapper differ.
                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, strCmd))
                    {
                        // Company filter for both halves.
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // Patient list for both halves, as dbo.GenIDs.
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", patientIdsDataTable);

                        // Closed by its using block before Disconnect.
                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // PopulateFacilityMapping_Insurance2 receives the column set that
                            // includes ExternalID.
                            container = PopulateFacilityMapping_Insurance2(reader);
                        }
                    }
                }
                else
                    throw new Encore.Exception.DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
            }
            catch (System.Exception e)
            {
                // Rethrows any failure, the version error included, as a DataAccessException
                // naming the company, with the cause kept as inner exception.
                throw new Encore.Exception.DataAccessException("Unable to retrieve insurance provider mapping list for company Id :" + companyID, e);
            }
            finally
            {
                // Disconnects on every path.
                DBEncore.Disconnect();
            }

            // Only reached on success.
            return container;
        }
    }
}
