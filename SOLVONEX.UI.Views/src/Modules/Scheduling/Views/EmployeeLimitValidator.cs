/*
 * Loads one employee's monthly flat-charge data and computes the amounts checked against the
 * limit. The limit itself is read first through the repository. Inside ds.ContinueInitialized and
 * ExecuteAsyncOperation, the stored procedure [dbo].[GetFlatChargeLimit] returns one row per
 * object and work zone. Each row becomes an EmployeeLimitInfoItem with its ZoneSchedulesInfo. The
 * items then get their amounts derived from the schedule's text and numeric fields and are summed
 * into the EmployeeLimitInfo, which is finally handed to completedAction.
 */
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public static class EmployeeLimitValidator
    {
        /// <summary>
        /// Reads the schedule part of the current row by fixed column positions, unlike the named
        /// ordinals used by the caller. The procedure's column order must therefore match these
        /// indexes. Each nullable column maps DBNull to null.
        /// </summary>
        private static ZoneSchedulesInfo FromDB(IDataRecord reader)
        {
            var info = new ZoneSchedulesInfo
            {
                S_ZoneScheduleID = reader.GetInt32(0),
                S_MonthScheduleID = reader.GetInt32(1),
                HourlyRate = reader.IsDBNull(2) ? null : reader.GetDouble(2),
                CalcFlatCharge = reader.IsDBNull(3) ? null : reader.GetString(3),
                CalcAdditionDay = reader.IsDBNull(4) ? null : reader.GetString(4),
                IsJumper = reader.IsDBNull(5) ? (bool?)null : reader.GetBoolean(5),
                // 6 to 13
                CalcHoliday = reader.IsDBNull(14) ? null : reader.GetString(14),
                CalcUnproductive = reader.IsDBNull(15) ? null : reader.GetDouble(15)
            };

            return info;
        }

        public static void GetFlatChargeLimit(IDataService ds, IConfigService cs, int employeeID, string employeeName, short year, short month, Action<EmployeeLimitInfo> completedAction)
        {
            // Fetched before the deferred work and captured by the closure along with limitInfo.
            decimal flatChargeLimit = ds.DataRepository.GetFlatChargeLimit(year, month);
            EmployeeLimitInfo limitInfo = new EmployeeLimitInfo(employeeID, employeeName, year, month, flatChargeLimit);

            ds.ContinueInitialized(ds2 =>
            {
                // The first delegate builds and returns limitInfo; the second receives the outcome
                // and forwards its Result to completedAction.
                ds2.ExecuteAsyncOperation(ds1 =>
                {
                    List<EmployeeLimitInfoItem> list = new List<EmployeeLimitInfoItem>();

                    using (SqlConnection connection = new SqlConnection(cs.ConnectionString))
                    {
                        connection.Open();

                        using (SqlCommand cmd = connection.CreateCommand())
                        {
                            cmd.CommandText = "[dbo].[GetFlatChargeLimit]";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.AddWithValue("@EmployeeID", limitInfo.EmployeeID);
                            cmd.Parameters.AddWithValue("@Year", limitInfo.Year);
                            cmd.Parameters.AddWithValue("@Month", limitInfo.Month);

                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                // Ordinals are resolved once, before the loop. GetOrdinal throws
                                // IndexOutOfRangeException if the procedure no longer returns a
                                // column with that name.
                                int objectIDOrdinal = reader.GetOrdinal("C_ObjectID");
                                int objectNameOrdinal = reader.GetOrdinal("ObjectName");
                                int zoneIDOrdinal = reader.GetOrdinal("C_WorkZoneID");
                                int zoneNameOrdinal = reader.GetOrdinal("WorkzoneName");
                                int taxTypeOrdinal = reader.GetOrdinal("TaxType");
                                int hourlyRateOrdinal = reader.GetOrdinal("HourlyRate");
                                int hoursTargetOrdinal = reader.GetOrdinal("HoursTarget");
                                int informationOrdinal = reader.GetOrdinal("Information");

                                while (reader.Read())
                                {
                                    var objectID = reader.GetField<int>(objectIDOrdinal);
                                    var objectName = reader.GetField<string>(objectNameOrdinal);
                                    var zoneID = reader.GetField<int>(zoneIDOrdinal);
                                    var zoneName = reader.GetField<string>(zoneNameOrdinal);
                                    var taxType = reader.GetField<string>(taxTypeOrdinal);
                                    var hourlyRate = reader.GetField<double?>(hourlyRateOrdinal);
                                    var hoursTarget = reader.GetField<double?>(hoursTargetOrdinal);
                                    var information = reader.GetField<string>(informationOrdinal);
                                    // Reads from the same current row, so it must run before the
                                    // next reader.Read().
                                    var schedule = FromDB(reader);

                                    list.Add(new EmployeeLimitInfoItem(objectID, objectName, zoneID, zoneName, taxType, hourlyRate, hoursTarget, information, schedule));

                                }
                            }
                        }
                    }

                    // With no rows, limitInfo is returned with every sum at 0 and ShowFlatCharge
                    // false.
                    if (list.Any())
                    {
                        bool employeeIsNetto = false;

                        foreach (EmployeeLimitInfoItem info in list)
                        {
                            limitInfo.EmployeeLimitInfoItems.Add(info);

                            // A null TaxType counts as not Netto. The OR-accumulation means that a
                            // single Netto row turns on ShowFlatCharge for the whole employee.
                            var isNetto = info.TaxType?.Contains("Netto") ?? false;
                            employeeIsNetto |= isNetto;

                            if (isNetto)
                            {
                                if (!string.IsNullOrWhiteSpace(info.Schedule.CalcFlatCharge))
                                {
                                    // Surrounding euro signs, spaces and no-break spaces are
                                    // trimmed before parsing, e.g. "150,00\u00A0€" becomes "150,00";
                                    // text that still fails to parse leaves the charge at 0.
                                    if (decimal.TryParse(info.Schedule.CalcFlatCharge.Trim(new char[] { '€', ' ', '\u00A0' }), out decimal result))
                                    {
                                        info.CalcFlatcharge = result;
                                    }
                                }
                            }

                            // Every hour-based amount is computed from the schedule's rate, not
                            // from the item's HourlyRate column. If that rate is null, addition,
                            // holiday and unproductive stay 0.
                            if (info.Schedule.HourlyRate.HasValue)
                            {
                                decimal hourlyRate = (decimal)info.Schedule.HourlyRate.Value;

                                if (!string.IsNullOrWhiteSpace(info.Schedule.CalcAdditionDay))
                                {
                                    decimal additionDay;

                                    // Parsing uses the current culture, and only values above zero
                                    // count. For example, 7.333 at a rate of 12.50 gives 91.6625,
                                    // which rounds to 91.66.
                                    if (decimal.TryParse(info.Schedule.CalcAdditionDay, out additionDay) && additionDay > 0m)
                                    {
                                        info.CalcAddition = Math.Round(additionDay * hourlyRate, 2, MidpointRounding.AwayFromZero);
                                    }
                                }

                                // Holiday and unproductive amounts apply only to Netto rows whose
                                // IsJumper is true; null counts as false.
                                if (isNetto && info.Schedule.IsJumper == true)
                                {
                                    if (!string.IsNullOrWhiteSpace(info.Schedule.CalcHoliday))
                                    {
                                        // Unlike the addition, there is no positivity check here:
                                        // any value that parses is multiplied.
                                        if (decimal.TryParse(info.Schedule.CalcHoliday, out decimal result))
                                        {
                                            info.CalcHoliday = Math.Round(result * hourlyRate, 2, MidpointRounding.AwayFromZero);
                                        }
                                    }

                                    if (info.Schedule.CalcUnproductive != null)
                                    {
                                        // The double is cast to decimal before multiplying, so the
                                        // rounding happens in decimal arithmetic.
                                        info.CalcUnproductive = Math.Round((decimal)info.Schedule.CalcUnproductive.Value * hourlyRate, 2, MidpointRounding.AwayFromZero);
                                    }
                                }
                            }
                        }

                        limitInfo.ShowFlatCharge = employeeIsNetto;

                        // Each sum is rounded to two places, away from zero. This matters mostly
                        // for flat charges, which are not rounded per item; for example, 10.005 +
                        // 5 gives 15.01.
                        limitInfo.FlatChargeSum = Math.Round(limitInfo.EmployeeLimitInfoItems.Sum(x => x.CalcFlatcharge), 2, MidpointRounding.AwayFromZero);
                        limitInfo.AdditionSum = Math.Round(limitInfo.EmployeeLimitInfoItems.Sum(x => x.CalcAddition), 2, MidpointRounding.AwayFromZero);
                        limitInfo.HolidaySum = Math.Round(limitInfo.EmployeeLimitInfoItems.Sum(x => x.CalcHoliday), 2, MidpointRounding.AwayFromZero);
                        limitInfo.UnproductiveSum = Math.Round(limitInfo.EmployeeLimitInfoItems.Sum(x => x.CalcUnproductive), 2, MidpointRounding.AwayFromZero);
                    }

                    // Returned whether or not any rows were found.
                    return limitInfo;
                },
                    result =>
                    {
                        // A null completedAction is skipped, so the computed result is then
                        // discarded.
                        completedAction?.Invoke(result.Result);
                        return;
                    },
                    true, $"Lade Limits für '{limitInfo.EmployeeName}'", "SOLVONEX.UI.Views.Modules.Scheduling.Views.EmployeeMonthInfoVM.LoadEmployeeData()");
            });
        }
    }
}
