/*
 * Checks relations, resources, calendars and cost through IGanttInterface, each test on a fresh
 * Host whose tasks are placed by day offsets from a fixed Monday. Tests also look tasks up in the
 * cost chart to see that a change reached both charts. Rows reads the visible row keys and Task
 * finds a chart task by its ind property. EightHourDays sets the Monday-to-Friday, eight-hour week
 * that the cost figures build on.
 */
using System;
using System.Linq;
using KS.Gantt;
using Xunit;

namespace GanttPlugin.Tests
{
    public class ScheduleTests
    {
        static readonly DateTime Day = new DateTime(2026, 3, 2); // a Monday

        static string Rows(IGanttInterface AGantt)
        {
            // Reads rows 0 to 11 and drops the empty keys returned past the last row, so rows
            // beyond twelve are never seen.
            return string.Join(",", Enumerable.Range(0, 12).Select(AGantt.GetItemKeyByRow).Where(k => k != ""));
        }

        static TaskItem Task(Gantt AChart, string AKey)
        {
            // Single throws when no task, or more than one, has the key, so a task copied twice
            // into a chart fails the test.
            return AChart.Tasks.Single(t => (string)t.GetProperty("ind") == AKey);
        }

        static void Add(Host AHost, string AKey, int AStart, int AEnd)
        {
            // Offsets are whole days from Day at midnight: 0 to 2 covers Monday and Tuesday.
            AHost.AddTask(AKey, Day.AddDays(AStart), Day.AddDays(AEnd));
        }

        static void AddResource(IGanttInterface AGantt, string AName, string AKey)
        {
            AGantt.AddResource(AName, Day.ToOADate(), Day.AddDays(9).ToOADate(), AKey);
        }

        static void EightHourDays(IGanttInterface AGantt)
        {
            // Hours 8 to 16 make eight working hours a day; days 1 to 5 are Monday to Friday as in
            // DayOfWeek.
            AGantt.SetWorkTime(8, 16);
            for (int day = 1; day <= 5; day++) AGantt.SetWorkDayOfWeek(day, true);
        }

        [Fact]
        public void J5_RelationLinksTwoTasksInBothCharts()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                Add(host, "a", 0, 2);
                Add(host, "b", 3, 4);
                // Code 3 is finish-start and code 1 start-finish, as the comment below and the
                // cascading test show.
                g.CreateRelation("a", "b", 3);

                Assert.Equal(3, g.GetRelationType("a", "b"));
                Assert.Equal(3, g.GetRelationType("b", "a"));
                Assert.Equal(1, g.GetRelationTaskCount("b"));
                string from; int type; bool soft;
                Assert.True(g.GetRelationTaskParamsByIndex("b", 0, out from, out type, out soft));
                // The index runs over b's predecessors: entry 0 is a, with type 3, not soft.
                Assert.Equal(Tuple.Create("a", 3, false), Tuple.Create(from, type, soft));
                // Finish-start a -> b puts a before b; start-finish c -> d (d ends when c starts) puts d before c.
                Add(host, "c", 0, 2);
                Add(host, "d", 3, 4);
                g.CreateRelation("c", "d", 1);
                Assert.Equal(new[] { "a", "b", "", "" }, new[] { g.GetTaskPrev("b"), g.GetTaskNext("a"), g.GetTaskPrev("a"), g.GetTaskNext("b") });
                Assert.Equal(new[] { "d", "c", "", "" }, new[] { g.GetTaskPrev("c"), g.GetTaskNext("d"), g.GetTaskPrev("d"), g.GetTaskNext("c") });
                // The cost chart gets the relation too: b there depends on that chart's own a
                // task.
                Assert.Same(Task(host.MoneyChart, "a"), Task(host.MoneyChart, "b").Dependencies.Single().Task);
            }
        }

        [Fact]
        public void J8_ResourcesShowTheirTasksInTheResourceView()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                Add(host, "a", 0, 1);
                Add(host, "b", 0, 2);
                AddResource(g, "Anna", "r1");
                // r2 starts without a name; setting its Resource property renames it, as
                // GetResourceName then shows.
                AddResource(g, "", "r2");
                g.AssignTask("r1", "a", 1);
                g.AssignTask("r1", "b", 2);
                g.AssignTask("r2", "b", 1);
                g.SetResourcePropertyText("r2", "Resource", "Boris");
                Assert.Equal("Boris", g.GetResourceName("r2"));
                g.SetResourcePropertyText("r2", "Role", "lead");
                Assert.Equal("lead", g.GetResourcePropertyText("r2", "Role"));
                Assert.Equal(2, g.GetAssignedTaskCount("r1"));
                Assert.Equal("b", g.GetResourceTaskByIndex("r1", 1));

                g.SetViewMode(2);
                // The resource view lists each resource followed by its assigned tasks, so b
                // appears under both r1 and r2.
                Assert.Equal("r1,a,b,r2,b", Rows(g));
                g.SortResourcesBy(0);
                Assert.Equal("r2", g.GetResourceByIndex(0));
                // Sort code 0 puts r2 first, and the rows follow the new resource order.
                Assert.Equal("r2,b,r1,a,b", Rows(g));
                g.SetResourceFocus("r1");
                Assert.Equal("r1", g.GetSelectedResource());
                // After the sort Resources[0] is r2; once it is collapsed and refreshed its task
                // row goes, while r1 keeps a and b.
                host.Chart.Resources[0].Collapse();
                g.RefreshResource("r2");
                Assert.Equal("r2,r1,a,b", Rows(g));
                host.Chart.Tasks[0].Visible = false;
                g.SortTasksBy(1);
                Assert.Equal("b", g.GetTaskByIndex(0));

                g.AddResourceMoney("Vera", 0, 1, "m1");
                // Money assignments accept fractional units such as 0.5.
                g.AssignTaskMoney("m1", "b", 0.5);
                double unit;
                Assert.Equal("b", g.GetAssignedTaskByIndexMoney("m1", 0, out unit));
                Assert.Equal(0.5, unit);
                g.ClearAssignedTasksMoney("m1");
                Assert.Equal(0, g.GetAssignedTaskCountMoney("m1"));
                g.DeleteResourceMoney("m1");
                Assert.Equal(0, g.GetResourceMoneyCount());
            }
        }

        [Fact]
        public void J9_CostIsUnitsTimesRateTimesWorkingHours()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                EightHourDays(g);
                Add(host, "a", 0, 2);
                AddResource(g, "Anna", "r1");
                g.SetResourceCostPerHour("r1", 10);
                g.AssignTask("r1", "a", 1);
                g.AddResourceMoney("Anna", 0, 1, "m1");
                g.SetResourceCostPerHourMoney("m1", 10);
                g.AssignTaskMoney("m1", "a", 2);

                // Task a covers Monday and Tuesday, 2 days of 8 hours: 16 hours times rate 10
                // times 1 unit gives 160. An empty key sums all resources, here only r1.
                Assert.Equal(160, g.GetCostProject("r1"));
                Assert.Equal(160, g.GetCostProject(""));
                // The same 16 hours at rate 10 with 2 units gives 320.
                Assert.Equal(320, g.GetCostProjectMoney("m1"));
            }
        }

        [Fact]
        public void J10_CalendarsAreKeptAndGivenToTasksAndResources()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                Add(host, "a", 0, 1);
                AddResource(g, "Anna", "r1");
                int night = g.AddCalendar("Night", "shifts");
                // The standard calendar holds index 0, so the first added calendar gets 1.
                Assert.Equal(1, night);
                Assert.Equal("Night", g.GetCalendarName(night));
                Assert.Equal(night, g.FindCalendarByName("Night"));

                // Day 6 is Saturday, which is not a working day in a new calendar.
                Assert.False(g.IsWorkDayInCalendar(night, 6));
                Assert.True(g.SetWorkDayInCalendar(night, 6, true));
                Assert.True(g.IsWorkDayInCalendar(night, 6));
                Assert.True(g.SetWorkingHourInDayOfCalendar(night, 6, 0, 20, 24));
                double start, end;
                Assert.True(g.GetWorkingHourInDayOfCalendar(night, 6, 0, out start, out end));
                // Span 0 of Saturday becomes 20 to 24, the only span that day.
                Assert.Equal(Tuple.Create(1, 20.0, 24.0), Tuple.Create(g.GetWorkingHourListCount(night, 6), start, end));

                g.SetTaskCalendar("a", night);
                g.SetResourceCalendar("r1", night);
                Assert.Equal("Night", g.GetTaskCalendar("a"));
                Assert.Equal("Night", g.GetResourceCalendar("r1"));
                string standard = g.GetCalendarName(0);
                // This call takes a calendar name instead of an index, and the change also reaches
                // the cost chart's task.
                g.SetTaskCalendarColumnValue("a", standard);
                Assert.Equal(standard, g.GetTaskCalendar("a"));
                Assert.Equal(standard, Task(host.MoneyChart, "a").Calendar.Text);
            }
        }

        [Fact]
        public void RelationCodesRoundTripAndOtherCodesFallBackToStartFinish()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                Add(host, "a", 0, 1);
                Add(host, "b", 5, 6);
                for (int code = 0; code <= 3; code++)
                {
                    g.CreateRelation("a", "b", code);
                    // Creating the relation again replaces its type rather than adding a second
                    // relation.
                    Assert.Equal(code, g.GetRelationType("a", "b"));
                }
                g.CreateRelation("a", "b", 7);
                // A code outside 0 to 3 is stored as 1, and there is still only one relation.
                Assert.Equal(1, g.GetRelationType("a", "b"));
                Assert.Equal(1, g.GetRelationTaskCount("b"));

                string from; int type; bool soft;
                // Past the last predecessor the call returns false, with an empty key, type -1 and
                // soft true.
                Assert.False(g.GetRelationTaskParamsByIndex("b", 1, out from, out type, out soft));
                Assert.Equal(Tuple.Create("", -1, true), Tuple.Create(from, type, soft));
            }
        }

        [Fact]
        public void CascadingRelationMovesTheDependentTaskKeepingItsDuration()
        {
            using (Host host = new Host())
            {
                // Predecessors run from day 2 to day 4; each dependent task lasts a day from day 0.
                int[] starts = { 2, 1, 3, 4 };
                // With p running from day 2 to day 4: code 0 starts d at p's start (2), code 1
                // ends d at p's start (start 1), code 2 ends d at p's end (start 3), and code 3
                // starts d at p's end (4). In both charts d keeps its one-day length.
                for (int code = 0; code <= 3; code++)
                {
                    Add(host, "p" + code, 2, 4);
                    Add(host, "d" + code, 0, 1);
                    host.Gantt.CreateRelation("p" + code, "d" + code, code);
                    Assert.Equal(Day.AddDays(starts[code]), Task(host.Chart, "d" + code).StartDate);
                    Assert.Equal(Day.AddDays(starts[code] + 1), Task(host.MoneyChart, "d" + code).EndDate);
                }
                Add(host, "late", 9, 10);
                host.Gantt.CreateRelation("p3", "late", 3);
                // A dependent that already starts after the predecessor's end is not pulled back.
                Assert.Equal(Day.AddDays(9), Task(host.Chart, "late").StartDate);
            }
        }

        [Fact]
        public void DeleteRelationWorksEitherWayRoundAndDeleteAllClearsBothCharts()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                Add(host, "a", 0, 1);
                Add(host, "b", 1, 2);
                Add(host, "c", 0, 1);
                g.CreateRelation("a", "b", 3);
                // The keys in reverse order still remove the a-to-b relation, in both charts.
                g.DeleteRelation("b", "a");
                Assert.Equal(-1, g.GetRelationType("a", "b"));
                Assert.Empty(Task(host.MoneyChart, "b").Dependencies);

                g.CreateRelation("a", "b", 3);
                g.CreateRelation("c", "b", 0);
                Assert.Equal(2, g.GetRelationTaskCount("b"));
                g.DeleteAllRelation("b");
                Assert.Equal(0, g.GetRelationTaskCount("b"));
                Assert.Empty(Task(host.MoneyChart, "b").Dependencies);
            }
        }

        [Fact]
        public void DependencyAddedWithoutTagGoesToTheHostAndTheOwnRelationsStay()
        {
            using (Host host = new Host())
            {
                Add(host, "a", 0, 1);
                Add(host, "b", 1, 2);
                Add(host, "c", 2, 3);
                host.Gantt.CreateRelation("a", "b", 3);

                // A TaskRelation added straight to the chart is passed to the host as
                // DoEditRelation from c to b, with AExitIfExist true. The plug-in's relation count
                // is unchanged, and a-to-b keeps type 3.
                Task(host.Chart, "b").Dependencies.Add(new TaskRelation(Task(host.Chart, "c")));
                Assert.Equal(new[] { "DoEditRelation c b True" }, host.Events.Calls.Where(e => e.StartsWith("DoEditRelation")));
                Assert.Equal(1, host.Gantt.GetRelationTaskCount("b"));
                Assert.Equal(3, host.Gantt.GetRelationType("a", "b"));
            }
        }

        [Fact]
        public void CostCountsOnlyWorkingHoursOfEachTasksCalendar()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                EightHourDays(g);
                // Friday to Tuesday: Friday and Monday work, the weekend does not.
                Add(host, "a", 4, 8);
                Add(host, "b", 0, 1);
                AddResource(g, "Anna", "r1");
                AddResource(g, "Boris", "r2");
                g.SetResourceCostPerHour("r1", 10);
                g.SetResourceCostPerHour("r2", 5);
                g.AssignTask("r1", "a", 1);
                g.AssignTask("r2", "b", 2);
                // Friday and Monday give 16 working hours at rate 10, which is 160.
                Assert.Equal(160, g.GetCostProject("r1"));

                g.AddCalendarException(0, Day.AddDays(7).ToOADate(), false);
                // The next Monday, offset 7, becomes a holiday and Saturday, offset 5, a working
                // day. The expected cost is 80 for Friday's eight hours plus 240, which is 24
                // hours at rate 10 for the Saturday exception.
                g.AddCalendarException(0, Day.AddDays(5).ToOADate(), true);
                Assert.Equal(80 + 240, g.GetCostProject("r1"));

                int night = g.AddCalendar("Night", "");
                g.SetWorkDayInCalendar(night, 1, true);
                g.SetWorkingHourInDayOfCalendar(night, 1, 0, 20, 24);
                g.SetTaskCalendar("b", night);
                // Task b lies on Monday only, which has the span 20 to 24 in the night calendar: 4
                // hours times rate 5 times 2 units is 40.
                Assert.Equal(2 * 5 * 4, g.GetCostProject("r2"));
                // A null key sums both resources: 320 for r1 plus 40 for r2; an unknown key costs
                // 0.
                Assert.Equal(320 + 40, g.GetCostProject(null));
                Assert.Equal(0, g.GetCostProject("nobody"));

                // Clearing the default calendar's exceptions empties them in both charts.
                g.ClearCalendarExceptions(0);
                Assert.Empty(host.Chart.DefaultCalendar.Exceptions);
                Assert.Empty(host.MoneyChart.DefaultCalendar.Exceptions);
            }
        }

        [Fact]
        public void WorkingHourEditsAppendRejectEmptySpansAndCheckTheIndex()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                double start, end;
                // Index 5 is past the end of Monday's list, so the span is appended at index 1 and
                // the count becomes 2.
                Assert.True(g.SetWorkingHourInDayOfCalendar(0, 1, 5, 18, 20));
                Assert.True(g.GetWorkingHourInDayOfCalendar(0, 1, 1, out start, out end));
                Assert.Equal(Tuple.Create(2, 18.0, 20.0), Tuple.Create(g.GetWorkingHourListCount(0, 1), start, end));
                // A span whose start equals its end is refused.
                Assert.False(g.SetWorkingHourInDayOfCalendar(0, 1, 0, 9, 9));
                // Calendar -1 addresses the default calendar, which reads back as index 0; span 0
                // is replaced.
                Assert.True(g.SetWorkingHourInDayOfCalendar(-1, 1, 0, 8, 12));
                Assert.True(g.GetWorkingHourInDayOfCalendar(0, 1, 0, out start, out end));
                Assert.Equal(Tuple.Create(8.0, 12.0), Tuple.Create(start, end));

                // Calendar 3 does not exist: setting fails and the count reads -1.
                Assert.False(g.SetWorkingHourInDayOfCalendar(3, 1, 0, 8, 12));
                Assert.Equal(-1, g.GetWorkingHourListCount(3, 1));
                Assert.False(g.GetWorkingHourInDayOfCalendar(0, 1, 7, out start, out end));

                // Day 7 and day 0 both address Sunday: it is set through 7 and read through 0, and
                // the newly working Sunday gets one span.
                Assert.True(g.SetWorkDayInCalendar(-1, 7, true));
                Assert.True(g.IsWorkDayInCalendar(0, 0));
                Assert.Equal(1, g.GetWorkingHourListCount(0, 0));
                g.SetWorkDayInCalendar(-1, 0, false);
                Assert.False(g.IsWorkDayInCalendar(0, 7));
                // The cost chart's default calendar follows the change.
                Assert.False(host.MoneyChart.DefaultCalendar.WorkingDays.IsWorkingDay(DayOfWeek.Sunday));
                Assert.False(g.SetWorkDayInCalendar(4, 1, true));
            }
        }

        [Fact]
        public void DeleteCalendarKeepsTheFirstAndBothChartsListsAlike()
        {
            using (Host host = new Host())
            {
                IGanttInterface g = host.Gantt;
                int count = g.GetCalendarCount();
                g.AddCalendar("Night", "");
                g.AddCalendar("Day", "");
                // Calendar 0 is never deleted, and count plus 2 is one past the last index after
                // two additions, so neither call changes the count.
                g.DeleteCalendar(0);
                g.DeleteCalendar(count + 2);
                Assert.Equal(count + 2, g.GetCalendarCount());
                // Deleting Night moves Day down to its index, with both charts' lists kept the
                // same.
                g.DeleteCalendar(count);
                Assert.Equal("Day", g.GetCalendarName(count));
                Assert.Equal(host.Chart.CalendarList.Select(c => c.Text), host.MoneyChart.CalendarList.Select(c => c.Text));
                g.DeleteCalendar(count);
                Assert.Equal(count, g.GetCalendarCount());
                Assert.Equal(count, host.MoneyChart.CalendarList.Count);
            }
        }
    }
}
