-- An employee's zone schedules of one month for EmployeeLimitValidator.GetFlatChargeLimit. Columns 0 to 5
-- and 14 to 15 are read by position, 6 to 13 by name. CalcUnproductive sums the hours of the zone's day
-- additions whose craft type is unproductive.
CREATE OR ALTER PROCEDURE [dbo].[GetFlatChargeLimit]
    @EmployeeID int,
    @Year smallint,
    @Month smallint
AS
BEGIN
    SET NOCOUNT ON;
    SELECT zs.S_ZoneScheduleID, zs.S_MonthScheduleID, zs.HourlyRate, zs.CalcFlatCharge, zs.CalcAdditionDay, zs.IsJumper,
           ms.C_ObjectID, o.Name AS ObjectName, zs.C_WorkZoneID, wz.Number AS WorkzoneName, tt.Name AS TaxType,
           zs.HourlyRate, zs.HoursTarget, zs.Information,
           zs.CalcHoliday,
           (SELECT SUM(ad.HoursTotal)
            FROM [dbo].[S_DayAdditionDetails] ad
            INNER JOIN [dbo].[S_DaySchedules] ds ON ds.S_DayScheduleID = ad.S_DayScheduleID
            INNER JOIN [dbo].[S_CraftTypes] ct ON ct.S_CraftTypeID = ad.S_CraftTypeID AND ct.IsUnproductive = 1
            WHERE ds.S_ZoneScheduleID = zs.S_ZoneScheduleID) AS CalcUnproductive
    FROM [dbo].[S_ZoneSchedules] zs
    INNER JOIN [dbo].[S_MonthSchedules] ms ON ms.S_MonthScheduleID = zs.S_MonthScheduleID AND ms.Year = @Year AND ms.Month = @Month
    INNER JOIN [dbo].[C_Objects] o ON o.C_ObjectID = ms.C_ObjectID
    INNER JOIN [dbo].[C_WorkZones] wz ON wz.C_WorkZoneID = zs.C_WorkZoneID
    LEFT JOIN [dbo].[TY_S_EmployeeTaxTypes] tt ON tt.TY_S_EmployeeTaxTypeID = zs.TY_S_EmployeeTaxTypeID
    WHERE zs.E_EmployeeID = @EmployeeID
    ORDER BY o.Name, wz.Number;
END
GO
