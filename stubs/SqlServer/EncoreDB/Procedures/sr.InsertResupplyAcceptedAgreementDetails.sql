-- Stand-in for the stored procedure sr.InsertResupplyAcceptedAgreementDetails (SQLite SQL; conventions in ../../README.md).
INSERT INTO Agreement (Username, DateAccepted, DigitalSignature, AgreementTypeID, AgreementText, AuthorizerName, AuthorizerTitle,
    PrimaryContact, AuthorizerPhone, AuthorizerEmail)
VALUES (@Username, @DateAccepted, @DigitalSignature, @AgreementTypeID, @AgreementText, @AuthorizerName, @AuthorizerTitle, @PrimaryContact,
    @AuthorizerPhone, @AuthorizerEmail);
