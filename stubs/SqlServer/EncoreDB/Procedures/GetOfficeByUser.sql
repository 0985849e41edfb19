-- Stand-in for the stored procedure GetOfficeByUser (SQLite SQL; conventions in ../../README.md).
SELECT o.OfficeID, o.OfficeName, ci.Country FROM Users u JOIN Person p ON p.PersonID = u.UserID JOIN Office o ON o.OfficeID = p.OfficeID
LEFT JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID WHERE u.UserName = @Username;
