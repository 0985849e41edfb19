-- Stand-in for the stored procedure SR.UpdateOfficeExtendedInfo (SQLite SQL; conventions in ../../README.md).
INSERT OR IGNORE INTO SROffice (OfficeID)
SELECT o.OfficeID FROM "@Offices" t JOIN Office o ON o.OfficeGUID = t.OfficeGUID AND o.CompanyID = t.CompanyID;
UPDATE SROffice SET
    SREnabled = (SELECT t.SREnabled FROM "@Offices" t JOIN Office o ON o.OfficeGUID = t.OfficeGUID WHERE o.OfficeID = SROffice.OfficeID),
    UseOfficePhoneAsCallerID = (SELECT t.UseOfficePhoneAsCallerID FROM "@Offices" t JOIN Office o ON o.OfficeGUID = t.OfficeGUID WHERE o.OfficeID = SROffice.OfficeID)
WHERE OfficeID IN (SELECT o.OfficeID FROM "@Offices" t JOIN Office o ON o.OfficeGUID = t.OfficeGUID AND o.CompanyID = t.CompanyID);
