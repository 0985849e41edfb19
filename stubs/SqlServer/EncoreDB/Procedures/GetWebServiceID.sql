-- Stand-in for the stored procedure GetWebServiceID (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT WebServiceID FROM WebService WHERE Description = @Description AND Version = @Version) AS "@WebServiceID";
