-- Stand-in for the stored procedure AssignPatientToGroups (SQLite SQL; conventions in ../../README.md).
DELETE FROM PatientGroupPatient WHERE PatientID = @PatientID AND GroupID IN (SELECT GroupID FROM PatientGroup WHERE CompanyID = @CompanyID);
INSERT INTO PatientGroupPatient (GroupID, PatientID)
SELECT DISTINCT g.GroupID, @PatientID FROM "@GenIDs" i JOIN PatientGroup g ON g.GroupID = i.ID WHERE g.CompanyID = @CompanyID;
