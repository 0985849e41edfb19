-- Stand-in for the stored procedure GetInteractionOwnerInformation (SQLite SQL; conventions in ../../README.md).
SELECT PatientID AS "@PatientID", CompanyID AS "@CompanyID" FROM Interaction WHERE InteractionGUID = @InteractionGuid;
