-- Stand-in for the stored procedure DeleteEDIComplianceInteractionStub (SQLite SQL; conventions in ../../README.md).
UPDATE Interaction SET Deleted = 1, LastUpdateTime = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime') WHERE InteractionID = @InteractionID AND CompanyID = @CompanyID;
