-- Stand-in for the stored procedure GetAccessKey (SQLite SQL; conventions in ../../README.md).
SELECT Username AS "@UserName", AccessKeyValue AS "@AccessKeyValue", CreateDate AS "@CreateDate", ExpirationDate AS "@ExpirationDate"
FROM (SELECT 1) LEFT JOIN AccessKey ON AccessKeyID = @AccessKeyID;
