-- Stand-in for the stored procedure ActivateCompanyAccount (SQLite SQL; conventions in ../../README.md).
UPDATE Company SET Deleted = @DeletedFlag, CsrID = COALESCE(@CsrID, CsrID) WHERE SoldToCompanyID = @SoldToCompanyID AND ShipToCompanyID = @ShipToCompanyID;
SELECT changes() > 0 AS "@Success";
