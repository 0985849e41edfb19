-- Stand-in for the stored procedure GetUniqueUsername (SQLite SQL; conventions in ../../README.md).
SELECT (WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 100000)
    SELECT @SuggestedUsername || CASE WHEN i = 0 THEN '' ELSE i END FROM n
    WHERE NOT EXISTS (SELECT 1 FROM Users WHERE UserName = @SuggestedUsername || CASE WHEN i = 0 THEN '' ELSE i END) LIMIT 1) AS "@GeneratedUsername";
