-- Stand-in for the stored procedure HasAssignedPatients (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM UserPatients up JOIN Users u ON u.UserID = up.UserID WHERE u.UserName = @UserName) AS "@result";
