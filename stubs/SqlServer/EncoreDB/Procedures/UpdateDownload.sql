-- Stand-in for the stored procedure UpdateDownload (SQLite SQL; conventions in ../../README.md).
-- The download's summaries are stored: its last unit mode is kept and its compliance import is complete.
UPDATE Download SET LastUnitModeID = @LastUnitModeID, ComplianceCompleted = 1 WHERE InteractionID = @InteractionID;
