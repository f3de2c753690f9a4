/*
 * Prints a host's chart through its PrintDocument into a preview controller and compares the pages
 * as base64 PNG strings, so equal strings mean identical pages. The tests check how many pages
 * come out and that the table follows the chart. They also check that page ranges pick the same
 * pages as a full run, that long titles are cut, and that printing leaves the chart's dates and
 * scrolling as they were.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GanttPlugin.Tests
{
    // Needs a default printer (cupsd with "PDF", as .ci/run sets up): Mono prints only through one, even a preview.
    public class PrintTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        static Host TwoPagesOfTasks()
        {
            Host host = new Host();
            // i % 10 staggers the starts over ten days, each task two days long. That gives 50
            // rows, which the first test expects to fill two chart pages.
            for (int i = 0; i < 50; i++) host.AddTask("t" + i, Day.AddDays(i % 10), Day.AddDays(i % 10 + 2));
            return host;
        }

        /// <summary>The preview's pages, each as PNG bytes.</summary>
        static string[] Print(Host AHost, bool AAll, bool ATable, bool ANumbers, string ATitle = "Project", int AFrom = -1, int ATo = -1)
        {
            AHost.Gantt.SetPrintParams(AAll, ATable, 100, 0, 0, "", false, ANumbers, true, ATitle, "Description", "Organization");
            PrintDocument doc = AHost.Get<PrintDocument>("printGanttDocument");
            // A negative AFrom means all pages; otherwise the range is used, and Math.Max keeps
            // the unused defaults at zero.
            doc.PrinterSettings.PrintRange = AFrom < 0 ? PrintRange.AllPages : PrintRange.SomePages;
            doc.PrinterSettings.FromPage = Math.Max(0, AFrom);
            doc.PrinterSettings.ToPage = Math.Max(0, ATo);
            // A new controller on each call, so GetPreviewPageInfo returns only this run's pages.
            PreviewPrintController controller = new PreviewPrintController();
            doc.PrintController = controller;
            doc.Print();
            // Strings compare by value, so whole page arrays can be checked with Assert.Equal.
            return controller.GetPreviewPageInfo().Select(p =>
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    p.Image.Save(stream, ImageFormat.Png);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }).ToArray();
        }

        [Fact]
        public void J17_PrintsTheChartThenTheTableAndPutsTheChartBack()
        {
            using (Host host = TwoPagesOfTasks())
            {
                // This state is compared again after printing to show that printing puts it back.
                host.Gantt.SetTimeInterval(1);
                host.Chart.ScrollOffsetY = -48;
                DateTime start = host.Chart.StartDate, end = host.Chart.EndDate;

                // Pages without numbers, so that a page that printed nothing would equal another.
                string[] chart = Print(host, true, false, false), both = Print(host, true, true, false);
                // The chart alone gives two pages; with the table it gives four distinct pages,
                // and the first two equal the chart-only run.
                Assert.Equal(4, both.Length);
                Assert.Equal(4, both.Distinct().Count());
                Assert.Equal(chart, both.Take(2));

                Assert.Equal(start, host.Chart.StartDate);
                Assert.Equal(end, host.Chart.EndDate);
                Assert.Equal(-48, host.Chart.ScrollOffsetY);
                Assert.Equal(-48, host.Table.ScrollOffsetY);
                Assert.False(host.Get<PictureBox>("pbGanttPicture").Visible);
            }
        }

        [Fact]
        public void PrintRules_OnePageWithoutPrintAll_TitlesCutToTheWidth_PageRange()
        {
            using (Host host = TwoPagesOfTasks())
            {
                // Without print-all only one page comes out.
                Assert.Single(Print(host, false, false, true));

                Print(host, false, false, true, new string('W', 300));
                object print = host.Get<object>("m_PrintParams");
                string title = (string)print.GetType().GetField("ProjectNameText").GetValue(print);
                Assert.EndsWith("...", title);
                Assert.InRange(title.Length, 10, 150);
                Assert.Equal("Description", print.GetType().GetField("ProjectDescriptionText").GetValue(print));

                string[] all = Print(host, true, true, true);
                // With numbers on, a range of 1 to 2 must reproduce the second and third pages of
                // the full run, and 3 to 9 must run from the fourth page to the end.
                Assert.Equal(all.Skip(1).Take(2), Print(host, true, true, true, "Project", 1, 2));
                Assert.Equal(all.Skip(3), Print(host, true, true, true, "Project", 3, 9));
            }
        }
    }
}
