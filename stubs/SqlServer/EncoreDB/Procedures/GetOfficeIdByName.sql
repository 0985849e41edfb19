-- Stand-in for the stored procedure GetOfficeIdByName (SQLite SQL; conventions in ../../README.md).
SELECT OfficeID AS "@OfficeId" FROM Office WHERE CompanyID = @CompanyID AND OfficeName = @OfficeName AND Deleted = 0;
