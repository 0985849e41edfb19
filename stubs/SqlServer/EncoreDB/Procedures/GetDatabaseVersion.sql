-- Stand-in for the stored procedure GetDatabaseVersion (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM DatabaseVersion WHERE Version = @Version) AS "@VersionExists";
