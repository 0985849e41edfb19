/*
 * Reads the equipment, accessory, office, clinician, clinical assistant, user and physician
 * records that a bulk export needs for one company, either for the whole company or narrowed to a
 * list of patient or record IDs. Every public method follows the same path. It picks SQL text for
 * the schema version given by dbMajorVersion and dbMinorVersion, binds @CompanyID and, where IDs
 * are given, a dbo.GenIDs table-valued parameter, opens a reader and hands it to a matching
 * Populate method. It then wraps any failure in a DataAccessException and calls
 * DBEncore.Disconnect in a finally block. The query text and the Populate method are chosen from
 * the same version pair, so their column lists must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.DAL.Interface.EPBulkExport;
using Encore.SqlServer.Contract;
using Encore.EDI.DataContainers.EDIClient;
using Encore.Utilities;
using Encore.Exception;
using Encore.EDI.DataContainers.Types.People;
using Encore.EDI.DataContainers.Types.BusinessUnits;
using Encore.EDI.DataContainers.Types.Prescription;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Returns the distinct equipment rows that appear on prescriptions of interactions
        /// belonging to companyID, ordered by equipment type and then description. The result stays
        /// null only if no branch assigns it, and in that case an exception is thrown instead, so
        /// callers receive either the populated list or a DataAccessException.
        /// </summary>
        public IList<Equipment> GetAllEquipmentDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            // Starts as null and is only set inside a supported version branch.
            IList<Equipment> equipmentDataContainerList = null;

            try
            {
                // Version 2.1 and 2.2 databases get the shorter column list. For example, major 2
                // and minor 1 takes this branch, major 2 and minor 3 takes the next one, and major
                // 2 and minor 0 falls through to the throw.
                if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
                {
                    // The Person join keeps only interactions whose patient exists in Person under
                    // the same CompanyID. DISTINCT collapses the many prescriptions that share one
                    // piece of equipment into one row. SQL Server requires ORDER BY columns to
                    // appear in the select list when DISTINCT is used, so the ordering columns
                    // must stay selected. The NOLOCK hints read without shared locks, so
                    // uncommitted rows can appear in the result.
                    string sqlCommandString = @"SELECT DISTINCT dbo.Equipment.EquipmentTypeID, dbo.Equipment.Description, dbo.Equipment.Deleted
                                         FROM dbo.Interaction WITH (NOLOCK)
                                         INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                         AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                         INNER JOIN dbo.Prescriptions WITH (NOLOCK) ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                         INNER JOIN dbo.Equipment WITH (NOLOCK) ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                         WHERE dbo.Interaction.CompanyID = @CompanyID
                                         ORDER BY dbo.Equipment.EquipmentTypeID, Equipment.Description";

                     // The command and reader are nested in using blocks so the reader is disposed
                     // first. PopulateEquipment must finish reading every row before the reader
                     // block closes.
                     using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                     {
                         // This is the only parameter the query declares, so the interaction rows
                         // are filtered to one company on the server.
                         command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                         using (IDataReader reader = DBEncore.GetDataReader(command))
                         {
                             equipmentDataContainerList = PopulateEquipment(reader);
                         }
                     }
                }
                else if ((dbMajorVersion > 2) || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    // Same joins and filter as the older query, but it also selects ExternalID and
                    // EquipmentGUID. Those columns are not in the ORDER BY, so two equipment rows
                    // that differ only in these columns both survive DISTINCT.
                    string sqlCommandString = @"SELECT DISTINCT Equipment.EquipmentTypeID, Equipment.Description, Equipment.Deleted,
                                         Equipment.ExternalID, Equipment.EquipmentGUID
                                         FROM dbo.Interaction WITH (NOLOCK)
                                         INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                         AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                         INNER JOIN dbo.Prescriptions WITH (NOLOCK) ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                         INNER JOIN dbo.Equipment WITH (NOLOCK) ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                         WHERE dbo.Interaction.CompanyID = @CompanyID
                                         ORDER BY dbo.Equipment.EquipmentTypeID, Equipment.Description";

                     using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                     {
                         command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                         using (IDataReader reader = DBEncore.GetDataReader(command))
                         {
                             // PopulateEquipment2 is paired with the wider column list above.
                             // Swapping it with PopulateEquipment would mismatch the reader's
                             // columns.
                             equipmentDataContainerList = PopulateEquipment2(reader);
                         }
                     }
                }
                else
                {
                    // Raised inside the try, so the catch below wraps it again. Callers see the
                    // company-level message, with this one as the inner exception.
                    throw new DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
                }
            }
            catch (System.Exception ex)
            {
                // Every failure is rethrown as a DataAccessException carrying companyID, whether
                // it comes from the version check, SQL execution or population. The original
                // exception is kept as the inner exception.
                throw new DataAccessException("Unable to retrieve equipment list for company Id :" + companyID, ex);
            }
            finally
            {
                // Runs on success and on failure alike, after the reader and command are already
                // disposed.
                DBEncore.Disconnect();
            }

            return equipmentDataContainerList;
        }

        /// <summary>
        /// Returns the distinct equipment used on prescriptions for the given patients within
        /// companyID, mapped to AccessoryMapping objects. It works like
        /// GetAllEquipmentDataContainers, with an added join against the supplied patient ID list.
        /// </summary>
        public IList<AccessoryMapping> GetAccessoryMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<AccessoryMapping> accessoryMappingList = null;

            try
            {
                if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
                {
                    // Builds the table-valued parameter rows from patientIDs. It is built inside
                    // each branch, so an unsupported version throws before any table is built.
                    DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    // Joining @PatientIDs narrows the interactions to the listed patients. A
                    // patient ID missing from the list, or belonging to another company,
                    // contributes no rows. The CompanyID filter still applies on top of the list.
                    string sqlCommandString = @"SELECT DISTINCT Equipment.EquipmentTypeID, Equipment.Description, Equipment.Deleted
                                         FROM dbo.Interaction WITH (NOLOCK)
                                         INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                         INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                         AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                         INNER JOIN dbo.Prescriptions WITH (NOLOCK) ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                         INNER JOIN dbo.Equipment WITH (NOLOCK) ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                         WHERE dbo.Interaction.CompanyID = @CompanyID
                                         ORDER BY dbo.Equipment.EquipmentTypeID, Equipment.Description";

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                    {
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // Binds the DataTable as a structured parameter of user-defined table type
                        // dbo.GenIDs. The name must match the @PatientIDs reference in the query
                        // text.
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            accessoryMappingList = PopulateAccessoryMapping(reader);
                        }
                    }
                }
                else if ((dbMajorVersion > 2) || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    // Newer schema variant: adds ExternalID and EquipmentGUID and is read by
                    // PopulateAccessoryMapping2.
                    string sqlCommandString = @"SELECT DISTINCT Equipment.EquipmentTypeID, Equipment.Description, Equipment.Deleted,
                                         Equipment.ExternalID, Equipment.EquipmentGUID
                                         FROM dbo.Interaction WITH (NOLOCK)
                                         INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                         INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.Person.PersonID = dbo.Interaction.PatientID
                                         AND dbo.Person.CompanyID = dbo.Interaction.CompanyID
                                         INNER JOIN dbo.Prescriptions WITH (NOLOCK) ON dbo.Prescriptions.InteractionID = dbo.Interaction.InteractionID
                                         INNER JOIN dbo.Equipment WITH (NOLOCK) ON dbo.Prescriptions.EquipmentID = dbo.Equipment.EquipmentID
                                         WHERE dbo.Interaction.CompanyID = @CompanyID
                                         ORDER BY dbo.Equipment.EquipmentTypeID, Equipment.Description";

                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                    {
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            accessoryMappingList = PopulateAccessoryMapping2(reader);
                        }
                    }
                }
                else
                {
                    // Reaches the catch below and is wrapped in the accessory-mapping message.
                    throw new DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve accessory mapping list for company Id :"  + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return accessoryMappingList;
        }

        /// <summary>
        /// Returns office mapping rows for the given patients. The query text comes from
        /// GetOfficeMappingListQuery, and unlike the equipment methods there is no version branch
        /// here. Any version handling happens in that helper and in PopulateFacilityMapping, which
        /// both receive the same version pair.
        /// </summary>
        public IList<FacilityMapping> GetOfficeMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<FacilityMapping> officeMappingList = null;

            try
            {
                // Built before the query text is fetched. Either call failing lands in the catch
                // with the office-mapping message.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");
                string sqlCommandString = GetOfficeMappingListQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The query text returned by GetOfficeMappingListQuery must declare @CompanyID
                    // and @PatientIDs, because both are always bound here.
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The version numbers are passed on so the mapping can read whichever
                        // columns the chosen query returns.
                        officeMappingList = PopulateFacilityMapping(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve office mapping list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return officeMappingList;
        }

        /// <summary>
        /// Returns every office for companyID. It takes only the company parameter, with no ID
        /// list, and uses the same PopulateOffice mapping as GetOfficeDataContainers.
        /// </summary>
        public IList<Office> GetAllOfficeDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<Office> officeDataContainerList = null;

            try
            {
                // The query text is chosen by version inside GetAllOfficeDataContainersQuery.
                string sqlCommandString = GetAllOfficeDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // Shares PopulateOffice with the ID-filtered method, so both queries must
                        // return the columns PopulateOffice expects for a given version.
                        officeDataContainerList = PopulateOffice(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve office list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return officeDataContainerList;

        }

        public IList<Office> GetOfficeDataContainers(IList<int> officeIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<Office> officeDataContainerList = null;

            try
            {
                // The ID list goes into a dbo.GenIDs table. The table name passed here differs
                // from the patient lists, but the SQL type bound below is the same.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(officeIDs, "Offices", "ID");
                string sqlCommandString = GetOfficeDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // Must match the parameter name that GetOfficeDataContainersQuery puts in its
                    // SQL.
                    command.AddInParameter("@OfficeIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The same populate method as the unfiltered office query, so the filtered
                        // query text must keep the same column set per version.
                        officeDataContainerList = PopulateOffice(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve office data container list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return officeDataContainerList;
        }

        /// <summary>
        /// Returns clinician mapping rows for the listed patients, with query text and mapping both
        /// chosen from the version pair.
        /// </summary>
        public IList<ClinicianMapping> GetClinicianMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<ClinicianMapping> clinicianMappingList = null;

            try
            {
                // Patient IDs become the dbo.GenIDs rows bound to @PatientIDs below.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");
                string sqlCommandString = GetClinicianMappingListQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The version pair is passed through so the mapping matches the columns of
                        // the query GetClinicianMappingListQuery produced.
                        clinicianMappingList = PopulateClinicianMapping(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve clinician mapping list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return clinicianMappingList;
        }

        /// <summary>
        /// Returns every clinician record for companyID, read through PopulateClinician. The
        /// ID-filtered variant below uses PopulateClinician2 instead.
        /// </summary>
        public IList<Clinician> GetAllClinicianDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<Clinician> clinicianDataContainerList = null;

            try
            {
                // Only @CompanyID is bound, so the text from GetAllClinicianDataContainersQuery
                // can reference no other parameter.
                string sqlCommandString = GetAllClinicianDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // This mapping is separate from the one used by
                        // GetClinicianDataContainers, so the two queries may return different
                        // column sets.
                        clinicianDataContainerList = PopulateClinician(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve office list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return clinicianDataContainerList;
        }

        /// <summary>
        /// Returns the clinicians whose IDs are in clinicianIDs for companyID, mapped with
        /// PopulateClinician2.
        /// </summary>
        public IList<Clinician> GetClinicianDataContainers(IList<int> clinicianIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<Clinician> clinicianDataContainerList = null;

            try
            {
                // The clinician ID list is packed into a dbo.GenIDs table.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(clinicianIDs, "Clinicians", "ID");
                string sqlCommandString = GetClinicianDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The list is bound under @ClinicalIDs, so the SQL from
                    // GetClinicianDataContainersQuery must use that exact name. Renaming the
                    // parameter on one side alone makes the command fail, and that failure
                    // surfaces as the DataAccessException below.
                    command.AddInParameter("@ClinicalIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // Uses the second clinician mapping, paired with the ID-filtered query
                        // text.
                        clinicianDataContainerList = PopulateClinician2(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve clinician data container list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return clinicianDataContainerList;
        }

        /// <summary>
        /// Returns clinical assistant mapping rows for the listed patients, following the same
        /// bind-read-populate path as the other mapping lists.
        /// </summary>
        public IList<ClinicalAssistantMapping> GetClinicalAssistantMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<ClinicalAssistantMapping> clinicalAssistantMappingList = null;

            try
            {
                // Patient IDs become the @PatientIDs table-valued parameter rows.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");
                string sqlCommandString = GetClinicalAssistantMappingListQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // Query text and mapping are both chosen from the same version pair.
                        clinicalAssistantMappingList = PopulateClinicalAssistantMapping(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve clinicial assistant mapping list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return clinicalAssistantMappingList;
        }

        /// <summary>
        /// Returns every clinical assistant for companyID through PopulateClinicalAssistant.
        /// </summary>
        public IList<ClinicalAssistant> GetAllClinicalAssistantDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<ClinicalAssistant> clinicalAssistantDataContainerList = null;

            try
            {
                // The helper picks the version-specific text, which must only need @CompanyID.
                string sqlCommandString = GetAllClinicalAssistantDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The unfiltered mapping. The ID-filtered method uses
                        // PopulateClinicalAssistant2.
                        clinicalAssistantDataContainerList = PopulateClinicalAssistant(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve clinical assistant list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return clinicalAssistantDataContainerList;
        }

        /// <summary>
        /// Returns the clinical assistants whose IDs are in clinicalAssistantIDs, for companyID.
        /// </summary>
        public IList<ClinicalAssistant> GetClinicalAssistantDataContainers(IList<int> clinicalAssistantIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<ClinicalAssistant> clinicalAssistantDataContainerList = null;

            try
            {
                // The assistant ID list becomes a dbo.GenIDs table.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(clinicalAssistantIDs, "ClinicalAssistants", "ID");
                string sqlCommandString = GetClinicalAssistantDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // Bound as @ClinicalIDs, the same name the clinician lookup uses. The text
                    // from GetClinicalAssistantDataContainersQuery has to reference that name.
                    command.AddInParameter("@ClinicalIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The second assistant mapping, paired with the ID-filtered query.
                        clinicalAssistantDataContainerList = PopulateClinicalAssistant2(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve clinical assistant data container list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return clinicalAssistantDataContainerList;
        }

        /// <summary>
        /// Returns user mapping rows for the listed patients, with the version pair passed to both
        /// the query builder and the mapper.
        /// </summary>
        public IList<UserMapping> GetUserMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<UserMapping> userMappingList = null;

            try
            {
                // Patient IDs become the table-valued parameter rows.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");
                string sqlCommandString = GetUserMappingListQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The mapping reads the columns that GetUserMappingListQuery chose for
                        // this version.
                        userMappingList = PopulateUserMapping(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve user mapping list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return userMappingList;
        }

        /// <summary>
        /// Returns every user for companyID through PopulateUser.
        /// </summary>
        public IList<User> GetAllUserDataContainers(int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<User> userDataContainerList = null;

            try
            {
                // Only @CompanyID is bound to this text.
                string sqlCommandString = GetAllUserDataContainersQuery(dbMajorVersion, dbMinorVersion);

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The unfiltered user mapping. The ID-filtered method uses PopulateUser2.
                        userDataContainerList = PopulateUser(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve user list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return userDataContainerList;
        }

        /// <summary>
        /// Returns the users whose IDs are in userIDs, for companyID. Here the query text is
        /// fetched before the ID table is built, but both happen before the command exists, so the
        /// order between them has no effect.
        /// </summary>
        public IList<User> GetUserDataContainers(IList<int> userIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<User> userDataContainerList = null;

            try
            {
                string sqlCommandString = GetUserDataContainersQuery(dbMajorVersion, dbMinorVersion);
                // The user ID list becomes a dbo.GenIDs table.
                DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(userIDs, "Users", "ID");

                using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                {
                    command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                    // The user ID table is bound under @ClinicalIDs, so the SQL from
                    // GetUserDataContainersQuery must declare that name.
                    command.AddInParameter("@ClinicalIDs", "dbo.GenIDs", dataTable);

                    using (IDataReader reader = DBEncore.GetDataReader(command))
                    {
                        // The second user mapping, paired with the ID-filtered query text.
                        userDataContainerList = PopulateUser2(reader, dbMajorVersion, dbMinorVersion);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new DataAccessException("Unable to retrieve user data container list for company Id :" + companyID, ex);
            }
            finally
            {
                DBEncore.Disconnect();
            }

            return userDataContainerList;
        }

        /// <summary>
        /// Returns the distinct physicians linked to the given patients, either as the patient's
        /// SleepDrID or PCPID or as the prescriber on one of their interactions' prescriptions.
        /// Results are limited to physicians registered for companyID in CompanyPhysicians.
        /// </summary>
        public IList<PhysicianMapping> GetPhysicianMappingList(IList<int> patientIDs, int companyID, int dbMajorVersion, int dbMinorVersion)
        {
            IList<PhysicianMapping> physicianMappingList = null;

            try
            {
                // Same version split as the equipment methods: 2.1 and 2.2 use the first script,
                // 2.3 and later use the second, and anything else throws.
                if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
                {
                    DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    // A single batch. It creates the local temp table #temp, fills it from three
                    // sources, reads from it and drops it. Each INSERT is DISTINCT on its own, but
                    // the same physician can be inserted by more than one source. For example,
                    // physician 7 as both SleepDrID and PCPID gives two #temp rows, which the
                    // final SELECT DISTINCT collapses to one. The CompanyPhysicians join drops any
                    // collected physician not registered for @CompanyID.
                    string sqlCommandString = @"CREATE TABLE #temp
                                                                 (
	                                                                id INT,
	                                                                upin NVARCHAR(50)
                                                                 )

                                                                 INSERT INTO #temp(id, upin)	
		                                                            SELECT DISTINCT PhysicianID, UPIN 
				                                                    FROM Physician
					                                                INNER JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.SleepDrID
						                                            AND Patient.CompanyID = @CompanyID
					                                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 INSERT INTO #temp(id, upin)	
		                                                            SELECT DISTINCT PhysicianID, UPIN  
				                                                    FROM Physician
					                                                INNER JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.PCPID
						                                            and Patient.CompanyID = @CompanyID
					                                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 INSERT INTO #temp(id, upin)
		                                                            SELECT DISTINCT PhysicianID, UPIN 
				                                                    FROM Physician
					                                                INNER JOIN Prescriptions WITH(NOLOCK) ON Physician.PhysicianID = Prescriptions.PrescribedBy
						                                            and Prescriptions.CompanyID = @CompanyID
					                                                INNER JOIN Interaction WITH(NOLOCK) ON Prescriptions.InteractionID = Interaction.InteractionID
						                                            and Interaction.CompanyID = @CompanyID
					                                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID

                                                                 SELECT DISTINCT Person.FirstName, Person.LastName, Person.PersonGUID as PhysicianGUID,
				                                                 Person.Title, #temp.UPIN, Person.PersonID
                                                                 FROM Person WITH(NOLOCK) JOIN #temp WITH(NOLOCK) ON Person.PersonID = #temp.id
                                                                    INNER JOIN CompanyPhysicians ON Person.PersonID = CompanyPhysicians.PersonID
                                                                 WHERE CompanyPhysicians.CompanyID = @CompanyID

                                                                 DROP TABLE #temp";


                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                    {
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        // The same @PatientIDs table drives all three INSERT statements.
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // The reader is positioned on the final SELECT's result, because the
                            // CREATE, INSERT and DROP statements return no rows.
                            physicianMappingList = PopulatePhysicianMapping(reader);
                        }
                    }
                }
                else if ((dbMajorVersion > 2) || (dbMajorVersion == 2 && dbMinorVersion >= 3))
                {
                    DataTable dataTable = Encore.Utilities.Utility.GetTableFromIDS(patientIDs, "Patients", "ID");

                    // Same three-source collection as the older script, with plain JOIN, which SQL
                    // Server treats as INNER JOIN. Adding ExternalID to the DISTINCT list means a
                    // person with several CompanyPhysicians rows for this company and differing
                    // ExternalID values yields one row per value.
                    string sqlCommandString = @"CREATE TABLE #temp
                                                                 (
	                                                                id INT,
	                                                                upin NVARCHAR(50)
                                                                 )

                                                                 INSERT INTO #temp(id, upin)	
		                                                            SELECT DISTINCT PhysicianID, UPIN 
				                                                    FROM Physician
					                                                JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.SleepDrID
						                                            AND Patient.CompanyID = @CompanyID
					                                                JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 INSERT INTO #temp(id, upin)	
		                                                            SELECT DISTINCT PhysicianID, UPIN  
				                                                    FROM Physician
					                                                JOIN Patient WITH(NOLOCK) ON Physician.PhysicianID = Patient.PCPID
						                                            and Patient.CompanyID = @CompanyID
					                                                JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                                                 INSERT INTO #temp(id, upin)
		                                                            SELECT DISTINCT PhysicianID, UPIN 
				                                                    FROM Physician
					                                                JOIN Prescriptions WITH(NOLOCK) ON Physician.PhysicianID = Prescriptions.PrescribedBy
						                                            and Prescriptions.CompanyID = @CompanyID
					                                                JOIN Interaction WITH(NOLOCK) ON Prescriptions.InteractionID = Interaction.InteractionID
						                                            and Interaction.CompanyID = @CompanyID
					                                                JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID

                                                                 SELECT DISTINCT Person.FirstName, Person.LastName, Person.PersonGUID as PhysicianGUID,
				                                                 Person.Title, #temp.UPIN, Person.PersonID, CompanyPhysicians.ExternalID
                                                                 FROM Person WITH(NOLOCK) JOIN #temp WITH(NOLOCK) ON Person.PersonID = #temp.id
                                                                    JOIN CompanyPhysicians ON Person.PersonID = CompanyPhysicians.PersonID
                                                                 WHERE CompanyPhysicians.CompanyID = @CompanyID

                                                                 DROP TABLE #temp";


                    using (ISqlCommandWrapper command = DBEncore.CreateCommand(CommandType.Text, sqlCommandString))
                    {
                        command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
                        command.AddInParameter("@PatientIDs", "dbo.GenIDs", dataTable);

                        using (IDataReader reader = DBEncore.GetDataReader(command))
                        {
                            // PopulatePhysicianMapping2 is paired with the column list that
                            // includes ExternalID.
                            physicianMappingList = PopulatePhysicianMapping2(reader);
                        }
                    }
                }
                else
                {
                    // Wrapped by the catch below like any other failure in this method.
                    throw new DataAccessException("Unsupported database version found while retrieving Patient Contact Interactions");
                }
            }
            catch (System.Exception ex)
            {
                // The physician-mapping message is applied to every failure, with the original
                // exception kept as the inner exception.
                throw new DataAccessException("Unable to retrieve physician mapping list for company Id :" + companyID, ex);
            }
            finally
            {
                // Runs whether the batch succeeded or failed, after the reader and command are
                // disposed.
                DBEncore.Disconnect();
            }

            return physicianMappingList;
        }
    }
}
