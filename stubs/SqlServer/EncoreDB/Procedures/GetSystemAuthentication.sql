-- Stand-in for the stored procedure GetSystemAuthentication (SQLite SQL; conventions in ../../README.md).
SELECT AuthenticationTypeID FROM SystemAuthentication;
