-- Stand-in for the stored procedure GetPatientGroupsByCompany (SQLite SQL; conventions in ../../README.md).
SELECT GroupID, GroupName, IsActive FROM PatientGroup WHERE CompanyID = @CompanyID ORDER BY GroupName;
