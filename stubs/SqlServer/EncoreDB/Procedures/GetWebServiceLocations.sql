-- Stand-in for the stored procedure GetWebServiceLocations (SQLite SQL; conventions in ../../README.md).
SELECT WebServiceID, WebServiceTypeID, Description, WebServiceURL, Version FROM WebService
WHERE Description = @Description AND Version = @Version ORDER BY WebServiceID;
