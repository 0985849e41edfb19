-- Stand-in for the stored procedure AddPatientsByCompanyToRecalculationQueue (SQLite SQL; conventions in ../../README.md).
INSERT INTO PatientRecalculationQueue (Precedence, PatientID, CompanyID, RecalculationTypeID, CreatedBy, DateCreated)
SELECT @Precedence, PatientID, CompanyID, @RecalculationTypeID, @Username, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
FROM Patient WHERE CompanyID = @CompanyID AND Active = 1 ORDER BY PatientID;
