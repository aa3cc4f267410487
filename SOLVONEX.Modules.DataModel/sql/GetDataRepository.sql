-- The lookup cache of DataRepository: 23 result sets in the order DataRepository.GetDataRepository reads
-- them (a refresh skips sets 7 to 17). Dapper maps the columns to the entities by name.
CREATE OR ALTER PROCEDURE [dbo].[GetDataRepository]
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM [dbo].[C_Companies];
    SELECT * FROM [dbo].[C_Objects];
    SELECT * FROM [dbo].[C_WorkZones];
    SELECT * FROM [dbo].[E_Employees];
    SELECT * FROM [dbo].[U_Users];
    SELECT * FROM [dbo].[S_CraftTypes];
    SELECT * FROM [dbo].[TY_COM_FederalStates];
    SELECT * FROM [dbo].[TY_S_EmployeeTaxTypes];
    SELECT * FROM [dbo].[TY_S_HoursRealDeviations];
    SELECT * FROM [dbo].[TY_S_WageTypes];
    SELECT * FROM [dbo].[TY_S_WageTypes_SumTypes];
    SELECT * FROM [dbo].[TY_S_SumTypes];
    SELECT * FROM [dbo].[TY_S_WeekCycles];
    SELECT * FROM [dbo].[TY_U_UserAccessTypes];
    SELECT * FROM [dbo].[TY_SYS_BugStates];
    SELECT * FROM [dbo].[TY_COM_WorkUnits];
    SELECT * FROM [dbo].[TY_COM_SpecialHolidays];
    SELECT * FROM [dbo].[C_Objects_SpecialHolidays];
    SELECT * FROM [dbo].[TY_E_FactorInputTypes];
    SELECT * FROM [dbo].[TY_E_FactorTypes];
    SELECT * FROM [dbo].[S_EmployeeFlatChargeLimits];
    SELECT * FROM [dbo].[TY_S_ExportSpecialWageTypes];
    SELECT * FROM [dbo].[SYS_FeatureFlags];
END
GO
