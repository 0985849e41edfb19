-- Stand-in for the stored procedure GetEDIJobSetPatientDemographicsTransferCount (SQLite SQL; conventions in ../../README.md).
-- Patients of the set whose demographics have crossed over (the patient has its mapping).
SELECT COUNT(*) AS ProcessedDemoCount FROM EDIEntityJob j
JOIN ImportEntityMapping m ON m.CompanyID = j.CompanyID AND m.MappedEntityTypeID = j.EDIEntityTypeID AND m.EntityID = j.EntityIdentifier
WHERE j.EDIJobSetID = @EDIJobSetID;
