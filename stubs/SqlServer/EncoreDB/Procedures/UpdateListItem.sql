-- Stand-in for the stored procedure UpdateListItem (SQLite SQL; conventions in ../../README.md).
UPDATE ListItem SET Description = @Description, SortOrder = @SortOrder, Deleted = @Deleted, ExternalID = @ExternalID
WHERE ListItemID = @ListItemID AND CompanyID = @CompanyID AND ListTypeID = @ListTypeID;
INSERT INTO ListItem (CompanyID, ListTypeID, Description, SortOrder, Deleted, ExternalID)
SELECT @CompanyID, @ListTypeID, @Description, @SortOrder, @Deleted, @ExternalID
WHERE NOT EXISTS (SELECT 1 FROM ListItem WHERE ListItemID = @ListItemID AND CompanyID = @CompanyID AND ListTypeID = @ListTypeID);
