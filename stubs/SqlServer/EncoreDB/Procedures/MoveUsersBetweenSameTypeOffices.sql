-- Stand-in for the stored procedure MoveUsersBetweenSameTypeOffices (SQLite SQL; conventions in ../../README.md).
SELECT CASE WHEN EXISTS (SELECT 1 FROM Person p JOIN Office o ON o.OfficeID = p.OfficeID
    WHERE p.PersonID IN (SELECT ListItem FROM @UserIDs) AND o.OfficeTypeID <> (SELECT OfficeTypeID FROM Office WHERE OfficeID = @OfficeID))
    OR NOT EXISTS (SELECT 1 FROM Office WHERE OfficeID = @OfficeID)
    THEN 'Users can only move between offices of the same type.' END AS "@ERROR";
UPDATE Person SET OfficeID = @OfficeID, DateUpdated = strftime('%Y-%m-%d %H:%M:%f','now','localtime') WHERE PersonID IN (SELECT ListItem FROM @UserIDs);
