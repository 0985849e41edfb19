-- Tables of the EncoreWarehouse catalog for the SQL Server stand-in (used only for tests and the example).
-- SQLite DDL with SQL Server type names; text columns get COLLATE NOCASE, INT IDENTITY primary keys
-- become INTEGER PRIMARY KEY AUTOINCREMENT. CREATE TYPE ... AS TABLE declares table-valued parameter types.

CREATE TYPE dbo.GenIDs AS TABLE (ID INT);
CREATE TYPE dbo.GenSmallIDs AS TABLE (ID SMALLINT);
CREATE TYPE dbo.GenGUIDs AS TABLE (ID UNIQUEIDENTIFIER);

-- Audit log
CREATE TABLE BasicAuditUsageLog (BasicAuditUsageLogID INT IDENTITY(1,1) PRIMARY KEY, Username NVARCHAR(256) NULL, FunctionID SMALLINT NOT NULL,
    CompanyID INT NULL, OfficeID INT NULL, UserID INT NULL, PatientID INT NULL, Notes NVARCHAR(MAX) NULL, DateCreated DATETIME NOT NULL);

-- Therapy data: each download's serialized, compressed data and its waveform channels per session
CREATE TABLE TherapyDataRepository (CompanyID INT NOT NULL, InteractionID INT NOT NULL, Version INT NOT NULL, SerializedType TINYINT NOT NULL,
    TherapyData VARBINARY(MAX) NULL, CompressionTypeID TINYINT NOT NULL, PRIMARY KEY (CompanyID, InteractionID));
CREATE TABLE WaveForms (CompanyID INT NOT NULL, InteractionID INT NOT NULL, AppSessionID BIGINT NOT NULL, PeriodicChannelTypeID TINYINT NOT NULL,
    WaveFormData VARBINARY(MAX) NULL, Version INT NOT NULL, SerializedType TINYINT NOT NULL, CompressionTypeID TINYINT NOT NULL,
    PRIMARY KEY (CompanyID, InteractionID, AppSessionID, PeriodicChannelTypeID));

-- EDI export: the 2.1 schema's compressed flag on therapy data and waveforms
ALTER TABLE EncoreWarehouse.TherapyDataRepository ADD COLUMN Compressed BIT NOT NULL DEFAULT 0;
ALTER TABLE EncoreWarehouse.WaveForms ADD COLUMN Compressed BIT NOT NULL DEFAULT 0;
