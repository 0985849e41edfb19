-- Stand-in for the stored procedure UpdateUserPreference (SQLite SQL; conventions in ../../README.md).
INSERT OR REPLACE INTO UserPreference (UserID, PreferenceID, Value) VALUES (@UserID, @PreferenceID, @Value);
