-- Stand-in for the stored procedure GetEquipmentByType (SQLite SQL; conventions in ../../README.md).
-- The user's company's equipment of the type (every type when @EquipmentTypeID is NULL); deleted items only where the
-- patient has a prescription for them.
SELECT e.EquipmentID, e.Description FROM Equipment e
WHERE e.CompanyID = (SELECT CompanyID FROM Users WHERE UserName = @Username) AND (@EquipmentTypeID IS NULL OR e.EquipmentTypeID = @EquipmentTypeID)
  AND (e.Deleted = 0 OR e.EquipmentID IN (SELECT p.EquipmentID FROM Prescriptions p JOIN Interaction i ON i.InteractionID = p.InteractionID
                                          WHERE i.PatientID = @PatientID AND i.Deleted = 0 AND p.Deleted = 0))
ORDER BY COALESCE(e.SortOrder, 2147483647), e.Description;
