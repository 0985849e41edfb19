-- Stand-in for the stored procedure GetPhysicianSpecialtyByDescription (SQLite SQL; conventions in ../../README.md).
SELECT SpecialtyID AS "@SpecialtyID" FROM Specialty WHERE Description = @Description;
