-- Stand-in for the stored procedure DoesEDIEntityJobExist (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM EDIEntityJob WHERE EDIEntityJobID = @EDIEntityJobID AND CompanyID = @CompanyId) AS "@Exists";
