/*
 * Turns raw dashboard query rows into chart-ready totals. Each method round-trips the dynamic rows
 * through JSON into a typed list and pre-fills zeroed slots, either one per day of the current and
 * previous month or one per calendar month. It then drops each row into its slot and sums amounts
 * and counters. Rows are matched by month name as formatted in the current culture, so the
 * caller's names must use that same culture. Each method writes the current time into
 * entity.OrderDate when it is null, changing the caller's object, and uses that date as the
 * reference month.
 */
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models;
using SYRERA.PAC.Models.FEModels;
using SYRERA.PAC.Models.InvoiceModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;

namespace SYRERA.PAC.Core
{
    /// <summary>
    /// Holds no state; each method builds and returns a new model from its arguments.
    /// </summary>
    public class InvoiceMethods : IinvoiceMethods
    {
        public dahsboardLinealTotalModel dateFilterDashboardLinearTotals(dynamic values, SYRERA.Core.Entities.tblDashboardElectronicLinearTotals entity)
        {
            // Scales the month-over-month ratio to a percentage in the final step.
            int porCientoEquis = 100;
            dahsboardLinealTotalModel dahsboardLinealTotalModel = new dahsboardLinealTotalModel();
            entity.OrderDate = entity.OrderDate != null ? entity.OrderDate : System.DateTime.Now;
            dahsboardLinealTotalModel.CounterLastMonth = new List<int?>();
            dahsboardLinealTotalModel.DayNumberLastMonth = new List<int>();
            dahsboardLinealTotalModel.CounterThisMonth = new List<int?>();
            dahsboardLinealTotalModel.DayNumberThisMonth = new List<int>();
            dahsboardLinealTotalModel.AnualTotals = 0;
            dahsboardLinealTotalModel.ThisMonthTotal = 0;
            dahsboardLinealTotalModel.LastMonthTotal = 0;
            dahsboardLinealTotalModel.ThisMonthCounterTotal = 0;
            dahsboardLinealTotalModel.LastMonthCounterTotal = 0;
            dahsboardLinealTotalModel.percLastvsThisMonth = 0;
            var yearNumber = entity.OrderDate.Value.Year.ToString();
            var today = entity.OrderDate.Value.ToString("MMMM");
            var lastMonthToday = entity.OrderDate.Value.AddMonths(-1).ToString("MMMM");
            var thisMonthNumber = entity.OrderDate.Value.ToString("MM");
            var lastMonthNumber = entity.OrderDate.Value.AddMonths(-1).ToString("MM");
            // Slot counts per month; for example, an order date in March of a leap year gives 31
            // slots for March and 29 for February.
            int days = DateTime.DaysInMonth(Convert.ToInt32(yearNumber), Convert.ToInt32(thisMonthNumber)); //Dias del mes actual
            int days2 = DateTime.DaysInMonth(Convert.ToInt32(yearNumber), Convert.ToInt32(lastMonthNumber));//Dias del mes anterior
            // Serializing and then deserializing turns the dynamic input into typed rows; only
            // input properties whose names match the model's carry their values over.
            dynamic dynObj = JsonConvert.SerializeObject((dynamic)values);
            List<dahsboardLinealPerDayModel> roles = JsonConvert.DeserializeObject<List<dahsboardLinealPerDayModel>>(dynObj);
            dahsboardLinealTotalModel.ThisMonthName = today;
            dahsboardLinealTotalModel.LastMonthName = lastMonthToday;
            // Pre-filling with zeros keeps days that have no row on the chart, and makes index
            // DayNumber - 1 valid for days 1 through the month's length.
            for (int i = 0; i < days2; i++)
            {
                dahsboardLinealTotalModel.CounterLastMonth.Add(0);
                dahsboardLinealTotalModel.DayNumberLastMonth.Add(i + 1);
            }
            for (int i = 0; i < days; i++)
            {
                dahsboardLinealTotalModel.CounterThisMonth.Add(0);
                dahsboardLinealTotalModel.DayNumberThisMonth.Add(i + 1);
            }
            foreach ( var item in roles)
            {
                // A row whose DayNumber is 0 or past the month's length throws
                // ArgumentOutOfRangeException on the indexer. For a duplicated day, the later row
                // overwrites that day's counter, while both rows still add to the totals.
                if (item.MonthName == lastMonthToday)
                {
                    dahsboardLinealTotalModel.CounterLastMonth[item.DayNumber - 1] = item.Counter;
                    dahsboardLinealTotalModel.LastMonthTotal = dahsboardLinealTotalModel.LastMonthTotal +  (item.AmountPerDay != null ? item.AmountPerDay : 0);
                    dahsboardLinealTotalModel.LastMonthCounterTotal = dahsboardLinealTotalModel.LastMonthCounterTotal + (item.Counter != null ? item.Counter : 0);
                }
                if (item.MonthName == today)
                {
                    dahsboardLinealTotalModel.CounterThisMonth[item.DayNumber - 1] = item.Counter;
                    dahsboardLinealTotalModel.ThisMonthTotal = dahsboardLinealTotalModel.ThisMonthTotal + (item.AmountPerDay != null ? item.AmountPerDay : 0);
                    dahsboardLinealTotalModel.ThisMonthCounterTotal = dahsboardLinealTotalModel.ThisMonthCounterTotal + (item.Counter != null ? item.Counter : 0);
                }
                // Sums every row whatever its month, so rows outside the two months shown still
                // count toward the annual total.
                dahsboardLinealTotalModel.AnualTotals = dahsboardLinealTotalModel.AnualTotals + (item.AmountPerDay != null ? item.AmountPerDay : 0);
            }
            // Skipped when last month's total is zero, which leaves the percentage at 0. Example:
            // last month 200 and this month 250 give (250 - 200) / 200 * 100 = 25.00, rounded to
            // two places with midpoints away from zero; the ?? 0 yields 0 when the nullable result
            // is null.
            if (dahsboardLinealTotalModel.LastMonthTotal != 0)
            {dahsboardLinealTotalModel.percLastvsThisMonth = System.Math.Round(((dahsboardLinealTotalModel.ThisMonthTotal - dahsboardLinealTotalModel.LastMonthTotal) / dahsboardLinealTotalModel.LastMonthTotal) * porCientoEquis ?? 0, 2, MidpointRounding.AwayFromZero);}
            return dahsboardLinealTotalModel;

        }

        /// <summary>
        /// Fills a twelve-slot year chart with each matched row's counter and amount; a later row
        /// for the same month overwrites an earlier one, and nothing is summed.
        /// </summary>
        public dahsboardBackupAnualTotal dateFilterBackupAnualTotals(dynamic values, SYRERA.Core.Entities.tblElectronicInvoiceBackupTotals entity)
        {
            dahsboardBackupAnualTotal dahsboardBackupAnualTotal = new dahsboardBackupAnualTotal();
            entity.OrderDate = entity.OrderDate != null ? entity.OrderDate : System.DateTime.Now;
            dahsboardBackupAnualTotal.monthCounter = new List<int?>();
            dahsboardBackupAnualTotal.monthAmount = new List<decimal?>();
            dahsboardBackupAnualTotal.monthNames = new List<string>();
            var yearNumber = entity.OrderDate.Value.Year.ToString();
            dynamic dynObj = JsonConvert.SerializeObject((dynamic)values);
            List<backupAnualTotalsModel> roles = JsonConvert.DeserializeObject<List<backupAnualTotalsModel>>(dynObj);
            for (int i = 0; i < 12; i++)
            {
                dahsboardBackupAnualTotal.monthCounter.Add(0);
                dahsboardBackupAnualTotal.monthAmount.Add(0);
                // Names come from the current culture, so the Contains check below passes only for
                // rows whose month name is written in that culture.
                dahsboardBackupAnualTotal.monthNames.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(i+1));

            }
            foreach (var item in roles)
            {
                // The name only decides whether the row is used; its slot is chosen by
                // MonthNumber, which must be 1 to 12 or the indexer throws.
                if (dahsboardBackupAnualTotal.monthNames.Contains(item.MonthName))
                {
                    dahsboardBackupAnualTotal.monthCounter[(int)item.MonthNumber - 1] = item.Counter;
                    dahsboardBackupAnualTotal.monthAmount[(int)item.MonthNumber - 1] = item.Amount;
                }
            }
            return dahsboardBackupAnualTotal;

        }

        /// <summary>
        /// Fills the same slots as dateFilterBackupAnualTotals and also returns annual sums of
        /// amount and counter.
        /// </summary>
        public dahsboardBackupAnualTotal dateFilterBackupListAnualTotals(dynamic values, SYRERA.Core.Entities.tblElectronicInvoiceBackupTotals entity)
        {
            dahsboardBackupAnualTotal dahsboardBackupAnualTotal = new dahsboardBackupAnualTotal();
            entity.OrderDate = entity.OrderDate != null ? entity.OrderDate : System.DateTime.Now;
            dahsboardBackupAnualTotal.monthCounter = new List<int?>();
            dahsboardBackupAnualTotal.AnualTotals = 0;
            dahsboardBackupAnualTotal.AnualCounterTotals = 0;
            dahsboardBackupAnualTotal.monthAmount = new List<decimal?>();
            dahsboardBackupAnualTotal.monthNames = new List<string>();
            var yearNumber = entity.OrderDate.Value.Year.ToString();
            dynamic dynObj = JsonConvert.SerializeObject((dynamic)values);
            List<backupAnualTotalsModel> roles = JsonConvert.DeserializeObject<List<backupAnualTotalsModel>>(dynObj);
            for (int i = 0; i < 12; i++)
            {
                dahsboardBackupAnualTotal.monthCounter.Add(0);
                dahsboardBackupAnualTotal.monthAmount.Add(0);
                dahsboardBackupAnualTotal.monthNames.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(i + 1));

            }
            foreach (var item in roles)
            {
                if (dahsboardBackupAnualTotal.monthNames.Contains(item.MonthName))
                {
                    dahsboardBackupAnualTotal.monthCounter[(int)item.MonthNumber - 1] = item.Counter;
                    dahsboardBackupAnualTotal.monthAmount[(int)item.MonthNumber - 1] = item.Amount;
                }

                // Added for every row, even one whose name failed the check above, so the annual
                // totals can exceed the sum of the twelve slots.
                dahsboardBackupAnualTotal.AnualTotals = dahsboardBackupAnualTotal.AnualTotals + (item.Amount != null ? item.Amount : 0);
                dahsboardBackupAnualTotal.AnualCounterTotals = dahsboardBackupAnualTotal.AnualCounterTotals + (item.Counter != null ? item.Counter : 0);
            }
            return dahsboardBackupAnualTotal;

        }

    }
}
