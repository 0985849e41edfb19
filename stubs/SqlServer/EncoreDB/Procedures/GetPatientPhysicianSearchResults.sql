-- Stand-in for the stored procedure GetPatientPhysicianSearchResults (SQLite SQL; conventions in ../../README.md).
SELECT (COUNT(*) + @ResultsPerPage - 1) / @ResultsPerPage AS "@PageCount" FROM AuthorizedPhysician a JOIN Physician ph ON ph.PhysicianID = a.PhysicianID JOIN Person pe ON pe.PersonID = ph.PhysicianID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
    LEFT JOIN ContactInformation oci ON oci.ContactInformationID = o.ContactInformationID
WHERE a.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND pe.Deleted = 0
    AND (COALESCE(@FilterValue, '') = '' OR pe.LastName LIKE @FilterValue || '%' OR pe.FirstName LIKE @FilterValue || '%');
SELECT pe.Registered, ph.PhysicianID, pe.FirstName, pe.LastName, ph.UPIN, ph.SpecialtyID, oci.Address1 AS OfficeAddress1, oci.City AS OfficeCity,
    oci.State AS OfficeState, oci.PostalCode AS OfficePostalCode, o.OfficeName, ci.Address1, ci.City, ci.State, ci.PostalCode, ph.GroupPractice
FROM AuthorizedPhysician a JOIN Physician ph ON ph.PhysicianID = a.PhysicianID JOIN Person pe ON pe.PersonID = ph.PhysicianID
    LEFT JOIN ContactInformation ci ON ci.ContactInformationID = pe.ContactInformationID LEFT JOIN Office o ON o.OfficeID = pe.OfficeID
    LEFT JOIN ContactInformation oci ON oci.ContactInformationID = o.ContactInformationID
WHERE a.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND pe.Deleted = 0
    AND (COALESCE(@FilterValue, '') = '' OR pe.LastName LIKE @FilterValue || '%' OR pe.FirstName LIKE @FilterValue || '%')
ORDER BY CASE WHEN @SortOrder LIKE 'desc%' THEN NULL ELSE CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName WHEN 'UPIN' THEN ph.UPIN ELSE pe.LastName || ', ' || pe.FirstName END END, CASE WHEN @SortOrder LIKE 'desc%' THEN CASE @OrderBy WHEN 'FirstName' THEN pe.FirstName WHEN 'UPIN' THEN ph.UPIN ELSE pe.LastName || ', ' || pe.FirstName END END DESC, ph.PhysicianID
LIMIT @ResultsPerPage OFFSET (@Page - 1) * @ResultsPerPage;
