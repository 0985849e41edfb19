-- Stand-in for the stored procedure GetContactReasonByDescription (SQLite SQL; conventions in ../../README.md).
SELECT ContactReasonID AS "@ContactReasonID", ContactReasonGUID AS "@ContactReasonGUID" FROM ContactReason
WHERE CompanyID = @CompanyID AND Description = @Description AND Deleted = 0 ORDER BY ContactReasonID LIMIT 1;
