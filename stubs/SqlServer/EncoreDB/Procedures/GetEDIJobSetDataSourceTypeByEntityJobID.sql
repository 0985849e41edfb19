-- Stand-in for the stored procedure GetEDIJobSetDataSourceTypeByEntityJobID (SQLite SQL; conventions in ../../README.md).
SELECT s.EDIDataSourceTypeID AS "@EDIDataSourceTypeID" FROM EDIEntityJob j JOIN EDIJobSet s ON s.EDIJobSetID = j.EDIJobSetID
WHERE j.EDIEntityJobID = @EDIEntityJobID;
