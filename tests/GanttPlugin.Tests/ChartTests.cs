/*
 * Exercises the Gantt plugin's chart end to end. Each test builds a Host, adds tasks through its
 * plugin interface and paints the chart into a bitmap, then checks pixels, task bounds, dates, or
 * the strings the host records in Events.Calls. Mouse and key input goes straight into the chart's
 * protected handlers through Host.Call. J5 instead drives the real pointer and keyboard through
 * TableTests.X, so the Shift state is real input. Every test paints before reading Tasks[i].Bounds
 * and paints again after a change before measuring anew, so the bounds it uses match what was
 * drawn.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using KS.Gantt;
using Xunit;

namespace GanttPlugin.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// A fixed start day, so that the range ends expected in J11 can be computed exactly.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        /// <summary>
        /// Sends a press, an optional drag of ADx pixels along the same row, and a release. With
        /// ADx 0 no move is sent, so a plain click is only down and up. AClicks 2 marks the press
        /// as a double click, which J6 uses to tell a single click from a double one. The release
        /// always reports one click.
        /// </summary>
        static void Mouse(Gantt AChart, Point AAt, int ADx = 0, int AClicks = 1, MouseButtons AButton = MouseButtons.Left)
        {
            Host.Call(AChart, "OnMouseDown", new MouseEventArgs(AButton, AClicks, AAt.X, AAt.Y, 0));
            if (ADx != 0) Host.Call(AChart, "OnMouseMove", new MouseEventArgs(AButton, 0, AAt.X + ADx, AAt.Y, 0));
            Host.Call(AChart, "OnMouseUp", new MouseEventArgs(AButton, 1, AAt.X + ADx, AAt.Y, 0));
        }

        /// <summary>
        /// Sends only a key-down, with no key-up or character message.
        /// </summary>
        static void Key(Gantt AChart, Keys AKey)
        {
            Host.Call(AChart, "OnKeyDown", new KeyEventArgs(AKey));
        }

        /// <summary>Pumps messages until the host hears AEvent and for a while after; returns what it heard of it.</summary>
        static string[] WaitFor(Host AHost, string AEvent)
        {
            // Waits at most 3 seconds in all. settle stays MaxValue until the first matching call
            // is seen, then is set 400 ms ahead, so repeated matches in that window are also
            // collected and a test can assert there was exactly one.
            DateTime deadline = DateTime.Now.AddSeconds(3), settle = DateTime.MaxValue;
            while (DateTime.Now < deadline && DateTime.Now < settle)
            {
                Application.DoEvents();
                Thread.Sleep(10);
                if (settle == DateTime.MaxValue && AHost.Events.Calls.Any(c => c.StartsWith(AEvent))) settle = DateTime.Now.AddMilliseconds(400);
            }
            // Matches by prefix, so the full recorded strings come back with their arguments. With
            // no match the loop runs the whole 3 seconds and returns an empty array.
            return AHost.Events.Calls.Where(c => c.StartsWith(AEvent)).ToArray();
        }

        /// <summary>
        /// True if any pixel in the 40 by 14 block whose top left is (AX, AY) is darker than half
        /// brightness. The block must lie inside the bitmap, since GetPixel throws outside it.
        /// </summary>
        static bool Inked(Bitmap ABitmap, int AX, int AY)
        {
            for (int x = AX; x < AX + 40; x++)
                for (int y = AY; y < AY + 14; y++)
                    if (ABitmap.GetPixel(x, y).GetBrightness() < 0.5) return true;
            return false;
        }

        [Fact]
        public void J6_ThePluginDrawsTheArrowAndADoubleClickOnItEditsTheRelation()
        {
            using (Host host = new Host())
            {
                host.AddTask("a", Day, Day.AddDays(2));
                host.AddTask("b", Day.AddDays(4), Day.AddDays(6));
                // The arrow finds its tasks by "ind", which need not match "id".
                host.Gantt.SetItemPropertyText("a", "id", "A1");
                host.Gantt.CreateRelation("a", "b", 3);
                host.Gantt.SetGanttMaxMinDateRange();
                Bitmap bitmap = Host.Paint(host.Chart);
                Rectangle a = host.Chart.Tasks[0].Bounds, b = host.Chart.Tasks[1].Bounds;

                // Down from a's start into b's row, then right into b, with a blue pen 2 px wide.
                Point down = new Point(a.X + 10, a.Bottom + 4);
                // Two horizontally adjacent pixels on the segment below a, and two vertically
                // adjacent ones 20 px left of b, are what a 2 px pen predicts. Exact ARGB equality
                // needs them painted in pure blue.
                foreach (Point p in new[] { down, new Point(a.X + 9, down.Y), new Point(b.X - 20, b.Y + 8), new Point(b.X - 20, b.Y + 7) })
                    Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(p.X, p.Y).ToArgb());

                Mouse(host.Chart, down);
                Host.Paint(host.Chart);
                // A single click on the arrow must ask for nothing, even after the full wait.
                Assert.Empty(WaitFor(host, "DoEditRelation"));
                Mouse(host.Chart, down, 0, 2);
                Host.Paint(host.Chart);
                // The double click reports both task keys, predecessor first, with False, where
                // J5's request for a new link carries True.
                Assert.Equal(new[] { "DoEditRelation a b False" }, WaitFor(host, "DoEditRelation"));
            }
        }

        [Fact]
        public void J5_AShiftDragFromBarToBarAsksTheHostForTheRelationInDrawingOrder()
        {
            using (Host host = new Host())
            {
                host.AddTask("a", Day, Day.AddDays(2));
                host.AddTask("b", Day.AddDays(4), Day.AddDays(6));
                host.Gantt.SetGanttMaxMinDateRange();
                Host.Paint(host.Chart);
                Rectangle a = host.Chart.Tasks[0].Bounds, b = host.Chart.Tasks[1].Bounds;
                // Converted to screen coordinates because the command moves the real pointer.
                Point from = host.Chart.PointToScreen(new Point(a.X + 10, a.Y + 8)), to = host.Chart.PointToScreen(new Point(b.X + 10, b.Y + 8));
                // The form must have focus so that the generated input reaches the chart.
                TableTests.X("windowfocus --sync " + host.Form.Handle);
                TableTests.X($"mousemove {from.X} {from.Y} keydown shift mousedown 1 mousemove {to.X} {to.Y} mouseup 1 keyup shift");

                string[] asked = WaitFor(host, "DoEditRelation");
                Assert.Equal(new[] { "DoEditRelation a b True" }, asked);
                // Asking creates nothing: neither task has a relation until the test makes one
                // from the reported keys.
                Assert.Equal(0, host.Gantt.GetRelationTaskCount("b") + host.Gantt.GetRelationTaskCount("a"));
                string[] keys = asked[0].Split(' ');
                // Creates the relation in the reported order, so b ends up with a as its
                // predecessor.
                host.Gantt.CreateRelation(keys[1], keys[2], 3);
                string predecessor; int type; bool soft;
                Assert.Equal(1, host.Gantt.GetRelationTaskCount("b"));
                Assert.True(host.Gantt.GetRelationTaskParamsByIndex("b", 0, out predecessor, out type, out soft));
                Assert.Equal("a", predecessor);
            }
        }

        [Fact]
        public void J7_BarsShowTheDonePartMilestonesTheSelectionAndTheOfficer()
        {
            using (Host host = new Host())
            {
                host.AddTask("a", Day, Day.AddDays(4));
                host.AddTask("m", Day.AddDays(2), Day.AddDays(2));
                host.Gantt.SetItemStyle("a", 0xB48246, 0, 1);
                host.Gantt.SetTaskPercentDone("a", 50);
                host.Gantt.SetActionAsMilestone("m", true);
                host.Gantt.SetItemPropertyText("m", "OfficerName", "[без назначения]");
                host.Gantt.SetGanttMaxMinDateRange();
                Bitmap bitmap = Host.Paint(host.Chart);
                Rectangle a = host.Chart.Tasks[0].Bounds, m = host.Chart.Tasks[1].Bounds;

                // Samples a quarter in from each end. At 50 percent done the left sample lies in
                // the done part and the right one in the rest, which must be lighter.
                Color done = bitmap.GetPixel(a.X + a.Width / 4, a.Y + 8), rest = bitmap.GetPixel(a.Right - a.Width / 4, a.Y + 8);
                Assert.Equal(Color.SteelBlue.ToArgb(), done.ToArgb());
                Assert.True(rest.GetBrightness() > done.GetBrightness());
                // Sampled 3 px above the milestone. The milestone must draw a shape at its middle
                // while its top-left corner stays background, unlike a full bar.
                Color background = bitmap.GetPixel(m.X + 1, m.Y - 3);
                Assert.NotEqual(background, bitmap.GetPixel(m.X + m.Width / 2 - 2, m.Y + m.Height / 2));
                Assert.Equal(background, bitmap.GetPixel(m.X + 1, m.Y + 1));
                // Text is expected to the right of bar a, but none to the right of m, whose
                // OfficerName was set to the bracketed text.
                Assert.True(Inked(bitmap, a.Right + 2, a.Y));
                Assert.False(Inked(bitmap, m.Right + 2, m.Y));

                // Sampled just left of a before it is selected; selecting must change that pixel
                // on the next paint.
                Color left = bitmap.GetPixel(a.X - 3, a.Y + 8);
                host.Gantt.AddToSelected("a");
                Assert.NotEqual(left, Host.Paint(host.Chart).GetPixel(a.X - 3, a.Y + 8));
            }
        }

        [Fact]
        public void J11_ViewsSpansZoomAndSplitter()
        {
            using (Host host = new Host())
            {
                host.AddTask("a", Day, Day.AddDays(2));
                host.Gantt.AddResource("Ann", Day.ToOADate(), Day.AddDays(9).ToOADate(), "r");
                host.Gantt.AssignTask("r", "a", 1);
                // 9500 is expected to read back as 3. Modes 3 and above show MoneyChart, and in
                // mode 2 the resource row r comes before its assigned task a.
                foreach (int mode in new[] { 2, 3, 9500, 1 })
                {
                    host.Gantt.SetViewMode(mode);
                    Assert.Equal(mode == 9500 ? 3 : mode, host.Gantt.GetViewMode());
                    Assert.Equal(mode >= 3, host.MoneyChart.Visible);
                    if (mode == 2) Assert.Equal(new[] { "r", "a" }, new[] { 0, 1 }.Select(host.Gantt.GetItemKeyByRow));
                }
                // Back in mode 1, the resource row no longer takes row 0.
                Assert.Equal("a", host.Gantt.GetItemKeyByRow(0));

                int[] codes = { 0, 1, 2, 3, 4 };
                // Codes 0 to 4 are expected to span a day, a week, a month, three months and a
                // year from Day.
                DateTime[] ends = { Day.AddDays(1), Day.AddDays(7), Day.AddMonths(1), Day.AddMonths(3), Day.AddYears(1) };
                for (int i = 0; i < codes.Length; i++)
                {
                    Host.Paint(host.Chart);
                    host.Events.Calls.Clear();
                    host.Gantt.SetTimeInterval(codes[i]);
                    double start, end;
                    host.Gantt.GetGanttDateRange(out start, out end);
                    Assert.Equal(Day, DateTime.FromOADate(start));
                    Assert.Equal(ends[i], DateTime.FromOADate(end));
                    Host.Paint(host.Chart);
                    Host.Paint(host.Chart);
                    // The list is cleared before the change and the chart painted twice after it.
                    // Exactly one event therefore means the change is reported once and not again
                    // on each repaint.
                    Assert.Equal(new[] { "OnDateTimeIntervalChanged " + codes[i] }, host.Events.Calls);
                }

                // One year shows; four years crowd the months.
                Assert.False(host.Gantt.IsMaxZoom());
                // From the one-year interval, two zoom-out steps reach maximum zoom.
                Key(host.Chart, Keys.Subtract);
                Key(host.Chart, Keys.Subtract);
                Assert.True(host.Gantt.IsMaxZoom());
                host.Gantt.EnableZoom(false);
                // While zoom is disabled Add changes nothing; once it is enabled again, Add leaves
                // maximum zoom.
                Key(host.Chart, Keys.Add);
                Assert.True(host.Gantt.IsMaxZoom());
                host.Gantt.EnableZoom(true);
                Key(host.Chart, Keys.Add);
                Assert.False(host.Gantt.IsMaxZoom());

                int top = host.Chart.Tasks[0].Bounds.Y;
                host.Gantt.ShowWeeks(true);
                Host.Paint(host.Chart);
                // Showing weeks pushes the first bar down after the next paint.
                Assert.True(host.Chart.Tasks[0].Bounds.Y > top);

                Panel splitter = host.Get<Panel>("panelSplitter"), panel = host.Get<Panel>("panelGantt");
                host.Gantt.SetSplitterPosition(10);
                // The position is clamped: 10 rises to 100, and 5000 falls to the panel width less
                // 100 and the splitter width. The chart always starts at the splitter's right
                // edge.
                Assert.Equal(100, host.Gantt.GetSplitterPosition());
                host.Gantt.SetSplitterPosition(5000);
                Assert.Equal(panel.Width - 100 - splitter.Width, host.Gantt.GetSplitterPosition());
                Assert.Equal(splitter.Right, host.Chart.Left);

                // February of a common year is a month too.
                host.AddTask("f", new DateTime(2027, 2, 1), new DateTime(2027, 2, 3));
                host.Gantt.SelectItemDG("f");
                host.Events.Calls.Clear();
                host.Gantt.SetTimeInterval(2);
                Host.Paint(host.Chart);
                // Only one event is expected, with code 2, after the month interval is chosen with
                // f selected.
                Assert.Equal(new[] { "OnDateTimeIntervalChanged 2" }, host.Events.Calls);
            }
        }

        [Fact]
        public void J13_SetItemFocusScrollsTheChartToTheItem()
        {
            using (Host host = new Host())
            {
                // Forty tasks make the rows taller than the chart, so it has to scroll.
                for (int i = 0; i < 40; i++) host.AddTask("t" + i, Day, Day.AddDays(1));
                Gantt chart = host.Chart;
                host.Gantt.SetItemFocus("t39");
                Host.Paint(chart);
                // Focusing the last task scrolls to the bottom. The offset becomes the chart
                // height minus the total content height, a negative number, and t39's bottom lands
                // between the header and the chart's bottom.
                Assert.Equal(chart.Height - chart.TotalHeight(), chart.ScrollOffsetY);
                Assert.InRange(chart.Tasks[39].Bounds.Bottom, chart.HeaderManager.Height, chart.Height);
                host.Gantt.SetItemFocus("t1");
                // The offset changes at once, without a repaint, to exactly one row height.
                Assert.Equal(-chart.RowHeight, chart.ScrollOffsetY);
            }
        }

        [Fact]
        public void J15_DraggingABarMovesItBothChartsAndTellsTheHost()
        {
            using (Host host = new Host())
            {
                host.AddTask("a", Day.AddDays(1), Day.AddDays(3));
                host.AddTask("b", Day, Day.AddDays(6));
                host.Gantt.SetGanttMaxMinDateRange();
                Gantt chart = host.Chart;
                TaskItem a = chart.Tasks[0], money = host.MoneyChart.Tasks[0];
                Host.Paint(chart);
                Point middle = new Point(a.Bounds.X + a.Bounds.Width / 2, a.Bounds.Y + 8);
                // The span 60 px covers at the bar's middle, so the expected dates hold at any
                // zoom.
                TimeSpan shift = chart.x2Date(middle.X + 60) - chart.x2Date(middle.X);
                host.Events.Calls.Clear();
                Mouse(chart, middle, 60);
                // A drag from the middle moves the whole bar: both dates shift by the same span.
                Assert.Equal(new[] { Day.AddDays(1) + shift, Day.AddDays(3) + shift }, new[] { a.StartDate, a.EndDate });
                Assert.Equal(new[] { a.StartDate, a.EndDate }, new[] { money.StartDate, money.EndDate });
                // The full event order for a move: selection, permission, both date updates, the
                // edit notice, then the mouse-up with button 1.
                Assert.Equal(new[] { "OnDiagramTaskSelected a", "OnDiagramSelectionChanged", "OnCanMovingItems", "OnItemUpdated a StartDate",
                    "OnItemUpdated a PlanedFinish", "OnSomeItemsMouseEdited", "OnDiagramMouseUp 1" }, host.Events.Calls);

                // The right edge resizes: the start stays.
                Host.Paint(chart);
                host.Events.Calls.Clear();
                // A drag starting one pixel inside the right edge resizes, and asks
                // OnCanResizingItems first.
                Mouse(chart, new Point(a.Bounds.Right - 1, middle.Y), 30);
                Assert.Equal(Day.AddDays(1) + shift, a.StartDate);
                Assert.True(a.EndDate > Day.AddDays(3) + shift);
                Assert.Equal(a.EndDate, money.EndDate);
                Assert.Equal("OnCanResizingItems", host.Events.Calls[0]);

                // Refused by the host: nothing changes and nothing is reported.
                DateTime[] before = { a.StartDate, a.EndDate };
                Host.Paint(chart);
                host.Events.CanMove = false;
                host.Events.Calls.Clear();
                Mouse(chart, new Point(a.Bounds.X + 10, middle.Y), 60);
                Assert.Equal(before, new[] { a.StartDate, a.EndDate });
                // When the host refuses, only the permission question and the mouse-up are
                // reported.
                Assert.Equal(new[] { "OnCanMovingItems", "OnDiagramMouseUp 1" }, host.Events.Calls);

                Rectangle b = chart.Tasks[1].Bounds;
                host.Events.Calls.Clear();
                Mouse(chart, new Point(b.X + 10, b.Y + 8), 0, 1, MouseButtons.Right);
                // A right click reports the popup for b with False and a mouse-up with button 2,
                // and it also selects b.
                Assert.Equal(new[] { "OnPopupMenuGanntItem False b", "OnDiagramMouseUp 2" }, host.Events.Calls);
                Assert.Equal("b", chart.SelectedItems.Single().GetProperty("ind"));

                host.Events.Calls.Clear();
                // A click away from the bars only changes the selection.
                Mouse(chart, new Point(2, chart.Height - 5));
                Assert.Equal(new[] { "OnDiagramSelectionChanged", "OnDiagramMouseUp 1" }, host.Events.Calls);
            }
        }
    }
}
