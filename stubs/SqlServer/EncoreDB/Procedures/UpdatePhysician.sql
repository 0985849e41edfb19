-- Stand-in for the stored procedure UpdatePhysician (SQLite SQL; conventions in ../../README.md).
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
