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

-- Lists, grid settings, business reports, PCM logos, therapy reports (issue 5). Company, ContactInformation, Office, Person, Users,
-- Role, PersonRole, Physician, AuthorizedPhysician (issue 3), Patient, UserPatients, Interaction, PhoneInCompliance (issue 9),
-- InsuranceProvider (issue 10), Equipment and PatientSummarizedData (issue 11) are copies of those areas' definitions; added here:
-- Company.CompanyPCMLogo, Office.PCMLogo, Physician.ExternalID, Patient.OfficeID/PcpID/SleepLabID/PrimaryInsuranceProviderID/
-- SecondaryInsuranceProviderID/GovernmentID/BestTimeToContact, InsuranceProvider.MaskReplacementMonths/MaskReplacementRate,
-- PatientSummarizedData.Best30StartDate/CMSCompliancePercentage/CMSNotificationCreatedDate/CMSNotificationDeletedDate.
CREATE TABLE Company (CompanyID SMALLINT IDENTITY(1,1) PRIMARY KEY, CompanyGUID UNIQUEIDENTIFIER NOT NULL, CompanyName NVARCHAR(100) NOT NULL,
    CompanyTypeID TINYINT NOT NULL DEFAULT 0, SoldToCompanyID NVARCHAR(10) NULL, ShipToCompanyID NVARCHAR(10) NULL, CsrID NVARCHAR(50) NULL,
    SAPCode NVARCHAR(10) NULL, CountryID SMALLINT NULL, Deleted BIT NOT NULL DEFAULT 0, CreatedBy NVARCHAR(50) NULL, DateCreated DATETIME NULL,
    CompanyPCMLogo VARBINARY(MAX) NULL);
CREATE TABLE ContactInformation (ContactInformationID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, Address1 NVARCHAR(100) NULL,
    Address2 NVARCHAR(100) NULL, City NVARCHAR(50) NULL, State NVARCHAR(50) NULL, PostalCode NVARCHAR(20) NULL, Country NVARCHAR(50) NULL,
    HomePhone NVARCHAR(25) NULL, WorkPhone NVARCHAR(25) NULL, AlternatePhone NVARCHAR(25) NULL, Fax NVARCHAR(25) NULL, Email NVARCHAR(100) NULL,
    URL NVARCHAR(200) NULL);
CREATE TABLE Office (OfficeID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, ContactInformationID INT NOT NULL, OfficeTypeID TINYINT NOT NULL,
    TimeZoneID SMALLINT NOT NULL DEFAULT 0, OfficeGUID UNIQUEIDENTIFIER NOT NULL, OfficeName NVARCHAR(50) NOT NULL, ContactName NVARCHAR(100) NULL,
    Logo VARBINARY(MAX) NULL, LastUpdateTime SMALLDATETIME NOT NULL, Registered BIT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0,
    DSTObserved BIT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL, LanguageCode INT NULL, PCMLogo VARBINARY(MAX) NULL);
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
    HospitalAffiliation NVARCHAR(100) NULL, GroupPractice NVARCHAR(100) NULL, ExternalID NVARCHAR(50) NULL);
CREATE TABLE AuthorizedPhysician (CompanyID SMALLINT NOT NULL, PhysicianID INT NOT NULL, AuthorizedBy NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, PhysicianID));
CREATE TABLE LoginHistory (LoginHistoryID INT IDENTITY(1,1) PRIMARY KEY, UserID INT NOT NULL, Username NVARCHAR(50) NOT NULL, LoginDate DATETIME NOT NULL);
CREATE TABLE Patient (PatientID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, ClinicianID INT NULL, SleepDrID INT NULL, PatientUUID NVARCHAR(50) NULL,
    Photo VARBINARY(MAX) NULL, DateCreated DATETIME NULL, Active BIT NOT NULL DEFAULT 1, OfficeID INT NULL, PcpID INT NULL, SleepLabID INT NULL,
    PrimaryInsuranceProviderID INT NULL, SecondaryInsuranceProviderID INT NULL, GovernmentID NVARCHAR(50) NULL, BestTimeToContact NVARCHAR(50) NULL);
CREATE TABLE UserPatients (UserID INT NOT NULL, PatientID INT NOT NULL, PRIMARY KEY (UserID, PatientID));
CREATE TABLE Interaction (InteractionID INT IDENTITY(1,1) PRIMARY KEY, InteractionGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NULL,
    PatientID INT NOT NULL, InteractionTypeID SMALLINT NOT NULL, InteractionTime DATETIME NULL, LastUpdateTime DATETIME NULL, CreatedBy INT NULL,
    Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE PhoneInCompliance (InteractionID INT PRIMARY KEY, CompanyID INT NULL, TherapyStartDate DATETIME NULL, TotalBlowerHours FLOAT NULL,
    TotalSessions4Hours INT NULL, TotalTherapyHours FLOAT NULL, Checksum INT NULL, HumidifierSettings INT NULL, TherapyHours7DayAvg FLOAT NULL,
    TherapyHours30DayAvg FLOAT NULL, Sessions4HoursIn7Days INT NULL, Sessions4HoursIn30Days INT NULL);
CREATE TABLE InsuranceProvider (InsuranceProviderID INT IDENTITY(1,1) PRIMARY KEY, InsuranceProviderGUID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    CompanyID INT NOT NULL, Name NVARCHAR(100) NOT NULL, PlanName NVARCHAR(100) NULL, Deleted BIT NOT NULL DEFAULT 0,
    MaskReplacementMonths INT NULL, MaskReplacementRate NVARCHAR(50) NULL);
CREATE TABLE Equipment (EquipmentID INT IDENTITY(1,1) PRIMARY KEY, EquipmentGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL,
    EquipmentTypeID INT NOT NULL, Description NVARCHAR(100) NOT NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE PatientSummarizedData (PatientID INT PRIMARY KEY, CMSComplianceAchieved BIT NOT NULL DEFAULT 0, LastUpdatedBy NVARCHAR(256) NULL,
    InteractionCount INT NOT NULL DEFAULT 0, LastInteractionTime DATETIME NULL, Best30StartDate DATETIME NULL, CMSCompliancePercentage FLOAT NULL,
    CMSNotificationCreatedDate DATETIME NULL, CMSNotificationDeletedDate DATETIME NULL);
CREATE TABLE Specialty (SpecialtyID INT PRIMARY KEY, Description NVARCHAR(100) NOT NULL);
CREATE TABLE Gender (GenderID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
CREATE TABLE MaritalStatus (MaritalStatusID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
CREATE TABLE PatientContactType (PatientContactTypeID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, Description NVARCHAR(100) NOT NULL);
CREATE TABLE ContactReason (ContactReasonID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, Description NVARCHAR(100) NOT NULL);
CREATE TABLE ListItem (ListItemID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, ListTypeID INT NOT NULL, Description NVARCHAR(100) NULL,
    SortOrder INT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL);
CREATE TABLE ReminderGroup (ReminderGroupID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, ReminderGroupName NVARCHAR(100) NOT NULL,
    ApplyToNewPatients BIT NOT NULL DEFAULT 0);
-- Prescriptions are interactions (InteractionTypeID names the kind); a device prescription carries DeviceID/UnitModeID, an equipment one EquipmentID.
CREATE TABLE InteractionType (InteractionTypeID SMALLINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
CREATE TABLE Prescription (PrescriptionID INT IDENTITY(1,1) PRIMARY KEY, InteractionID INT NOT NULL, PatientID INT NOT NULL, DeviceID SMALLINT NULL,
    DeviceModel NVARCHAR(50) NULL, UnitModeID INT NULL, EquipmentID INT NULL, SerialNumber NVARCHAR(50) NULL, StartDate DATETIME NULL, EndDate DATETIME NULL,
    Comment NVARCHAR(500) NULL, IsCurrent BIT NOT NULL DEFAULT 1);
CREATE TABLE PatientModem (PatientID INT PRIMARY KEY, EncoreID NVARCHAR(50) NOT NULL);
-- Therapy hours per patient and day, from downloads
CREATE TABLE TherapyDay (PatientID INT NOT NULL, TherapyDate DATETIME NOT NULL, UsageHours FLOAT NOT NULL, PRIMARY KEY (PatientID, TherapyDate));
CREATE TABLE ComplianceVIC90 (InteractionID INT PRIMARY KEY, PatientID INT NOT NULL, VIC90Code NVARCHAR(20) NULL, StartDate DATETIME NOT NULL,
    EndDate DATETIME NOT NULL, CompliantDays TINYINT NULL, DaysWithUsage TINYINT NULL, Best30StartDate DATETIME NULL, Best30CompliantDays TINYINT NULL,
    AverageTherapyHoursPerDayOverLast30 REAL NULL, AverageTherapyHoursPerDayOverLast90 REAL NULL);
CREATE TABLE CNAMBillingCycle (PatientID INT NOT NULL, BillingDate DATETIME NOT NULL, CycleStart DATETIME NOT NULL, CycleEnd DATETIME NOT NULL,
    ComplianceBillingCycle NVARCHAR(20) NULL, PRIMARY KEY (PatientID, CycleStart));
CREATE TABLE IntendedLeak (Pressure INT PRIMARY KEY, IntendedLeak INT NOT NULL);
CREATE TYPE dbo.udtEntitySetting AS TABLE (EntityID INT);
-- Grid configuration and saved views
CREATE TABLE GridColumnSettings (GridColumnSettingsID INT IDENTITY(1,1) PRIMARY KEY, ColumnSettings NVARCHAR(MAX) NOT NULL);
CREATE TABLE GridSettings (GridSettingsID INT PRIMARY KEY, GridName NVARCHAR(50) NOT NULL UNIQUE, Settings NVARCHAR(MAX) NOT NULL);
CREATE TABLE NLMSupportedGrid (GridID INT PRIMARY KEY, GridName NVARCHAR(50) NOT NULL);
CREATE TABLE GridView (ViewID INT IDENTITY(1,1) PRIMARY KEY, ViewName NVARCHAR(100) NOT NULL, ViewOwner INT NULL, CompanyID INT NOT NULL,
    ViewData NVARCHAR(MAX) NOT NULL, ViewType INT NOT NULL, GridSettingsID INT NOT NULL, ViewIdentity UNIQUEIDENTIFIER NOT NULL);
CREATE TYPE dbo.udtGridView AS TABLE (ViewID INT, ViewName NVARCHAR(100), ViewOwner INT, CompanyID INT, ViewData XML, ViewType INT, GridSettingsID INT,
    ViewIdentity UNIQUEIDENTIFIER);
CREATE TABLE CompanyGridViewDefault (CompanyID INT NOT NULL, GridID INT NOT NULL, ViewID INT NOT NULL, PRIMARY KEY (CompanyID, GridID));
CREATE TABLE FieldDefinition (FieldDefinitionID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, FieldNamespaceID INT NOT NULL,
    Label NVARCHAR(100) NOT NULL, ValueColumn INT NOT NULL, [Key] UNIQUEIDENTIFIER NOT NULL);
