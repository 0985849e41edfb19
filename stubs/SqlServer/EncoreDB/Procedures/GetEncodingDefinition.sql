-- Stand-in for the stored procedure GetEncodingDefinition (SQLite SQL; conventions in ../../README.md).
SELECT (SELECT EncodingDefinition FROM EncodingDefinition
        WHERE TransportType = @TransportType AND MajorVersion = @MajorVersion AND MinorVersion = @MinorVersion) AS "@EncodingDefinition";
