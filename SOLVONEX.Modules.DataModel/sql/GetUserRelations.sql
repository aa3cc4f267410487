-- The user relations of UserManagementRepository.LoadUserRelations, three result sets in the order it reads them.
CREATE OR ALTER PROCEDURE [dbo].[GetUserRelations]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM [dbo].[U_EmployeeRelations];
    SELECT * FROM [dbo].[U_ObjectRelations];
    SELECT * FROM [dbo].[U_SupervisorRelations];
END
GO
