-- Tables of the EncoreDB catalog for the SQL Server stand-in (used only for tests and the example).
-- SQLite DDL with SQL Server type names; text columns get COLLATE NOCASE, INT IDENTITY primary keys
-- become INTEGER PRIMARY KEY AUTOINCREMENT. CREATE TYPE ... AS TABLE declares table-valued parameter types.
-- Lookup tables that the code's queries join hold their reference rows: the ids the project's enums name.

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
-- Reference rows: the role ids DAToEncoreUserRoleMappingUtility gives the EncoreRoleType members
INSERT INTO Role (RoleID, Description) VALUES (1, 'Clinician'), (2, 'Administrator'), (3, 'Physician'), (5, 'OfficeAdministrator'),
    (6, 'CompanyAdministrator'), (8, 'ClinicalAssistant');
CREATE TABLE PersonRole (PersonID INT NOT NULL, RoleID TINYINT NOT NULL, PRIMARY KEY (PersonID, RoleID));
CREATE TABLE Physician (PhysicianID INT PRIMARY KEY, CompanyID SMALLINT NOT NULL, SpecialtyID INT NOT NULL DEFAULT 0, UPIN NVARCHAR(25) NULL,
    HospitalAffiliation NVARCHAR(100) NULL, GroupPractice NVARCHAR(100) NULL, ExternalID NVARCHAR(50) NULL);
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
    Photo VARBINARY(MAX) NULL, DateCreated DATETIME NULL, Active BIT NOT NULL DEFAULT 1, SetupDate DATETIME NULL,
    PrimaryInsuranceProviderID INT NULL, SecondaryInsuranceProviderID INT NULL, PcpID INT NULL, SleepLabID INT NULL, GovernmentID NVARCHAR(50) NULL,
    BestTimeToContact NVARCHAR(50) NULL);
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
    Best30StartDate DATETIME NULL, Best30EndDate DATETIME NULL, CMSCompliancePercentage FLOAT NULL, CMSNotificationCreatedDate DATETIME NULL,
    CMSNotificationDeletedDate DATETIME NULL, PressureMin FLOAT NULL, PressureMax FLOAT NULL,
    Auto BIT NULL, LastUnitModeID INT NULL, LastDevicePrescriptionID INT NULL, LastSecondaryUnitModeID INT NULL);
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

-- Supply replacement: company, office, insurance and equipment settings; each patient's eligibility; the info-entry
-- work list; outreaches, orders, notifications, the mask prescription queue and Medicare survey answers
CREATE TABLE InsuranceProvider (InsuranceProviderID INT IDENTITY(1,1) PRIMARY KEY, InsuranceProviderGUID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    CompanyID INT NOT NULL, Name NVARCHAR(100) NOT NULL, PlanName NVARCHAR(100) NULL, Deleted BIT NOT NULL DEFAULT 0,
    MaskReplacementMonths INT NULL, MaskReplacementRate NVARCHAR(50) NULL);
CREATE TABLE Equipment (EquipmentID INT IDENTITY(1,1) PRIMARY KEY, EquipmentGUID UNIQUEIDENTIFIER NOT NULL UNIQUE, CompanyID INT NOT NULL,
    EquipmentTypeID INT NOT NULL, Description NVARCHAR(100) NOT NULL, Deleted BIT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL, SortOrder INT NULL);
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
    pe.MiddleName AS PatientMiddleName, pe.LastName AS PatientLastName, pe.BirthDate, ci.HomePhone, ci.AlternatePhone,
    ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, o.OfficeName, pa.SetupDate,
    ip.InsuranceProviderID, ip.Name AS PrimaryInsuranceProviderName, ip.PlanName AS PrimaryInsurancePlanName,
    IFNULL(sp.DoNotCall, 0) AS DoNotCall, sp.LastResupplyDate, sp.NextEligibleDate, sp.EligibilityDate, sp.UpcomingContactDate,
    (SELECT e.Description FROM SROrder so JOIN Equipment e ON e.EquipmentGUID = so.MaskGUID WHERE so.PatientID = pa.PatientID
        ORDER BY so.OrderDate DESC LIMIT 1) AS Mask,
    (SELECT so.OrderDate FROM SROrder so WHERE so.PatientID = pa.PatientID AND so.MaskGUID IS NOT NULL ORDER BY so.OrderDate DESC LIMIT 1) AS MaskDate
FROM Patient pa
JOIN Person pe ON pe.PersonID = pa.PatientID AND pe.Deleted = 0
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
LEFT JOIN InsuranceProvider ip ON ip.InsuranceProviderID = pa.PrimaryInsuranceProviderID
LEFT JOIN SRPatient sp ON sp.PatientID = pa.PatientID;

-- Bulk import and EDI import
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

-- Therapy data, summaries and recalculation. Downloads are interactions (type 1) with a Download row; their blobs,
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
CREATE TABLE Download (InteractionID INT PRIMARY KEY, CompanyID INT NULL, DownloadSourceID TINYINT NULL, FormatID SMALLINT NULL,
    UnitSerial NVARCHAR(50) NULL, UnitModel NVARCHAR(50) NULL, DeviceFirmwareVersion NVARCHAR(50) NULL, EncoreID NVARCHAR(50) NULL,
    FirstSessionTime DATETIME NULL, LastSessionTime DATETIME NULL, MaxAppSessionID BIGINT NULL, LastUnitModeID SMALLINT NULL,
    Suspect BIT NOT NULL DEFAULT 0, ComplianceCompleted BIT NOT NULL DEFAULT 0, DateCreated DATETIME NULL);
CREATE TABLE DeviceSessions (CompanyID INT NULL, PatientID INT NOT NULL, StartTime DATETIME NOT NULL, EndTime DATETIME NULL, AppSessionID BIGINT NOT NULL,
    TherapySessionSummaryData VARBINARY(MAX) NULL, CompressionTypeID TINYINT NOT NULL, Suspect BIT NOT NULL DEFAULT 0, PRIMARY KEY (PatientID, StartTime));
CREATE TABLE TherapyDayStorage (PatientID INT NOT NULL, DayStorageDate DATETIME NOT NULL, TherapyDayStorageData VARBINARY(MAX) NULL,
    CompressionTypeID TINYINT NULL, Suspect BIT NOT NULL DEFAULT 0, StatsSerializedType INT NULL, StatsVersion INT NULL,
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

-- Offices, companies, EDI entities, external entities, modems and custom fields
CREATE TYPE dbo.udtGenExpression AS TABLE (Expression NVARCHAR(4000));
ALTER TABLE Office ADD COLUMN BillTo NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE Company ADD COLUMN ContactInformationID INT NULL;
ALTER TABLE Company ADD COLUMN SetupComplete BIT NOT NULL DEFAULT 0;
ALTER TABLE Company ADD COLUMN BusinessAgreementAccepted BIT NOT NULL DEFAULT 0;
ALTER TABLE Company ADD COLUMN ServiceAgreementAccepted BIT NOT NULL DEFAULT 0;
ALTER TABLE Company ADD COLUMN ResupplyAgreementAccepted BIT NOT NULL DEFAULT 0;
ALTER TABLE Company ADD COLUMN ResupplyEnabled BIT NOT NULL DEFAULT 0;
ALTER TABLE Company ADD COLUMN SleepMapperEnabled BIT NOT NULL DEFAULT 0;
CREATE TABLE TimeZone (TimeZoneID SMALLINT PRIMARY KEY, Description NVARCHAR(100) NOT NULL, Modifier FLOAT NOT NULL);
CREATE TABLE Country (NumericCode SMALLINT PRIMARY KEY, Description NVARCHAR(100) NOT NULL, SAPCode NVARCHAR(10) NULL, InstanceID INT NOT NULL,
    DateTimeFormat TINYINT NULL);
INSERT INTO Country (NumericCode, Description, SAPCode, InstanceID) VALUES (1, 'United States', 'US', 1), (2, 'Canada', 'CA', 1),
    (3, 'United Kingdom', 'GB', 2), (4, 'Germany', 'DE', 2), (5, 'France', 'FR', 2), (6, 'Australia', 'AU', 3), (7, 'Japan', 'JP', 3);
CREATE TABLE OfficeSystemSettings (OfficeID INT PRIMARY KEY);
CREATE TABLE PatientBiLevelTrial (PatientID INT PRIMARY KEY, Candidate BIT NOT NULL DEFAULT 0, Active BIT NOT NULL DEFAULT 0, ExpirationDate DATETIME NULL);
ALTER TABLE InsuranceProvider ADD COLUMN ExternalID NVARCHAR(50) COLLATE NOCASE NULL;
CREATE TABLE Modem (ModemSerialNumber NVARCHAR(50) PRIMARY KEY, EncoreID NVARCHAR(50) NULL, DeviceSerialNumber NVARCHAR(50) NULL, ICCID NVARCHAR(50) NULL,
    CompanyID SMALLINT NULL, PatientID INT NULL, ModemMaterialNumber NVARCHAR(25) NULL, ServiceStartDate DATETIME NULL, ExpirationDate DATETIME NULL,
    ServiceDurationInDays SMALLINT NULL, ScheduleResetCount SMALLINT NOT NULL DEFAULT 0, ModemStatusID TINYINT NULL, SystemStatusID TINYINT NULL,
    Lifecycle SMALLINT NOT NULL DEFAULT 0, DateCreated DATETIME NULL, Activated BIT NOT NULL DEFAULT 0, LastCall DATETIME NULL, LastClearLogsFailed BIT NULL);
CREATE TABLE RegisteredPhysicianMapping (CompanyID SMALLINT NOT NULL, PhysicianID INT NOT NULL, CreatedBy NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, PhysicianID));
CREATE TABLE RegisteredSleepLabMapping (CompanyID SMALLINT NOT NULL, SleepLabID INT NOT NULL, CreatedBy NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, SleepLabID));
CREATE TABLE FieldNameSpace (FieldNameSpaceID SMALLINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
-- Reference rows: the UserFieldDefinitionEntity members
INSERT INTO FieldNameSpace (FieldNameSpaceID, Description) VALUES (1, 'Patient'), (2, 'Office'), (3, 'Physician'), (4, 'Clinician'), (5, 'Sleeplab'), (6, 'Insurance');
CREATE TABLE FieldDataType (FieldDataTypeID TINYINT PRIMARY KEY, Description NVARCHAR(10) NOT NULL);
CREATE TABLE FieldDefinition (FieldDefinitionID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, FieldNameSpaceID SMALLINT NOT NULL,
    Label NVARCHAR(50) NOT NULL, ValueColumn TINYINT NOT NULL, [Key] UNIQUEIDENTIFIER NOT NULL, DefaultValue NVARCHAR(4000) NULL, MaximumLength INT NULL,
    MinimumLength INT NULL, RequiredValue BIT NOT NULL DEFAULT 0);
CREATE TABLE FieldAvailableValue (FieldAvailableValueID INT IDENTITY(1,1) PRIMARY KEY, FieldDefinitionID INT NOT NULL, Value NVARCHAR(4000) NOT NULL);
CREATE TABLE OfficeCustomFields (OfficeID INT NOT NULL, CompanyID SMALLINT NOT NULL, Field1 NVARCHAR(75) NULL, Field2 NVARCHAR(75) NULL,
    Field3 NVARCHAR(75) NULL, Field4 NVARCHAR(75) NULL, Field5 NVARCHAR(75) NULL, PRIMARY KEY (OfficeID, CompanyID));
CREATE TABLE PatientCustomFields (PatientID INT NOT NULL, CompanyID SMALLINT NOT NULL, Field1 NVARCHAR(75) NULL, Field2 NVARCHAR(75) NULL,
    Field3 NVARCHAR(75) NULL, Field4 NVARCHAR(75) NULL, Field5 NVARCHAR(75) NULL, PRIMARY KEY (PatientID, CompanyID));
CREATE TABLE DeviceTranslations (DeviceID SMALLINT NOT NULL, Culture SMALLINT NOT NULL, DeviceDescription NVARCHAR(100) NULL, PRIMARY KEY (DeviceID, Culture));

-- Lists, grid settings, business reports, PCM logos, therapy reports. Columns added to earlier tables: Company.CompanyPCMLogo,
-- Office.PCMLogo, Physician.ExternalID, Patient.SecondaryInsuranceProviderID/PcpID/SleepLabID/GovernmentID/BestTimeToContact,
-- InsuranceProvider.MaskReplacementMonths/MaskReplacementRate, PatientSummarizedData.CMSNotificationCreatedDate/
-- CMSNotificationDeletedDate.
CREATE TABLE Specialty (SpecialtyID INT PRIMARY KEY, Description NVARCHAR(100) NOT NULL);
-- Reference rows: the PhysicianSpecialty members (their Description texts)
INSERT INTO Specialty (SpecialtyID, Description) VALUES (0, 'Not specified'), (1, 'Sleep Medicine'), (2, 'Pulmonology'), (3, 'Neurology'), (4, 'Cardiology'),
    (5, 'Otolaryngology'), (6, 'Internal Medicine'), (7, 'Family Practice'), (99, 'Other');
CREATE TABLE Gender (GenderID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
-- Reference rows: the Gender and MaritalStatus members
INSERT INTO Gender (GenderID, Description) VALUES (0, 'None'), (1, 'Male'), (2, 'Female');
CREATE TABLE MaritalStatus (MaritalStatusID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
INSERT INTO MaritalStatus (MaritalStatusID, Description) VALUES (0, 'None'), (1, 'Single'), (2, 'Married'), (3, 'Divorced'), (4, 'Widowed'), (5, 'Unknown');
CREATE TABLE PatientContactType (PatientContactTypeID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, Description NVARCHAR(100) NOT NULL);
CREATE TABLE ContactReason (ContactReasonID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, Description NVARCHAR(100) NOT NULL);
CREATE TABLE ListItem (ListItemID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, ListTypeID INT NOT NULL, Description NVARCHAR(100) NULL,
    SortOrder INT NOT NULL DEFAULT 0, Deleted BIT NOT NULL DEFAULT 0, ExternalID NVARCHAR(50) NULL);
CREATE TABLE ReminderGroup (ReminderGroupID INT IDENTITY(1,1) PRIMARY KEY, CompanyID SMALLINT NOT NULL, ReminderGroupName NVARCHAR(100) NOT NULL,
    ApplyToNewPatients BIT NOT NULL DEFAULT 0);
-- Prescriptions are interactions (InteractionTypeID names the kind); a device prescription carries DeviceID/UnitModeID, an equipment one EquipmentID.
CREATE TABLE InteractionType (InteractionTypeID SMALLINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
-- Reference rows: the InteractionTypes members
INSERT INTO InteractionType (InteractionTypeID, Description) VALUES (1, 'PTD'), (2, 'PatientDataDownload'), (3, 'FOSQ'), (4, 'Prescription'), (5, 'Contact'),
    (6, 'TechData'), (7, 'ResyncData'), (8, 'EdiData'), (9, 'HumidifierPrescription'), (10, 'MaskPrescription'), (11, 'AccessoryPrescription'),
    (12, 'PhoneInCompliance'), (13, 'ComplianceVICType'), (14, 'ComplianceVIC90Type'), (15, 'PatientActive'), (16, 'PatientInactive'), (17, 'TherapyUploadData'),
    (18, 'PerformanceCheck'), (19, 'PerformanceCheckDownload'), (20, 'UserScanSleepTherapyData'), (21, 'BarcodeScannerData'), (22, 'MyDeviceData'),
    (23, 'MyTherapyData'), (24, 'WirelessData'), (25, 'HL7Order'), (26, 'CustomQuestionnaire'), (27, 'DeviceMessage'), (28, 'DeviceMessageCleared'), (40, 'ESS'),
    (41, 'FUF'), (42, 'ShortFOSQ');
CREATE TABLE Prescription (PrescriptionID INT IDENTITY(1,1) PRIMARY KEY, InteractionID INT NOT NULL, PatientID INT NOT NULL, DeviceID SMALLINT NULL,
    DeviceModel NVARCHAR(50) NULL, UnitModeID INT NULL, EquipmentID INT NULL, SerialNumber NVARCHAR(50) NULL, StartDate DATETIME NULL, EndDate DATETIME NULL,
    Comment NVARCHAR(500) NULL, IsCurrent BIT NOT NULL DEFAULT 1);
CREATE TABLE PatientModem (PatientID INT PRIMARY KEY, EncoreID NVARCHAR(50) NOT NULL);
-- Therapy hours per patient and day, from downloads
CREATE TABLE TherapyDay (PatientID INT NOT NULL, TherapyDate DATETIME NOT NULL, UsageHours FLOAT NOT NULL, PRIMARY KEY (PatientID, TherapyDate));
CREATE TABLE CNAMBillingCycle (PatientID INT NOT NULL, BillingDate DATETIME NOT NULL, CycleStart DATETIME NOT NULL, CycleEnd DATETIME NOT NULL,
    ComplianceBillingCycle NVARCHAR(20) NULL, PRIMARY KEY (PatientID, CycleStart));
CREATE TABLE IntendedLeak (Pressure INT PRIMARY KEY, IntendedLeak INT NOT NULL);
CREATE TYPE dbo.udtEntitySetting AS TABLE (EntityID INT);
-- Grid configuration and saved views
CREATE TABLE GridColumnSettings (GridColumnSettingsID INT IDENTITY(1,1) PRIMARY KEY, ColumnSettings NVARCHAR(MAX) NOT NULL);
CREATE TABLE GridSettings (GridSettingsID INT PRIMARY KEY, GridName NVARCHAR(50) NOT NULL UNIQUE, Settings NVARCHAR(MAX) NOT NULL);
CREATE TABLE NLMSupportedGrid (GridID INT PRIMARY KEY, GridName NVARCHAR(50) NOT NULL);
-- Reference rows: the NLMSupportedGrids members
INSERT INTO NLMSupportedGrid (GridID, GridName) VALUES (1, 'PatientSearch'), (2, 'MyDay'), (3, 'CrossPatient');
CREATE TABLE GridView (ViewID INT IDENTITY(1,1) PRIMARY KEY, ViewName NVARCHAR(100) NOT NULL, ViewOwner INT NULL, CompanyID INT NOT NULL,
    ViewData NVARCHAR(MAX) NOT NULL, ViewType INT NOT NULL, GridSettingsID INT NOT NULL, ViewIdentity UNIQUEIDENTIFIER NOT NULL);
CREATE TYPE dbo.udtGridView AS TABLE (ViewID INT, ViewName NVARCHAR(100), ViewOwner INT, CompanyID INT, ViewData XML, ViewType INT, GridSettingsID INT,
    ViewIdentity UNIQUEIDENTIFIER);
CREATE TABLE CompanyGridViewDefault (CompanyID INT NOT NULL, GridID INT NOT NULL, ViewID INT NOT NULL, PRIMARY KEY (CompanyID, GridID));

-- Devices, equipment and prescriptions: a company's equipment list, unit modes and which devices run them, device
-- support types, company and country availability of devices; device and equipment prescriptions with their settings per rank
-- and history; modems and their queued requests; diagnostics, device status, trials, performance checks, invalid downloads
CREATE TABLE UnitMode (UnitModeID INT PRIMARY KEY, Mode NVARCHAR(50) NOT NULL, Attribute NVARCHAR(50) NULL, Description NVARCHAR(100) NOT NULL);
-- Reference rows: the UnitModes members, each its own mode
INSERT INTO UnitMode (UnitModeID, Mode, Description) VALUES (0, 'Unknown', 'Unknown'), (1, 'CPAP', 'CPAP'), (2, 'AutoCPAP', 'AutoCPAP'), (3, 'BiLevel', 'BiLevel'),
    (4, 'AutoBiLevel', 'AutoBiLevel');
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
ALTER TABLE Modem ADD COLUMN NextCall DATETIME NULL;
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
CREATE TYPE dbo.udtDeviceDiagnosticInformation AS TABLE (PatientID INT, Timestamp DATETIME, DeviceSerial NVARCHAR(50), EventCode INT, EventCategoryID INT,
    DeviceModel NVARCHAR(50), AdditionalArgs VARBINARY(MAX), InteractionID INT, DeviceFirmwareVersion NVARCHAR(50), EncoreID NVARCHAR(50));
CREATE TYPE dbo.udtDevicePerformanceCheck AS TABLE (CodeID INT, ObfuscatedStringData NVARCHAR(MAX), RawData VARBINARY(MAX), SequenceNumber SMALLINT);
CREATE TABLE DeviceDiagnosticInformation (DeviceDiagnosticInformationID INT IDENTITY(1,1) PRIMARY KEY, PatientID INT NOT NULL, Timestamp DATETIME NOT NULL,
    DeviceSerial NVARCHAR(50) NULL, EventCode INT NOT NULL, EventCategoryID INT NOT NULL, DeviceModel NVARCHAR(50) NULL, AdditionalArgs VARBINARY(MAX) NULL,
    InteractionID INT NULL, DeviceFirmwareVersion NVARCHAR(50) NULL, EncoreID NVARCHAR(50) NULL);
CREATE TABLE DeviceStatus (SerialNumber NVARCHAR(50) PRIMARY KEY, CompanyID SMALLINT NULL, UnitModel NVARCHAR(50) NULL, DeviceFirmwareVersion NVARCHAR(50) NULL,
    TotalAutoTrialDays SMALLINT NULL, AutoTrialRxDaysIssued TINYINT NULL, AutoTrialRxDaysUsed TINYINT NULL, MinimumTherapyHoursAchieved BIT NULL,
    ContinuousTherapyHoursAchieved BIT NULL, IsInAutoTrialMode BIT NULL, IsInCPAPCheckMode BIT NULL, AutoBiLevelTrialCapable BIT NULL,
    BiLevelTrialCapable BIT NULL, AutoTrialCapable BIT NULL, CPAPCheckCapable BIT NULL, GPAPCapable BIT NULL, AutoModeCapable BIT NULL,
    SuperComplianceCapable BIT NULL, LastUpdatedBy NVARCHAR(256) NULL, LastUpdateTime DATETIME NULL);
CREATE TABLE DevicePerformanceCheck (InteractionID INT NOT NULL, DownloadSourceID TINYINT NULL, CodeID TINYINT NOT NULL, SequenceNumber TINYINT NOT NULL,
    RawData VARBINARY(MAX) NOT NULL, ObfuscatedStringData NVARCHAR(MAX) NULL);
CREATE TABLE InvalidSmartCard (InvalidSmartCardID INT IDENTITY(1,1) PRIMARY KEY, PatientID INT NOT NULL, InteractionID INT NULL,
    SmartCardDownloadProblemID TINYINT NOT NULL, UnitModel NVARCHAR(50) NULL, UnitSerial NVARCHAR(50) NULL, BadChecksumSessionCount SMALLINT NULL,
    DuplicateTimestampSessionCount SMALLINT NULL, ProfileSessionCount SMALLINT NULL, TrendSessionCount SMALLINT NULL, GoodTherapySessionCount SMALLINT NULL,
    DiscardedTherapySessionCount SMALLINT NULL, SmartCardImage VARBINARY(MAX) NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE InvalidUDFDownload (InvalidUDFDownloadID INT IDENTITY(1,1) PRIMARY KEY, PatientID INT NOT NULL, InteractionID INT NULL,
    UnitSerial NVARCHAR(50) NULL, UnitModel NVARCHAR(50) NULL, DeviceFirmwareVersion NVARCHAR(50) NULL, UDFDownloadImage VARBINARY(MAX) NULL,
    TotalSessionCount INT NULL, UDFDownloadFailureReasonID TINYINT NOT NULL, EncoreID NVARCHAR(50) NULL, DateCreated DATETIME NOT NULL);
CREATE TABLE InvalidUDFPacket (InvalidUDFDownloadID INT NOT NULL, UDFPacketFailureReasonID TINYINT NOT NULL);

-- App configuration: company backup schedule, entity settings, contact types and reasons, insurance providers, unregistered
-- physicians and clinicians, sleep labs, patient groups, system fields, database versions. Columns added to earlier tables:
-- Company.CompanyName2, PatientContactType/ContactReason ExternalID/GUID/SortOrder/Deleted, InsuranceProvider contact columns,
-- Person.ExternalID; a unique index on a company's patient group names.
ALTER TABLE Company ADD COLUMN CompanyName2 NVARCHAR(100) COLLATE NOCASE NULL;
CREATE TABLE CompanyBackupSettings (CompanyID INT PRIMARY KEY, BackupReoccurance INT NOT NULL, BackupTime DATETIME NULL, BackupWeekday INT NOT NULL,
    EnableScheduleBackup BIT NOT NULL DEFAULT 0);
CREATE TABLE EntitySettingValue (EntityHierarchyLevelID TINYINT NOT NULL, EntityID INT NOT NULL, EntitySettingDefinitionID INT NOT NULL,
    Value SQL_VARIANT NULL, PRIMARY KEY (EntityHierarchyLevelID, EntityID, EntitySettingDefinitionID));
CREATE TYPE dbo.udtEntitySettingValuesNonVariant AS TABLE (EntityHierarchyLevelID TINYINT, EntityID INT, EntitySettingDefinitionID SMALLINT,
    IntValue INT, SmallIntValue SMALLINT, TinyIntValue TINYINT, BitValue BIT, StringValue NVARCHAR(4000), DateTimeValue DATETIME);
ALTER TABLE PatientContactType ADD COLUMN ContactTypeGUID UNIQUEIDENTIFIER NULL;
ALTER TABLE PatientContactType ADD COLUMN ExternalID NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE PatientContactType ADD COLUMN SortOrder INT NULL;
ALTER TABLE PatientContactType ADD COLUMN Deleted BIT NOT NULL DEFAULT 0;
ALTER TABLE ContactReason ADD COLUMN ContactReasonGUID UNIQUEIDENTIFIER NULL;
ALTER TABLE ContactReason ADD COLUMN ExternalID NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE ContactReason ADD COLUMN SortOrder INT NULL;
ALTER TABLE ContactReason ADD COLUMN Deleted BIT NOT NULL DEFAULT 0;
ALTER TABLE InsuranceProvider ADD COLUMN ContactInformationID INT NULL;
ALTER TABLE InsuranceProvider ADD COLUMN ContactName NVARCHAR(100) COLLATE NOCASE NULL;
ALTER TABLE InsuranceProvider ADD COLUMN LastUpdateTime DATETIME NULL;
ALTER TABLE InsuranceProvider ADD COLUMN SortOrder INT NULL;
ALTER TABLE Person ADD COLUMN ExternalID NVARCHAR(50) COLLATE NOCASE NULL;
CREATE UNIQUE INDEX IX_PatientGroup_CompanyGroupName ON PatientGroup (CompanyID, GroupName);
CREATE TABLE SystemFields (SystemFieldsID INT PRIMARY KEY, FieldNameSpaceID INT NOT NULL, UILabel NVARCHAR(100) NOT NULL);
CREATE TABLE CompanySystemFields (CompanyID SMALLINT NOT NULL, SystemFieldsID INT NOT NULL, IsRequired BIT NOT NULL DEFAULT 0,
    UpdatedBy NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, SystemFieldsID));
CREATE TABLE DatabaseVersion (Version VARCHAR(50) PRIMARY KEY, DateApplied DATETIME NOT NULL);

-- EDI export: the columns its T-SQL reads from tables defined above, and the tables it reads that no area above defines
ALTER TABLE Patient ADD COLUMN Comments NVARCHAR(1000) NULL;
ALTER TABLE Patient ADD COLUMN FullName NVARCHAR(100) NULL;
ALTER TABLE Patient ADD COLUMN LastUpdateTime DATETIME NULL;
ALTER TABLE Patient ADD COLUMN StartOfDayHour TINYINT NULL;
ALTER TABLE Patient ADD COLUMN FirstNamePronunciation NVARCHAR(100) NULL;
ALTER TABLE Patient ADD COLUMN LastNamePronunciation NVARCHAR(100) NULL;
ALTER TABLE Patient ADD COLUMN PatientPreferredContactMethodID TINYINT NULL;
ALTER TABLE Patient ADD COLUMN InsuranceProviderID1 INT NULL;
ALTER TABLE Patient ADD COLUMN InsuranceProviderID2 INT NULL;
ALTER TABLE Patient ADD COLUMN LowSaturationThreshold TINYINT NULL;
ALTER TABLE Reminder ADD COLUMN Duration INT NULL;
CREATE TABLE InteractionTypes (InteractionTypeID SMALLINT PRIMARY KEY, Description NVARCHAR(100) NOT NULL);
INSERT INTO InteractionTypes SELECT * FROM InteractionType; -- the InteractionTypes members, as above
CREATE TABLE InsurancePolicy (PatientID INT NOT NULL, InsurancePolicyTypeID TINYINT NOT NULL, InsuranceNum NVARCHAR(50) NULL, GroupNum NVARCHAR(50) NULL,
    PolicyHolderName NVARCHAR(100) NULL, PolicyRelationship NVARCHAR(50) NULL, PRIMARY KEY (PatientID, InsurancePolicyTypeID));
CREATE TABLE CompanyPhysicians (CompanyID SMALLINT NOT NULL, PersonID INT NOT NULL, ExternalID NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, PersonID));
CREATE TABLE CompanySleepLabs (CompanyID SMALLINT NOT NULL, SleepLabID INT NOT NULL, ExternalID NVARCHAR(50) NULL, PRIMARY KEY (CompanyID, SleepLabID));
CREATE TABLE PhysicianSpecialty (SpecialtyID INT PRIMARY KEY, Description NVARCHAR(100) NOT NULL);
INSERT INTO PhysicianSpecialty SELECT * FROM Specialty; -- the PhysicianSpecialty members, as above
CREATE TABLE InteractionReminders (InteractionID INT NOT NULL, ReminderID INT NOT NULL, PRIMARY KEY (InteractionID, ReminderID));
CREATE TABLE DownloadSources (DownloadSourceID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
-- Reference rows: the DalTransportTypes members
INSERT INTO DownloadSources (DownloadSourceID, Description) VALUES (0, 'Unknown'), (1, 'USB'), (2, 'Modem'), (3, 'Network'), (4, 'ManualImport'), (5, 'Hosting');
CREATE TABLE Devices (DeviceID SMALLINT PRIMARY KEY, DeviceCode NVARCHAR(50) NOT NULL, Description NVARCHAR(100) NULL);
CREATE TABLE CircuitTypes (CircuitTypeID TINYINT PRIMARY KEY, Description NVARCHAR(50) NOT NULL);
CREATE TABLE Prescriptions_Old (PrescriptionID INT IDENTITY(1,1) PRIMARY KEY, InteractionID INT NOT NULL, CompanyID INT NULL, DeviceID SMALLINT NULL,
    EquipmentID INT NULL, PrescribedBy INT NULL, Comments NVARCHAR(1000) NULL, SerialNumber NVARCHAR(50) NULL, UnitModelNumber NVARCHAR(50) NULL,
    Deleted BIT NOT NULL DEFAULT 0, CheckSum INT NULL, UnitModeID SMALLINT NULL);
CREATE TABLE PrescriptionSettingsDecimal_Old (PrescriptionID INT NOT NULL, PrescriptionSettingsDefinitionID INT NOT NULL, Value DECIMAL(18,4) NULL);
CREATE TABLE PrescriptionSettingsInt_Old (PrescriptionID INT NOT NULL, PrescriptionSettingsDefinitionID INT NOT NULL, Value INT NULL);
CREATE TABLE PrescriptionSettingsString_Old (PrescriptionID INT NOT NULL, PrescriptionSettingsDefinitionID INT NOT NULL, Value NVARCHAR(100) NULL);
CREATE TABLE PrescriptionHistory_Old (PrescriptionID INT NOT NULL, PrescriptionTypeID TINYINT NOT NULL, ActionDate DATETIME NOT NULL);
CREATE TABLE DeviceTrialStatus (SerialNumber NVARCHAR(50) NOT NULL, UnitModel NVARCHAR(50) NULL, DeviceFirmwareVersion NVARCHAR(50) NULL,
    TotalAutoTrialDays SMALLINT NULL, AutoTrialRxDaysIssued TINYINT NULL, AutoTrialRxDaysUsed TINYINT NULL, MinimumTherapyHoursAchieved BIT NULL,
    ContinuousTherapyHoursAchieved BIT NULL, IsInAutoCheckMode BIT NULL, IsInAutoTrialMode BIT NULL, AutoBiLevelTrialCapable BIT NULL,
    BiLevelTrialCapable BIT NULL, AutoTrialCapable BIT NULL, AutoCheckCapable BIT NULL);
-- Clinicians: people of a company holding the clinician role (RoleID 1, as the export's T-SQL numbers it)
CREATE VIEW vClinicianProfiles AS
SELECT p.PersonID, p.PersonID AS ClinicianID, p.PersonGUID, p.CompanyID, p.FirstName, p.LastName, p.MiddleName, p.Title, p.DateUpdated, p.Deleted,
    o.OfficeGUID, u.ExternalID
FROM Person p JOIN PersonRole pr ON pr.PersonID = p.PersonID AND pr.RoleID = 1 LEFT JOIN Office o ON o.OfficeID = p.OfficeID
    LEFT JOIN Users u ON u.UserID = p.PersonID;

-- Patients and reminders: the patient's own columns, second insurance policy, contacts, group membership, reminder
-- templates; vPatientRow joins a patient with the person, contact information, office, physicians, clinician, sleep lab and
-- insurance for the patient reads, vPatientUsageRow adds the latest download and EDI job for the patient lists.
CREATE TYPE dbo.udtQuestionResponses AS TABLE (QuestionID INT, Response NVARCHAR(MAX));
CREATE TYPE dbo.udtReminder AS TABLE (ReminderID INT, ReminderText NVARCHAR(1000), PatientID INT, DueDate DATETIME, ReminderGUID UNIQUEIDENTIFIER,
    CreationDate DATETIME, Completed TINYINT, CompletedDate DATETIME, Increment SMALLINT, Duration TINYINT, LastUpdatedTime DATETIME, CreatedByID INT,
    Deleted TINYINT);
CREATE TYPE dbo.udtReminderTemplate AS TABLE (ReminderTemplateID INT, OrdinalVal INT, TemplateText NVARCHAR(1000), DaysOffsetVal SMALLINT,
    DaysOffsetReferenceID TINYINT, ReminderTemplateIdentity UNIQUEIDENTIFIER);
ALTER TABLE QuestionnaireTest ADD COLUMN FollowUp NVARCHAR(4000) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN PCMLink BIT NOT NULL DEFAULT 0;
ALTER TABLE Patient ADD COLUMN NoAutomatedCalls BIT NOT NULL DEFAULT 0;
ALTER TABLE Patient ADD COLUMN InsuranceNum NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN GroupNum NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN PolicyHolderName NVARCHAR(100) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN PolicyRelationship NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN InsuranceNum2 NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN GroupNum2 NVARCHAR(50) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN PolicyHolderName2 NVARCHAR(100) COLLATE NOCASE NULL;
ALTER TABLE Patient ADD COLUMN PolicyRelationship2 NVARCHAR(50) COLLATE NOCASE NULL;
CREATE TABLE PatientContact (PatientContactID INT IDENTITY(1,1) PRIMARY KEY, InteractionID INT NOT NULL UNIQUE, CompanyID INT NULL,
    PatientContactTypeID INT NULL, ContactReasonID INT NULL, Notes NVARCHAR(MAX) NULL, ContactDate DATETIME NULL);
CREATE TABLE PatientGroupPatient (GroupID INT NOT NULL, PatientID INT NOT NULL, PRIMARY KEY (GroupID, PatientID));
CREATE TABLE ReminderTemplate (ReminderTemplateID INT IDENTITY(1,1) PRIMARY KEY, ReminderGroupID INT NOT NULL, OrdinalVal INT NOT NULL,
    TemplateText NVARCHAR(1000) NULL, DaysOffsetVal SMALLINT NOT NULL DEFAULT 0, DaysOffsetReferenceID TINYINT NOT NULL DEFAULT 1,
    ReminderTemplateIdentity UNIQUEIDENTIFIER NULL);
CREATE VIEW vPatientRow AS
SELECT p.PatientID, p.CompanyID, pe.PersonGUID, pe.FirstName, pe.MiddleName, pe.LastName, pe.Title AS PatientTitle, pe.Suffix, pe.Registered,
    pe.BirthDate, pe.GenderID, pe.MaritalStatusID, pe.OfficeID, o.OfficeName, c.CompanyName, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode,
    ci.Country, ci.Email, ci.HomePhone, ci.WorkPhone, ci.AlternatePhone, ci.Fax, p.PatientUUID, p.Photo, CAST(p.Photo IS NOT NULL AS BIT) AS HasPhoto,
    p.DateCreated, p.SetupDate, p.Active, p.ClinicianID, p.SleepDrID, p.PcpID, p.SleepLabID, p.BestTimeToContact, p.GovernmentID,
    p.PatientPreferredContactMethodID, p.StartOfDayHour, p.LowSaturationThreshold, p.PCMLink, p.NoAutomatedCalls, p.Comments,
    p.FirstNamePronunciation, p.LastNamePronunciation, p.PrimaryInsuranceProviderID AS InsuranceProviderID1, ip1.Name AS InsuranceProviderName,
    ip1.PlanName AS InsurancePlanName, p.InsuranceNum, p.GroupNum, p.PolicyHolderName, p.PolicyRelationship,
    p.SecondaryInsuranceProviderID AS InsuranceProviderID2, ip2.Name AS InsuranceProviderName2, ip2.PlanName AS InsurancePlanName2, p.InsuranceNum2,
    p.GroupNum2, p.PolicyHolderName2, p.PolicyRelationship2,
    cl.FirstName AS ClinFirstName, cl.LastName AS ClinLastName, cl.Title AS ClinTitle, cl.Registered AS ClinRegistered,
    sd.FirstName AS SDRFirstName, sd.LastName AS SDRLastName, sd.Title AS SDRTitle, sd.Registered AS SleepDoctorRegistered,
    pcp.FirstName AS PCPFirstName, pcp.LastName AS PCPLastName, pcp.Title AS PCPTitle, pcp.Registered AS PcpRegistered, sl.OfficeName AS SleepLabName
FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
    LEFT JOIN Company c ON c.CompanyID = p.CompanyID LEFT JOIN Person cl ON cl.PersonID = p.ClinicianID LEFT JOIN Person sd ON sd.PersonID = p.SleepDrID
    LEFT JOIN Person pcp ON pcp.PersonID = p.PcpID LEFT JOIN Office sl ON sl.OfficeID = p.SleepLabID
    LEFT JOIN InsuranceProvider ip1 ON ip1.InsuranceProviderID = p.PrimaryInsuranceProviderID
    LEFT JOIN InsuranceProvider ip2 ON ip2.InsuranceProviderID = p.SecondaryInsuranceProviderID;
CREATE VIEW vPatientUsageRow AS
SELECT v.*, d.LastUnitModeID, d.LastSessionTime AS UsageAsOfDate, NULL AS PressureMin, NULL AS PressureMax, NULL AS Mask,
    (SELECT j.EDIEntityJobStatusID FROM EDIEntityJob j WHERE j.CompanyID = v.CompanyID AND j.EntityIdentifier = v.PersonGUID
        ORDER BY j.LastUpdate DESC, j.EDIEntityJobID DESC LIMIT 1) AS EDIEntityJobStatusID
FROM vPatientRow v LEFT JOIN Download d ON d.InteractionID = (SELECT MAX(d2.InteractionID) FROM Download d2 JOIN Interaction i2 ON i2.InteractionID = d2.InteractionID WHERE i2.PatientID = v.PatientID);
-- The grid searches' LINQ to SQL sources: the patient detail (one row per patient, its own company's internal view and the
-- external view other companies see through fnGetSearchPatients), the office and user access lists, and fnGetSearchPatients
-- itself, a table-valued function read as a view on its arguments Arg1 (search type), Arg2 (user name), Arg3 (user's company):
-- the patients whose office authorized that company, only those assigned to the user for 'Mine'. The detail takes the device
-- and its mode from the latest device prescription, mask and humidifier from the latest of their equipment prescriptions,
-- pressures, usage, quick score and CMS compliance (its date: the best 30 days' end) from the patient's summarized data; the
-- views and tables after it are the ones its associations reach: clinician, physicians and sleep lab by the patient's ids,
-- per-culture names (Culture an LCID), the company modems, and the companies an office authorized (vExternalCompanyPatients).
CREATE VIEW vPatientDetailInternal AS
SELECT p.CompanyID, p.PatientID, c.CompanyTypeID, pe.FirstName AS PatientFirstName, pe.MiddleName AS PatientMiddleName, pe.LastName AS PatientLastName,
    p.SetupDate, p.Active, ci.Address1, ci.Address2, ci.City, ci.State, ci.PostalCode, ci.Country, ci.HomePhone, ci.AlternatePhone, ci.WorkPhone,
    ci.Email AS EMail, p.BestTimeToContact, pe.BirthDate, pe.GenderID, pe.OfficeID, pe.MaritalStatusID, hum.EquipmentID AS HumidifierID,
    p.PatientUUID AS PatientReference, p.SleepLabID, p.SleepDrID AS SleepDrId, p.ClinicianID, p.SecondaryInsuranceProviderID AS InsuranceProviderID2,
    um.Description AS DeviceMode, CAST(s.PressureMin AS DECIMAL(5,1)) AS PressureMin, dv.Description AS Device,
    CAST(s.PressureMax AS DECIMAL(5,1)) AS PressureMax, mask.Description AS Mask, p.PcpID AS PCPID,
    ip1.Name AS PrimaryInsuranceProviderName, ip1.PlanName AS PrimaryInsurancePlanName, c.CompanyName, j.EDIEntityJobStatusID,
    d.LastSessionTime AS UsageAsOfDate, c.CompanyGUID, pe.PersonGUID, p.PatientUUID, s.UsagePercentage, s.UsageDays,
    bt.Candidate AS BiLevelTrialCandidate, d.UnitSerial AS DeviceSerialNumber, CAST(pm.PatientID IS NOT NULL AS BIT) AS HasModem, CAST(p.Photo IS NOT NULL AS BIT) AS HasPhoto,
    s.QuickScore, CAST(rx.UnitModeID AS SMALLINT) AS UnitModeID, p.CompanyID AS NullableCompanyID, p.PatientID AS NullablePatientID, p.PCMLink,
    rx.DeviceID, cms.Best30EndDate AS CMSComplianceDate, CASE WHEN cms.PatientID IS NOT NULL THEN 'Achieved' WHEN s.CMSCompliancePercentage IS NOT NULL
    THEN 'Not achieved' END AS CMSCompliance
FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID JOIN Company c ON c.CompanyID = p.CompanyID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID
    LEFT JOIN InsuranceProvider ip1 ON ip1.InsuranceProviderID = p.PrimaryInsuranceProviderID
    LEFT JOIN Download d ON d.InteractionID = (SELECT MAX(d2.InteractionID) FROM Download d2 JOIN Interaction i2 ON i2.InteractionID = d2.InteractionID WHERE i2.PatientID = p.PatientID)
    LEFT JOIN EDIEntityJob j ON j.EDIEntityJobID = (SELECT j2.EDIEntityJobID FROM EDIEntityJob j2 WHERE j2.CompanyID = p.CompanyID
        AND j2.EntityIdentifier = pe.PersonGUID ORDER BY j2.LastUpdate DESC, j2.EDIEntityJobID DESC LIMIT 1)
    LEFT JOIN PatientBiLevelTrial bt ON bt.PatientID = p.PatientID LEFT JOIN PatientModem pm ON pm.PatientID = p.PatientID
    LEFT JOIN Prescriptions rx ON rx.PrescriptionID = (SELECT x.PrescriptionId FROM vDevicePrescription x WHERE x.PatientID = p.PatientID
        ORDER BY x.InteractionTime DESC, x.PrescriptionId DESC LIMIT 1)
    LEFT JOIN Device dv ON dv.DeviceID = rx.DeviceID LEFT JOIN UnitMode um ON um.UnitModeID = rx.UnitModeID
    LEFT JOIN vEquipmentPrescription mask ON mask.PrescriptionID = (SELECT x.PrescriptionID FROM vEquipmentPrescription x WHERE x.PatientID = p.PatientID
        AND x.EquipmentTypeID = 1 ORDER BY x.InteractionTime DESC, x.PrescriptionID DESC LIMIT 1)
    LEFT JOIN vEquipmentPrescription hum ON hum.PrescriptionID = (SELECT x.PrescriptionID FROM vEquipmentPrescription x WHERE x.PatientID = p.PatientID
        AND x.EquipmentTypeID = 2 ORDER BY x.InteractionTime DESC, x.PrescriptionID DESC LIMIT 1)
    LEFT JOIN PatientSummarizedData s ON s.PatientID = p.PatientID
    LEFT JOIN PatientSummarizedData cms ON cms.PatientID = p.PatientID AND (cms.CMSComplianceAchieved = 1 OR cms.CMSCompliancePercentage >= 70);
CREATE VIEW vPatientDetailExternal AS SELECT * FROM vPatientDetailInternal;
CREATE VIEW vInternalOfficePatients AS
SELECT p.CompanyID, pe.OfficeID, p.PatientID FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID WHERE pe.OfficeID IS NOT NULL;
CREATE VIEW vInternalUserPatients AS
SELECT up.UserID, p.CompanyID, p.PatientID FROM UserPatients up JOIN Patient p ON p.PatientID = up.PatientID;
CREATE VIEW fnGetSearchPatients AS
SELECT st.column1 AS Arg1, u.UserName AS Arg2, u.CompanyID AS Arg3, p.PatientID
FROM (VALUES ('AllPatients'), ('Mine'), ('OpenPatients'), ('SearchAll'), ('Archived'), ('CrossAssociatedPatients')) st
    JOIN Users u JOIN ExternalAuthorization ea ON ea.AuthorizedCompanyID = u.CompanyID
    JOIN Person pe ON pe.OfficeID = ea.OfficeID JOIN Patient p ON p.PatientID = pe.PersonID
WHERE st.column1 <> 'Mine' OR EXISTS (SELECT 1 FROM UserPatients up WHERE up.UserID = u.UserID AND up.PatientID = p.PatientID);
CREATE VIEW vPatientClinician AS
SELECT p.CompanyID, p.PatientID, pe.LastName, pe.FirstName, pe.MiddleName FROM Patient p JOIN Person pe ON pe.PersonID = p.ClinicianID;
CREATE VIEW vPatientSleepPhysician AS
SELECT p.CompanyID, p.PatientID, pe.LastName, pe.FirstName, pe.MiddleName, pe.Title FROM Patient p JOIN Person pe ON pe.PersonID = p.SleepDrID;
CREATE VIEW vPatientPcpPhysician AS
SELECT p.CompanyID, p.PatientID, pe.LastName, pe.FirstName, pe.MiddleName, pe.Title FROM Patient p JOIN Person pe ON pe.PersonID = p.PcpID;
CREATE VIEW vPatientSleepLab AS SELECT p.CompanyID, p.PatientID, o.OfficeName FROM Patient p JOIN Office o ON o.OfficeID = p.SleepLabID;
CREATE TABLE GenderTranslations (GenderID TINYINT NOT NULL, Culture SMALLINT NOT NULL, Description NVARCHAR(100) NOT NULL, PRIMARY KEY (GenderID, Culture));
CREATE VIEW vGenderTranslations AS SELECT GenderID, Culture, Description FROM GenderTranslations;
INSERT INTO GenderTranslations (GenderID, Culture, Description) SELECT GenderID, 1033, Description FROM Gender;
CREATE TABLE UnitModeTranslations (UnitModeID SMALLINT NOT NULL, Culture SMALLINT NOT NULL, DescriptionTranslated NVARCHAR(100) NULL,
    PRIMARY KEY (UnitModeID, Culture));
INSERT INTO UnitModeTranslations (UnitModeID, Culture, DescriptionTranslated) SELECT UnitModeID, 1033, Description FROM UnitMode;
CREATE VIEW CompanyModems AS
SELECT ModemSerialNumber, CompanyID, ModemMaterialNumber, DeviceSerialNumber, EncoreID, PatientID, NextCall, ServiceStartDate, ExpirationDate,
    ServiceDurationInDays, ScheduleResetCount, ModemStatusID, SystemStatusID, Lifecycle, DateCreated, Activated, LastCall, LastClearLogsFailed FROM Modem;
CREATE VIEW vExternalCompanyPatients AS
SELECT p.CompanyID, ea.AuthorizedCompanyID AS ExternalCompanyID, p.PatientID, p.PatientID AS ExternalPatientID
FROM Patient p JOIN Person pe ON pe.PersonID = p.PatientID JOIN ExternalAuthorization ea ON ea.OfficeID = pe.OfficeID;
