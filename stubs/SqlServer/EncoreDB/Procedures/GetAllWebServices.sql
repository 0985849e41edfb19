-- Stand-in for the stored procedure GetAllWebServices (SQLite SQL; conventions in ../../README.md).
SELECT WebServiceID, WebServiceTypeID, Description, WebServiceURL, Version FROM WebService ORDER BY Description, Version;
