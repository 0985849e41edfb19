-- Stand-in for the stored procedure GetOfficeSearchResults (SQLite SQL; conventions in ../../README.md).
CREATE TEMP TABLE "#Found" AS SELECT o.OfficeID, o.OfficeName, o.OfficeTypeID, o.Registered, ci.City, ci.State, ci.PostalCode FROM Office o
    JOIN ContactInformation ci ON ci.ContactInformationID = o.ContactInformationID
    WHERE o.Deleted = 0 AND o.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND o.OfficeTypeID = @OfficeTypeID
    AND (@Registered IS NULL OR o.Registered = @Registered)
    AND (@FilterValue IS NULL OR @FilterValue = '' OR o.OfficeName LIKE '%' || @FilterValue || '%' OR ci.City LIKE '%' || @FilterValue || '%'
        OR ci.State LIKE '%' || @FilterValue || '%' OR ci.PostalCode LIKE @FilterValue || '%');
SELECT (COUNT(*) + @ResultsPerPage - 1) / @ResultsPerPage AS "@PageCount" FROM "#Found";
SELECT OfficeID, OfficeName, OfficeTypeID, Registered, City, State, PostalCode FROM "#Found"
ORDER BY CASE WHEN UPPER(@SortOrder) = 'DESC' THEN NULL ELSE CASE @OrderBy WHEN 'City' THEN City WHEN 'State' THEN State WHEN 'PostalCode' THEN PostalCode ELSE OfficeName END END,
    CASE WHEN UPPER(@SortOrder) = 'DESC' THEN CASE @OrderBy WHEN 'City' THEN City WHEN 'State' THEN State WHEN 'PostalCode' THEN PostalCode ELSE OfficeName END END DESC
LIMIT @ResultsPerPage OFFSET @Page * @ResultsPerPage;
DROP TABLE "#Found";
