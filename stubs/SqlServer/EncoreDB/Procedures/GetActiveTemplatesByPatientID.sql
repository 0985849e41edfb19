-- Stand-in for the stored procedure GetActiveTemplatesByPatientID (SQLite SQL; conventions in ../../README.md).
SELECT t.QuestionnaireTemplateID, t.TemplateName, t.TemplateVersion
FROM QuestionnaireTemplate t JOIN Patient p ON p.CompanyID = t.CompanyID AND p.PatientID = @PatientID
    JOIN Users u ON u.UserName = @Username AND u.CompanyID = p.CompanyID
WHERE t.IsActive = 1
ORDER BY t.TemplateName;
