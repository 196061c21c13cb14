/*
 * Builds an Excel workbook of breath-alcohol check results and returns it as bytes. A scoped
 * database context feeds four worksheets: a day and month summary per employee, a list of every
 * event for today, the same list for the month, and a monthly per-status count for accounting.
 * Each fill method runs its own query over history events, skipping users with Removed status and
 * two fixed names. The summary method changes the shared header list when building the month
 * block, so the day block has to be written first.
 */
using System.Text.Json;
using ClosedXML.Excel;
using local_api.Configuration;
using local_api.Data.Database;
using local_api.Models.Database;
using local_api.Service.Abstract;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace local_api.Service;

public class ReportService : IReportService
{
    private readonly ILogger<ReportService> _logger;
    private readonly AppSettingsOptions _appSettingsOptions;

    /// <summary>
    /// Maps English month names, as formatted with the invariant culture, to Russian names for the
    /// summary block titles.
    /// </summary>
    private readonly Dictionary<string, string> monthTranslation = new Dictionary<string, string>
    {
        { "January", "Январь" },
        { "February", "Февраль" },
        { "March", "Март" },
        { "April", "Апрель" },
        { "May", "Май" },
        { "June", "Июнь" },
        { "July", "Июль" },
        { "August", "Август" },
        { "September", "Сентябрь" },
        { "October", "Октябрь" },
        { "November", "Ноябрь" },
        { "December", "Декабрь" }
    };

    public ReportService(IOptions<AppSettingsOptions> appSettingsOptions, ILogger<ReportService> logger)
    {
        // The options value is read once here, so ShouldSyncNonCompletedTests is fixed for the
        // life of this instance.
        _appSettingsOptions = appSettingsOptions.Value;
        _logger = logger;
    }

    public async Task<byte[]> GenerateXlsxReport()
    {
        return await GenerateXlsxReportBytes();
    }

    private async Task<byte[]> GenerateXlsxReportBytes()
    {
        // The scope and the context resolved from it are disposed when this method returns. If no
        // context can be resolved, the caller gets an empty byte array instead of a workbook.
        using var scope = ServiceActivator.GetScope();

        var dbContext = scope.ServiceProvider.GetService<ApplicationDbContext>();
        if (dbContext == null)
        {
            return Array.Empty<byte>();
        }

        using var workbook = new XLWorkbook();

        // Worksheets appear as tabs in the order they are added.
        var mainSheet = workbook.AddWorksheet("Короткая выжимка");
        var daySheet = workbook.AddWorksheet("Подробный отчет за сегодня");
        var monthSheet = workbook.AddWorksheet("Подробный отчет за месяц");
        var accountingSheet = workbook.AddWorksheet("Для бухгалтерии");

        // The month call changes this list in place: it rewrites the fourth header and appends an
        // eighth column. That is why the day block is filled first.
        var headers = new List<string>
        {
            "№",
            "ФИО",
            "Должность",
            "Всего за сегодня",
            "С алкоголем",
            "Без алкоголя",
            "Нет проверки"
        };

        var row = await FillCellsForPeriod(mainSheet, dbContext, "day", headers);
        // The month block starts at the row returned by the day block, which already leaves one
        // blank row between the two.
        row = await FillCellsForPeriod(mainSheet, dbContext, "month", headers, row);

        mainSheet.Columns().AdjustToContents();

        var additionalHeaders = new List<string>
        {
            "№",
            "ФИО",
            "Должность",
            "Содержание алкоголя",
            "Дата",
            "Время"
        };

        await FillCellsWithEvents(daySheet, dbContext, "day", additionalHeaders);
        await FillCellsWithEvents(monthSheet, dbContext, "month", additionalHeaders);
        await FillCellsForBuhs(accountingSheet, dbContext);


        daySheet.Columns().AdjustToContents();
        daySheet.Columns().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
        monthSheet.Columns().AdjustToContents();
        monthSheet.Columns().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
        accountingSheet.Columns().AdjustToContents();
        accountingSheet.Columns().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;


        // The workbook is saved to memory and copied out, so nothing is written to disk.
        using var xlsxMemoryStream = new MemoryStream();
        workbook.SaveAs(xlsxMemoryStream);

        return xlsxMemoryStream.ToArray();
    }

    /// <summary>
    /// Writes a title row, a header row and one row per employee, then returns the next free row
    /// after a blank gap. For "day" the range is today; for "month" it runs from the first of the
    /// month through today.
    /// </summary>
    private async Task<int> FillCellsForPeriod(IXLWorksheet worksheet, ApplicationDbContext dbContext, string period,
        List<string> headers, int row = 1)
    {
        var start = DateTime.Today;
        var end = start.AddDays(1);

        var date = start.ToString("dd-MM-yyyy");
        if (period == "month")
        {
            // The month title uses the invariant English name translated through the dictionary; a
            // name missing from the dictionary stays in English.
            date = DateTime.Now.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture);
            if (monthTranslation.ContainsKey(date))
            {
                date = monthTranslation[date];
            }

            headers[3] = headers[3].Replace("сегодня", "месяц");
            headers.Add("Кол-во дней с начала месяца");
            start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        }

        // For "day" this is 1. For "month" end is tomorrow's midnight, so on the 15th it is 15.
        var daysCount = (end - start).Days;

        worksheet.Cell(row, 1).Value = date;
        row++;
        for (var i = 0; i < headers.Count; i++)
        {
            worksheet.Cell(row, i + 1).Value = headers[i];
        }

        row++;

        // The end bound is compared with <=, so an event stamped exactly at the next midnight is
        // included.
        var historyEvents = await dbContext.HistoryEvents
            .Include(x => x.User)
            .Where(s =>
                s.DateTime >= start.ToUniversalTime() && s.DateTime <= end.ToUniversalTime() &&
                s.User.Status != UserStatus.Removed)
            .Select(x => new
            {
                RecordId = x.Id,
                x.User.Name,
                x.User.Role,
                x.Alcohol,
                x.Status,
                x.DateTime,
            })
            .OrderBy(x => x.RecordId)
            .ToArrayAsync();


        // Names are kept in order of first appearance by record id, and duplicates are skipped.
        var userNames = new List<string>();
        foreach (var historyEvent in historyEvents)
        {
            if (!userNames.Contains(historyEvent.Name))
            {
                userNames.Add(historyEvent.Name);
            }
        }

        userNames.Remove("Градиент Тест Тест");
        userNames.Remove("Градиент Тест2 Тест2");

        var counter = 1;

        foreach (var name in userNames)
        {
            // Events are matched by name, so each distinct name gets exactly one row.
            var events = historyEvents.Where(x => x.Name == name).ToList();
            var statusCount = events.GroupBy(a => a.Status)
                .Select(g => new { g.Key, Count = g.Count() })
                .ToDictionary(g => g.Key, g => g.Count);

            var declined = statusCount.ContainsKey(EventStatus.declined) ? statusCount[EventStatus.declined] : 0;
            var accepted = statusCount.ContainsKey(EventStatus.accepted) ? statusCount[EventStatus.accepted] : 0;
            var missing = statusCount.ContainsKey(EventStatus.error) ? statusCount[EventStatus.error] : 0;
            if (!_appSettingsOptions.ShouldSyncNonCompletedTests)
            {
                // With syncing off, missing is inferred from two expected checks per day. On the
                // 15th, 20 accepted and 3 declined give 30 - 23 = 7. Max keeps the value at 0 when
                // there are more than two checks a day.
                missing = Math.Max(0, 2 * daysCount - (declined + accepted));
            }

            worksheet.Cell(row, 1).Value = counter++;
            worksheet.Cell(row, 2).Value = name;
            worksheet.Cell(row, 3).Value = events.Select(x => x.Role).FirstOrDefault();
            // The total is the sum of the three counts, so with inferred missing it is at least
            // twice the number of days.
            worksheet.Cell(row, 4).Value = declined + missing + accepted;
            worksheet.Cell(row, 5).Value = declined;
            worksheet.Cell(row, 6).Value = accepted;
            worksheet.Cell(row, 7).Value = missing;

            if (period == "month")
            {
                worksheet.Cell(row, 8).Value = daysCount;
            }

            row++;
        }

        row++;

        return row;
    }

    /// <summary>
    /// Writes one row per event with a running number. This method does not add a blank row or
    /// return a row, so it always fills the sheet from row 1.
    /// </summary>
    private static async Task FillCellsWithEvents(IXLWorksheet worksheet, ApplicationDbContext dbContext, string period,
        List<string> headers)
    {
        var start = DateTime.Today;
        var end = start.AddDays(1);

        if (period == "month")
        {
            start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            headers[3] = headers[3].Replace("сегодня", headers[0]);
        }

        var historyEvents = await dbContext.HistoryEvents
            .Include(x => x.User)
            .Where(s =>
                s.DateTime >= start.ToUniversalTime() && s.DateTime <= end.ToUniversalTime() &&
                s.User.Status != UserStatus.Removed)
            .Select(x => new
            {
                RecordId = x.Id,
                x.User.Name,
                x.User.Role,
                x.Alcohol,
                x.Temperature,
                x.Status,
                x.DateTime
            })
            .OrderBy(x => x.RecordId)
            .ToArrayAsync();

        // The two fixed names are removed in memory after the query, unlike the accounting query,
        // which filters them in SQL.
        var listedEvents = historyEvents.Where(x =>
            x.Name != "Градиент Тест Тест" && x.Name != "Градиент Тест2 Тест2").ToList();

        var row = 1;
        var col = 1;
        foreach (var text in headers)
        {
            worksheet.Cell(row, col++).Value = text;
        }

        row++;

        foreach (var item in listedEvents)
        {
            // The header occupies row 1, so row - 1 numbers the events from 1.
            worksheet.Cell(row, 1).Value = row - 1;
            worksheet.Cell(row, 2).Value = item.Name;
            worksheet.Cell(row, 3).Value = item.Role;
            worksheet.Cell(row, 4).Value = Math.Round(item.Alcohol, 2);
            worksheet.Cell(row, 5).Value = item.DateTime.ToLocalTime().Date.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            worksheet.Cell(row, 6).Value = item.DateTime.ToLocalTime().ToString("HH:mm");

            // Rounding happens before the comparison, so a reading of 0.004 shows as 0 and is not
            // highlighted. Columns 1 to 6 are filled red.
            if (Math.Round(item.Alcohol, 2) > 0)
            {
                for (int i = 1; i < 7; i++)
                {
                    worksheet.Cell(row, i).Style.Fill.SetBackgroundColor(XLColor.Red);
                }
            }

            row++;
        }
    }

    /// <summary>
    /// Covers the whole calendar month from the 1st up to the first of the next month. Columns 4 to
    /// 6 hold capped counts of accepted, declined and error statuses, or an inferred remainder when
    /// no error group exists.
    /// </summary>
    private async Task FillCellsForBuhs(IXLWorksheet worksheet, ApplicationDbContext dbContext)
    {
        var start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        var end = start.AddMonths(1);
        // Each employee's checks are counted per local calendar day, the first 2 of each day, and
        // then per status. The monthly total therefore cannot exceed two per day; three clean
        // checks on one day count as 2.
        var historyEvents = (await dbContext.HistoryEvents
                .Include(x => x.User)
                .Where(x => x.DateTime >= start.ToUniversalTime() && x.DateTime <= end.ToUniversalTime() &&
                            x.User.Status != UserStatus.Removed &&
                            x.User.Name != "Градиент Тест Тест" && x.User.Name != "Градиент Тест2 Тест2" &&
                            (x.Status == EventStatus.accepted || x.Status == EventStatus.declined || x.Status ==
                                EventStatus.error))
                .OrderBy(x => x.DateTime)
                .Select(x => new { x.User.Name, x.User.Role, x.DateTime, x.Status })
                .ToListAsync())
            .GroupBy(x => new { x.Name, x.Role, x.DateTime.ToLocalTime().Date })
            .SelectMany(x => x.Take(2))
            .GroupBy(x => new { x.Name, x.Role, x.Status })
            .Select(x => new { x.Key.Name, x.Key.Role, x.Key.Status, TotalCapped = x.Count() })
            .OrderBy(x => x.Name).ThenBy(x => x.Role).ThenBy(x => x.Status)
            .ThenBy(x => x.Status switch
            {
                EventStatus.accepted => 0,
                EventStatus.declined => 1,
                _ => 2
            })
            .ToList();

        var headers = new List<string>
        {
            "№",
            "ФИО",
            "Должность",
            "Без алкоголя",
            "С алкоголем",
            "Без результата",
        };

        worksheet.Cell(1, 1).Value = DateTime.Now.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture);
        // The expected test count is two per day of the month; a 31-day month gives 62. The month
        // title in the cell before it stays in invariant English.
        worksheet.Cell(1, 2).Value = $"Количество тестирований {(end - start).Days * 2}";

        int row = 2;
        var column = 1;

        foreach (var text in headers)
        {
            worksheet.Cell(row, column++).Value = text;
        }

        // Rows arrive sorted by name, so each employee's status groups are consecutive. both holds
        // that employee's accepted and declined counts for computing the remainder.
        var name = "";
        var both = new[] { 0, 0 };
        foreach (var item in historyEvents)
        {
            if (item.Name != name)
            {
                // At a name change, row still points at the previous employee. If no error group
                // filled column 6, the remainder is written there; in a 30-day month, 40 accepted
                // and 5 declined give 15.
                if (worksheet.Cell(row, 6).IsEmpty() && name != "")
                {
                    worksheet.Cell(row, 6).Value = (end - start).Days * 2 - (both[0] + both[1]);
                }

                name = item.Name;
                both = new[] { 0, 0 };

                row++;
                column = 1;
                // Row 1 holds the title and row 2 the headers, so row - 2 gives a running number
                // starting at 1.
                worksheet.Cell(row, column++).Value = row - 2;
                worksheet.Cell(row, column++).Value = item.Name;
                worksheet.Cell(row, column++).Value = item.Role;
                // Columns 4 and 5 start at 0 so that a status with no group still shows a number.
                worksheet.Cell(row, column++).Value = 0;
                worksheet.Cell(row, column).Value = 0;
            }

            switch (item.Status)
            {
                case EventStatus.accepted:
                    worksheet.Cell(row, 4).Value = item.TotalCapped;
                    both[0] = item.TotalCapped;
                    break;
                case EventStatus.declined:
                    worksheet.Cell(row, 5).Value = item.TotalCapped;
                    both[1] = item.TotalCapped;
                    break;
                case EventStatus.error:
                    worksheet.Cell(row, 6).Value = item.TotalCapped;
                    break;
            }
        }

        // This handles the last employee after the loop. With no events, row is still the header
        // row, column 6 already holds a header, and nothing is written.
        if (worksheet.Cell(row, 6).IsEmpty())
        {
            worksheet.Cell(row, 6).Value = (end - start).Days * 2 - (both[0] + both[1]);
        }
    }
}
