-- Stand-in for the stored procedure GetContactReason (SQLite SQL; conventions in ../../README.md).
-- The company is the one given, else the user's.
SELECT ContactReasonID AS ContactReasonId, Description, ExternalID AS ExternalId, ContactReasonGUID FROM ContactReason
WHERE ContactReasonID = @ReasonID AND CompanyID = COALESCE(@CompanyID, (SELECT CompanyID FROM Users WHERE UserName = @Username));
