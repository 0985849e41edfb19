-- Stand-in for the stored procedure GetIntendedLeakTable (SQLite SQL; conventions in ../../README.md).
SELECT Pressure, IntendedLeak FROM IntendedLeak ORDER BY Pressure;
