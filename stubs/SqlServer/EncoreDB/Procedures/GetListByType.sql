-- Stand-in for the stored procedure GetListByType (SQLite SQL; conventions in ../../README.md).
SELECT ListItemID AS ID, Description, SortOrder, Deleted, ExternalID FROM ListItem
WHERE CompanyID = @CompanyID AND ListTypeID = @ListTypeID AND (@Deleted IS NULL OR Deleted = @Deleted)
ORDER BY SortOrder, ListItemID;
