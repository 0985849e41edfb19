-- Stand-in for the stored procedure InsertDownload (SQLite SQL; conventions in ../../README.md).
-- The download row of an interaction the download server already created.
INSERT INTO Download (InteractionID, CompanyID, DownloadSourceID, FormatID, UnitSerial, UnitModel, DeviceFirmwareVersion,
    FirstSessionTime, LastSessionTime, MaxAppSessionID, LastUnitModeID, DateCreated)
SELECT InteractionID, @CompanyID, @DownloadSourceID, @FormatID, @UnitSerial, @UnitModel, @DeviceFirmwareVersion,
    @FirstSessionTime, @LastSessionTime, @MaxAppSessionID, @LastUnitModeID, strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
FROM Interaction WHERE InteractionID = @InteractionID;
SELECT CASE WHEN changes() = 0 THEN 'Interaction ' || @InteractionID || ' not found' END AS "@ERROR";
