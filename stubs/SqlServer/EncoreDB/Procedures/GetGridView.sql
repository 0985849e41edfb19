-- Stand-in for the stored procedure GetGridView (SQLite SQL; conventions in ../../README.md).
SELECT ViewID, ViewName, ViewOwner, CompanyID, ViewData, ViewType, GridSettingsID FROM GridView WHERE ViewID = @ViewID;
