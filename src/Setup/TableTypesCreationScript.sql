CREATE TYPE [dbo].[AdObjectsTableType] AS TABLE
(
    [ObjectGUID] uniqueidentifier
)
GO
