-- Stand-in for the stored procedure InsertComplianceVICData (SQLite SQL; conventions in ../../README.md).
-- Replaces the VIC figures of an existing interaction.
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Interaction WHERE InteractionID = @InteractionID) THEN 'Interaction not found' END AS "@ERROR";
INSERT INTO ComplianceVIC (InteractionID, CompanyID, DaysMoreThan4Hours, Checkcode, ProvidedBy, RecordedBy, StartDateFromDevice)
VALUES (@InteractionID, @CompanyID, @DaysMoreThan4Hours, @Checkcode, @ProvidedBy, @RecordedBy, @StartDateFromDevice)
ON CONFLICT (InteractionID) DO UPDATE SET CompanyID = excluded.CompanyID, DaysMoreThan4Hours = excluded.DaysMoreThan4Hours, Checkcode = excluded.Checkcode,
    ProvidedBy = excluded.ProvidedBy, RecordedBy = excluded.RecordedBy, StartDateFromDevice = excluded.StartDateFromDevice;
UPDATE Interaction SET LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE InteractionID = @InteractionID;
