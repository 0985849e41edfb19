-- Stand-in for the stored procedure SR.UpdatePatientContactInfo (SQLite SQL; conventions in ../../README.md).
UPDATE Person SET HomePhone = t.HomePhone, AlternatePhone = t.AlternatePhone
FROM "@PatientContactInfo" t
WHERE t.PatientID = Person.PersonID AND t.CompanyID = Person.CompanyID;
