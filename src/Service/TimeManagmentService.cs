/*
 * Builds an Excel workbook of how long each user worked per day over a date range, with one sheet
 * for each day that has events. Time is summed from each user's events of that day, taken in time
 * order as start and end pairs, and the workbook is returned as a downloadable file.
 */
using ClosedXML.Excel;
using local_api.Data.Database;
using local_api.Models.Database;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.IO;

namespace local_api.Service
{
    public class TimeManagmentService
    {
        private readonly ILogger<TimeManagmentService> _logger;

        public TimeManagmentService(ILogger<TimeManagmentService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns worked time per user name for one day, or an empty dictionary when no database
        /// context can be resolved, which leaves that day without a sheet.
        /// </summary>
        private static async Task<Dictionary<string, TimeSpan>> CalculateTimeWorkedAsync(DateTime date)
        {
            using var scope = ServiceActivator.GetScope()!;
            var dbContext = scope.ServiceProvider.GetService<ApplicationDbContext>();

            if (dbContext == null)
                return new Dictionary<string, TimeSpan>();

            // Keeps only the date and marks it as UTC without converting it, so the query window
            // runs from that midnight to the next one, both ends included.
            date = DateTime.SpecifyKind(date.Date, DateTimeKind.Utc);

            var events = await dbContext.HistoryEvents
                .Include(h => h.User)
                .Where(h => h.DateTime >= date && h.DateTime <= date.AddDays(1))
                .OrderBy(h => h.DateTime)
                .ToListAsync();

            var grouped = events.GroupBy(h => new { h.UserId, h.User.Name }).ToList();

            var userWorkingHours = new Dictionary<string, TimeSpan>();

            foreach (var group in grouped)
            {
                var eventsList = group.ToList();
                TimeSpan workingTime = TimeSpan.Zero;

                // Events are paired in order, first with second, third with fourth, whatever each
                // event's type; a trailing odd event is ignored. With events at 08:00, 12:00 and
                // 13:00 the total is 4 hours.
                for (int i = 0; i < eventsList.Count - 1; i += 2)
                {
                    var start = eventsList[i].DateTime;
                    var end = eventsList[i + 1].DateTime;

                    if (start < date) start = date;
                    // An event exactly at the next midnight is cut back by one tick so the pair
                    // stays inside the day.
                    if (end >= date.AddDays(1)) end = date.AddDays(1).AddTicks(-1);

                    if (start < end)
                        workingTime += (end - start);
                }

                // Keyed by name alone: if two user ids share a name, the group processed later
                // replaces the earlier total.
                userWorkingHours[group.Key.Name] = workingTime;
            }

            return userWorkingHours;
        }

        public static async Task<IActionResult> CalculateTimeWorkedAsyncPeriod(DateTime start, DateTime end)
        {
            using var workbook = new XLWorkbook();

            start = start.Date;
            end = end.Date;

            // Both ends are included, so a range from a day to that same day gives one sheet.
            for (var day = start; day <= end; day = day.AddDays(1))
            {
                var workedTimeByUser = await CalculateTimeWorkedAsync(day);
                if (workedTimeByUser.Any())
                {
                    var worksheet = workbook.Worksheets.Add(day.ToString("yyyy-MM-dd"));

                    worksheet.Cell(1, 1).Value = "Name";
                    worksheet.Cell(1, 2).Value = "Minutes";

                    int row = 2;
                    foreach (var item in workedTimeByUser)
                    {
                        worksheet.Cell(row, 1).Value = item.Key;
                        // Written as hh:mm:ss text, whose hours part covers only 0 to 23; this
                        // fits because a day's pairs are ordered, do not overlap and are clamped
                        // to that day, keeping the total under 24 hours.
                        worksheet.Cell(row, 2).Value = item.Value.ToString(@"hh\:mm\:ss");
                        row++;
                    }

                    worksheet.Columns().AdjustToContents();
                    worksheet.Columns().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                }
            }

            using var ms = new MemoryStream();
            // If no day had any events, the workbook gets one empty sheet, as ClosedXML refuses to
            // save a workbook without sheets.
            if (!workbook.Worksheets.Any())
                workbook.Worksheets.Add("No events");
            workbook.SaveAs(ms);
            ms.Position = 0;

            // The file name carries the range's start and end dates as day-month-year.
            var fileName = $"TimeWorked_{start:dd-MM-yyyy}_to_{end:dd-MM-yyyy}.xlsx";

            return new FileContentResult(ms.ToArray(),
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = fileName
            };
        }
    }
}
