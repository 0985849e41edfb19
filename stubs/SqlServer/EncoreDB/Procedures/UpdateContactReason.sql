-- Stand-in for the stored procedure UpdateContactReason (SQLite SQL; conventions in ../../README.md).
UPDATE ContactReason SET Description = @Description, ExternalID = @ExternalID WHERE ContactReasonID = @ReasonID AND CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username);
