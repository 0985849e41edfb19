-- Stand-in for the stored procedure DeleteContactReason (SQLite SQL; conventions in ../../README.md).
UPDATE ContactReason SET Deleted = 1 WHERE ContactReasonID = @ReasonID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
