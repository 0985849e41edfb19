/*
 * Builds SQL text for the clinical staff part of the bulk export. Each builder takes the database
 * major and minor version and picks one of two fixed query strings. Versions 2.1 to 2.3 get one
 * string, and 2.4 and later (or any major above 2) get a second that also selects
 * Users.ExternalID; every other version throws DataAccessException. The builders share no state
 * and run nothing themselves. A command running the returned text must bind @CompanyID, and for
 * some queries also the table parameter @ClinicalIDs or @PatientIDs, whose rows expose an ID
 * column. Several queries gather people from four activity sources (patient assignment,
 * interactions, reminders and notes) and merge them with UNION.
 */
using System.Data.SqlClient;
using System.Web;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DataContainers;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.Utilities;
namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        
        private static string GetAllClinicalAssistantDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            // The empty starting value is never returned, because both query branches overwrite it
            // and the remaining case throws.
            string getAllClinicianDataContainersQuery = string.Empty;

            // Matches only major 2 with minor exactly 1, 2 or 3. A pair such as (2,0) skips this
            // branch and the next one, and ends at the throw.
            if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
            {
                // The four SELECTs differ only in the activity table they inner-join, so each
                // branch drops persons with no rows in its table. UNION then merges the branches
                // and removes duplicate rows, so a person who has both patients and notes appears
                // once when all selected columns agree. Users is left-joined, so a person without
                // a Users row still appears, with UserName null. NOLOCK reads take no shared locks
                // and may return uncommitted rows. Only the first branch also inner-joins [Role],
                // which keeps only PersonRole rows whose RoleID exists in that table.
                getAllClinicianDataContainersQuery = @"SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                             Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                             Person.DateUpdated, Users.UserName
                             FROM dbo.PersonRole WITH (NOLOCK) 
                             INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                             INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                             INNER JOIN dbo.[Role] WITH (NOLOCK) ON dbo.PersonRole.RoleID = dbo.[Role].RoleID
                             INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                             WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                             Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                             Person.DateUpdated, Users.UserName
                             FROM dbo.PersonRole WITH (NOLOCK) 
                             INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                             INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                             INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                             WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                             Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                             Person.DateUpdated, Users.UserName
                             FROM dbo.PersonRole WITH (NOLOCK) 
                             INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                             INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                             INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID = Reminder.CreateById
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                             WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                             Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                             Person.DateUpdated, Users.UserName
                             FROM dbo.PersonRole WITH (NOLOCK) 
                             INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                             INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                             INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID = Notes.fromUserID
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                             WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // This uses the same four-way UNION as the older text, with Users.ExternalID added
                // to every branch. UNION needs the same column count and order in each SELECT, so
                // a change to one select list has to be made in all four. ExternalID is null for
                // persons with no Users row. Unlike the newer profile-based queries below, these
                // branches do not exclude a linking value of -1.
                getAllClinicianDataContainersQuery = @"SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                              Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                              Person.DateUpdated, Users.UserName, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                              LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                              UNION
                              SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                                              Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                                              Person.DateUpdated, Users.UserName, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                              LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                              UNION
                              SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                                              Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                                              Person.DateUpdated, Users.UserName, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID = Reminder.CreateById
                              LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                              UNION
                              SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                                              Person.PersonGUID as ClinicianGUID, Office.OfficeGUID, Person.Deleted,
                                              Person.DateUpdated, Users.UserName, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID = Notes.fromUserID
                              LEFT OUTER JOIN Users WITH(NOLOCK) ON Person.PersonID = Users.UserID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID"; 
            }
            else
            {
                // Reached for any major version below 2, for 2.0, and for major 2 with a negative
                // minor. The message names this builder so callers can tell which query failed.
                throw new DataAccessException("Unsupported database version found while building GetAllClinicalAssistantDataContainersQuery");
            }

            // Holds one of the two SQL strings at this point, because every other path has already
            // thrown.
            return getAllClinicianDataContainersQuery;
        }

        private static string GetClinicianDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            // Always overwritten by one of the two branches below or abandoned by the throw, so
            // the empty value never reaches the caller.
            string personQueryString = string.Empty;

            // Uses the same version split as the other builders: 2.1 to 2.3 here, and 2.4 or later
            // next.
            if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
            {
                // Office is inner-joined, so a listed person whose OfficeID has no Office row is
                // dropped. Users is left-joined, so persons without a login still come back with
                // UserName null.
                personQueryString = @"SELECT  DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                                 Person.PersonGUID, Office.OfficeGUID, Person.Deleted, Person.DateUpdated, Users.UserName
                                 FROM Person WITH (NOLOCK)
                                 INNER JOIN @ClinicalIDs clinicialIDtable ON clinicialIDtable.ID = Person.PersonID
                                 INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                                 LEFT OUTER JOIN Users WITH (NOLOCK) ON Person.PersonID = Users.UserID
                                 WHERE Person.CompanyID = @CompanyID
                                 ORDER BY Person.PersonGUID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Same lookup as the older text plus Users.ExternalID. It keeps the ORDER BY on
                // PersonGUID, so a reader that consumes rows in GUID order sees the same ordering
                // on both versions.
                personQueryString = @"SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,Person.PersonGUID ,
                             Office.OfficeGUID, Person.Deleted, Person.DateUpdated, Users.UserName, Users.ExternalID
                          FROM Person WITH (NOLOCK)
                          INNER JOIN @ClinicalIDs clinicialIDtable ON clinicialIDtable.ID = Person.PersonID
                          INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                          LEFT OUTER JOIN Users WITH (NOLOCK) ON Person.PersonID = Users.UserID
                          WHERE Person.CompanyID = @CompanyID
                          ORDER BY Person.PersonGUID";
            }
            else
            {
                // Thrown for versions below 2.1, such as (2,0) or (1,5), with the builder's name
                // in the message.
                throw new DataAccessException("Unsupported database version found while building GetClinicianDataContainersQuery");
            }
            // Returns the chosen query text; this method never returns an empty string.
            return personQueryString;
        }

        private static string GetClinicianMappingListQuery(int dbMajorVersion, int dbMinorVersion)
        {
            // Replaced by one of the two branches or left behind by the throw; the initial empty
            // value is never returned.
            string personQueryString = string.Empty;

            // Selects the older text only for 2.1, 2.2 and 2.3.
            if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
            {
                // Each branch joins the activity table to @PatientIDs through that table's
                // PatientID, so only activity for the listed patients counts. An empty @PatientIDs
                // returns no rows. UNION removes duplicates across the four sources, so a
                // clinician found through several of them appears once. vClinicianProfiles carries
                // no NOLOCK hint here, unlike the activity tables.
                personQueryString = @"SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                             vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID, 
                             vClinicianProfiles.ClinicianID
                             FROM vClinicianProfiles
                             INNER JOIN Patient WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Patient.ClinicianID
                             INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                             vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.ClinicianID
                             FROM vClinicianProfiles
                             INNER JOIN Interaction WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Interaction.CreatedBy
                             INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                             vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.ClinicianID
                             FROM vClinicianProfiles
                             INNER JOIN Reminder WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Reminder.CreateById
                             INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Reminder.PatientID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                             vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.ClinicianID
                             FROM vClinicianProfiles
                             INNER JOIN Notes WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Notes.fromUserID
                             INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Adds vClinicianProfiles.ExternalID to all four branches, keeping the UNION's
                // column counts equal. Each branch also excludes a linking value of -1. Because
                // that column is joined to ClinicianID, the check removes any profile whose
                // ClinicianID is -1 from that branch.
                personQueryString = @"SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                                   vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID, 
                                   vClinicianProfiles.ClinicianID, vClinicianProfiles.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Patient WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Patient.ClinicianID
                          INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Patient.ClinicianID <> -1
                          UNION
                          SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                                   vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID,
                                   vClinicianProfiles.ClinicianID, vClinicianProfiles.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Interaction WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Interaction.CreatedBy
                          INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Interaction.CreatedBy <> -1
                          UNION
                          SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                                   vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID,
                                   vClinicianProfiles.ClinicianID, vClinicianProfiles.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Reminder WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Reminder.CreateById
                          INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Reminder.PatientID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Reminder.CreateById <> -1
                          UNION
                          SELECT DISTINCT vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.FirstName,
                                   vClinicianProfiles.LastName, vClinicianProfiles.Title, vClinicianProfiles.OfficeGUID,
                                   vClinicianProfiles.ClinicianID, vClinicianProfiles.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Notes WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Notes.fromUserID
                          INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Notes.fromUserID <> -1";
            }
            else
            {
                // Raised for any version older than 2.1, naming this builder in the message.
                throw new DataAccessException("Unsupported database version found while building GetClinicianMappingListQuery");
            }
            // Returns the version-specific mapping query, which the caller runs with @CompanyID
            // and @PatientIDs bound.
            return personQueryString;
        }

        private static string GetAllClinicianDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            // Never returned as empty, because both branches assign it and the fallback throws.
            string getAllClinicianDataContainersQuery = string.Empty;

            // Uses the same version boundary as the other builders; (2,1) to (2,3) land here.
            if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
            {
                // Users is left-joined, so a profile with activity but no login still appears with
                // UserName null. UNION merges the four sources into distinct rows. Rows that
                // differ in any selected column, such as DateUpdated, remain separate.
                getAllClinicianDataContainersQuery = @"SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                             vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName
                             FROM vClinicianProfiles
                             INNER JOIN Patient WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Patient.ClinicianID
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                             vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName
                             FROM vClinicianProfiles
                             INNER JOIN Interaction WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Interaction.CreatedBy
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                             vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName
                             FROM vClinicianProfiles
                             INNER JOIN Reminder WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Reminder.CreateById
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID
                             UNION
                             SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                             vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                             vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName
                             FROM  vClinicianProfiles
                             INNER JOIN Notes WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Notes.fromUserID
                             LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                             WHERE vClinicianProfiles.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Newer text: ExternalID is added to each branch, and the linking column in each
                // branch must not be -1. For example, a note whose fromUserID is -1 contributes
                // nothing, even if a profile's ClinicianID were -1.
                getAllClinicianDataContainersQuery = @"SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                                          vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                                          vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName, Users.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Patient WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Patient.ClinicianID
                          LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Patient.ClinicianID <> -1
                          UNION
                          SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                                          vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                                          vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName, Users.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Interaction WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Interaction.CreatedBy
                          LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Interaction.CreatedBy <> -1
                          UNION
                          SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                                          vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                                          vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName, Users.ExternalID
                          FROM vClinicianProfiles
                          INNER JOIN Reminder WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Reminder.CreateById
                          LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Reminder.CreateByID <> -1
                          UNION
                          SELECT DISTINCT vClinicianProfiles.FirstName, vClinicianProfiles.LastName, vClinicianProfiles.MiddleName,
                                          vClinicianProfiles.Title, vClinicianProfiles.PersonGUID as ClinicianGUID, vClinicianProfiles.OfficeGUID,
                                          vClinicianProfiles.Deleted, vClinicianProfiles.DateUpdated, Users.UserName, Users.ExternalID
                          FROM  vClinicianProfiles
                          INNER JOIN Notes WITH(NOLOCK) ON vClinicianProfiles.ClinicianID = Notes.fromUserID
                          LEFT OUTER JOIN Users WITH(NOLOCK) ON vClinicianProfiles.PersonID = Users.UserID
                          WHERE vClinicianProfiles.CompanyID = @CompanyID AND Notes.fromUserID <> -1";
            }
            else
            {
                // Thrown for unsupported versions, with this builder's name in the message.
                throw new DataAccessException("Unsupported database version found while building GetAllClinicianDataContainersQuery");
            }

            // Returns the SQL for all active profiles; the caller binds only @CompanyID.
            return getAllClinicianDataContainersQuery;
        }

        private string GetUserDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            // Overwritten in both version branches, and the empty value is never handed back.
            string userQueryString = string.Empty;

            // Selects the 2.1 to 2.3 text. Major 2 with minor 4 or more, or any major above 2,
            // goes to the next branch.
            if ((dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3)))
            {
                // INNER JOIN Users is what restricts the result to persons with a login. Office is
                // also inner-joined, so persons without a matching office are excluded too.
                userQueryString = @"SELECT  DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                             Person.PersonGUID, Office.OfficeGUID, Person.Deleted, Person.DateUpdated, Users.UserName
                             FROM Person WITH (NOLOCK)
                             INNER JOIN @ClinicalIDs clinicialIDtable ON clinicialIDtable.ID = Person.PersonID
                             INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                             INNER JOIN Users WITH (NOLOCK) ON Person.PersonID = Users.UserID
                             WHERE Person.CompanyID = @CompanyID
                             ORDER BY Person.PersonGUID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Same as the older text plus Users.ExternalID. Because the Users join is inner,
                // UserName comes from a matched Users row here, unlike the left-joined queries
                // where it may be null.
                userQueryString = @"SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,Person.PersonGUID, 
                                   Office.OfficeGUID, Person.Deleted, Person.DateUpdated, Users.UserName, Users.ExternalID
                            FROM Person WITH (NOLOCK)
                            INNER JOIN @ClinicalIDs clinicialIDtable ON clinicialIDtable.ID = Person.PersonID
                            INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                            INNER JOIN Users WITH (NOLOCK) ON Person.PersonID = Users.UserID
                            WHERE Person.CompanyID = @CompanyID
                            ORDER BY Person.PersonGUID";
            }
            else
            {
                // Thrown for any version below 2.1, naming this builder in the message.
                throw new DataAccessException("Unsupported database version found while building GetUserDataContainersQuery");
            }

            // Returns the version-specific user query, which expects @ClinicalIDs and @CompanyID
            // to be bound by the command that runs it.
            return userQueryString;
        }
    }
}
