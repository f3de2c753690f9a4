/*
 * Drives the plug-in's table with real keyboard and mouse input through the X server, then checks
 * the interface state and the host callbacks. X runs the input tool and then pumps messages. Open
 * builds three tasks, gives the window the keyboard, focuses the table and clears the log. Click
 * turns a row and a visible-column index into a screen point. Calls returns the matching log lines
 * and clears the whole log, so each check sees only events since the previous check.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using KS.Gantt;
using Xunit;

namespace GanttPlugin.Tests
{
    public class TableTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        /// <summary>Real keyboard and mouse input through the X server, as a user gives it.</summary>
        internal static void X(string AArgs)
        {
            // Waits for the tool to exit, then does ten rounds of a 10 ms sleep and a Pump, so the
            // input the X server queued reaches the form before the next assertion.
            Process.Start(new ProcessStartInfo("xdotool", AArgs) { UseShellExecute = false }).WaitForExit();
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(10);
                Host.Pump();
            }
        }

        /// <summary>A window with the tasks a, b, c that has the keyboard, the table focused.</summary>
        static Host Open()
        {
            Host host = new Host();
            foreach (string key in new[] { "a", "b", "c" }) host.AddTask(key, Day, Day.AddDays(2));
            // --sync waits until the window actually has the focus.
            X("windowfocus --sync " + host.Form.Handle);
            host.Gantt.SetTableFocus();
            host.Events.Calls.Clear();
            return host;
        }

        /// <summary>Clicks the cell of a row in a column counted among the visible ones.</summary>
        static void Click(Host AHost, int ARow, int AColumn, int AClicks = 1)
        {
            GanttDataGrid table = AHost.Table;
            // Starts three pixels past the task indent and adds the widths of the visible columns
            // before AColumn. For example, AColumn 2 with two 50-pixel columns before it lands at
            // TaskIndent plus 103. The y uses the chart's header and row heights, 5 pixels into
            // the row.
            int x = table.TaskIndent + 3 + Enumerable.Range(0, AColumn).Sum(i => table.ColumnFromColumnIndex(i).Width);
            Point point = table.PointToScreen(new Point(x, AHost.Chart.HeaderManager.Height + ARow * AHost.Chart.RowHeight + 5));
            // Button 1 is clicked AClicks times; 2 makes a double click.
            X("mousemove " + point.X + " " + point.Y + " click --repeat " + AClicks + " 1");
        }

        /// <summary>The events recorded since the last call that match a pattern.</summary>
        static string[] Calls(Host AHost, string APattern)
        {
            string[] calls = AHost.Events.Calls.Where(c => Regex.IsMatch(c, APattern)).ToArray();
            AHost.Events.Calls.Clear();
            return calls;
        }

        static string[] Rows(Host AHost)
        {
            return Enumerable.Range(0, AHost.Chart.MaxRowIndex + 1).Select(AHost.Gantt.GetItemKeyByRow).ToArray();
        }

        [Fact]
        public void J2_ColumnsOfEachTypeShowAndTakeTheItemsValues()
        {
            using (Host host = Open())
            {
                IGanttInterface gantt = host.Gantt;
                string[] keys = { "StartDate", "StartTime", "Priority", "Urgent", "Comment", "Days", "Due", "Icons" };
                // type % 8 keeps 1 to 7 and turns 8 into 0, so Icons gets type 0. AddColumn
                // returns the key, and the edit types asserted below follow the same order.
                for (int type = 1; type <= 8; type++) Assert.Equal(keys[type - 1], gantt.AddColumn(keys[type - 1], keys[type - 1], type % 8));
                // A key already present returns empty and adds no column.
                Assert.Equal("", gantt.AddColumn("id", "again", 5));
                foreach (string key in keys) gantt.SetColumnWidth(key, 50);
                gantt.SetSplitterPosition(800);
                Assert.Equal(new[] { GanttEditTypes.Date, GanttEditTypes.Time, GanttEditTypes.List, GanttEditTypes.CheckBox, GanttEditTypes.Edit,
                    GanttEditTypes.TimeSpan, GanttEditTypes.DateTime, GanttEditTypes.None }, keys.Select(k => host.Table.TaskColumns.ColumnByKey(k).EditType).ToArray());

                gantt.AddColumnValueListItem(0, "Priority", "High", "1");
                gantt.AddColumnValueListItem(0, "Priority", "Low", "2");
                gantt.SetItemPropertyText("a", "Priority", "1");
                Assert.Equal("Low", gantt.GetColumnValueListDataString(0, "Priority", 1));
                Assert.Equal("High", gantt.GetColumnListDataString("Priority", "1"));
                // Visible column 4 is Priority, after id, Text, StartDate and StartTime. F2 shows
                // the list text High for value 1, and typing Low stores its value 2.
                Click(host, 0, 4);
                X("key F2");
                Assert.Equal("High", host.Table.EditControl.Text);
                X("key Escape");
                X("type Low");
                X("key Return");
                Assert.Equal("2", gantt.GetItemPropertyText("a", "Priority"));
                // The date and time editors open on the task's start, which is at midnight.
                Click(host, 0, 2, 2);
                Assert.Equal("2026.03.02", host.Table.EditControl.Text);
                Click(host, 0, 3, 2);
                Assert.Equal("00:00", host.Table.EditControl.Text);
                X("key Escape");
                // A double-click on the check box sets Urgent without leaving an editor open.
                Click(host, 0, 5, 2);
                Assert.True(gantt.GetItemPropertyBoolean("a", "Urgent"));
                Assert.False(gantt.IsTableEditing());
                // Icons, column 9, and id, column 0, open no editor, and the host is not asked
                // about them.
                Click(host, 0, 9, 2);
                Click(host, 0, 0, 2);
                Assert.False(gantt.IsTableEditing());
                // Priority is asked twice, once for F2 and once for the typing; each other edited
                // column is asked once.
                Assert.Equal(new[] { "OnCanEditItem a Priority", "OnCanEditItem a Priority", "OnCanEditItem a StartDate", "OnCanEditItem a StartTime", "OnCanEditItem a Urgent" }, Calls(host, "CanEdit"));
                gantt.ClearColumnValueList(0, "Priority");
                Assert.Equal("", gantt.GetColumnListDataString("Priority", "1"));

                gantt.AddResourceColumn("Text", "Name", 5);
                gantt.AddResource("Ann", Day.ToOADate(), Day.AddDays(9).ToOADate(), "r1");
                gantt.SetViewMode(2);
                Click(host, 0, 0, 2);
                // In the resource view, the double-click asks about the resource key and its
                // column.
                Assert.Equal(new[] { "OnCanEditItem r1 Text" }, Calls(host, "CanEdit"));
            }
        }

        [Fact]
        public void J2_VisibilityWidthsAndTableViews()
        {
            using (Host host = new Host())
            {
                IGanttInterface gantt = host.Gantt;
                GanttDataGrid table = host.Table;
                Panel panel = host.Get<Panel>("panelGantt"), splitter = host.Get<Panel>("panelSplitter");
                gantt.SetSplitterPosition(500);
                // With only id and Text, the columns span the table width less 30.
                Assert.Equal(table.Width - 30, table.TotalWidth());
                for (int i = 2; i < 6; i++) gantt.AddColumn("c" + i, "c" + i, 5);
                gantt.SetShortlColumnList();
                // The short list shows Text and c2 to c4 and hides id and c5; an unknown key reads
                // as hidden.
                Assert.Equal(new[] { false, true, true, true, true, false, false }, new[] { "id", "Text", "c2", "c3", "c4", "c5", "none" }.Select(gantt.GetColumnVisible).ToArray());
                gantt.SetColumnWidth("c2", 40);
                gantt.SetColumnParams(0, "c3", true, true, 10, 70);
                // The last SetColumnParams argument becomes the width; an unknown column has width
                // 0.
                Assert.Equal(new[] { 40, 70, 0 }, new[] { "c2", "c3", "none" }.Select(gantt.GetColumnWidth).ToArray());
                Assert.Equal(gantt.GetColumnWidth("Text") + 215, table.TotalWidth());

                gantt.SetTableView(0);
                // View 0 hides the table and the splitter and gives the chart the whole panel
                // width.
                Assert.False(table.Visible || splitter.Visible);
                Assert.Equal(new Rectangle(0, host.Chart.Top, panel.Width, host.Chart.Height), host.Chart.Bounds);
                gantt.SetTableView(2);
                Assert.True(table.Visible && host.Chart.Visible);
                Assert.Equal(splitter.Left, table.Width);
                Assert.Equal(splitter.Right, host.Chart.Left);
                gantt.SetTableView(1);
                Assert.False(host.Chart.Visible);
                Assert.Equal(panel.Width, table.Width);
                // View 1 hides the chart, widens the table to the panel and shows every column
                // again.
                Assert.True(gantt.GetColumnVisible("id") && gantt.GetColumnVisible("c5"));
                gantt.SetTableView(0);
                Assert.True(host.Chart.Visible);
                gantt.SetTableView(1);
                Assert.True(table.Visible);
            }
        }

        [Fact]
        public void J12_SearchHidesWhatDoesNotMatchAndReportsTheTextOnce()
        {
            using (Host host = Open())
            {
                IGanttInterface gantt = host.Gantt;
                host.AddTask("x1", Day, Day.AddDays(1), "a");
                host.AddTask("y1", Day, Day.AddDays(1), "a");
                host.AddTask("x2", Day, Day.AddDays(1));
                // The search ignores case and returns the first match. Parent a stays visible
                // above its matching child x1, while y1, b and c are hidden.
                Assert.Equal("x1", gantt.FindByText("X"));
                Assert.Equal(new[] { "a", "x1", "x2" }, Rows(host));
                Assert.Equal("", gantt.FindByText("zz"));
                Assert.Empty(Rows(host));
                gantt.FindByText("");
                // An empty search restores all six rows, with b and c now before a.
                Assert.Equal(new[] { "b", "c", "a", "x1", "y1", "x2" }, Rows(host));

                gantt.SetTaskPercentDone("b", 100);
                gantt.SetDoneTasksView(false);
                // Task b, being 100 percent done, is hidden while done tasks are not shown; sort
                // code 1 then puts it last.
                Assert.Equal(new[] { "c", "a", "x1", "y1", "x2" }, Rows(host));
                gantt.SortTasksBy(1);
                Assert.Equal("b", gantt.GetTaskByIndex(gantt.GetTasksCount() - 1));
                gantt.SetDoneTasksView(true);
                Assert.Equal(6, Rows(host).Length);

                gantt.SetFindText("abc");
                Assert.Equal("abc", gantt.GetFindText());
                gantt.SetFindText(null);
                Assert.Equal("Поиск", gantt.GetFindText());
                // Each set reports the text to the host. Null reports an empty text, while
                // GetFindText returns the fixed default text.
                Assert.Equal(new[] { "OnFilterTextChanged abc", "OnFilterTextChanged " }, Calls(host, "Filter"));
            }
        }

        [Fact]
        public void J13_SelectingByKeyOrRowSelectsTheRowAndTheChartItem()
        {
            using (Host host = Open())
            {
                IGanttInterface gantt = host.Gantt;
                host.AddTask("d", Day, Day.AddDays(1), "a");
                host.Events.Calls.Clear();
                gantt.SelectItemDG("c");
                // The rows here run b, c, a, d, so c is row 1. The type is 0 for c and -1 for a,
                // the row with child d.
                Assert.Equal(1, gantt.GetSelectedRowIndex());
                Assert.Equal("c", gantt.GetSelectedItemByIndex(0));
                Assert.Equal(0, gantt.GetSelectedItemTypeInDG());
                gantt.SelectItemDGRow(2);
                Assert.Equal("a", gantt.GetSelectedItemInDG());
                Assert.Equal(-1, gantt.GetSelectedItemTypeInDG());
                gantt.SelectItemDGRow(9);
                gantt.SelectItemDG("none");
                // Row 9 and an unknown key change nothing, so only two selection events are
                // logged.
                Assert.Equal(2, gantt.GetSelectedRowIndex());
                Assert.Equal(new[] { "OnSelectedRowIndexChanged", "OnSelectedRowIndexChanged" }, Calls(host, "Selected"));

                gantt.SetDiagramFocus();
                gantt.SetItemFocus("b");
                // SetItemFocus returns focus to the table even after SetDiagramFocus, selecting b
                // at row 0.
                Assert.True(gantt.IsTableFocused());
                Assert.Equal(0, gantt.GetSelectedRowIndex());
                Click(host, 3, 1);
                Assert.Equal("d", gantt.GetSelectedItemInDG());
                Assert.Equal("Text", gantt.GetSelectedColumn());
                Assert.Equal(1, gantt.GetCountSelected());
                Assert.Equal("d", gantt.GetSelectedItemByIndex(0));
                Assert.Equal("", gantt.GetItemKeyByRow(4));
            }
        }

        [Fact]
        public void J14_AnEditAllowedByTheHostIsReportedAndCopiedToTheCostChart()
        {
            using (Host host = Open())
            {
                host.Gantt.AddColumn("StartDate", "Start", 1);
                Click(host, 0, 1, 2);
                Assert.True(host.Gantt.IsTableEditing());
                // The editor keeps the current text a, so typing lpha gives alpha.
                X("type lpha");
                X("key Return");
                Assert.False(host.Gantt.IsTableEditing());
                // Permission comes first, then the update with the new value, then its report.
                Assert.Equal(new[] { "OnCanEditItem a Text", "OnItemUpdating a Text alpha", "OnItemUpdated a Text" }, Calls(host, "Item"));
                Assert.Equal("alpha", host.MoneyChart.Tasks[0].Text);

                host.Events.CanEdit = false;
                // With CanEdit false the host is asked, but no editor opens.
                Click(host, 1, 1, 2);
                Assert.False(host.Gantt.IsTableEditing());
                host.Events.CanEdit = host.Events.Cancel = true;
                Click(host, 1, 1, 2);
                X("type x");
                X("key Return");
                Assert.Equal(new[] { "OnCanEditItem b Text", "OnCanEditItem b Text", "OnItemUpdating b Text bx" }, Calls(host, "Item"));
                // A cancelled update keeps the old text, and no OnItemUpdated follows.
                Assert.Equal("b", host.Gantt.GetItemPropertyText("b", "Text"));

                host.Events.Cancel = false;
                Click(host, 0, 2);
                X("type 2026.03.05");
                X("key Return");
                // A single click followed by typing starts the edit. The new start is reported,
                // and so is the end as PlanedFinish.
                Assert.Equal(new[] { "OnItemUpdated a StartDate", "OnItemUpdated a PlanedFinish" }, Calls(host, "Updated"));
                Assert.Equal(Day.AddDays(3), host.MoneyChart.Tasks[0].StartDate);
                Assert.Equal(host.Chart.Tasks[0].EndDate, host.MoneyChart.Tasks[0].EndDate);

                // A row missing from the cost chart is still edited and reported.
                host.MoneyChart.Tasks.Remove(host.MoneyChart.Tasks[2]);
                Click(host, 2, 1, 2);
                X("type x");
                X("key Return");
                Assert.Equal(new[] { "OnItemUpdated c Text" }, Calls(host, "Updated"));
            }
        }

        [Fact]
        public void J14_EscapeCancelAndLockedColumnsEndOrRefuseAnEdit()
        {
            using (Host host = Open())
            {
                IGanttInterface gantt = host.Gantt;
                gantt.AddColumn("EndDate", "End", 1);
                // BackSpace drops the last digit of b's end and 9 replaces it. The test expects
                // the end at Day plus 7, reported as PlanedFinish.
                Click(host, 1, 2, 2);
                X("key BackSpace");
                X("type 9");
                X("key Return");
                Assert.Equal(new[] { "OnItemUpdated b PlanedFinish" }, Calls(host, "Updated"));
                Assert.Equal(Day.AddDays(7), host.MoneyChart.Tasks[1].EndDate);

                Click(host, 1, 1, 2);
                X("type zz");
                // Escape ends the edit and drops the typed text; F2 reopens it on the same cell.
                X("key Escape");
                Assert.False(gantt.IsTableEditing());
                X("key F2");
                Assert.True(gantt.IsTableEditing());
                gantt.TableEditingCancel();
                Assert.False(gantt.IsTableEditing());
                Assert.Equal("b", gantt.GetItemPropertyText("b", "Text"));
                Assert.Empty(Calls(host, "Updat"));

                // With both flags false, Text refuses editing and the host is not even asked.
                gantt.SetColumnParams(0, "Text", false, false, 10, 150);
                Click(host, 1, 1, 2);
                Assert.False(gantt.IsTableEditing());
                Assert.Empty(Calls(host, "CanEdit"));
            }
        }

        [Fact]
        public void J16_ThePluginsKeysReachTheHostWhileTheTableHasFocus()
        {
            using (Host host = Open())
            {
                IGanttInterface gantt = host.Gantt;
                X("key Insert");
                // Insert calls DoCreateNewAction with an empty parent and selects the new task's
                // Text cell.
                Assert.Equal("new1", gantt.GetSelectedItemInDG());
                Assert.Equal("Text", gantt.GetSelectedColumn());
                // Shift+Insert creates a child of the selected new1.
                X("keydown shift key Insert keyup shift");
                Assert.Equal("new1", gantt.GetItemParentKey("new2"));
                Assert.Equal("new2", gantt.GetSelectedItemInDG());
                gantt.SelectItemDG("a");
                gantt.AddToSelected("b");
                // With two rows selected, Delete, Ctrl+F, Alt+L and Alt+Shift+Left and Right reach
                // the host in turn. They arrive as delete, a filter text, create relation,
                // increase level and decrease level.
                X("key Delete ctrl+f alt+l alt+shift+Left alt+shift+Right");
                Assert.Equal(new[] { "DoCreateNewAction ", "DoCreateNewAction new1", "DoDeleteItem", "OnFilterTextChanged %Ctrl+F%",
                    "DoCreateRelation", "DoIncLevel", "DoDecLevel" }, Calls(host, "^Do|Filter"));
                Assert.True(gantt.IsTableFocused() && !gantt.IsTableEditing());
            }
        }

        [Fact]
        public void J16_NavigationKeysMoveTheRowAndTheChartSelection()
        {
            using (Host host = Open())
            {
                IGanttInterface gantt = host.Gantt;
                host.AddTask("d", Day, Day.AddDays(1));
                gantt.SelectItemDGRow(2);
                // Starting on row 2 of four: Home goes to 0, Down to 1, End to 3, Up to 2, and
                // Next (page down) to the last row, 3.
                foreach (var step in new[] { Tuple.Create("Home", 0), Tuple.Create("Down", 1), Tuple.Create("End", 3), Tuple.Create("Up", 2),
                    Tuple.Create("Home", 0), Tuple.Create("Next", 3) })
                {
                    X("key " + step.Item1);
                    Assert.Equal(step.Item2, gantt.GetSelectedRowIndex());
                    Assert.Equal(1, gantt.GetCountSelected());
                    Assert.Equal(gantt.GetItemKeyByRow(step.Item2), gantt.GetSelectedItemByIndex(0));
                }

                gantt.AddColumn("c2", "c2", 5);
                gantt.AddColumn("c3", "c3", 5);
                // From the id column, three Rights reach c3, whose editor must lie inside the
                // table's client area.
                X("key Right Right Right F2");
                Assert.True(host.Table.ClientRectangle.Contains(host.Table.EditControl.Bounds));
                X("key Escape");
                // With id hidden, F2 on the new task opens in Text; each F2 asks the host once.
                gantt.SetColumnVisible("id", false);
                X("key Insert");
                X("key F2");
                Assert.Equal(new[] { "OnCanEditItem d c3", "OnCanEditItem new1 Text" }, Calls(host, "CanEdit"));
            }
        }
    }
}
