/*
 * Builds the T-SQL batch text used to list a company's users, and declares private numeric code
 * tables for device settings and device types. Both query builders choose a batch by database
 * version: 2.1 to 2.3 get one text, 2.4 and up or any major above 2 get a text that also returns
 * Users.ExternalID, and any other version throws DataAccessException. Each batch first gathers the
 * person GUIDs named on patient, interaction, reminder or note rows into #temp. It then selects
 * the company's persons whose GUID is not in that set and who have a role row other than 14 or 15.
 * The caller must bind @CompanyID, plus the @PatientIDs table parameter for the mapping query.
 */
using System;
using System.Data.SqlClient;

using Encore.DataContainers;
using Encore.DAL.Interface.EPBulkExport;
using Encore.DataContainers.Prescription;
using Encore.EDI.DataContainers.EDIClient;
using Encore.Exception;
using Encore.DAL.Serialization;
using Encore.SqlServer.Contract;
using Encore.Utilities;

namespace Encore.DAL.SQLServer.EDIBulkExport
{
    public partial class EDIExportDataAccess : DALBase, IEDIExportDataAccess
    {
        /// <summary>
        /// Gets the user mapping list query.
        /// </summary>
        /// <param name="dbMajorVersion">The DB major version.</param>
        /// <param name="dbMinorVersion">The DB minor version.</param>
        /// <returns>Query string for the database version.</returns>
        private static string GetUserMappingListQuery(Int32 dbMajorVersion, Int32 dbMinorVersion)
        {
            // Starts empty and is then appended to once with +=, so the returned text is exactly
            // the chosen literal.
            string userMappingListQuery = string.Empty;

            // Matches only minor versions 1, 2 and 3 of major 2; for example (2, 3) lands here,
            // (2, 4) and (3, 0) take the next branch, and (2, 0) falls through to the throw.
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // Each of the four INSERTs limits its rows to patients listed in the @PatientIDs
                // table parameter, so #temp holds only people referenced by the patients being
                // mapped. The final SELECT keeps everyone else in the company. All statements must
                // run as one batch so #temp is visible to the SELECT, and the closing DROP lets
                // the same connection run the batch again without a name clash.
                userMappingListQuery += "CREATE TABLE #temp(pGuid UNIQUEIDENTIFIER)" +
                    @"
                              INSERT INTO #temp(pGuid)	
                              SELECT DISTINCT PersonGUID 
                              FROM Person WITH (NOLOCK)
                              INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID

                              INSERT INTO #temp(pGuid)	
                              SELECT DISTINCT PersonGUID 
                              FROM Person WITH (NOLOCK)
                              INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID

                              INSERT INTO #temp(pGuid)	
                              SELECT DISTINCT PersonGUID 
                              FROM Person WITH (NOLOCK)
                              INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID = Reminder.CreateById
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Reminder.PatientID

                              INSERT INTO #temp(pGuid)	
                              SELECT DISTINCT PersonGUID 
                              FROM Person	WITH (NOLOCK)				
                              INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID = Notes.fromUserID
                              INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID

                              SELECT DISTINCT Person.FirstName, Person.LastName,
                                              Person.Title, Person.PersonGUID as UserGUID,
                                              Office.OfficeGUID, Users.UserID, Users.UserName
                              FROM dbo.Person WITH (NOLOCK) 
                              INNER JOIN dbo.Users WITH (NOLOCK) ON dbo.Users.UserID = dbo.Person.PersonID AND dbo.Users.CompanyID = dbo.Person.CompanyID 
                              INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID AND dbo.Person.CompanyID = dbo.Office.CompanyID
                              INNER JOIN dbo.PersonRole WITH (NOLOCK) ON dbo.Person.PersonID=dbo.PersonRole.PersonID
                              WHERE Person.PersonGUID NOT IN (SELECT pGUID FROM #temp) 
                                AND Person.CompanyID = @CompanyID
                                AND PersonRole.RoleID NOT IN (14, 15)
                              ORDER BY Person.PersonGUID

                              DROP TABLE #temp";
            }
            else if ((dbMajorVersion > 2) || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Same batch as the 2.1 to 2.3 text except that the final SELECT also returns
                // Users.ExternalID, so a reader for this version can read that column. The role
                // filter is applied per PersonRole row, so a person with roles 14 and 3 still
                // passes on the role-3 row. DISTINCT then folds duplicate rows into one per
                // person.
                userMappingListQuery += "CREATE TABLE #temp(pGuid UNIQUEIDENTIFIER)" +
                    @"

                                INSERT INTO #temp(pGuid)	
                                SELECT DISTINCT PersonGUID 
                                FROM Person WITH (NOLOCK)
                                INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Patient.PatientID

                                INSERT INTO #temp(pGuid)	
                                SELECT DISTINCT PersonGUID 
                                FROM Person WITH (NOLOCK)
                                INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Interaction.PatientID

                                INSERT INTO #temp(pGuid)	
                                SELECT DISTINCT PersonGUID 
                                FROM Person WITH (NOLOCK)
                                INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID = Reminder.CreateById
                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Reminder.PatientID

                                INSERT INTO #temp(pGuid)	
                                SELECT DISTINCT PersonGUID 
                                FROM Person	WITH (NOLOCK)				
                                INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID = Notes.fromUserID
                                INNER JOIN @PatientIDs patientIDtable ON patientIDtable.ID = Notes.PatientID

                                SELECT DISTINCT Person.FirstName, Person.LastName,
                                Person.Title, Person.PersonGUID as UserGUID,
                                Office.OfficeGUID, Users.UserID, Users.UserName, Users.ExternalID
                                FROM dbo.Person WITH (NOLOCK) 
                                INNER JOIN dbo.Users WITH (NOLOCK) ON dbo.Users.UserID = dbo.Person.PersonID AND dbo.Users.CompanyID = dbo.Person.CompanyID 
                                INNER JOIN dbo.Office WITH (NOLOCK) ON dbo.Person.OfficeID = dbo.Office.OfficeID AND dbo.Person.CompanyID = dbo.Office.CompanyID
                                INNER JOIN dbo.PersonRole WITH (NOLOCK) ON dbo.Person.PersonID=dbo.PersonRole.PersonID
                                WHERE Person.PersonGUID NOT IN (SELECT pGUID FROM #temp) 
                                AND Person.CompanyID = @CompanyID
                                AND PersonRole.RoleID NOT IN (14, 15)
                                ORDER BY Person.PersonGUID

                                DROP TABLE #temp";

            }
            else
            {
                // Reached for any major version below 2, for (2, 0), and for major 2 with a
                // negative minor; for example (1, 9) throws here instead of returning an empty
                // string.
                throw new DataAccessException("Unsupported database version found while building GetUserMappingListQuery");
            }

            // Never empty on return, because every path that does not throw assigns one of the two
            // literals.
            return userMappingListQuery;
        }

        /// <summary>
        /// Gets the get all user data containers query.
        /// </summary>
        /// <param name="dbMajorVersion">The DB major version.</param>
        /// <param name="dbMinorVersion">The DB minor version.</param>
        /// <returns>Query string for the database version.</returns>
        public static string GetAllUserDataContainersQuery(Int32 dbMajorVersion, Int32 dbMinorVersion)
        {
            // Unlike the mapping query builder this one is public, and its batch needs only
            // @CompanyID because it takes no patient list.
            string GetUsersQuery = string.Empty;

            // Uses the same version split as GetUserMappingListQuery, so both builders accept and
            // reject exactly the same version pairs.
            if (dbMajorVersion == 2 && (dbMinorVersion == 1 || dbMinorVersion == 2 || dbMinorVersion == 3))
            {
                // Here the INSERTs are not limited by a patient list, so #temp gathers people
                // referenced by any patient, interaction, reminder or note row in the database.
                // Compared with the mapping query, the SELECT also returns MiddleName, Deleted and
                // DateUpdated. It joins Office and Users on their IDs alone, without also matching
                // CompanyID.
                GetUsersQuery = @"CREATE TABLE #temp (  pGuid UNIQUEIDENTIFIER   )
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)
                                      INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                                 
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)
                                      INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                                 
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)
                                      INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID = Reminder.CreateById
                                 
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)				
                                      INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID = Notes.fromUserID

                                 SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                                                 Person.PersonGUID, Office.OfficeGUID, Person.Deleted, Person.DateUpdated,
                                                 Users.UserName
                                 FROM Person WITH (NOLOCK)
                                 INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                                 INNER JOIN Users WITH (NOLOCK) ON Person.PersonID = Users.UserID
                                 INNER JOIN PersonRole WITH (NOLOCK) ON Person.PersonID = PersonRole.PersonID
                                 WHERE Person.PersonGUID NOT IN (SELECT pGUID FROM #temp)
                                   AND Person.CompanyID = @CompanyID
                                   AND PersonRole.RoleID NOT IN (14, 15)
                                 ORDER BY Person.PersonGUID
                                 
                                 DROP TABLE #temp ";
            }
            else if ((dbMajorVersion > 2) || (dbMajorVersion == 2 && dbMinorVersion >= 4))
            {
                // Identical to the 2.1 to 2.3 batch apart from the extra Users.ExternalID column
                // in the final SELECT, which is the only difference the version split controls
                // here.
                GetUsersQuery = @"CREATE TABLE #temp (  pGuid UNIQUEIDENTIFIER   )

                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)
                                      INNER JOIN Patient WITH(NOLOCK) ON Person.PersonID = Patient.ClinicianID
                                 
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)
                                      INNER JOIN Interaction WITH(NOLOCK) ON Person.PersonID = Interaction.CreatedBy
                                 
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)
                                      INNER JOIN Reminder WITH(NOLOCK) ON Person.PersonID = Reminder.CreateById
                                 
                                 INSERT INTO #temp(pGuid)	
                                   SELECT  DISTINCT PersonGUID 
                                     FROM Person WITH (NOLOCK)				
                                      INNER JOIN Notes WITH(NOLOCK) ON Person.PersonID = Notes.fromUserID

                                 SELECT DISTINCT Person.FirstName, Person.LastName, Person.MiddleName, Person.Title,
                                                 Person.PersonGUID, Office.OfficeGUID, Person.Deleted, Person.DateUpdated,
                                                 Users.UserName, Users.ExternalID
                                 FROM Person WITH (NOLOCK)
                                 INNER JOIN Office WITH (NOLOCK) ON Office.OfficeID = Person.OfficeID
                                 INNER JOIN Users WITH (NOLOCK) ON Person.PersonID = Users.UserID
                                 INNER JOIN PersonRole WITH (NOLOCK) ON Person.PersonID = PersonRole.PersonID
                                 WHERE Person.PersonGUID NOT IN (SELECT pGUID FROM #temp)
                                   AND Person.CompanyID = @CompanyID
                                   AND PersonRole.RoleID NOT IN (14, 15)
                                 ORDER BY Person.PersonGUID
                                 
                                 DROP TABLE #temp ";
            }
            else
            {
                // The message names this builder, which tells its failure apart from the one
                // thrown by GetUserMappingListQuery for the same bad version pair.
                throw new DataAccessException("Unsupported database version found while building GetAllUserDataContainersQuery");
            }

            // Holds one of the two version-specific literals, because the else branch throws
            // before this line.
            return GetUsersQuery;
        }

        #region Private Enumerations

        /// <summary>
        /// Private, so only code inside this partial class can use it; every member has an explicit
        /// number, so casting a stored integer maps straight to a name.
        /// </summary>
        private enum MappingDeviceSettingType
        {
            /// <summary>
            /// Zero is the default value of any enum field or cast, so an unset or zeroed value
            /// reads as Invalid.
            /// </summary>
            Invalid = 0,
            AutoOff = 1,
            AutoOffMaskAlert = 2,
            AutoOn = 3,
            AVAPS = 4,
            BreathRate = 5,
            CPAP = 6,
            EPAP = 7,
            IPAP = 8,
            MaxIPAP = 9,
            MaxPressure = 10,
            MinEPAP = 11,
            MinPressure = 12,
            RampEnabledD = 13,
            RampEnabledI = 14,
            RampShape = 15,
            RampTime = 16,
            RiseTime = 17,
            TimedInspiration = 18,
            VentRamp = 19,
            TidalVolume = 20,
            AutoOnMaskAlert = 21,
            ComfortLock = 22,
            ComfortSetting = 23,
            MaskReminderPeriod = 24,
            AHILeakDisplay = 25,
            MaxPressureSupport = 26,
            AdditionalComfortControl = 27,
            AdditionalBiFlexControl = 28,
            CFlexSetting = 29,
            CFlexLock = 30,
            BiFlexSetting = 31,
            BiFlexLock = 32,
            /// <summary>
            /// Numbering jumps from 32 to 34, so casting 33 yields a value with no named member.
            /// </summary>
            MaskReminderText = 34,
            MinIPAP = 35,
            RampStartPressure = 36,
            ComfortType = 37,
            BackupBreathSetting = 38,
            HumidifierEnabled = 39,
            MaxEPAP = 40,
            MinPressureSupport = 41,
            HumidifierSetting = 42,
            AltitudeCompensation = 43,
            MaskResistanceLock = 44,
            MaskResistance = 45,
            MaskAlert = 46,
            ViewOptionalScreen = 47,
            TimeZoneOffset = 48,
            ComfortFeatureEnabled = 49,
            InstantMessageText = 50,
            ApneaAlarm = 51,
            DisconnectAlarm = 52,
            LowMinuteVentilationAlarm = 53,
            LowTidalVolumeAlarm = 54,
            AFlexLock = 55,
            AFlexSetting = 56,
            ModeAttribute = 57,
            /// <summary>
            /// Mode is the highest number here; any integer above 58 cast to this type also has no
            /// name.
            /// </summary>
            Mode = 58,
        }
        /// <summary>
        /// Also explicitly numbered and private to this class, with gaps at 17, 21 to 25, and 40,
        /// where a cast gives an unnamed value.
        /// </summary>
        private enum MappingDeviceType
        {
            /// <summary>
            /// Zero maps to Invalid, matching the default that an uninitialised field of this type
            /// holds.
            /// </summary>
            Invalid = 0,
            AriaLX = 1,
            AriaLXWithSC = 2,
            REMstarPro = 3,
            REMstarNova = 4,
            REMstarPhonix = 5,
            REMstarSomnia = 6,
            VirtuosoLX = 7,
            DuetLX = 8,
            BiPAPPro = 9,
            BiPAPSynchronyS = 10,
            BiPAPSynchronyST = 11,
            REMstarAuto = 12,
            GenericCPAP = 13,
            GenericBiLevel = 14,
            GenericAutoCPAP = 15,
            REMstarLite = 16,
            /// <summary>
            /// Skips 17, so a stored 17 does not match any member of this enum.
            /// </summary>
            REMstarProWithCFlex = 18,
            REMstarCFlex = 19,
            BiPAPSynchronyAVAPS = 20,
            /// <summary>
            /// Follows 20 directly, leaving 21 through 25 without names.
            /// </summary>
            REMstarPlus = 26,
            TravelPAP = 27,
            NOMAAD = 28,
            REMstarPlusWithCFlex = 29,
            BiPAPHarmony = 30,
            BiPAPPro2 = 31,
            BiPAPPlus = 32,
            REMstar = 33,
            REMstarAutoWithCFlex = 34,
            REMstarPro2WithCFlex = 35,
            REMstarPlusWithSC = 36,
            REMstarCFlex2 = 37,
            VirtuosoLXWithSC = 38,
            DuetLXWithSC = 39,
            /// <summary>
            /// Follows 39, leaving 40 unnamed.
            /// </summary>
            BiPAPST = 41,
            REMstarPlusMSeries = 42,
            BiPAPAuto = 43,
            REMstarProMSeries = 44,
            REMstarAutoMSeries = 45,
            BiPAPAutoMSeries = 46,
            BiPAPPlusMSeries = 47,
            BiPAPAutoSV_HeartPAP = 48,
            BiPAPAutoSVSmartCard = 49,
            REMstarAutoWithAFlexMSeries = 50,
            BiPAPSynchrony = 51,
            BiPAPAVAPS = 52,
            REMstarMSeries = 53,
            SleepEasy = 54,
            GenericAutoBiLevel = 55,
            GenericASV = 56,
            REMstarPhonixMSeries = 57,
            REMstarSomniaMSeries = 58,
            REMstarProEMSeries = 59,
            BiPAPHome = 60,
            BiPAPVPAVAPS = 61,
            BiPAPAutoSVAdvanced = 62,
            REMstarAutoPR = 63,
            BiPAPAutoPR = 64,
            BiPAPProPR = 65,
            REMstarPlusPR = 66,
            REMstarProPR = 67,
            SleepEasywCFlex = 68,
            BiPAPAVAPSCSeries = 69,
            BiPAPSTCSeries = 70,
            REMstarPR = 71,
            /// <summary>
            /// 72 is the highest named value; larger integers cast to this type have no member.
            /// </summary>
            VitalVentAV = 72
        }

        #endregion
    }
}
