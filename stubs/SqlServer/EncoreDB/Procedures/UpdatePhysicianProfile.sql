-- Stand-in for the stored procedure UpdatePhysicianProfile (SQLite SQL; conventions in ../../README.md).
INSERT INTO Physician (PhysicianID, CompanyID, SpecialtyID, UPIN, HospitalAffiliation)
SELECT @PersonID, CompanyID, COALESCE(@SpecialtyID, 0), @UPIN, @HospitalAffiliation FROM Person WHERE PersonID = @PersonID
ON CONFLICT (PhysicianID) DO UPDATE SET SpecialtyID = excluded.SpecialtyID, UPIN = excluded.UPIN, HospitalAffiliation = excluded.HospitalAffiliation;
UPDATE Person SET Registered = @Registered WHERE PersonID = @PersonID;
