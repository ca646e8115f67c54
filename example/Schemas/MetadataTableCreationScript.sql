CREATE TABLE [dbo].[Metadata]
(
    [MetadataId] int IDENTITY(1,1) PRIMARY KEY,
    [RawXml] xml NOT NULL,
    [Name] nvarchar(20) NOT NULL UNIQUE,
    [Size] bigint NULL,
    [Created] datetime NULL,
    [ObjectGuid] uniqueidentifier NULL
)
GO
