-- Stand-in for the stored procedure SR.UpdatePatientContactInfo (SQLite SQL; conventions in ../../README.md).
-- The phones go to the patient's contact information.
UPDATE ContactInformation SET HomePhone = t.HomePhone, AlternatePhone = t.AlternatePhone
FROM "@PatientContactInfo" t JOIN Person pe ON pe.PersonID = t.PatientID AND pe.CompanyID = t.CompanyID
WHERE pe.ContactInformationID = ContactInformation.ContactInformationID;
