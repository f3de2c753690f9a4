// The start: a short WinForms program that does the host's part and no more. The real host is another
// program that loads the plug-in through the plug-in framework; this one creates the plug-in in a window,
// hands it the events below and fills it with a few sample tasks, resources and a calendar.
using System;
using System.Windows.Forms;
using GanttPlugin;

namespace GanttHost
{
    /// <summary>What a host does with each event of the plug-in; every event is written to the console.</summary>
    class HostEvents : IGanttInterfaceEvents
    {
        private readonly IGanttInterface mGantt;
        /// <summary>
        /// Starts at 100 so generated keys ("t100", "t101", ...) differ from the sample keys t1 to
        /// t4 and g1 that Main adds.
        /// </summary>
        private int mNextKey = 100;

        public HostEvents(IGanttInterface AGantt) { mGantt = AGantt; }

        /// <summary>
        /// Every handler below writes through here, so each console line reads "event " followed by
        /// the handler name and its arguments.
        /// </summary>
        static void Log(string AText) { Console.WriteLine("event " + AText); }

        public int OnDebugAction(string AParam) { Log("OnDebugAction " + AParam); return 0; }
        public void OnDataGridMouseUp(int AX, int AY, int AButton, bool AHeader) { Log($"OnDataGridMouseUp {AX} {AY} {AButton} {AHeader}"); }
        public void OnDiagramMouseUp(int AX, int AY, int AButton) { Log($"OnDiagramMouseUp {AX} {AY} {AButton}"); }
        public void OnFilterTextChanged(string AText) { Log("OnFilterTextChanged " + AText); }
        public void OnItemUpdated(string AKey, int AItemType, string AColumnKey) { Log($"OnItemUpdated {AKey} {AItemType} {AColumnKey}"); }
        /// <summary>
        /// Answers false for every pending change after logging it; the other values are never
        /// returned here.
        /// </summary>
        public bool OnItemUpdating(string AKey, int AItemType, string AColumnKey, string ANewValue) { Log($"OnItemUpdating {AKey} {AColumnKey} {ANewValue}"); return false; }
        /// <summary>
        /// This and the two handlers after it answer true for every request.
        /// </summary>
        public bool OnCanEditItem(string AKey, int AItemType, string APropertyKey) { Log($"OnCanEditItem {AKey} {APropertyKey}"); return true; }
        public bool OnCanMovingItems() { Log("OnCanMovingItems"); return true; }
        public bool OnCanResizingItems() { Log("OnCanResizingItems"); return true; }
        /// <summary>
        /// Calls back into the plug-in through mGantt, so it reads the row index that is current
        /// when the event fires.
        /// </summary>
        public void OnSelectedRowIndexChanged() { Log("OnSelectedRowIndexChanged " + mGantt.GetSelectedRowIndex()); }
        public void OnPrintInPreview(bool ACancel) { Log("OnPrintInPreview " + ACancel); }
        public void OnDateTimeIntervalChanged(int AInterval) { Log("OnDateTimeIntervalChanged " + AInterval); }
        public void OnPopupMenuGanntItem(bool AMoney, string ATaskKey) { Log($"OnPopupMenuGanntItem {AMoney} {ATaskKey}"); }
        public void OnDiagramTaskSelected(string ATaskKey) { Log("OnDiagramTaskSelected " + ATaskKey); }
        public void OnDiagramSelectionChanged() { Log("OnDiagramSelectionChanged"); }
        public void OnSomeItemsMouseEdited() { Log("OnSomeItemsMouseEdited"); }
        public void OnDiagramMouseDown(int AX, int AY) { Log($"OnDiagramMouseDown {AX} {AY}"); }
        public void OnItemDeleted(string AKey) { Log("OnItemDeleted " + AKey); }
        public void DoIncLevel() { Log("DoIncLevel"); }
        public void DoDecLevel() { Log("DoDecLevel"); }

        /// <summary>
        /// The post-increment takes the current counter value and then advances it. The first call
        /// yields "t100" and the next "t101". The new task runs from today to two days later under
        /// AParent, and its key goes back to the caller.
        /// </summary>
        public string DoCreateNewAction(string AParent)
        {
            Log("DoCreateNewAction " + AParent);
            string key = "t" + (mNextKey++);
            DateTime start = DateTime.Today;
            // The key fills both key arguments, and the dates are passed as OLE Automation
            // doubles, as Main does.
            mGantt.AddTask("Новая задача", start.ToOADate(), start.AddDays(2).ToOADate(), key, key, AParent);
            mGantt.SetItemPropertyText(key, "OfficerName", "[без назначения]");
            return key;
        }

        public void DoDeleteItem()
        {
            // A null selection is logged and nothing is deleted.
            string key = mGantt.GetSelectedItemInDG();
            Log("DoDeleteItem " + key);
            if (key != null) mGantt.DeleteItem(key);
        }

        public void DoEditRelation(string AFrom, string ATo, bool AExitIfExist)
        {
            Log($"DoEditRelation {AFrom} {ATo} {AExitIfExist}");
            // A negative type counts as no relation. With AExitIfExist true and type 2, nothing
            // happens. With type -1, a relation of type 3 is created. With AExitIfExist false and
            // type 2, CreateRelation runs again with type 2.
            int type = mGantt.GetRelationType(AFrom, ATo);
            if (!(AExitIfExist && type >= 0)) mGantt.CreateRelation(AFrom, ATo, type < 0 ? 3 : type);
        }

        public void DoCreateRelation()
        {
            Log("DoCreateRelation");
            // Links the first selected item to the second one with type 3, the same default that
            // DoEditRelation uses.
            mGantt.CreateRelation(mGantt.GetSelectedItemByIndex(0), mGantt.GetSelectedItemByIndex(1), 3);
        }
    }

    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "Gantt", Width = 1100, Height = 520 };
            HdrVPluginGantt plugin = new HdrVPluginGantt { Dock = DockStyle.Fill };
            form.Controls.Add(plugin);
            IGanttInterface gantt = plugin;
            // The event receiver is handed over before Init and before any data goes in, so later
            // calls already have a receiver for their events. HostEvents gets the same interface
            // so its handlers can call back.
            gantt.SetInterfaceEvents(new HostEvents(gantt));
            gantt.Init();

            gantt.AddColumn("id", "№", 5);
            gantt.AddColumn("Text", "Задача", 5);
            gantt.AddColumn("StartDate", "Начало", 1);
            gantt.AddColumn("EndDate", "Окончание", 1);
            gantt.AddColumn("Priority", "Приоритет", 3);
            // The value "1" in this list is the one that t1 receives at the Priority step below.
            gantt.AddColumnValueListItem(0, "Priority", "Высокий", "1");
            gantt.AddColumnValueListItem(0, "Priority", "Обычный", "2");
            gantt.AddResourceColumn("Text", "Исполнитель", 5);

            // All sample dates are offsets from today, so the chart always opens around the
            // current date.
            DateTime day = DateTime.Today;
            // g1 has an empty parent, which keeps it at the top level, and it serves as the parent
            // of t1 and t2.
            AddTask(gantt, "g1", "Проект", day, day.AddDays(1), "", "Иванов");
            AddTask(gantt, "t1", "Анализ", day, day.AddDays(3), "g1", "Иванов");
            AddTask(gantt, "t2", "Разработка", day.AddDays(3), day.AddDays(10), "g1", "Петров");
            // Starts and ends on the same day, and SetActionAsMilestone then marks it as a
            // milestone.
            AddTask(gantt, "t3", "Приёмка", day.AddDays(10), day.AddDays(10), "", "[без назначения]");
            AddTask(gantt, "t4", "Документация", day.AddDays(2), day.AddDays(6), "", "Сидоров");
            gantt.SetActionAsMilestone("t3", true);
            gantt.SetTaskPercentDone("t1", 60);
            gantt.SetItemPropertyText("t1", "Priority", "1");
            gantt.CreateRelation("t1", "t2", 3);

            // The keys r1 and r2 are the ones AssignTask and SetResourceCostPerHour use below.
            gantt.AddResource("Иванов", day.ToOADate(), day.AddDays(30).ToOADate(), "r1");
            gantt.AddResource("Петров", day.ToOADate(), day.AddDays(30).ToOADate(), "r2");
            gantt.AssignTask("r1", "t1", 1);
            gantt.AssignTask("r2", "t2", 0.5);
            gantt.SetResourceCostPerHour("r1", 10);
            // The returned calendar number is what SetWorkDayInCalendar and SetTaskCalendar take.
            int calendar = gantt.AddCalendar("Сменный", "Сутки через трое");
            gantt.SetWorkDayInCalendar(calendar, 6, true);
            gantt.SetTaskCalendar("t4", calendar);

            // Runs after every task has been added, so the date range it sets covers all of them.
            gantt.SetGanttMaxMinDateRange();
            // The host restores the splitter where the user left it, which also lays out the panes.
            form.Shown += delegate { gantt.SetSplitterPosition(360); };
            // Blocks until the form closes.
            Application.Run(form);
        }

        /// <summary>
        /// The key fills both key arguments of AddTask. The "id" property matches the "id" column
        /// added in Main, so that column shows the key.
        /// </summary>
        static void AddTask(IGanttInterface AGantt, string AKey, string AText, DateTime AStart, DateTime AEnd, string AParent, string AOfficer)
        {
            AGantt.AddTask(AText, AStart.ToOADate(), AEnd.ToOADate(), AKey, AKey, AParent);
            AGantt.SetItemPropertyText(AKey, "id", AKey);
            AGantt.SetItemPropertyText(AKey, "OfficerName", AOfficer);
            // Win32 colours: 0xBBGGRR.
            AGantt.SetItemStyle(AKey, 0xB48246, 0x8B0000, 1);
        }
    }
}
