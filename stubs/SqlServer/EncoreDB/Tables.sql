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

-- Bulk import and EDI import (issue 11). Person (issue 3), Patient, Interaction, Reminder, PatientSummarizedData (issue 9) and
-- Equipment (issue 10) are copies of those areas' definitions; added here: PatientSummarizedData.InteractionCount/LastInteractionTime,
-- Equipment.Deleted.
CREATE TABLE Person (PersonID INT IDENTITY(1,1) PRIMARY KEY, PersonGUID UNIQUEIDENTIFIER NOT NULL, CompanyID SMALLINT NOT NULL, OfficeID INT NULL,
    ContactInformationID INT NULL, GenderID TINYINT NOT NULL DEFAULT 0, MaritalStatusID TINYINT NOT NULL DEFAULT 0, FirstName NVARCHAR(25) NULL,
    MiddleName NVARCHAR(25) NULL, LastName NVARCHAR(25) NULL, Suffix NVARCHAR(10) NULL, Title NVARCHAR(50) NULL, BirthDate DATETIME NULL,
    DateCreated DATETIME NULL, DateUpdated DATETIME NULL, Registered BIT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Patient (PatientID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, ClinicianID INT NULL, SleepDrID INT NULL, PatientUUID NVARCHAR(50) NULL,
    Photo VARBINARY(MAX) NULL, DateCreated DATETIME NULL, Active BIT NOT NULL DEFAULT 1);
CREATE TABLE Interaction (InteractionID INT IDENTITY(1,1) PRIMARY KEY, InteractionGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NULL,
    PatientID INT NOT NULL, InteractionTypeID SMALLINT NOT NULL, InteractionTime DATETIME NULL, LastUpdateTime DATETIME NULL, CreatedBy INT NULL,
    Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE PatientSummarizedData (PatientID INT PRIMARY KEY, CMSComplianceAchieved BIT NOT NULL DEFAULT 0, LastUpdatedBy NVARCHAR(256) NULL,
    InteractionCount INT NULL, LastInteractionTime DATETIME NULL);
CREATE TABLE Reminder (ReminderID INT IDENTITY(1,1) PRIMARY KEY, ReminderGUID UNIQUEIDENTIFIER NULL, PatientID INT NOT NULL, CompanyID INT NULL,
    CreationDate DATETIME NULL, DueDate DATETIME NULL, Completed BIT NOT NULL DEFAULT 0, ReminderText NVARCHAR(1000) NULL, CompletedDate DATETIME NULL,
    LastUpdateTime DATETIME NULL, Increment SMALLINT NULL, DurationType INT NULL, Deleted BIT NOT NULL DEFAULT 0, CreateById INT NULL);
CREATE TABLE Equipment (EquipmentID INT IDENTITY(1,1) PRIMARY KEY, EquipmentGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL,
    EquipmentTypeID INT NOT NULL, Description NVARCHAR(100) NOT NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Notes (NoteID INT IDENTITY(1,1) PRIMARY KEY, NoteGUID UNIQUEIDENTIFIER NOT NULL, PatientID INT NOT NULL, NoteTypeID TINYINT NOT NULL,
    NoteText NVARCHAR(MAX) NULL, toUserID INT NULL, fromUserID INT NULL, DateCreated DATETIME NOT NULL, CreatedBy NVARCHAR(256) NULL);
CREATE TABLE InteractionReminderResolution (InteractionID INT NOT NULL, ReminderID INT NOT NULL, CreatedBy NVARCHAR(256) NULL,
    PRIMARY KEY (InteractionID, ReminderID));
CREATE TABLE DownloadPrescription (DownloadInteractionID INT NOT NULL, PrescriptionInteractionID INT NOT NULL, CompanyID INT NOT NULL,
    CreatedBy NVARCHAR(256) NULL, PRIMARY KEY (DownloadInteractionID, PrescriptionInteractionID));
CREATE TABLE ImportEntityMapping (ImportEntityMappingID INT IDENTITY(1,1) PRIMARY KEY, CompanyID INT NOT NULL, EntityID NVARCHAR(256) NOT NULL,
    MappedEntityTypeID INT NOT NULL, EncoreAnywhereGUID UNIQUEIDENTIFIER NOT NULL, CreatedBy NVARCHAR(256) NULL,
    UNIQUE (CompanyID, MappedEntityTypeID, EntityID));
-- Set status codes 1-10 (7 error, 8 complete, 9 aborted, 10 complete with warnings); job status codes 1-11 (3 pending compliance,
-- 6 error, 7 complete, 8 aborted, 9 manually cleared, 10 manually cleaned up, 11 complete with warnings).
CREATE TABLE EDIJobSet (EDIJobSetID INT IDENTITY(1,1) PRIMARY KEY, CompanyID INT NOT NULL, Username NVARCHAR(256) NULL,
    EDIJobStatusID TINYINT NOT NULL DEFAULT 1, DataSourceName NVARCHAR(256) NULL, EDIVersion NVARCHAR(50) NULL, MachineID NVARCHAR(256) NULL,
    CreatedDate DATETIME NOT NULL, LastUpdate DATETIME NOT NULL, UserNotified BIT NOT NULL DEFAULT 0, EDIEntityJobCount INT NOT NULL DEFAULT 0,
    EDIDataSourceTypeID TINYINT NOT NULL DEFAULT 0);
CREATE TABLE EDIEntityJob (EDIEntityJobID INT IDENTITY(1,1) PRIMARY KEY, EDIJobSetID INT NOT NULL REFERENCES EDIJobSet (EDIJobSetID),
    CompanyID INT NOT NULL, EDIEntityTypeID INT NOT NULL, EntityIdentifier NVARCHAR(256) NOT NULL, EDIEntityJobStatusID TINYINT NOT NULL DEFAULT 1,
    MachineID NVARCHAR(256) NULL, Priority TINYINT NOT NULL DEFAULT 0, AllInteractionDataSuccessful BIT NOT NULL DEFAULT 1,
    FirstName NVARCHAR(100) NULL, MiddleName NVARCHAR(100) NULL, LastName NVARCHAR(100) NULL, PatientUUID NVARCHAR(100) NULL,
    CreatedBy NVARCHAR(256) NULL, LastUpdate DATETIME NOT NULL);
CREATE TABLE EDIComplianceImportJob (EDIEntityJobID INT PRIMARY KEY, CompanyID INT NOT NULL, ComplianceData VARBINARY(MAX) NULL,
    UserName NVARCHAR(256) NULL, EDIComplianceImportJobTypeID TINYINT NOT NULL, CompressionTypeID TINYINT NOT NULL, CreateDate DATETIME NOT NULL);
CREATE TABLE EDIPatientCreationJob (EDIPatientCreationJobID INT IDENTITY(1,1) PRIMARY KEY, EDIJobSetID INT NOT NULL, CompanyID INT NOT NULL,
    PatientData VARBINARY(MAX) NULL, UserName NVARCHAR(256) NULL, CompressionTypeID TINYINT NOT NULL, StartTime DATETIME NULL,
    CreateDate DATETIME NOT NULL);
CREATE TABLE ImportComplianceInteractionStatus (CompanyID INT NOT NULL, EntityID NVARCHAR(256) NOT NULL, ComplianceComplete BIT NOT NULL DEFAULT 0,
    CreatedBy NVARCHAR(256) NULL, PRIMARY KEY (CompanyID, EntityID));
