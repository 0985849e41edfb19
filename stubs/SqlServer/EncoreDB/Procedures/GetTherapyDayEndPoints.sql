-- Stand-in for the stored procedure GetTherapyDayEndPoints (SQLite SQL; conventions in ../../README.md).
-- The download's days widened by @AdditionalDays on each side and kept within the patient's stored days; out of range when the
-- download does not overlap them.
SELECT MIN(date(DayStorageDate)) AS "@FirstDay", MAX(date(DayStorageDate)) AS "@LastDay" FROM TherapyDayStorage WHERE PatientID = @PatientID;
SELECT CASE WHEN @FirstDay IS NULL OR date(@DLEndTime) < @FirstDay OR date(@DLStartTime) > @LastDay THEN 1 ELSE 0 END AS "@DLOutOfRange";
SELECT CASE WHEN @DLOutOfRange = 1 THEN date(@DLStartTime, '-' || @AdditionalDays || ' days') ELSE MAX(@FirstDay, date(@DLStartTime, '-' || @AdditionalDays || ' days')) END AS "@StartDate",
    CASE WHEN @DLOutOfRange = 1 THEN date(@DLEndTime, '+' || @AdditionalDays || ' days') ELSE MIN(@LastDay, date(@DLEndTime, '+' || @AdditionalDays || ' days')) END AS "@EndDate";
