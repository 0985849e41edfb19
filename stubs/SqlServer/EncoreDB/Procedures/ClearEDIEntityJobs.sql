-- Stand-in for the stored procedure ClearEDIEntityJobs (SQLite SQL; conventions in ../../README.md).
-- ClearEDIEntityJob for each <EDIEntityJobID> of @XMLData.
WITH RECURSIVE ids(id, rest) AS (
    SELECT NULL, @XMLData
    UNION ALL
    SELECT CAST(substr(rest, instr(rest, '<EDIEntityJobID>') + 16, instr(rest, '</EDIEntityJobID>') - instr(rest, '<EDIEntityJobID>') - 16) AS INTEGER),
        substr(rest, instr(rest, '</EDIEntityJobID>') + 17)
    FROM ids WHERE instr(rest, '<EDIEntityJobID>') > 0)
DELETE FROM EDIComplianceImportJob WHERE CompanyID = @CompanyID AND EDIEntityJobID IN (SELECT id FROM ids WHERE id IS NOT NULL);
WITH RECURSIVE ids(id, rest) AS (
    SELECT NULL, @XMLData
    UNION ALL
    SELECT CAST(substr(rest, instr(rest, '<EDIEntityJobID>') + 16, instr(rest, '</EDIEntityJobID>') - instr(rest, '<EDIEntityJobID>') - 16) AS INTEGER),
        substr(rest, instr(rest, '</EDIEntityJobID>') + 17)
    FROM ids WHERE instr(rest, '<EDIEntityJobID>') > 0)
UPDATE EDIEntityJob SET EDIEntityJobStatusID = 9, LastUpdate = strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')
WHERE CompanyID = @CompanyID AND EDIEntityJobID IN (SELECT id FROM ids WHERE id IS NOT NULL);
