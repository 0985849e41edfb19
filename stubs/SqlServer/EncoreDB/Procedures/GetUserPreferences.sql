-- Stand-in for the stored procedure GetUserPreferences (SQLite SQL; conventions in ../../README.md).
SELECT PreferenceID, Value FROM UserPreference WHERE UserID = @UserID ORDER BY PreferenceID;
