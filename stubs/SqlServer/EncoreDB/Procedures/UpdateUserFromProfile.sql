-- Stand-in for the stored procedure UpdateUserFromProfile (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Users WHERE UserName = @OldUsername)
    AND NOT EXISTS (SELECT 1 FROM Users WHERE UserName = @NewUsername AND UserName <> @OldUsername) AS "@UserUpdated",
    (SELECT UserID FROM Users WHERE UserName = @OldUsername) AS "@UserID";
UPDATE Users SET UserName = @NewUsername, Password = COALESCE(@password, Password),
    LastPasswordChange = CASE WHEN @password IS NULL THEN LastPasswordChange ELSE strftime('%Y-%m-%d %H:%M:%f','now','localtime') END,
    Deleted = @Deleted, Locked = @Locked, PatientAccessFilter = COALESCE(@PatientAccessFilter, 0), ExternalID = @ExternalID
WHERE UserID = @UserID AND @UserUpdated = 1;
INSERT INTO PasswordHistory (UserID, Password, DateChanged) SELECT @UserID, @password, strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE @UserUpdated = 1 AND @password IS NOT NULL;
UPDATE Person SET FirstName = @FirstName, LastName = @LastName, Title = @Title, OfficeID = @OfficeId, Deleted = @Deleted, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime')
WHERE PersonID = @UserID AND @UserUpdated = 1;
UPDATE ContactInformation SET Email = @Email WHERE ContactInformationID = (SELECT ContactInformationID FROM Person WHERE PersonID = @UserID) AND @UserUpdated = 1;
