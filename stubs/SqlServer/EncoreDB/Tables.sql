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

-- People, offices, users and insurance providers (the few columns supply replacement reads; minimal until the
-- people/business-unit area brings its own definitions)
CREATE TABLE Company (CompanyID INT PRIMARY KEY, CompanyName NVARCHAR(100) NULL, CountryID INT NULL);
CREATE TABLE Office (OfficeID INT IDENTITY(1,1) PRIMARY KEY, OfficeGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL,
    OfficeName NVARCHAR(100) NOT NULL, Phone NVARCHAR(50) NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Person (PersonID INT IDENTITY(1,1) PRIMARY KEY, PersonGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL, OfficeID INT NULL,
    FirstName NVARCHAR(50) NULL, MiddleName NVARCHAR(50) NULL, LastName NVARCHAR(50) NULL, BirthDate DATETIME NULL,
    HomePhone NVARCHAR(50) NULL, AlternatePhone NVARCHAR(50) NULL, Address1 NVARCHAR(100) NULL, Address2 NVARCHAR(100) NULL,
    City NVARCHAR(50) NULL, State NVARCHAR(50) NULL, PostalCode NVARCHAR(20) NULL, Country NVARCHAR(50) NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Patient (PatientID INT PRIMARY KEY, CompanyID INT NOT NULL, PatientUUID NVARCHAR(50) NULL, SetupDate DATETIME NULL,
    Active BIT NOT NULL DEFAULT 1, PrimaryInsuranceProviderID INT NULL);
CREATE TABLE Users (UserID INT PRIMARY KEY, CompanyID INT NOT NULL, UserName NVARCHAR(256) NOT NULL, OfficeID INT NULL);
CREATE TABLE InsuranceProvider (InsuranceProviderID INT IDENTITY(1,1) PRIMARY KEY, InsuranceProviderGUID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    CompanyID INT NOT NULL, Name NVARCHAR(100) NOT NULL, PlanName NVARCHAR(100) NULL, Deleted BIT NOT NULL DEFAULT 0);
CREATE TABLE Equipment (EquipmentID INT IDENTITY(1,1) PRIMARY KEY, EquipmentGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL,
    EquipmentTypeID INT NOT NULL, Description NVARCHAR(100) NOT NULL);

-- Supply replacement: company, office, insurance and equipment settings; each patient's eligibility; the info-entry
-- work list; outreaches, orders, notifications, the mask prescription queue and Medicare survey answers
CREATE TYPE sr.udtPatientEligibility AS TABLE (CompanyID SMALLINT, PatientID INT, LastResupplyDate DATETIME, NextEligibleDate DATETIME,
    DoNotCall BIT, EligibilityDate DATETIME);
CREATE TYPE sr.udtPatientContactInfo AS TABLE (CompanyID SMALLINT, PatientID INT, HomePhone NVARCHAR(50), AlternatePhone NVARCHAR(50));
CREATE TYPE sr.udtOrder AS TABLE (OrderID BIGINT, OrderGUID UNIQUEIDENTIFIER, PatientID INT, CompanyID SMALLINT, PatientOutreachGUID UNIQUEIDENTIFIER,
    MaskGUID UNIQUEIDENTIFIER, OrderStatusID SMALLINT, OrderDate DATETIME, FullfilledDate DATETIME, OrderNote NVARCHAR(MAX), OrderTypeID SMALLINT,
    OrderIdentity UNIQUEIDENTIFIER);
CREATE TYPE sr.udtSRNotification AS TABLE (NotificationID INT, NotificationGUID UNIQUEIDENTIFIER, NotificationTypeID INT, PatientID INT, CompanyID INT,
    NotificationText NVARCHAR(MAX), PatientOutreachGUID UNIQUEIDENTIFIER, EffectiveDateRangeStart DATETIME, EffectiveDateRangeEnd DATETIME,
    DELETED BIT, NotificationIdentity UNIQUEIDENTIFIER);
CREATE TYPE sr.udtPatientOutreach AS TABLE (PatientOutreachGUID UNIQUEIDENTIFIER, PatientID INT, CompanyID SMALLINT, EligibilityDate DATETIME,
    IsActive BIT, OutreachOutcomeID SMALLINT, OutComeGeneratorID SMALLINT, OutcomeDate DATETIME, OutreachContactStatusID SMALLINT,
    VoicePhone NVARCHAR(50), PatientOutreachIdentity UNIQUEIDENTIFIER);
CREATE TYPE sr.udtOutreachOutcome AS TABLE (PatientID INT, CompanyID SMALLINT, PatientOutreachID UNIQUEIDENTIFIER, IsNewOutreach BIT,
    OutreachOutcomeID SMALLINT, HasOutcomeChanged BIT, OutComeGeneratorID SMALLINT);
CREATE TYPE sr.udtInsuranceProvider AS TABLE (CompanyID INT, InsuranceProviderGUID UNIQUEIDENTIFIER, SREnabled BIT, ResupplyCycle SMALLINT,
    IsMedicareProvider BIT, AskUnopenedSupplies BIT, AskGenericSupplyQuestion BIT, AskSpecificSupplyQuestion BIT, AskMaskHeadgearQuestion BIT,
    AskCushionPillowQuestion BIT, AskTubingQuestion BIT, AskFilterQuestion BIT);
CREATE TYPE sr.udtOffice AS TABLE (CompanyID INT, OfficeGUID UNIQUEIDENTIFIER, SREnabled BIT, UseOfficePhoneAsCallerID BIT);
CREATE TYPE sr.udtEquipment AS TABLE (CompanyID SMALLINT, EquipmentID INT, IsObtedex BIT);

CREATE TABLE SRCompany (CompanyID SMALLINT PRIMARY KEY, SystemSREnabled BIT NOT NULL DEFAULT 0, SREnabled BIT NOT NULL DEFAULT 0,
    OutreachesEnabled BIT NOT NULL DEFAULT 0, CallerID NVARCHAR(50) NULL, ResupplyCycle SMALLINT NOT NULL DEFAULT 90, MaxOrderAge SMALLINT NOT NULL DEFAULT 30,
    MaxClinicalNotificationAge SMALLINT NOT NULL DEFAULT 30, RemindPatientsWithoutInsurance BIT NOT NULL DEFAULT 1, AskForClinicalIssues BIT NOT NULL DEFAULT 0,
    AskForKit BIT NOT NULL DEFAULT 0, AskForAppointment BIT NOT NULL DEFAULT 0, CampaignsPaused BIT NOT NULL DEFAULT 0, OrderLimit SMALLINT NOT NULL DEFAULT 0,
    NotificationLimit SMALLINT NOT NULL DEFAULT 0, UseMaskPrescription BIT NOT NULL DEFAULT 0, AskPhysicianAppointment BIT NOT NULL DEFAULT 0);
CREATE TABLE SROutreachEngineAccount (OutreachEngineAccountID INT IDENTITY(1,1) PRIMARY KEY, AccountIdentifier NVARCHAR(100) NOT NULL,
    AccountName NVARCHAR(100) NOT NULL);
CREATE TABLE SROffice (OfficeID INT PRIMARY KEY, SREnabled BIT NOT NULL DEFAULT 1, UseOfficePhoneAsCallerID BIT NOT NULL DEFAULT 0);
CREATE TABLE SRInsuranceProvider (InsuranceProviderID INT PRIMARY KEY, SREnabled BIT NOT NULL DEFAULT 1, ResupplyCycle SMALLINT NULL,
    IsMedicareProvider BIT NOT NULL DEFAULT 0, AskUnopenedSupplies BIT NOT NULL DEFAULT 0, AskGenericSupplyQuestion BIT NOT NULL DEFAULT 0,
    AskSpecificSupplyQuestion BIT NOT NULL DEFAULT 0, AskMaskHeadgearQuestion BIT NOT NULL DEFAULT 0, AskCushionPillowQuestion BIT NOT NULL DEFAULT 0,
    AskTubingQuestion BIT NOT NULL DEFAULT 0, AskFilterQuestion BIT NOT NULL DEFAULT 0);
CREATE TABLE SRPatient (PatientID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, LastResupplyDate DATETIME NULL, NextEligibleDate DATETIME NULL,
    EligibilityDate DATETIME NULL, DoNotCall BIT NOT NULL DEFAULT 0, UpcomingContactDate DATETIME NULL);
CREATE TABLE SRPatientInfoEntry (PatientID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE SRPatientOutreach (PatientOutreachID INT IDENTITY(1,1) PRIMARY KEY, PatientOutreachGUID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    PatientID INT NOT NULL, CompanyID SMALLINT NOT NULL, EligibilityDate DATETIME NULL, IsActive BIT NOT NULL DEFAULT 1,
    OutreachOutcomeID SMALLINT NOT NULL DEFAULT 0, OutComeGeneratorID SMALLINT NULL, OutcomeDate DATETIME NULL, OutreachContactStatusID SMALLINT NULL,
    VoicePhone NVARCHAR(50) NULL, NumAttempts INT NOT NULL DEFAULT 0, ClinicalNotification BIT NULL, KitRequest BIT NULL, PatientInfoChanged BIT NULL,
    StoppedUsingDevice BIT NULL, PhysicianAppointment BIT NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE SROrder (OrderID BIGINT IDENTITY(1,1) PRIMARY KEY, OrderGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, PatientID INT NOT NULL,
    CompanyID SMALLINT NOT NULL, PatientOutreachGUID UNIQUEIDENTIFIER NULL, MaskGUID UNIQUEIDENTIFIER NULL, OrderStatusID SMALLINT NOT NULL,
    OrderDate DATETIME NULL, FullfilledDate DATETIME NULL, OrderNote NVARCHAR(MAX) NULL, OrderTypeID SMALLINT NOT NULL);
CREATE TABLE SRNotification (NotificationID INT IDENTITY(1,1) PRIMARY KEY, NotificationGUID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    NotificationTypeID INT NOT NULL, PatientID INT NOT NULL, CompanyID INT NOT NULL, NotificationText NVARCHAR(MAX) NULL,
    PatientOutreachGUID UNIQUEIDENTIFIER NULL, EffectiveDateRangeStart DATETIME NULL, EffectiveDateRangeEnd DATETIME NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE SREquipment (CompanyID SMALLINT NOT NULL, EquipmentID INT NOT NULL, IsObtedex BIT NOT NULL, PRIMARY KEY (CompanyID, EquipmentID));
CREATE TABLE SRMaskQueue (QueueID INT IDENTITY(1,1) PRIMARY KEY, OrderID BIGINT NOT NULL, Username NVARCHAR(256) NULL,
    PatientGUID UNIQUEIDENTIFIER NOT NULL, PrescriptionDate DATETIME NULL, EquipmentID INT NULL, EquipmentDesc NVARCHAR(100) NULL,
    EquipmentGUID UNIQUEIDENTIFIER NULL);
CREATE TABLE SRMedicareSurvey (PatientOutreachGUID UNIQUEIDENTIFIER PRIMARY KEY, UnopenedSupplies BIT NULL, AllSuppliesDysfunctional BIT NULL,
    MaskHeadgearDysfunctional BIT NULL, CushionsPillowsDysfunctional BIT NULL, TubingDysfunctional BIT NULL, FilterDysfunctional BIT NULL,
    OtherSupplies BIT NULL);
-- A supply-replacement patient with the person, office, insurance, eligibility and latest-mask columns the work lists read
CREATE VIEW vSRPatient AS
SELECT pa.PatientID, pa.CompanyID, pe.OfficeID, pa.Active, pe.PersonGUID, pa.PatientUUID, pe.FirstName AS PatientFirstName,
    pe.MiddleName AS PatientMiddleName, pe.LastName AS PatientLastName, pe.BirthDate, pe.HomePhone, pe.AlternatePhone,
    pe.Address1, pe.Address2, pe.City, pe.State, pe.PostalCode, pe.Country, o.OfficeName, pa.SetupDate,
    ip.InsuranceProviderID, ip.Name AS PrimaryInsuranceProviderName, ip.PlanName AS PrimaryInsurancePlanName,
    IFNULL(sp.DoNotCall, 0) AS DoNotCall, sp.LastResupplyDate, sp.NextEligibleDate, sp.EligibilityDate, sp.UpcomingContactDate,
    (SELECT e.Description FROM SROrder so JOIN Equipment e ON e.EquipmentGUID = so.MaskGUID WHERE so.PatientID = pa.PatientID
        ORDER BY so.OrderDate DESC LIMIT 1) AS Mask,
    (SELECT so.OrderDate FROM SROrder so WHERE so.PatientID = pa.PatientID AND so.MaskGUID IS NOT NULL ORDER BY so.OrderDate DESC LIMIT 1) AS MaskDate
FROM Patient pa
JOIN Person pe ON pe.PersonID = pa.PatientID AND pe.Deleted = 0
LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
LEFT JOIN InsuranceProvider ip ON ip.InsuranceProviderID = pa.PrimaryInsuranceProviderID
LEFT JOIN SRPatient sp ON sp.PatientID = pa.PatientID;
