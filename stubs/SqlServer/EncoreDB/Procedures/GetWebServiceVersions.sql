-- Stand-in for the stored procedure GetWebServiceVersions (SQLite SQL; conventions in ../../README.md).
SELECT WebServiceID, WebServiceTypeID, Description, WebServiceURL, Version FROM WebService WHERE Description = @Description ORDER BY Version;
