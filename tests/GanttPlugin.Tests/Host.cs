/*
 * Runs the plug-in inside a form as a host does and records its callbacks. RecordingEvents appends
 * one line per callback to Calls and answers permission and cancel questions from its public
 * flags. Only DoCreateNewAction changes the chart, and it does so through the Gantt field. Host
 * registers the recorder before Init, adds the id and Text columns, shows the form and pumps
 * messages. Tests then call IGanttInterface and reach the private charts and table by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GanttPlugin;
using KS.Gantt;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GanttPlugin.Tests
{
    /// <summary>The host's side for the tests: records every event and answers as a host does.</summary>
    public class RecordingEvents : IGanttInterfaceEvents
    {
        /// <summary>
        /// Callbacks in call order, each stored as the method name and chosen arguments joined by
        /// spaces; tests clear this list and filter it by pattern.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public IGanttInterface Gantt;
        /// <summary>
        /// Answers to the host questions: CanEdit for OnCanEditItem, Cancel for OnItemUpdating, and
        /// CanMove and CanResize for the moving and resizing queries; by default everything is
        /// allowed and nothing is cancelled.
        /// </summary>
        public bool CanEdit = true, Cancel, CanMove = true, CanResize = true;
        /// <summary>
        /// Pre-incremented before use, so the first created key is new1 and the next is new2.
        /// </summary>
        private int mNextKey;

        void Log(string AText) { Calls.Add(AText); }

        public int OnDebugAction(string AParam) { Log("OnDebugAction " + AParam); return 0; }
        public void OnDataGridMouseUp(int AX, int AY, int AButton, bool AHeader) { Log("OnDataGridMouseUp " + AButton + " " + AHeader); }
        public void OnDiagramMouseUp(int AX, int AY, int AButton) { Log("OnDiagramMouseUp " + AButton); }
        public void OnFilterTextChanged(string AText) { Log("OnFilterTextChanged " + AText); }
        public void OnItemUpdated(string AKey, int AItemType, string AColumnKey) { Log("OnItemUpdated " + AKey + " " + AColumnKey); }
        public bool OnItemUpdating(string AKey, int AItemType, string AColumnKey, string ANewValue) { Log("OnItemUpdating " + AKey + " " + AColumnKey + " " + ANewValue); return Cancel; }
        public bool OnCanEditItem(string AKey, int AItemType, string APropertyKey) { Log("OnCanEditItem " + AKey + " " + APropertyKey); return CanEdit; }
        public bool OnCanMovingItems() { Log("OnCanMovingItems"); return CanMove; }
        public bool OnCanResizingItems() { Log("OnCanResizingItems"); return CanResize; }
        public void OnSelectedRowIndexChanged() { Log("OnSelectedRowIndexChanged"); }
        public void OnPrintInPreview(bool ACancel) { Log("OnPrintInPreview " + ACancel); }
        public void OnDateTimeIntervalChanged(int AInterval) { Log("OnDateTimeIntervalChanged " + AInterval); }
        public void OnPopupMenuGanntItem(bool AMoney, string ATaskKey) { Log("OnPopupMenuGanntItem " + AMoney + " " + ATaskKey); }
        public void OnDiagramTaskSelected(string ATaskKey) { Log("OnDiagramTaskSelected " + ATaskKey); }
        public void OnDiagramSelectionChanged() { Log("OnDiagramSelectionChanged"); }
        public void OnSomeItemsMouseEdited() { Log("OnSomeItemsMouseEdited"); }
        public void OnDiagramMouseDown(int AX, int AY) { Log("OnDiagramMouseDown"); }
        public void OnItemDeleted(string AKey) { Log("OnItemDeleted " + AKey); }
        public void DoEditRelation(string AFrom, string ATo, bool AExitIfExist) { Log("DoEditRelation " + AFrom + " " + ATo + " " + AExitIfExist); }
        public void DoCreateRelation() { Log("DoCreateRelation"); }
        public void DoIncLevel() { Log("DoIncLevel"); }
        public void DoDecLevel() { Log("DoDecLevel"); }
        public void DoDeleteItem() { Log("DoDeleteItem"); }

        public string DoCreateNewAction(string AParent)
        {
            Log("DoCreateNewAction " + AParent);
            string key = "new" + (++mNextKey);
            Gantt.AddTask("new", DateTime.Today.ToOADate(), DateTime.Today.AddDays(1).ToOADate(), key, key, AParent);
            // The task runs from today to tomorrow under AParent; OfficerName is left empty here,
            // while Host.AddTask fills it.
            Gantt.SetItemPropertyText(key, "OfficerName", "");
            return key;
        }
    }

    /// <summary>A window holding the plug-in, set up the way a host does it.</summary>
    public class Host : IDisposable
    {
        public readonly Form Form = new Form { Width = 1000, Height = 400 };
        public readonly HdrVPluginGantt Plugin = new HdrVPluginGantt { Dock = DockStyle.Fill };
        public readonly RecordingEvents Events = new RecordingEvents();
        public IGanttInterface Gantt { get { return Plugin; } }

        public Host()
        {
            Form.Controls.Add(Plugin);
            // Set before the recorder is registered, because DoCreateNewAction adds its task
            // through this reference.
            Events.Gantt = Plugin;
            Gantt.SetInterfaceEvents(Events);
            Gantt.Init();
            Gantt.AddColumn("id", "id", 5);
            Gantt.AddColumn("Text", "Text", 5);
            Form.Show();
            Gantt.SetSplitterPosition(300);
            // Lets the queued layout and paint messages run before a test starts.
            Pump();
        }

        /// <summary>Adds a task with the properties a host gives every task.</summary>
        public void AddTask(string AKey, DateTime AStart, DateTime AEnd, string AParent = "")
        {
            Gantt.AddTask(AKey, AStart.ToOADate(), AEnd.ToOADate(), AKey, "rec-" + AKey, AParent);
            Gantt.SetItemPropertyText(AKey, "id", AKey);
            Gantt.SetItemPropertyText(AKey, "OfficerName", "officer " + AKey);
        }

        /// <summary>A private member of the plug-in, such as one of its controls.</summary>
        public T Get<T>(string AName)
        {
            // A misspelt name makes GetField return null, so the call throws
            // NullReferenceException; a wrong T throws InvalidCastException.
            return (T)typeof(HdrVPluginGantt).GetField(AName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Plugin);
        }

        public Gantt Chart { get { return Get<Gantt>("GanttD"); } }
        public Gantt MoneyChart { get { return Get<Gantt>("GanttDMoney"); } }
        public GanttDataGrid Table { get { return Get<GanttDataGrid>("GanttDG"); } }

        public static void Pump()
        {
            // Five passes rather than one, so messages posted while an earlier batch was handled
            // are processed too.
            for (int i = 0; i < 5; i++) Application.DoEvents();
        }

        /// <summary>Calls a protected member of a control, as the window system does.</summary>
        public static void Call(Control AControl, string AMethod, params object[] AArgs)
        {
            // The method is matched on the runtime types of the arguments, so each argument needs
            // exactly the parameter's type, and a null argument fails at GetType.
            AControl.GetType().GetMethod(AMethod, BindingFlags.Instance | BindingFlags.NonPublic, null, AArgs.Select(a => a.GetType()).ToArray(), null)
                .Invoke(AControl, AArgs);
        }

        /// <summary>The chart painted into a bitmap.</summary>
        public static Bitmap Paint(Gantt AChart)
        {
            // The bitmap takes the chart's current size; the caller must dispose it.
            Bitmap bitmap = new Bitmap(AChart.Width, AChart.Height);
            AChart.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            return bitmap;
        }

        public void Dispose()
        {
            // Disposing the form also disposes the plug-in and its child controls.
            Form.Dispose();
        }
    }
}
