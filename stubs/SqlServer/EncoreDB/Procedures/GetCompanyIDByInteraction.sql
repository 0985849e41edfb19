-- Stand-in for the stored procedure GetCompanyIDByInteraction (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT CompanyID FROM Interaction WHERE InteractionID = @InteractionID) AS "@CompanyID";
