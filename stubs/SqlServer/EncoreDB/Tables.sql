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
    DualPrescriptionSupported BIT NOT NULL DEFAULT 0, CreatedBy NVARCHAR(256) NULL);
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

-- People, offices and companies: the columns the questionnaire, notification and MyDay procedures read
CREATE TABLE Company (CompanyID INT IDENTITY(1,1) PRIMARY KEY, CompanyName NVARCHAR(100) NOT NULL);
CREATE TABLE Office (OfficeID INT IDENTITY(1,1) PRIMARY KEY, OfficeGUID UNIQUEIDENTIFIER NULL, CompanyID INT NOT NULL, OfficeName NVARCHAR(100) NULL);
CREATE TABLE Person (PersonID INT IDENTITY(1,1) PRIMARY KEY, PersonGUID UNIQUEIDENTIFIER NULL, CompanyID INT NULL, OfficeID INT NULL,
    FirstName NVARCHAR(50) NULL, MiddleName NVARCHAR(50) NULL, LastName NVARCHAR(50) NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Users (UserID INT IDENTITY(1,1) PRIMARY KEY, UserName NVARCHAR(256) NOT NULL UNIQUE, PersonID INT NULL, CompanyID INT NULL);
CREATE TABLE Patient (PatientID INT PRIMARY KEY, CompanyID INT NOT NULL, ClinicianID INT NULL, SleepDrID INT NULL, PatientUUID NVARCHAR(50) NULL,
    HomePhone NVARCHAR(50) NULL, Photo VARBINARY(MAX) NULL, DateCreated DATETIME NULL, Active BIT NOT NULL DEFAULT 1);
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
CREATE TABLE PatientSummarizedData (PatientID INT PRIMARY KEY, CMSComplianceAchieved BIT NOT NULL DEFAULT 0, LastUpdatedBy NVARCHAR(256) NULL);
CREATE TABLE Reminder (ReminderID INT IDENTITY(1,1) PRIMARY KEY, ReminderGUID UNIQUEIDENTIFIER NULL, PatientID INT NOT NULL, CompanyID INT NULL,
    CreationDate DATETIME NULL, DueDate DATETIME NULL, Completed BIT NOT NULL DEFAULT 0, ReminderText NVARCHAR(1000) NULL, CompletedDate DATETIME NULL,
    LastUpdateTime DATETIME NULL, Increment SMALLINT NULL, DurationType INT NULL, Deleted BIT NOT NULL DEFAULT 0, CreateById INT NULL);
-- A patient's notifications with the patient, the patient's company and the sleep doctor's company
CREATE VIEW vPatientNotification AS
SELECT n.NotificationID, n.NotificationTypeID, n.NotificationCategoryID, n.DateCreated AS NotificationDateCreated, n.EffectiveDateRangeStart,
    n.EffectiveDateRangeEnd, n.NotificationText, n.Acknowledged, n.AcknowledgementDate, n.Deleted, n.UserName, p.PatientID, p.CompanyID AS PatientCompanyID,
    p.ClinicianID, p.SleepDrID, pe.PersonGUID, pe.FirstName, pe.LastName, pe.MiddleName, p.DateCreated, p.HomePhone, c.CompanyName, sd.CompanyID AS SleepDrCompanyID,
    cu.CompanyID AS UserCompanyID
FROM Notifications n JOIN Patient p ON p.PatientID = n.PatientID JOIN Person pe ON pe.PersonID = p.PatientID
    LEFT JOIN Company c ON c.CompanyID = p.CompanyID LEFT JOIN Person sd ON sd.PersonID = p.SleepDrID LEFT JOIN Users cu ON cu.UserName = n.UserName;
