-- Stand-in for the stored procedure GetGenderList (SQLite SQL; conventions in ../../README.md).
SELECT GenderID, Description FROM Gender ORDER BY GenderID;
