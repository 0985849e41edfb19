-- Stand-in for the stored procedure GetSleepLabDependencyCounts (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT COUNT(*) FROM ExternalAuthorization WHERE OfficeID = @OfficeID) AS "@AuthorizedCompaniesCount",
    (SELECT COUNT(*) FROM Users u JOIN Person p ON p.PersonID = u.UserID WHERE p.OfficeID = @OfficeID AND u.CompanyID = @CompanyID AND u.Deleted = 0) AS "@CompanyUserCount",
    (SELECT COUNT(*) FROM Patient WHERE SleepLabID = @OfficeID AND CompanyID <> @CompanyID) AS "@ExternalPatientCount";
