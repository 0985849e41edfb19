-- Stand-in for the stored procedure GetEDIEntiyiJobStatusByJobId (SQLite SQL; conventions in ../../README.md).
SELECT EDIEntityJobStatusID AS "@EDIJobStatus" FROM EDIEntityJob WHERE EDIEntityJobID = @EDIEntityJobID;
