-- Stand-in for the stored procedure InsertAgreement (SQLite SQL; conventions in ../../README.md).
INSERT INTO Agreement (Username, DateAccepted, DigitalSignature, AgreementTypeID, AgreementText)
VALUES (@Username, @DateAccepted, @DigitalSignature, @AgreementTypeID, @AgreementText);
