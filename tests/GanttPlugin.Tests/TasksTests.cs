/*
 * Tests drive the Gantt plugin through a Host that exposes the IGanttInterface as Gantt, a table,
 * a chart and a cost chart named MoneyChart. Each test checks that calls made through the
 * interface show up the same way in both charts and in the events the interface raises. Every test
 * builds its own Host inside a using block, so no state passes from one test to the next.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using KS.Gantt;
using Xunit;

namespace GanttPlugin.Tests
{
    public class TasksTests
    {
        /// <summary>
        /// Fixed start day shared by every task, so that expected dates compare exactly with what
        /// the charts return.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 3, 2);

        [Fact]
        public void J1_StartShowsTableAndChartSideBySideWithAWorkingWeek()
        {
            using (Host host = new Host())
            {
                Panel splitter = host.Get<Panel>("panelSplitter");
                Assert.True(host.Table.Visible && host.Chart.Visible && splitter.Visible);
                Assert.Equal(splitter.Left, host.Table.Right);
                Assert.Equal(splitter.Right, host.Chart.Left);
                // Calendar 0 counts days 1 to 5 as work days, and the two asserts below show that
                // 6 and 0 do not count.
                for (int day = 1; day <= 5; day++) Assert.True(host.Gantt.IsWorkDayInCalendar(0, day));
                Assert.False(host.Gantt.IsWorkDayInCalendar(0, 6));
                Assert.False(host.Gantt.IsWorkDayInCalendar(0, 0));

                host.AddTask("a", Day, Day.AddDays(1));
                host.Gantt.Clear();
                Assert.Equal(0, host.Gantt.GetTasksCount());
                // After Clear, asking for an index that no longer exists gives an empty string
                // rather than throwing.
                Assert.Equal("", host.Gantt.GetTaskByIndex(0));
            }
        }

        [Fact]
        public void J3_TasksAndGroupsStayInStepInBothCharts()
        {
            using (Host host = new Host())
            {
                host.AddTask("p", Day, Day.AddDays(1));
                host.AddTask("c1", Day, Day.AddDays(2), "p");
                host.AddTask("c2", Day, Day.AddDays(3), "p");
                host.AddTask("x", Day, Day.AddDays(1));

                // A task given as parent became a group with the same key.
                Assert.Equal(3, host.Gantt.GetTasksCount());
                // Four adds give three tasks (c1, c2, x) and one group (p), because naming p as a
                // parent turned it into a group.
                Assert.Equal(1, host.Gantt.GetGroupsCount());
                Assert.Equal("p", host.Gantt.GetItemParentKey("c1"));
                Assert.IsType<GroupItem>(host.MoneyChart.ItemByRowIndex(0));
                // Rows list the group first, then its children in the order they were added, then
                // the top-level task.
                Assert.Equal(new[] { "p", "c1", "c2", "x" }, new[] { 0, 1, 2, 3 }.Select(host.Gantt.GetItemKeyByRow));
                Assert.True(host.Gantt.IsItemExists("c2") && host.Gantt.IsActionExist("c2"));

                host.Gantt.MoveToNewParent("x", "p");
                Assert.Equal("p", host.Gantt.GetItemParentKey("x"));
                // An empty parent key moves the task back to the top level.
                host.Gantt.MoveToNewParent("x", "");
                Assert.Equal("", host.Gantt.GetItemParentKey("x"));

                // Recorded calls are cleared so that only the events raised by the next delete are
                // compared.
                host.Events.Calls.Clear();
                host.Gantt.DeleteItem("c1");
                Assert.Equal(new[] { "OnItemDeleted c1" }, host.Events.Calls);
                // Removes c2 through its record id, which the check on c2 below confirms.
                host.Gantt.DeleteItemByRecordID("REC-C2");
                Assert.False(host.Gantt.IsItemExists("c1") || host.Gantt.IsItemExists("c2"));
                Assert.Single(host.MoneyChart.Tasks);
                // The emptied group still exists as a group with no children, but it no longer
                // counts in GetGroupsCount.
                Assert.True(host.Gantt.IsGroupWithoutChilds("p"));
                Assert.Equal(0, host.Gantt.GetGroupsCount());
                Assert.Equal("x", host.Gantt.GetTaskByIndex(0));

                // Putting a task under another leaves the chart free to lay itself out.
                bool laidOut = false;
                host.Chart.Layout += delegate { laidOut = true; };
                host.AddTask("y", Day, Day.AddDays(1), "x");
                host.Chart.PerformLayout();
                Assert.True(laidOut);

                // A parent that carries no key reads as none.
                host.Chart.AddGroup("bare").AddChild(host.Chart.Tasks[0]);
                // The new group carries no key, so y's parent key reads as empty.
                Assert.Equal("", host.Gantt.GetItemParentKey("y"));
            }
        }

        [Fact]
        public void J4_TaskPropertiesRoundTrip()
        {
            using (Host host = new Host())
            {
                host.AddTask("a", Day, Day.AddDays(2));
                IGanttInterface gantt = host.Gantt;
                gantt.SetItemName("a", "Analysis");
                gantt.SetItemPropertyText("a", "Comment", "note");
                gantt.SetItemPropertyText("a", "PercentDone", "25");
                // SetItemName writes the value that is read back through the "Text" property.
                Assert.Equal("Analysis", gantt.GetItemPropertyText("a", "Text"));
                Assert.Equal("note", gantt.GetTaskPropertyTextByIndex(0, "Comment"));
                Assert.Equal("25", gantt.GetItemPropertyText("a", "PercentDone"));
                // The text "25" reads back as the fraction 0.25, and setting 50 below stores 0.5.
                Assert.Equal(0.25, gantt.GetTaskPercentDone("a"));
                gantt.SetTaskPercentDone("a", 50);
                Assert.Equal(0.5, ((TaskItem)host.MoneyChart.Tasks[0]).PercentDone);

                gantt.SetItemPropertyDateTime("a", "StartDate", Day.AddDays(1).ToOADate());
                gantt.SetItemPropertyDateTime("a", "Due", Day.AddDays(9).ToOADate());
                gantt.SetItemPropertyBoolean("a", "Urgent", true);
                // Dates travel as OLE Automation doubles, and a value written under "StartDate"
                // reads back under "StartTime".
                Assert.Equal(Day.AddDays(1).ToOADate(), gantt.GetItemPropertyDateTime("a", "StartTime"));
                Assert.Equal(Day.AddDays(9).ToOADate(), gantt.GetTaskPropertyDateTimeByIndex(0, "Due"));
                Assert.True(gantt.GetItemPropertyBoolean("a", "Urgent"));
                Assert.Equal(Day.AddDays(1), host.MoneyChart.Tasks[0].StartDate);

                gantt.SetItemPropertyDateTime("a", "FactEndTime", Day.AddDays(5).ToOADate());
                // "FactEndTime" and "PlanedFinish" give the same value, while "FactEndDate" below
                // moves the chart's EndDate.
                Assert.Equal(Day.AddDays(5).ToOADate(), gantt.GetItemPropertyDateTime("a", "PlanedFinish"));
                gantt.SetItemPropertyDateTime("a", "FactEndDate", Day.AddDays(6).ToOADate());
                Assert.Equal(Day.AddDays(6), host.MoneyChart.Tasks[0].EndDate);

                // Type code 2 maps to FixedDuration and code 3 to FixedUnitsWork, and the two
                // asserts check the result in both charts.
                gantt.SetTaskType("a", 2);
                Assert.Equal(TaskItem.TaskTypes.FixedDuration, host.MoneyChart.Tasks[0].TaskType);
                gantt.SetTaskType("a", 3);
                Assert.Equal(TaskItem.TaskTypes.FixedUnitsWork, host.Chart.Tasks[0].TaskType);

                // A key missing from the cost chart is left alone.
                host.AddTask("w", Day, Day.AddDays(1));
                host.MoneyChart.Tasks.Remove(host.MoneyChart.Tasks[1]);
                // This call must complete even though w now exists only in the main chart.
                gantt.SetItemStyle("w", 0xFF, 0, 1);

                gantt.SetPriority("a", 4);
                gantt.SetTaskStatus("a", 3);
                Assert.Equal(4, gantt.GetPriority("a"));
                Assert.Equal(3, gantt.GetTaskStatus("a"));
                gantt.SetPriority("a", 9);
                gantt.SetTaskStatus("a", 9);
                // Out-of-range values do not stick: a priority of 9 reads back as 2, and a status
                // of 9 reads back as 0.
                Assert.Equal(2, gantt.GetPriority("a"));
                Assert.Equal(0, gantt.GetTaskStatus("a"));

                gantt.SetActionAsMilestone("a", true);
                Assert.True(gantt.GetItemPropertyBoolean("a", "IsMilestone"));
                // The milestone flag shows both as a boolean property and as the item type in the
                // chart.
                Assert.Equal(GanttItemType.Milestone, host.Chart.Tasks[0].ItemType);
            }
        }
    }
}
