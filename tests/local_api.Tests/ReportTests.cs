/*
 * Stores users and history events, then checks the XLSX sheets that IReportService builds and the
 * worked-time workbook that TimeManagmentService builds. xUnit creates a new instance for each
 * test, so the first three tests share one workbook through the static _report, and the events are
 * stored only once. Names carry a random suffix, so RowsOf matches only this run's users and not
 * rows left by other tests in the shared database.
 */
using ClosedXML.Excel;
using local_api.Models.Database;
using local_api.Service;
using local_api.Service.Abstract;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace local_api.Tests;

/// <summary>
/// The two workbooks, built by the program's own services from users and events that the tests
/// store, and read back with ClosedXML.
/// </summary>
[Collection("app")]
public class ReportTests(AppFixture app)
{
    /// <summary>
    /// A fixed name with no suffix. AssertLeftOut requires that no sheet shows it, although LeftOut
    /// has an accepted check today.
    /// </summary>
    private const string LeftOutName = "Градиент Тест Тест";
    /// <summary>
    /// Six hex characters of a Guid in "N" format, so every name built with it is new to this run.
    /// </summary>
    private static readonly string Suffix = Guid.NewGuid().ToString("N")[..6];
    private static readonly DateTime Today = DateTime.Today;
    private static readonly User Alpha = NewUser($"Альфа {Suffix}", "БОЦМАН");
    private static readonly User Beta = NewUser($"Бета {Suffix}", "МАТРОС");
    private static readonly User Gamma = NewUser($"Гамма {Suffix}", "МАТРОС");
    /// <summary>
    /// Has an accepted check today, but AssertLeftOut requires that a removed user appear on no
    /// sheet.
    /// </summary>
    private static readonly User Removed = NewUser($"Уволен {Suffix}", "БОЦМАН", UserStatus.Removed);
    private static readonly User LeftOut = NewUser(LeftOutName, "БОЦМАН");

    // Three clean checks on the 1st of the month, where that is an earlier day than today.
    private static readonly int Earlier = Today.Day > 1 ? 3 : 0;
    /// <summary>
    /// Static, so it outlives the per-test instances and keeps the one workbook built for them all.
    /// </summary>
    private static Task<XLWorkbook>? _report;

    /// <summary>
    /// Fills the columns that Users requires. Id is a Guid string because the table generates no
    /// Id.
    /// </summary>
    private static User NewUser(string name, string role, UserStatus status = UserStatus.NotRemoved) => new()
    {
        Id = Guid.NewGuid().ToString(), Name = name, Role = role, Status = status,
        Sex = "М", UrlFoto = string.Empty, IdTerminal = string.Empty
    };

    /// <summary>
    /// Today is local time and the column is timestamp with time zone, so each time is converted to
    /// UTC before it is stored.
    /// </summary>
    private static HistoryEvent Event(User user, DateTime time, EventStatus status, double alcohol = 0) => new()
    {
        User = user, DateTime = time.ToUniversalTime(), Status = status, Alcohol = alcohol, Temperature = "36.6"
    };

    /// <summary>
    /// Every test awaits the same task. Storing the events a second time would double each count
    /// the asserts expect.
    /// </summary>
    private Task<XLWorkbook> Report() => _report ??= BuildReport();

    private async Task<XLWorkbook> BuildReport()
    {
        await app.UseDb(async db =>
        {
            // Today's checks, per user: Alpha has an accepted check and then a positive one of
            // 0.3, Beta an accepted check and an error, and Gamma four checks that alternate
            // accepted and declined.
            db.HistoryEvents.AddRange(
                Event(Alpha, Today.AddHours(1), EventStatus.accepted),
                Event(Alpha, Today.AddHours(9), EventStatus.declined, 0.3),
                Event(Beta, Today.AddHours(10), EventStatus.accepted),
                Event(Beta, Today.AddHours(11), EventStatus.error),
                Event(Gamma, Today.AddHours(8), EventStatus.accepted),
                Event(Gamma, Today.AddHours(9), EventStatus.declined, 0.2),
                Event(Gamma, Today.AddHours(10), EventStatus.accepted),
                Event(Gamma, Today.AddHours(11), EventStatus.declined, 0.2),
                Event(Removed, Today.AddHours(8), EventStatus.accepted),
                Event(LeftOut, Today.AddHours(8), EventStatus.accepted));
            // With Earlier at 3, Alpha gets extra accepted checks at 08:00, 09:00 and 10:00 on the
            // 1st of the month.
            var first = new DateTime(Today.Year, Today.Month, 1);
            for (var i = 0; i < Earlier; i++)
                db.HistoryEvents.Add(Event(Alpha, first.AddHours(8 + i), EventStatus.accepted));
            await db.SaveChangesAsync();
        });

        using var scope = app.Factory.Services.CreateScope();
        var bytes = await scope.ServiceProvider.GetRequiredService<IReportService>().GenerateXlsxReport();
        return new XLWorkbook(new MemoryStream(bytes));
    }

    /// <summary>
    /// Column 2 holds the name. Because of the suffix, only this run's rows match.
    /// </summary>
    private static List<IXLRow> RowsOf(IXLWorksheet sheet, User user) =>
        sheet.RowsUsed().Where(r => r.Cell(2).GetString() == user.Name).ToList();

    /// <summary>
    /// The range includes both ends, so Numbers(row, 4, 7) reads four cells.
    /// </summary>
    private static int[] Numbers(IXLRow row, int from, int to) =>
        Enumerable.Range(from, to - from + 1).Select(c => row.Cell(c).GetValue<int>()).ToArray();

    private static void AssertLeftOut(IXLWorksheet sheet)
    {
        var names = sheet.CellsUsed().Select(c => c.GetString()).ToList();
        Assert.DoesNotContain(Removed.Name, names);
        Assert.DoesNotContain(LeftOutName, names);
    }

    [Fact]
    public async Task The_history_report_counts_each_users_checks_for_the_day_and_the_month()
    {
        var workbook = await Report();
        Assert.Equal(["Короткая выжимка", "Подробный отчет за сегодня", "Подробный отчет за месяц", "Для бухгалтерии"],
            workbook.Worksheets.Select(s => s.Name));

        var summary = workbook.Worksheet(1);
        Assert.Equal(Today.ToString("dd-MM-yyyy"), summary.Cell(1, 1).GetString());
        AssertLeftOut(summary);
        var alpha = RowsOf(summary, Alpha);
        var beta = RowsOf(summary, Beta);
        // Alpha's two rows are the day row and then the month row.
        Assert.Equal(2, alpha.Count);
        Assert.Equal("БОЦМАН", alpha[0].Cell(3).GetString());
        Assert.Equal("МАТРОС", beta[0].Cell(3).GetString());

        // Total, declined, accepted, missing: two checks a day are expected, and with
        // ShouldSyncNonCompletedTests false an error counts as missing.
        Assert.Equal([2, 1, 1, 0], Numbers(alpha[0], 4, 7));
        // Beta's error counts as missing, not as declined.
        Assert.Equal([2, 0, 1, 1], Numbers(beta[0], 4, 7));

        var days = Today.Day;
        var accepted = 1 + Earlier;
        var missing = Math.Max(0, 2 * days - 1 - accepted);
        // Traced on the 10th: days is 10, accepted is 4, and missing is max(0, 20 − 1 − 4) = 15,
        // giving [20, 1, 4, 15, 10]. On the 1st it gives [2, 1, 1, 0, 1].
        Assert.Equal([1 + accepted + missing, 1, accepted, missing, days], Numbers(alpha[1], 4, 8));
        // On the 10th this gives [20, 0, 1, 19, 10]: every expected check that is not Beta's one
        // accepted check counts as missing.
        Assert.Equal([2 * days, 0, 1, 2 * days - 1, days], Numbers(beta[1], 4, 8));
    }

    [Fact]
    public async Task The_detailed_sheets_list_the_tests_and_fill_a_positive_one_red()
    {
        var workbook = await Report();
        var day = workbook.Worksheet(2);
        AssertLeftOut(day);
        var alpha = RowsOf(day, Alpha);
        Assert.Equal(2, alpha.Count);
        Assert.Equal(2, RowsOf(day, Beta).Count);

        // Date and time as the checkpoint's clock reads them (scripts/test.sh runs the tests at
        // UTC+3, where the check at 01:00 is on the day before in UTC).
        var date = Today.ToString("dd-MM-yyyy");
        // Columns 5 and 6 hold the date and the time in local time.
        Assert.Equal([date, "01:00"], new[] { 5, 6 }.Select(c => alpha[0].Cell(c).GetString()));
        var positive = alpha[1];
        Assert.Equal(0.3, positive.Cell(4).GetValue<double>());
        Assert.Equal(["БОЦМАН", date, "09:00"], new[] { 3, 5, 6 }.Select(c => positive.Cell(c).GetString()));
        // Every one of the six columns of the positive row is red, while the clean row above it is
        // not.
        Assert.All(Enumerable.Range(1, 6), c => Assert.Equal(XLColor.Red, positive.Cell(c).Style.Fill.BackgroundColor));
        Assert.NotEqual(XLColor.Red, alpha[0].Cell(2).Style.Fill.BackgroundColor);

        var month = workbook.Worksheet(3);
        AssertLeftOut(month);
        // Alpha's two checks from today plus the Earlier ones from the 1st.
        Assert.Equal(2 + Earlier, RowsOf(month, Alpha).Count);
    }

    [Fact]
    public async Task The_accounting_sheet_counts_at_most_two_checks_a_day_and_the_missing_ones()
    {
        var workbook = await Report();
        var accounting = workbook.Worksheet(4);
        AssertLeftOut(accounting);
        // Unlike the summary, which counts the days so far, this counts two checks for every day
        // of the whole month.
        var expected = 2 * DateTime.DaysInMonth(Today.Year, Today.Month);

        // Clean, positive, without result: of a day's checks the first two count, whatever their
        // results, and where a user has no errors the missing column is what the month expects
        // less the checks made.
        var clean = 1 + Math.Min(Earlier, 2);
        // Alpha has three checks on the 1st, but only two count, so clean is 3 when Earlier is 3.
        // In a 31-day month that gives [3, 1, 58].
        Assert.Equal([clean, 1, expected - clean - 1], Numbers(RowsOf(accounting, Alpha).Single(), 4, 6));
        // Beta has an error, so the third column holds that single check without a result.
        Assert.Equal([1, 0, 1], Numbers(RowsOf(accounting, Beta).Single(), 4, 6));
        // Of Gamma's four checks today only the first two count: the accepted one at 08:00 and the
        // positive one at 09:00.
        Assert.Equal([1, 1, expected - 2], Numbers(RowsOf(accounting, Gamma).Single(), 4, 6));
    }

    [Fact]
    public async Task The_worked_time_report_sums_paired_events_on_a_sheet_a_day()
    {
        var worker = NewUser($"Рабочий {Suffix}", "МАТРОС");
        var other = NewUser($"Другой {Suffix}", "МАТРОС");
        // UTC times in a past month, away from the data of the other tests.
        DateTime At(int day, int hour, int minute = 0) => new(2020, 3, day, hour, minute, 0, DateTimeKind.Utc);
        await app.UseDb(async db =>
        {
            // On day 2 the worker's checks pair into 08:00–12:00 and 13:00–17:30, which makes
            // 8:30, and the one at 18:00 is left unpaired. The other user's pair at 09:00–10:15
            // makes 1:15. On day 4 the worker's single pair makes 0:30.
            db.HistoryEvents.AddRange(
                Event(worker, At(2, 8), EventStatus.accepted),
                Event(worker, At(2, 12), EventStatus.accepted),
                Event(worker, At(2, 13), EventStatus.accepted),
                Event(worker, At(2, 17, 30), EventStatus.accepted),
                Event(worker, At(2, 18), EventStatus.accepted),
                Event(other, At(2, 9), EventStatus.accepted),
                Event(other, At(2, 10, 15), EventStatus.accepted),
                Event(worker, At(4, 10), EventStatus.accepted),
                Event(worker, At(4, 10, 30), EventStatus.accepted));
            await db.SaveChangesAsync();
        });

        var result = (FileContentResult)await TimeManagmentService.CalculateTimeWorkedAsyncPeriod(
            new DateTime(2020, 3, 1), new DateTime(2020, 3, 5));
        using var workbook = new XLWorkbook(new MemoryStream(result.FileContents));

        // Sheets are named for the days that have events, so days 1, 3 and 5 of the period give
        // none.
        Assert.Equal(["2020-03-02", "2020-03-04"], workbook.Worksheets.Select(s => s.Name));
        string Worked(int sheet, User user) => workbook.Worksheet(sheet).RowsUsed()
            .Single(r => r.Cell(1).GetString() == user.Name).Cell(2).GetString();
        Assert.Equal("08:30:00", Worked(1, worker));
        Assert.Equal("01:15:00", Worked(1, other));
        Assert.Equal("00:30:00", Worked(2, worker));

        // A period without events still gives a workbook.
        result = (FileContentResult)await TimeManagmentService.CalculateTimeWorkedAsyncPeriod(
            new DateTime(2019, 3, 1), new DateTime(2019, 3, 5));
        // A period without events still gives one sheet, and that sheet has no cells.
        using var empty = new XLWorkbook(new MemoryStream(result.FileContents));
        Assert.Empty(empty.Worksheets.Single().CellsUsed());
    }
}
