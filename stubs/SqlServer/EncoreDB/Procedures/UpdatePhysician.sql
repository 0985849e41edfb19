-- Stand-in for the stored procedure UpdatePhysician (SQLite SQL; conventions in ../../README.md).
-- With @OldUsername (a user's own profile) the account is renamed; without it the list information of the physician (or
-- clinician) is updated, and @PhysicianUpdated says whether the physician has a user account.
SELECT EXISTS (SELECT 1 FROM Users WHERE UserID = @PhysicianID AND UserName = @OldUsername)
    AND NOT EXISTS (SELECT 1 FROM Users WHERE UserName = @NewUsername AND UserID <> @PhysicianID) AS "@PhysicianUpdated";
UPDATE Users SET UserName = @NewUsername, Deleted = @Deleted WHERE UserID = @PhysicianID AND @PhysicianUpdated = 1;
UPDATE Person SET FirstName = @FirstName, LastName = @LastName, Title = @Title, Deleted = @Deleted, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime')
WHERE PersonID = @PhysicianID AND @PhysicianUpdated = 1;
UPDATE ContactInformation SET Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, PostalCode = @PostalCode, Country = @Country,
    Email = @Email, Fax = @Fax, WorkPhone = @WorkPhone
WHERE ContactInformationID = (SELECT ContactInformationID FROM Person WHERE PersonID = @PhysicianID) AND @PhysicianUpdated = 1;
UPDATE Physician SET GroupPractice = @GroupPractice, UPIN = @UPIN WHERE PhysicianID = @PhysicianID AND @PhysicianUpdated = 1;
UPDATE Office SET TimeZoneID = COALESCE(@TimeZoneID, TimeZoneID) WHERE OfficeID = (SELECT OfficeID FROM Person WHERE PersonID = @PhysicianID) AND @PhysicianUpdated = 1;
UPDATE Person SET FirstName = @FirstName, LastName = @LastName, Title = @Title, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime')
WHERE PersonID = @PhysicianID AND @OldUsername IS NULL;
UPDATE ContactInformation SET Address1 = COALESCE(@Address1, Address1), Address2 = COALESCE(@Address2, Address2), City = COALESCE(@City, City),
    State = COALESCE(@State, State), PostalCode = COALESCE(@PostalCode, PostalCode), Country = COALESCE(@Country, Country),
    Email = COALESCE(@Email, Email), Fax = COALESCE(@Fax, Fax), WorkPhone = COALESCE(@WorkPhone, WorkPhone), URL = COALESCE(@URL, URL)
WHERE ContactInformationID = (SELECT ContactInformationID FROM Person WHERE PersonID = @PhysicianID) AND @OldUsername IS NULL;
UPDATE Physician SET SpecialtyID = COALESCE(@SpecialtyID, SpecialtyID), UPIN = @UPIN, GroupPractice = @GroupPractice,
    HospitalAffiliation = @HospitalAffiliation, ExternalID = @ExternalId
WHERE PhysicianID = @PhysicianID AND @OldUsername IS NULL;
SELECT CASE WHEN @OldUsername IS NULL THEN EXISTS (SELECT 1 FROM Users WHERE UserID = @PhysicianID) ELSE @PhysicianUpdated END AS "@PhysicianUpdated";
