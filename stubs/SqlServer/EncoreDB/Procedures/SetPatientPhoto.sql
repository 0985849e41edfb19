-- Stand-in for the stored procedure SetPatientPhoto (SQLite SQL; conventions in ../../README.md).
UPDATE Patient SET Photo = @Photo, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE PatientID = @PatientID AND CompanyID = @CompanyID;
