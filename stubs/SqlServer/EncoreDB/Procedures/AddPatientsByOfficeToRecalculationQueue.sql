-- Stand-in for the stored procedure AddPatientsByOfficeToRecalculationQueue (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientRecalculationQueue (Precedence, PatientID, CompanyID, RecalculationTypeID, CreatedBy, DateCreated)
SELECT @Precedence, pa.PatientID, pa.CompanyID, @RecalculationTypeID, @Username, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
FROM Patient pa JOIN Person pe ON pe.PersonID = pa.PatientID WHERE pe.OfficeID = @OfficeID AND pa.Active = 1 ORDER BY pa.PatientID;
