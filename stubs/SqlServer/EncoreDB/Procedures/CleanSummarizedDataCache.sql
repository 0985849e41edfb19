-- Stand-in for the stored procedure CleanSummarizedDataCache (SQLite SQL; conventions in ../../README.md).
-- Drops cached summaries not used for @SummarizedCacheExpirationInDays days (30 when not given).
DELETE FROM SummarizedDataCache
WHERE LastAccessed < strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime', '-' || COALESCE(@SummarizedCacheExpirationInDays, 30) || ' days');
