-- Stand-in for the stored procedure GetEDIInteractionStatus (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT AllInteractionDataSuccessful FROM EDIEntityJob WHERE EDIEntityJobID = @EDIEntityJobID AND CompanyID = @CompanyID)
    AS "@AllInteractionDataSuccessful";
