// Part of the stand-in for the chart control library KS.Gantt (see Items.cs): the chart control. It keeps
// the items, lays them out in rows, maps dates to x, paints a plain header, bars and relation lines, and
// lets the mouse select, move and resize bars and, with Shift, draw a relation from one bar to another.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using CalendarWeekRule = System.Globalization.CalendarWeekRule;
using CultureInfo = System.Globalization.CultureInfo;
using System.Linq;
using System.Windows.Forms;
using KS.Gantt.Calendars;

namespace KS.Gantt
{
    public class Gantt : UserControl, ISupportInitialize
    {
        public enum ViewModes { TaskView, ResourceView }
        public enum ZoomLevels { Minutes }
        public enum ResourceViewFilters { ShowAll }
        public enum ItemTextDisplayModes { Left }
        public enum TooltipDisplayOptions { Item, OnItems }

        public delegate void ItemClickEventHandler(object sender, GanttItemMouseEventArgs e);
        public delegate void ItemSelectedEventHandler(object sender, GanttItemCancelEventArgs e);
        public delegate void SelectionChangedEventHandler(object sender);
        public delegate string ItemTooltipEventHandler(object sender, GanttItemEventArgs e);
        public delegate void DeletingItemEventHandler(object sender, GanttItemCancelEventArgs e);
        public delegate void AfterDrawItemEventHandler(object sender, GanttItemDrawEventArgs e);
        public delegate void BeforeDrawRelationEventHandler(object sender, GanttRelationDrawEventArgs e);
        public delegate void BeforeMovingItemsEventHandler(object sender, GanttCancelEventArgs e);
        public delegate void BeforeResizingItemsEventHandler(object sender, GanttCancelEventArgs e);

        public event ItemClickEventHandler ItemClick;
        public event ItemSelectedEventHandler ItemSelected;
        public event SelectionChangedEventHandler SelectionChanged;
        public event ItemTooltipEventHandler ItemTooltip;
        public event DeletingItemEventHandler DeletingItem;
        public event AfterDrawItemEventHandler AfterDrawItem;
        public event BeforeDrawRelationEventHandler BeforeDrawRelation;
        public event BeforeMovingItemsEventHandler BeforeMovingItems;
        public event BeforeResizingItemsEventHandler BeforeResizingItems;
        public event EventHandler ItemsMoved;
        public event EventHandler ItemsResized;
        /// <summary>Raised when the rows or the vertical scroll change; a linked table repaints.</summary>
        internal event EventHandler RowsChanged;

        /// <summary>Top-level tasks and groups in row order.</summary>
        internal readonly List<GanttItem> Roots = new List<GanttItem>();
        private List<GanttItem> mRows = new List<GanttItem>();
        private int mSuspend, mScrollOffsetY, mRowHeight = 24;
        private DateTime mStartDate = DateTime.Today.AddDays(-7), mEndDate = DateTime.Today.AddDays(21);
        private ViewModes mViewMode;
        private bool mShowWeeks;
        // The chart sits in a host's window, which need not be the active form.
        private readonly ToolTip mToolTip = new ToolTip { ShowAlways = true };
        private GanttItem mTipItem, mDragItem;
        private TaskItem mLinkItem;
        private bool mDragResize, mDragging;
        private Point mDragStart;
        private Dictionary<GanttItem, DateTime[]> mDragOrigin;

        private BackgroundStyle mBarAreaFormatStyle, mHeaderBackgroundStyle;
        private BarFormatStyle mDefaultBarFormatStyle, mDefaultGroupLineStyle, mDimmedBarFormatStyle, mResourceBarStyle;
        private LineStyle mGridLineStyle, mTodayLineStyle;
        private HeaderFormatStyle mWeekendFormatStyle, mHourFormatStyle, mMinuteFormatStyle, mMonthFormatStyle, mWeekFormatStyle, mYearFormatStyle;

        public Gantt()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            Tasks = new GanttItemCollection<TaskItem>(this);
            Groups = new GanttItemCollection<GroupItem>(this);
            Resources = new GanttItemCollection<ResourceItem>(this);
            SelectedItems = new SelectedItemCollection(this);
            CalendarList = new List<Calendar> { new Calendar { Text = "Standard" } };
            DefaultCalendar = CalendarList[0];
            HeaderManager = new GanttHeaderManager(this);
            BarHeight = 16;
            AllowZoom = true;
            SetDefaultStyles();
        }

        public GanttItemCollection<TaskItem> Tasks { get; private set; }
        public GanttItemCollection<GroupItem> Groups { get; private set; }
        public GanttItemCollection<ResourceItem> Resources { get; private set; }
        public SelectedItemCollection SelectedItems { get; private set; }
        public List<Calendar> CalendarList { get; private set; }
        public Calendar DefaultCalendar { get; private set; }
        public GanttHeaderManager HeaderManager { get; private set; }

        public int BarHeight { get; set; }
        public TooltipDisplayOptions BarTooltips { get; set; }
        public bool ShowIcons { get; set; }
        public bool ShowWorkingHours { get; set; }
        public bool AllowItemAddNew { get; set; }
        public bool AllowZoom { get; set; }
        public ImageList GanttItemImages { get; set; }
        public string WeekPrefix { get; set; }
        public string DurationSuffix { get; set; }
        public bool TodayLineVisible { get; set; }
        public bool MinMaxLinesVisible { get; set; }
        public bool GridLines { get; set; }
        public ItemTextDisplayModes ItemTextDisplay { get; set; }
        public TaskItem.DurationTypes DefaultDurationType { get; set; }
        public TaskItem.TaskTypes DefaultTaskType { get; set; }
        public ZoomLevels MaxZoomLevel { get; set; }
        public ResourceViewFilters ResourceViewFilter { get; set; }
        public Granularities Granularity { get; set; }
        public int MaxUndoLevels { get; set; }
        public Size PercentBarDeflate { get; set; }

        public LineStyle RelationLineStyle { get; private set; }
        public LineStyle MinMaxLineStyle { get; private set; }
        public HeaderFormatStyle DayFormatStyle { get; private set; }
        // Styles given by the designer's resources may be null; a null keeps a usable default.
        public BackgroundStyle BarAreaFormatStyle { get { return mBarAreaFormatStyle; } set { mBarAreaFormatStyle = value ?? new BackgroundStyle(); } }
        public BackgroundStyle HeaderBackgroundStyle { get { return mHeaderBackgroundStyle; } set { mHeaderBackgroundStyle = value ?? new BackgroundStyle(SystemColors.Control); } }
        public BarFormatStyle DefaultBarFormatStyle { get { return mDefaultBarFormatStyle; } set { mDefaultBarFormatStyle = value ?? new BarFormatStyle(); } }
        public BarFormatStyle DefaultGroupLineStyle { get { return mDefaultGroupLineStyle; } set { mDefaultGroupLineStyle = value ?? GroupStyle(); } }
        public BarFormatStyle DimmedBarFormatStyle { get { return mDimmedBarFormatStyle; } set { mDimmedBarFormatStyle = value ?? new BarFormatStyle(); } }
        public BarFormatStyle ResourceBarStyle { get { return mResourceBarStyle; } set { mResourceBarStyle = value ?? new BarFormatStyle(); } }
        public LineStyle GridLineStyle { get { return mGridLineStyle; } set { mGridLineStyle = value ?? new LineStyle(Color.Gainsboro); } }
        public LineStyle TodayLineStyle { get { return mTodayLineStyle; } set { mTodayLineStyle = value ?? new LineStyle(Color.Red); } }
        public HeaderFormatStyle WeekendFormatStyle { get { return mWeekendFormatStyle; } set { mWeekendFormatStyle = value ?? WeekendStyle(); } }
        public HeaderFormatStyle HourFormatStyle { get { return mHourFormatStyle; } set { mHourFormatStyle = value ?? new HeaderFormatStyle(); } }
        public HeaderFormatStyle MinuteFormatStyle { get { return mMinuteFormatStyle; } set { mMinuteFormatStyle = value ?? new HeaderFormatStyle(); } }
        public HeaderFormatStyle MonthFormatStyle { get { return mMonthFormatStyle; } set { mMonthFormatStyle = value ?? new HeaderFormatStyle(); } }
        public HeaderFormatStyle WeekFormatStyle { get { return mWeekFormatStyle; } set { mWeekFormatStyle = value ?? new HeaderFormatStyle(); } }
        public HeaderFormatStyle YearFormatStyle { get { return mYearFormatStyle; } set { mYearFormatStyle = value ?? new HeaderFormatStyle(); } }

        private static BarFormatStyle GroupStyle()
        {
            BarFormatStyle style = new BarFormatStyle();
            style.BackgroundStyle.Color = Color.Black;
            return style;
        }

        private static HeaderFormatStyle WeekendStyle()
        {
            HeaderFormatStyle style = new HeaderFormatStyle();
            style.BackgroundStyle.Color = Color.FromArgb(240, 240, 240);
            return style;
        }

        public void SetDefaultStyles()
        {
            RelationLineStyle = new LineStyle(Color.Black);
            MinMaxLineStyle = new LineStyle(Color.LightGray);
            DayFormatStyle = new HeaderFormatStyle();
            BarAreaFormatStyle = HeaderBackgroundStyle = null;
            DefaultBarFormatStyle = DefaultGroupLineStyle = DimmedBarFormatStyle = ResourceBarStyle = null;
            GridLineStyle = TodayLineStyle = null;
            WeekendFormatStyle = HourFormatStyle = MinuteFormatStyle = MonthFormatStyle = WeekFormatStyle = YearFormatStyle = null;
            Invalidate();
        }

        public void BeginInit() { }
        public void EndInit() { }

        public ViewModes ViewMode
        {
            get { return mViewMode; }
            set { mViewMode = value; ItemsChanged(); }
        }

        public DateTime StartDate
        {
            get { return mStartDate; }
            set { mStartDate = value; Invalidate(); }
        }

        public DateTime EndDate
        {
            get { return mEndDate; }
            set { mEndDate = value; Invalidate(); }
        }

        public int RowHeight
        {
            get { return mRowHeight; }
            set { mRowHeight = value; ItemsChanged(); }
        }

        public bool ShowWeeks
        {
            get { return mShowWeeks; }
            set { mShowWeeks = value; ItemsChanged(); }
        }

        /// <summary>0 or negative: how far the rows are scrolled up; kept between the last page and 0.</summary>
        public int ScrollOffsetY
        {
            get { return mScrollOffsetY; }
            set
            {
                int offset = ClampScroll(value);
                if (offset == mScrollOffsetY) return;
                mScrollOffsetY = offset;
                RowsMoved();
            }
        }

        private int ClampScroll(int AOffset)
        {
            return Math.Max(Math.Min(0, Height - TotalHeight()), Math.Min(0, AOffset));
        }

        /// <summary>Repaints the chart and its linked table.</summary>
        internal void RowsMoved()
        {
            Invalidate();
            if (RowsChanged != null) RowsChanged(this, EventArgs.Empty);
        }

        /// <summary>The earliest start of the tasks; the shown start when there are none.</summary>
        public DateTime MinDate
        {
            get { return Tasks.Count == 0 ? StartDate : Tasks.Min(t => t.StartDate); }
        }

        /// <summary>The latest end of the tasks; the shown end when there are none.</summary>
        public DateTime MaxDate
        {
            get { return Tasks.Count == 0 ? EndDate : Tasks.Max(t => t.EndDate); }
        }

        public int MaxRowIndex { get { return mRows.Count - 1; } }

        /// <summary>The height of the whole chart: the header and all rows.</summary>
        public int TotalHeight()
        {
            return HeaderManager.Height + mRows.Count * RowHeight;
        }

        public GanttItem ItemByRowIndex(int ARowIndex)
        {
            return ARowIndex >= 0 && ARowIndex < mRows.Count ? mRows[ARowIndex] : null;
        }

        public TaskItem AddTask(TaskItem ATask)
        {
            if (!Tasks.Contains(ATask)) Tasks.Add(ATask);
            else if (ATask.Parent == null && !Roots.Contains(ATask))
            {
                Roots.Add(ATask);
                ItemsChanged();
            }
            return ATask;
        }

        public GroupItem AddGroup(string AText)
        {
            GroupItem group = new GroupItem();
            group.Text = AText;
            Groups.Add(group);
            return group;
        }

        public void AddResource(ResourceItem AResource)
        {
            Resources.Add(AResource);
        }

        public void ClearData()
        {
            SuspendItemLayout();
            Tasks.Clear();
            Groups.Clear();
            Resources.Clear();
            Roots.Clear();
            ResumeItemLayout();
        }

        internal Calendar FindCalendar(string AKey)
        {
            return AKey == null ? null : CalendarList.FirstOrDefault(c => c.Key == AKey);
        }

        /// <summary>Asks DeletingItem before an item leaves Tasks or Groups; false when a handler cancels.</summary>
        internal bool Deleting(GanttItem AItem)
        {
            GanttItemCancelEventArgs args = new GanttItemCancelEventArgs(AItem);
            if (DeletingItem != null) DeletingItem(this, args);
            return !args.Cancel;
        }

        /// <summary>Takes an item out of the chart: out of its parent, the selection, the relations and assignments.</summary>
        internal void Detach(GanttItem AItem)
        {
            SuspendItemLayout();
            Roots.Remove(AItem);
            if (AItem.Parent != null) AItem.Parent.Children.Remove(AItem);
            AItem.Parent = null;
            SelectedItems.Remove(AItem);
            foreach (TaskItem task in Tasks)
            {
                task.Dependencies.RemoveTask(AItem as TaskItem);
                task.Resources.RemoveAll(r => r.Resource == AItem);
            }
            GroupItem group = AItem as GroupItem;
            if (group != null)
                foreach (GanttItem child in group.Children.ToList())
                {
                    if (child is TaskItem) Tasks.Remove((TaskItem)child);
                    else if (child is GroupItem) Groups.Remove((GroupItem)child);
                }
            AItem.Owner = null;
            ResumeItemLayout();
        }

        /// <summary>After a sort, the sorted kind of item takes the sorted order within each parent.</summary>
        internal void ItemsSorted<T>(IList<T> ASorted) where T : GanttItem
        {
            foreach (List<GanttItem> siblings in new[] { Roots }.Concat(Groups.Select(g => g.Children)))
            {
                List<int> slots = Enumerable.Range(0, siblings.Count).Where(i => siblings[i] is T).ToList();
                List<GanttItem> sorted = slots.Select(i => siblings[i]).OrderBy(item => ASorted.IndexOf((T)item)).ToList();
                for (int k = 0; k < slots.Count; k++) siblings[slots[k]] = sorted[k];
            }
            ItemsChanged();
        }

        public void SuspendItemLayout()
        {
            mSuspend++;
        }

        public void ResumeItemLayout()
        {
            if (mSuspend > 0) mSuspend--;
            if (mSuspend == 0) AutoArrangeRows();
        }

        internal void ItemsChanged()
        {
            if (mSuspend == 0) AutoArrangeRows();
        }

        /// <summary>Lays out the rows: the task tree in the task view, each resource and its tasks in the resource view.</summary>
        public void AutoArrangeRows()
        {
            List<GanttItem> rows = new List<GanttItem>();
            if (ViewMode == ViewModes.TaskView)
                AddRows(rows, Roots);
            else
                foreach (ResourceItem resource in Resources.Where(r => r.Visible))
                {
                    rows.Add(resource);
                    if (resource.IsExpanded) rows.AddRange(resource.AssignedTasks.Where(t => t.Visible));
                }
            foreach (GanttItem item in Tasks.Concat<GanttItem>(Groups).Concat(Resources)) item.RowIndex = -1;
            for (int i = 0; i < rows.Count; i++) rows[i].RowIndex = i;
            mRows = rows;
            mScrollOffsetY = ClampScroll(mScrollOffsetY);
            RowsMoved();
        }

        private static void AddRows(List<GanttItem> ARows, IEnumerable<GanttItem> AItems)
        {
            foreach (GanttItem item in AItems)
                if (item.Visible && !(item is ResourceItem))
                {
                    ARows.Add(item);
                    if (item is GroupItem) AddRows(ARows, ((GroupItem)item).Children);
                }
        }

        /// <summary>Moves each task whose cascading relation is broken just far enough to meet it, keeping its duration.</summary>
        public void AutoMoveItems()
        {
            for (int pass = 0; pass <= Tasks.Count; pass++)
            {
                bool moved = false;
                foreach (TaskItem task in Tasks)
                    foreach (TaskRelation relation in task.Dependencies)
                    {
                        if (relation.TaskRelationMode != TaskRelationModes.Cascading || relation.Task == null) continue;
                        TimeSpan shift;
                        switch (relation.TaskRelationType)
                        {
                            case TaskRelationTypes.StartStart: shift = relation.Task.StartDate - task.StartDate; break;
                            case TaskRelationTypes.FinishFinish: shift = relation.Task.EndDate - task.EndDate; break;
                            case TaskRelationTypes.StartFinish: shift = relation.Task.StartDate - task.EndDate; break;
                            default: shift = relation.Task.EndDate - task.StartDate; break;
                        }
                        if (shift <= TimeSpan.Zero) continue;
                        task.StartDate += shift;
                        task.EndDate += shift;
                        moved = true;
                    }
                if (!moved) break;
            }
        }

        /// <summary>Units x cost per hour x working hours of each task the resource is assigned to.</summary>
        public double CalcProjectCost(ResourceItem AResource)
        {
            return AResource.AssignedTasks.Sum(task =>
                task.Resources.Where(r => r.Resource == AResource).Sum(r => r.Unit) * AResource.CostPerHour *
                (task.Calendar ?? DefaultCalendar).WorkingHoursBetween(task.StartDate, task.EndDate));
        }

        public double CalcProjectCost()
        {
            return Resources.Sum(r => CalcProjectCost(r));
        }

        public void SelectNone()
        {
            SelectedItems.Clear();
        }

        public void SelectGanttItem(GanttItem AItem)
        {
            AItem.Selected = true;
        }

        public void EnsureItemVisible(GanttItem AItem)
        {
            int row = mRows.IndexOf(AItem);
            if (row < 0) return;
            int top = row * RowHeight + ScrollOffsetY, visible = Height - HeaderManager.Height;
            if (top < 0) ScrollOffsetY = -row * RowHeight;
            else if (top + RowHeight > visible) ScrollOffsetY = visible - (row + 1) * RowHeight;
        }

        public void ScrollUp()
        {
            ScrollOffsetY += RowHeight;
        }

        public void ScrollDown()
        {
            ScrollOffsetY -= RowHeight;
        }

        private void ShowSpan(DateTime ACenter, TimeSpan ASpan)
        {
            StartDate = ACenter - TimeSpan.FromTicks(ASpan.Ticks / 2);
            EndDate = StartDate + ASpan;
        }

        public void ZoomIn()
        {
            TimeSpan span = EndDate - StartDate;
            if (AllowZoom && span.TotalHours >= 2) ShowSpan(StartDate + TimeSpan.FromTicks(span.Ticks / 2), TimeSpan.FromTicks(span.Ticks / 2));
        }

        public void ZoomOut()
        {
            TimeSpan span = EndDate - StartDate;
            if (AllowZoom && span.TotalDays < 36500) ShowSpan(StartDate + TimeSpan.FromTicks(span.Ticks / 2), TimeSpan.FromTicks(span.Ticks * 2));
        }

        public void ZoomToFit()
        {
            DateTime min = MinDate, max = MaxDate;
            StartDate = min;
            EndDate = max > min ? max : min.AddDays(1);
        }

        public void CenterNow()
        {
            ShowSpan(DateTime.Now, EndDate - StartDate);
        }

        private double PixelsPerSecond
        {
            get { return Width / Math.Max(1, (EndDate - StartDate).TotalSeconds); }
        }

        private int Date2x(DateTime ADate)
        {
            return (int)Math.Max(-100000, Math.Min(100000, Math.Round((ADate - StartDate).TotalSeconds * PixelsPerSecond)));
        }

        public DateTime x2Date(int AX)
        {
            return StartDate.AddSeconds(AX / PixelsPerSecond);
        }

        private Rectangle BarBounds(GanttItem AItem, int ARow)
        {
            int top = HeaderManager.Height + ARow * RowHeight + ScrollOffsetY + (RowHeight - BarHeight) / 2;
            int x1 = Date2x(AItem.StartDate);
            if (AItem.ItemType == GanttItemType.Milestone)
                return new Rectangle(x1 - BarHeight / 2, top, BarHeight, BarHeight);
            return new Rectangle(x1, top, Math.Max(1, Date2x(AItem.EndDate) - x1), BarHeight);
        }

        private GanttItem ItemAt(Point APoint)
        {
            if (APoint.Y < HeaderManager.Height || RowHeight <= 0) return null;
            int row = (APoint.Y - HeaderManager.Height - ScrollOffsetY) / RowHeight;
            GanttItem item = ItemByRowIndex(row);
            if (item == null) return null;
            Rectangle bounds = BarBounds(item, row);
            bounds.Inflate(2, 0);
            return bounds.Contains(APoint) ? item : null;
        }

        public new void DrawToBitmap(Bitmap ABitmap, Rectangle ATargetBounds)
        {
            PaintInto(ABitmap, ATargetBounds, Size, OnPaint);
        }

        /// <summary>Paints a control of the given size into a bitmap through its own paint method.</summary>
        internal static void PaintInto(Bitmap ABitmap, Rectangle ATargetBounds, Size ASize, Action<PaintEventArgs> APaint)
        {
            using (Graphics g = Graphics.FromImage(ABitmap))
            {
                g.SetClip(ATargetBounds);
                g.TranslateTransform(ATargetBounds.X, ATargetBounds.Y);
                APaint(new PaintEventArgs(g, new Rectangle(Point.Empty, ASize)));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ScrollOffsetY = ScrollOffsetY;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int header = HeaderManager.Height;
            g.Clear(BackColor);
            BarAreaFormatStyle.FillRectangle(g, new Rectangle(0, header, Width, Math.Max(0, Height - header)));
            if (PixelsPerSecond * 86400 >= 2)
                for (DateTime day = StartDate.Date; day < EndDate; day = day.AddDays(1))
                    if (!DefaultCalendar.IsWorkingDate(day))
                        WeekendFormatStyle.BackgroundStyle.FillRectangle(g, new Rectangle(Date2x(day), header, Date2x(day.AddDays(1)) - Date2x(day), Math.Max(0, Height - header)));
            PaintHeader(g);

            GraphicsState state = g.Save();
            g.IntersectClip(new Rectangle(0, header, Width, Math.Max(0, Height - header)));
            for (int row = 0; row < mRows.Count; row++)
            {
                GanttItem item = mRows[row];
                item.Bounds = BarBounds(item, row);
                if (GridLines)
                {
                    int bottom = header + (row + 1) * RowHeight + ScrollOffsetY;
                    GridLineStyle.DrawLine(g, 0, bottom, Width, bottom);
                }
                GanttItemDrawEventArgs args = new GanttItemDrawEventArgs(item, g);
                if (AfterDrawItem != null) AfterDrawItem(this, args);
                if (!args.Cancel) PaintBar(g, item);
            }
            foreach (TaskItem task in mRows.OfType<TaskItem>().Distinct().ToList())
                foreach (TaskRelation relation in task.Dependencies.ToList())
                {
                    if (!mRows.Contains(relation.Task)) continue;
                    GanttRelationDrawEventArgs args = new GanttRelationDrawEventArgs(relation.Task, task, g);
                    if (BeforeDrawRelation != null) BeforeDrawRelation(this, args);
                    if (!args.Cancel) PaintRelation(g, relation, relation.Task.Bounds, task.Bounds);
                }
            g.Restore(state);
            base.OnPaint(e);
        }

        private void PaintBar(Graphics g, GanttItem AItem)
        {
            Rectangle bounds = AItem.Bounds;
            BarFormatStyle style = AItem is ResourceItem ? ResourceBarStyle : AItem.FormatStyle;
            if (AItem is GroupItem)
            {
                DefaultGroupLineStyle.BackgroundStyle.FillRectangle(g, new Rectangle(bounds.X, bounds.Y + bounds.Height / 3, bounds.Width, bounds.Height / 3));
            }
            else if (AItem.ItemType == GanttItemType.Milestone)
            {
                Point[] diamond = { new Point(bounds.X, bounds.Y + bounds.Height / 2), new Point(bounds.X + bounds.Width / 2, bounds.Y),
                    new Point(bounds.Right, bounds.Y + bounds.Height / 2), new Point(bounds.X + bounds.Width / 2, bounds.Bottom) };
                style.BackgroundStyle.FillPolygon(g, diamond, bounds);
            }
            else
            {
                style.BackgroundStyle.FillRectangle(g, bounds);
                TaskItem task = AItem as TaskItem;
                if (task != null && task.PercentDone > 0)
                {
                    Rectangle done = new Rectangle(bounds.X, bounds.Y + PercentBarDeflate.Height / 2,
                        (int)Math.Round(bounds.Width * Math.Min(1, task.PercentDone)), bounds.Height - PercentBarDeflate.Height);
                    new BackgroundStyle(ControlPaint.Dark(style.BackgroundStyle.Color)).FillRectangle(g, done);
                }
                style.BorderStyle.DrawLine(g, bounds.X, bounds.Y, bounds.Right, bounds.Y);
                style.BorderStyle.DrawLine(g, bounds.X, bounds.Bottom, bounds.Right, bounds.Bottom);
                style.BorderStyle.DrawLine(g, bounds.X, bounds.Y, bounds.X, bounds.Bottom);
                style.BorderStyle.DrawLine(g, bounds.Right, bounds.Y, bounds.Right, bounds.Bottom);
            }
            if (AItem.Selected)
                using (Pen pen = new Pen(SystemColors.Highlight, 2)) g.DrawRectangle(pen, Rectangle.Inflate(bounds, 2, 2));
        }

        private void PaintRelation(Graphics g, TaskRelation ARelation, Rectangle AFrom, Rectangle ATo)
        {
            TaskRelationTypes type = ARelation.TaskRelationType;
            bool fromStart = type == TaskRelationTypes.StartStart || type == TaskRelationTypes.StartFinish;
            bool toStart = type == TaskRelationTypes.StartStart || type == TaskRelationTypes.FinishStart;
            Point from = new Point(fromStart ? AFrom.X : AFrom.Right, AFrom.Y + AFrom.Height / 2);
            Point to = new Point(toStart ? ATo.X : ATo.Right, ATo.Y + ATo.Height / 2);
            int middle = (from.X + to.X) / 2;
            using (Pen pen = new Pen(RelationLineStyle.Color, RelationLineStyle.LineWidth) { DashStyle = RelationLineStyle.DashStyle, CustomEndCap = new AdjustableArrowCap(4, 4) })
                g.DrawLines(pen, new[] { from, new Point(middle, from.Y), new Point(middle, to.Y), to });
        }

        private enum Unit { Hour, Day, Week, Month, Year }

        private static DateTime Floor(DateTime ADate, Unit AUnit)
        {
            switch (AUnit)
            {
                case Unit.Hour: return new DateTime(ADate.Year, ADate.Month, ADate.Day, ADate.Hour, 0, 0);
                case Unit.Day: return ADate.Date;
                case Unit.Week: return ADate.Date.AddDays(-(((int)ADate.DayOfWeek + 6) % 7));
                case Unit.Month: return new DateTime(ADate.Year, ADate.Month, 1);
                default: return new DateTime(ADate.Year, 1, 1);
            }
        }

        private static DateTime Next(DateTime ADate, Unit AUnit)
        {
            switch (AUnit)
            {
                case Unit.Hour: return ADate.AddHours(1);
                case Unit.Day: return ADate.AddDays(1);
                case Unit.Week: return ADate.AddDays(7);
                case Unit.Month: return ADate.AddMonths(1);
                default: return ADate.AddYears(1);
            }
        }

        private string Label(DateTime ADate, Unit AUnit, bool AUpper)
        {
            switch (AUnit)
            {
                case Unit.Hour: return ADate.ToString("HH");
                case Unit.Day: return AUpper ? ADate.ToString("d MMMM yyyy") : ADate.Day.ToString();
                case Unit.Week: return WeekPrefix + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(ADate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                case Unit.Month: return ADate.ToString(AUpper ? "MMMM yyyy" : "MMM");
                default: return ADate.Year.ToString();
            }
        }

        private HeaderFormatStyle UnitStyle(Unit AUnit)
        {
            switch (AUnit)
            {
                case Unit.Hour: return HourFormatStyle;
                case Unit.Day: return DayFormatStyle;
                case Unit.Week: return WeekFormatStyle;
                case Unit.Month: return MonthFormatStyle;
                default: return YearFormatStyle;
            }
        }

        /// <summary>The header: the upper unit, the weeks when shown, and the lower unit, each a row.</summary>
        private void PaintHeader(Graphics g)
        {
            double perDay = PixelsPerSecond * 86400;
            Unit lower = perDay >= 24 * 25 ? Unit.Hour : perDay >= 18 ? Unit.Day : perDay * 30 >= 30 ? Unit.Month : Unit.Year;
            Unit upper = lower == Unit.Year ? Unit.Year : lower + (lower == Unit.Day ? 2 : 1);
            HeaderBackgroundStyle.FillRectangle(g, new Rectangle(0, 0, Width, HeaderManager.Height));
            int y = 0;
            if (HeaderManager.MonthHeader.Visible) y = PaintScale(g, y, upper, true);
            if (ShowWeeks && HeaderManager.WeekHeader.Visible) y = PaintScale(g, y, Unit.Week, false);
            PaintScale(g, y, lower, false);
        }

        private int PaintScale(Graphics g, int AY, Unit AUnit, bool AUpper)
        {
            int height = GanttHeaderManager.RowHeight;
            for (DateTime date = Floor(StartDate, AUnit); date < EndDate; date = Next(date, AUnit))
            {
                int x1 = Date2x(date), x2 = Date2x(Next(date, AUnit));
                HeaderFormatStyle style = AUnit == Unit.Day && !DefaultCalendar.IsWorkingDate(date) ? WeekendFormatStyle : UnitStyle(AUnit);
                Rectangle cell = new Rectangle(x1, AY, x2 - x1, height);
                style.BackgroundStyle.FillRectangle(g, cell);
                style.VerticalLineStyle.DrawLine(g, x1, AY, x1, AY + height);
                style.BottomLineStyle.DrawLine(g, x1, AY + height - 1, x2, AY + height - 1);
                TextRenderer.DrawText(g, Label(date, AUnit, AUpper), Font, cell, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            return AY + height;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            GanttItem item = ItemAt(e.Location);
            if (e.Button == MouseButtons.Left)
            {
                if (item == null)
                {
                    if (SelectedItems.Count > 0)
                    {
                        SelectNone();
                        if (SelectionChanged != null) SelectionChanged(this);
                    }
                }
                else
                {
                    bool toggle = (ModifierKeys & Keys.Control) != 0;
                    if (!item.Selected)
                    {
                        GanttItemCancelEventArgs args = new GanttItemCancelEventArgs(item);
                        if (ItemSelected != null) ItemSelected(this, args);
                        if (!args.Cancel)
                        {
                            if (!toggle) SelectNone();
                            item.Selected = true;
                            if (SelectionChanged != null) SelectionChanged(this);
                        }
                    }
                    else if (toggle)
                    {
                        item.Selected = false;
                        if (SelectionChanged != null) SelectionChanged(this);
                    }
                    // A drag with Shift held draws a relation from this bar to the bar it ends on.
                    if ((ModifierKeys & Keys.Shift) != 0 && (item is TaskItem))
                        mLinkItem = (TaskItem)item;
                    else if (item.Selected && (item is TaskItem))
                    {
                        mDragItem = item;
                        mDragResize = item.ItemType != GanttItemType.Milestone && e.X >= BarBounds(item, item.RowIndex).Right - 4;
                        mDragStart = e.Location;
                    }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mDragItem != null && e.Button == MouseButtons.Left)
            {
                if (!mDragging && Math.Abs(e.X - mDragStart.X) >= 3)
                {
                    GanttCancelEventArgs args = new GanttCancelEventArgs();
                    if (mDragResize && BeforeResizingItems != null) BeforeResizingItems(this, args);
                    if (!mDragResize && BeforeMovingItems != null) BeforeMovingItems(this, args);
                    if (args.Cancel) mDragItem = null;
                    else
                    {
                        mDragging = true;
                        mDragOrigin = SelectedItems.OfType<TaskItem>().ToDictionary(t => (GanttItem)t, t => new[] { t.StartDate, t.EndDate });
                    }
                }
                if (mDragging)
                {
                    TimeSpan delta = x2Date(e.X) - x2Date(mDragStart.X);
                    foreach (KeyValuePair<GanttItem, DateTime[]> origin in mDragOrigin)
                    {
                        if (!mDragResize) origin.Key.StartDate = origin.Value[0] + delta;
                        DateTime end = origin.Value[1] + delta;
                        origin.Key.EndDate = end < origin.Key.StartDate ? origin.Key.StartDate : end;
                    }
                }
            }
            else if (e.Button == MouseButtons.None)
            {
                GanttItem item = ItemAt(e.Location);
                if (item != mTipItem)
                {
                    mTipItem = item;
                    string text = item == null ? "" : ItemTooltip != null ? ItemTooltip(this, new GanttItemEventArgs(item)) : item.Text;
                    mToolTip.SetToolTip(this, text);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bool dragged = mDragging;
            TaskItem link = mLinkItem;
            mDragging = false;
            mDragItem = null;
            mLinkItem = null;
            GanttItem item = ItemAt(e.Location);
            if (link != null && (item is TaskItem) && item != link)
                ((TaskItem)item).Dependencies.Add(new TaskRelation(link) { TaskRelationMode = TaskRelationModes.Cascading });
            else if (dragged)
            {
                EventHandler handler = mDragResize ? ItemsResized : ItemsMoved;
                if (handler != null) handler(this, EventArgs.Empty);
            }
            else if (item != null && ItemClick != null) ItemClick(this, new GanttItemMouseEventArgs(item, e));
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            ScrollOffsetY += Math.Sign(e.Delta) * RowHeight * 3;
            base.OnMouseWheel(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) mToolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The chart's header rows.</summary>
    public class GanttHeaderManager
    {
        internal const int RowHeight = 20;
        private readonly Gantt mGantt;

        internal GanttHeaderManager(Gantt AGantt)
        {
            mGantt = AGantt;
            WeekHeader = new GanttHeader();
            MonthHeader = new GanttHeader();
        }

        public GanttHeader WeekHeader { get; private set; }
        public GanttHeader MonthHeader { get; private set; }

        public int Height
        {
            get { return RowHeight * (1 + (MonthHeader.Visible ? 1 : 0) + (mGantt.ShowWeeks && WeekHeader.Visible ? 1 : 0)); }
        }
    }

    public class GanttHeader
    {
        public GanttHeader() { Visible = true; }
        public bool Visible { get; set; }
    }
}
