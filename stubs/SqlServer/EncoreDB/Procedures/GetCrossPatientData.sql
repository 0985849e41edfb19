-- Stand-in for the stored procedure GetCrossPatientData (SQLite SQL; conventions in ../../README.md).
SELECT pa.PatientID, pa.PatientUUID, pe.FirstName, pe.LastName, o.OfficeName, pa.Active,
    (SELECT COUNT(*) FROM TherapyDay td WHERE td.PatientID = pa.PatientID AND td.UsageHours > 0) AS "DaysWithUsage::int",
    (SELECT AVG(td.UsageHours) FROM TherapyDay td WHERE td.PatientID = pa.PatientID) AS "AverageUsageHours::float"
FROM Patient pa JOIN Person pe ON pe.PersonID = pa.PatientID LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
WHERE pa.CompanyID = @CompanyID
    AND instr(',' || REPLACE(COALESCE(@Offices, ''), ' ', '') || ',', ',' || pe.OfficeID || ',') > 0
    AND (pa.Active = 1 OR @IncludeInactive IN ('1', 'true', 'True', 'Y'))
    AND (COALESCE(@FilterBy, '') = '' OR pe.LastName LIKE @FilterBy || '%' OR pe.FirstName LIKE @FilterBy || '%')
ORDER BY CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName WHEN 'PatientUUID' THEN pa.PatientUUID WHEN 'OfficeName' THEN o.OfficeName ELSE pe.LastName END,
    pe.LastName, pe.FirstName;
