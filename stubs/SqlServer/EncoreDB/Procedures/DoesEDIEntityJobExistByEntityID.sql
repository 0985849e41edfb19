-- Stand-in for the stored procedure DoesEDIEntityJobExistByEntityID (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM EDIEntityJob WHERE EDIJobSetID = @EDIJobSetID AND EntityIdentifier = @EntityID
    AND CompanyID = @CompanyId) AS "@Exists";
