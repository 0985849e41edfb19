-- Stand-in for the stored procedure GetDeviceSupportedInCompanyCountry (SQLite SQL; conventions in ../../README.md).
SELECT EXISTS (SELECT 1 FROM Device d JOIN DeviceCountry c ON c.DeviceID = d.DeviceID
               WHERE d.DeviceCode = @DeviceCode AND c.CountryID = (SELECT CountryID FROM Company WHERE CompanyID = @CompanyID)) AS "@DeviceSupportedInCountry";
