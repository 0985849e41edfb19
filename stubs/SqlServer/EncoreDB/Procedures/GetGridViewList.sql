-- Stand-in for the stored procedure GetGridViewList (SQLite SQL; conventions in ../../README.md).
SELECT v.ViewID, v.ViewName
FROM GridView v JOIN GridSettings s ON s.GridSettingsID = v.GridSettingsID
WHERE s.GridName = @GridName AND (v.ViewType & @ViewType) <> 0 AND v.CompanyID = @CompanyID
    AND (v.ViewOwner IS NULL OR v.ViewOwner = @ViewOwner OR v.ViewType = 2)
ORDER BY v.ViewName;
