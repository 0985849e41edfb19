-- Stand-in for the stored procedure GetCrossPatientPhonedInComplianceData (SQLite SQL; conventions in ../../README.md).
WITH latest AS (
    SELECT i.PatientID, i.InteractionID, i.InteractionTime,
        ROW_NUMBER() OVER (PARTITION BY i.PatientID ORDER BY i.InteractionTime DESC, i.InteractionID DESC) AS Latest
    FROM Interaction i JOIN PhoneInCompliance pic ON pic.InteractionID = i.InteractionID WHERE i.Deleted = 0)
SELECT pa.PatientID, pa.PatientUUID, pe.FirstName, pe.LastName, o.OfficeName, l.InteractionTime AS "InteractionTime::datetime", pic.TherapyStartDate,
    pic.TotalTherapyHours, pic.TherapyHours7DayAvg, pic.TherapyHours30DayAvg, pic.Sessions4HoursIn7Days, pic.Sessions4HoursIn30Days
FROM latest l JOIN PhoneInCompliance pic ON pic.InteractionID = l.InteractionID
JOIN Patient pa ON pa.PatientID = l.PatientID JOIN Person pe ON pe.PersonID = pa.PatientID LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
WHERE l.Latest = 1 AND pa.CompanyID = @CompanyID
    AND instr(',' || REPLACE(COALESCE(@Offices, ''), ' ', '') || ',', ',' || pe.OfficeID || ',') > 0
    AND (pa.Active = 1 OR @IncludeInactive IN ('1', 'true', 'True', 'Y'))
    AND (COALESCE(@FilterBy, '') = '' OR pe.LastName LIKE @FilterBy || '%' OR pe.FirstName LIKE @FilterBy || '%')
ORDER BY CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName WHEN 'PatientUUID' THEN pa.PatientUUID WHEN 'OfficeName' THEN o.OfficeName ELSE pe.LastName END,
    pe.LastName, pe.FirstName;
