-- The newest audit date of the tables DataRepository.Refresh reloads; DataRepository reloads its cache when
-- this is newer than its last load. Without any audit row it returns 1900-01-01.
CREATE OR ALTER PROCEDURE [dbo].[GetDataRepositoryMaxAudit]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT ISNULL(MAX(a.AuditDate), CONVERT(datetime2, '19000101')) AS MaxAuditDate
    FROM (SELECT MAX(AuditDate) AS AuditDate FROM [dbo].[H_C_Companies]
          UNION ALL SELECT MAX(AuditDate) FROM [dbo].[H_C_Objects]
          UNION ALL SELECT MAX(AuditDate) FROM [dbo].[H_C_WorkZones]
          UNION ALL SELECT MAX(AuditDate) FROM [dbo].[H_E_Employees]
          UNION ALL SELECT MAX(AuditDate) FROM [dbo].[H_U_Users]
          UNION ALL SELECT MAX(AuditDate) FROM [dbo].[H_S_CraftTypes]) a;
END
GO
