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
