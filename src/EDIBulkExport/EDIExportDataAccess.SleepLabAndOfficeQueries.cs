/*
 * Builds SQL query text for exporting sleep lab, office and clinical assistant data, choosing the
 * text from a database major and minor version. Each builder tests the version against ordered
 * branches for 2.1 and 2.2, sometimes 2.3, and 2.4 or any higher major. It returns one fixed
 * string, or throws DataAccessException when no branch matches, as for 2.0 or 1.x. The builders
 * share no state and can be called in any order; they only return text. Whoever runs a query must
 * bind @CompanyID and the ID table that query names (@SleepLabIDs, @PatientIDs, @OfficeIDs or
 * @ClinicalIDs), each joined on its ID column. Later versions add an ExternalID column, read from
 * CompanySleepLabs in 2.3 and from Office or Users from 2.4 on.
 */
using Encore.DAL.Interface.EPBulkExport;
using Encore.DataContainers;
using Encore.Exception;
using Encore.Logger;
using Encore.SqlServer.Contract;
using System.Data.SqlClient;
namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        private static string GetSleepLabDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            // Every branch below either assigns the query or throws, so this empty value is never
            // returned; the same holds for each builder in this class.
            var query = string.Empty;
            // The branches are tested in order. Versions 2.1 and 2.2 share a text with no
            // ExternalID column. The last branch takes any major above 2 whatever its minor, so
            // 3.0 gets the newest text, while 2.0 or 1.5 reaches the throw.
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
            {
                // There is no DISTINCT here, so each pair of a matching ID row and a
                // CompanySleepLabs row for the company gives its own result row.
                query = @"SELECT  Office.Deleted, ContactInformation.Address1, ContactInformation.Address2,
                             ContactInformation.AlternatePhone, ContactInformation.City, Office.ContactName,
                             ContactInformation.Country, ContactInformation.Email, Office.OfficeGUID,
                             ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName,
                             ContactInformation.PostalCode, ContactInformation.State, Office.TimeZoneID,    
                             ContactInformation.URL, ContactInformation.WorkPhone
                         FROM Office WITH (NOLOCK)
                         INNER JOIN @SleepLabIDs slIDtable ON slIDtable.[ID] = Office.OfficeID  
                         INNER JOIN CompanySleepLabs WITH (NOLOCK) ON Office.OfficeID = CompanySleepLabs.SleepLabID
                         LEFT OUTER JOIN ContactInformation WITH (NOLOCK)
                         ON Office.ContactInformationId = ContactInformation.ContactInformationId
                         WHERE CompanySleepLabs.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion == 2 && dbMinorVersion == 3)
            {
                // From 2.3 the external ID is read from the CompanySleepLabs link row, so it is
                // the value stored for this company's link to the lab.
                query = @"SELECT  Office.Deleted, ContactInformation.Address1, ContactInformation.Address2,
                             ContactInformation.AlternatePhone, ContactInformation.City, Office.ContactName,
                             ContactInformation.Country, ContactInformation.Email, Office.OfficeGUID,
                             ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName,
                             ContactInformation.PostalCode, ContactInformation.State, Office.TimeZoneID,    
                             ContactInformation.URL, ContactInformation.WorkPhone, CompanySleepLabs.ExternalID
                         FROM Office WITH (NOLOCK)
                         INNER JOIN @SleepLabIDs slIDtable ON slIDtable.[ID] = Office.OfficeID  
                         INNER JOIN CompanySleepLabs WITH (NOLOCK) ON Office.OfficeID = CompanySleepLabs.SleepLabID
                         LEFT OUTER JOIN ContactInformation WITH (NOLOCK)
                         ON Office.ContactInformationId = ContactInformation.ContactInformationId
                         WHERE CompanySleepLabs.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // From 2.4, and for any major above 2, the external ID comes from Office itself
                // rather than from the link table; the joins and filter match the earlier
                // branches.
                query = @"SELECT Office.Deleted, ContactInformation.Address1, ContactInformation.Address2,
                               ContactInformation.AlternatePhone, ContactInformation.City, Office.ContactName,
                               ContactInformation.Country, ContactInformation.Email, Office.OfficeGUID,
                               ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName,
                               ContactInformation.PostalCode, ContactInformation.State, Office.TimeZoneID,    
                               ContactInformation.URL, ContactInformation.WorkPhone, Office.ExternalID
                        FROM Office WITH (NOLOCK)
                        INNER JOIN @SleepLabIDs slIDtable ON slIDtable.[ID] = Office.OfficeID  
                        INNER JOIN CompanySleepLabs WITH (NOLOCK) ON Office.OfficeID = CompanySleepLabs.SleepLabID
                        LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.ContactInformationId = ContactInformation.ContactInformationId
                        WHERE CompanySleepLabs.CompanyID = @CompanyID";
            }
            else
            {
                // Reached for any version below 2.1, such as 2.0 or 1.x, so no query text is
                // produced for an unrecognised schema.
                throw new DataAccessException("Unsupported database version found while building sleep lab containers query");
            }

            return query;


        }

        private static string GetSleepLabMappingListQuery(int dbMajorVersion, int dbMinorVersion)
        {
            var query = string.Empty;

            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
            {
                // The company filter sits in the join condition rather than in the WHERE clause;
                // for this inner join the rows returned are the same either way.
                query = @"SELECT DISTINCT Office.OfficeName, Office.OfficeGuid, Office.OfficeID
                             FROM Office WITH (NOLOCK)
                             JOIN CompanySleepLabs WITH (NOLOCK) ON CompanySleepLabs.CompanyID = @CompanyID
                             AND Office.OfficeID = CompanySleepLabs.SleepLabID
                             INNER JOIN Patient WITH (NOLOCK) ON CompanySleepLabs.SleepLabID = Patient.SleepLabID
                             INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                             WHERE Office.OfficeTypeID = 2";
            }
            else if (dbMajorVersion == 2 && dbMinorVersion == 3)
            {
                // Version 2.3 again takes ExternalID from CompanySleepLabs, matching the sleep lab
                // rows query for the same version.
                query = @"SELECT DISTINCT Office.OfficeName, Office.OfficeGuid, Office.OfficeID, CompanySleepLabs.ExternalID
                             FROM Office WITH (NOLOCK)
                             INNER JOIN CompanySleepLabs WITH (NOLOCK) ON CompanySleepLabs.CompanyID = @CompanyID
                             AND Office.OfficeID = CompanySleepLabs.SleepLabID
                             INNER JOIN Patient WITH (NOLOCK) ON CompanySleepLabs.SleepLabID = Patient.SleepLabID
                             INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                             WHERE Office.OfficeTypeID = 2";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // From 2.4 on, Office.ExternalID is read, as in GetSleepLabDataContainersQuery for
                // the same versions.
                query = @"SELECT DISTINCT Office.OfficeName, Office.OfficeGuid, Office.OfficeID, Office.ExternalID
                            FROM Office WITH (NOLOCK)
                            INNER JOIN CompanySleepLabs WITH (NOLOCK) ON CompanySleepLabs.CompanyID = @CompanyID
                                                               AND Office.OfficeID = CompanySleepLabs.SleepLabID
                            INNER JOIN Patient WITH (NOLOCK) ON CompanySleepLabs.SleepLabID = Patient.SleepLabID
                            INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                            WHERE Office.OfficeTypeID = 2";
            }
            else
            {
                throw new DataAccessException("Unsupported database version found while building SleepLabMappingListQuery");
            }

            return query;

        }

        private static string GetAllSleepLabDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            var query = string.Empty;
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2))
            {
                // Here 2.1 and 2.2 select Null AS ExternalID, so every version of this query
                // returns the same column list. In GetSleepLabDataContainersQuery, by contrast,
                // the column is absent before 2.3.
                query = @"SELECT DISTINCT Office.Deleted, ContactInformation.Address1, ContactInformation.Address2,
                              ContactInformation.AlternatePhone, ContactInformation.City, Office.ContactName,
                              ContactInformation.Country, ContactInformation.Email, Office.OfficeGUID,
                              ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName, ContactInformation.PostalCode,
                              ContactInformation.State, Office.TimeZoneID, ContactInformation.URL, ContactInformation.WorkPhone,  
                              Null AS ExternalID      
                          FROM Office WITH (NOLOCK)
                          INNER JOIN CompanySleepLabs WITH (NOLOCK) ON Office.OfficeID = CompanySleepLabs.SleepLabID
                          INNER JOIN Patient WITH (NOLOCk) ON CompanySleepLabs.SleepLabID = Patient.SleepLabID
                          LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.ContactInformationId = ContactInformation.ContactInformationId
                          WHERE CompanySleepLabs.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion == 2 && dbMinorVersion == 3)
            {
                // Because ExternalID comes from the CompanySleepLabs row in 2.3, DISTINCT also
                // compares that link value when folding rows.
                query = @"SELECT  DISTINCT Office.Deleted, ContactInformation.Address1, ContactInformation.Address2,
                                 ContactInformation.AlternatePhone, ContactInformation.City, Office.ContactName,
                                 ContactInformation.Country, ContactInformation.Email, Office.OfficeGUID,
                                 ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName, ContactInformation.PostalCode,
                                 ContactInformation.State, Office.TimeZoneID, ContactInformation.URL, ContactInformation.WorkPhone,
                                 CompanySleepLabs.ExternalID        
                         FROM Office WITH (NOLOCK)
                         INNER JOIN CompanySleepLabs WITH (NOLOCK) ON Office.OfficeID = CompanySleepLabs.SleepLabID
                         INNER JOIN Patient WITH (NOLOCk) ON CompanySleepLabs.SleepLabID = Patient.SleepLabID
                         LEFT OUTER JOIN ContactInformation WITH (NOLOCK) 
                         ON Office.ContactInformationId = ContactInformation.ContactInformationId
                         WHERE CompanySleepLabs.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // The WHERE on CompanySleepLabs.CompanyID still decides which labs match, but in
                // this branch the selected ExternalID no longer depends on that link row.
                query = @"SELECT DISTINCT Office.Deleted, ContactInformation.Address1, ContactInformation.Address2,
                            ContactInformation.AlternatePhone, ContactInformation.City, Office.ContactName,
                            ContactInformation.Country, ContactInformation.Email, Office.OfficeGUID,
                            ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName, ContactInformation.PostalCode,
                            ContactInformation.State, Office.TimeZoneID, ContactInformation.URL, ContactInformation.WorkPhone,  
                            Office.ExternalID      
                        FROM Office WITH (NOLOCK)
                        INNER JOIN CompanySleepLabs WITH (NOLOCK) ON Office.OfficeID = CompanySleepLabs.SleepLabID
                        INNER JOIN Patient WITH (NOLOCk) ON CompanySleepLabs.SleepLabID = Patient.SleepLabID
                        LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.ContactInformationId = ContactInformation.ContactInformationId
                        WHERE CompanySleepLabs.CompanyID = @CompanyID";
            }
            else
            {
                throw new DataAccessException("Unsupported database version found while building GetAllSleepLabDataContainersQuery");
            }

            return query;


        }


        private static string GetOfficeDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            var query = string.Empty;
            // Version 2.3 shares the 2.1 and 2.2 text here, because the office queries gain
            // ExternalID only from 2.4.
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // The contact join matches on CompanyID as well as ContactInformationId, so a
                // contact row belonging to another company is not attached and those columns stay
                // null.
                query = @"SELECT  DISTINCT Office.OfficeGUID, Office.Deleted, ContactInformation.Address1,
                                 ContactInformation.Address2, ContactInformation.AlternatePhone,
                                 ContactInformation.City, Office.ContactName, ContactInformation.Country,
                                 ContactInformation.Email, ContactInformation.Fax, Office.LastUpdateTime,
                                 Office.OfficeName, Office.OfficeTypeID, ContactInformation.PostalCode,
                                 ContactInformation.State, Office.TimeZoneID, ContactInformation.URL,
                                 ContactInformation.WorkPhone
                         FROM Office WITH (NOLOCK)
                         INNER JOIN @OfficeIDs officeIDtable ON officeIDtable.ID = Office.OfficeID
                         LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.CompanyID = ContactInformation.CompanyID
                         AND Office.ContactInformationId = ContactInformation.ContactInformationId
                         WHERE Office.CompanyID = @CompanyID
                         ORDER BY Office.OfficeGUID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // The only difference from the earlier text is the trailing Office.ExternalID
                // column.
                query = @"SELECT DISTINCT Office.OfficeGUID, Office.Deleted, ContactInformation.Address1,
                                 ContactInformation.Address2, ContactInformation.AlternatePhone,
                                 ContactInformation.City, Office.ContactName, ContactInformation.Country,
                                 ContactInformation.Email, ContactInformation.Fax, Office.LastUpdateTime,
                                 Office.OfficeName, Office.OfficeTypeID, ContactInformation.PostalCode,
                                 ContactInformation.State, Office.TimeZoneID, ContactInformation.URL,
                                 ContactInformation.WorkPhone,Office.ExternalID
                          FROM Office WITH (NOLOCK)
                          INNER JOIN @OfficeIDs officeIDtable ON officeIDtable.ID = Office.OfficeID
                          LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.CompanyID = ContactInformation.CompanyID
                          AND Office.ContactInformationId = ContactInformation.ContactInformationId
                          WHERE Office.CompanyID = @CompanyID
                          ORDER BY Office.OfficeGUID";
            }
            else
            {
                throw new DataAccessException("Unsupported database version found while building GetOfficeDataContainersQuery");
            }

            return query;
        }

        private static string GetAllOfficeDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {                     
           var query = string.Empty;
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // Both branches carry the same RoleID exclusion list; if it changes in one branch
                // only, the versions will disagree about which offices are exported.
                query = @"SELECT  DISTINCT Office.OfficeGUID, Office.Deleted, ContactInformation.Address1,
                                ContactInformation.Address2, ContactInformation.AlternatePhone, ContactInformation.City,
                                Office.ContactName, ContactInformation.Country, ContactInformation.Email,
                                ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName, Office.OfficeTypeID,
                                ContactInformation.PostalCode, ContactInformation.State, Office.TimeZoneID,
                                ContactInformation.URL, ContactInformation.WorkPhone
                            FROM Office WITH (NOLOCK)
                                INNER JOIN Person WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                                AND Person.CompanyID = @CompanyID
                                INNER JOIN PersonRole ON PersonRole.PersonID = Person.PersonID
                                LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.CompanyID = ContactInformation.CompanyID
                                AND Office.ContactInformationId = ContactInformation.ContactInformationId
                            WHERE Office.CompanyID = @CompanyID AND RoleID NOT IN (3, 9, 10, 11, 12, 13, 14, 15)
                            ORDER BY Office.OfficeGUID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Apart from the trailing Office.ExternalID column, this matches the 2.1 to 2.3
                // text, including the ordering by OfficeGUID.
                query = @"SELECT DISTINCT Office.OfficeGUID, Office.Deleted, ContactInformation.Address1,
                                ContactInformation.Address2, ContactInformation.AlternatePhone, ContactInformation.City,
                                Office.ContactName, ContactInformation.Country, ContactInformation.Email,
                                ContactInformation.Fax, Office.LastUpdateTime, Office.OfficeName, Office.OfficeTypeID,
                                ContactInformation.PostalCode, ContactInformation.State, Office.TimeZoneID,
                                ContactInformation.URL, ContactInformation.WorkPhone, Office.ExternalID
                         FROM Office WITH (NOLOCK)
                         INNER JOIN Person WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                                                  AND Person.CompanyID = @CompanyID
                         INNER JOIN PersonRole ON PersonRole.PersonID = Person.PersonID
                         LEFT OUTER JOIN ContactInformation WITH (NOLOCK) ON Office.CompanyID = ContactInformation.CompanyID
                                                                         AND Office.ContactInformationId = ContactInformation.ContactInformationId
                         WHERE Office.CompanyID = @CompanyID AND RoleID NOT IN (3, 9, 10, 11, 12, 13, 14, 15)
                         ORDER BY Office.OfficeGUID";
            }
            else
            {
                throw new DataAccessException("Unsupported database version found while building GetAllOfficeDataContainersQuery");
            }

            return query;
        }

        private static string GetOfficeMappingListQuery(int dbMajorVersion, int dbMinorVersion)
        {
            var query = string.Empty;
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // Unlike the sleep lab query keyed on patients, there is no OfficeTypeID filter,
                // so an office of any type can be returned.
                query = @"Select DISTINCT Office.OfficeName, Office.OfficeGUID, Office.OfficeID
                             FROM Patient WITH (NOLOCK) JOIN @PatientIDs patientIDtable 
                             ON patientIDtable.ID = Patient.PatientID
                             INNER JOIN Person WITH (NOLOCK) ON Person.PersonID = Patient.PatientID
                             INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                             WHERE Patient.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // From 2.4 on, Office.ExternalID is added; the joins and the company filter are
                // unchanged.
                query = @"Select DISTINCT Office.OfficeName, Office.OfficeGUID, Office.OfficeID, Office.ExternalID
                            FROM Patient WITH (NOLOCK) 
                            INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                            INNER JOIN Person WITH (NOLOCK) ON Person.PersonID = Patient.PatientID
                            INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                            WHERE Patient.CompanyID = @CompanyID";
            }
            else
            {
                throw new DataAccessException("Unsupported database version found while building GetOfficeMappingListQuery");
            }

            return query;
        }
        private static string GetClinicalAssistantDataContainersQuery(int dbMajorVersion, int dbMinorVersion)
        {
            var query = string.Empty;
            // This uses the same version split as the office queries: 2.1 through 2.3 share one
            // text.
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // The inner join on Office drops any listed person whose OfficeID matches no
                // office.
                query = @"SELECT  DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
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
                // The 2.4 text adds Users.ExternalID, which is also null when no Users row
                // matches.
                query = @"SELECT  DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,Person.PersonGUID, 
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
                throw new DataAccessException("Unsupported database version found while building GetClinicalAssistantDataContainersQuery");
            }

            return query;
        }

        private string GetClinicalAssistantMappingListQuery(int dbMajorVersion, int dbMinorVersion)
        {                   
                      
            var query = string.Empty;
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // Four SELECTs joined by UNION each find a different link to a listed patient: the
                // person is the patient's ClinicianID, created an Interaction, created a Reminder,
                // or is the fromUserID of a Note. UNION removes duplicate rows across the four, so
                // a person who is both clinician and note author for the same patients appears
                // once. All four read the same @PatientIDs value.
                query = @"SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName,
                                 Person.LastName, Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID
                                 FROM dbo.PersonRole WITH (NOLOCK) 
                                 INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                                 INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                                 INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                                 INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                                 WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                                 UNION
                                 SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName,
                                 Person.LastName, Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID
                                 FROM dbo.PersonRole WITH (NOLOCK) 
                                 INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                                 INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                                 INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                                 INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                                 WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                                 UNION
                                 SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName,
                                 Person.LastName, Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID
                                 FROM dbo.PersonRole WITH (NOLOCK) 
                                 INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                                 INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                                 INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID  = Reminder.CreateById
                                 INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Reminder.PatientID
                                 WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                                 UNION
                                 SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName,
                                 Person.LastName, Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID
                                 FROM dbo.PersonRole WITH (NOLOCK) 
                                 INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                                 INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                                 INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID  = Notes.fromUserID
                                 INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID
                                 WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID";
            }
            else if (dbMajorVersion > 2 || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // The 2.4 text adds an inner join to Users in each of the four SELECTs to read
                // Users.ExternalID. A person with no Users row is therefore dropped here, while
                // the 2.1 to 2.3 text still returns them.
                query = @"SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName, Person.LastName, 
                              Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID
                              INNER JOIN Users WITH (NOLOCK) ON Users.UserID = Person.PersonID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                              UNION
                              SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName, Person.LastName, 
                                              Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID
                              INNER JOIN Users WITH (NOLOCK) ON Users.UserID = Person.PersonID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                              UNION
                              SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName, Person.LastName, 
                                              Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID  = Reminder.CreateById
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Reminder.PatientID
                              INNER JOIN Users WITH (NOLOCK) ON Users.UserID = Person.PersonID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID
                              UNION
                              SELECT DISTINCT Person.PersonGUID as ClinicianAssistantGUID, Person.FirstName, Person.LastName, 
                                              Person.Title, Office.OfficeGUID, Person.PersonID AS ClinicalAssistantID, Users.ExternalID
                              FROM dbo.PersonRole WITH (NOLOCK) 
                              INNER JOIN dbo.Person WITH (NOLOCK) ON dbo.PersonRole.PersonID = dbo.Person.PersonID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID 
                              INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID  = Notes.fromUserID
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID
                              INNER JOIN Users WITH (NOLOCK) ON Users.UserID = Person.PersonID
                              WHERE dbo.PersonRole.RoleID = 8 AND Person.CompanyID = @CompanyID";
            }
            else
            {
                // As in the other builders, any version below 2.1 ends here, before any query text
                // is returned.
                throw new DataAccessException("Unsupported database version found while building GetClinicalAssistantMappingListQuery");
            }

            return query;
        }
    }
}
