-- Stand-in for the stored procedure UpdateGridView (SQLite SQL; conventions in ../../README.md).
UPDATE GridView SET ViewName = (SELECT ViewName FROM "@GridView"), ViewOwner = (SELECT ViewOwner FROM "@GridView"),
    ViewData = (SELECT ViewData FROM "@GridView"), ViewType = (SELECT ViewType FROM "@GridView"),
    GridSettingsID = (SELECT GridSettingsID FROM "@GridView"), ViewIdentity = (SELECT ViewIdentity FROM "@GridView")
WHERE ViewID = (SELECT ViewID FROM "@GridView") AND CompanyID = (SELECT CompanyID FROM "@GridView");
INSERT INTO GridView (ViewName, ViewOwner, CompanyID, ViewData, ViewType, GridSettingsID, ViewIdentity)
SELECT ViewName, ViewOwner, CompanyID, ViewData, ViewType, GridSettingsID, ViewIdentity FROM "@GridView" g
WHERE NOT EXISTS (SELECT 1 FROM GridView v WHERE v.ViewID = g.ViewID AND v.CompanyID = g.CompanyID);
SELECT v.ViewID FROM GridView v JOIN "@GridView" g ON g.ViewIdentity = v.ViewIdentity;
