-- Stand-in for the stored procedure DeleteInteraction (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM Interaction WHERE InteractionGUID = @InteractionGUID AND CompanyID = @CompanyID AND Deleted = 0)
    THEN 'Interaction not found' END AS "@ERROR";
UPDATE Interaction SET Deleted = 1, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE InteractionGUID = @InteractionGUID AND CompanyID = @CompanyID;
