/*
 * Hosts two Gantt charts in a Hydra visual plug-in and keeps them in step. The main pair is GanttD
 * with GanttDG, and the second pair is GanttDMoney with GanttDGMoney. Host calls such as AddTask,
 * AddColumn and SetItemPropertyText write to both charts, and items are matched across charts by
 * the string in their "ind" property. Edits made in the main grid, new dependencies and keyboard
 * shortcuts go back to the host through the IGanttInterfaceEvents sink. The sink is set by
 * SetInterfaceEvents, which must run before any key reaches the form, because the key handlers
 * call the sink without a null check. Init resets the working hours to 0–24 and builds the default
 * calendars, while SetWorkTime only affects later calendar changes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using RemObjects.Hydra;
using RemObjects.Hydra.CrossPlatform;
using KS.Gantt;
using KS.Gantt.Calendars;

namespace GanttPlugin {
	[Plugin]
	[VisualPlugin]
	public partial class HdrVPluginGantt : VisualPlugin, IGanttInterface, IHYCrossPlatformInterface {
        /// <summary>
        /// Text that marks a self group's child group; GetChildsGroup compares child texts against
        /// it ordinally.
        /// </summary>
        private const String STR_GROUPOFCHILDS = "Дочерние задачи";

		Point p1, p2;
		AdjustableArrowCap bigArrow = new AdjustableArrowCap(5, 5);
        Point MDbClick = new Point(0, 0);
        String m_EditRelationFromAct = "", m_EditRelationToAct = "";

        BarFormatStyle mBFS;
		/// <summary>
		/// Null until SetInterfaceEvents runs; ganttDG_ItemUpdated checks for null, but
		/// FormKeyDown, FormKeyUp and Dependencies_ListChanged call it directly.
		/// </summary>
		IGanttInterfaceEvents m_InterfaceEvents;
		private TaskComp m_tc;
		private ResourceComp m_rc;
        private bool m_panelSplitterMove;
        private bool m_textFilterEnabled;
        /// <summary>
        /// Key of the column being edited; ganttDG_ItemUpdated reports it to the host as the
        /// changed column, with EndDate renamed to PlanedFinish.
        /// </summary>
        private String m_EditColumn;
        private bool m_FirstPrint;
        private bool m_PrintInPreview;
        private bool m_PreviewOpened;
        private int m_CurrentPrintPage;
        private int m_CurrentPrintRangePage;
        private int m_XNextDGPage;
        private int m_YNextDGPage;
        private ivcPrintParams m_PrintParams;
        private ivcGanttRestoreParams m_GanttRestoreParams;
        private int m_PrintedAreaHeight;
        private int m_PrintedAreaWidth;
        private bool m_DGPrinting;
        private int m_PageIndecesSize;
        private int m_TotalHeight;
        private bool m_OnePage;
        private int m_AllPrintedDGArea;
        /// <summary>
        /// -1 in both means no grid cell is recorded as having shown a hint.
        /// </summary>
        private int mLastHintShowedGridRow, mLastHintShowedGridColumn;
        private DateTime mLastStartDT, mLastEndDT, mLastStartDTMoney, mLastEndDTMoney;
        /// <summary>
        /// Bounds of the working day in hours; SetDefaultWorkDay reads them each time it adds a
        /// WorkingHour, so changing them only affects days configured afterwards.
        /// </summary>
        private double mStartWork;
        private double mEndWork;

        /// <summary>
        /// Main chart and grid: the only pair whose dependencies are watched, whose rows the keys
        /// move and whose edits are reported.
        /// </summary>
        private Gantt GanttD;
        private GanttDataGrid GanttDG;
        private TextBox tbFindText;
        private Panel panelFilterText;
        private Panel panelGantt;
        private Panel panelSplitter;
        private ImageList imList;
        /// <summary>
        /// Mirror pair that receives the same tasks and task columns; it is hidden at start and
        /// updated from the main chart.
        /// </summary>
        private Gantt GanttDMoney;
        private GanttDataGrid GanttDGMoney;
        private PrintDocument printGanttDocument;
        private PageSetupDialog pageganttSetupDialog;
        private PictureBox pbGanttPicture;
        private PrintDialog GanttPrintDialog;
        private PrintPreviewDialog GanttPrintPreviewDialog;
        private ToolTip HintControl;
        private Label lbDiagramBottomMessage;
        private System.Windows.Forms.Timer tmrEditRelation;
        private IContainer components = null;

		/// <summary>
		/// InitializeComponent has to run first, since every later line uses the controls it
		/// creates; the mirror pair starts hidden and the main pair visible.
		/// </summary>
		public HdrVPluginGantt() {
            InitializeComponent();
			m_InterfaceEvents = null;
			m_tc = new TaskComp();
			m_tc.Condition = TaskCondition.Default;

			m_rc = new ResourceComp();
			m_rc.Condition = ResourceCondition.Default;

            m_panelSplitterMove = false;
            pbGanttPicture.Visible = false;
            imList.Images.Clear();
         
            GanttDMoney.Visible = false;
            GanttDGMoney.Visible = false;

            GanttD.Visible = true;
            GanttDG.Visible = true;

            SetGrayTextFinder("Поиск");
            mLastHintShowedGridRow = -1;
            mLastHintShowedGridColumn = -1;

            mLastStartDT = DateTime.Now;
            mLastEndDT = DateTime.Now;
            mLastStartDTMoney = DateTime.Now;
            mLastEndDTMoney = DateTime.Now;

			SetGanttDefaults(GanttD, GanttDG);
            SetGanttDefaults(GanttDMoney, GanttDGMoney);

			mBFS = new BarFormatStyle();

            // KeyPreview lets the form's handlers see keys before the focused control does, so the
            // shortcuts below work whichever child has focus.
            KeyPreview = true;
            KeyDown += new KeyEventHandler(FormKeyDown);
            KeyUp += new KeyEventHandler(FormKeyUp);
		}

        /// <summary>
        /// Insert asks the host to create an item; with Shift held, the key of the selected grid
        /// item goes along, otherwise an empty string does. The key the host returns is looked up
        /// in GanttD and its row is selected.
        /// </summary>
        private void FormKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
            {
                String act = "";
                if (e.Shift)
                    act = GetSelectedItemInDG();
                String AKey = m_InterfaceEvents.DoCreateNewAction(act);
                GanttDG.Focus();
                GanttItem gi = GetItemByID(GanttD, AKey);
                if (gi != null)
                    GanttDG.SelectedRowIndex = gi.RowIndex;
                // The Text column is taken to be at index 1 when the id column is visible and at
                // index 0 otherwise; it is selected only if it is visible.
                int col = 0;
                if (GanttDG.TaskColumns.ColumnByKey("id").Visible)
                    col = 1;
                else
                    col = 0;
                if (GanttDG.TaskColumns.ColumnByKey("Text").Visible)
                    GanttDG.SelectedColumnIndex = col;
            }
        }

        /// <summary>
        /// Each shortcut is tested separately, and only those that set e.Handled stop the key from
        /// reaching the focused control.
        /// </summary>
        public void FormKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+Shift+Left calls DoIncLevel and Alt+Shift+Right calls DoDecLevel.
            if (e.KeyCode == Keys.Left && e.Alt && e.Shift)
            {
                m_InterfaceEvents.DoIncLevel();
                e.Handled = true;
            }
            if (e.KeyCode == Keys.Right && e.Alt && e.Shift)
            {
                m_InterfaceEvents.DoDecLevel();
                e.Handled = true;
            }
            if (e.KeyCode == Keys.Delete)
            {
                m_InterfaceEvents.DoDeleteItem();
                e.Handled = true;
            }
            // Ctrl+F is passed to the host as the marker text "%Ctrl+F%" through the filter-text
            // callback, not as real filter text.
            if ((e.KeyCode == Keys.F) && e.Control)
            {
                m_InterfaceEvents.OnFilterTextChanged("%Ctrl+F%");
                e.Handled = true;
            }
            // Alt+L creates a relation only when at least two items are selected in GanttD, and
            // the key is not marked handled.
            if (e.Alt && (e.KeyCode == Keys.L))
            {
                if (GanttD.SelectedItems.Count > 1)
                {
                    m_InterfaceEvents.DoCreateRelation();
                }
            }
            // Ctrl+Z is swallowed without any action, so the focused control never sees it.
            if ((e.KeyCode == Keys.Z) && (e.Control))
            {
                e.Handled = true;
            }
            // With the grid focused, the key still goes on to the grid; on the last row the
            // selection is first pulled back to MaxRowIndex - 1. Otherwise the selection moves
            // down one row here unless it is already at MaxRowIndex, and both controls repaint.
            if (e.KeyCode == Keys.Down)
            {
                if (GanttDG.Focused)
                {
                    if (GanttDG.SelectedRowIndex == GanttD.MaxRowIndex)
                        GanttDG.SelectedRowIndex = (GanttD.MaxRowIndex - 1);
                }
                else
                {
                    if (GanttDG.SelectedRowIndex != GanttD.MaxRowIndex)
                        GanttDG.SelectedRowIndex = (GanttDG.SelectedRowIndex + 1);
                    GanttD.Invalidate();
                    GanttDG.Invalidate();
                }
            }
            // Mirror of the Down case: a focused grid at row 0 is set to row 1 before it handles
            // the key, and any other focus moves the selection up one row unless it is already at
            // row 0.
            if (e.KeyCode == Keys.Up)
            {
                if (GanttDG.Focused)
                {
                    if (GanttDG.SelectedRowIndex == 0)
                        GanttDG.SelectedRowIndex = 1;
                }
                else
                {
                    if (GanttDG.SelectedRowIndex != 0)
                        GanttDG.SelectedRowIndex = (GanttDG.SelectedRowIndex - 1);
                    GanttD.Invalidate();
                    GanttDG.Invalidate();
                }
            }

        }

        /// <summary>
        /// Empties both charts so they stay in step.
        /// </summary>
        public void Clear()
        {
            GanttD.ClearData();
            GanttDMoney.ClearData();
        }

        /// <summary>
        /// Resets the hours to the full 0–24 day before building the calendars, so the default
        /// working days span the whole day whatever SetWorkTime stored earlier.
        /// </summary>
        public void Init()
        {
            mStartWork = 0;
            mEndWork = 24;
            InitDefaultCalendar(GanttD);
            InitDefaultCalendar(GanttDMoney);
        }

        /// <summary>
        /// Sets Monday to Friday as worked and Saturday and Sunday as non-worked on the chart's
        /// first calendar only.
        /// </summary>
        private void InitDefaultCalendar(Gantt AGanttD)
        {
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Friday, true);
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Monday, true);
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Thursday, true);
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Tuesday, true);
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Wednesday, true);
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Saturday, false);
            SetDefaultWorkDay(AGanttD.CalendarList[0], DayOfWeek.Sunday, false);
        }

        /// <summary>
        /// The int goes through GetDayOfWeekFromInt, and the day is set on the first calendar of
        /// both charts using the current mStartWork and mEndWork.
        /// </summary>
        public void SetWorkDayOfWeek(int ADay, bool AWorked)
        {
            DayOfWeek day = GetDayOfWeekFromInt(ADay);
            SetDefaultWorkDay(GanttD.CalendarList[0], day, AWorked);
            SetDefaultWorkDay(GanttDMoney.CalendarList[0], day, AWorked);
        }

        /// <summary>
        /// Only stores the bounds. For example, SetWorkTime(9, 18) followed by SetWorkDayOfWeek for
        /// one day gives that day 9–18 hours, while the other days keep the hours they had.
        /// </summary>
        public void SetWorkTime(double AStartTime, double AEndTime)
        {
            mStartWork = AStartTime;
            mEndWork = AEndTime;
        }

        /// <summary>
        /// Clearing first makes repeated calls replace a day's hours instead of adding to them; a
        /// non-worked day is left with no hours at all.
        /// </summary>
        private void SetDefaultWorkDay(Calendar ACal, DayOfWeek ADay, bool AWorked)
        {
            ACal.WorkingDays.ClearWorkingHours(ADay);
            ACal.SetWorkingDay(ADay, AWorked);
            if (AWorked) ACal.AddWorkingHour(ADay, new WorkingHour(mStartWork, mEndWork));
        }

        public void SetInterfaceEvents(IGanttInterfaceEvents AInterfaceEvents)
        {
            m_InterfaceEvents = AInterfaceEvents;
        }

        public void DoTestFunc(String AParam)
        {
        }

        /// <summary>
        /// Linear search that compares each item's "ind" property as a string, ordinally and
        /// case-sensitively. Tasks are searched before groups, so a task wins if both share a key.
        /// A null or empty key, or no match, returns null.
        /// </summary>
        public GanttItem GetItemByID(Gantt AGanttD, String AItemID)
        {
            int i;
            if (AItemID != null)
            {
                if (AItemID != "")
                {
                    for (i = 0; i < AGanttD.Tasks.Count; i++)
                    {
                        if (AGanttD.Tasks[i].GetProperty("ind") != null)
                        {
                            if (AGanttD.Tasks[i].GetProperty("ind").ToString().Equals(AItemID, StringComparison.Ordinal))
                            {
                                return AGanttD.Tasks[i];
                            }
                        }
                    }
                    for (i = 0; i < AGanttD.Groups.Count; i++)
                    {
                        if (AGanttD.Groups[i].GetProperty("ind") != null)
                        {
                            if (AGanttD.Groups[i].GetProperty("ind").ToString().Equals(AItemID, StringComparison.Ordinal))
                            {
                                return AGanttD.Groups[i];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A task's self group is its parent when the parent's Text equals the task's Text exactly.
        /// ATask must not be null, because ParentItem is read on it directly.
        /// </summary>
        public GroupItem GetSelfGroup(TaskItem ATask)
        {
            if (ATask.ParentItem != null)
            {
                if (ATask.ParentItem.Text.Equals(ATask.Text, StringComparison.Ordinal))
                    return ATask.ParentItem;
            }
            return null;
        }

        /// <summary>
        /// Returns the first direct child of the self group whose Text equals STR_GROUPOFCHILDS.
        /// That child must be a GroupItem, or the cast throws.
        /// </summary>
        public GroupItem GetChildsGroup(TaskItem ATask)
        {
            GroupItem gi;
            int i;
            gi = GetSelfGroup(ATask);
            if (gi != null)
            {
                for (i = 0; i < gi.ChildCount; i++)
                {
                    if (gi.ChildItems[i].Text.Equals(STR_GROUPOFCHILDS, StringComparison.Ordinal))
                        return (GroupItem)gi.ChildItems[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same test as GetSelfGroup, but a null task gives false instead of throwing.
        /// </summary>
        public bool HasSelfGroup(TaskItem Task)
        {
            if (Task != null)
            {
                if (Task.ParentItem != null)
                {
                    if (Task.ParentItem.Text.Equals(Task.Text, StringComparison.Ordinal))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a task into a group so it can take children. The group gets the task's text, is
        /// attached under the task's parent, copies the task's properties XML and uses image index
        /// 1. The task is then removed from Tasks.
        /// </summary>
        private GroupItem ConvertActionToGroup(Gantt AGanttD, TaskItem ATask)
        {
            var group = AGanttD.AddGroup(ATask.Text);
            if (ATask.ParentItem != null)
            {
                ATask.ParentItem.AddChild(group);
            }
            group.SetPropertiesXML(ATask.GetPropertiesXML());
            group.ImageIndex = 1;
            AGanttD.Tasks.Remove(ATask);
            return group;
        }

        /// <summary>
        /// Dates arrive as OLE Automation doubles, where the fractional part is the time of day
        /// (x.5 is noon). The end date is stored as EndDate and also as the PlanedFinish and
        /// PlanedFinishTime properties.
        /// </summary>
        public String AddTaskG(Gantt AGanttD, GanttDataGrid AGanttDG, String ATaskName, double AStartDate, double AEndDate,
            String AKey, String ARecordID, String AParentTaskKey) {
            GanttItem parent = GetItemByID(AGanttD, AParentTaskKey);
            TaskItem nitem = new TaskItem();
            // Subscribed before the task joins the chart, so any dependency added to it later
            // reaches Dependencies_ListChanged.
            nitem.Dependencies.ListChanged += new ListChangedEventHandler(Dependencies_ListChanged);
            DateTime d1 = DateTime.FromOADate(AStartDate);
            DateTime d2 = DateTime.FromOADate(AEndDate);
            nitem.Text = ATaskName;
            nitem.StartDate = d1;
            nitem.EndDate = d2;
            nitem.SetProperty("PlanedFinish", d2);
            nitem.SetProperty("PlanedFinishTime", d2);
            nitem.SetProperty("ind", AKey);
            nitem.SetProperty("recordid", ARecordID);
            nitem.EndDateRule = DateRules.Free;
            nitem.StartDateRule = DateRules.Free;
            nitem.RowIndex = 0;
            nitem.ImageIndex = 0;
            AGanttD.AddTask(nitem);
            // A parent key that matches nothing leaves the task at top level. A parent that is a
            // task is first converted to a group, and layout is suspended while the child is
            // attached.
            if (parent != null)
            {
                if (parent is GroupItem)
                {
                    GroupItem group = parent as GroupItem;
                    AGanttD.SuspendItemLayout();
                    group.AddChild(nitem);
                    AGanttD.ResumeItemLayout();
                }
                else
                {
                    AGanttD.SuspendItemLayout();
                    GroupItem group = ConvertActionToGroup(AGanttD, parent as TaskItem);
                    group.AddChild(nitem);
                    AGanttD.ResumeItemLayout();
                }
            }
            // Returns the caller's key unchanged; the chart does not assign keys.
            return AKey;
        }

        /// <summary>
        /// Only the main chart's tasks match the sender, so money-chart tasks never report from
        /// here. The plug-in's own relations carry a Tag and stay; a dependency added without one
        /// is taken out again at once and passed to the host through DoEditRelation. The owning
        /// task is the relation's "to" side and the listed task its "from" side. Both keys are
        /// read before RemoveAt, and the search stops at the first owning task.
        /// </summary>
        private void Dependencies_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                for (int i = 0; i < GanttD.Tasks.Count; i++)
                {
                    if (sender.Equals(GanttD.Tasks[i].Dependencies))
                    {
                        String ATo = GanttD.Tasks[i].GetProperty("ind").ToString();
                        String AFrom = GanttD.Tasks[i].Dependencies[e.NewIndex].Task.GetProperty("ind").ToString();
                        if (GanttD.Tasks[i].Dependencies[e.NewIndex].Tag == null)
                        {
                            GanttD.Tasks[i].Dependencies.RemoveAt(e.NewIndex);
                            m_InterfaceEvents.DoEditRelation(AFrom, ATo, true);
                        }
                        return;
                    }
                }
            }
        }

		/// <summary>
		/// Each chart gets its own TaskItem with the same key, the mirror chart first; the result
		/// is the main chart's, which equals AKey.
		/// </summary>
		public String AddTask(String ATaskName, double AStartDate, double AEndDate,
            String AKey, String ARecordID, String AParentTaskKey) {
            AddTaskG(GanttDMoney, GanttDGMoney, ATaskName, AStartDate, AEndDate, AKey, ARecordID, AParentTaskKey);
            return AddTaskG(GanttD, GanttDG, ATaskName, AStartDate, AEndDate, AKey, ARecordID, AParentTaskKey);
        }

		/// <summary>
		/// AType codes: 1 date, 2 time, 3 list, 4 checkbox, 5 edit, 6 time span, 7 date-time; any
		/// other value gives a column that cannot be edited. Returns "" when the grid does not
		/// create the column.
		/// </summary>
		private String AddColumnG(GanttDataGrid AGanttDG, String AKey, String ACaption, int AType)
		{
			GanttDataColumn col = AGanttDG.TaskColumns.Add(AKey, ACaption);
			if (col == null) return "";
			switch (AType)
			{
				case 1:
					col.EditType = GanttEditTypes.Date;
					col.DisplayFormatString = "d";
					col.EditFormatString = "yyyy.MM.dd";
					break;
				case 2:
					col.EditType = GanttEditTypes.Time;
					col.DisplayFormatString = "t";
					col.EditFormatString = "HH:mm";
					break;
				case 3:
					col.EditType = GanttEditTypes.List;
					break;
				case 4:
					col.EditType = GanttEditTypes.CheckBox;
					break;
				case 5:
					col.EditType = GanttEditTypes.Edit;
					break;
                case 6:
                    col.EditType = GanttEditTypes.TimeSpan;
                    col.DisplayFormatString = "d";
                    col.EditFormatString = "dd дней";
                    break;
                case 7:
                    col.EditType = GanttEditTypes.DateTime;
                    break;
				default:
					col.EditType = GanttEditTypes.None;
					break;
			}
			col.ShowValueForTaskItem = true;
			col.ShowValueForGroupItem = true;
			col.ShowValueForMilestone = true;
			col.ShowValueForResourceItem = false;
            // The id column is always read-only; Text is 150 wide and every other column 105.
            col.CanEdit = (AKey != "id");
            if (AKey == "Text")
                col.Width = 150;
            else
                col.Width = 105;
			return AKey;
		}

		/// <summary>
		/// Adds the column to both grids so task rows show the same fields; the main grid's result
		/// is returned.
		/// </summary>
		public String AddColumn(String AKey, String ACaption, int AType) {
            AddColumnG(GanttDGMoney, AKey, ACaption, AType);
            return AddColumnG(GanttDG, AKey, ACaption, AType);
        }

        /// <summary>
        /// Unlike task columns, these also show values for resource items. Date and time types both
        /// display "yyyy.MM.dd HH:mm" and have no edit format, and width and CanEdit keep the
        /// grid's defaults.
        /// </summary>
        public String AddResourceColumnG(GanttDataGrid AGanttDG, String AKey, String ACaption, int AType)
        {
            GanttDataColumn col = AGanttDG.ResourceColumns.Add(AKey, ACaption);
            if (col == null) return "";
            switch (AType)
            {
                case 1:
                    col.EditType = GanttEditTypes.Date;
                    col.DisplayFormatString = "yyyy.MM.dd HH:mm";
                    break;
                case 2:
                    col.EditType = GanttEditTypes.Time;
                    col.DisplayFormatString = "yyyy.MM.dd HH:mm";
                    break;
                case 3:
                    col.EditType = GanttEditTypes.List;
                    break;
                case 4:
                    col.EditType = GanttEditTypes.CheckBox;
                    break;
                case 5:
                    col.EditType = GanttEditTypes.Edit;
                    break;
                case 6:
                    col.EditType = GanttEditTypes.TimeSpan;
                    col.DisplayFormatString = "h";
                    break;
                case 7:
                    col.EditType = GanttEditTypes.DateTime;
                    break;
                default:
                    col.EditType = GanttEditTypes.None;
                    break;
            }
            col.ShowValueForTaskItem = true;
            col.ShowValueForGroupItem = true;
            col.ShowValueForMilestone = true;
            col.ShowValueForResourceItem = true;
            return AKey;
        }

        /// <summary>
        /// Resource columns are added to one grid only: this method targets the main grid and the
        /// next one targets the mirror grid.
        /// </summary>
        public String AddResourceColumn(String AKey, String ACaption, int AType)
        {
            return AddResourceColumnG(GanttDG, AKey, ACaption, AType);
        }

        public String AddResourceMoneyColumn(String AKey, String ACaption, int AType)
        {
            return AddResourceColumnG(GanttDGMoney, AKey, ACaption, AType);
        }

        /// <summary>
        /// AColDGType 0 selects main task columns, 1 main resource columns and 2 mirror resource
        /// columns; any other value, or an unknown key, changes nothing. Mirror task columns cannot
        /// be reached here.
        /// </summary>
        public void SetColumnParams(int AColDGType, String AKey, bool AAutoMinWidth, bool ACanEdit, int AMinWidth, int AWidth)
        {
            GanttDataColumn col;
            switch (AColDGType)
            {
                case 0: col = GanttDG.TaskColumns.ColumnByKey(AKey); break;
                case 1: col = GanttDG.ResourceColumns.ColumnByKey(AKey); break;
                case 2: col = GanttDGMoney.ResourceColumns.ColumnByKey(AKey); break;
                default: return;
            }
            if (col != null)
            {
                col.AutoMinWidth = AAutoMinWidth;
                col.CanEdit = ACanEdit;
                col.MinWidth = AMinWidth;
                col.Width = AWidth;
            }
        }

        /// <summary>
        /// Converts the item kind to the code sent to the host: 0 task, 1 group, 2 milestone, -1
        /// anything else.
        /// </summary>
        private int GetGanttItemType(GanttItem AItem)
        {
            switch (AItem.ItemType)
            {
                case GanttItemType.Task: return 0;
                case GanttItemType.Group: return 1;
                case GanttItemType.Milestone: return 2;
                default: return -1;
            }
        }

        /// <summary>
        /// Copies one edited field from the main chart to the mirror chart, only when both keys are
        /// non-empty and GetViewMode returns 1.
        /// </summary>
        private void SynchronizeMoneyDiagram(String AKey, int AItemType, String AColumnKey)
        {
            GanttItem SourceItem = null;
            GanttItem DestItem = null;
            if (AKey != null)
                if (AColumnKey != null)
                    if (AKey != "")
                        if (AColumnKey != "")
                            if (GetViewMode() == 1)
                            {
                                SourceItem = GetItemByID(GanttD, AKey);
                                DestItem = GetItemByID(GanttDMoney, AKey);
                                // Each else belongs to the nearest column-key test, so the whole
                                // chain runs only when DestItem exists. StartDate and StartTime
                                // both copy StartDate, the two planned-finish keys copy EndDate,
                                // and any other key is copied as a property.
                                if (DestItem != null)
                                if (AColumnKey.Equals("Text", StringComparison.Ordinal))
                                    DestItem.Text = SourceItem.Text;
                                else
                                if (AColumnKey.Equals("StartDate", StringComparison.Ordinal) || AColumnKey.Equals("StartTime", StringComparison.Ordinal))
                                    DestItem.StartDate = SourceItem.StartDate;
                                else
                                if (AColumnKey.Equals("PlanedFinish", StringComparison.Ordinal) || AColumnKey.Equals("PlanedFinishTime", StringComparison.Ordinal))
                                    DestItem.EndDate = SourceItem.EndDate;
                                else
                                    DestItem.SetProperty(AColumnKey, SourceItem.GetProperty(AColumnKey));
                            }
        }

        /// <summary>
        /// The mirror chart is updated before the host is told, so it already holds the new value
        /// during OnItemUpdated. Items without an "ind" property are not reported.
        /// </summary>
        private void ganttDG_ItemUpdated(object sender, GanttItemEventArgs e)
        {
            String ColumnKey;
            if (m_InterfaceEvents != null)
                if (e.Item != null)
                {
                    ColumnKey = m_EditColumn;
                    if (ColumnKey == "EndDate")
                        ColumnKey = "PlanedFinish";
                    if (e.Item.GetProperty("ind") != null)
                    {
                        SynchronizeMoneyDiagram(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), ColumnKey);
                        m_InterfaceEvents.OnItemUpdated(e.Item.GetProperty("ind").ToString(),
                            GetGanttItemType(e.Item), ColumnKey);
                        // A change to the start date or time is reported again as a PlanedFinish
                        // change.
                        if ((ColumnKey == "StartDate") || (ColumnKey == "StartTime"))
                            m_InterfaceEvents.OnItemUpdated(e.Item.GetProperty("ind").ToString(), GetGanttItemType(e.Item), "PlanedFinish");
                    }
                }
        }

        /// <summary>
        /// Writes host-supplied text to the same item in both charts and does nothing unless the
        /// item exists in both. A null text becomes "".
        /// </summary>
        public void SetItemPropertyText(String AKey, String APropertyKey, String AText)
        {
            GanttItem SourceItem = GetItemByID(GanttD, AKey);
            GanttItem DestItem = GetItemByID(GanttDMoney, AKey);
            TaskItem SourceTask, DestTask;
            if (SourceItem != null && APropertyKey != null && DestItem != null)
                if (APropertyKey.Equals("Text", StringComparison.Ordinal))
                {
                    if (AText == null)
                        SourceItem.Text = "";
                    else
                        SourceItem.Text = AText;
                    DestItem.Text = SourceItem.Text;
                }
                else
                    if (APropertyKey.Equals("PercentDone", StringComparison.Ordinal))
                    {
                        if ((SourceItem is TaskItem) && (DestItem is TaskItem))
                        {
                            SourceTask = SourceItem as TaskItem;
                            DestTask = DestItem as TaskItem;
                            if (AText == null)
                            {
                                SourceTask.PercentDone = 0;
                                SourceTask.SetProperty(APropertyKey, "");
                                DestTask.SetProperty(APropertyKey, "");
                            }
                            else
                            {
                                SourceTask.PercentDone = Convert.ToDouble(AText) / 100;
                                SourceTask.SetProperty(APropertyKey, AText);
                                DestTask.SetProperty(APropertyKey, AText);
                            }
                            DestTask.PercentDone = SourceTask.PercentDone;
                        }
                    }
                    else
                        if (APropertyKey.Equals("Duration", StringComparison.Ordinal))
                        {
                        }
                        else
                            if (AText == null)
                            {
                                SourceItem.SetProperty(APropertyKey, "");
                                DestItem.SetProperty(APropertyKey, "");
                            }
                            else
                            {
                                SourceItem.SetProperty(APropertyKey, AText);
                                DestItem.SetProperty(APropertyKey, AText);
                            }
        }

        /// <summary>
        /// Sets the same boolean property on the item in both charts, and only when both exist.
        /// </summary>
        public void SetItemPropertyBoolean(String AKey, String APropertyKey, Boolean AValue)
        {
            GanttItem SourceItem = GetItemByID(GanttD, AKey);
            GanttItem DestItem = GetItemByID(GanttDMoney, AKey);
            if (SourceItem != null && APropertyKey != null && DestItem != null)
            {
                SourceItem.SetProperty(APropertyKey, AValue);
                DestItem.SetProperty(APropertyKey, AValue);
            }
        }

        /// <summary>
        /// Averages the direct children with equal weight and recurses into subgroups. For example,
        /// tasks at 0.5 and 1.0 plus a subgroup averaging 0.3 give (0.5 + 1.0 + 0.3) / 3 = 0.6.
        /// Children that are neither tasks nor groups add 0 but still count, and an empty group
        /// gives 0.
        /// </summary>
        private double GetGroupPercentDone(GroupItem AGroup)
        {
            double AResult = 0;
            GanttItem Item;
            GanttItem[] GIArray = AGroup.ChildItems;
            for (int i = 0; i < GIArray.Length; i++)
            {
                Item = GIArray[i];
                if (Item is TaskItem)
                {
                    AResult += ((TaskItem)Item).PercentDone;
                }
                else
                    if (Item is GroupItem)
                    {
                        AResult += GetGroupPercentDone((GroupItem)Item);
                    }
            }
            if (AGroup.ChildCount > 0) AResult = AResult / AGroup.ChildCount;
            return AResult;
        }

    }
}
