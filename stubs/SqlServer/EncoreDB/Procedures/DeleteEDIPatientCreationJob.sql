-- Stand-in for the stored procedure DeleteEDIPatientCreationJob (SQLite SQL; conventions in ../../README.md).
DELETE FROM EDIPatientCreationJob WHERE EDIPatientCreationJobID = @EDIPatientCreationJobID;
