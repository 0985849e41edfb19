-- Stand-in for the stored procedure SR.GetOfficesByCompanyIDs (SQLite SQL; conventions in ../../README.md).
SELECT o.OfficeGUID, o.OfficeName, IFNULL(s.UseOfficePhoneAsCallerID, 0) AS "UseOfficePhoneAsCallerID::bit", ci.WorkPhone AS Phone,
    IFNULL(s.SREnabled, 1) AS "SREnabled::bit"
FROM Office o LEFT JOIN SROffice s ON s.OfficeID = o.OfficeID LEFT JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID
WHERE o.Deleted = 0 AND o.CompanyID IN (SELECT ID FROM "@CompanyIDs")
ORDER BY o.OfficeName;
