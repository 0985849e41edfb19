-- Stand-in for the stored procedure GetMaritalStatusList (SQLite SQL; conventions in ../../README.md).
SELECT MaritalStatusID, Description FROM MaritalStatus ORDER BY MaritalStatusID;
