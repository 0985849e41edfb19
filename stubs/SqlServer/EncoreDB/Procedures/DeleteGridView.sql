-- Stand-in for the stored procedure DeleteGridView (SQLite SQL; conventions in ../../README.md).
DELETE FROM CompanyGridViewDefault WHERE ViewID = @ViewID;
DELETE FROM GridView WHERE ViewID = @ViewID;
