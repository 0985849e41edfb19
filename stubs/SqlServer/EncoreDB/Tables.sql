-- Tables of the EncoreDB catalog for the SQL Server stand-in (used only for tests and the example).
-- SQLite DDL with SQL Server type names; text columns get COLLATE NOCASE, INT IDENTITY primary keys
-- become INTEGER PRIMARY KEY AUTOINCREMENT. CREATE TYPE ... AS TABLE declares table-valued parameter types.

CREATE TYPE dbo.GenIDs AS TABLE (ID INT);
CREATE TYPE dbo.GenSmallIDs AS TABLE (ID SMALLINT);
CREATE TYPE dbo.GenGUIDs AS TABLE (ID UNIQUEIDENTIFIER);

-- Security keys
CREATE TABLE AccessKey (AccessKeyID BIGINT IDENTITY(1,1) PRIMARY KEY, Username NVARCHAR(256) NOT NULL, AccessKeyValue NVARCHAR(MAX) NOT NULL,
    CreateDate DATETIME NOT NULL, ExpirationDate DATETIME NOT NULL);

-- Web-service catalogue
CREATE TABLE WebService (WebServiceID INT IDENTITY(1,1) PRIMARY KEY, WebServiceTypeID INT NOT NULL, Description NVARCHAR(100) NOT NULL,
    Version NVARCHAR(50) NOT NULL, WebServiceURL NVARCHAR(500) NOT NULL);

-- Device catalogue and definitions
CREATE TABLE Device (DeviceID SMALLINT IDENTITY(1,1) PRIMARY KEY, CompanyID INT NULL, Description NVARCHAR(100) NOT NULL, SortOrder INT NULL,
    DeviceCode NVARCHAR(50) NOT NULL UNIQUE, DeviceDefinition NVARCHAR(MAX) NULL, DeviceCategory NVARCHAR(50) NOT NULL,
    DualPrescriptionSupported BIT NOT NULL DEFAULT 0, CreatedBy NVARCHAR(256) NULL, DeviceMediaClassID TINYINT NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE DeviceSupport (DeviceID INT NOT NULL, DeviceSupportType NVARCHAR(50) NOT NULL, PRIMARY KEY (DeviceID, DeviceSupportType));
CREATE TABLE DeviceModel (DeviceID INT NOT NULL, UnitModel NVARCHAR(50) NOT NULL, CreatedBy NVARCHAR(256) NULL, PRIMARY KEY (DeviceID, UnitModel));
CREATE TABLE DeviceMode (DeviceCode NVARCHAR(50) NOT NULL, Mode NVARCHAR(50) NOT NULL, Attribute NVARCHAR(50) NULL, CreatedBy NVARCHAR(256) NULL,
    PRIMARY KEY (DeviceCode, Mode));
CREATE TABLE EncodingDefinition (TransportType NVARCHAR(50) NOT NULL, MajorVersion NVARCHAR(10) NOT NULL, MinorVersion NVARCHAR(10) NOT NULL,
    EncodingDefinition NVARCHAR(MAX) NOT NULL, PRIMARY KEY (TransportType, MajorVersion, MinorVersion));
CREATE TABLE ImportedDevice (ImportedDeviceID SMALLINT IDENTITY(1,1) PRIMARY KEY, CompanyID INT NULL, DeviceID INT NOT NULL,
    DeviceCode NVARCHAR(50) NOT NULL, DeviceFile VARBINARY(MAX) NULL, CreatedBy NVARCHAR(256) NULL);
CREATE TABLE SerialNumberValidationDefinition (SerialNumberValidationDefinitionID SMALLINT IDENTITY(1,1) PRIMARY KEY,
    SerialNumberType NVARCHAR(50) NOT NULL UNIQUE, SerialNumberValidationDefinition NVARCHAR(MAX) NOT NULL);
CREATE TABLE PrescriptionTranslation (PrescriptionTranslation NVARCHAR(MAX) NOT NULL, CreatedBy NVARCHAR(256) NULL, CreateDate DATETIME NOT NULL);
CREATE TABLE PrescriptionXSD (PrescriptionXSDType NVARCHAR(50) PRIMARY KEY, PrescriptionXSD NVARCHAR(MAX) NOT NULL);
CREATE TABLE OptionalPrescriptionFeature (SupportedFeature NVARCHAR(100) PRIMARY KEY);

-- Upload scheduling: timeslots with their capacity, each client's reservations, and the usage log
CREATE TABLE UploadTimeslot (TimeslotID SMALLINT NOT NULL, TimeslotDate DATETIME NOT NULL, QuantityAvailable INT NOT NULL,
    PRIMARY KEY (TimeslotID, TimeslotDate));
CREATE TABLE UploadSchedule (Token NVARCHAR(100) NOT NULL, TimeslotID SMALLINT NOT NULL, TimeslotDate DATETIME NOT NULL,
    QuantityGranted INT NOT NULL, QuantityUsed INT NOT NULL DEFAULT 0, HighPriorityRequest BIT NOT NULL DEFAULT 0,
    PRIMARY KEY (Token, TimeslotID, TimeslotDate));
CREATE TABLE UploadScheduleLog (UploadScheduleLogID INT IDENTITY(1,1) PRIMARY KEY, Token NVARCHAR(100) NOT NULL, TimeslotID INT NOT NULL,
    ActualUploaded INT NOT NULL, ScheduledStartDate DATETIME NOT NULL, ActualStartDate DATETIME NOT NULL, FinishDate DATETIME NOT NULL,
    Walkin BIT NOT NULL, SizeInBytes INT NOT NULL);

-- Features and feature sets
CREATE TABLE Feature (FeatureID INT IDENTITY(1,1) PRIMARY KEY, FeatureTag NVARCHAR(50) NOT NULL UNIQUE);
CREATE TABLE CompanyFeature (CompanyID INT NOT NULL, FeatureID INT NOT NULL, PRIMARY KEY (CompanyID, FeatureID));
CREATE TABLE FeatureSet (FeatureSetID SMALLINT PRIMARY KEY, FeatureSetName NVARCHAR(50) NOT NULL, IsLPPR BIT NOT NULL DEFAULT 0);
CREATE TABLE CompanyFeatureSet (CompanyID INT PRIMARY KEY, FeatureSetID SMALLINT NOT NULL);

-- Users, security, people and company provisioning
CREATE TYPE dbo.udtList AS TABLE (ListItem NVARCHAR(100));
CREATE TYPE dbo.udtKeyValuePair AS TABLE ([Key] NVARCHAR(100), Value NVARCHAR(4000));
CREATE TABLE Company (CompanyID SMALLINT IDENTITY(1,1) PRIMARY KEY, CompanyGUID UNIQUEIDENTIFIER NOT NULL, CompanyName NVARCHAR(100) NOT NULL,
    CompanyTypeID TINYINT NOT NULL DEFAULT 0, SoldToCompanyID NVARCHAR(10) NULL, ShipToCompanyID NVARCHAR(10) NULL, CsrID NVARCHAR(50) NULL,
    SAPCode NVARCHAR(10) NULL, CountryID SMALLINT NULL, Deleted BIT NOT NULL DEFAULT 0, CreatedBy NVARCHAR(50) NULL, DateCreated DATETIME NULL);
CREATE TABLE ContactInformation (ContactInformationID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, Address1 NVARCHAR(100) NULL,
    Address2 NVARCHAR(100) NULL, City NVARCHAR(50) NULL, State NVARCHAR(50) NULL, PostalCode NVARCHAR(20) NULL, Country NVARCHAR(50) NULL,
    HomePhone NVARCHAR(25) NULL, WorkPhone NVARCHAR(25) NULL, AlternatePhone NVARCHAR(25) NULL, Fax NVARCHAR(25) NULL, Email NVARCHAR(100) NULL,
    URL NVARCHAR(200) NULL);
CREATE TABLE Office (OfficeID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, ContactInformationID INT NOT NULL, OfficeTypeID TINYINT NOT NULL,
    TimeZoneID SMALLINT NOT NULL DEFAULT 0, OfficeGUID UNIQUEIDENTIFIER NOT NULL, OfficeName NVARCHAR(50) NOT NULL, ContactName NVARCHAR(100) NULL,
    Logo VARBINARY(MAX) NULL, LastUpdateTime SMALLDATETIME NOT NULL, Registered BIT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0,
    DSTObserved BIT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL, LanguageCode INT NULL);
CREATE TABLE Person (PersonID INT IDENTITY(1,1) PRIMARY KEY, PersonGUID UNIQUEIDENTIFIER NOT NULL, CompanyID SMALLINT NOT NULL, OfficeID INT NULL,
    ContactInformationID INT NULL, GenderID TINYINT NOT NULL DEFAULT 0, MaritalStatusID TINYINT NOT NULL DEFAULT 0, FirstName NVARCHAR(25) NULL,
    MiddleName NVARCHAR(25) NULL, LastName NVARCHAR(25) NULL, Suffix NVARCHAR(10) NULL, Title NVARCHAR(50) NULL, BirthDate DATETIME NULL,
    DateCreated DATETIME NULL, DateUpdated DATETIME NULL, Registered BIT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Users (UserID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, UserName NVARCHAR(50) NOT NULL UNIQUE, Password VARBINARY(64) NULL,
    Locked BIT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0, PatientAccessFilter INT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL,
    PasswordExpirationDays INT NOT NULL DEFAULT 0, LastPasswordChange DATETIME NULL);
CREATE TABLE Role (RoleID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL UNIQUE);
CREATE TABLE PersonRole (PersonID INT NOT NULL, RoleID TINYINT NOT NULL, PRIMARY KEY (PersonID, RoleID));
CREATE TABLE Physician (PhysicianID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, SpecialtyID INT NOT NULL DEFAULT 0, UPIN NVARCHAR(25) NULL,
    HospitalAffiliation NVARCHAR(100) NULL, GroupPractice NVARCHAR(100) NULL);
CREATE TABLE AuthorizedPhysician (CompanyID SMALLINT NOT NULL, PhysicianID INT NOT NULL, AuthorizedBy NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, PhysicianID));
CREATE TABLE PhysicianInvitation (InvitationGUID UNIQUEIDENTIFIER PRIMARY KEY, InviterUserID INT NOT NULL, CompanyID SMALLINT NOT NULL,
    PhysicianEmail NVARCHAR(100) NOT NULL, EmailText NVARCHAR(MAX) NULL, DateCreated DATETIME NOT NULL, Confirmed BIT NOT NULL DEFAULT 0,
    Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE PasswordHistory (UserID INT NOT NULL, Password VARBINARY(64) NOT NULL, DateChanged DATETIME NOT NULL);
CREATE TABLE UserPreference (UserID INT NOT NULL, PreferenceID SMALLINT NOT NULL, Value NVARCHAR(4000) NULL, PRIMARY KEY (UserID, PreferenceID));
CREATE TABLE UserDefinedFieldValue (UserID INT NOT NULL, [Key] NVARCHAR(100) NOT NULL, Value NVARCHAR(4000) NULL, PRIMARY KEY (UserID, [Key]));
CREATE TABLE PatientGroup (GroupID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, GroupName NVARCHAR(100) NOT NULL, IsActive BIT NOT NULL DEFAULT 1);
CREATE TABLE UserPatientGroup (UserID INT NOT NULL, GroupID INT NOT NULL, SortOrder INT NOT NULL, PRIMARY KEY (UserID, GroupID));
CREATE TABLE UserPatients (UserID INT NOT NULL, PatientID INT NOT NULL, PRIMARY KEY (UserID, PatientID));
CREATE TABLE AuthenticationToken (Token NVARCHAR(100) NOT NULL, WebServiceID INT NOT NULL, Username NVARCHAR(50) NOT NULL, MachineID VARBINARY(64) NULL,
    CreateDate DATETIME NOT NULL, ExpireDate DATETIME NOT NULL, DeltaExpire INT NOT NULL, Locked BIT NOT NULL DEFAULT 0, PRIMARY KEY (Token, WebServiceID));
CREATE TABLE LoginHistory (LoginHistoryID INT IDENTITY(1,1) PRIMARY KEY, UserID INT NOT NULL, Username NVARCHAR(50) NOT NULL, LoginDate DATETIME NOT NULL);
CREATE TABLE FailedLogin (FailedLoginID INT IDENTITY(1,1) PRIMARY KEY, Username NVARCHAR(50) NOT NULL, AttemptDate DATETIME NOT NULL);
CREATE TABLE AuthorizationRule (AuthorizationRuleID INT IDENTITY(1,1) PRIMARY KEY, Description NVARCHAR(100) NOT NULL UNIQUE,
    Expression NVARCHAR(MAX) NOT NULL, AccessLevelID INT NOT NULL DEFAULT 1, CreatedBy NVARCHAR(50) NULL);
CREATE TABLE SystemAuthentication (AuthenticationTypeID INT NOT NULL);
CREATE TABLE ExternalAuthorization (OfficeID INT NOT NULL, AuthorizedCompanyID SMALLINT NOT NULL, AccessLevelID INT NOT NULL, PRIMARY KEY (OfficeID, AuthorizedCompanyID));
CREATE TABLE Agreement (AgreementID INT IDENTITY(1,1) PRIMARY KEY, Username NVARCHAR(50) NOT NULL, DateAccepted DATETIME NOT NULL,
    DigitalSignature NVARCHAR(100) NULL, AgreementTypeID SMALLINT NOT NULL, AgreementText NVARCHAR(MAX) NULL, AuthorizerName NVARCHAR(100) NULL,
    AuthorizerTitle NVARCHAR(100) NULL, PrimaryContact NVARCHAR(100) NULL, AuthorizerPhone NVARCHAR(25) NULL, AuthorizerEmail NVARCHAR(100) NULL);
CREATE TABLE ReferralAccountCreationResult (CreationID INT IDENTITY(1,1) PRIMARY KEY, PassPhrase NVARCHAR(100) NOT NULL, InitialUsername NVARCHAR(50) NULL,
    ReferralAccountCreationResult NVARCHAR(4000) NULL);

-- Patients (the columns the questionnaire, notification and MyDay procedures read) and a user's access level to a patient
CREATE TABLE Patient (PatientID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, ClinicianID INT NULL, SleepDrID INT NULL, PatientUUID NVARCHAR(50) NULL,
    Photo VARBINARY(MAX) NULL, DateCreated DATETIME NULL, Active BIT NOT NULL DEFAULT 1);
CREATE TABLE PatientAccessLevel (UserID INT NOT NULL, PatientID INT NOT NULL, AccessLevelID TINYINT NOT NULL, PRIMARY KEY (UserID, PatientID));

-- Questionnaires and interactions: custom templates, ESS/FOSQ/short FOSQ/follow-up answers, phone-in compliance
CREATE TYPE dbo.udtQuestions AS TABLE (QuestionID INT, QuestionOrderID INT, QuestionText NVARCHAR(1000), IsRequired BIT, QuestionTypeID INT);
CREATE TABLE QuestionnaireTemplate (QuestionnaireTemplateID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, TemplateName VARCHAR(200) NOT NULL,
    TemplateVersion INT NOT NULL DEFAULT 1, IsActive BIT NOT NULL, ModifiedBy NVARCHAR(256) NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE QuestionnaireQuestion (QuestionID INT IDENTITY(1,1) PRIMARY KEY, QuestionnaireTemplateID INT NOT NULL, QuestionOrderID INT NOT NULL,
    QuestionText NVARCHAR(1000) NOT NULL, IsRequired BIT NOT NULL, QuestionTypeID INT NOT NULL);
CREATE TABLE QuestionnaireAnswer (InteractionID INT NOT NULL, QuestionID INT NOT NULL, Answer NVARCHAR(MAX) NULL, PRIMARY KEY (InteractionID, QuestionID));
CREATE TABLE Interaction (InteractionID INT IDENTITY(1,1) PRIMARY KEY, InteractionGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NULL,
    PatientID INT NOT NULL, InteractionTypeID SMALLINT NOT NULL, InteractionTime DATETIME NULL, LastUpdateTime DATETIME NULL, CreatedBy INT NULL,
    Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE QuestionnaireTest (InteractionID INT NOT NULL, PatientID INT NOT NULL, QuestionNum TINYINT NOT NULL, Answer TINYINT NULL,
    PRIMARY KEY (InteractionID, QuestionNum));
CREATE TABLE QuestionnaireSummary (InteractionID INT PRIMARY KEY, PatientID INT NOT NULL, Score FLOAT NULL);
CREATE TABLE PhoneInCompliance (InteractionID INT PRIMARY KEY, CompanyID INT NULL, TherapyStartDate DATETIME NULL, TotalBlowerHours FLOAT NULL,
    TotalSessions4Hours INT NULL, TotalTherapyHours FLOAT NULL, Checksum INT NULL, HumidifierSettings INT NULL, TherapyHours7DayAvg FLOAT NULL,
    TherapyHours30DayAvg FLOAT NULL, Sessions4HoursIn7Days INT NULL, Sessions4HoursIn30Days INT NULL);

-- Notifications, reminders and MyDay
CREATE TYPE dbo.udtNotificationData AS TABLE (CompanyID INT, PatientID INT, NotificationCategoryID INT, NotificationTypeID INT,
    NotificationText NVARCHAR(MAX), EffectiveDateRangeStart DATETIME, EffectiveDateRangeEnd DATETIME);
CREATE TYPE dbo.udtTypeAndSubtype AS TABLE (TypeID INT, SubTypeID INT);
CREATE TABLE NotificationTypes (NotificationTypeID INT PRIMARY KEY, NotificationCategoryID SMALLINT NOT NULL, NotificationEventID INT NOT NULL,
    Description NVARCHAR(100) NULL, CountGroup NVARCHAR(20) NULL);
CREATE TABLE Notifications (NotificationID INT IDENTITY(1,1) PRIMARY KEY, NotificationTypeID INT NOT NULL, NotificationCategoryID SMALLINT NULL,
    CompanyID INT NULL, PatientID INT NULL, UserName NVARCHAR(256) NULL, NotificationText NVARCHAR(MAX) NULL, DateCreated DATETIME NOT NULL,
    EffectiveDateRangeStart DATE NULL, EffectiveDateRangeEnd DATE NULL, Acknowledged BIT NOT NULL DEFAULT 0, AcknowledgementDate DATETIME NULL,
    AcknowledgedBy NVARCHAR(256) NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE PatientSummarizedData (PatientID INT PRIMARY KEY, CMSComplianceAchieved BIT NOT NULL DEFAULT 0, LastUpdatedBy NVARCHAR(256) NULL,
    InteractionCount INT NULL, LastInteractionTime DATETIME NULL, UsagePercentage TINYINT NULL, UsageDays TINYINT NULL, QuickScore TINYINT NULL,
    Best30StartDate DATETIME NULL, Best30EndDate DATETIME NULL, CMSCompliancePercentage FLOAT NULL);
CREATE TABLE Reminder (ReminderID INT IDENTITY(1,1) PRIMARY KEY, ReminderGUID UNIQUEIDENTIFIER NULL, PatientID INT NOT NULL, CompanyID INT NULL,
    CreationDate DATETIME NULL, DueDate DATETIME NULL, Completed BIT NOT NULL DEFAULT 0, ReminderText NVARCHAR(1000) NULL, CompletedDate DATETIME NULL,
    LastUpdateTime DATETIME NULL, Increment SMALLINT NULL, DurationType INT NULL, Deleted BIT NOT NULL DEFAULT 0, CreateById INT NULL);
-- A patient's notifications with the patient, the patient's company and the sleep doctor's company
CREATE VIEW vPatientNotification AS
SELECT n.NotificationID, n.NotificationTypeID, n.NotificationCategoryID, n.DateCreated AS NotificationDateCreated, n.EffectiveDateRangeStart,
    n.EffectiveDateRangeEnd, n.NotificationText, n.Acknowledged, n.AcknowledgementDate, n.Deleted, n.UserName, p.PatientID, p.CompanyID AS PatientCompanyID,
    p.ClinicianID, p.SleepDrID, pe.PersonGUID, pe.FirstName, pe.LastName, pe.MiddleName, p.DateCreated, ci.HomePhone, c.CompanyName, sd.CompanyID AS SleepDrCompanyID,
    cu.CompanyID AS UserCompanyID
FROM Notifications n JOIN Patient p ON p.PatientID = n.PatientID JOIN Person pe ON pe.PersonID = p.PatientID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
    LEFT JOIN Company c ON c.CompanyID = p.CompanyID LEFT JOIN Person sd ON sd.PersonID = p.SleepDrID LEFT JOIN Users cu ON cu.UserName = n.UserName;

-- Therapy data, summaries and recalculation (issue 7). Downloads are interactions (type 1) with a Download row; their blobs,
-- waveforms and the therapy data repository are in EncoreWarehouse. Days and sessions are summarized per patient.
CREATE TYPE dbo.udtGenBigIDs AS TABLE (ID BIGINT);
CREATE TYPE dbo.udtGenDates AS TABLE (GenDate DATETIME);
CREATE TYPE dbo.udtSessionDates AS TABLE (StartDate DATETIME, EndDate DATETIME);
CREATE TYPE dbo.udtDeviceSessions AS TABLE (CompanyID INT, PatientID INT, StartTime DATETIME, EndTime DATETIME, AppSessionID BIGINT,
    TherapySessionSummaryData VARBINARY(MAX), CompressionTypeID INT, Suspect BIT);
CREATE TYPE dbo.udtTherapyDayStorage AS TABLE (PatientID INT, DayStorageDate DATETIME, TherapyDayStorageData VARBINARY(MAX), CompressionTypeID INT, Suspect BIT);
CREATE TYPE dbo.udtTherapySplitDayStorage AS TABLE (PatientID INT, InteractionID INT, DayStorageDate DATETIME, TherapyDayStorageData VARBINARY(MAX),
    Version INT, SerializedType INT, Usage INT, AHI REAL, LargeLeakMinutes REAL, ClearAirwayApnea REAL, PeriodicBreathingMinutes REAL,
    CompressionTypeID INT, DuplicateTypeID INT, UpdateStoredAsDuplicate BIT, BlowerTimeDuration REAL, AverageLeak REAL, AverageCPAP REAL,
    AverageEPAP REAL, AverageIPAP REAL, NinetyPctCPAP REAL, NinetyPctEPAP REAL, NinetyPctIPAP REAL, AutoCPAPPeakAverage REAL);
CREATE TYPE dbo.udtTherapyDayStatData AS TABLE (PatientID INT, DayStorageDate DATETIME, StatsSerializedType INT, StatsVersion INT,
    TherapyDayStatsData VARBINARY(MAX), Usage INT);
CREATE TYPE dbo.udtTherapyAggregates AS TABLE (PatientID INT, DayStorageDate DATETIME, Usage INT, AHI REAL, LargeLeakMinutes REAL, ClearAirwayApnea REAL,
    PeriodicBreathingMinutes REAL, BlowerTimeDuration REAL, AverageLeak REAL, AverageCPAP REAL, AverageEPAP REAL, AverageIPAP REAL, NinetyPctCPAP REAL,
    NinetyPctEPAP REAL, NinetyPctIPAP REAL, AutoCPAPPeakAverage REAL, Suspect BIT);
CREATE TYPE dbo.udtWaveForms AS TABLE (CompanyID INT, InteractionID INT, AppSessionID BIGINT, WaveFormData VARBINARY(MAX), Version INT,
    SerializedType INT, CompressionTypeID INT, PeriodicChannelTypeID TINYINT);
CREATE TYPE dbo.udtTherapyData AS TABLE (CompanyID INT, InteractionID INT, Version INT, SerializedType INT, TherapyData VARBINARY(MAX), CompressionTypeID INT);
CREATE TABLE PatientComplianceInactiveDays (PatientID INT NOT NULL, CompanyID INT NULL, InactiveDayDate DATETIME NOT NULL, CreatedBy NVARCHAR(256) NULL,
    PRIMARY KEY (PatientID, InactiveDayDate));
CREATE TABLE Download (InteractionID INT PRIMARY KEY, CompanyID INT NULL, PatientID INT NOT NULL, DownloadSourceID TINYINT NULL, FormatID SMALLINT NULL,
    UnitSerial NVARCHAR(50) NULL, UnitModel NVARCHAR(50) NULL, DeviceFirmwareVersion NVARCHAR(50) NULL, EncoreID NVARCHAR(50) NULL,
    FirstSessionTime DATETIME NULL, LastSessionTime DATETIME NULL, MaxAppSessionID BIGINT NULL, LastUnitModeID SMALLINT NULL,
    Suspect BIT NOT NULL DEFAULT 0, ComplianceCompleted BIT NOT NULL DEFAULT 0, DateCreated DATETIME NULL);
CREATE TABLE DeviceSessions (CompanyID INT NULL, PatientID INT NOT NULL, StartTime DATETIME NOT NULL, EndTime DATETIME NULL, AppSessionID BIGINT NOT NULL,
    TherapySessionSummaryData VARBINARY(MAX) NULL, CompressionTypeID TINYINT NOT NULL, Suspect BIT NOT NULL DEFAULT 0, PRIMARY KEY (PatientID, StartTime));
CREATE TABLE TherapyDayStorage (PatientID INT NOT NULL, DayStorageDate DATETIME NOT NULL, TherapyDayStorageData VARBINARY(MAX) NULL,
    CompressionTypeID TINYINT NOT NULL, Suspect BIT NOT NULL DEFAULT 0, StatsSerializedType INT NULL, StatsVersion INT NULL,
    TherapyDayStatsData VARBINARY(MAX) NULL, Usage INT NULL, PRIMARY KEY (PatientID, DayStorageDate));
CREATE TABLE TherapySplitDayStorage (PatientID INT NOT NULL, InteractionID INT NULL, DayStorageDate DATETIME NOT NULL, TherapyDayStorageData VARBINARY(MAX) NULL,
    Version INT NULL, SerializedType INT NULL, CompressionTypeID TINYINT NOT NULL, DuplicateTypeID INT NULL, UpdateStoredAsDuplicate BIT NULL,
    PRIMARY KEY (PatientID, DayStorageDate));
CREATE TABLE TherapyDayAggregate (PatientID INT NOT NULL, DayStorageDate DATETIME NOT NULL, Usage INT NOT NULL, AHI REAL NULL, LargeLeakMinutes REAL NULL,
    ClearAirwayApnea REAL NULL, PeriodicBreathingMinutes REAL NULL, BlowerTimeDuration REAL NULL, AverageLeak REAL NULL, AverageCPAP REAL NULL,
    AverageEPAP REAL NULL, AverageIPAP REAL NULL, NinetyPctCPAP REAL NULL, NinetyPctEPAP REAL NULL, NinetyPctIPAP REAL NULL, AutoCPAPPeakAverage REAL NULL,
    Suspect BIT NOT NULL DEFAULT 0, PRIMARY KEY (PatientID, DayStorageDate));
CREATE TABLE SummarizedDataCache (PatientID INT PRIMARY KEY, SummarizedData VARBINARY(MAX) NULL, LastAccessed DATETIME NOT NULL);
CREATE TABLE ComplianceVIC (InteractionID INT PRIMARY KEY, CompanyID INT NULL, DaysMoreThan4Hours INT NULL, Checkcode NVARCHAR(50) NULL,
    ProvidedBy NVARCHAR(100) NULL, RecordedBy NVARCHAR(100) NULL, StartDateFromDevice DATETIME NULL);
CREATE TABLE ComplianceVIC90 (InteractionID INT PRIMARY KEY, CompanyID INT NULL, VIC90Code NVARCHAR(50) NULL, ProvidedBy NVARCHAR(100) NULL,
    RecordedBy NVARCHAR(100) NULL, CompliantDays TINYINT NULL, DaysWithUsage TINYINT NULL, StartDate DATE NULL, EndDate DATE NULL,
    Best30StartDate DATE NULL, Best30EndDate DATE NULL, Best30CompliantDays TINYINT NULL, AverageTherapyHoursPerDay DECIMAL(5,2) NULL,
    AverageCode BIT NOT NULL DEFAULT 0, RangeAchieved BIT NOT NULL DEFAULT 0);
CREATE TABLE PatientRecalculationQueue (QueueID BIGINT IDENTITY(1,1) PRIMARY KEY, Precedence TINYINT NOT NULL, PatientID INT NOT NULL, CompanyID INT NULL,
    RecalculationTypeID TINYINT NOT NULL, RecalculationAttempt TINYINT NOT NULL DEFAULT 0, StartTime DATETIME NULL, EndTime DATETIME NULL,
    Locked BIT NOT NULL DEFAULT 0, LockedTime DATETIME NULL, CreatedBy NVARCHAR(256) NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE FailedPatientRecalculation (FailedQueueID BIGINT NOT NULL, RetryQueueID BIGINT NOT NULL, RecalculationTypeID TINYINT NOT NULL,
    RecalculationAttempt TINYINT NOT NULL, PatientID INT NOT NULL, CompanyID INT NULL, StartTime DATETIME NULL, EndTime DATETIME NULL,
    DateCreated DATETIME NOT NULL);
CREATE TABLE InteractionReminderResolution (InteractionID INT NOT NULL, ReminderID INT NOT NULL, CreatedBy NVARCHAR(256) NULL,
    PRIMARY KEY (InteractionID, ReminderID));

-- Devices, equipment and prescriptions (issue 8): a company's equipment list, unit modes and which devices run them, device
-- support types, company and country availability of devices; device and equipment prescriptions with their settings per rank
-- and history; modems and their queued requests; diagnostics, device status, trials, performance checks, invalid downloads
CREATE TABLE Equipment (EquipmentID INT IDENTITY(1,1) PRIMARY KEY, EquipmentGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL,
    EquipmentTypeID INT NOT NULL, Description NVARCHAR(100) NOT NULL, Deleted BIT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL, SortOrder INT NULL);
CREATE TABLE UnitMode (UnitModeID INT PRIMARY KEY, Mode NVARCHAR(50) NOT NULL, Attribute NVARCHAR(50) NULL, Description NVARCHAR(100) NOT NULL);
CREATE TABLE DeviceSupportType (DeviceSupportTypeID INT PRIMARY KEY, Description NVARCHAR(50) NOT NULL UNIQUE);
CREATE TABLE DeviceCountry (DeviceID INT NOT NULL, CountryID SMALLINT NOT NULL, PRIMARY KEY (DeviceID, CountryID));
CREATE TABLE CompanyDevice (CompanyID INT NOT NULL, DeviceID INT NOT NULL, Enabled BIT NOT NULL DEFAULT 1, PRIMARY KEY (CompanyID, DeviceID));
CREATE TABLE CircuitType (CircuitTypeID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL UNIQUE);
CREATE TABLE Prescriptions (PrescriptionID INT IDENTITY(1,1) PRIMARY KEY, InteractionID INT NOT NULL, CompanyID INT NULL,
    PrescriptionTypeID TINYINT NOT NULL, EquipmentID INT NULL, DeviceID SMALLINT NULL, UnitModeID INT NULL, SerialNumber NVARCHAR(50) NULL,
    Comments NVARCHAR(1000) NULL, PrescribedBy INT NULL, ReminderID INT NULL, CheckSum INT NULL, UnitModelNumber NVARCHAR(50) NULL,
    CircuitTypeID TINYINT NULL, PrescriptionStateID TINYINT NULL, Valid BIT NOT NULL DEFAULT 1, EncoreID NVARCHAR(50) NULL, ModemEnabled INT NULL,
    DownloadInteractionID INT NULL, ExpirationDate DATETIME NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE PrescriptionHistory (PrescriptionID INT NOT NULL, PrescriptionTypeID TINYINT NOT NULL, ActionDate DATETIME NOT NULL,
    CreatedBy NVARCHAR(256) NULL);
CREATE TABLE PrescriptionSettingsDefinition (PrescriptionSettingsDefinitionID INT PRIMARY KEY, SettingCode NVARCHAR(50) NOT NULL UNIQUE,
    DataType NVARCHAR(10) NOT NULL);
CREATE TABLE PrescriptionSettings (PrescriptionSettingsID INT IDENTITY(1,1) PRIMARY KEY, PrescriptionID INT NOT NULL, UnitModeID INT NULL,
    Rank SMALLINT NOT NULL);
CREATE TABLE PrescriptionSettingsInt (PrescriptionSettingsID INT NOT NULL, PrescriptionID INT NOT NULL, PrescriptionSettingsDefinitionID INT NOT NULL,
    Value INT NULL);
CREATE TABLE PrescriptionSettingsDecimal (PrescriptionSettingsID INT NOT NULL, PrescriptionID INT NOT NULL, PrescriptionSettingsDefinitionID INT NOT NULL,
    Value DECIMAL(18,4) NULL);
CREATE TABLE PrescriptionSettingsString (PrescriptionSettingsID INT NOT NULL, PrescriptionID INT NOT NULL, PrescriptionSettingsDefinitionID INT NOT NULL,
    Value NVARCHAR(1000) NULL);
CREATE TYPE dbo.udtDevicePrescription AS TABLE (Mode NVARCHAR(50), Attribute NVARCHAR(50), Rank SMALLINT, SettingCode NVARCHAR(50),
    SettingValueInt INT, SettingValueString NVARCHAR(1000), SettingValueFloat DECIMAL(18,4), SettingDataType NVARCHAR(10));
CREATE TABLE Modem (ModemSerialNumber NVARCHAR(50) PRIMARY KEY, EncoreID NVARCHAR(50) NULL, DeviceSerialNumber NVARCHAR(50) NULL, ICCID NVARCHAR(50) NULL,
    CompanyID SMALLINT NULL, PatientID INT NULL, NextCall DATETIME NULL);
CREATE TABLE ModemQueue (ModemQueueID INT IDENTITY(1,1) PRIMARY KEY, ModemQueueTypeID INT NOT NULL, ReferenceID INT NULL, PatientID INT NULL,
    DeviceSerialNumber NVARCHAR(50) NULL, CreatedBy NVARCHAR(256) NULL, DateCreated DATETIME NOT NULL);
-- An equipment prescription with its interaction, equipment and replacement reminder
CREATE VIEW vEquipmentPrescription AS
SELECT i.InteractionID, i.InteractionGUID, i.PatientID, i.CompanyID, i.CreatedBy, i.InteractionTime, i.LastUpdateTime AS InteractionLastUpdateTime,
    p.PrescriptionID, p.Comments, p.PrescribedBy, p.EquipmentID, e.EquipmentTypeID, e.Description, p.SerialNumber, r.ReminderID, r.ReminderGUID,
    r.CreationDate, r.DueDate, r.Completed, r.ReminderText, r.CompletedDate, r.LastUpdateTime AS ReminderLastUpdateTime, r.Increment,
    r.DurationType AS Duration
FROM Prescriptions p JOIN Interaction i ON i.InteractionID = p.InteractionID AND i.Deleted = 0
JOIN Equipment e ON e.EquipmentID = p.EquipmentID
LEFT JOIN Reminder r ON r.ReminderID = p.ReminderID
WHERE p.Deleted = 0;
-- A device prescription with its interaction, device code and circuit type
CREATE VIEW vDevicePrescription AS
SELECT i.InteractionID, i.InteractionGUID, i.PatientID, i.CompanyID, i.InteractionTime, i.LastUpdateTime, i.CreatedBy, p.PrescriptionID AS PrescriptionId,
    p.Comments, p.PrescribedBy, p.CheckSum, p.UnitModelNumber, d.DeviceCode AS Device, c.Description AS CircuitType, p.PrescriptionStateID,
    p.PrescriptionTypeID, p.SerialNumber, p.Valid, p.UnitModeID
FROM Prescriptions p JOIN Interaction i ON i.InteractionID = p.InteractionID AND i.Deleted = 0
JOIN Device d ON d.DeviceID = p.DeviceID
LEFT JOIN CircuitType c ON c.CircuitTypeID = p.CircuitTypeID
WHERE p.Deleted = 0 AND p.PrescriptionTypeID = 1;
-- Each stored prescription setting with its code, data type, rank and value
CREATE VIEW vPrescriptionSetting AS
SELECT s.PrescriptionID, s.Rank, d.SettingCode, d.DataType, CAST(v.Value AS TEXT) AS Value
FROM PrescriptionSettings s JOIN PrescriptionSettingsInt v ON v.PrescriptionSettingsID = s.PrescriptionSettingsID
JOIN PrescriptionSettingsDefinition d ON d.PrescriptionSettingsDefinitionID = v.PrescriptionSettingsDefinitionID
UNION ALL
SELECT s.PrescriptionID, s.Rank, d.SettingCode, d.DataType, CAST(v.Value AS TEXT)
FROM PrescriptionSettings s JOIN PrescriptionSettingsDecimal v ON v.PrescriptionSettingsID = s.PrescriptionSettingsID
JOIN PrescriptionSettingsDefinition d ON d.PrescriptionSettingsDefinitionID = v.PrescriptionSettingsDefinitionID
UNION ALL
SELECT s.PrescriptionID, s.Rank, d.SettingCode, d.DataType, v.Value
FROM PrescriptionSettings s JOIN PrescriptionSettingsString v ON v.PrescriptionSettingsID = s.PrescriptionSettingsID
JOIN PrescriptionSettingsDefinition d ON d.PrescriptionSettingsDefinitionID = v.PrescriptionSettingsDefinitionID;
